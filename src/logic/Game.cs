/*
 * Runs the scoring and bookkeeping side of one stage: life, coins, score, distance, a countdown,
 * collected items and monsters, and the per-stage Goal, Boosts and shops. setupStage binds the
 * Stage and registers state-transition handlers. resetStage then rebuilds the per-round objects
 * from a StageConfig, and update is driven once per tick with a sequence number. Life, coin,
 * distance and score changes are pushed to ChangeNotifier listeners. When the stage ends by
 * completion, game over, retry or exit, results are written to PlayerData and one end-of-stage
 * analytics event is sent, guarded by _alreadySetAnalyticsEndStage.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using misc;
using UnityEngine;
using Math = System.Math;

namespace logic
{
	public class Game
	{
        public delegate void FuncChanged(int value);
        /// <summary>
        /// Listeners receive the new total after each change; reset() clears all four on every
        /// setupStage, so subscribers must register after that call.
        /// </summary>
        public ChangeNotifier LifeChange = new ChangeNotifier();
        public ChangeNotifier CoinsChange = new ChangeNotifier();
        public ChangeNotifier DistChange = new ChangeNotifier();
        public ChangeNotifier ScoreChange = new ChangeNotifier();

        public static float MyHeroPosX;
        public static float OtherHeroPosX;
        public static bool SomeoneFinished;

		private Stage _stage;
        /// <summary>
        /// Last tick number passed to update; onEnd writes it into the current recorder.
        /// </summary>
        private uint _seq;

        /// <summary>
        /// When true, resetStage keeps score, coins, distance, life, round count and collections
        /// from the previous stage instead of zeroing them.
        /// </summary>
        private bool _isFollowingStage;
        private bool _isRestartedGame;

        /// <summary>
        /// Countdown limit on the same scale as getElapsedMS; -1 means the goal is not a time goal,
        /// and updateTimer then does nothing.
        /// </summary>
        private int _timeLimitMS;
        private bool _timerOn;
        /// <summary>
        /// Counts ticks only while the timer is on and the stage is running unpaused.
        /// </summary>
        private uint _timerSeq;

        private int _score;
        /// <summary>
        /// _coins is the unbanked balance that saveMidResult moves to village coins and zeroes;
        /// _gameCoins keeps every coin gained this stage.
        /// </summary>
        private int _coins;
        private int _gameCoins;
        private int _distance;
        /// <summary>
        /// Highest distance value seen this round; updateCurrentStageDistance uses it to turn
        /// absolute positions into increments.
        /// </summary>
        private int _prevDist;
        private int _life;
        private int _maxLife;

        private Floor _spawnLane;
        private int _stageLength;
        private int _roundCount;

        private static string PLAYDATAFOLDER = "playdata/scenario/";
        private static string TESTPLAYDATAFOLDER = "playdata/test/";

        public static readonly int maxDistValue = 10000;

        private Dictionary<string, int> _collectedItems = new Dictionary<string, int>();
        private Dictionary<string, int> _collectedMonsters = new Dictionary<string, int>();
        /// <summary>
        /// Makes the end-stage analytics event fire once; whichever of retry, exit, death or clear
        /// comes first sets it, and only resetStage on a non-following stage clears it.
        /// </summary>
        private bool _alreadySetAnalyticsEndStage;

        private Boosts _boosts;
        private InterstageShop _interstageShop;
        private BoostShop _boostShop;
        private Goal _goal;

        private string _title;
        private string _description;

        private bool _isTutorial;

		public Game ()
		{
		}

        /// <summary>
        /// Call before resetStage. reset() here clears the listeners and registers the COMPLETE,
        /// GAMEOVER, RESTART and END handlers, then a restart or start analytics event is sent.
        /// </summary>
        public void setupStage(Stage stage, bool isFollowingStage, bool isRestartedGame)
        {
            _stage = stage;

            _isFollowingStage = isFollowingStage;
            _isRestartedGame = isRestartedGame;

            reset();

            if (isRestartedGame)
            {
                AnalyticsData.restartStage(PortalToGame.CurrentStage);
            }
            else
            {
                AnalyticsData.startStage(PortalToGame.CurrentStage);
            }
        }

        /// <summary>
        /// Needs resetStage to have run, because _boosts and _goal are created there. The first
        /// tick (seq 1) switches the stage to RUN through onStart; the timer is stepped after
        /// boosts and goal.
        /// </summary>
        public void update(uint seq)
        {
            _seq = seq;

            if (seq == 1)
            {
                onStart();
            }

            _boosts.update(seq);
            _goal.update(seq);

            updateTimer();
        }

        /// <summary>
        /// Order matters: _goal must exist before setupLimitTime reads its goal type, and
        /// setupOtherHeroes runs last because a recorded play may overwrite _timeLimitMS and the
        /// goal thresholds. StageLength should be set before this call, since setupLimitTime uses
        /// it.
        /// </summary>
        public void resetStage(logic.level.StageConfig config)
        {
            _seq = 0;
            
            if (!_isFollowingStage)
            {
                _timerSeq = 0;
                _score = 0;
                _coins = 0;
                _gameCoins = 0;
                _distance = 0;
                _roundCount = 0;
                _alreadySetAnalyticsEndStage = false;

                _maxLife = Common.heroMaxLife;
                // Starting life is the stored heart count, but never below heroStartLife; the
                // store is then reset to heroStartLife so carried hearts are used once. With
                // heroStartLife 3 and 4 stored hearts, the round starts at 4 and the store becomes
                // 3.
                _life = Math.Max(PlayerData.getHearts(), Common.heroStartLife);
                PlayerData.setHearts(Common.heroStartLife);

                _collectedItems = new Dictionary<string, int>();
                _collectedMonsters = new Dictionary<string, int>();
            }
            
            PortalToGame.Stage stage = PortalToGame.CurrentStage;
            Stage.CurrentRecorder.setInitialInfo(stage, config.hash);

            // Distance increments restart from zero each round, while _distance keeps accumulating
            // across following stages.
            _prevDist = 0;
            ++_roundCount;

            _boosts = new Boosts(_stage);
            _interstageShop = new InterstageShop(_stage, config.shopBoosts);
            _boostShop = new BoostShop(_stage);
            _goal = new Goal(config.goal, _stage);

            setupLimitTime();

            _description = config.description;
            _title = config.title;

            setupWeapons();

            _stage.Hero.actStart();

            setupOtherHeroes(config);
        }

        /// <summary>
        /// Banks the partial result and reports a retry unless an end event was already sent.
        /// </summary>
        public void restartByUser()
        {
            saveMidResult();

            if (!_alreadySetAnalyticsEndStage)
            {
                AnalyticsData.endStage(
                    PortalToGame.CurrentStage,
                    AnalyticsData.EndStageType.retry,
                    getNormalizedDistValue(),
                    _distance,
                    _stage.Game.Goal.getCurrentCount());

                _alreadySetAnalyticsEndStage = true;
            }
        }

        /// <summary>
        /// Same as restartByUser but reports an exit.
        /// </summary>
        public void endByUser()
        {
            saveMidResult();

            if (!_alreadySetAnalyticsEndStage)
            {
                AnalyticsData.endStage(
                    PortalToGame.CurrentStage,
                    AnalyticsData.EndStageType.exit,
                    getNormalizedDistValue(),
                    _distance,
                    _stage.Game.Goal.getCurrentCount());

                _alreadySetAnalyticsEndStage = true;
            }
        }

        /// <summary>
        /// Consumes one play heart, never going below zero, then resumes the hero's recording,
        /// enters RUN, starts the hero and the other heroes' recorded play, and finally applies the
        /// boost shop purchase.
        /// </summary>
        public void startRunAfterConsumingOneHeart()
        {
            EveryplayManager.startRecording();

            int hearts = PlayerData.getPlayHeartsCount();
            hearts = Math.Max(0, hearts - 1);
            PlayerData.setPlayHeartsCount(hearts);
            AnalyticsData.useHeartInStage();

            _stage.Hero.resumeRecordBeforeRun();
            _stage.StateController.transit(Stage.State.RUN);
            _stage.Hero.run();
            _stage.OtherHeroManager.resumeRecordedPlay();

            _boostShop.buy();
        }

        public bool IsFollowingStage
        {
            get { return _isFollowingStage; }
        }

        public bool IsRestartedGame
        {
            get { return _isRestartedGame; }
        }

        /// <summary>
        /// True only when _life equals _maxLife exactly.
        /// </summary>
        public bool isLifeMax()
		{
            if (_life == _maxLife)
            {
                return true;
            }

			return false;
		}

        /// <summary>
        /// Capped at _maxLife; listeners get the resulting value even when nothing changed.
        /// </summary>
        public void addLife(int i)
        {
            _life = Math.Min(_maxLife, _life + i);
            LifeChange.call(_life);
        }

        /// <summary>
        /// Clamps at zero instead of going negative: life 2 minus 5 gives 0.
        /// </summary>
        public void subLife(int i)
        {
            if (i > _life)
            {
                _life = 0;
            }
            else
            {
                _life -= i;
            }

            LifeChange.call(_life);
        }

        /// <summary>
        /// Converts timer ticks to seconds through fixedDeltaTime, then multiplies by 100 and
        /// truncates; with a step of 0.02, 150 ticks give 3 seconds and a result of 300.
        /// getRemainedMS and setupLimitTime use the same scale.
        /// </summary>
        public int getElapsedMS()
        {
            float sec = _timerSeq * Common.fixedDeltaTime;
            return (int)(sec * 100);
        }

        /// <summary>
        /// Never negative; when there is no time goal, the -1 limit makes this 0.
        /// </summary>
        public int getRemainedMS()
        {
            int ret = _timeLimitMS - getElapsedMS();

            if (ret < 0)
            {
                ret = 0;
            }

            return ret;
        }

        public void startTimer()
        {
            _timerOn = true;
        }

        public void stopTimer()
        {
            _timerOn = false;
        }

        public int Life
        {
            get { return _life; }
        }

        public int MaxLife
        {
            get { return _maxLife; }
        }

        public int Score
        {
            get { return _score; }
        }

        public int Coins
        {
            get { return _coins; }
        }

        public int GameCoins
        {
            get { return _gameCoins; }
        }

        public int Distance
        {
            get { return _distance; }
        }

        public int RoundCount
        {
            get { return _roundCount; }
        }

        public Floor SpawnLane
        {
            get { return _spawnLane; }
            set { _spawnLane = value; }
        }

        public int StageLength
        {
            get { return _stageLength; }
            set { _stageLength = value; }
        }

        public bool IsTutorial
        {
            get { return _isTutorial; }
            set { _isTutorial = value; }
        }

        public void gainScore(int i)
        {
            _score += i;
            ScoreChange.call(_score);
        }
        
        /// <summary>
        /// Each coin first adds ScoreForOneCoin points, so ScoreChange fires before CoinsChange.
        /// </summary>
        public void gainCoins(int i)
        {
            gainScore(i * Common.ScoreForOneCoin);
            _coins += i;
            CoinsChange.call(_coins);
            _gameCoins += i;
        }

        /// <summary>
        /// Refuses without changing anything when the unbanked balance is too small.
        /// </summary>
        public bool subCoins(int i)
        {
            if (i > _coins)
            {
                return false;
            }

            _coins -= i;
            CoinsChange.call(_coins);


            return true;
        }

        /// <summary>
        /// Scores the kill, forwards it to the goal, and counts it for saveCollected.
        /// </summary>
        public void killMonster(string monsterName)
        {
            gainScore(Common.ScoreForOneMonster);
            Goal.killMonster(monsterName);
            collectMonster(monsterName, 1);
        }


        /// <summary>
        /// Only forward progress counts. A smaller value is ignored and _prevDist is kept, so from
        /// 10, a report of 8 adds nothing and a later 15 adds 5 to distance and 5 × ScoreForOneDist
        /// to score.
        /// </summary>
        public void updateCurrentStageDistance(int dist)
        {
            if (_prevDist != dist)
            {
                int deltaDist = 0;

                if (_prevDist < dist)
                {
                    deltaDist = dist - _prevDist;
                }
                else
                {
                    return;
                }
                
                _prevDist = dist;
                gainScore(deltaDist * Common.ScoreForOneDist);
                _distance += deltaDist;
                DistChange.call(_distance);
            }
        }

        /// <summary>
        /// Floors the stored high score at minimumHighScore.
        /// </summary>
        public int getHighScore()
        {
            int hs = PlayerData.getHighscore();
            hs = Math.Max(Common.minimumHighScore, hs);

            return hs;
        }

        public void collectItem(string name, int count)
        {
            int curCount = 0;
            // TryGetValue leaves curCount at 0 for a new name, so the first call simply stores
            // count.
            _collectedItems.TryGetValue(name, out curCount);
            _collectedItems[name] = curCount + count;
        }

        public void collectMonster(string name, int count)
        {
            int curCount = 0;
            _collectedMonsters.TryGetValue(name, out curCount);
            _collectedMonsters[name] = curCount + count;
        }

        public Boosts boosts
        {
            get { return _boosts; }
        }

        public InterstageShop interstageShop
        {
            get { return _interstageShop; }
        }

        public BoostShop boostShop
        {
            get { return _boostShop; }
        }

        public Goal Goal
        {
            get { return _goal; }
        }

        public string title
        {
             get { return _title; }
        }
        
        public string description
        {
         	get { return _description; }
        }

        public int timeLimitMS
        {
            get { return _timeLimitMS; }
        }

        public bool isTimerOn
        {
            get { return _timerOn; }
        }

        /// <summary>
        /// Clears listeners and maps COMPLETE to onComplete, GAMEOVER to onGameOver, and both
        /// RESTART and END to onEnd.
        /// </summary>
        private void reset()
        {
            LifeChange.clear();
            CoinsChange.clear();
            DistChange.clear();
            ScoreChange.clear();

            _stage.StateController.pushFuncTransit(
                typeof(Stage.State), Stage.State.COMPLETE,
                new StateController.FuncTransit(onComplete));

            _stage.StateController.pushFuncTransit(
                typeof(Stage.State), Stage.State.GAMEOVER,
                new StateController.FuncTransit(onGameOver));

            _stage.StateController.pushFuncTransit(
                typeof(Stage.State), Stage.State.RESTART,
                new StateController.FuncTransit(onEnd));

            _stage.StateController.pushFuncTransit(
                typeof(Stage.State), Stage.State.END,
                new StateController.FuncTransit(onEnd));
        }

        private void updateTimer()
        {
            if (_timeLimitMS == -1)
            {
                return;
            }

            if (_stage.StateController.CurrentState != Stage.State.RUN)
            {
                return;
            }

            if (_stage.IsPaused)
            {
                return;
            }

            // The goal is told the remaining time on every unpaused RUN tick, even while the timer
            // is off, so its status stays current before timing starts.
            _goal.notifyRemainedTime(getRemainedMS());

            if (!_timerOn)
            {
                return;
            }

            ++_timerSeq;   
        }
        
        /// <summary>
        /// Discards any input made before the run begins.
        /// </summary>
        private void onStart()
        {
            _stage.StateController.transit(Stage.State.RUN);
            _stage.InputManager.cancelAllInputUntilReset();
        }

        /// <summary>
        /// For grade g, the event type is clear0 offset by g, so grade 2 reports clear0 + 2;
        /// progress is reported as the full maxDistValue.
        /// </summary>
        private void onComplete()
        {
            saveCompleteResult();

            if (!_alreadySetAnalyticsEndStage)
            {
                int grade = _stage.Game.Goal.getGrade();

                AnalyticsData.endStage(
                    PortalToGame.CurrentStage,
                    (AnalyticsData.EndStageType)((int)AnalyticsData.EndStageType.clear0 + grade),
                    maxDistValue,
                    _distance,
                    _stage.Game.Goal.getCurrentCount());

                _alreadySetAnalyticsEndStage = true;
            }
        }

        /// <summary>
        /// Resets stored hearts, banks the partial result and reports a death, then moves to
        /// RESTART, whose registered handler is onEnd.
        /// </summary>
        private void onGameOver()
        {
            PlayerData.setHearts(Common.heroStartLife);
            saveMidResult();

            if (!_alreadySetAnalyticsEndStage)
            {
                AnalyticsData.endStage(
                    PortalToGame.CurrentStage,
                    AnalyticsData.EndStageType.die,
                    getNormalizedDistValue(),
                    _distance,
                    _stage.Game.Goal.getCurrentCount());

                _alreadySetAnalyticsEndStage = true;
            }

            _stage.StateController.transit(Stage.State.RESTART);
        }

        /// <summary>
        /// Stores one less than current life as the next heart count, never below heroStartLife:
        /// life 5 stores 4, and life 1 stores heroStartLife.
        /// </summary>
        private void onEnd()
        {
            if (Stage.CurrentRecorder != null)
            {
                Stage.CurrentRecorder.addEmptyData(_seq);
            }

            EveryplayManager.stopRecording();
            
            int hearts = Math.Max(Common.heroStartLife, _life - 1);
            PlayerData.setHearts(hearts);
        }

        /// <summary>
        /// Maps distance onto 0..maxDistValue by stage length: distance 450 on a 1500 stage gives
        /// 10000 × 450 / 1500 = 3000; results beyond the range are clamped.
        /// </summary>
        private int getNormalizedDistValue()
        {
            int distValue = Mathf.FloorToInt((float)maxDistValue * _distance / (_stageLength));
            distValue = Mathf.Clamp(distValue, 0, maxDistValue);

            return distValue;
        }

        /// <summary>
        /// Moving _coins to village coins and zeroing them keeps a second save from banking them
        /// twice. "Dist" keeps the best normalized value, while "PrevDist" always holds the latest.
        /// </summary>
        private void saveMidResult()
        {
            // Coins 
            _stage.addVillageCoins(_coins, Platform.AddCoinsChannel.BYPLAY);
            _coins = 0;

            // FARTHEST DIST
            int distValue = getNormalizedDistValue();
            PortalToGame.Stage stage = PortalToGame.CurrentStage;
            int prev = PlayerData.getStageValue(stage.chapter.id, stage.id, "Dist");

            if (distValue > prev)
            {
                PlayerData.setStageValue(stage.chapter.id, stage.id, "Dist", distValue);
            }

            PlayerData.setStageValue(stage.chapter.id, stage.id, "PrevDist", distValue);

            saveCollected();
        }

        /// <summary>
        /// Completion writes full distance. BestGrade only ever rises, and the stars event reports
        /// the increase, so going from grade 1 to 3 reports 2.
        /// </summary>
        private void saveCompleteResult()
        {
            PortalToGame.Stage stage = PortalToGame.CurrentStage;
            PlayerData.setStageValue(stage.chapter.id, stage.id, "Dist", maxDistValue);
            PlayerData.setStageValue(stage.chapter.id, stage.id, "PrevDist", maxDistValue);

            int curGrade = _stage.Game.Goal.getGrade();
            int prevGrade = PlayerData.getStageValue(stage.chapter.id, stage.id, "BestGrade");

            if (prevGrade < curGrade)
            {
                PlayerData.setStageValue(stage.chapter.id, stage.id, "BestGrade", curGrade);
                AnalyticsManager.newResourceEventEarnStars(stage.chapter.id, curGrade - prevGrade);
            }


            Stage.CurrentRecorder.setCompleteResult(_goal.getCurrentLogicCount(), (int)_timerSeq);
            EveryplayManager.setMetadata("success", 1);
            EveryplayManager.setMetadata("stars", curGrade);

            saveCollected();
        }

        /// <summary>
        /// Each resetStage gives the pet a newly built sword.
        /// </summary>
        private void setupWeapons()
        {
            Sword sword = new Sword(_stage);
            sword.setup(1000, Common.swordReach, 1, 0.0f);
            _stage.Pet.addWeapon(sword);
        }

        /// <summary>
        /// Only time goals get a limit. The run length is stage length plus the goal offset minus
        /// the start offset; it is divided by 8, scaled by 100, increased by one, and the goal's
        /// limitTimeMS is added. A length of 1040 gives 130, then 13001 before that addition.
        /// </summary>
        private void setupLimitTime()
        {
            level.StageConfig.Goal curGoal = _goal.getGoal();
            
            if (curGoal.type != "time")
            {
                _timeLimitMS = -1;
                return;
            }

            int length = _stageLength + Common.heroGoalPos - Common.heroStartPos;
            float posToSec = length/8f;
            _timeLimitMS = (int)(posToSec * 100f + 1.0f) + curGoal.limitTimeMS;
        }

        /// <summary>
        /// Clearing after the push keeps a later save from adding the same counts again.
        /// </summary>
        private void saveCollected()
        {
            foreach (KeyValuePair<string, int> pair in _collectedItems)
            {
                PlayerData.addCollectedItems(pair.Key, pair.Value);
            }

            foreach (KeyValuePair<string, int> pair in _collectedMonsters)
            {
                PlayerData.addCollectedMonsters(pair.Key, pair.Value);
            }

            _collectedItems.Clear();
            _collectedMonsters.Clear();
        }

        /// <summary>
        /// Loads a recorded play for a rival hero only when the goal lists other heroes. Normal
        /// chapters use a resource path built from one-based indices, so chapter index 0 and stage
        /// index 2 load playdata/scenario/W1S3_0 (the test folder when stageTest is set); event
        /// stages read from their asset bundle or from the stage file path.
        /// </summary>
        private void setupOtherHeroes(logic.level.StageConfig config)
        {
            if (config.goal.otherHeroes.Count == 0)
            {
                return;
            }

            string folder = PLAYDATAFOLDER;
            if (Settings.stageTest)
            {
                folder = TESTPLAYDATAFOLDER;
            }

            TextAsset playdataAsset = null;
            PortalToGame.Stage curStage = PortalToGame.CurrentStage;

            if (curStage.chapter.gameType == PortalToGame.Chapter.GameType.Normal)
            {
                string sTheme = "W" + (curStage.chapter.index + 1).ToString();
                string sStage = "S" + (curStage.index + 1).ToString();
                string path4res = folder + sTheme + sStage + "_0"; 
                playdataAsset = Resources.Load(path4res) as TextAsset;
            }
            else if (curStage.chapter.gameType == PortalToGame.Chapter.GameType.Event)
            {
                if (curStage.assetBundle != null)
                {
                    playdataAsset = curStage.assetBundle.LoadAsset<TextAsset>("Assets/Resources/" + curStage.stageFile + "/playdata.json");
                }
                else
                {
                    // Drops the last six characters of stageFile before appending /playdata.
                    string path4res = curStage.stageFile.Remove(curStage.stageFile.Length - 6, 6);
                    path4res += "/playdata";
                    playdataAsset = Resources.Load(path4res) as TextAsset;
                }
            }

            if (playdataAsset == null)
            {
                return;
            }

            HeroRecorder loadedPlaydata = new HeroRecorder();
            loadedPlaydata.fromJson(playdataAsset.ToString());

            // The recording is discarded unless its world, stage, goal type and, for events,
            // chapter-plus-stage title match the current stage.
            if (loadedPlaydata.metaInfo.worldIndex != curStage.chapter.index)
            {
                return;
            }

            if (loadedPlaydata.metaInfo.stageIndex != curStage.index)
            {
                return;
            }

            if (loadedPlaydata.metaInfo.type != curStage.type)
            {
                return;
            }

            if (curStage.chapter.gameType == PortalToGame.Chapter.GameType.Event)
            {
                string title = curStage.chapter.id + curStage.id;
                if (loadedPlaydata.metaInfo.eventTitle != title)
                {
                    return;
                }
            }

            // A completed recording reshapes the challenge. For a time goal, the limit becomes the
            // recording's elapsed time on the getElapsedMS scale plus the last condition's count.
            // For item and monster goals, every threshold shifts by the recorded points minus the
            // last threshold: thresholds 5, 10, 15 with 20 recorded points become 10, 15, 20.
            // These are the same condition objects the Goal reads.
            if (loadedPlaydata.metaInfo.complete)
            {
                if (curStage.type == "time")
                {
                    List<level.StageConfig.Goal.Condition> conditions = _goal.getGoal().conditions;
                    int lastCondCountMS = conditions[conditions.Count - 1].count;

                    float sec = loadedPlaydata.metaInfo.elapsedSeq * Common.fixedDeltaTime;
                    _timeLimitMS = (int)(sec * 100) + lastCondCountMS;
                }
                else if (curStage.type == "item" || curStage.type == "monster")
                {
                    List<level.StageConfig.Goal.Condition> conditions = _goal.getGoal().conditions;
                    int lastCondCount = conditions[conditions.Count - 1].count;

                    int lastPoints = loadedPlaydata.metaInfo.points;
                    int deltaPoints = lastPoints - lastCondCount;

                    for (int ii = 0; ii < conditions.Count; ++ii)
                    {
                        conditions[ii].count += deltaPoints;
                    }
                }
            }

            // Picks the first listed hero type that differs from the player's; if every entry
            // matches, DT is used.
            BaseHero.HeroType selectedHeroType = BaseHero.HeroType.DT;
            string goalType = config.goal.type;
            for (int ii = 0; ii < config.goal.otherHeroes.Count; ++ii)
            {
                BaseHero.HeroType type = config.goal.otherHeroes[ii];
                if ((int)type == PlayerData.getHero())
                {
                    continue;
                }

                selectedHeroType = type;
                break;
            }

            OtherHero other = _stage.OtherHeroManager.addHero(
                goalType,
                selectedHeroType,
                Vector3.zero,
                loadedPlaydata);

            // addHero may return null, in which case no chat or start is triggered.
            if (other != null)
            {
                if (config.goal.startBubbleChat != string.Empty)
                {
                    other.setReadyChat(config.goal.startBubbleChat);
                }

                other.actStart();
            }
        }

        private void saveCurrentRecord()
        {
            if (Stage.CurrentRecorder == null)
            {
                return;
            }

            PortalToGame.Stage stage = PortalToGame.CurrentStage;
            String theme = "W" + (stage.chapter.index + 1).ToString();
            String course = "S" + (stage.index + 1).ToString();

            if (stage.chapter.gameType == PortalToGame.Chapter.GameType.Event)
            {
                theme = stage.chapter.id;
                course = stage.id;
            }

            string path = Application.persistentDataPath+"/SBR/Record/";
            path += theme + "/" + course + "/" + theme + course + "_" + DateTime.Now.ToString("yyMMdd_HHmmss") + ".json";
            
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(path)))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            }
            
            if (System.IO.File.Exists(path) == true)
            {
                return;
            }
            
            Debug.Log(String.Format("Write {0}", path));

            System.IO.File.WriteAllText(path, Stage.CurrentRecorder.toJson());
        }
	}
}
