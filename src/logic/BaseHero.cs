/*
 * Runs one hero's per-frame simulation on a lane platform, either a stage or a village hub. Input
 * goes through two TwoWaysControllerAct objects into the central act() state machine. Hits, pushes
 * and timers feed the same act() path. Each update reads state timers, moves through act
 * transitions, applies gravity and speed boosts, moves the body and then checks for landing, in
 * that fixed order. Subclasses fill in lives, incidents, pets and recording through the empty
 * virtual hooks; every accepted act is also reported to registered listeners.
 */
using phys;
using UnityEngine;
using System.Collections.Generic;

namespace logic
{


	/// <summary>
	/// Timers are kept as absolute frame sequence numbers compared against _lastSeq, never as
	/// countdowns; uint.MaxValue means a timer is not armed. Airborne requests are usually parked
	/// in _actNext and applied when checkLandingLane sees a landing.
	/// </summary>
	public class BaseHero : Entity
	{
		/// <summary>
		/// Sequence at which a DEAD hero respawns; checkAct compares it with _lastSeq.
		/// </summary>
		private uint _spawnSeq = uint.MaxValue;
		/// <summary>
		/// Lane and x of the last tutorial help signpost; Floor.NOWHERE together with a zero x means
		/// none was recorded, so moveToSpawnPos ignores them.
		/// </summary>
		private Floor _lastHelpSignpostLane = Floor.NOWHERE;
		/// <summary>
		/// Lane and x refreshed every frame by checkAct's fallback branch, then used by
		/// moveToSpawnPos after death.
		/// </summary>
		private Floor _spawnLane = Floor.ONE;
		private uint _runAfterSpawnSeq = uint.MaxValue;
		private uint _invincibleOverSeq = uint.MaxValue;
		private uint _deadAfterBurningSeq = uint.MaxValue;
		private uint _walkOverSeq = uint.MaxValue;

		private Where _whereIam = Where.NULL;
		protected Stage _stage = null;
		/// <summary>
		/// Sequence of the previous update; inputs and timers set between updates are stamped with
		/// it, because it is refreshed only at the end of update.
		/// </summary>
		private uint _lastSeq = 0;
		private float _lastHelpSignpostPosX = 0f;
		private float _spawnPosX = 0f;
		/// <summary>
		/// Earliest sequence at which the speed-up shout may sound again.
		/// </summary>
		private uint _speedUpShoutSeq = 0;

		private HeroType _heroType;

		private HeroState _heroState = HeroState.NORMAL;
		private ActState _act = ActState.DONOTHING;
		private ActState _actNext = ActState.DONOTHING;
		/// <summary>
		/// Rises every time act() actually changes something; runFuncActed fires only when this
		/// grew during a call.
		/// </summary>
		private uint _actCount = 0;
		private bool _isClimbingNow = false;
		/// <summary>
		/// Starts true, so no double jump is possible until a ground jump, push or fall sets it
		/// false.
		/// </summary>
		private bool _doubleJumped = true;
		private bool _isDoubleJumpReserved = false;
		/// <summary>
		/// Minimum airborne frame count a double jump must reach; a strong push (param 2) sets it
		/// to 24, and every other case sets it to 0.
		/// </summary>
		private int _doubleJumpMinSeqAmount = 0;
		private float _currentSpeedX = 0f;
		private float _currentSpeedY = 0f;
		/// <summary>
		/// Tile speed added for exactly one frame by checkLane and cleared in proceedApplyVelocity,
		/// unlike _addSpeedX, which decays over time.
		/// </summary>
		private float _addSpeedXForOneFrame = 0f;
		private float _addSpeedX = 0f;
		private int _shieldCount = 0;
		/// <summary>
		/// Set from outside each frame and cleared by resetConditions at the end of update, so it
		/// only holds while the caller keeps setting it.
		/// </summary>
		private bool _conditionClimbable = false;

		private TwoWaysControllerAct _jumpCon;
		private TwoWaysControllerAct _walkCon;

		private List<FuncActed> _funcsActed = new List<FuncActed>();
		private FuncShout _funcShout = null;
		private FuncChat _funcChat = null;

		/// <summary>
		/// Position after the previous frame's move; checkLandingLane tests lane crossings between
		/// it and the current position.
		/// </summary>
		private Vector3 _prevPos;
		/// <summary>
		/// Seconds since the current jump began; drives long-jump timing, double-jump strength and
		/// the lane pass-through window.
		/// </summary>
		private float _elapsedTimeForJumping = 0f;
		private Vector3 _gravityForUp;
		private Vector3 _gravityForDown;
		private Vector3 _gravityForDead;
		private Vector3 _initialVelForUp;
		private Vector3 _initialVelForDown;
		private Effect _burningEffect = null;

		/// <summary>
		/// The platform type decides the mode: a Stage gives STAGE and caches _stage, a Village
		/// gives VILLAGE, anything else leaves NULL. In NULL mode most movement branches do
		/// nothing. configurePhysics runs last and overwrites the Common gravity globals on every
		/// construction.
		/// </summary>
		public BaseHero(Platform platform, BodyId id, HeroType heroType)
		{
			reset(platform, id, Common.heroRadius);
			_heroType = heroType;

			_stage = null;
			if (_platform is Stage) {
				_whereIam = Where.STAGE;
				_stage = _platform as Stage;
			}
			else if (_platform is Village) {
				_whereIam = Where.VILLAGE;
			}
			else {
				_whereIam = Where.NULL;
			}

			_heroState = HeroState.NORMAL;
			_act = ActState.DONOTHING;
			_actNext = ActState.DONOTHING;

			_isClimbingNow = false;
			_doubleJumped = true;
			_isDoubleJumpReserved = false;
			_doubleJumpMinSeqAmount = 0;

			_shieldCount = 0;

			// jump control function
			_jumpCon = new TwoWaysControllerAct();
			// The climbable flag is read when the controller fires, not at construction. The same
			// up input therefore climbs or jumps depending on that frame's condition.
			_jumpCon.initialize(()=> {
				if (_conditionClimbable) {
					act(ActState.CLIMB_UP);
				}
				else {
					act(ActState.JUMP_UP);
				}
			}, ()=> {
				if (_conditionClimbable) {
					act(ActState.CLIMB_DOWN);
				}
				else {
					act(ActState.JUMP_DOWN);
				}
			});
			// walk control function
			_walkCon = new TwoWaysControllerAct();
			// Left and right pick climb or walk from _isClimbingNow, which only the CLIMB_UP and
			// CLIMB_DOWN acts set.
			_walkCon.initialize(()=> {
				if (_isClimbingNow) {
					act(ActState.CLIMB_LEFT);
				}
				else {
					act(ActState.WALK_LEFT);
				}
			}, ()=> {
				if (_isClimbingNow) {
					act(ActState.CLIMB_RIGHT);
				}
				else {
					act(ActState.WALK_RIGHT);
				}
			});

			configurePhysics(Common.lanesYDistance);
		}

		public override void release()
		{
		}

		public HeroType heroType {
			get { return _heroType; }
		}
		public HeroState CurrentHeroState {
			get { return _heroState; }
		}
		public ActState CurrentActState {
			get { return _act; }
		}
		/// <summary>
		/// Param of the latest act() call that got past the entry gate, including calls the switch
		/// then ignored.
		/// </summary>
		public float CurrentActParam { get; private set; } = 0;
		public uint ActCount {
			get { return _actCount; }
		}
		public uint InvincibleOverSeq {
			get { return _invincibleOverSeq; }
		}

		public void setShieldCount(int count) {
			_shieldCount = count;
		}

