/*
 * Tests three helpers: how logic.Version compares a required version string with its own, how
 * HeroRecorder stores frame-stamped run items, and how Helper.GetTimerTime formats hundredths. The
 * recorder test writes items around a pause, round-trips them through JSON and reads them back in
 * replay, where each read gives the next item whose stamp has been reached. A pause–resume pair
 * shifts later stamps by resume - pause - 1 frames.
 */
using logic;
using misc;
using UnityEngine;
using Xunit;
using R = logic.Version.CheckResult;

namespace Game.Tests
{
    // The version check, the run recorder's file and the timer text.
    public class VersionRecorderAndTimerTests
    {
        [Fact]
        public void ANewerMajorOrMinorForcesABuildNeedsARevisionNotifiesElseLatest()
        {
            var v = new logic.Version();
            v.setFrom("2.3.4.5");
            Assert.Equal(R.FORCE_UPDATE, v.check("3.0.0.0"));
            // A two-part string still counts as newer when its minor is higher.
            Assert.Equal(R.FORCE_UPDATE, v.check("2.4"));
            Assert.Equal(R.NEED_UPDATE, v.check("2.3.5.0"));
            // Only the fourth part is newer, which gives the mildest result.
            Assert.Equal(R.JUST_NOTIFY, v.check("2.3.4.6"));
            Assert.Equal(R.LATEST, v.check("2.3.4.5"));
            Assert.Equal(R.LATEST, v.check("1.9.9.9"));
            Assert.Equal(R.LATEST, v.check("2.2.9.9"));
            Assert.Equal(R.LATEST, v.check("2.3.3.9"));
            // A three-part string equal on those parts counts as latest.
            Assert.Equal(R.LATEST, v.check("2.3.4"));
        }

        // A run recorded with a pause in it is written to JSON, read back and replayed from its start.
        [Fact]
        public void ARecordedRunReadsBackTheSameAndReplaysItsItemsWithoutThePause()
        {
            var rec = new HeroRecorder();
            rec.metaInfo.worldIndex = 1;
            rec.metaInfo.stageIndex = 2;
            rec.metaInfo.type = "Normal";
            rec.metaInfo.hash = -123456;
            rec.addEmptyData(0);
            rec.addInputData(10, true, TwoWaysControllerAct.State.BEGIN, TwoWaysControllerAct.Dir.DOWN);
            rec.pause(20);
            rec.resume(50);   // 29 frames skipped
            // Recorded at 60, this is read at 31 in replay because 50 - 20 - 1 = 29 frames are
            // removed; likewise 70 becomes 41, 80 becomes 51 and 90 becomes 61.
            rec.addActData(60, BaseHero.ActState.JUMP_UP, 2, new Vector3(1.5f, -0.25f, 0.1f));
            rec.addEffectData(60, "JumpSmokeEffect", new Vector3(0.3f, 1f, -2f), 0.7f, true);
            rec.addAccXData(70, 0.05f);
            rec.addCancelInputData(80);
            rec.addPointData(90, 1200);
            rec.setCompleteResult(1200, 4321);
            string json = rec.toJson();

            var back = new HeroRecorder();
            Assert.True(back.fromJson(json));
            Assert.Equal(json, back.toJson());
            Assert.Equal(-123456, back.metaInfo.hash);
            Assert.True(back.metaInfo.complete);
            Assert.Null(back.metaInfo.eventTitle);

            back.setToStartPoint();
            int error;
            Assert.Equal(HeroRecorder.ItemType.empty, back.getItemData(0, out error).type);
            var input = (HeroRecorder.InputItem)back.getItemData(10, out error);
            Assert.True(input.isJump);
            Assert.Equal(TwoWaysControllerAct.Dir.DOWN, input.dir);
            // The act and the effect share stamp 31, and two reads at that frame return them in
            // the order they were added.
            var act = (HeroRecorder.ActItem)back.getItemData(31, out error);
            Assert.Equal(BaseHero.ActState.JUMP_UP, act.actState);
            Assert.Equal(new Vector3(1.5f, -0.25f, 0.1f), act.velocity);
            var effect = (HeroRecorder.EffectItem)back.getItemData(31, out error);
            Assert.Equal("JumpSmokeEffect", effect.name);
            Assert.Equal(0.7f, effect.lifetime);
            Assert.True(effect.follow);
            Assert.Equal(0.05f, ((HeroRecorder.AccXItem)back.getItemData(41, out error)).addSpeedX);
            Assert.Equal(HeroRecorder.ItemType.cancelinput, back.getItemData(51, out error).type);
            Assert.Equal(1200, ((HeroRecorder.PointItem)back.getItemData(61, out error)).currentPoints);
            // Past the last item the read returns null with error 0.
            Assert.Null(back.getItemData(62, out error));
            Assert.Equal(0, error);

            // The game's replay stamps the same: a pause in the replay refuses reads until resumed.
            back.setToStartPoint();
            back.pause(5);
            // While paused, any read returns null with error 1.
            Assert.Null(back.getItemData(10, out error));
            Assert.Equal(1, error);
            back.resume(8);
            // The pause from 5 to 8 shifts later stamps by 8 - 5 - 1 = 2, so the input recorded at
            // 10 is read at 12.
            Assert.Equal(HeroRecorder.ItemType.input, back.getItemData(12, out error).type);
        }

        // Complete shows a timed run's time from hundredths of a second as m:ss:hh, minutes wrapping at an hour.
        [Fact]
        public void TimerTextIsMinutesSecondsAndHundredths()
        {
            Assert.Equal("0:00:00", Helper.GetTimerTime(0));
            // 12345 hundredths is 123 s and 45 hundredths, so 2 min 3 s.
            Assert.Equal("2:03:45", Helper.GetTimerTime(12345));
            Assert.Equal("59:59:99", Helper.GetTimerTime(359999));
            // 360007 hundredths is 60 min 0.07 s, so the minute count wraps to 0.
            Assert.Equal("0:00:07", Helper.GetTimerTime(360007));
        }
    }
}
