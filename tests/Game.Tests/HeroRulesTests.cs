/*
 * Drives the game with Play command scripts and reads the live Stage out of ManagerScript by
 * reflection. It then checks the hero by polling CurrentActState frame by frame and by hooks added
 * with pushFuncActed. Most tests edit the running stage ahead of the hero before letting frames
 * pass: holes through addHoles, lane types through SetType, obstacles through addBody. The factory
 * test needs only a launched game; it builds each entity directly and releases it at once.
 */
using System.Reflection;
using logic;
using Hole = logic.level.Hole;
using LanePosType = logic.level.ModuleConfig.LanePosType;
using Xunit;
using static Game.Tests.Play;
using Act = logic.BaseHero.ActState;
using Stage = logic.Stage;

namespace Game.Tests
{
    // The rules BaseHero rests on (landing, the pass-through window, the respawn lane, jump refusals) and the factories' names and obstacle hits.
    public class HeroRulesTests
    {

        /// <summary>
        /// Reads ManagerScript.This's private _stage field, so it shows the stage of whichever Play
        /// ran last; each test reads it only after its launch script has reached a running stage.
        /// </summary>
        static Stage Live => (Stage)typeof(ManagerScript).GetField("_stage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ManagerScript.This);

        // Runs frame by frame until the hero's act is the one given (at most 3 s).
        static void Until(Play play, Hero hero, Act act)
        {
            // The loop ends early once the act matches; if 180 single frames pass without it, the
            // Assert.Equal below fails and reports the last act seen instead of hanging.
            for (int f = 0; f < 180 && hero.CurrentActState != act; f++) play.Run("frames 1");
            Assert.Equal(act, hero.CurrentActState);
        }

        // Sets the floor's lane type over units [from, from+length).
        static void SetType(Stage stage, int floor, long from, uint length, int type)
        {
            // The array is indexed by floor, so it needs floor+1 entries; only the given floor's
            // entry is set and the others stay 0, e.g. floor 2 with type 1 gives {0,0,1}.
            var types = new int[floor + 1];
            types[floor] = type;
            stage.getLane(floor).setupLaneTypes((uint)from, length, new[] { new LanePosType { pos = 0, laneTypes = types } });
        }

        [Fact]
        public void AJumpUpLandsExactlyOnTheLaneAboveAndAJumpDownPassesItsOwnLaneToLandOnTheOneBelow()
        {
            var play = new Play();
            // The hero starts this run on lane 1, which is why a single jump up is expected to end
            // on lane 2.
            play.Run(Launch + Go + "wait 2\n" + Up);
            Hero hero = Live.Hero;
            // The up press has already switched the act within the same Run call, before any extra
            // frame.
            Assert.Equal(Act.JUMP_UP, hero.CurrentActState);
            Until(play, hero, Act.RUN);
            Assert.Equal((2, true), ((int)hero.CurrentLane, hero.isOnCurrentLane()));

            // Taken while the hero runs on lane 2, so this y is that lane's top; falling below it
            // while still in the air is the pass-through.
            float top2 = hero.Transform.position.y;
            bool passed = false;
            play.Run("wait 0.1\n" + Down);
            for (int f = 0; f < 120 && hero.CurrentActState == Act.JUMP_DOWN; f++)
            {
                play.Run("frames 1");
                // Only frames still in JUMP_DOWN count, so a hero that merely lands lower does not
                // set it; |= keeps it true once seen.
                passed |= hero.CurrentActState == Act.JUMP_DOWN && hero.Transform.position.y < top2;
            }
            Assert.True(passed);   // under its own lane's top, still in the air
            Assert.Equal((Act.RUN, 1, true), (hero.CurrentActState, (int)hero.CurrentLane, hero.isOnCurrentLane()));
        }

        [Fact]
        public void AHeroDeadOverAHoleRespawnsOneUnitBackOnTheNearestLaneWithGroundInvincible()
        {
            var play = new Play();
            play.Run(Launch + Go + "wait 0.5");
            Stage stage = Live;
            Hero hero = stage.Hero;
            // Four units ahead, so the hole opens in front of the hero rather than under it.
            long at = hero.CurrentUnitPos + 4;
            stage.getLane(1).addHoles(new Hole { pos = (uint)at, length = 30 }, 0, uint.MaxValue);
            // Ground (type 1) on lane 2 from the hero's unit for 40 units covers the whole 30-unit
            // hole from above, making lane 2 the nearest lane with ground at the respawn point.
            SetType(stage, 2, at - 4, 40, 1);
            // The extra life makes sure death leads to RESPAWN; life is read after it so the check
            // expects exactly one life spent.
            stage.Game.addLife(1);
            int life = stage.Game.Life;
            float deadX = 0f, spawnX = 0f;
            int spawnLane = 0;
            // Positions are taken inside the hook, at the frame the act starts, because by the
            // time Until returns the hero may have moved.
            hero.pushFuncActed(a =>
            {
                if (a == Act.DEAD) deadX = hero.Transform.position.x;
                if (a == Act.RESPAWN) (spawnX, spawnLane) = (hero.Transform.position.x, (int)hero.CurrentLane);
            });
            Until(play, hero, Act.DEAD);
            Until(play, hero, Act.RESPAWN);
            Assert.Equal((2, life - 1, BaseHero.HeroState.INVINCIBLE), (spawnLane, stage.Game.Life, hero.CurrentHeroState));
            // The respawn x must lie between one and one-plus-0.2 lane units behind the death x;
            // with a unit width of 1 and a death at x 10, that is 8.8 to 9.
            Assert.InRange(spawnX, deadX - Common.laneUnitWidth - 0.2f, deadX - Common.laneUnitWidth);
            Assert.True(hero.isOnCurrentLane());
            Until(play, hero, Act.RUN);
            Assert.Equal(2, (int)hero.CurrentLane);
        }

        // Under a hole in lane 2 the jump goes on past its peak: the up pressed while rising is reserved
        // until then and makes the one double jump; a third up is refused.
        [Fact]
        public void TheReservedDoubleJumpActsOnceAndJumpsOnAJumperTileOrInTheLastSixteenUnitsAreRefused()
        {
            var play = new Play();
            play.Run(Launch + Go + "wait 1.6");
            Stage stage = Live;
            Hero hero = stage.Hero;
            // A 12-unit hole on lane 2 from the hero's own unit leaves the jump from lane 1
            // nothing to land on, so it rises past its peak.
            stage.getLane(2).addHoles(new Hole { pos = (uint)(long)hero.CurrentUnitPos, length = 12 }, 0, uint.MaxValue);
            int ups = 0;
            bool landed = false;
            // landed latches at the first RUN, so ups counts only the jump-ups of this one
            // airborne stretch.
            hero.pushFuncActed(a => { if (a == Act.RUN) landed = true; else if (a == Act.JUMP_UP && !landed) ups++; });
            // The second up comes 4 frames into the rise; right after it only one JUMP_UP has
            // acted, so the press is held rather than used.
            play.Run(Up + "frames 4\n" + Up);
            Assert.Equal(1, ups);
            // Up to 60 frames for the held press to act at the peak.
            for (int f = 0; f < 60 && ups < 2; f++) play.Run("frames 1");
            Assert.Equal(2, ups);
            // A third up during the double jump; ups still being 2 at landing shows it was
            // refused.
            play.Run(Up);
            for (int f = 0; f < 120 && !landed; f++) play.Run("frames 1");
            Assert.Equal((2, true), (ups, landed));

            play.Run("wait 1");
            Assert.Equal(Act.RUN, hero.CurrentActState);
            // Six units of jumper type starting one unit behind the hero put it on a jumper tile.
            SetType(stage, (int)hero.CurrentLane, hero.CurrentUnitPos - 1, 6, LaneType.jumper);
            // ActCount is compared afterwards: if it is unchanged, neither the up nor the down
            // press started an act.
            uint count = hero.ActCount;
            play.Run(Up + Down + "frames 2");
            Assert.Equal((count, Act.RUN), (hero.ActCount, hero.CurrentActState));

            // Loops while the hero is at or before StageLength-16 or not running; with a stage
            // length of 300 it stops at unit 285 or later with the hero in RUN.
            for (int f = 0; f < 2000 && (hero.CurrentUnitPos <= stage.Game.StageLength - 16 || hero.CurrentActState != Act.RUN); f++) play.Run("frames 1");
            play.Run(Up + "frames 2");
            Assert.Equal(Act.RUN, hero.CurrentActState);
        }

        // Each name the data may use gives the class its view casts to; an item's name gives its coin value.
        [Fact]
        public void TheFactoriesGiveEachNameItsClassAndEachItemItsValue()
        {
            // Only a launched game is needed for a stage to build entities on; the Play it returns
            // is not kept.
            LevelDataTests.Launched();
            Stage stage = Live;
            // Each factory call takes the next id, so no two entities share a body id.
            uint id = 6000;
            void Maps(Type type, string names, Func<string, Entity> create)
            {
                // The type must match exactly, so a subclass of the expected class fails; the name
                // is the assertion message.
                foreach (string n in names.Split(',')) { Entity e = create(n); e.release(); Assert.True(e.GetType() == type, n); }
            }
            Func<string, Entity> monster = n => Monster.Create(stage, (phys.BodyId)id++, 1, n, 10);
            Maps(typeof(GroundMonster), "Skull,Punch,RollingStone,creeper,slime,SlimeOLV,ghast", monster);
            Maps(typeof(FlyingMonster), "Bee,FireFly", monster);
            Maps(typeof(BoxMonster), "CoinBox,WoodBox,RedTrsBox,StdPurpleTrsBox", monster);
            Maps(typeof(FourStatesMonster), "SktSword", monster);
            Maps(typeof(ThreeStatesMonster), "SlimeBasic,SlimeCap,SlimeMustache", monster);
            Maps(typeof(WaitAndGoMonster), "Bat,Arrow", monster);
            Func<string, Entity> obstacle = n => Obstacle.Create(stage, (phys.BodyId)id++, 1, n, 10);
            Maps(typeof(Trap), "Trap,Trap2,TrapForest,TrapStatic,TrapMuted,CircularSaw", obstacle);
            Maps(typeof(Bomb), "Bomb", obstacle);
            Maps(typeof(Poop), "Poop", obstacle);
            Maps(typeof(BananaPeel), "BananaPeel,BananaPeelBlue,BananaPeelRed", obstacle);
            Maps(typeof(Obstacle), "Fire,Jumper,Jumper2,SpeedTile,SlowTile", obstacle);
            Func<string, Entity> equipment = n => Equipment.Create(stage, (phys.BodyId)id++, 1, n, 10, "");
            // For these five the class's own name is the name passed to the factory.
            foreach (Type t in new[] { typeof(PanelReady), typeof(ShopTent), typeof(Portal), typeof(Stone), typeof(Tree) }) Maps(t, t.Name, equipment);
            Maps(typeof(Equipment), "PortalGate,VillageChest,HelpSignpost", equipment);
            // Each tuple is the name, its expected coin value and whether it counts as small.
            foreach (var (name, coins, small) in new[] { ("coin", 5, false), ("ring", 10, false), ("bit", 1, true), ("wing_s", 0, true), ("ring_s2", 0, true), ("wing_b", 0, false), ("star", 0, false) })
            {
                Item item = Item.Create(stage, (phys.BodyId)id++, 1, 0, name, 10);
                Assert.Equal((name, coins, small), (item.getItemType().name, item.getItemType().coinValue, item.getItemType().isSmall));
                item.release();
            }
        }

        // Placed on the hero's lane: a trap takes the shield and no life; the banana peel slides the hero on at 0.6 of its
        // speed, the poop knocks it up, neither costs a life; the trap then costs one and kills.
        [Fact]
        public void ABananaPeelSlidesAndPoopKnocksUpForNoLifeWhileATrapTakesTheShieldThenKills()
        {
            var play = new Play();
            play.Run(Launch + Go + "wait 0.5");
            Stage stage = Live;
            Hero hero = stage.Hero;
            long at = hero.CurrentUnitPos;
            stage.Game.boosts.turnOn(Boosts.Type.SHIELD);
            string[] names = { "Trap", "BananaPeel", "Poop", "Trap" };
            int[] ahead = { 3, 22, 29, 36 };    // the banana peel comes after the 2 s that the shield's hit leaves the hero invincible
            // Body ids 5000 to 5003, one for each obstacle, at units 3, 22, 29 and 36 ahead of the
            // hero's start unit.
            for (int i = 0; i < 4; i++) stage.addBody(phys.GID.entity, Obstacle.Create(stage, (phys.BodyId)(uint)(5000 + i), 1, names[i], at + ahead[i]));
            int life = stage.Game.Life;
            var acts = new List<string>();
            // Logs each act as act:param:lives lost so far; "HIT_BY:0:1" is a hit with parameter 0
            // after one life is gone.
            hero.pushFuncActed(a => acts.Add(a + ":" + hero.CurrentActParam + ":" + (life - stage.Game.Life)));
            float slid = 0f;
            for (int f = 0; f < 600 && !hero.isDead(); f++)
            {
                play.Run("frames 1");
                // Parameter 2 marks the banana peel's hit in the expected list; slid keeps the
                // speed of the last such frame.
                if (hero.CurrentActState == Act.HIT_BY && hero.CurrentActParam == 2) slid = hero.CurrentSpeedX;
            }
            Assert.Equal(new[] { "HIT_BY:0:0", "RUN:0:0", "HIT_BY:2:0", "RUN:0:0", "HIT_BY:3:0", "RUN:0:0", "HIT_BY:0:1" }, acts);
            Assert.False(stage.Game.boosts.isOn(Boosts.Type.SHIELD));
            Assert.Equal(Common.heroRunningSpeed * BananaPeel.basicBananaSpeedRate, slid, 4);
            Assert.True(hero.isDead());
        }
    }
}
