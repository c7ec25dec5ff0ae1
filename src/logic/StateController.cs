/*
 * The state of a platform, an id of its State class (given as typeof(X.State)). transit sets the
 * state and then runs, in the order they were pushed, the functions pushed for it.
 */
using System;
using System.Collections.Generic;

namespace logic {
	public class StateController {
		public delegate void FuncTransit();

		public int CurrentState;

		Type _stateType;
		List<FuncTransit>[] _funcs = new List<FuncTransit>[0];

		public void reset(Type stateType, int statesCount) {
			_stateType = stateType;
			CurrentState = 0;
			_funcs = new List<FuncTransit>[statesCount];
			for (int i = 0; i < statesCount; i++) {
				_funcs[i] = new List<FuncTransit>();
			}
		}

		// Functions for another State class than this controller's are not kept.
		public void pushFuncTransit(Type stateType, int state, FuncTransit func) {
			if (stateType != _stateType) return;
			_funcs[state].Add(func);
		}

		public void transit(int state) {
			CurrentState = state;
			var funcs = _funcs[state];
			for (int i = 0; i < funcs.Count; i++) {
				funcs[i]();
			}
		}
	}
}
