/*
 * Incidents the model reports to its views: callbacks per incident id of one Incident class, each
 * called with the incident's attribute. An id with nothing pushed calls nothing.
 */
using System;
using System.Collections.Generic;

namespace logic {
	public class IncidentControllerBasic {
		public delegate void FuncIncident(int attribute);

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

		public void callIncidentFuncs(int incident, int attribute) {
			if (incident < 0 || incident >= _funcs.Length) return;
			var funcs = _funcs[incident];
			for (int i = 0; i < funcs.Count; i++) {
				funcs[i](attribute);
			}
		}
	}
}
