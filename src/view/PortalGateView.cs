/*
 * Shows the portal gate as its equipment sprite on a pooled entity object, as NormalEquipmentView does.
 */
namespace view {
public class PortalGateView : NormalEquipmentView {
}

} // end namespace
