using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The stage's group views show its entities and effects under /Entities and /Effects.
    public class ViewTests
    {
        const string Show = "print /Entities\nprint /Effects\n";

        // Active objects of that name directly under /Entities or /Effects in what print showed.
        static int Shown(string printed, string name) => Regex.Matches(printed, "^  " + name + "$", RegexOptions.Multiline).Count;

        [Fact]
        public void EntitiesAndEffectsAreShownWhileNearAndRemovedWhenGone()
        {
            var play = new Play();
            string ready = play.Run(Launch + Show);
            Assert.InRange(Shown(ready, "Item"), 3, 15);   // the first coins ahead of the hero
            Assert.Equal(0, Shown(ready, "PickupEffect"));

            // Running on, the hero takes the coins on its lane: each leaves its pickup and number effects.
            string picked = play.Run(Go + "wait 2.2\n" + Show);
            Assert.Equal(3, Shown(picked, "PickupEffect"));
            Assert.Equal(3, Shown(picked, "NumGold5Effect"));
            string later = play.Run("wait 1.4\n" + Show);
            Assert.InRange(Shown(later, "Item"), 1, Shown(picked, "Item") - 1);
            Assert.Equal(1, Shown(later, "Monster"));

            // Past the last coin its effects end after their second, and the coins behind are gone.
            string end = play.Run("wait 3\n" + Show);
            Assert.Equal(0, Shown(end, "Item"));
            Assert.Equal(0, Shown(end, @"\w+Effect"));
            Assert.Equal(1, Shown(end, "Monster"));

            // Leaving the stage releases every shown object.
            string left = play.Run("wait 8\nclick /Game/Complete/Back\nwait 1\nanim /Game/Complete Off\nwait 3\n" + Show);
            Assert.Equal("SELECTSTAGE", play.Scene);
            Assert.Equal(0, Shown(left, @"\S+"));
        }
    }
}