		/// <summary>
		/// Has to be called again before every update, because update ends by clearing the flag.
		/// </summary>
		public void setConditionClimbable(bool con) {
			_conditionClimbable = con;
		}

		// inputs from control
		public void jump(TwoWaysControllerAct.State state, TwoWaysControllerAct.Dir dir) {
			recordInput(true, state, dir);

			_jumpCon.input(state, dir, _lastSeq);
		}

		public void walk(TwoWaysControllerAct.State state, TwoWaysControllerAct.Dir dir) {
			recordInput(false, state, dir);

			_walkCon.input(state, dir, _lastSeq);
		}

		/// <summary>
		/// Only the jump controller is ended and cleared; the walk controller keeps its input.
		/// _doubleJumped is cleared as well, so a later airborne jump request can double jump.
		/// </summary>
		public void cancelAllInput(bool needRecord = false) {
			if (needRecord) recordCancelInput();

			_jumpCon.endInput();
			_jumpCon.resetReserved();

			_elapsedTimeForJumping = 0f;
			_doubleJumped = false;
			_isDoubleJumpReserved = false;
			_doubleJumpMinSeqAmount = 0;
		}

		public void walkEnd() {
			_walkCon.endInput();
		}
		// auto actState
		public void actStart() {
			act(ActState.START);
		}

		/// <summary>
		/// Hits are ignored while invincible, burning or dead, or when a subclass reports
		/// invincibility for another reason.
		/// </summary>
		public bool isVulnerable() {
			if (_heroState == HeroState.INVINCIBLE ||
				_heroState == HeroState.BURNING ||
				_act == ActState.DEAD ||
				isInvincibleForAnyReason()
            ) {
				return false;
			}
			return true;
		}

		public bool isDead() {
			if (_act == ActState.DEAD) return true;
			return false;
		}

		/// <summary>
		/// With a shield, Bat and default hits skip the effect and incident but still bounce the
		/// hero; Punch always shows them. Velocity is set before act so recordAct stores it. Bat
		/// throws the hero forward (x = 1.4 × jump speed) and the others throw it back. Punch
		/// passes param 3, the special branch, so it takes no life.
		/// </summary>
		public void hitByMonster(string monsterName) {
			if (!isVulnerable()) return;

			int actParam = 0;
			switch (monsterName) {
				case "Bat":
					if (_shieldCount <= 0) {
						addEffect(true, "BasicHitEffect", Vector3.zero);
						callIncident((int)Stage.Incident.PUSHBYMONSTER);
					}
					_velocity.y = _initialVelForUp.y * 0.4f;
					_velocity.x = _initialVelForUp.y * 1.4f;
					break;
				case "Punch":
					addEffect(true, "BasicHitEffect", Vector3.zero);
					callIncident((int)Stage.Incident.PUSHBYMONSTER);
					_velocity.y = _initialVelForUp.y * 0.95f;
					_velocity.x = 0f;
					actParam = 3;
					break;
				default:
					// Blob, Spider, GoblinForGhost
					if (_shieldCount <= 0) {
						addEffect(true, "BasicHitEffect", Vector3.zero);
						callIncident((int)Stage.Incident.PUSHBYMONSTER);
					}
					_velocity.y = _initialVelForUp.y * 0.8f;
					_velocity.x = -_initialVelForUp.y * 0.6f;
					break;
			}
			act(ActState.HIT_BY, actParam, true);
		}

		/// <summary>
		/// Unlike the hit methods, this has no vulnerability check. Horizontal speed is capped at
		/// running speed before scaling, so a boosted hero is slowed to the same fraction as an
		/// unboosted one. Param 2 makes act shout BANANA and take no life.
		/// </summary>
		public void pushedByObstacle(string obstacleName) {
			int actParam = 0;
			switch (obstacleName) {
				case "BananaPeel":
					callIncident((int)Stage.Incident.HITBYOBSTACLE, 1);
					_velocity.y = _initialVelForUp.y * BananaPeel.basicBananaPeelCoef;
					_velocity.x = Mathf.Min(_velocity.x, Common.heroRunningSpeed) * BananaPeel.basicBananaSpeedRate;
					actParam = 2;
					break;
				case "BananaPeelBlue":
					callIncident((int)Stage.Incident.HITBYOBSTACLE, 1);
					_velocity.y = _initialVelForUp.y * BananaPeel.blueBananaPeelCoef;
					_velocity.x = Mathf.Min(_velocity.x, Common.heroRunningSpeed) * BananaPeel.blueBananaSpeedRate;
					actParam = 2;
					break;
				case "BananaPeelRed":
					callIncident((int)Stage.Incident.HITBYOBSTACLE, 1);
					_velocity.y = _initialVelForUp.y * BananaPeel.redBananaPeelCoef;
					_velocity.x = Mathf.Min(_velocity.x, Common.heroRunningSpeed) * BananaPeel.redBananaSpeedRate;
					actParam = 2;
					break;
			}
			act(ActState.HIT_BY, actParam, true);
		}

		/// <summary>
		/// Fire, Trap and CircularSaw reverse the current x velocity and scale it. Bomb pushes away
		/// from the side given by xDiff: positive xDiff multiplies x by -1.2. Poop uses param 3, so
		/// it takes no life. A name not listed keeps the velocity and passes param 0, the damaging
		/// branch.
		/// </summary>
		public void hitByObstacle(string obstacleName, float xDiff = 0) {
			if (!isVulnerable()) return;

			int actParam = 0;
			switch (obstacleName) {
				case "Fire":
					if (_shieldCount <= 0) {
						addEffect(true, "BasicHitEffect", Vector3.zero);
						callIncident((int)Stage.Incident.HITBYOBSTACLE);
					}
					_velocity.y = _initialVelForUp.y * 1.2f;
					_velocity.x = -_velocity.x * 0.2f;
					break;
				case "Trap":
				case "Trap2":
				case "TrapForest":
				case "TrapStatic":
				case "TrapMuted":
					if (_shieldCount <= 0) {
						addEffect(true, "TrapHitEffect", Vector3.zero);
						callIncident((int)Stage.Incident.HITBYOBSTACLE);
					}
					_velocity.y = _initialVelForUp.y * 0.8f;
					_velocity.x = -_velocity.x * 0.8f;
					break;
				case "CircularSaw":
					if (_shieldCount <= 0) {
						addEffect(true, "TrapHitEffect", Vector3.zero);
						callIncident((int)Stage.Incident.HITBYOBSTACLE);
					}
					_velocity.y = _initialVelForUp.y * 0.9f;
					_velocity.x = -_velocity.x * 1.2f;
					break;
				case "Bomb":
					if (_shieldCount <= 0) {
						addEffect(true, "TrapHitEffect", Vector3.zero);
						callIncident((int)Stage.Incident.HITBYOBSTACLE);
					}
					_velocity.y = _initialVelForUp.y * 1.2f;
					_velocity.x = _velocity.x * (xDiff > 0f ? -1.2f : 1.2f);
					break;
				case "Poop":
					callIncident((int)Stage.Incident.HITBYOBSTACLE, 2);
					_velocity.y = _initialVelForUp.y * 0.95f;
					_velocity.x = 0f;
					actParam = 3;
					break;
			}
			act(ActState.HIT_BY, actParam, true);
		}

		/// <summary>
		/// setState arms the burn-out timer; checkState later turns it into DEAD. A previous
		/// burning effect is told to stop following before the new one attaches, so two effects
		/// never track the hero at once.
		/// </summary>
		public void burn() {
			if (!isVulnerable()) return;

			setState(HeroState.BURNING);
			callIncident((int)Stage.Incident.BURN);

			// add effect
			if (_burningEffect != null) {
				_burningEffect.setFollowTarget(null);
			}
			_burningEffect = addEffect(true, "BurningEffect", Vector3.zero, 0f, true);
		}

