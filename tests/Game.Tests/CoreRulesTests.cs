using logic;
using logic.level;
using phys;
using System.Reflection;
using UnityEngine;
using Xunit;
using Stage = logic.Stage;

namespace Game.Tests
{
    // The rules of lanes, walls, controls, states, input, entities and the physics world that BaseHero and the stage rest on.
    public class CoreRulesTests
    {
        const TwoWaysControllerAct.State Begin = TwoWaysControllerAct.State.BEGIN, End = TwoWaysControllerAct.State.END;
        const TwoWaysControllerAct.Dir Up = TwoWaysControllerAct.Dir.UP, Down = TwoWaysControllerAct.Dir.DOWN;

        class Probe : Entity
        {
            public void Move(Vector3 velocity) { _velocity = velocity; applyVelocity(); }
        }

        class Counter : Body
        {
            public int Updates, Releases;
            public override void update(uint seq) { Updates++; setPosX(Transform.position.x + 1f); }
            public override void release() { Releases++; }
        }

        static Lane NewLane(Floor floor, uint length, params uint[] holes)
        {
            var lane = new Lane(1f, 2f, floor);
            lane.clearHoles(length);
            for (int i = 0; i < holes.Length; i += 2) lane.addHoles(new Hole { pos = holes[i], length = holes[i + 1] }, 0, length);
            return lane;
        }

        static string Types(Wall wall) => string.Join(",", Enumerable.Range(0, wall.getLength()).Select(wall.getDatum));

        [Fact]
        public void LaneTypesHolesAntiholesAndEndsFollowTheOrderOfTheLevelData()
        {
            var lane = NewLane(Floor.ONE, 14);
            // a second module from 4: jumper at its 2, plain after, none (empty) from its 6
            ModuleConfig.LanePosType Row(uint pos, int type) => new ModuleConfig.LanePosType { pos = pos, laneTypes = new[] { 0, type } };
            lane.setupLaneTypes(4, 10, new[] { Row(0, 1), Row(2, 2), Row(3, 1), Row(6, 0) });
            Assert.Equal("11111121110000", LevelDataTests.Digits(lane, 0, 14));
            lane.addHoles(new Hole { pos = 1, length = 3 }, 0, 3);            // cut at the module end (3)
            lane.addHoles(new Hole { pos = 5, length = 3 }, 0, 14);
            lane.addHoles(new Hole { name = "anti", pos = 6, length = 1 }, 0, 14);   // the jumper comes back
            lane.addHoles(new Hole { name = "anti", pos = 11, length = 2 }, 0, 14);  // ground on a none lane
            Assert.Equal("10011020110110", LevelDataTests.Digits(lane, 0, 14));
            lane.arrangeData(1);
            // only plain ground right before a gap becomes an end unit; units outside the stage are empty
            Assert.Equal("70017020170170", LevelDataTests.Digits(lane, 0, 14));
            Assert.Equal("00", LevelDataTests.Digits(lane, -1, 0) + LevelDataTests.Digits(lane, 14, 15));
        }

        [Fact]
        public void WallTypesComeFromTheLanesAboveAndBesideAndRandomHolesKeepAWallBetween()
        {
            var random = new System.Random(1);
            Lane l1 = NewLane(Floor.ONE, 8, 6, 2), l2 = NewLane(2, 8, 2, 3);   // unit 5 keeps its cell
            Wall w1 = new Wall(random, 1f, 2f, Floor.ONE), w2 = new Wall(random, 1f, 2f, 2), w3 = new Wall(random, 1f, 2f, 3);
            // LevelSerializer's order: from the top lane down, each wall also stands under the one above; the topper copies.
            w2.makeWallFromLane(l2);
            w1.makeWallFromLane(l1);
            w1.addGradual(w2);
            w3.makeWallTopper(w2);
            w3.decideTypes(null, w2);
            w2.decideTypes(w3, w1);
            w1.decideTypes(w2, null);
            // bits: above, left, itself, right, below
            Assert.Equal(Wall.TYPE_11111 + ",15,31,31", Types(w1));
            Assert.Equal("29,0,23,31", Types(w2));
            Assert.Equal("13,0,7,15", Types(w3));

            var w = new Wall(random, 1f, 2f, Floor.ONE);
            w.makeWallFromLane(NewLane(Floor.ONE, 16));
            w.addRandomHoles(4, 12, 1f, 2, 2);
            w.decideTypes(null, null);
            Assert.Equal("15,13,0,0,5,0,0,7", Types(w));
        }

        [Fact]
        public void APressActsAtOnceAndAgainOnLandingOnlyWithinItsWindowAndAHeldWayActsAtEveryLanding()
        {
            Common.resetBPM(120);   // as every shipped stage sets it: the window is half the rise of a jump, 7 steps
            int up = 0, down = 0;
            var con = new TwoWaysControllerAct();
            con.initialize(() => up++, () => down++);
            con.input(Begin, Up, 100);
            con.input(End, Up, 101);
            Assert.Equal(1, up);
            con.actFromInput(107);
            con.actFromInput(107);
            Assert.Equal(2, up);   // once
            con.input(Begin, Down, 200);
            con.input(End, Down, 201);
            con.actFromInput(208);
            Assert.Equal(1, down);   // stale
            con.input(Begin, Up, 300);
            con.actFromInput(301);
            con.actFromInput(900);
            Assert.Equal(5, up);
            con.input(Begin, Down, 901);   // the last pressed way acts, then the one still held
            con.actFromInput(902);
            con.input(End, Down, 903);
            con.actFromInput(904);
            Assert.Equal((3, 6), (down, up));
            con.input(End, Up, 905);
            con.actFromInput(906);
            con.input(Begin, Up, 907);
            con.endInput();
            con.resetReserved();
            con.actFromInput(908);
            Assert.Equal((3, 7), (down, up));
        }

