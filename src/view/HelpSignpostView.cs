/*
 * Shows the help signpost as its equipment sprite on a pooled entity object, as NormalEquipmentView does.
 */
namespace view {
public class HelpSignpostView : NormalEquipmentView {
}

} // end namespace