		/// <summary>
		/// The shout plays only when no boost is active, the new value is positive and the cooldown
		/// has passed.
		/// </summary>
		public void accX(float addSpeedX) {
			recordAccX(addSpeedX);

			// shout
			if (_addSpeedX == 0f && addSpeedX > 0f && _lastSeq >= _speedUpShoutSeq) {
				shout(HeroShout.SPEEDUP);
				_speedUpShoutSeq = _lastSeq + (uint)(Common.heroSpeedUpShoutTermSec / Common.fixedDeltaTime);
			}

			// A positive result is capped at twice this call's magnitude and heroMaxAddSpeed, and
			// can only raise _addSpeedX. Example: 0 plus 3 gives 3; plus 3 again gives 6; a third
			// +3 is capped at 6. With 5 stored, adding -2 gives 3, and Max keeps 5, so a slowdown
			// never cuts an existing boost. A negative result is floored at minus running speed
			// and can only lower the value.
			float maxAddSpeedX = Mathf.Min(Mathf.Abs(addSpeedX) * 2f, Common.heroMaxAddSpeed);
			float addSpeedXRes = _addSpeedX + addSpeedX;
			if (addSpeedXRes > 0f) {
				addSpeedXRes = Mathf.Min(addSpeedXRes, maxAddSpeedX);
				_addSpeedX = Mathf.Max(_addSpeedX, addSpeedXRes);
			}
			else if (addSpeedXRes < 0f) {
				addSpeedXRes = Mathf.Max(addSpeedXRes, -Common.heroRunningSpeed);
				_addSpeedX = Mathf.Min(_addSpeedX, addSpeedXRes);
			}
		}

		/// <summary>
		/// Power 2 means a high push: a larger launch and a 24-frame wait before a double jump.
		/// </summary>
		public void pushUp(int power) {
			act(ActState.PUSHED_UP, power, true);
		}

		/// <summary>
		/// STAND is recorded before recording pauses, so the recorded data still contains the stop.
		/// </summary>
		public void standAndPauseRecord() {
			act(ActState.STAND, 0, true);
			pauseRecord();
		}

		public void resumeRecordBeforeRun() {
			resumeRecord();
		}

		public void run() {
			act(ActState.RUN, 0, true);
		}
		public void end() {
			act(ActState.END);
		}

		/// <summary>
		/// Only STAND or END heroes react, with one of four feelings. From END, act() rejects TALK,
		/// so TALK works only when standing.
		/// </summary>
		public void showFeeling(ActState feeling) {
			if (_act != ActState.STAND && _act != ActState.END) return;

			if (feeling != ActState.WIN && feeling != ActState.LAUGH &&
				feeling != ActState.CRY && feeling != ActState.TALK) return;
			act(feeling);
		}

		public void shout(HeroShout heroShout) {
			if (_funcShout == null) return;
			_funcShout(heroShout);
		}

		public void chat(string text, float width = 0) {
			if (_funcChat == null) return;
			_funcChat(text, width);
		}

		/// <summary>
		/// Stored only in the tutorial; moveToSpawnPos uses it to respawn near the signpost.
		/// </summary>
		public void setLastHelpSignpostPos(float posX, Floor floor) {
			if (_stage.Game.IsTutorial) {
				_lastHelpSignpostPosX = posX;
				_lastHelpSignpostLane = floor;
			}
		}

