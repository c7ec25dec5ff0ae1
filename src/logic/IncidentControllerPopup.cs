/*
 * Popup requests (Platform.PopupIncident ids): the popups push their show function, and a call
 * hands every pushed function its argument, the function to run on the answer and an extra text.
 */
using System;
using System.Collections.Generic;

namespace logic {
	public class IncidentControllerPopup {
		public delegate void FuncIncident(int arg, VoidFunc func, string addstr);

		Type _incidentType;
		List<FuncIncident>[] _funcs = new List<FuncIncident>[0];

		public void reset(Type incidentType, int incidentsCount) {
			_incidentType = incidentType;
			_funcs = new List<FuncIncident>[incidentsCount];
			for (int i = 0; i < incidentsCount; i++) {
				_funcs[i] = new List<FuncIncident>();
			}
		}

		public void pushFuncIncident(Type incidentType, int incident, FuncIncident func) {
			if (incidentType != _incidentType) return;
			_funcs[incident].Add(func);
		}

		public void callIncidentFuncs(int incident, int arg = 0, VoidFunc func = null, string addstr = null) {
			if (incident < 0 || incident >= _funcs.Length) return;
			var funcs = _funcs[incident];
			for (int i = 0; i < funcs.Count; i++) {
				funcs[i](arg, func, addstr);
			}
		}
	}
}
