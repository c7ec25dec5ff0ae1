/*
 * Portal is equipment with a shadow that erases itself once outside the camera. goToStage asks the
 * popup controller to run its SELECT_STAGE incident with zero and null arguments.
 */
using UnityEngine;
using logic;

namespace logic
{
public class Portal : Equipment
{
	public Portal()
	{
	}
	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string option)
	{
		base.reset(platform, id, floor, name, pos, string.Empty);
		Shadow = true;
		
		var village = _platform as Village;
		if (village == null) return;
	}
	public override void update(uint seq)
	{
		if (eraseWhenOutOfCamera()) return;
		
		base.update(seq);
		
		var hero = _platform.Hero;
		if (hero.CurrentLane != CurrentLane) return;
		
		var diff = Vector2.Distance(Transform.position, hero.Transform.position);
	}
	public void goToStage()
	{
		_platform.PopupController.callIncidentFuncs(Platform.PopupIncident.SELECT_STAGE, 0 ,null ,null);
	}
}
}
