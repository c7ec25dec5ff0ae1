/*
 * The state of a platform, an id of its State class (given as typeof(X.State)). transit sets the
 * state and then runs, in the order they were pushed, the functions pushed for it.
 */
using System;
using System.Collections.Generic;

namespace logic {
	// Functions kept per id of one id class (typeof(X.State), typeof(X.Incident)); functions pushed for another class are not kept.
	public class FuncLists<F> {
		Type _type;
		protected List<F>[] _funcs;

		public void reset(Type type, int count) {
			_type = type;
			_funcs = new List<F>[count];
			for (int i = 0; i < count; i++) {
				_funcs[i] = new List<F>();
			}
		}

		protected void push(Type type, int id, F func) {
			if (type != _type) return;
			_funcs[id].Add(func);
		}
	}

	public class StateController : FuncLists<StateController.FuncTransit> {
		public delegate void FuncTransit();

		public int CurrentState;

		public void pushFuncTransit(Type stateType, int state, FuncTransit func) {
			push(stateType, state, func);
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
