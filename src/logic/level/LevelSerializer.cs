/*
 * Reads game, stage and module JSON into a Level and a list of Modules, then writes the result
 * into the stage logic and stage views. A caller first runs loadStage, which parses the stage
 * config and then picks and parses one module for each entry of the module order. After that,
 * applyAllToStageLogic and applyAllToStageView read the stored _level and _modules, placing each
 * module after the previous one along one position axis. Image-based placements decode pixel
 * colours into holes, elements and lane units. Lane units go through the static posUnitsList in a
 * fixed order: resetLane, then addLane, then applyLanes.
 */
using System.Collections.Generic;
using Helper = misc.Helper;
using G = misc.G;
using HeroType = logic.BaseHero.HeroType;
using uint_pos = System.UInt32;

namespace logic.level {

    public class LevelSerializer {

        #region member variables

        /// <summary>
        /// Static working list of lane-unit changes, shared by every instance while an image
        /// placement is decoded. resetLane clears it and seeds it, addLane appends to it, and
        /// applyLanes turns it into module tiles. Each entry holds the full set of floor units from
        /// its position onward, so the entries form a run-length list ordered by position.
        /// </summary>
        private static List<PosUnits> posUnitsList = new List<PosUnits>();
        /// <summary>
        /// Set by loadStage only after the stage config parses; the apply methods read its config.
        /// </summary>
        private Level _level;
        /// <summary>
        /// Modules in stage order; a module starts where the lengths of all earlier modules add up
        /// to.
        /// </summary>
        private List<Module> _modules;

        #endregion


        #region constructor

        public LevelSerializer() {
        }

        #endregion


        #region json initialization

        /// <summary>
        /// Loads through UnityEngine.Resources, so file is a Resources path without extension; a
        /// missing asset gives a null TextAsset and so a null result.
        /// </summary>
        public static LitJson.JsonData loadJsonFile(string file) {
            var jsonText = UnityEngine.Resources.Load(file) as UnityEngine.TextAsset;
            return loadJsonFile(jsonText);
        }


        /// <summary>
        /// Returns null for a null asset, so callers test the result instead of catching.
        /// </summary>
        public static LitJson.JsonData loadJsonFile(UnityEngine.TextAsset jsonText) {
            if (jsonText != null) {
				var jsonReader = new LitJson.JsonReader(jsonText.ToString());
				var root = LitJson.JsonMapper.ToObject(jsonReader);
                return root;
            }
            return null;
        }


        /// <summary>
        /// Appends each name from the "stages" array to stagesList. The count test runs on the
        /// whole list, so a list that already holds entries passes even when the file lists none.
        /// </summary>
        public static bool loadGame(string gameFile, List<string> stagesList) {
            var root = loadJsonFile(gameFile);
            if (root == null) return false;

            var stagesData = root["stages"];
            for (int i = 0; i < stagesData.Count; i++) {
                stagesList.Add((string)stagesData[i]);
            }
            if (stagesList.Count < 1) {
                return false;
            }
            return true;
        }


        /// <summary>
        /// With no bundle, the stage JSON comes from Resources at stageFile. With a bundle it is
        /// read from "Assets/Resources/" + stageFile + "/stage.json" inside the bundle.
        /// </summary>
        public bool loadStage(string stageFile, UnityEngine.AssetBundle bundle) {

            UnityEngine.TextAsset jsonText = null;
            if (bundle == null) {
                jsonText = UnityEngine.Resources.Load(stageFile) as UnityEngine.TextAsset;
            } else {
                jsonText = bundle.LoadAsset<UnityEngine.TextAsset>("Assets/Resources/" + stageFile + "/stage.json");
            }
            if (jsonText == null) {
                return false;
            }
            // The TextAsset object's hash is stored in the new level's config before parsing.
            var hash = jsonText.GetHashCode();

            var root = loadJsonFile(jsonText);
            if (root == null) return false;
            
            var newLevel = new Level();
            newLevel.config.hash = hash;
            // A version mismatch or parse failure returns false here, before _level and _modules
            // are replaced.
            if (!readLevelConfig(root, newLevel.config)) {
                return false;
            }

            _level = newLevel;
            _modules = new List<Module>();
            // The stage folder is the base for module paths that start with "./". From Resources,
            // "stages/s1/stage" gives "stages/s1/"; with a bundle the folder is the bundle path
            // itself. A failure later in loadModules returns false with _level already replaced
            // and _modules partly filled.
            var stageFolder = string.Empty;
            if (bundle == null) {
                stageFolder = stageFile.Substring(0, stageFile.LastIndexOf("/") + 1);
            } else {
                stageFolder = "Assets/Resources/" + stageFile + "/";
            }
            return loadModules(_level.config, stageFolder, bundle);
        }


        /// <summary>
        /// Runs once per entry in moduleOrder, in order, and returns false at the first set name
        /// missing from moduleSets or the first module that fails to load. A name that appears
        /// twice in the order draws twice from the same sample list.
        /// </summary>
        private bool loadModules(StageConfig config, string stageFolder, UnityEngine.AssetBundle bundle) {
            for (int i = 0; i < config.moduleOrder.Count; i++) {
                var set = config.moduleOrder[i];
                List<string> samples = null;
                if (!config.moduleSets.TryGetValue(set, out samples)) {
                    return false;
                }
                // Next() is never negative, so the modulo gives an index from 0 to Count-1; an
                // empty sample list makes the modulo divide by zero and throw.
                var sampleIndex = G.random.Next() % samples.Count;
                var moduleFile = samples[sampleIndex];
                // The picked sample is removed while others remain, so repeated draws from one set
                // give distinct modules until only one is left. That last one is then reused. This
                // changes the lists held in config.moduleSets.
                if (samples.Count > 1) {
                    samples.RemoveAt(sampleIndex);
                }

                LitJson.JsonData root = null;
                UnityEngine.AssetBundle moduleBundle = null;
                // A "./" prefix makes the path relative to the stage folder and sends loading
                // through the stage's bundle. Any other path is loaded from Resources even when a
                // bundle was given. Example: folder "stages/s1/" and "./m1" gives "stages/s1/m1".
                if (moduleFile.StartsWith("./")) {
                    moduleFile = stageFolder + moduleFile.Remove(0, 2);
                    moduleBundle = bundle;
                }

                if (moduleBundle != null) {
                    root = loadJsonFile(bundle.LoadAsset<UnityEngine.TextAsset>(moduleFile + ".json"));
                } else {
                    root = loadJsonFile(moduleFile);
                }

                if (root == null) return false;
                var module = new Module();
                // The module keeps its file name and bundle, so image placements can later resolve
                // "&" paths and load textures from the same place.
                if (!readModuleConfig(root, config.laneUnits, config.laneTypes, config.wallUnits, module.config, moduleFile, moduleBundle)) return false;
                module.config.laneUnitBase = config.laneUnitBase;
                // Snippets from included files are read before the module's own. readSnippets
                // skips names it already holds, so an included snippet wins over a module snippet
                // with the same name.
                readAdditionalSnippets(root, module.snippets);
                readSnippets(root, module.snippets);
                // Placements read last, because image placements need module.config, including
                // laneUnitBase set above, and they overwrite its lanes.
                readPlacements(root, config, module.config, module.placements);

                _modules.Add(module);
            }
            return true;
        }


