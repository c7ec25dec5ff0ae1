/*
 * Tracks an on/off state for each boost type and times boosts out by simulation sequence numbers.
 * turnOn converts a duration in seconds into an end sequence and an alert sequence three seconds
 * earlier. A zero duration means no timeout, but the boost ends when the hero dies. update, called
 * each step with the current sequence, ends expired boosts and raises the alert once. Listeners on
 * BoostChange and BoostOverAlert receive the boost index.
 */
using misc;
using System;

namespace logic {
	public class Boosts {
		public enum Type {
			MAGNET,
			INVINCIBILITY,
			DOUBLECOINS,
			SHIELD,
			COUNT,
		}
		/// <summary>
		/// Indexed by the Type value, so its order must match the enum entries before COUNT.
		/// </summary>
		public static string[] Names = new string[] { "boostMaget", "boostInvincibility", "boostDoubleCoins", "boostShield" };

		class BoostData {
			public bool on;
			public bool overAlertOn;
			public uint overSeq;
			public uint overAlertSeq;
			public bool overAfterDead;
			public BoostData() {
				on = false;
				overAlertOn = false;
				overSeq = uint.MaxValue;
				overAlertSeq = uint.MaxValue;
				overAfterDead = false;
			}
		}

		BoostData[] _boosts;
		Stage _stage;
		public ChangeNotifier BoostChange = new ChangeNotifier();
		public ChangeNotifier BoostOverAlert = new ChangeNotifier();

		public Boosts(Stage stage) {
			_stage = stage;
			reset();
		}

		public bool turnOn(Type boost, float secDuration = 0f) {
			BoostData b = _boosts[(int)boost];
			// Turning on a boost that is already active neither extends nor resets its timer.
			if (b.on) {
				return false;
			}
            b.on = true;
            if (secDuration > 0f)
            {
                // Example: 10 seconds with a 0.02 second step gives an end 500 steps ahead and an
                // alert 350 steps ahead.
                b.overSeq = _stage.CurrentState.Sequence + (uint)(secDuration / Common.fixedDeltaTime);
                b.overAlertOn = false;
                // Durations of three seconds or less alert on the first update with a later
                // sequence.
                float secUntilAlert = System.Math.Max(secDuration - 3f, 0f);
                b.overAlertSeq = _stage.CurrentState.Sequence + (uint)(secUntilAlert / Common.fixedDeltaTime);
            }
            else
            {
                b.overSeq = uint.MaxValue;

                b.overAlertOn = false;
                b.overAlertSeq = uint.MaxValue;

                b.overAfterDead = true;
            }

            switch (boost)
            {
                case Type.SHIELD:
                    _stage.Hero.setShieldCount(1);
                    break;
            }
            
            BoostChange.call((int)boost);
			return true;
		}
        
        public void turnOff(Type boost) {
			BoostData b = _boosts[(int)boost];
			if (!b.on) {
				return;
			}
			b.on = false;
			BoostChange.call((int)boost);
        }

		public bool isOn(Type boost) {
			BoostData b = _boosts[(int)boost];
			return b.on;
		}

		public void update(uint seq) {
			// On a death step, only boosts turned on without a duration are switched off; timed
			// boosts keep running until their end sequence.
			if (_stage.Hero.isDead()) {
				for (var i = 0; i < (int)Type.COUNT; i++) {
					BoostData b = _boosts[i];
					if (b.overAfterDead && b.on) {
						b.on = false;
						BoostChange.call(i);
					}
				}
			}

			for (var i = 0; i < (int)Type.COUNT; i++) {
				BoostData b = _boosts[i];
				if (b.on) {
					// The comparison is strict, so a boost stays on through its end sequence and
					// turns off on the following one.
					if (b.overSeq < seq) {
						b.on = false;
						BoostChange.call(i);
					}
					else if (!b.overAlertOn && b.overAlertSeq < seq) {
						b.overAlertOn = true;
						BoostOverAlert.call(i);
					}
				}
			}
		}
        
		void reset() {
			_boosts = new BoostData[(int)Type.COUNT];
			for (var i = 0; i < (int)Type.COUNT; i++) {
				_boosts[i] = new BoostData();
			}
			BoostChange.clear();
			BoostOverAlert.clear();
		}

	}
}
