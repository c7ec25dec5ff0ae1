/*
 * Shows the wall tiles: a wall cell (two lane units) takes the files its unit lists under the
 * cell's wall type, as the Wall decided it.
 */
using logic;
using logic.level;

namespace view
{
    public class WallsView : TilesView
    {
        public WallsView(ViewParent parent, object logic)
            : base(parent, logic, "/Walls", "stagedata/walls/", 2)
        {
        }

        protected override phys.Body getFloorBody(int floor)
        {
            return _platform.getWall(floor);
        }

        protected override string pickFile(int floor, uint cell, StageConfig.TileImages images)
        {
            Wall wall = floor <= _platform.WallsCount ? _platform.getWall(floor) : null;
            if (wall == null || cell >= wall.getLength()) return null;
            StageConfig.Files files;
            if (!images.TryGetValue((uint)wall.getDatum((int)cell), out files) || files.Count == 0) return null;
            return files[(int)(cell % (uint)files.Count)];
        }
    }
}