		public bool isRunningState() {
			if (_act == ActState.RUN ||
				isJumpingState() 
            ) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// The lane top is quantized the same way positions are. The cast truncates toward zero:
		/// with a ratio of 100, 1.237 becomes 123 and then 1.23. The hero counts as on the lane
		/// only on an exact float match with that value.
		/// </summary>
		public bool isOnCurrentLane() {
			var lane = _platform.getLane(_floor);
			float posY = lane.Transform.position.y + _radius;
			// long int로 비교
			long discPosY = (long)(posY * Common.discreteRatio);
			float discPosYF = (float)discPosY / Common.discreteRatio;
			if (Transform.position.y == discPosYF) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Running faster plays the run animation faster, in proportion and capped at 2×. At 1.5×
		/// running speed the rate is 1.5. Below running speed it is below 1, and a stopped or
		/// backward hero stays at 1.
		/// </summary>
		public float getAnimationSpeedRate() {
			if (_act != ActState.RUN) return 1f;

			if (_currentSpeedX == Common.heroRunningSpeed) return 1f;
			else if (_currentSpeedX <= 0f) return 1f;

			return Mathf.Min(_currentSpeedX / Common.heroRunningSpeed, 2f);
		}
		public float CurrentSpeedX {
			get { return _currentSpeedX; }
		}
		public float CurrentSpeedY {
			get { return _currentSpeedY; }
		}

		/// <summary>
		/// The order matters. Timers and act changes come first, then tile speed, gravity, boost
		/// decay, long-jump lift and the move itself. Landing is then checked against the old
		/// _prevPos, which is replaced only afterwards. _lastSeq is updated late, so every timer
		/// set during this frame is based on the previous sequence.
		/// </summary>
		public override void update(uint seq)
		{
			if (_platform.StateController.CurrentState == Stage.State.GAMEOVER) return;

			checkState();
			checkAct();
			checkLane();

			updateVelocity();

			addSpeed();

			proceedLongJump();

			proceedApplyVelocity();

			// jump time count
			if (isJumpingState()) {
				_elapsedTimeForJumping += Common.fixedDeltaTime;
			}

			checkLandingLane();

			_prevPos = Transform.position;
			_lastSeq = seq;

			// need to reset temporal datum
			resetConditions();
		}

		/// <summary>
		/// Gravity is g = -2h/t² and launch speed v0 = sqrt(-2gh) = 2h/t, so a jump rises exactly h
		/// in timeToReachLane. Example: h = 2 and t = 0.5 give g = -16 and v0 = 8. Jump-down uses
		/// the same gravity with a smaller launch height. The results are also written into shared
		/// Common globals.
		/// </summary>
		public void configurePhysics(float lanesYDistance) {
			float aboveHeight = lanesYDistance + Common.extraHeightForJumpUp;
			_gravityForUp = new Vector3(0f, -2f * aboveHeight / (Common.timeToReachLane * Common.timeToReachLane), 0f);
			_initialVelForUp = new Vector3(
				0f,
				(float)System.Math.Pow(-2f * _gravityForUp.y * aboveHeight, 0.5),
				0f
			);

			_gravityForDown = _gravityForUp;
			_initialVelForDown = new Vector3(
				0f,
				(float)System.Math.Pow(-2f * _gravityForDown.y * Common.initialHeightForJumpDown, 0.5),
				0f
			);

			_gravityForDead = _gravityForUp;

			// global var
			Common.gravity = _gravityForUp;
			Common.initialVelForOneLaneJump = _initialVelForUp;
		}

		public void pushFuncActed(FuncActed func) {
			_funcsActed.Add(func);
		}

		/// <summary>
		/// Listeners run in the order they were added and are never removed.
		/// </summary>
		protected void runFuncActed(ActState act) {
			foreach (var func in _funcsActed) {
				func(act);
			}
		}

		public void setFuncShout(FuncShout func) {
			_funcShout = func;
		}

		public void setFuncChat(FuncChat func) {
			_funcChat = func;
		}

		/// <summary>
		/// Seconds are turned into frame counts from _lastSeq, truncated by the cast: 3 s at 1/60 s
		/// per frame arms a timer 180 sequences ahead. NORMAL arms nothing. Calls during game over
		/// are ignored.
		/// </summary>
		private void setState(HeroState state) {
			if (_platform.StateController.CurrentState == Stage.State.GAMEOVER) return;

			switch (state) {
				case HeroState.NORMAL:
					break;
				case HeroState.BURNING:
					_deadAfterBurningSeq = _lastSeq
						+ (uint)(Common.heroBurningSec / Common.fixedDeltaTime);
					break;
				case HeroState.INVINCIBLE:
					_invincibleOverSeq = _lastSeq
						+ (uint)(Common.heroInvincibleSec / Common.fixedDeltaTime);
					break;
			}
			_heroState = state;
		}

		/// <summary>
		/// This is the single entry for state changes. While DEAD only RESPAWN or START pass; while
		/// RESPAWN only RUN or START; while END only WIN, LAUGH or CRY. The call is recorded with
		/// the velocity the caller has just set. Most ground-only acts requested in the air are
		/// parked in _actNext and applied on landing.
		/// </summary>
		private void act(ActState act, int param = 0, bool needRecord = false) {
			if (_platform.StateController.CurrentState == Stage.State.GAMEOVER) return;

			// end process doesn't accept other input
			if (_act == ActState.DEAD) {
				if (act != ActState.RESPAWN &&
					act != ActState.START
                ) {
					return;
				}
			}
			if (_act == ActState.RESPAWN) {
				if (act != ActState.RUN &&
					act != ActState.START
                ) {
					return;
				}
			}
			if (_act == ActState.END) {
				if (act != ActState.WIN &&
					act != ActState.LAUGH &&
					act != ActState.CRY
                ) {
					return;
				}
			}

			if (needRecord) recordAct(act, param, _velocity);

			uint actCountOld = _actCount;
			switch (act) {
				case ActState.RUN:
					// Deferred while airborne. Landing calls act(_actNext) again after forcing
					// _act to DONOTHING.
					if (isJumpingState()) {
						_actNext = act;
					}
					else
					{
						_actNext = ActState.DONOTHING;
						_act = act;
						_actCount++;
						// A burning hero keeps its current x speed, which updateVelocity is
						// winding down, instead of being reset to running speed.
						if (_heroState == HeroState.BURNING) {
							_velocity = new Vector3(_velocity.x, 0f, 0f);
						}
						else {
							_velocity = new Vector3(Common.heroRunningSpeed, 0f, 0f);
						}

						petReady();
					}
					break;
				case ActState.STOP:
					if (isJumpingState()) {
						_actNext = act;
					}
					else
					{
						_actNext = ActState.DONOTHING;
						_act = act;
						_actCount++;
						_velocity = Vector3.zero;
						_addSpeedX = 0f;
					}
					break;
				case ActState.PUSHED_UP:
					// Ignored in the air, not deferred. The push adds to the current velocity, so
					// the running x speed carries over into the launch.
					if (isJumpingState()) {
						break;
					}
					else
					{
						if (_whereIam == Where.STAGE) {
							_actNext = ActState.RUN;
						}
						else {
							_actNext = ActState.STAND;
						}
						_act = act;
						_actCount++;

						float coef = (param == 2) ? Common.highJumperCoef : 1.0f;
						_velocity = _velocity + (_initialVelForUp * coef);
						_elapsedTimeForJumping = 0f;
						_doubleJumped = false;
						_isDoubleJumpReserved = false;
						_doubleJumpMinSeqAmount = (param == 2) ? 24 : 0;
					}
					break;
				case ActState.HIT_BY:
					if (_whereIam != Where.STAGE) break;

					_actCount++;
					_elapsedTimeForJumping = 0f;
					petHold();

					// hit
					if (!Settings.infiniteHearts && param == 0)
					{
						if (_shieldCount <= 0) {
							if (misc.G.random.Next(0, 2) == 0) shout(HeroShout.DIE1);
							else shout(HeroShout.DIE2);
							subLife(1);
							_actNext = ActState.DONOTHING;
							_act = ActState.DEAD;
							_spawnSeq = _lastSeq + (uint)(Common.heroRespawnIntervalSec / Common.fixedDeltaTime);
						}
						else {
							_shieldCount--;

							// 히어로 경우 쉴드가 없어지는데 item에 반영해줌
							if (this is Hero) {
								if (_shieldCount <= 0) {
									_stage.Game.boosts.turnOff(Boosts.Type.SHIELD);
								}

								// jump slightly and run
								_velocity.y = _initialVelForUp.y * 0.8f;
								_velocity.x = -_initialVelForUp.y * 0.3f;
								setState(HeroState.INVINCIBLE);
								_actNext = ActState.RUN;
								_act = act;
							}
						}
					}
					// special
					else {
						if (param == 2) {
							shout(HeroShout.BANANA);
						}
						else if (param == 3) {
							shout(HeroShout.DIE2);
						}

						_actNext = ActState.RUN;
						_act = act;
					}
					break;
				case ActState.JUMP_UP:
					// Jumps are refused within the last 16 units of the stage.
					if (_whereIam == Where.STAGE && CurrentUnitPos > (UnitPos)(_stage.Game.StageLength - 16)) {
						break;
					}
					if (isJumpingState())
					{
						// HIT_BY is missing from this list, so a knocked-back hero cannot double
						// jump.
						if (_act == ActState.JUMP_UP ||
							_act == ActState.JUMP_DOWN ||
							_act == ActState.FALL_DOWN ||
							_act == ActState.PUSHED_UP
						) {
							if (!_doubleJumped) {
								// Airborne frames are clamped to 17..32 and used as an index, so
								// doubleJumpCoefs needs at least 33 entries. Example: 0.4 s at
								// 1/60 s per frame gives 24, which uses doubleJumpCoefs[24].
								int seqAmount = (int)(_elapsedTimeForJumping / Common.fixedDeltaTime);
								const int minSeqCount = 17;
								const int maxSeqCount = 32;
								seqAmount = Mathf.Clamp(seqAmount, minSeqCount, maxSeqCount);

								// A double jump fires only when isLongJumpState holds, meaning the
								// hero is past the first moments and no longer rising. Otherwise
								// it is reserved, and proceedLongJump retries it every frame until
								// landing clears the reservation.
								if (isLongJumpState() && seqAmount >= _doubleJumpMinSeqAmount) {
									if (_whereIam == Where.STAGE) {
										_actNext = ActState.RUN;
									}
									else {
										_actNext = ActState.STAND;
									}
									shout(HeroShout.DOUBLEJUMP);
									addEffect(false, "DoubleJumpEffect", Vector3.zero, 0.25f, true);

									_act = act;
									_actCount++;
									if (!Settings.unlimitedDoubleJump) {
										_doubleJumped = true;
									}
									_isDoubleJumpReserved = false;
									_doubleJumpMinSeqAmount = 0;

									float coef = Common.doubleJumpCoefs[seqAmount];
									// 내려가고 있을 때는 속도를 증가하지 않음
									if (_velocity.y < 0f) _velocity.y = 0f;
									_velocity.y = _velocity.y + _initialVelForUp.y * coef;
								}
								else {
									_isDoubleJumpReserved = true;
								}
							}
						}
					}
					else
					{
						// Jumping up from a jumper tile is refused.
						if ((LaneType)getCurrentLaneDatum(_floor) == LaneType.jumper) {
							break;
						}
						if (_whereIam == Where.STAGE) {
							_actNext = ActState.RUN;
						}
						else {
							_actNext = ActState.STAND;
						}

						_act = act;
						_actCount++;
						_velocity = _velocity + _initialVelForUp;
						_elapsedTimeForJumping = 0f;
						_doubleJumped = false;
						_isDoubleJumpReserved = false;
						_doubleJumpMinSeqAmount = 0;

						showJumpMarkEffect(true);
					}
					break;
				case ActState.JUMP_DOWN:
					if (_whereIam == Where.STAGE && CurrentUnitPos > (UnitPos)(_stage.Game.StageLength - 16)) {
						break;
					}
					// Jump-down requests in the air are dropped, not reserved.
					if (isJumpingState()) {

					}
					else
					{
						var laneDatum = getCurrentLaneDatum(_floor);
						// Jumper, slow_end and speed_end tiles refuse a jump-down.
						if (laneDatum == LaneType.jumper ||
							laneDatum == LaneType.slow_end ||
							laneDatum == LaneType.speed_end
                        ) {
							break;
						}
						if (_whereIam == Where.STAGE) {
							_actNext = ActState.RUN;
						}
						else {
							_actNext = ActState.STAND;
						}

						_act = act;
						_actCount++;
						// On an end tile the hero hops up with jumpDownEndCoef and clears the
						// reserved jump input. Elsewhere a small hop lets it drop through the lane
						// once the pass-through window ends.
						if (laneDatum == LaneType.end) {
							_jumpCon.resetReserved();
							_velocity = _velocity + _initialVelForUp * Common.jumpDownEndCoef;
						}
						else {
							_velocity = _velocity + _initialVelForDown;
						}
						_elapsedTimeForJumping = 0f;
						_doubleJumped = false;
						_isDoubleJumpReserved = false;
						_doubleJumpMinSeqAmount = 0;

						showJumpMarkEffect(false);
					}
					break;
				case ActState.FALL_DOWN:
					// Deferred while airborne. On the ground it only changes state; gravity from
					// updateVelocity does the falling.
					if (isJumpingState()) {
						_actNext = act;
					}
					else
					{
						if (_whereIam == Where.STAGE) {
							_actNext = ActState.RUN;
						}
						else {
							_actNext = ActState.STAND;
						}
						_act = act;
						_actCount++;
						_elapsedTimeForJumping = 0f;
						_doubleJumped = false;
						_isDoubleJumpReserved = false;
						_doubleJumpMinSeqAmount = 0;
					}
					break;
				// Accepted even from DEAD or RESPAWN. It resets speed and places the hero at the
				// mode's start x and start lane. On the next frame checkAct turns START into RUN
				// or STAND.
				case ActState.START:
					_actNext = ActState.DONOTHING;
					_act = act;
					_actCount++;
					_velocity = Vector3.zero;
					_addSpeedX = 0f;
					petHold();

					if (_whereIam == Where.STAGE) {
						setPos(new Vector3(Common.heroInitialPosX, 0f, ZOrder.hero));
						moveToLane(_stage.Game.SpawnLane);
					}
					else {
						setPos(new Vector3(Common.heroInitialPosXForVillage, 0f, ZOrder.hero));
						Village village = _platform as Village;
						Floor floor = Floor.ONE; // this setting depends on village.background y position
						moveToLane(floor);
						village.Camera.resetPosToTarget();
					}

					break;
				case ActState.RESPAWN:
					if (_whereIam != Where.STAGE) break;

					// With no life left, the hero goes to DONOTHING and the stage moves to
					// GAMEOVER. After that, update and act return early.
					if (isLifeZero()) {
						transitStageState((int)Stage.State.GAMEOVER);
						_actNext = ActState.DONOTHING;
						_act = ActState.DONOTHING;
						_velocity = Vector3.zero;
						_addSpeedX = 0f;
					}
					else
					{
						_actNext = ActState.DONOTHING;
						_act = act;
						_actCount++;
						_velocity = Vector3.zero;
						_addSpeedX = 0f;
						BodyState.toggleOnAbsoluteTransformForThisFrame();

						// reset spawn lane
						checkAndResetSpawnLane();
						moveToSpawnPos();

						petReset();

						setState(HeroState.INVINCIBLE);
						_runAfterSpawnSeq = _lastSeq + (uint)(Common.heroRestAfterRespawnSec / Common.fixedDeltaTime);
					}
					break;
				case ActState.DEAD:
					if (_whereIam != Where.STAGE) break;

					_actNext = ActState.DONOTHING;
					_act = act;
					_actCount++;
					// Infinite hearts skip the life loss, but the respawn timer is armed either
					// way.
					if (!Settings.infiniteHearts) {
						subLife(1);
					}
					_elapsedTimeForJumping = 0f;
					_spawnSeq = _lastSeq + (uint)(Common.heroRespawnIntervalSec / Common.fixedDeltaTime);
					petHold();
					break;
				case ActState.END:
					if (_whereIam != Where.STAGE) break;

					if (isJumpingState()) {
						_actNext = act;
					}
					else
					{
						_actNext = ActState.DONOTHING;
						_act = act;
						transitStageState((int)Stage.State.COMPLETE);
						_actCount++;
						// This x speed does not last, because updateVelocity zeroes x every frame
						// while the act is END.
						_velocity = new Vector3(Common.heroRunningSpeed, 0f, 0f);
						_elapsedTimeForJumping = 0f;
						petHold();
					}
					break;
				case ActState.STAND:
				case ActState.CLIMB_HANG:
				case ActState.WIN:
				case ActState.TALK:
				case ActState.LAUGH:
				case ActState.CRY:
					// In the air, velocity is zeroed at once, vertical included, while the act
					// itself waits for landing, so the hero drops from rest.
					if (isJumpingState()) {
						_velocity = Vector3.zero;
						_addSpeedX = 0f;
						_actNext = act;
					}
					else
					{
						_actNext = ActState.DONOTHING;
						_act = act;
						_actCount++;
						_velocity = Vector3.zero;
						_addSpeedX = 0f;
						_elapsedTimeForJumping = 0f;
					}
					break;
				case ActState.WALK_LEFT:
				case ActState.CLIMB_LEFT:
					if (isJumpingState())
					{
						_actNext = act;
					}
					else
					{
						// A walk lasts heroWalkOverSeqCount frames; checkAct then applies _actNext
						// and re-reads the held input.
						_actNext = _isClimbingNow ? ActState.CLIMB_HANG : ActState.STAND;
						_act = act;
						_actCount++;
						_velocity = new Vector3(-Common.heroWalkingSpeed, 0f, 0f);
						_addSpeedX = 0f;
						_elapsedTimeForJumping = 0f;
						_walkOverSeq = _lastSeq + Common.heroWalkOverSeqCount;
					}
					break;
				case ActState.WALK_RIGHT:
				case ActState.CLIMB_RIGHT:
					if (isJumpingState()) {
						_actNext = act;
					}
					else
					{
						_actNext = _isClimbingNow ? ActState.CLIMB_HANG : ActState.STAND;
						_act = act;
						_actCount++;
						_velocity = new Vector3(Common.heroWalkingSpeed, 0f, 0f);
						_addSpeedX = 0f;
						_elapsedTimeForJumping = 0f;
						_walkOverSeq = _lastSeq + Common.heroWalkOverSeqCount;
					}
					break;
				// Climbing moves vertically at walking speed and marks the hero as climbing, so
				// left and right become CLIMB_LEFT and CLIMB_RIGHT.
				case ActState.CLIMB_UP:
					if (isJumpingState()) {
						_actNext = act;
					}
					else
					{
						_actNext = ActState.CLIMB_HANG;
						_act = act;
						_actCount++;
						_velocity = new Vector3(0f, Common.heroWalkingSpeed, 0f);
						_addSpeedX = 0f;
						_elapsedTimeForJumping = 0f;
						_walkOverSeq = _lastSeq + Common.heroWalkOverSeqCount;
						_isClimbingNow = true;
					}
					break;
				case ActState.CLIMB_DOWN:
					if (isJumpingState()) {
						_actNext = act;
					}
					else
					{
						_actNext = ActState.CLIMB_HANG;
						_act = act;
						_actCount++;
						_velocity = new Vector3(0f, -Common.heroWalkingSpeed, 0f);
						_addSpeedX = 0f;
						_elapsedTimeForJumping = 0f;
						_walkOverSeq = _lastSeq + Common.heroWalkOverSeqCount;
						_isClimbingNow = true;
					}
					break;
				case ActState.DONOTHING:
				default:
					break;
			}

			CurrentActParam = param;

			// 같은 상태값은 중복으로 알릴 필요 없음
			if (_actCount > actCountOld) {
				runFuncActed(act);
			}
		}

		/// <summary>
		/// After landing, held or reserved inputs are replayed so a key held through the jump takes
		/// effect at once. A burning hero ignores them.
		/// </summary>
		private void actFromControl() {
			// burning state doesn't accept input
			if (_heroState == HeroState.BURNING) return;

			_jumpCon.actFromInput(_lastSeq);
			_walkCon.actFromInput(_lastSeq);
		}

		/// <summary>
		/// An invincible hero never falls through a gap on the bottom lane, so it cannot drop again
		/// right after respawning. Higher lanes still let it fall.
		/// </summary>
		private bool checkHeroFallDown(Floor floor) {
			// when isInvincible, no fall
			return checkFallDown(floor) && (floor != Floor.ONE || _heroState != HeroState.INVINCIBLE);
		}

		private void checkLane() {
			// in case of jumping, smoke is needed
			if (isJumpingState()) return;

			if (_whereIam == Where.STAGE) {
				// check fall down
				if (CurrentActState == ActState.RUN
					&& CurrentUnitPos < (UnitPos)(_stage.Game.StageLength - 12)
					&& checkHeroFallDown(_floor)
				) {
					act(ActState.FALL_DOWN);
				}

				var laneDatum = getCurrentLaneDatum(_floor);
				// Tile speeds last one frame each; proceedApplyVelocity consumes and clears them.
				if (laneDatum == LaneType.speed || laneDatum == LaneType.speed_end) {
					_addSpeedXForOneFrame += Common.speedTileSpeed;
				}
				else if (laneDatum == LaneType.slow || laneDatum == LaneType.slow_end) {
					_addSpeedXForOneFrame += Common.slowTileSpeed;
				}
			}
			else {
				if (CurrentActState == ActState.STAND ||
					CurrentActState == ActState.WALK_LEFT ||
					CurrentActState == ActState.WALK_RIGHT
                )
				{
					if (checkHeroFallDown(_floor)) {
						act(ActState.FALL_DOWN);
					}
				}
			}
		}

		private void updateVelocity() {
			float deltaTime = Common.fixedDeltaTime;
			// Starts at zero, so running, standing and walking states get no gravity.
			Vector3 acc = new Vector3();
			if (_act == ActState.JUMP_UP) {
				acc = _gravityForUp * deltaTime;
			}
			else if (_act == ActState.HIT_BY) {
				acc = _gravityForUp * deltaTime;
			}
			else if (_act == ActState.PUSHED_UP) {
				acc = _gravityForUp * deltaTime;
			}
			else if (_act == ActState.JUMP_DOWN) {
				acc = _gravityForDown * deltaTime;
			}
			else if (_act == ActState.FALL_DOWN) {
				acc = _gravityForDown * deltaTime;
			}
			else if (_act == ActState.DEAD) {
				acc = _gravityForDead * deltaTime;
				// A dead hero slides to a stop. Per frame, forward x drops by 3·dt of itself and
				// backward x by 1·dt; at dt 1/60, forward motion loses 5% per frame.
				acc.x = _velocity.x * deltaTime * ((_velocity.x > 0f) ? -3f : -1f);
			}
			else if (_act == ActState.END) {
				_velocity.x = 0f;
			}

			if (_heroState == HeroState.BURNING && isRunningState()) {
				// A burning runner loses speed linearly, from running speed to zero over
				// heroBurningSec, when burn-out also arms DEAD.
				acc.x = -Common.heroRunningSpeed / Common.heroBurningSec * deltaTime;
			}

			_velocity += acc;

			// Above normal launch speed, for example after a push adds to an existing jump,
			// gravity is applied an extra airFrictionCoef times.
			if (_velocity.y > _initialVelForUp.y) {
				// keep more high
				_velocity.y += acc.y * Common.airFrictionCoef;
			}
		}

		/// <summary>
		/// Boosts and slowdowns decay toward zero at heroRestorationAccX per second, but only while
		/// running on a stage. Example: 3 with restoration 6 at dt 1/60 loses 0.1 per frame and
		/// ends after 30 frames. Reaching zero restarts the speed-up shout cooldown.
		/// </summary>
		private void addSpeed() {
			if (_whereIam != Where.STAGE) return;
			if (!isRunningState()) return;

			bool isRestratorEnd = false;
			float deltaTime = Common.fixedDeltaTime;
			if (_addSpeedX > 0f) {
				_addSpeedX -= Common.heroRestorationAccX * deltaTime;
				if (_addSpeedX <= 0f) {
					_addSpeedX = 0f;
					isRestratorEnd = true;
				}
			}
			// 가속효과
			else if (_addSpeedX < 0f) {
				_addSpeedX += Common.heroRestorationAccX * deltaTime;
				if (_addSpeedX >= 0f) {
					_addSpeedX = 0f;
					isRestratorEnd = true;
				}
			}

			if (isRestratorEnd) {
				_speedUpShoutSeq = _lastSeq + (uint)(Common.heroSpeedUpShoutTermSec / Common.fixedDeltaTime);
			}
		}

		private void proceedLongJump() {
			if (!isLongJumpState()) return;

			float deltaTime = Common.fixedDeltaTime;
			// Gravity is negative, so subtracting a share of it lifts the hero, slowing the fall
			// once a jump has peaked.
			_velocity = _velocity - _gravityForDown * Common.longJumpCoef * deltaTime;

			// reserved doubleJump reserved
			if (_isDoubleJumpReserved) {
				act(ActState.JUMP_UP);
			}
		}

		private bool isLongJumpState() {
			// The half-frame margin absorbs float drift from adding fixedDeltaTime each frame.
			if (_elapsedTimeForJumping < Common.timeUnitDelta + Common.fixedDeltaTime / 2.0f) {
				return false;
			}
			if (_velocity.y > 0f) {
				return false;
			}
			return true;
		}

		private bool isJumpingState() {
			if (_act == ActState.JUMP_DOWN ||
				_act == ActState.JUMP_UP ||
				_act == ActState.PUSHED_UP ||
				_act == ActState.HIT_BY ||
				_act == ActState.FALL_DOWN
            ) {
				return true;
			}
			return false;
		}

		private void proceedApplyVelocity() {
			if (_whereIam == Where.STAGE) {
				// Below this height the hero no longer moves.
				float minY = -4.8f;
				if (Transform.position.y > minY) {
					// save current velocity by oringinal since speed of dinos is different by hero.
					var velOld = _velocity;
					_currentSpeedX = _velocity.x + _addSpeedX;
					_currentSpeedY = _velocity.y;
					_velocity = new Vector3(
						_currentSpeedX + _addSpeedXForOneFrame,
						_velocity.y,
						_velocity.z
					);
					_addSpeedXForOneFrame = 0f;
					applyVelocity();
					// restore current velocity
					_velocity = velOld;

					// 튜토리얼에서는 떨어질일이 없으므로 떨어지지 않게함.
					if (Transform.position.y <= minY && !_stage.Game.IsTutorial) {
						callIncident((int)Stage.Incident.OVERTHEBOTTOMMARGIN);
					}
				}
			}
			else if (_whereIam == Where.VILLAGE) {
				// block side
				UnitPos pos = CurrentUnitPos;
				// Horizontal motion toward the hub's side margins is cut off, while motion away
				// from them is allowed.
				if (pos <= (UnitPos)Village.LeftMargin) {
					_velocity.x = Mathf.Max(_velocity.x, 0f);
				}
				if (pos >= (UnitPos)Village.RightMargin) {
					_velocity.x = Mathf.Min(_velocity.x, 0f);
				}

				// bottom
				if (Transform.position.y - _radius <= Common.lanesInitialHeight) {
					_velocity.y = Mathf.Max(_velocity.y, 0f);
					moveToLane(Floor.ONE);
				}

				// speed
				applyVelocity();
			}
		}

		private void checkLandingLane() {
			// not need
			if (!isJumpingState()) return;
			// jumping state can't land (jump up)
			if (_velocity.y > 0f) return;

			// For a short time after a jump starts, the hero passes through lanes instead of
			// landing, so a jump-down or jump-up does not re-land on the lane it just left. End
			// and jumper tiles skip this window.
			if (_whereIam == Where.STAGE) {
				// jump-end and jumper-end can fly over it
				var laneDatum = getCurrentLaneDatum(_floor);
				if (laneDatum != (int)LaneType.end && laneDatum != (int)LaneType.jumper) {
					if (_act == ActState.JUMP_DOWN ||
						_act == ActState.JUMP_UP ||
						_act == ActState.PUSHED_UP
					) {
						if (_elapsedTimeForJumping < Common.timeToPassThroughLane) {
							return;
						}
					}
				}
			}
			else
			{
				if (_floor != Floor.ONE) {
					if (_act == ActState.JUMP_DOWN ||
						_act == ActState.JUMP_UP ||
						_act == ActState.PUSHED_UP
					) {
						if (_elapsedTimeForJumping < Common.timeToPassThroughLane) {
							return;
						}
					}
				}
			}

			// check landing among all the lanes
			float currentThreshold = Transform.position.y;
			float prevThreshold = _prevPos.y;
			// This tolerance is 1.1 discrete steps: with a ratio of 100 it is 0.011, covering
			// quantized positions.
			float errThreshold = 1f / Common.discreteRatio + 0.1f / Common.discreteRatio;
			// Lanes are scanned from the bottom. A lane lands the hero when its top lies between
			// the previous and current y. A gap there stops the scan, so the hero keeps falling.
			for (Floor floor = Floor.ONE; (int)floor <= _platform.LanesCount; floor++) {
				var lane = _platform.getLane(floor);
				float height = lane.Transform.position.y + _radius;
				if (prevThreshold + errThreshold > height && height > currentThreshold - errThreshold) {
					if (checkHeroFallDown(floor)) break;

					moveToLane(floor);
					callIncident((int)Stage.Incident.HEROLAND);
					addEffect(false, "LandSmokeEffect", new Vector3(0f, -_radius, 0f), 0.25f);
					_elapsedTimeForJumping = 0f;
					_isDoubleJumpReserved = false;
					_doubleJumpMinSeqAmount = 0;
					// _act is cleared first so act() does not treat the hero as still airborne and
					// defer _actNext again.
					_act = ActState.DONOTHING;
					act(_actNext);
					actFromControl();
					break;
				}

				// dead
				if (floor == Floor.ONE && height > prevThreshold) {
					act(ActState.DEAD);
				}
			}
		}

		/// <summary>
		/// Invincibility simply expires. Burn-out detaches the burning effect and kills the hero.
		/// Resetting _deadAfterBurningSeq keeps burn-out from firing again.
		/// </summary>
		private void checkState() {
			// burning과 invincbile은 동시에 받는일이 없음.
			if (_heroState == HeroState.INVINCIBLE) {
				// computing time
				if (_lastSeq >= _invincibleOverSeq) {
					setState(HeroState.NORMAL);
				}
			}
			else if (_heroState == HeroState.BURNING &&
				_lastSeq >= _deadAfterBurningSeq
			) {
				_deadAfterBurningSeq = uint.MaxValue;

				if (_burningEffect != null) {
					_burningEffect.setFollowTarget(null);
				}
				_burningEffect = null;

				act(ActState.DEAD);
			}
		}

		/// <summary>
		/// Turns timers and continuous acts into their next act each frame.
		/// </summary>
		private void checkAct() {
			if (_act == ActState.START) {
				if (_whereIam == Where.STAGE) {
					act(ActState.RUN);
				}
				else {
					act(ActState.STAND);
				}
			}
			else if (_act == ActState.DEAD) {
				if (_lastSeq >= _spawnSeq) {
					act(ActState.RESPAWN);
				}
			}
			else if (_act == ActState.RESPAWN) {
				if (_lastSeq >= _runAfterSpawnSeq) {
					act(ActState.RUN);
				}
			}
			// 이동 계속 유지
			else if (_act == ActState.WALK_LEFT || _act == ActState.WALK_RIGHT) {
				if (_lastSeq >= _walkOverSeq) {
					act(_actNext);
					// Re-reading the walk input after the walk ends keeps a held key walking
					// without a gap.
					_walkCon.actFromInput(_lastSeq);
				}
			}
			else if (_act == ActState.CLIMB_UP ||
				_act == ActState.CLIMB_DOWN ||
				_act == ActState.CLIMB_LEFT ||
				_act == ActState.CLIMB_RIGHT
            ) {
				// While climbing, _floor follows the body. It drops a lane when below the current
				// lane top and rises when more than lanesYDistanceForVillage above it.
				if (_lastSeq < _walkOverSeq) {
					var lane = _platform.getLane(CurrentLane);
					float height = lane.Transform.position.y + _radius;
					float posY = Transform.position.y;

					if (posY < height && CurrentLane > Floor.ONE) {
						_floor = (Floor)(CurrentLane - 1);
					}
					else if (posY > height + Common.lanesYDistanceForVillage) {
						_floor = (Floor)(CurrentLane + 1);
					}
				}
				else {
					// When a climb step ends, the hero hangs and resumes climbing from held input
					// if the spot is still climbable; otherwise it falls.
					if (_conditionClimbable) {
						var actOld = _act;
						act(_actNext);
						if (actOld == ActState.CLIMB_UP || actOld == ActState.CLIMB_DOWN) {
							_jumpCon.actFromInput(_lastSeq);
						}
						else if (actOld == ActState.CLIMB_LEFT || actOld == ActState.CLIMB_RIGHT) {
							_walkCon.actFromInput(_lastSeq);
						}
					}
					else {
						_isClimbingNow = false;
						act(ActState.FALL_DOWN);
					}
				}
			}
			else {
				// In every other state, airborne ones included, the current x and lane become the
				// respawn point, and the subclass progress check runs.
				_spawnPosX = Transform.position.x;
				_spawnLane = _floor;
				checkGameProcess();
			}
		}

		private void resetConditions() {
			_conditionClimbable = false;
		}

		/// <summary>
		/// Looks for a non-empty lane, first downward from the saved lane and then upward from the
		/// lane above it. If neither search finds one, the saved lane is kept. Example: saved 3,
		/// lanes 3 and 2 empty, lane 1 solid gives lane 1.
		/// </summary>
		private void checkAndResetSpawnLane() {
			int spawnLaneOld = (int)_spawnLane;
			while ((int)_spawnLane >= 1 && (LaneType)getCurrentLaneDatum(_spawnLane) == LaneType.empty) {
				_spawnLane--;
			}
			if ((int)_spawnLane >= 1) {
				return;
			}

			_spawnLane = (Floor)(spawnLaneOld + 1);
			while ((int)_spawnLane <= _platform.LanesCount && (LaneType)getCurrentLaneDatum(_spawnLane) == LaneType.empty) {
				_spawnLane++;
			}

			if ((int)_spawnLane <= _platform.LanesCount) {
				return;
			}
			_spawnLane = (Floor)spawnLaneOld;
		}

		private void moveToSpawnPos() {
			// The hero normally respawns one unit behind the last recorded x.
			float posX = _spawnPosX - Common.laneUnitWidth * 1f;
			Floor spawnLane = _spawnLane;

			// With a tutorial signpost recorded, dying less than 12 units past it respawns the
			// hero 8 units before it, on its lane. Example at unit width 1: signpost 100 and death
			// at 105 give 92; death at 115 gives 114.
			if (_lastHelpSignpostPosX != 0f &&
				(int)_lastHelpSignpostLane != 0 &&
				_lastHelpSignpostPosX + Common.laneUnitWidth * 12f > _spawnPosX
			) {
				posX = _lastHelpSignpostPosX - Common.laneUnitWidth * 8f;
				spawnLane = _lastHelpSignpostLane;
			}
			moveToLane(spawnLane);
			setPosX(posX);
		}

		/// <summary>
		/// The mark sits on the lane surface at the center of the current unit cell and is skipped
		/// over empty cells. JUMP_UP adds smoke; JUMP_DOWN does not.
		/// </summary>
		protected virtual void showJumpMarkEffect(bool needSmoke) {
			var lane = _platform.getLane(CurrentLane);
			UnitPos unitPos = CurrentUnitPos;
			if (lane.getDatum(unitPos) == (int)LaneType.empty) return;

			float posY = lane.Transform.position.y;
			float posX = (float)unitPos * Common.laneUnitWidth + (0.5f * Common.laneUnitWidth);
			var mark = _platform.EffectManager.addEffect(
				"JumpMarkEffect",
				new Vector2(posX, posY)
			);
			mark.setLifeTime(1.5f);
			if (!needSmoke) return;

			// add effect
			var smoke = _platform.EffectManager.addEffect(
				"JumpSmokeEffect",
				new Vector2(posX, posY)
			);
			smoke.setLifeTime(0.7f);
		}

		/// <summary>
		/// The effect is recorded before it is created, so replays reproduce it. A lifetime of 0
		/// keeps the effect's own lifetime.
		/// </summary>
		protected virtual Effect addEffect(bool needRecord, string name, Vector3 diff, float lifetime = 0f, bool follow = false) {
			if (needRecord) recordEffect(name, diff, lifetime, follow);

			// effect
			var effect = _platform.EffectManager.addEffect(name, Transform.position + diff);
			if (lifetime != 0f) effect.setLifeTime(lifetime);
			if (follow) effect.setFollowTarget(this);
			return effect;
		}

		/// <summary>
		/// Replay entry points apply without recording again; they pass needRecord false or use
		/// calls that default to it.
		/// </summary>
		protected void cancelInputFromRecorded() {
			cancelAllInput(false);
		}

		protected void inputFromRecorded(bool isJump, TwoWaysControllerAct.State state, TwoWaysControllerAct.Dir dir) {
			if (isJump) {
				_jumpCon.input(state, dir, _lastSeq);
			}
			else {
				_walkCon.input(state, dir, _lastSeq);
			}
		}

		/// <summary>
		/// The recorded velocity is restored before acting, so a hit reproduces the same knockback
		/// the original call computed.
		/// </summary>
		protected void actFromRecorded(Hero.ActState act, int param, Vector3 velocity) {
			_velocity = velocity;
			this.act(act, param);
		}

		protected void addEffectFromRecorded(string name, Vector3 diff, float lifetime, bool follow) {
			addEffect(false, name, diff, lifetime, follow);
		}

		protected void accXFromRecorded(float addSpeedX) {
			accX(addSpeedX);
		}

		//
		// for replay
		//
		public virtual void pauseRecordedPlay() {
		}
		public virtual void resumeRecordedPlay() {
		}

		//
		// virtual functions
		//
		public virtual int getPoints() {
			return 0;
		}

		/// <summary>
		/// With these base defaults no life is ever lost and isLifeZero is false, so RESPAWN never
		/// moves the stage to GAMEOVER.
		/// </summary>
		protected virtual void subLife(int i) {

		}

		protected virtual bool isLifeZero() {
			return false;
		}

		protected virtual bool isInvincibleForAnyReason() {
			return false;
		}

		protected virtual void transitStageState(int stageState) {
		}

		/// <summary>
		/// Incidents are fired for hits, burns, landings and falling off the bottom; the base
		/// ignores them.
		/// </summary>
		protected virtual void callIncident(int incident, int attribute = 0) {
		}

		protected virtual void petReady() {
		}

		protected virtual void petHold() {
		}

		protected virtual void petReset() {
		}

		//
		// for record
		//
		protected virtual void pauseRecord() {
		}
		protected virtual void resumeRecord() {
		}

		protected virtual void recordCancelInput() {
		}

		protected virtual void recordInput(
			bool isJump,
			TwoWaysControllerAct.State state,
			TwoWaysControllerAct.Dir dir
		) {
		}

		protected virtual void recordAct(ActState act, int param, Vector3 velocity) {
		}

		protected virtual void recordEffect(string name, Vector3 diff, float lifetime, bool follow) {
		}

		protected virtual void recordAccX(float addSpeedX) {
		}

		public virtual void recordPoint(int currentPoints) {
		}

		/// <summary>
		/// Called every frame from checkAct's fallback branch.
		/// </summary>
		protected virtual void checkGameProcess() {
		}
		//
		// enum
		//

		//
		// Where is
		//
		private enum Where {
			NULL,
			VILLAGE,
			STAGE
		}

		public enum HeroType {
			NONE,
			DT,
			SG,
			TK,
			PH,
			COUNT
		}

		/// <summary>
		/// Only one state holds at a time; BURNING and INVINCIBLE each carry their own expiry
		/// sequence.
		/// </summary>
		public enum HeroState {
			NORMAL = 0,
			BURNING,
			INVINCIBLE
		}

		/// <summary>
		/// STAND, WALK and CLIMB states are used in the village, RUN, HIT_BY, DEAD and RESPAWN on
		/// stages; jumps work in both.
		/// </summary>
		public enum ActState {
			DONOTHING = 0,
			START,
			RESPAWN,
			STOP,
			JUMP_UP,
			JUMP_DOWN,
			FALL_DOWN,
			RUN,
			DEAD,
			END,
			STAND,
			WALK_LEFT,
			WALK_RIGHT,
			CLIMB_HANG,
			CLIMB_LEFT,
			CLIMB_UP,
			CLIMB_DOWN,
			CLIMB_RIGHT,
			PUSHED_UP,
			HIT_BY,
			WIN,
			TALK,
			LAUGH,
			CRY,
		}

		public enum HeroShout {
			START = 0,
			RESTART,
			DOUBLEJUMP,
			FALLDOWN,
			SPEEDUP,
			SUCCESS,
			BANANA,
			DIE1,
			DIE2,
			COUNT
		}

		/// <summary>
		/// FuncActed receives each act that changed the hero; shout and chat callbacks may be left
		/// null, in which case calls are ignored.
		/// </summary>
		public delegate void FuncActed(ActState act);
		public delegate void FuncShout(HeroShout shout);
		public delegate void FuncChat(string text, float width);
    }
}
