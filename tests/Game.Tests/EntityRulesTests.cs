using System.Linq;
using System.Reflection;
using logic;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The entity rules: hits and drops, pickups under boosts, the goal's counts, the rival's replay.
    public class EntityRulesTests
    {

        // The stage being run (ManagerScript keeps it to itself).
        static Stage Live => (Stage)typeof(ManagerScript).GetField("_stage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ManagerScript.This);

        // The coins on the lane still ahead of the camera's left edge.
        static int CoinsOn(Stage stage, Floor lane) => stage.getGroup(phys.GID.entity).Bodies.Values.OfType<Item>()
            .Count(i => i.Name == "coin" && (int)i.CurrentLane == (int)lane && i.Transform.position.x > stage.Camera.Transform.position.x);

        [Fact]
        public void AHitLandsOncePerAttackAndTheLastKillsWithItsDrops()
        {
            var play = new Play();
            play.Run(Launch + Go + "wait 0.5");
            Stage stage = Live;
            int dead = 0, opened = 0;
            stage.IncidentController.pushFuncIncident(typeof(Stage.Incident), Stage.Incident.MONSTERDEAD, a => dead++);
            stage.IncidentController.pushFuncIncident(typeof(Stage.Incident), Stage.Incident.OPENBOXMONSTER, a => opened++);
            // On the free fourth lane, out of the hero's and the pet's way.
            Floor lane = 4;
            long at = stage.Hero.CurrentUnitPos + 6;
            Monster box = Monster.Create(stage, (phys.BodyId)5000u, lane, "CoinBox", at, "coin", "coin,coin,coin");
            Monster slime = Monster.Create(stage, (phys.BodyId)5001u, lane, "slime", at + 40, "", "coin");
            Assert.IsType<BoxMonster>(box);
            stage.addBody(phys.GID.entity, box);
            stage.addBody(phys.GID.entity, slime);

            Assert.True(box.gotHit(1, 1));
            Assert.False(box.gotHit(1, 2));     // knocked back: no hit lands meanwhile
            play.Run("wait 0.25");
            Assert.Equal(1, CoinsOn(stage, lane));
            play.Run("wait 0.75");
            Assert.False(box.gotHit(1, 1));     // the same attack again
            Assert.True(box.isVulnerable());
            Assert.True(box.gotHit(1, 3));
            Assert.False(box.isVulnerable());
            play.Run("wait 1");
            Assert.Equal((1, 1, 3), (opened, dead, CoinsOn(stage, lane)));

            Assert.True(slime.gotHit(1, 4));
            Assert.True(slime.IsDead);
            Assert.False(slime.gotHit(1, 5));
            play.Run("wait 0.1");
            Assert.Equal((2, 4), (dead, CoinsOn(stage, lane)));

            // A box the pool gives back under a Std name keeps nothing of the RedBox it was: knocked back, it stands.
            Monster.Create(stage, (phys.BodyId)5002u, lane, "RedBox", at).release();
            Monster std = Monster.Create(stage, (phys.BodyId)5002u, lane, "StdPurpleTrsBox", stage.Hero.CurrentUnitPos + 8);
            stage.addBody(phys.GID.entity, std);
            Assert.True(std.gotHit(1, 6));
            play.Run("wait 0.5");
            float x = std.Transform.position.x;
            play.Run("wait 0.3");
            Assert.Equal(x, std.Transform.position.x);
            play.Run("wait 12");
            Assert.Contains("CollectedMonsters.slime = 1", play.Run("prefs"));
        }

        // W1/S1 on lane 1 takes 12 of its 15 coins (5 each); the lane-2 row is out of reach.
        [Fact]
        public void DoubleCoinsDoublesTheValueNotTheCountAndTheMagnetPullsCoinsIn()
        {
            foreach (var (boost, result, coins) in new[] { (Boosts.Type.DOUBLECOINS, "12/15", 120), (Boosts.Type.MAGNET, "15/15", 75) })
            {
                var play = new Play();
                play.Run(Launch + Go + "frames 1");
                Live.Game.boosts.turnOn(boost);
                string shown = play.Run("wait 12\nprint /Game/Complete/CompleteInfo\nprefs");
                Assert.Contains("Result: " + result, shown);
                Assert.Contains("Coins: " + coins, shown);
                Assert.Contains("VillageCoins = " + coins, shown);
            }
        }

        [Fact]
        public void TheGoalCountsPlacedThingsAndWhatMonstersMayDrop()
        {
            var play = new Play();
            play.Run(Launch);
            EntityManager placed = Live.EntityManager;
            Assert.Equal((15f, 1f, 1f), (placed.getDeterminedItemCount("coin"), placed.getUndeterminedItemCount("coin"), placed.getDeterminedMonsterCount("slime")));

            var manager = new EntityManager(Live);
            string[] monsters = { "CoinBox", "RedBox", "Skull", "RollingStone", "Punch", "Bee" };
            for (uint i = 0; i < monsters.Length; i++) manager.add(new logic.level.Monster { name = monsters[i], lane = 1, pos = i }, 10, 100);
            manager.add(new logic.level.Item { name = "ring", lane = 1, pos = 5 }, 10, 100);
            manager.add(new logic.level.Item { name = "ring", lane = 1, pos = 90 }, 10, 100);   // past its module's end
            manager.add(new logic.level.Obstacle { name = "Trap", lane = 1, pos = 6 }, 10, 100);
            // A coin box: one a hit and five when opened; another box three; a killable monster one; the invincible none.
            Assert.Equal(10f, manager.getUndeterminedItemCount("coin"));
            Assert.Equal(1f, manager.getDeterminedItemCount("ring"));
            Assert.Equal(0f, manager.getDeterminedItemCount("Trap"));
            Assert.Equal(1f, manager.getDeterminedMonsterCount("Skull"));
            Assert.Equal(new[] { "ring", "coin" }.OrderBy(n => n), manager.EveryEntity[3].OrderBy(n => n));
        }

        // At the signpost the rival stands with the hero, whatever the wait on the Ready screen; after Go it
        // replays its record from where it stopped: its points come 1 s apart from 2.5 s on (W1S4_0).
        [Fact]
        public void TheRivalStopsAtTheSignpostAndReplaysItsRecordFromThereAfterGo()
        {
            var play = new Play();
            PlayerData.setHero(1);
            for (int s = 1; s <= 3; s++) PlayerData.setStageValue("W1", "S" + s, "Dist", 10000);
            play.Run("wait 5\ntap\nwait 3\nclick /Game/SelectStage/Inside/Scroll/Viewport/Content/Page1/StageItem(Clone)#4/Back\nwait 4");
            float rival = logic.Game.OtherHeroPosX, hero = logic.Game.MyHeroPosX;
            play.Run("wait 20");
            Assert.Equal((rival, hero), (logic.Game.OtherHeroPosX, logic.Game.MyHeroPosX));
            OtherHero ghost = Live.OtherHeroManager.getHero("monster");
            play.Run(Go + "wait 2");
            Assert.True(logic.Game.OtherHeroPosX > rival + 5f, logic.Game.OtherHeroPosX + " after " + rival);
            Assert.Equal(0, ghost.getPoints());
            play.Run("wait 1");
            Assert.Equal(1, ghost.getPoints());
            play.Run("wait 3");
            Assert.Equal(4, ghost.getPoints());
        }
    }
}