        [Fact]
        public void TransitRunsThePushedFunctionsOfThatStateOnlyInTheirOrder()
        {
            var sc = new StateController();
            sc.reset(typeof(Stage.State), Stage.State.COUNT);
            string log = "";
            sc.pushFuncTransit(typeof(Stage.State), Stage.State.RUN, () => log += "a");
            sc.pushFuncTransit(typeof(Stage.State), Stage.State.COMPLETE, () => log += "c");
            sc.pushFuncTransit(typeof(Stage.State), Stage.State.RUN, () => log += "b");
            sc.transit(Stage.State.RUN);
            Assert.Equal(("ab", Stage.State.RUN), (log, sc.CurrentState));
            sc.transit(Stage.State.READY);
            sc.transit(Stage.State.COMPLETE);
            Assert.Equal(("abc", Stage.State.COMPLETE), (log, sc.CurrentState));
        }

        [Fact]
        public void EscapeCallsOnlyTheTopBackFunctionOncePerFrame()
        {
            Play play = LevelDataTests.Launched();
            // The Ready screen has pushed its back; a function pushed on it takes Escape instead.
            var stage = (Stage)typeof(ManagerScript).GetField("_stage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ManagerScript.This);
            int calls = 0;
            stage.InputManager.pushAndroidBackFunc(() => calls++);
            play.Run("key Escape\nwait 1");
            Assert.Equal(1, calls);
            Assert.Equal("GAME", play.Scene);
            stage.InputManager.popAndroidBackFunc();
            play.Run("key Escape\nwait 3");
            Assert.Equal(1, calls);
            Assert.Equal("SELECTSTAGE", play.Scene);
        }

        [Fact]
        public void BodiesStayOnTheLaneGridAndFallOnlyOnceDeepInAHole()
        {
            LevelDataTests.Launched();
            Stage stage = LevelDataTests.Build("level/W1/S1/stage");
            var probe = new Probe();
            probe.reset(stage, (BodyId)999, Common.heroRadius);
            for (int f = 1; f <= stage.LanesCount; f++)
            {
                stage.Hero.moveToLane(f);
                Assert.True(stage.Hero.isOnCurrentLane(), "lane " + f);
                probe.moveToLane(f);
                Assert.Equal(stage.Hero.Transform.position.y, probe.Transform.position.y);
            }
            // running along: x on the 1/discreteRatio grid (cut toward zero), y untouched even off the grid
            probe.setPosY(probe.Transform.position.y + 0.00003f);
            float y = probe.Transform.position.y, x = 0f, v = Common.heroRunningSpeed * 1.37f;
            for (int i = 0; i < 200; i++)
            {
                probe.Move(new Vector3(v, 0f, 0f));
                x = (long)((x + v * Common.fixedDeltaTime) * Common.discreteRatio) / Common.discreteRatio;
                Assert.Equal(x, probe.Transform.position.x);
            }
            Assert.Equal(y, probe.Transform.position.y);

            // a hole at units 10-12 (x 8.0 to 10.4): falling needs both sides a quarter unit in
            var lane = stage.getLane(Floor.ONE);
            lane.clearHoles(30);
            lane.addHoles(new Hole { pos = 10, length = 3 }, 0, 30);
            lane.arrangeData(1);
            bool FallsAt(float px) { probe.setPosX(px); return probe.checkFallDown(Floor.ONE); }
            Assert.Equal((false, true, true, false), (FallsAt(8.1f), FallsAt(8.25f), FallsAt(10.15f), FallsAt(10.3f)));
        }

        [Fact]
        public void GroupsReplaceOnlyErasedBodiesAndTheWorldKeepsTwoStatesToBlend()
        {
            var world = new World();
            Group group = world.getGroup(GID.entity);
            Counter a = new Counter(), b = new Counter();
            a.reset((BodyId)7);
            b.reset((BodyId)7);
            Assert.True(group.addBody(a));
            Assert.False(group.addBody(b));   // the id is taken
            world.update(0, false);           // the first state only
            world.update(1, false);
            Assert.Equal((1, 1f, 0f), (a.Updates, a.Transform.position.x, b.Transform.position.x));
            var blend = new phys.State();
            blend.updateFromStates(0.25f, world.CurrentState, world.PreviousState);
            Assert.Equal(0.25f, blend.getTransformById(GID.entity, (BodyId)7).position.x);
            a.BodyState.toggleOnAbsoluteTransformForThisFrame();   // a jump in place is not blended
            world.update(2, false);
            blend.updateFromStates(0.25f, world.CurrentState, world.PreviousState);
            Assert.Equal(2f, blend.getTransformById(GID.entity, (BodyId)7).position.x);
            world.update(3, true);            // paused: no body moves
            Assert.Equal(2, a.Updates);

            group.eraseBody((BodyId)7);
            Assert.Null(group.getBody((BodyId)7));
            Assert.True(group.addBody(b));    // an erased id is taken over, the old body released
            world.update(4, false);
            Assert.Equal((2, 1, 1, 0), (a.Updates, a.Releases, b.Updates, b.Releases));
        }
    }
}
