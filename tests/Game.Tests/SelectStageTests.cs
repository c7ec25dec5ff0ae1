/*
 * Checks the hero choice, the first stage the title forces, stage tiles, the chapter drawer and
 * the options by running Play's command scripts and matching scene names, printed hierarchy text
 * and saved prefs. Each test starts a new Play, which resets the game's static fields and data
 * folder, so PlayerData writes made right after construction become the saved game the title then
 * reads. Assertions depend on the print format, such as "Name: value" lines and "(inactive)"
 * markers.
 */
using logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // Hero choice, the forced first stage, stage tiles, the chapter drawer, back to the title and the options.
    public class SelectStageTests
    {
        const string Hero = "/Game/SelectHero/Inside/";
        /// <summary>
        /// Stage tiles on the first page of the stage scroll, indexed through Tile.
        /// </summary>
        const string Tiles = In + "Scroll/Viewport/Content/Page1/";
        const string Chapters = In + "SelectChapter/Back/Scroll/Viewport/Content/Page1/";
        /// <summary>
        /// The first click on SG selects it and the second click on the selected hero opens the
        /// YesNo dialog, which Yes confirms.
        /// </summary>
        const string NewHero = "wait 5\ntap\nwait 2\nclick " + Hero + "SG\nclick " + Hero + "SG\nclick /Game/YesNo/Inside/Yes\nwait 3\n";
        // From a stage's Ready screen back to stage select, which is not forced into the first stage.
        const string ReadyBack = "click /Game/ReadyHeartChecker/Inside/BackBtn\nwait 3\n";
        /// <summary>
        /// The drawer's BackBtn leaves stage select for the title, which the drawer and options
        /// tests reach as OPENING.
        /// </summary>
        const string ToTitle = "click " + In + "SelectChapter/Back/BackBtn\nwait 1\n";
        /// <summary>
        /// Sixty seconds is enough for the first stage's run to reach Complete; the Finish animator
        /// state then returns to stage select, as the cleared-stage test checks.
        /// </summary>
        const string Clear = "click /Game/ReadyHeartChecker/Inside/Start/Go\nwait 60\n"
            + "click /Game/Complete/Back\nwait 1\nanim /Game/Complete Finish\nwait 3\n";

        /// <summary>
        /// The "#n" suffix picks the nth StageItem clone; Tile(1) is the stage the saved games
        /// clear.
        /// </summary>
        static string Tile(int n) => Tiles + "StageItem(Clone)#" + n;

        /// <summary>
        /// Reads a bool parameter from the object's Animator: "show" for dialogs, "on" for the
        /// chapter drawer.
        /// </summary>
        static bool Shown(string path, string flag = "show") => global::Player.Lookup(path).GetComponent<Animator>().GetBool(flag);

        // A player who picked SG and cleared the first stage in an earlier session.
        static Play Saved()
        {
            // The Play is built first because its constructor resets the game's statics and data
            // folder, which would wipe these writes.
            var play = new Play();
            PlayerData.setHero(2);
            // A Dist of 10000 is how the tests mark a stage as cleared.
            PlayerData.setStageValue("W1", "S1", "Dist", 10000);
            return play;
        }

        [Fact]
        public void AHeroIsAskedTwiceThenPickedAndTheFirstStageStarts()
        {
            var play = new Play();
            // After a hero is clicked, it keeps its name and the others read "Pick!", so SG then
            // TK leaves TK as the selected hero.
            string asked = play.Run("wait 5\ntap\nwait 2\nclick " + Hero + "SG\nclick " + Hero + "TK\nprint " + Hero);
            Assert.Contains("SG\n    Text: SG", asked);
            Assert.Contains("TK\n    Text: Pick!", asked);
            // Clicking the selected hero's TextBack opens the confirmation, and No saves no Hero
            // pref.
            string no = play.Run("click " + Hero + "TK/TextBack\nprint /Game/YesNo/Inside/Desc\nclick /Game/YesNo/Inside/No\nprefs");
            Assert.Contains("Desc: Play as TK?", no);
            Assert.DoesNotContain("Hero =", no);
            // Clicking the selected TK again and then Yes saves Hero 3 and starts the first stage,
            // "Coin Trail".
            string picked = play.Run("click " + Hero + "TK\nclick /Game/YesNo/Inside/Yes\nwait 3\nprefs\nprint /Game/ReadyHeartChecker/Inside/StageTitle");
            Assert.Equal("GAME", play.Scene);
            Assert.Contains("Hero = 3", picked);
            Assert.Contains("Stage: Coin Trail\n  World: 1", picked);
        }

        // From the title, stage 1 of chapter 1 starts by itself until it is cleared, whatever chapter was chosen.
        [Fact]
        public void TheTitleForcesTheFirstStageUntilItIsCleared()
        {
            var play = new Play();
            // Goes from the Ready screen back to stage select, picks chapter 2 in the drawer and
            // returns to the title.
            play.Run(NewHero + ReadyBack + "click " + In + "BackBtn\nclick " + Chapters + "ChapterItem(Clone)#2\n" + ToTitle);
            Assert.Equal("OPENING", play.Scene);
            // The chosen chapter 2 is ignored: with stage 1 not yet cleared, the tap starts it
            // again.
            string forced = play.Run("tap\nwait 3\nprint /Game/ReadyHeartChecker/Inside/StageTitle");
            Assert.Equal("GAME", play.Scene);
            Assert.Contains("Stage: Coin Trail\n  World: 1", forced);
            // Once the stage is cleared, the same tap goes to stage select instead.
            play.Run(Clear + ToTitle + "tap\nwait 3");
            Assert.Equal("SELECTSTAGE", play.Scene);
        }

        [Fact]
        public void AClearedStageShowsItsStarsAndOpensTheNextOne()
        {
            var play = new Play();
            // Tile 2's lock prints as "Locked (inactive)" because the clear opened it, while tile
            // 3's lock stays active and prints as plain "Locked".
            string shown = play.Run(NewHero + Clear + "print " + In + "ChapterInfo/StarStatus\nprint " + In + "Bottom/Currency\n"
                + "print " + Tile(2) + "/Locked\nprint " + Tile(3) + "/Locked\nprefs");
            Assert.Equal("SELECTSTAGE", play.Scene);
            Assert.Contains("Stage.W1.S1.BestGrade = 2", shown);
            // A best grade of 2 gives two of the chapter's eight stars.
            Assert.Contains("StarCount: 2/8", shown);
            Assert.Contains("Coins: 60", shown);
            Assert.True(global::Player.Lookup(Tile(1) + "/Stars/Star2").GetComponent<Image>().enabled);
            Assert.Contains("Locked (inactive)", shown);
            Assert.Contains("Locked\n", shown);
            // Clicking the still-locked tile 3 leaves the scene on stage select.
            play.Run("click " + Tile(3) + "/Back\nwait 1");
            Assert.Equal("SELECTSTAGE", play.Scene);
            string next = play.Run("click " + Tile(2) + "/Back\nwait 3\nprint /Game/ReadyHeartChecker/Inside/StageTitle");
            Assert.Equal("GAME", play.Scene);
            Assert.DoesNotContain("Coin Trail", next);
        }

        [Fact]
        public void TheChapterDrawerTogglesAndShowsTheChosenChapter()
        {
            var play = Saved();
            play.Run(Title + "click " + In + "BackBtn");
            // The stage-select BackBtn toggles the drawer's "on" flag, so the second click closes
            // it.
            Assert.True(Shown(In + "SelectChapter", "on"));
            play.Run("click " + In + "BackBtn");
            Assert.False(Shown(In + "SelectChapter", "on"));
            // Picking chapter 2 closes the drawer and shows Spring Valley with 0 of its 4 stars,
            // and its first tile has no lock.
            string ch2 = play.Run("click " + In + "BackBtn\nclick " + Chapters + "ChapterItem(Clone)#2\nprint " + In + "ChapterInfo\n"
                + "print " + Tile(1) + "/Locked\nclick " + Tile(1) + "/Back\nwait 1");
            Assert.False(Shown(In + "SelectChapter", "on"));
            Assert.Contains("ChapterDesc: Spring Valley", ch2);
            Assert.Contains("StarCount: 0/4", ch2);
            Assert.DoesNotContain("Locked (inactive)", ch2);
            Assert.Equal("SELECTSTAGE", play.Scene);
            // Android back opens the drawer, and once open goes back to the title.
            play.Run("key Escape\nkey Escape\nwait 1");
            Assert.Equal("OPENING", play.Scene);
        }

        [Fact]
        public void OptionsSwitchAndTheSecretMakesTheHeroChangeable()
        {
            var play = Saved();
            // OptionBtn toggles the Option dialog's "show" flag, and the second click at 314 hides
            // it.
            play.Run(Title + "click " + In + "ChapterInfo/OptionBtn");
            Assert.True(Shown("/Game/Option"));
            // Clicking Left's Off button sets OptionLeftHand to 1, and clicking On for music and
            // sound stores 0 for each.
            string set = play.Run("click /Game/Option/Inside/Left/Off\nclick /Game/Option/Inside/Sound/On\n"
                + "click /Game/Option/Inside/Music/On\nprint /Game/Option/Inside/Left\nprefs");
            Assert.Contains("Text: Left-hand mode", set);
            Assert.Contains("OptionLeftHand = 1\nOptionMusic = 0\nOptionSound = 0", set);
            play.Run("click " + In + "ChapterInfo/OptionBtn");
            Assert.False(Shown("/Game/Option"));
            // Secret followed by Close hides the dialog and, as the title test below shows, makes
            // the hero selectable again.
            play.Run("click " + In + "ChapterInfo/OptionBtn\nclick /Game/Option/Inside/Secret\nclick /Game/Option/Inside/Close");
            Assert.False(Shown("/Game/Option"));
            // With the hero changeable the title asks for a hero again; stage 1 is cleared, so the pick reloads stage select.
            play.Run(ToTitle + "tap\nwait 3");
            Assert.True(Shown("/Game/SelectHero"));
            // PH is picked the same way as SG in NewHero, and the prefs then show Hero 4.
            string reload = play.Run("click " + Hero + "PH\nclick " + Hero + "PH\nclick /Game/YesNo/Inside/Yes\nwait 2\nprefs");
            Assert.Equal("SELECTSTAGE", play.Scene);
            Assert.Contains("Hero = 4", reload);
        }
    }
}
