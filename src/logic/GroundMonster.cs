/*
 * Moves ground monsters that walk or charge at a fixed velocity set by name. Chargers do not fall,
 * and they use a swept contact test as well as a distance test. On its first live tick each
 * monster plays its start sound, or, for the rolling stone, its bounce effect. A monster that hits
 * the hero turns off its own contact, so it damages at most once. _prevPos carries the position
 * from one tick to the next for the swept test.
 */
using UnityEngine;
using misc;

namespace logic {
public class GroundMonster : FallingDownMonster {
	
	/// <summary>
	/// When false, the lane check and falling are skipped, and _velocityAdd is zeroed every tick.
	/// </summary>
	bool		_needFallingDown = true;

	/// <summary>
	/// Position at the end of the previous checked tick. It is the start of the segment the swept
	/// test checks.
	/// </summary>
	Vector3		_prevPos;
	bool		_needTangentCheck;
	/// <summary>
	/// Extra radius added to Common.heroTouchRadius in the plain distance test.
	/// </summary>
	float		_additionalHitCheckRadius;

	/// <summary>
	/// Makes the start sound or effect play on the first tick that passes updateCommon, not at
	/// reset.
	/// </summary>
	bool		_firstUpdatePassed;
	

	//---------------------------------------------------------------------------------------------------
	// constructor & destructor
	//---------------------------------------------------------------------------------------------------
	public GroundMonster() {
		
	}
		
	//---------------------------------------------------------------------------------------------------
	public override void reset(Platform platform, phys.BodyId id, Floor floor,
		string name, UnitPos pos, string itemsHit, string itemsDead) {
		
		base.reset(platform, id, floor, name, pos, itemsHit, itemsDead);

		// look at character during fading out effect
		switch(Name) {
		case "Skull" :
		case "Punch" :
		case "RollingStone" :
			setPosZ(ZOrder.front_monster);
			break;
		}

		// Seeded at reset, so the first swept test measures from the spawn position.
		_prevPos = Transform.position;

        setup();
		resetDropItems(itemsHit, itemsDead);
	}
	
	//---------------------------------------------------------------------------------------------------
	public override void update(uint seq) {
		if(!updateCommon(seq)) {
			return;
		}
		
		if(!_firstUpdatePassed) {
			_firstUpdatePassed = true;
			switch(Name) {
			case "Skull" :	
				SoundManager.Instance().play(SoundManager.Instance().soundSkull);
				break;
			case "Punch":	
				SoundManager.Instance().play(SoundManager.Instance().soundSkull);
				break;
			case "RollingStone":
				proceedStoneBounceEffect();
				break;
			}
		}

		if(_needFallingDown) {
			checkLane();
		} else {
			// Non-falling monsters discard any added velocity, so they move only by their own
			// _velocity.
			_velocityAdd = Vector3.zero;
		}

		float posY;
		phys.Transform tr = Transform;
		posY = tr.position.y;
		if(_needFallingDown && _fallingDownMove.update(seq, ref posY)) {
			setPosY(posY);
		}

		applyVelocityForMonster();		
		if(!_canHitHero) {
			return;
		}

		Hero hero = _platform.Hero;
		// The first test is a plain circle. If it misses, monsters with _needTangentCheck also
		// test the straight path they moved along this tick.
		if(UnityEngine.Vector2.Distance(Transform.position, hero.Transform.position) < Common.heroTouchRadius + _additionalHitCheckRadius) {
			hitHero();
		} else if (_needTangentCheck) {
			Vector2 monsterPos, prevMonsterPos, monsterSpeed, heroPos;
			monsterPos = Transform.position;
			prevMonsterPos = _prevPos;
			monsterSpeed = monsterPos - prevMonsterPos;
			heroPos = hero.Transform.position;

			// A zero-length move is skipped, which also avoids dividing by zero.
			if(monsterSpeed.sqrMagnitude !=  0) {
				// alpha projects the hero onto the segment from _prevPos to the current position.
				// Example: from (0,0) to (-2,0) with the hero at (-1,0.1), the dot product is 2
				// and sqrMagnitude is 4, so alpha is 0.5 and the closest point (-1,0) is 0.1 from
				// the hero.
				float alpha = Vector2.Dot(monsterSpeed, heroPos-prevMonsterPos) / monsterSpeed.sqrMagnitude;
                // Only points between the two positions count, so a fast Skull moving three times
                // the hero speed still hits when it crosses the hero between ticks.
                if (alpha>=0 && alpha<=1 && Vector2.Distance(heroPos, prevMonsterPos + alpha*monsterSpeed) < Common.heroTouchRadius) {
					hitHero();
				}
			}
		}
		_prevPos = Transform.position;
	}

