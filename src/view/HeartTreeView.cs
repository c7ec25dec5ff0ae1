/*
 * Shows the heart tree as its equipment sprite on a pooled entity object, as NormalEquipmentView does.
 */
namespace view {
public class HeartTreeView : NormalEquipmentView {
}

} // end namespace
