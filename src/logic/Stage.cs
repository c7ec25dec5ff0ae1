using System;

namespace logic
{
    // The stage platform: the model of one level being run. Game keeps score and results; Stage keeps the world and its state.
    public class Stage : Platform
    {
        public static HeroRecorder CurrentRecorder = null; // the record of the run in progress

        private Game _game;
        public string Name;

        public void initialize(System.Random random, bool isFollowingStage, bool isRestartedGame, Game game)
        {
            CurrentRecorder = new HeroRecorder();
            initialize(random, typeof(State), State.COUNT, typeof(Incident), Incident.COUNT,
                Common.lanesCount, Common.lanesYDistance, Common.lanesCount + 1);

            _game = game;
            _game.setupStage(this, isFollowingStage, isRestartedGame);
        }

        // Puts the bodies the level data does not place (pet, camera) next to the placed hero.
        public void locateCustomEntities()
        {
            Pet.resetPos();
            Camera.resetPosToTarget();
        }

        // One fixed step: input, entities and the world; Game is updated once for each frame the world advanced (not while paused).
        public void fixedUpdate()
        {
            uint seq = _sequence;
            basicFixedUpdate();
            if (_sequence != seq)
            {
                _game.update(_sequence);
            }
        }

        public Game Game
        {
            get { return _game; }
        }

        public class State
        {
            public static readonly int READY = 0;         // before the start
            public static readonly int RUN = 1;           // running
            public static readonly int MIDREADY = 2;      // stopped at the signpost (Ready screen)
            public static readonly int MIDSHOP = 3;       // stopped at the interstage shop
            public static readonly int COMPLETE = 4;      // goal reached
            public static readonly int GAMEOVER = 5;      // every life lost
            public static readonly int RESTART = 6;       // play the stage again
            public static readonly int END = 7;           // back to stage select
            public static readonly int GOTONEXTSTAGE = 8; // on to the next stage
            public static readonly int COUNT = 9;
        }

        public class Incident
        {
            public static readonly int PUSHBYMONSTER = 0;       // pushed by a monster
            public static readonly int HITBYOBSTACLE = 1;       // hit by an obstacle
            public static readonly int BURN = 2;                // burning
            public static readonly int OVERTHEBOTTOMMARGIN = 3; // fell below the bottom
            public static readonly int HEROLAND = 4;            // the hero landed
            public static readonly int MONSTERDEAD = 5;         // a monster died
            public static readonly int MONSTERCOLLIDEWALL = 6;  // a monster hit a wall
            public static readonly int OPENBOXMONSTER = 7;      // a box monster opened
            public static readonly int COUNT = 8;
        }
    }
}