	//---------------------------------------------------------------------------------------------------
	public void proceedStoneBounceEffect() {
		Hero hero = _platform.Hero;
		// The camera shakes only while the hero is running, but the effect and sound always play.
		if(hero.isRunningState()) {
			_platform.Camera.shake(0.2f, 0.4f);
		}

		_platform.EffectManager.addEffect("StoneCollideEffect", Transform.position);
		SoundManager.Instance().play(SoundManager.Instance().soundStoneImpact);
	}
	
	//---------------------------------------------------------------------------------------------------
	// private method
	//---------------------------------------------------------------------------------------------------
	
	//---------------------------------------------------------------------------------------------------
	private void hitHero() {
		Hero hero = _platform.Hero;

		if(!hero.isVulnerable()) {
			return;
		}
		
		if(hero.CurrentLane != CurrentLane) {
			return;
		}
			
		hero.hitByMonster(Name);
		// Cleared after a hit, so the monster damages the hero at most once per reset.
		_canHitHero = false;
	}

	//---------------------------------------------------------------------------------------------------
	private void setup() {
		// setup resets every flag first, because monsters are reused and each name only overrides
		// what it needs.
		_firstUpdatePassed = false;
		Shadow = true;
		_needFallingDown = true;
		_needTangentCheck = false;
		_additionalHitCheckRadius = 0f;

        switch(Name) {
		case "Skull" :
			Shadow = false;
			_needFallingDown = false;
			_needTangentCheck = true;
			_canHitHero = true;
			_isInvincible = true;
			// Charges toward -x at three times the hero running speed, and is lifted 0.4 above its
			// spawn height.
			_velocity = new Vector3(-Common.heroRunningSpeed * 3,  0, 0);
			setPosY(Transform.position.y+0.4f);
			break;
		case "Punch" :
			Shadow = false;
			_needFallingDown = false;
			_needTangentCheck = true;
			_canHitHero = true;
			_isInvincible = true;
			_velocity = new Vector3(-Common.heroRunningSpeed * 3,  0, 0);
			setPosY(Transform.position.y+0.4f);
			break;
		case "creeper" :
            _velocity = new Vector3(-Common.heroRunningSpeed * 0.2f, 0, 0);
            break;
        case "slime" :
		case "SlimeOLV" :
            _velocity = new Vector3(-Common.heroRunningSpeed * 0.1f, 0, 0);
            break;
        case "ghast" :
            _velocity = new Vector3(-Common.heroRunningSpeed * 0.32f, 0, 0);
            break;
		case "RollingStone" :
			Shadow = false;
			_isInvincible = true;
			_canHitHero = true;
			_additionalHitCheckRadius = 0.5f;
			_velocity = new Vector3(-Common.heroRunningSpeed * 0.8f,  0, 0);
			// The rolling stone bounces while falling, and each bounce calls
			// proceedStoneBounceEffect for the shake, effect and sound.
			_fallingDownMove.setBounce(true, proceedStoneBounceEffect);
			break;
		default:
			Shadow = true;
			// Unlisted names walk toward -x at the full hero running speed.
			_velocity = new Vector3(-Common.heroRunningSpeed, 0, 0);
			break;
		}
	}

}

}
