/*
 * Shows the village chest as its equipment sprite on a pooled entity object, as NormalEquipmentView does.
 */
namespace view {
public class VillageChestView : NormalEquipmentView {
}

} // end namespace
