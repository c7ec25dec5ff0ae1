/*
 * Holds the FallingDownMove shared by falling monsters. reset rebinds it to the platform and this
 * monster after the base reset, and pushUp and IsFallingDown only forward to it.
 */
using UnityEngine;
using misc;

namespace logic {
public abstract class FallingDownMonster : Monster {	

	protected logic.move.FallingDownMove	_fallingDownMove	   = new logic.move.FallingDownMove();


	public FallingDownMonster() {
	}

	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string itemsHit, string itemsDead) {
		base.reset(platform, id, floor, name, pos, itemsHit, itemsDead);
	    _fallingDownMove.reset(platform, this);
	}

	public void pushUp(int power) {
		_fallingDownMove.pushUp(power);
	}

	public bool IsFallingDown {
		get { return _fallingDownMove.IsFallingDown; }
	} 
	


}

}
