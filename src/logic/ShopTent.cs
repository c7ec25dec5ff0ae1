/*
 * ShopTent halts the hero at a shop. On the hero's lane, within ten world units beyond the camera
 * margin, it cancels all input once. Inside the margin, it stands the hero, pauses recording and
 * other heroes' recorded play, and moves the stage to MIDSHOP.
 */
using UnityEngine;
using logic;

namespace logic
{
public class ShopTent : Equipment
{
	private bool _isActivated;
	private bool _isInputCanceled;

	public ShopTent()
        : base()
	{
	}
	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string option)
	{
		base.reset(platform, id, floor, name, pos, string.Empty);
		Shadow = false;
		
		_isActivated = false;
		_isInputCanceled = false;
	}
	public override void update(uint seq)
	{
		if (eraseWhenOutOfCamera()) return;

		base.update(seq);
		
		// Once activated, the tent only runs the erase check and the base update until the next
		// reset.
		if (_isActivated) return;
		
		var hero = _platform.Hero;
		if (hero.CurrentLane != CurrentLane) return;
		
		var cameraMargin = Common.cameraWidth * 0.5f + Common.cameraDampXCompensation - Common.cameraXDiffFromHero;
		var diff = Transform.position.x - hero.Transform.position.x;
		if (diff < cameraMargin + Common.worldUnitWidth * 10 && _isInputCanceled == false)
		{
			_isInputCanceled = true;
			_platform.InputManager.cancelAllInputUntilReset();
		}
		if (diff < cameraMargin)
		{
			_isActivated = true;
			hero.standAndPauseRecord();
			_platform.OtherHeroManager.pauseRecordedPlay();

			var st = _platform as Stage;
			if (st != null) st.StateController.transit(Stage.State.MIDSHOP);
		}
	}
}
}