        #endregion


        #region apply to level logic

        public bool save() {
            return false;
        }

        /// <summary>
        /// Returns the generator seeded from the stage's randomSeed, the same one used to pick
        /// random element names in image placements.
        /// </summary>
        public System.Random getRandom() {
            return _level.config.random;
        }

        /// <summary>
        /// Uses _modules[0] for the spawn lane, so it needs loadStage to have succeeded with at
        /// least one module. An empty list throws at that index.
        /// </summary>
        public bool applyAllToStageLogic(Stage stage) {
            stage.Name = _level.config.name;

            // BPM and hero physics are set up before the stage is laid out, and resetStage runs
            // last, after all placements are in the stage.
            Common.resetBPM(_level.config.bpm);
            stage.Hero.configurePhysics(Common.lanesYDistance);

            // Total stage length is the sum of module lengths; for example, modules of 40, 60 and
            // 50 give 150.
            var stageLength = (uint_pos)0;
            for (int i = 0; i < _modules.Count; i++) {
                stageLength += _modules[i].config.length;
            }
            stage.Game.SpawnLane = (Floor)(_modules[0].config.spawnLane);
            stage.Camera.setup(stageLength, stage.Game.SpawnLane);
            stage.Game.StageLength = (int)stageLength;
            stage.Game.IsTutorial = _level.config.isTutorial;

            applyPlacementsToStageLogic(stage);

            stage.Game.resetStage(_level.config);

            return true;
        }

        /// <summary>
        /// Builds lanes, entities and walls in one fixed order. It clears holes, sets lane types
        /// per module and applies placements. It then arranges lane data and builds walls from
        /// lanes, from the top floor below the topper downward. It adds random wall holes and a
        /// topper, and finally picks wall types from each wall's neighbours.
        /// </summary>
        public bool applyPlacementsToStageLogic(Stage stage) {
            var stageLength = (uint_pos)0;
            for (int i = 0; i < _modules.Count; i++) {
                stageLength += _modules[i].config.length;
            }
            // Every lane is cleared over the whole stage length before any module writes into it.
            for (var lane = Floor.ONE; lane <= stage.LanesCount; lane++) {
                var l = stage.getLane(lane);
                l.clearHoles(stageLength);
            }
            // moduleBegin is the offset of module i on the stage axis; each module's length is
            // added after it is handled.
            var moduleBegin = (uint_pos)0;
            for (var i = 0; i < _modules.Count; i++) {
                for (var lane = Floor.ONE; lane <= stage.LanesCount; lane++) {
                    var l = stage.getLane(lane);
                    l.setupLaneTypes(moduleBegin, _modules[i].config.length, _modules[i].config.lanePosTypes);
                }
                moduleBegin += _modules[i].config.length;
            }

            moduleBegin = (uint_pos)0;
            for (var i = 0; i < _modules.Count; i++) {
                foreach (var placement in _modules[i].placements) {
                    BasicPlacement basicPlacement = null;
                    SnippetPlacement snippetPlacement = null;
                    // The exact runtime type is matched, so a subclass of either placement type
                    // falls into the continue branch and is skipped.
                    if (placement.GetType() == typeof(BasicPlacement)) {
                        basicPlacement = (BasicPlacement)placement;
                    } else if (placement.GetType() == typeof(SnippetPlacement)) {
                        snippetPlacement = (SnippetPlacement)placement;
                    } else {
                        continue;
                    }

                    Elements elements = null;
                    var poses = new HashSet<uint_pos>();
                    // A basic placement is applied once, at the module start.
                    if (basicPlacement != null) {
                        elements = basicPlacement.elements;
                        poses = new HashSet<uint_pos>();
                        poses.Add(0);
                    } else if (snippetPlacement != null) {
                        Snippet snippet;
                        if (_modules[i].snippets.TryGetValue(snippetPlacement.name, out snippet)) {
                            elements = snippet.elements;
                        }
                        poses = snippetPlacement.poses;
                    }
                    if (elements == null || poses == null) continue;
                    var moduleEnd = moduleBegin + _modules[i].config.length;

                    // Positions are relative to the module start. For example, a module starting
                    // at 100 with length 50 turns pose 30 into 130. Pose 60 gives 160, which is at
                    // or past the module end of 150 and is dropped. moduleEnd is also passed on as
                    // the limit for each added hole or entity.
                    foreach (var p in poses) {
                        var pos = p + moduleBegin;
                        if (pos >= moduleEnd) continue;
                        foreach (var hole in elements.holes) {
                            // Elements whose lane is outside ONE to LanesCount are skipped, here
                            // and for each element kind below.
                            if (hole.lane < Floor.ONE || hole.lane > stage.LanesCount) continue;
                            stage.getLane((Floor)hole.lane).addHoles(hole, pos, moduleEnd);
                        }
                        foreach (var obstacle in elements.obstacles) {
                            if (obstacle.lane < Floor.ONE || obstacle.lane > stage.LanesCount) continue;
                            stage.EntityManager.add(obstacle, pos, moduleEnd);
                        }
                        foreach (var item in elements.items) {
                            if (item.lane < Floor.ONE || item.lane > stage.LanesCount) continue;
                            stage.EntityManager.add(item, pos, moduleEnd);
                        }
                        foreach (var monster in elements.monsters) {
                            if (monster.lane < Floor.ONE || monster.lane > stage.LanesCount) continue;
                            stage.EntityManager.add(monster, pos, moduleEnd);
                        }
                        foreach (var equipment in elements.equipments) {
                            if (equipment.lane < Floor.ONE || equipment.lane > stage.LanesCount) continue;
                            stage.EntityManager.add(equipment, pos, moduleEnd);
                        }
                    }
                }
                moduleBegin += _modules[i].config.length;
            }
            
            // arrangeData runs only after all holes and lane types are in, since the walls below
            // are built from the arranged lanes.
            var viewLength = (uint_pos)1;
            for (var lane = Floor.ONE; lane <= stage.LanesCount; lane++) {
                var l = stage.getLane(lane);
                l.arrangeData(viewLength);
            }

            Wall wall;
            // Walls are built from WallsCount-1 down to ONE, each from the lane on the same floor.
            // The top index WallsCount is left for the topper.
            for (var floor = (Floor)(stage.WallsCount - 1); floor >= Floor.ONE; floor--) {
                wall = stage.getWall(floor);
                wall.makeWallFromLane(stage.getLane(floor));
                // Every wall below the highest built one also takes addGradual from the wall just
                // above it, which was built in the previous loop pass.
                if (floor < (Floor)(stage.WallsCount - 1)) {
                    var prevWall = stage.getWall(floor + 1);
                    wall.addGradual(prevWall);
                }
            }

            // Random holes are added per module using the level's wallSetting, with the module's
            // start and length as range. Floor ONE never gets them.
            moduleBegin = (uint_pos)0;
            for (var i = 0; i < _modules.Count; i++) {
                for (var floor = (Floor)(stage.WallsCount - 1); floor >= Floor.ONE; floor--) {
                    wall = stage.getWall(floor);
                    if (floor != Floor.ONE) {
                        wall.addRandomHoles(moduleBegin, _modules[i].config.length, _level.config.wallSetting.holeFrequency, _level.config.wallSetting.holeSizeMin, _level.config.wallSetting.holeSizeMax);
                    }
                }
                moduleBegin += _modules[i].config.length;
            }

            // The topper at index WallsCount is made from the wall right below it, so it must
            // follow the random-hole pass.
            wall = stage.getWall((Floor)stage.WallsCount);
            wall.makeWallTopper(stage.getWall((Floor)(stage.WallsCount - 1)));

            // Types are decided from the top down; each wall sees the wall above as next and the
            // wall below as prev, with null at the top and bottom ends.
            for (var floor = (Floor)stage.WallsCount; floor >= Floor.ONE; floor--) {
                wall = stage.getWall(floor);
                var nextWall = (floor == (Floor)stage.WallsCount) ? null : stage.getWall(floor + 1);
                var prevWall = (floor == Floor.ONE) ? null : stage.getWall(floor - 1);
                wall.decideTypes(nextWall, prevWall);
            }

            return true;
        }


