/*
 * Holds what a stage is set up from: tile images for lanes and walls keyed by unit name, lane type
 * numbers, background layers by position, module sets and their order, wall hole settings, shop
 * boosts, element colors and the goal. The nested collection types subclass List or Dictionary
 * only to give those shapes names. The goal's otherHeroes uses BaseHero.HeroType through the alias
 * above.
 */
using System.Collections.Generic;
using HeroType = logic.BaseHero.HeroType;

namespace logic.level {

    public class StageConfig {

        public class Files : List<string> {
        }

        // image set number -> candidate files
        public class TileImages : Dictionary<uint, Files> {
        }

        /// <summary>
        /// Keyed by tile unit name and used by both laneUnits and wallUnits. ModuleConfig.Tile rows
        /// hold TileImages per floor in the same form.
        /// </summary>
        public class TileUnits : Dictionary<string, TileImages> {
        }

        /// <summary>
        /// Maps a unit name to an int lane type, the same kind of number as the per-floor entries
        /// of ModuleConfig.LanePosType.laneTypes.
        /// </summary>
        public class LaneTypes : Dictionary<string, int> {
        }

        public class BGLayer {
            public float distance;
            public string spriteName;
        }

        public class BGLayers : List<BGLayer> {
        }

        /// <summary>
        /// pos is a signed int here, unlike the uint positions of elements.
        /// </summary>
        public class PosBG {
            public int pos;
            public BGLayers bgLayers = new BGLayers();
        }

        public class PosBGs : List<PosBG> {
        }

        /// <summary>
        /// These match the parameters of Wall.addRandomHoles, where a cell starts a hole only when
        /// NextDouble() is below the frequency. The default of 0 therefore opens no hole, and sizes
        /// of 1..1 give one-cell holes.
        /// </summary>
        public class WallSetting {
            public float holeFrequency = 0f;
            public int holeSizeMin = 1;
            public int holeSizeMax = 1;
        }

        public class ShopBoost {
            public int prob;
            public string name;
            public string nameEng;
            public string desc;
            public int price;
            public string icon;
            public string image;
        }

        public class TypeAndName {
            public string type;
            public string name;
        }

        // one weighted random pick per consecutive position
        public class TypeAndNames : TypeAndName {
            public class OnePos {
                public class OneName {
                    public float prob;
                    public string name;
                }
                public List<OneName> names = new List<OneName>();
            }
            public List<OnePos> poses = new List<OnePos>();
        }

        public class Goal {
            public class Condition {
                public int count;
                public float det;
                public float undet;
            }
            public string title;
            public string desc;
            public string[] success = new string[4];
            public int limitTimeMS;
            public string type;
            public List<Condition> conditions = new List<Condition>();
            public string targetName;
            public List<int> rewards = new List<int>();
            public List<HeroType> otherHeroes = new List<HeroType>();
            public string startBubbleChat = string.Empty;
        }

        public int hash;
        public string version;
        public System.Random random;
        public float U;
        public int bpm;
        public string name;
        public string title;
        public string description;
        public bool isTutorial;
        public string BGM;
        public TileUnits laneUnits = new TileUnits();
        public LaneTypes laneTypes = new LaneTypes();
        public TileUnits wallUnits = new TileUnits();
        public Goal goal = new Goal();
        public PosBGs posBGs = new PosBGs();
        public Dictionary<string, List<string>> moduleSets = new Dictionary<string, List<string>>();
        public List<string> moduleOrder = new List<string>();
        public WallSetting wallSetting = new WallSetting();
        public List<ShopBoost> shopBoosts = new List<ShopBoost>();
        public Dictionary<uint, TypeAndName> elementColors = new Dictionary<uint, TypeAndName>();
        public string laneUnitBase;
    }

}
