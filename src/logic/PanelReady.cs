/*
 * PanelReady is stage equipment that stops the hero before a mid-stage ready screen. While the
 * hero is on its lane, it compares its own x with the hero's x. Within ten world units beyond the
 * camera margin, it cancels all input once. Inside the margin, it refreshes its title, description
 * and goal target from the stage goal, stands the hero, pauses recording and other heroes'
 * recorded play, and moves the stage to MIDREADY. Its flags let each step fire only once per
 * reset.
 */
using UnityEngine;
using static logic.PortalToGame;
using logic;

namespace logic
{
public class PanelReady : logic.Equipment
{
	public string TitleText { get; private set; }
	public string Desc { get; private set; }
	public string TargetType { get; private set; }
	public string TargetName { get; private set; }


	private bool _isActivated;
	private bool _isSoundPlayed;
	private bool _isInputCanceled;
	private bool _firstUpdatePassed;
	
	public PanelReady()
        : base()
	{
	}
	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string option)
	{
		base.reset(platform, id, floor, name, pos, string.Empty);
		Shadow = true;
		
		_firstUpdatePassed = false;
		_isActivated = false;
		_isSoundPlayed = false;
		_isInputCanceled = false;
	}
	public override void update(uint seq)
    {
		// setup runs on the very first update, before the camera erase check, so the text fields
		// are filled even if the panel never activates.
		if (_firstUpdatePassed == false)
		{
			_firstUpdatePassed = true;
			setup();
		}
		if (eraseWhenOutOfCamera()) return;
		
		base.update(seq);
		
		if (_isActivated) return;
		
		var hero = _platform.Hero;
		if (hero.CurrentLane != CurrentLane) return;
		
		var cameraMargin = Common.cameraWidth * 0.5f + Common.cameraDampXCompensation * 0.5f - Common.cameraXDiffFromHero;
		var diff = Transform.position.x - hero.Transform.position.x;
		if (diff < cameraMargin + Common.worldUnitWidth * 10 && _isInputCanceled == false)
		{
			_isInputCanceled = true;
			_platform.InputManager.cancelAllInputUntilReset();
		}
		if (diff < cameraMargin + Common.worldUnitWidth && _isSoundPlayed == false)
		{
			_isSoundPlayed = true;
		}
		// setup runs again here so the text matches the goal at the moment of activation.
		if (diff < cameraMargin)
		{
			setup();
			_isActivated = true;
			hero.standAndPauseRecord();
			_platform.OtherHeroManager.pauseRecordedPlay();

			var st = _platform as Stage;
			if (st != null) st.StateController.transit(Stage.State.MIDREADY);
		}
	}
    private void setup()
    {
	    var stage = _platform as Stage;
	    if (stage == null) return;
	
	    var goal = stage.Game.Goal.getGoal();
	    TargetType = goal.type;
	    TargetName = goal.targetName;
	    
		TitleText = CurrentStage.title;
       	Desc = goal.desc;
    }
}
}
