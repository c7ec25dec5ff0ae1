using System;

namespace logic
{
    // The title platform. A tap makes the view raise SELECT_HERO or SELECT_STAGE, and either leads to stage select.
    public class Opening : Platform
    {
        public void initialize()
        {
            initializeMinimal(new System.Random(), typeof(State), State.COUNT, typeof(Incident), Incident.COUNT);
            PopupController.pushFuncIncident(typeof(PopupIncident), PopupIncident.SELECT_HERO, goToSelectStage);
            PopupController.pushFuncIncident(typeof(PopupIncident), PopupIncident.SELECT_STAGE, goToSelectStage);
        }

        // Stage select opens the hero popup itself when no hero is chosen.
        private void goToSelectStage(int arg, VoidFunc f, string addstr)
        {
            StateController.transit(State.GOTOSELECTSTAGE);
        }

        public class State
        {
            public static readonly int TITLE = 0;
            public static readonly int GOTOSELECTSTAGE = 1;
            public static readonly int COUNT = 2;
        }

        public class Incident
        {
            public static readonly int COUNT = 0;
        }
    }
}
