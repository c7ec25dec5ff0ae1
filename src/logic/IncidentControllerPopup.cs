/*
 * Popup requests (Platform.PopupIncident ids): the popups push their show function, and a call
 * hands every pushed function its argument, the function to run on the answer and an extra text.
 */
using System;

namespace logic {
	public class IncidentControllerPopup : FuncLists<IncidentControllerPopup.FuncIncident> {
		public delegate void FuncIncident(int arg, VoidFunc func, string addstr);

		public void pushFuncIncident(Type incidentType, int incident, FuncIncident func) {
			push(incidentType, incident, func);
		}

		public void callIncidentFuncs(int incident, int arg = 0, VoidFunc func = null, string addstr = null) {
			var funcs = _funcs[incident];
			for (int i = 0; i < funcs.Count; i++) {
				funcs[i](arg, func, addstr);
			}
		}
	}
}
