/*
 * Incidents the model reports to its views: callbacks per incident id of one Incident class, each
 * called with the incident's attribute.
 */
using System;

namespace logic {
	public class IncidentControllerBasic : FuncLists<IncidentControllerBasic.FuncIncident> {
		public delegate void FuncIncident(int attribute);

		public void pushFuncIncident(Type incidentType, int incident, FuncIncident func) {
			push(incidentType, incident, func);
		}

		public void callIncidentFuncs(int incident, int attribute) {
			var funcs = _funcs[incident];
			for (int i = 0; i < funcs.Count; i++) {
				funcs[i](attribute);
			}
		}
	}
}
