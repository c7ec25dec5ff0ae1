namespace logic.level {

    public class ModuleConfig {

        // a row of tile units (one per floor, index 0 unused) applying from pos on
        public class Tile {
            public uint pos;
            public StageConfig.TileImages[] tileImages;
        }

        // lane types (one per floor, index 0 unused) applying from pos on
        public class LanePosType {
            public uint pos;
            public int[] laneTypes;
        }

        public string version;
        public string moduleFile;
        public UnityEngine.AssetBundle assetBundle;
        public uint length;
        public int spawnLane;
        public Tile[] lanes = new Tile[0];
        public LanePosType[] lanePosTypes = new LanePosType[0];
        public Tile[] walls = new Tile[0];
        public string laneUnitBase;
    }

}
