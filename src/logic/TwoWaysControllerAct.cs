/*
 * A control with two ways (up/down for jumping, left/right for walking; the first function given to
 * initialize is the first way). A press acts at once and is also reserved for a short while, so a
 * press the owner could not take yet (in the air) acts when the owner calls actFromInput on
 * landing. A way still held acts again at every actFromInput.
 */
namespace logic {
	public class TwoWaysControllerAct {
		public enum State {
			BEGIN,
			END,
		}

		public enum Dir {
			UP,
			DOWN,
		}

		const int none = -1;

		VoidFunc[] _funcs = new VoidFunc[2];
		bool[] _held = new bool[2];
		int _lastHeld = none;
		int _reserved = none;
		uint _reservedSeq;

		public void initialize(VoidFunc first, VoidFunc second) {
			_funcs[0] = first;
			_funcs[1] = second;
			endInput();
			resetReserved();
		}

		public void input(State state, Dir dir, uint seq) {
			int way = (int)dir;
			if (state == State.BEGIN) {
				_held[way] = true;
				_lastHeld = way;
				_reserved = way;
				_reservedSeq = seq;
				_funcs[way]();
			}
			else {
				_held[way] = false;
				if (_lastHeld == way) {
					_lastHeld = _held[1 - way] ? 1 - way : none;
				}
			}
		}

		// A held way acts first; else a press made within the last reservation span acts once.
		public void actFromInput(uint seq) {
			if (_lastHeld != none) {
				_reserved = none;
				_funcs[_lastHeld]();
			}
			else if (_reserved != none) {
				int way = _reserved;
				_reserved = none;
				if (seq - _reservedSeq <= reservedSeqSpan) {
					_funcs[way]();
				}
			}
		}

		public void endInput() {
			_held[0] = false;
			_held[1] = false;
			_lastHeld = none;
		}

		public void resetReserved() {
			_reserved = none;
		}

		// Half the rise of a jump: shorter than any jump, so the press that started one is stale
		// when it lands.
		static uint reservedSeqSpan {
			get { return (uint)(Common.timeToReachLane * 0.5f / Common.fixedDeltaTime); }
		}
	}
}
