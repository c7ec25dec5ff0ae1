/*
 * Hero is the player's runner. Each frame it stores the frame number, runs the base update,
 * publishes its x to Game, reports the distance and caches the invincibility boost. The base class
 * calls back into it for life, stage state, incidents, pet control and recording. Every record
 * call stamps the stage's current recorder with the stored frame number. checkGameProcess raises
 * one-way flags in the order start, start shout, timer, goal and end as the unit position grows,
 * and each flag fires once.
 */
using UnityEngine;
using logic.level;

namespace logic
{
public class Hero : BaseHero
{
	//フレームの通し番号。初期化時には0。
	private uint _seq;

	private bool _isStarted;
	private bool _isStartShouted;
	private bool _isTimerStarted;
	private bool _isGoalPassed;
	private bool _isEnded;
	private bool _boostInvincibility;

	public Hero(Platform platform)
        : base(platform, ID.hero, (BaseHero.HeroType)PlayerData.getHero())
	{
		_isStarted = false;
		_isStartShouted = false;
		_isTimerStarted = false;
		_isGoalPassed = false;
		_isEnded = false;
		_seq = 0;
	}
	public override void release()
	{
	}

	public override void update(uint seq)
	{
		//seq更新
		_seq = seq;

		//入力や状態更新
		base.update(seq);

		// The frame number is stored before base.update, so any record call made during that
		// update carries this frame.
		var trans = Transform;
		Game.MyHeroPosX = trans.position.x;

		//テスト用
		if (_stage == null) return;

		// The distance is reported in whole units by truncating CurrentUnitPos.
		_stage.Game.updateCurrentStageDistance((int)CurrentUnitPos);

		_boostInvincibility = _stage.Game.boosts.isOn(logic.Boosts.Type.INVINCIBILITY);
	}

	public override int getPoints()
	{
		return _stage.Game.Goal.getCurrentCount();
	}

	//--------------
	//baseに紐づけられたコール関数
	//--------------
	protected override void subLife(int i)
	{
		if (_stage == null) return;
		_stage.Game.subLife(i);
	}
	protected override bool isLifeZero()
	{
		if (_stage == null) return false;
		if (_stage.Game.IsTutorial) return false;
		// Without a stage, or in a tutorial, life never reads as zero, so those runs cannot end on
		// life.
		return (_stage.Game.Life == 0);
	}
	protected override bool isInvincibleForAnyReason()
	{
		bool inv_mode_on = Settings.invincibleMode;
		// The boost part is the value cached during the last update, combined with the global
		// invincible setting.
		return _boostInvincibility || inv_mode_on;
	}
	protected override void transitStageState(int stageState)
	{
		_platform.StateController.transit(stageState);
	}
	protected override void callIncident(int incident, int attribute = 0)
	{
		_platform.IncidentController.callIncidentFuncs(incident, attribute);
	}
	protected override void petReady()
	{
		_platform.Pet.setAttackReady();
	}
	protected override void petHold()
	{
		_platform.Pet.setAttackHold();
	}
	protected override void petReset()
	{
		_platform.Pet.resetPos();
	}
	protected override void pauseRecord()
	{
		// Pause and resume hand the current frame to the recorder, which uses the gap between them
		// to shift later stamps back.
		Stage.CurrentRecorder.pause(_seq);
	}
	protected override void resumeRecord()
	{
		Stage.CurrentRecorder.resume(_seq);
	}
	protected override void recordCancelInput()
	{
		Stage.CurrentRecorder.addCancelInputData(_seq);
	}
	protected override void recordInput(bool isJump, TwoWaysControllerAct.State state, TwoWaysControllerAct.Dir dir)
	{
		Stage.CurrentRecorder.addInputData(_seq, isJump, state, dir);
	}
	protected override void recordAct(BaseHero.ActState act, int param, Vector3 velocity)
	{
		Stage.CurrentRecorder.addActData(_seq, act, param, velocity);
	}
	protected override void recordEffect(string name, Vector3 diff, float lifetime, bool follow)
	{
		Stage.CurrentRecorder.addEffectData(_seq, name, diff, lifetime, follow);
	}
	protected override void recordAccX(float addSpeedX)
	{
		Stage.CurrentRecorder.addAccXData(_seq, addSpeedX);
	}
	public override void recordPoint(int currentPoints)
	{
		Stage.CurrentRecorder.addPointData(_seq, currentPoints);
	}
	//--------------
	//ゲームの進行管理
	//--------------
	protected override void checkGameProcess()
	{
		// All checks run in one call, so a large jump in position can fire several steps in the
		// same frame, still in this order.
		var unitPos = CurrentUnitPos;
		
		//始まったかチェック
		if (_isStarted == false && 0 <= unitPos)
		{
			_isStarted = true;
			if (_stage != null && _stage.Game.IsRestartedGame)
			{
				shout(BaseHero.HeroShout.RESTART);
			}
		}
		//開始演出、開始４つ前に
		if (_isStartShouted == false && Common.heroStartPos - 4 <= unitPos)
		{
			// Example: if heroStartPos were 10, the START shout fires at unit position 6 and the
			// timer at 10.
			_isStartShouted = true;
			shout(BaseHero.HeroShout.START);
		}
		//始まったらタイマー開始
		if (_isTimerStarted == false && Common.heroStartPos <= unitPos)
		{
			// The shared SomeoneFinished flag is cleared when the timer starts and set again when
			// the goal is passed.
			Game.SomeoneFinished = false;
			startTimer();
			_isTimerStarted = true;
		}
		//ゴール判定
		if (_isGoalPassed == false && _stage != null && _stage.Game.StageLength + Common.heroGoalPos <= unitPos)
		{
			// The goal and end are offsets from the stage length: with StageLength 500, the goal
			// fires at 500 + heroGoalPos and the end at 500 + heroEndPos.
			Game.SomeoneFinished = true;
			stopTimer();
			_isGoalPassed = true;
			shout(BaseHero.HeroShout.SUCCESS);
		}
		//終わり判定
		if (_isEnded == false && _stage != null && _stage.Game.StageLength + Common.heroEndPos <= unitPos)
		{
			_isEnded = true;
			end();
		}
	}
	private void startTimer()
	{
		// The timer calls do nothing without a stage.
		if (_stage == null) return;
		_stage.Game.startTimer();
	}
	private void stopTimer()
	{
		if (_stage == null) return;
		_stage.Game.stopTimer();
	}
}
}
