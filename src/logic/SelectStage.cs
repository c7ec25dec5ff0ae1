using System;

namespace logic
{
    // The stage select platform: chapters and stages (PortalToGame) and the notice.
    public class SelectStage : Platform
    {
        private PortalToGame _portalToGame;
        private Notice _notice;

        public void initialize()
        {
            initializeMinimal(new System.Random(), typeof(State), State.COUNT, typeof(Incident), Incident.COUNT);
            _portalToGame = new PortalToGame(this);
            _notice = new Notice(this);
        }

        public PortalToGame PortalToGame
        {
            get { return _portalToGame; }
        }

        public Notice Notice
        {
            get { return _notice; }
        }

        public class State
        {
            public static readonly int SELECT = 0;    // choosing
            public static readonly int STARTGAME = 1; // start the current stage
            public static readonly int RELOAD = 2;    // build the screen again
            public static readonly int END = 3;       // back to the title
            public static readonly int COUNT = 4;
        }

        public class Incident
        {
            public static readonly int COUNT = 0;
        }
    }
}
