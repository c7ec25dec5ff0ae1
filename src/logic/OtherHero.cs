/*
 * A rival hero that replays a recorded run beside the player. Each tick it first applies the
 * recorded items of the previous recorded frame (inputs, input cancels, acts with their velocity,
 * effects, speed changes and points) through BaseHero's replay entry points, then runs the normal
 * hero update on the recorded timeline. While its play is paused it stands frozen and its recorder
 * shifts later frames by the paused time. It does not touch entities; its hits come from the record.
 * Its points go to the goal, and it ends a few units past the player's end.
 */
using UnityEngine;

namespace logic
{
public class OtherHero : BaseHero
{
	public enum ResultChat
	{
		win,
		lose,
		draw,
	}

	static readonly string[] resultChats = { "Too easy!", "You beat me...", "Not bad!" };

	private HeroRecorder _recorder;
	private bool _isPaused;
	private int _points;
	private string _readyChat;
	private bool _isGoalPassed;
	private bool _isEnded;

	public OtherHero(Platform platform, phys.BodyId id, HeroType heroType, HeroRecorder recorder)
		: base(platform, id, heroType)
	{
		_recorder = recorder;
		_recorder.setToStartPoint();
		_isPaused = false;
		_points = 0;
		_readyChat = string.Empty;
	}

	public override void update(uint seq)
	{
		if (_isPaused) return;

		uint skipped = _recorder.getTotalSkippedSeq();
		uint recordedSeq = (seq > skipped) ? seq - skipped : 0;
		if (recordedSeq > 0) replay(seq - 1, recordedSeq - 1);

		base.update(recordedSeq);

		Game.OtherHeroPosX = Transform.position.x;
	}

	public override void pauseRecordedPlay()
	{
		if (_isPaused) return;
		_isPaused = true;
		_recorder.pause(_platform.CurrentState.Sequence);
	}

	public override void resumeRecordedPlay()
	{
		if (!_isPaused) return;
		_isPaused = false;
		_recorder.resume(_platform.CurrentState.Sequence);
	}

	public override int getPoints()
	{
		return _points;
	}

	public void setReadyChat(string text)
	{
		_readyChat = text;
	}

	public void showReadyChat()
	{
		if (string.IsNullOrEmpty(_readyChat)) return;
		chat(_readyChat);
	}

	public void offChat()
	{
		chat(string.Empty);
	}

	public void showResultChat(ResultChat result)
	{
		chat(resultChats[(int)result]);
	}

	protected override void checkGameProcess()
	{
		if (_stage == null) return;

		var unitPos = CurrentUnitPos;
		if (_isGoalPassed == false && _stage.Game.StageLength + Common.heroGoalPos <= unitPos)
		{
			_isGoalPassed = true;
			Game.SomeoneFinished = true;
		}
		if (_isEnded == false && _stage.Game.StageLength + Common.otherHeroEndPos <= unitPos)
		{
			_isEnded = true;
			end();
		}
	}

	/// <summary>
	/// Applies every item stamped recordedSeq; the recorder maps seq to it by the paused time.
	/// </summary>
	private void replay(uint seq, uint recordedSeq)
	{
		int error;
		while (true)
		{
			var item = _recorder.getItemData(seq, out error);
			if (item == null || item.seq != recordedSeq) return;

			switch (item.type)
			{
				case HeroRecorder.ItemType.cancelinput:
					cancelInputFromRecorded();
					break;
				case HeroRecorder.ItemType.input:
					var input = (HeroRecorder.InputItem)item;
					inputFromRecorded(input.isJump, input.state, input.dir);
					break;
				case HeroRecorder.ItemType.act:
					var act = (HeroRecorder.ActItem)item;
					actFromRecorded(act.actState, act.param, act.velocity);
					break;
				case HeroRecorder.ItemType.effect:
					var effect = (HeroRecorder.EffectItem)item;
					addEffectFromRecorded(effect.name, effect.diff, effect.lifetime, effect.follow);
					break;
				case HeroRecorder.ItemType.accx:
					accXFromRecorded(((HeroRecorder.AccXItem)item).addSpeedX);
					break;
				case HeroRecorder.ItemType.point:
					_points = ((HeroRecorder.PointItem)item).currentPoints;
					if (_stage != null) _stage.Game.Goal.notifyOtherHeroPoints(_points);
					break;
			}
		}
	}
}
}