        /// <summary>
        /// Returns false at the first view that is missing, leaving any earlier views already
        /// filled.
        /// </summary>
        public bool applyAllToStageView(view.StageViewParent stageViewParent) {
            var lanesView = stageViewParent.GetView<view.LanesView>();
            if (lanesView == null) return false;
            // The image arrays are sized by the total count of tile entries, not by stage length;
            // images are then placed at each module's offset on the stage axis.
            var stageLength = 0;
            for (int i = 0; i < _modules.Count; i++) {
                stageLength += _modules[i].config.lanes.Length;
            }
            lanesView.initImages(stageLength);
            var stageBegin = (uint_pos)0;
            for (int i = 0; i < _modules.Count; i++) {
                lanesView.addImages(stageBegin, _modules[i].config.length, _modules[i].config.lanes);
                stageBegin += _modules[i].config.length;
            }

            var wallsView = stageViewParent.GetView<view.WallsView>();
            if (wallsView == null) return false;
            stageLength = 0;
            for (int i = 0; i < _modules.Count; i++) {
                stageLength += _modules[i].config.walls.Length;
            }
            wallsView.initImages(stageLength);
            stageBegin = (uint_pos)0;
            for (int i = 0; i < _modules.Count; i++) {
                wallsView.addImages(stageBegin, _modules[i].config.length, _modules[i].config.walls);
                stageBegin += _modules[i].config.length;
            }

            var bgView = stageViewParent.GetView<view.BackgroundView>();
            if (bgView == null) return false;
            bgView.setPosBGs(_level.config.posBGs);

            var bgm = stageViewParent.GetView<view.BGM>();
            if (bgm == null) return false;
            bgm.initialize(_level.config.BGM, true);
            
            return true;
        }


        #endregion


        #region level json

