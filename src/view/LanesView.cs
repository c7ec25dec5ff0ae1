/*
 * Shows the lane tiles: a lane unit takes its image set by position from the unit's sets and
 * nothing where the lane has a hole.
 */
using logic;
using logic.level;

namespace view
{
    public class LanesView : TilesView
    {
        public LanesView(ViewParent parent, object logic)
            : base(parent, logic, "/Lanes", "stagedata/lanes/", 1)
        {
        }

        protected override phys.Body getFloorBody(int floor)
        {
            return _platform.getLane(floor);
        }

        protected override string pickFile(int floor, uint cell, StageConfig.TileImages images)
        {
            if (floor > _platform.LanesCount || images.Count == 0) return null;
            if (_platform.getLane(floor).getDatum((UnitPos)cell) == LaneType.empty) return null;
            StageConfig.Files files;
            if (!images.TryGetValue(cell % (uint)images.Count, out files) || files.Count == 0) return null;
            return files[(int)(cell % (uint)files.Count)];
        }
    }
}
