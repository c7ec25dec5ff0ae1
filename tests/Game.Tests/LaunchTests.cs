using Xunit;

namespace Game.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void IntroLeadsToTitleAndATapToHeroChoice()
        {
            var play = new Play();
            play.Run("wait 5");
            Assert.Equal("OPENING", play.Scene);
            string shown = play.Run("tap\nwait 3\nprint /Game/SelectHero");
            Assert.Equal("SELECTSTAGE", play.Scene);
            Assert.Contains("Ddotty", shown);
        }
    }
}
