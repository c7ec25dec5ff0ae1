using logic;
using logic.level;
using Xunit;
using static Game.Tests.Play;
using Stage = logic.Stage;

namespace Game.Tests
{
    // LevelSerializer's branches on the stages in LevelData/ (copied to Resources/test/) and on the shipped stages.
    public class LevelDataTests
    {

        // A Player on the first stage's Ready screen: its scene and current stage let more stages be built.
        internal static Play Launched()
        {
            var play = new Play();
            play.Run(Launch);
            Assert.Equal("GAME", play.Scene);
            return play;
        }

        // Builds the stage as ManagerScript.gameStart does.
        internal static Stage Build(string stageFile)
        {
            var slzer = new LevelSerializer();
            Assert.True(slzer.loadStage(stageFile, null), stageFile);
            var stage = new Stage();
            stage.initialize(slzer.getRandom(), false, false, new logic.Game());
            Assert.True(slzer.applyAllToStageLogic(stage));
            stage.locateCustomEntities();
            return stage;
        }

        // The lane's data per unit as digits (0 empty, 1 ground, 2 jumper, 7 end).
        internal static string Digits(Lane lane, int from, int to)
        {
            var s = new System.Text.StringBuilder();
            for (int p = from; p < to; p++) s.Append(lane.getDatum(p));
            return s.ToString();
        }

        static string Units(Stage stage, int floor) => Digits(stage.getLane(floor), 0, stage.Game.StageLength);

        [Fact]
        public void EveryShippedStageLoadsAndBuildsWithItsGoalTargetsPlaced()
        {
            Launched();
            string root = UnityEngine.Resources.Folder;
            var files = Directory.GetFiles(Path.Combine(root, "level"), "stage.json", SearchOption.AllDirectories);
            Assert.True(files.Length >= 6);
            foreach (string f in files)
            {
                string file = Path.GetRelativePath(root, f).Replace('\\', '/').Replace(".json", "");
                Stage stage = Build(file);
                Assert.True(stage.Game.StageLength > Common.heroStartPos, file);
                var goal = stage.Game.Goal.getGoal();
                float targets = goal.type == "monster" ? stage.EntityManager.getDeterminedMonsterCount(goal.targetName)
                    : stage.EntityManager.getDeterminedItemCount(goal.targetName ?? "coin");
                Assert.True(goal.type == "time" || targets > 0, file + " places no " + goal.targetName);
                Assert.NotEqual((int)LaneType.empty, stage.getLane(stage.Game.SpawnLane).getDatum(0));
            }
        }

        [Fact]
        public void IncludedAndLocalSnippetsHolesAndAntiholesLandWhereTheirModuleIs()
        {
            Launched();
            Stage stage = Build("test/parse/stage");
            Assert.Equal(30, stage.Game.StageLength);
            // a: the included "gap" (the missing include before it is skipped) at 2, 12 and 19 (its hole past a's
            // end is cut, 25 is outside a); a hole over the jumper, whose antihole gives the jumper back; ground
            // before a gap becomes an end unit.
            Assert.Equal("11700020111170011111" + "1111111111", Units(stage, 1));
            // b has no "gap" of its own (snippets are per module); its hole is at its own 5.
            Assert.Equal("11111111111111111111" + "1111701111", Units(stage, 2));
            // antiholes put ground on a lane whose type is none.
            Assert.Equal("00000000170000000000" + "1111111111", Units(stage, 3));
            // 3 coins of "gap" (19 is inside a), 2 of b's "row"; the coin at a's 30 is past a's end.
            Assert.Equal(5f, stage.EntityManager.getDeterminedItemCount("coin"));
        }

        [Fact]
        public void EachModuleOrderEntryPicksOneModuleOfItsSetWithoutRepeats()
        {
            Launched();
            System.Random saved = misc.G.random;
            var orders = new HashSet<bool>();
            try
            {
                for (int seed = 0; seed < 20; seed++)
                {
                    misc.G.random = new System.Random(seed);
                    Stage stage = Build("test/pick/stage");
                    // solo, pair, solo, pair: p1 (8, hole at 1) thrice or p2 (12) once, each pair module once.
                    Assert.Equal(8 + 8 + 8 + 12, stage.Game.StageLength);
                    string lane = Units(stage, 2);
                    bool p1First = lane == "70111111" + "70111111" + "70111111" + "111111111111";
                    Assert.True(p1First || lane == "70111111" + "111111111111" + "70111111" + "70111111", lane);
                    orders.Add(p1First);
                }
            }
            finally { misc.G.random = saved; }
            Assert.Equal(2, orders.Count);
        }

        // The sprites of the background's layers in the scene, "-" for a layer that is off.
        static string Layers() => string.Join(" ", Enumerable.Range(1, 3).Select(i =>
            global::Player.Lookup("/Background/Layer" + i + "/left").GetComponent<UnityEngine.SpriteRenderer>() is var r && r.enabled ? r.sprite.name : "-"));

        [Fact]
        public void BackgroundLayersSwitchAtTheirSecondPositionAndAnImgPlacementBuildsWhatItsPixelsSay()
        {
            // W1/S1's layers: sky and hills from the start, sky and forest from unit 32 on.
            Play play = Launched();
            play.Run(Go + "wait 1");
            Assert.Equal("sky hills -", Layers());
            play.Run("wait 3");
            Assert.Equal("sky forest -", Layers());

            // W2/S2's second module is m2.png: ground on lanes 1-4 but for lane 3's hole at 40-42, four coins up each of lanes 1-3.
            Stage stage = Build("level/W2/S2/stage");
            Assert.Equal(new string('1', 39) + "7000" + new string('1', 21), Units(stage, 3).Substring(64));
            Assert.Equal(6f + 12f, stage.EntityManager.getDeterminedItemCount("coin"));
        }

        [Fact]
        public void AnotherVersionAMissingStageOrAMissingModuleIsRefused()
        {
            Assert.False(new LevelSerializer().loadStage("test/old/stage", null));
            Assert.False(new LevelSerializer().loadStage("test/none/stage", null));
            Assert.False(new LevelSerializer().loadStage("test/gone/stage", null));
        }
    }
}