        /// <summary>
        /// Fills config from the "config" object and returns false at once if the version differs
        /// from Common.levelVersion. posBGs is cleared first. Module sets, module order, shop
        /// boosts, element colours and tile units are added to what config already holds. With
        /// forVillage set, lane units are read like wall units and no lane types are stored.
        /// </summary>
        public static bool readLevelConfig(LitJson.JsonData root, StageConfig config, bool forVillage = false) {

            config.version = (string)root["config"]["version"];
            if (config.version != Common.levelVersion) {
                return false;
            }
            var seed = (string)root["config"]["randomSeed"];
            // The random generator is seeded from the string hash of randomSeed, so the same seed
            // string gives the same random sequence under the same runtime.
            config.random = new System.Random(seed.GetHashCode());
            config.U = (float)(double)root["config"]["U"];
            config.bpm = (int)root["config"]["bpm"];
            config.name = (string)root["config"]["name"];
            config.title = (string)root["config"]["title"];
            config.description = (string)root["config"]["description"];

            config.isTutorial = false;
            // Only the mode value "tutorial" marks a tutorial; a missing key or any other value
            // leaves it false.
            if (root["config"].Keys.Contains("mode")) {
                var mode = (string)root["config"]["mode"];
                if (mode == "tutorial") {
                    config.isTutorial = true;
                }
            }

            config.BGM = (string)root["config"]["BGM"];

            var laneUnitsData = root["config"]["laneUnits"];
            if (forVillage) {
                readTileUnits(laneUnitsData, config.laneUnits);
            } else {
                readLaneUnits(laneUnitsData, config.laneUnits, config.laneTypes);
            }
            var wallUnitsData = root["config"]["wallUnits"];
            readTileUnits(wallUnitsData, config.wallUnits);

            var goalData = root["config"]["goal"];
            readGoalConfig(goalData, config.goal);

            var bgsData = root["config"]["BGs"];
            config.posBGs.Clear();
            for (int i = 0; i < bgsData.Count; i++) {
                var posBG = new StageConfig.PosBG();
                config.posBGs.Add(posBG);
                var bgData = bgsData[i];
                posBG.pos = (int)bgData["pos"];
                var bgLayersData = bgData["layers"];
                for (int j = 0; j < bgLayersData.Count; j++) {
                    var bgLayerData = bgLayersData[j];
                    var distance = (float)(double)bgLayerData["distance"];
                    // Layers with distance 0 or an empty sprite name are dropped, so a background
                    // may end up with no layers.
                    if (distance == 0) continue;
                    var spriteName = (string)bgLayerData["sprite"];
                    if (spriteName == string.Empty) continue;
                    var bgLayer = new StageConfig.BGLayer();
                    bgLayer.distance = distance;
                    bgLayer.spriteName = spriteName;
                    posBG.bgLayers.Add(bgLayer);
                }
            }

            var moduleSetsData = root["config"]["moduleSets"];
            for (var i = 0; i < moduleSetsData.Count; i++) {
                var setData = moduleSetsData[i];
                var name = (string)setData["name"];
                var modules = new List<string>();
                // Each set name maps to its list of module paths; loadModules later picks from and
                // trims these lists.
                config.moduleSets.Add(name, modules);
                var modulesData = setData["modules"];
                for (var j = 0; j < modulesData.Count; j++) {
                    modules.Add((string)modulesData[j]);
                }
            }

            var moduleOrdersData = root["config"]["moduleOrder"];
            for (int i = 0; i < moduleOrdersData.Count; i++) {
                var module = (string)moduleOrdersData[i];
                config.moduleOrder.Add(module);
            }

            // Without wallSetting, the hole settings keep whatever values config already had.
            if (root["config"].Keys.Contains("wallSetting")) {
                config.wallSetting.holeFrequency = (float)(double)root["config"]["wallSetting"]["holeFrequency"];
                config.wallSetting.holeSizeMin = (int)root["config"]["wallSetting"]["holeSizeMin"];
                config.wallSetting.holeSizeMax = (int)root["config"]["wallSetting"]["holeSizeMax"];
            }

            if (root["config"].Keys.Contains("shopBoosts")) {
                var shopBoostsData = root["config"]["shopBoosts"];
                for (int i = 0; i < shopBoostsData.Count; i++) {
                    var shopBoostData = shopBoostsData[i];
                    var shopBoost = new StageConfig.ShopBoost();
                    config.shopBoosts.Add(shopBoost);
                    shopBoost.prob = (int)shopBoostData["prob"];
                    shopBoost.name = (string)shopBoostData["name"];
					shopBoost.nameEng = (string)shopBoostData["nameEng"];
					shopBoost.desc = (string)shopBoostData["description"];
                    shopBoost.price = (int)shopBoostData["price"];
                    shopBoost.icon = (string)shopBoostData["icon"];
                    shopBoost.image = (string)shopBoostData["image"];
                }
            }

            if (root["config"].Keys.Contains("elementColors")) {
                var elementTypesData = root["config"]["elementColors"];
                for (int i = 0; i < elementTypesData.Count; i++) {
                    var elementTypeData = elementTypesData[i];
                    var type = (string)elementTypeData["type"];
                    // The hex colour string is parsed and packed into a uint key. readImgPlacement
                    // packs each pixel with the same Helper call, so equal colours give equal
                    // keys.
                    var color = Helper.Color32ToUInt(Helper.ParseHexColor((string)elementTypeData["color"]));
                    // An entry with "names" becomes a TypeAndNames, stored in the same colour map
                    // as plain entries and told apart later with an as-cast. Each inner array
                    // lists one position as alternating probability and name, such as [0.3, "a",
                    // 0.7, "b"].
                    if (elementTypeData.Keys.Contains("names")) {
                        var typeAndNames = new StageConfig.TypeAndNames();
                        config.elementColors.Add(color, typeAndNames);
                        typeAndNames.name = string.Empty;
                        typeAndNames.type = type;
                        var posesData = elementTypeData["names"];
                        for (int j = 0; j < posesData.Count; j++) {
                            var poseData = posesData[j];
                            var pos = new StageConfig.TypeAndNames.OnePos();
                            typeAndNames.poses.Add(pos);
                            // Steps by two through the pairs, so an inner array of odd length
                            // would index past its end.
                            for (int k = 0; k < poseData.Count; k += 2) {
                                var probData = poseData[k];
                                var nameData = poseData[k + 1];
                                var onePoseName = new StageConfig.TypeAndNames.OnePos.OneName();
                                pos.names.Add(onePoseName);
                                onePoseName.prob = (float)(double)probData;
                                onePoseName.name = (string)nameData;
                            }
                        }
                    }
                    else if (elementTypeData.Keys.Contains("name")) {
                        var name = (string)elementTypeData["name"];
                        var typeAndName = new StageConfig.TypeAndName();
                        config.elementColors.Add(color, typeAndName);
                        typeAndName.type = type;
                        typeAndName.name = name;
                        // The colour mapped to type laneUnitBase also names the default lane unit
                        // for modules.
                        if (typeAndName.type == "laneUnitBase") {
                            config.laneUnitBase = typeAndName.name;
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Each unit name maps to image sets keyed by a binary string. "101" is parsed in base 2 to
        /// key 5, and each key holds a list of file names.
        /// </summary>
        private static bool readTileUnits(LitJson.JsonData tileUnitsData, StageConfig.TileUnits tileUnits) {
            foreach (System.Collections.DictionaryEntry unit in tileUnitsData as System.Collections.IDictionary) {
                var name = unit.Key.ToString();
                var imagesSets = new StageConfig.TileImages();
                tileUnits.Add(name, imagesSets);
                var unitKeys = unit.Value as LitJson.JsonData;
                foreach (System.Collections.DictionaryEntry imagesSetEntry in unitKeys as System.Collections.IDictionary) {
                    var imagesSetType = System.Convert.ToUInt32(imagesSetEntry.Key.ToString(), 2);
                    var fileset = new StageConfig.Files();
                    imagesSets.Add(imagesSetType, fileset);
                    var files = imagesSetEntry.Value as LitJson.JsonData;
                    for (int i = 0; i < files.Count; i++) {
                        fileset.Add(files[i].ToString());
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Like readTileUnits, but each unit also stores its integer laneType. Its "images" array
        /// is keyed by index, so the first set gets key 0, the second key 1, and so on.
        /// </summary>
        private static bool readLaneUnits(LitJson.JsonData tileUnitsData, StageConfig.TileUnits tileUnits, StageConfig.LaneTypes laneTypes) {
            foreach (System.Collections.DictionaryEntry laneType in tileUnitsData as System.Collections.IDictionary) {
                var name = laneType.Key.ToString();
                var imagesSets = new StageConfig.TileImages();
                tileUnits.Add(name, imagesSets);
                var unitKeys = laneType.Value as LitJson.JsonData;

                laneTypes.Add(name, (int)unitKeys["laneType"]);

                var imagesData = unitKeys["images"];
                for (int i = 0; i < imagesData.Count; i++) {
                    var imagesSetType = (uint)i;
                    var fileset = new StageConfig.Files();
                    imagesSets.Add(imagesSetType, fileset);
                    var files = imagesData[i];
                    for (int j = 0; j < files.Count; j++) {
                        fileset.Add(files[j].ToString());
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Reads title, description and four success strings into slots 0 to 3 of success. Then it
        /// reads type-specific conditions, rewards, optional companion heroes and the optional
        /// start bubble text.
        /// </summary>
        private static bool readGoalConfig(LitJson.JsonData goalData, StageConfig.Goal goal) {

            goal.title = (string)goalData["title"];
            goal.desc = (string)goalData["description"];
            goal.success[0] = (string)goalData["success0"];
            goal.success[1] = (string)goalData["success1"];
            goal.success[2] = (string)goalData["success2"];
            goal.success[3] = (string)goalData["success3"];
            if (goalData.Keys.Contains("limitTime")) {
                // limitTime is multiplied by 100 and truncated, so 12.345 becomes 1234; a missing
                // key gives 0.
                goal.limitTimeMS = (int)((double)goalData["limitTime"] * 100);
            } else {
                goal.limitTimeMS = 0;
            }

            goal.type = (string)goalData["type"];
            
            if (goal.type == "alive") {
                // do nothing.

            } else if (goal.type == "time") {
                // Each time condition is scaled the same way: 2.5 becomes a count of 250.
                var conditionsData = goalData["conditions"];
                for (int i = 0; i < conditionsData.Count; i++) {
                    var count = (int)((double)conditionsData[i] * 100);
                    var condition = new StageConfig.Goal.Condition();
                    goal.conditions.Add(condition);
                    condition.count = count;
                }

            } else if (goal.type == "item" || goal.type == "monster" || goal.type == "coin") {
                goal.targetName = (string)goalData["targetName"];
                var conditionsData = goalData["conditions"];
                for (int i = 0; i < conditionsData.Count; i++) {
                    var countData = conditionsData[i];
                    var condition = new StageConfig.Goal.Condition();
                    goal.conditions.Add(condition);
                    condition.det = (float)(double)countData["det"];
                    condition.undet = (float)(double)countData["undet"];
                }
            }

            var rewardsData = goalData["rewards"];
            for (int i = 0; i < rewardsData.Count; i++) {
                var reward = (int)rewardsData[i];
                goal.rewards.Add(reward);
            }

            if (goalData.Keys.Contains("otherHeroes")) {
                var ohsData = goalData["otherHeroes"];
                for (int i = 0; i < ohsData.Count; i++) {
                    var type = (string)ohsData[i];
                    HeroType ht = HeroType.NONE;
                    // Only the codes DT, SG, TK and PH are accepted; any other string stays NONE
                    // and is skipped.
                    switch (type) {
                    case "DT": ht = HeroType.DT; break;
                    case "SG": ht = HeroType.SG; break;
                    case "TK": ht = HeroType.TK; break;
                    case "PH": ht = HeroType.PH; break;
                    }
                    if (ht == HeroType.NONE) {
                        continue;
                    }
                    goal.otherHeroes.Add(ht);
                }
            }

            if (goalData.Keys.Contains("startBubbleChat")) {
                goal.startBubbleChat = (string)goalData["startBubbleChat"];
            } else {
                goal.startBubbleChat = string.Empty;
            }

            return true;
        }

        #endregion


        #region module json

        /// <summary>
        /// Returns false if the version differs from Common.moduleVersion. The "lanes" key is
        /// optional; without it lanes and lanePosTypes keep their earlier values, which image
        /// placements may fill later. Lane types are read only when forVillage is false.
        /// </summary>
        public static bool readModuleConfig(LitJson.JsonData root, StageConfig.TileUnits laneUnits, StageConfig.LaneTypes laneTypes, StageConfig.TileUnits wallUnits, ModuleConfig config, string moduleName, UnityEngine.AssetBundle bundle, bool forVillage = false) {

            config.version = (string)root["config"]["version"];
            if (config.version != Common.moduleVersion) {
                return false;
            }
            config.moduleFile = moduleName;
            config.assetBundle = bundle;
            config.length = (uint_pos)(int)root["config"]["length"];
            config.spawnLane = (int)root["config"]["spawnLane"];

            if (root["config"].Keys.Contains("lanes")) {
                var lanesData = root["config"]["lanes"];
                // lanes and walls use the same row format: a position followed by one unit name
                // per floor.
                readTiles(lanesData, config.length, laneUnits, ref config.lanes);
                if (!forVillage) {
                    readLanesMore(lanesData, config.length, laneTypes, ref config.lanePosTypes);
                }
            }

            var wallsData = root["config"]["walls"];
            readTiles(wallsData, config.length, wallUnits, ref config.walls);

            return true;
        }

        /// <summary>
        /// Each row is [pos, unit for floor 1, unit for floor 2, ...]. Rows whose pos lies at or
        /// past length are dropped, except pos 0, which is always kept. Slot 0 of tileImages is
        /// left unset, since floors start at 1.
        /// </summary>
        private static bool readTiles(LitJson.JsonData tilesData, uint_pos length, StageConfig.TileUnits tileUnits, ref ModuleConfig.Tile[] tiles) {
            var result = new List<ModuleConfig.Tile>();
            for (int i = 0; i < tilesData.Count; i++) {
                var lanesData = tilesData[i];
                var pos = (uint_pos)(int)lanesData[0];
                if (pos >= length && pos != 0) continue;
                var tile = new ModuleConfig.Tile();
                result.Add(tile);
                tile.pos = pos;
                tile.tileImages = new StageConfig.TileImages[lanesData.Count];
                for (int floor = 1; floor < lanesData.Count; floor++) {
                    tile.tileImages[floor] = tileUnits[lanesData[floor].ToString()];
                }
            }
            tiles = result.ToArray();
            return true;
        }

        /// <summary>
        /// Same row format and filter as readTiles, but each unit name is mapped to its lane type
        /// number instead of its images.
        /// </summary>
        private static bool readLanesMore(LitJson.JsonData tilesData, uint_pos length, StageConfig.LaneTypes laneTypes, ref ModuleConfig.LanePosType[] lanePosTypes) {
            var result = new List<ModuleConfig.LanePosType>();
            for (int i = 0; i < tilesData.Count; i++) {
                var lanesData = tilesData[i];
                var pos = (uint_pos)(int)lanesData[0];
                if (pos >= length && pos != 0) continue;
                var lanePosType = new ModuleConfig.LanePosType();
                result.Add(lanePosType);
                lanePosType.pos = pos;
                lanePosType.laneTypes = new int[lanesData.Count];
                for (int floor = 1; floor < lanesData.Count; floor++) {
                    lanePosType.laneTypes[floor] = laneTypes[lanesData[floor].ToString()];
                }
            }
            lanePosTypes = result.ToArray();
            return true;
        }

        /// <summary>
        /// Each "include" path is loaded from Resources, even for modules in a bundle. Null entries
        /// and files that fail to load are skipped, and the method returns false only when there is
        /// no include key.
        /// </summary>
        private static bool readAdditionalSnippets(LitJson.JsonData root, Snippets snippets) {
            if (!(root["config"] as System.Collections.IDictionary).Contains("include")) return false;
            var includesData = root["config"]["include"];
            for (int i = 0; i < includesData.Count; i++) {
                var includeFile = (string)includesData[i];
                if (includeFile == null) continue;
                var includeRoot = loadJsonFile(includeFile);
                if (includeRoot == null) continue;
                readSnippets(includeRoot, snippets);
            }
            return true;
        }

        /// <summary>
        /// Empty names and names already present are skipped, so the first definition of a name is
        /// kept.
        /// </summary>
        private static bool readSnippets(LitJson.JsonData root, Snippets snippets) {
            if (!root.Keys.Contains("snippets")) return false;
            var snippetsData = root["snippets"];
            for (int i = 0; i < snippetsData.Count; i++) {
                var snippetData = snippetsData[i];
                var name = (string)snippetData["name"];
                if (name == string.Empty) {
                    continue;
                }
                if (snippets.ContainsKey(name)) {
                    continue;
                }
                var snippet = new Snippet();
                snippets.Add(name, snippet);
                var elementsData = snippetData["elements"];
                readElements(elementsData, snippet.elements);
            }
            return true;
        }

        /// <summary>
        /// Handles three placement types: "basic" elements inline, "img" elements decoded from a
        /// picture, and "snippet" references with positions. Any other type is ignored. Snippet
        /// names are only resolved when the stage is applied.
        /// </summary>
        private static bool readPlacements(LitJson.JsonData root, StageConfig levelConfig, ModuleConfig moduleConfig, Placements placements) {
            var placementsData = root["placements"];
            for (int i = 0; i < placementsData.Count; i++) {
                var placementData = placementsData[i];
                var type = (string)placementData["type"];
                if (type == "basic") {
                    var placement = new BasicPlacement();
                    placements.Add(placement);
                    var elementsData = placementData["elements"];
                    readElements(elementsData, placement.elements);
                } else if (type == "img") {
                    var placement = new BasicPlacement();
                    placements.Add(placement);
                    readImgPlacement(placementData, levelConfig, moduleConfig, placement.elements);
                } else if (type == "snippet") {
                    var placement = new SnippetPlacement();
                    placements.Add(placement);
                    var name = (string)placementData["name"];
                    placement.name = name;
                    var positionData = placementData["position"];
                    for (int j = 0; j < positionData.Count; j++) {
                        placement.poses.Add((uint_pos)(int)positionData[j]);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads a texture whose width must equal the module length, since pixel (x, y) is read at
        /// index y * length + x. Unity's GetPixels32 lists rows from the bottom up. The rows are
        /// read in five bands of three starting at row 1, one band per lane. Returns false if the
        /// texture cannot be loaded.
        /// </summary>
        private static bool readImgPlacement(LitJson.JsonData imgPlacementData, StageConfig levelConfig, ModuleConfig moduleConfig, Elements elements) {
            var elementColors = levelConfig.elementColors;

            var image = (string)imgPlacementData["image"];
            if (image.StartsWith("&")) {
                // A leading "&" is replaced by the module file path; for example, module
                // "stages/s1/m1" and "&_img" give "stages/s1/m1_img".
                image = moduleConfig.moduleFile + image.Remove(0, 1);
            }
            UnityEngine.Texture2D tex = null;
            if (moduleConfig.assetBundle == null) {
                tex = UnityEngine.Resources.Load<UnityEngine.Texture2D>(image);
            } else {
                tex = moduleConfig.assetBundle.LoadAsset<UnityEngine.Texture2D>(image + ".png");
            }
            if (tex == null) return false;
            var colors = tex.GetPixels32();
            // The pixels have been copied into colors, so the texture can be unloaded before
            // decoding.
            UnityEngine.Resources.UnloadAsset(tex);
            int xMax = (int)moduleConfig.length;
            var lane = Floor.ONE;
            // Hole pass: only the first row of each lane band is read. A pixel with no colour
            // entry or of type item extends a hole run. Any other known colour closes the run.
            // Example with length 6: a wall colour at 0, unknown at 1 to 3, a lane colour at 4 and
            // unknown at 5 give holes (pos 1, length 3) and (pos 5, length 1).
            for (int y = 1; y < 16; y += 3) {   // 3-floor-height
                var beginX = 0;
                var isHere = false;
                for (int x = 0; x < xMax; x++) {
                    var color = Helper.Color32ToUInt(colors[y * xMax + x]);
                    StageConfig.TypeAndName typeAndName;
                    if (elementColors.TryGetValue(color, out typeAndName)) {
                        if (typeAndName.type != "item") {
                            var endX = x;
                            if (isHere) {
                                addElementsToList<Hole>(string.Empty, lane, 0, (uint_pos)beginX, (uint_pos)(endX - beginX), elements.holes);
                                isHere = false;
                            }
                            beginX = x + 1;
                        } else {
                            isHere = true;
                        }
                    } else {
                        isHere = true;
                    }
                }
                if (isHere) addElementsToList<Hole>(string.Empty, lane, 0, (uint_pos)beginX, (uint_pos)(xMax - beginX), elements.holes);
                lane++;
            }

            // Element pass: every column is read in all three rows of each band, and the row
            // within a band becomes sub -1, 0 or 1. Lane colours found here rebuild the module's
            // lane units from scratch through posUnitsList.
            resetLane(moduleConfig);
            for (int x = 0; x < xMax; x++) {
                lane = Floor.ONE;
                for (int y = 1; y < 16; y += 3) {   // 3-floor-height
                    for (int height = 0; height < 3; height++) {
                        readElementsToListFromColors(Helper.Color32ToUInt(colors[(y + height) * xMax + x]), lane, height, (uint_pos)x, elementColors, levelConfig, moduleConfig, elements);
                    }
                    lane++;
                }
            }
            // Replaces whatever lanes and lane types the module config held with those built from
            // the picture.
            applyLanes(moduleConfig.length, levelConfig.laneUnits, levelConfig.laneTypes, ref moduleConfig.lanes, ref moduleConfig.lanePosTypes);
            return true;
        }

        /// <summary>
        /// Colours not in the map are ignored. Plain entries add one element named by the entry.
        /// Entries with name lists pick names at random. Both lane unit types record a lane change
        /// at this column instead of adding an element.
        /// </summary>
        private static void readElementsToListFromColors(uint color, int lane, int height, uint_pos pos, Dictionary<uint, StageConfig.TypeAndName> elementColors, StageConfig levelConfig, ModuleConfig moduleConfig, Elements elements) {
            StageConfig.TypeAndName tname;
            if (!elementColors.TryGetValue(color, out tname)) {
                return;
            }
            var tnames = tname as StageConfig.TypeAndNames;
            var sub = height - 1;
            switch (tname.type) {
            case "item":
                if (tnames == null) {
                    addElementsToList<Item>(tname.name, lane, sub, pos, 1, elements.items);
                } else {
                    addRandomElementsToList<Item>(tnames.poses, lane, sub, pos, elements.items, levelConfig.random);
                }
                break;
            case "obstacle":
                if (tnames == null) {
                    addElementsToList<Obstacle>(tname.name, lane, sub, pos, 1, elements.obstacles);
                } else {
                    addRandomElementsToList<Obstacle>(tnames.poses, lane, sub, pos, elements.obstacles, levelConfig.random);
                }
                break;
            case "monster":
                if (tnames == null) {
                    addElementsToList<Monster>(tname.name, lane, sub, pos, 1, elements.monsters);
                } else {
                    addRandomElementsToList<Monster>(tnames.poses, lane, sub, pos, elements.monsters, levelConfig.random);
                }
                break;
            case "equipment":
                if (tnames == null) {
                    addElementsToList<Equipment>(tname.name, lane, sub, pos, 1, elements.equipments);
                } else {
                    addRandomElementsToList<Equipment>(tnames.poses, lane, sub, pos, elements.equipments, levelConfig.random);
                }
                break;
            case "laneUnitBase":
                addLane(tname.name, lane, pos, moduleConfig);
                break;
            case "laneUnit":
                addLane(tname.name, lane, pos, moduleConfig);
                break;
            }
        }

        private static void addElementsToList<T>(string name, int lane, int sub, uint_pos pos, uint_pos length, List<T> set) where T : Element, new() {
            var element = new T();
            element.name = name;
            element.lane = lane;
            element.sub = sub;
            element.pos = pos;
            element.length = length;
            set.Add(element);
        }

        /// <summary>
        /// For each listed position i, draws a value from 0 to 99999 and walks the cumulative
        /// probabilities scaled by 100000. It places the first name whose running sum reaches the
        /// draw, at pos + i. With probabilities 0.3 and 0.7 and a draw of 45000, 30000 is too low
        /// and 100000 reaches it, so the second name is used. If the probabilities add up to less
        /// than 1, a high draw places nothing.
        /// </summary>
        private static void addRandomElementsToList<T>(List<StageConfig.TypeAndNames.OnePos> poses, int lane, int sub, uint_pos pos, List<T> set, System.Random random) where T : Element, new() {
            for (int i = 0; i < poses.Count; i++) {
                var pose = poses[i];
                var orderPrec = 100000;
                var order = random.Next(orderPrec);
                var prob = 0;
                for (int j = 0; j < pose.names.Count; j++) {
                    var oneName = pose.names[j];
                    var p = (int)(oneName.prob * orderPrec);
                    prob += p;
                    if (prob >= order) {
                        var name = oneName.name;
                        addElementsToList<T>(name, lane, sub, pos + (uint_pos)i, 1, set);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each entry is [name, lane, pos, length]; sub is always 0.
        /// </summary>
        private static void readEachElements<T>(LitJson.JsonData data, List<T> set) where T : Element, new() {
            for (int i = 0; i < data.Count; i++) {
                var elementData = data[i];
                addElementsToList<T>((string)elementData[0], (int)elementData[1], 0, (uint_pos)(int)elementData[2], (uint_pos)(int)elementData[3], set);
            }
        }

        /// <summary>
        /// Holes and antiholes share the format [lane, pos, length] and the same list; antiholes
        /// carry the name "anti". A value that is not a JSON object adds nothing and returns false.
        /// </summary>
        private static bool readElements(LitJson.JsonData elementsData, Elements elements) {
            if (!elementsData.IsObject) return false;
            if ((elementsData as System.Collections.IDictionary).Contains("holes")) {
                var holesData = elementsData["holes"];
                for (int i = 0; i < holesData.Count; i++) {
                    var holeData = holesData[i];
                    addElementsToList<Hole>(string.Empty, (int)holeData[0], 0, (uint_pos)(int)holeData[1], (uint_pos)(int)holeData[2], elements.holes);
                }
            }
            if ((elementsData as System.Collections.IDictionary).Contains("antiholes")) {
                var holesData = elementsData["antiholes"];
                for (int i = 0; i < holesData.Count; i++) {
                    var holeData = holesData[i];
                    addElementsToList<Hole>("anti", (int)holeData[0], 0, (uint_pos)(int)holeData[1], (uint_pos)(int)holeData[2], elements.holes);
                }
            }
            if ((elementsData as System.Collections.IDictionary).Contains("obstacles")) {
                readEachElements<Obstacle>(elementsData["obstacles"], elements.obstacles);
            }
            if ((elementsData as System.Collections.IDictionary).Contains("items")) {
                readEachElements<Item>(elementsData["items"], elements.items);
            }
            if ((elementsData as System.Collections.IDictionary).Contains("monsters")) {
                readEachElements<Monster>(elementsData["monsters"], elements.monsters);
            }
            if ((elementsData as System.Collections.IDictionary).Contains("equipments")) {
                readEachElements<Equipment>(elementsData["equipments"], elements.equipments);
            }
            return true;
        }

        /// <summary>
        /// Starts a fresh run-length list with one entry at position 0. Every floor slot, slot 0
        /// included, is set to the module's laneUnitBase, so floors with no lane colour keep the
        /// base unit.
        /// </summary>
        private static void resetLane(ModuleConfig moduleConfig) {
            posUnitsList.Clear();
            var posUnits = new PosUnits();
            posUnits.pos = 0;
            for (var floor = 0; floor < posUnits.floorUnits.Length; floor++) {
                posUnits.floorUnits[floor] = moduleConfig.laneUnitBase;
            }
            posUnitsList.Add(posUnits);
        }

        /// <summary>
        /// Does nothing if the latest entry already has this unit on the lane. If the latest entry
        /// is at the same position, it is changed in place. Otherwise a copy with the one lane
        /// changed is appended. Columns arrive in rising x order, so entries stay sorted by
        /// position.
        /// </summary>
        private static void addLane(string name, int lane, uint_pos pos, ModuleConfig moduleConfig) {
            var posUnits = posUnitsList[posUnitsList.Count - 1];
            if (posUnits.floorUnits[lane] != name) {
                if (posUnits.pos == pos) {
                    posUnits.floorUnits[lane] = name;
                } else {
                    var newPosUnits = new PosUnits();
                    newPosUnits.pos = pos;
                    newPosUnits.floorUnits = new string[posUnits.floorUnits.Length];
                    posUnits.floorUnits.CopyTo(newPosUnits.floorUnits, 0);
                    newPosUnits.floorUnits[lane] = name;
                    posUnitsList.Add(newPosUnits);
                }
            }
        }

        private class PosUnits {
            public uint_pos pos;
            /// <summary>
            /// Sized lanesCount + 1 so floors can be indexed from 1.
            /// </summary>
            public string[] floorUnits = new string[Common.lanesCount + 1];
        }

        /// <summary>
        /// Turns each posUnitsList entry into one tile and one lane-type row at the same position,
        /// skipping entries at or past length except position 0. It runs after the element pass has
        /// filled posUnitsList through addLane.
        /// </summary>
        private static void applyLanes(uint_pos length, StageConfig.TileUnits tileUnits, StageConfig.LaneTypes laneTypes, ref ModuleConfig.Tile[] tiles, ref ModuleConfig.LanePosType[] lanePosTypes) {
            var laneUnits = new List<ModuleConfig.Tile>();
            var laneTypesMore = new List<ModuleConfig.LanePosType>();
            for (int i = 0; i < posUnitsList.Count; i++) {
                var posUnits = posUnitsList[i];
                var pos = posUnits.pos;
                if (pos >= length && pos != 0) continue;
                var laneUnit = new ModuleConfig.Tile();
                laneUnits.Add(laneUnit);
                laneUnit.pos = pos;
                laneUnit.tileImages = new StageConfig.TileImages[posUnits.floorUnits.Length];
                var laneTypesPos = new ModuleConfig.LanePosType();
                laneTypesMore.Add(laneTypesPos);
                laneTypesPos.pos = pos;
                laneTypesPos.laneTypes = new int[posUnits.floorUnits.Length];
                // Floor 0 is skipped, as in readTiles, so slot 0 of both arrays stays unset.
                for (int floor = 1; floor < posUnits.floorUnits.Length; floor++) {
                    laneUnit.tileImages[floor] = tileUnits[posUnits.floorUnits[floor]];
                    laneTypesPos.laneTypes[floor] = laneTypes[posUnits.floorUnits[floor]];
                }
            }
            tiles = laneUnits.ToArray();
            lanePosTypes = laneTypesMore.ToArray();
        }

        #endregion

    }

}
