/*
 * Loads every chapter entry and, through its game file, every stage file once, when the stage
 * select platform creates it, then derives lock, clear and star state from saved progress in
 * refresh. The selection is an index into that list: the constructor clamps it, and selectChapter
 * and refresh move it. goToStage and goToEventStage set the shared static CurrentStage, unload any
 * earlier event bundle and move the platform's StateController to STARTGAME, which runs the
 * functions pushed for that state. The static flags carry what refresh found to the popup until
 * resetNeededActs clears them.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using logic.level;

namespace logic
{
    // The way from stage select into a game: the chapters and stages, their progress (PlayerData), lock and clear rules.
    // The chapters come from Resources level/chapters (each names a game file, a {"stages": [...]} list);
    // title, goal type and target of a stage come from its own stage file.
    public class PortalToGame
    {
        /// <summary>
        /// Shared with the running game and the shop, which reads its chapter and id for analytics.
        /// It stays set after a normal stage, so getLastPlayedStageIndex can return to it.
        /// </summary>
        public static Stage CurrentStage = null;
        public static readonly string EventChapterID = "EVENT";

        // Set when a portal finds a chapter newly opened or newly cleared; the stage select popup
        // shows them once and calls resetNeededActs.
        public static bool NeedToShowChapterUnlock = false;
        public static bool NeedToShowLastChapterClear = false;
        /// <summary>
        /// Sum of rewardForClear over the chapters newly completed in one refresh, not counting the
        /// last chapter. For example, two chapters completed at once with rewards 50 and 100 give
        /// 150.
        /// </summary>
        public static int NeedToGiveReward = 0;

        private static readonly string ChaptersFile = "level/chapters";

        private SelectStage _selectStage;
        private List<Chapter> _chapters = new List<Chapter>();
        /// <summary>
        /// Index into _chapters, kept in range by the constructor's clamp and by selectChapter,
        /// which ignores indexes out of range and hidden chapters.
        /// </summary>
        private int _selectedChapterIndex;

        public PortalToGame(SelectStage selectStage)
        {
            _selectStage = selectStage;

            // Chapters are read in file order, so each chapter's index is its position, and
            // refresh relies on that order for the unlock chain.
            JsonData chapters = LevelSerializer.loadJsonFile(ChaptersFile)["chapters"];
            for (int i = 0; i < chapters.Count; i++)
            {
                _chapters.Add(readChapter(chapters[i], i));
            }

            // Clamps the saved index to 0..Count-1. For example, a saved 7 with 5 chapters selects
            // 4, and -1 selects 0.
            _selectedChapterIndex = Math.Max(0, Math.Min(PlayerData.getLastPlayedChapterIndex(), _chapters.Count - 1));
            // Runs after the clamp because refresh may move the selection to the chapter before a
            // newly opened one, or to 0 when the selected chapter is hidden.
            refresh();
        }

        public static void resetNeededActs()
        {
            NeedToShowChapterUnlock = false;
            NeedToShowLastChapterClear = false;
            NeedToGiveReward = 0;
        }

        public int getTotalChaptersCount()
        {
            return _chapters.Count;
        }

        public Chapter getChapter(int index)
        {
            // Returns null instead of throwing, so callers such as selectChapter can pass any
            // index.
            if (index < 0 || index >= _chapters.Count) return null;
            return _chapters[index];
        }

        public int getCurrentChapterIndex()
        {
            return _selectedChapterIndex;
        }

        public Chapter getSelectedChapter()
        {
            // Has no range check and relies on _selectedChapterIndex staying valid.
            return _chapters[_selectedChapterIndex];
        }

        public void selectChapter(int index)
        {
            Chapter chapter = getChapter(index);
            // Hidden chapters cannot be selected, matching refresh, which moves a hidden selection
            // back to 0.
            if (chapter == null || chapter.hided) return;
            _selectedChapterIndex = index;
        }

        public Stage getStage(int index)
        {
            // Stage indexes are local to the selected chapter.
            List<Stage> stages = getSelectedChapter().stages;
            if (index < 0 || index >= stages.Count) return null;
            return stages[index];
        }

        // The stage played last in the selected chapter, else its last open stage.
        public int getLastPlayedStageIndex()
        {
            Chapter chapter = getSelectedChapter();
            // Only a normal stage of the same chapter counts. An event stage's chapter is excluded
            // by the game type and goes on to the scan below.
            if (CurrentStage != null && CurrentStage.chapter.gameType == Chapter.GameType.Normal && CurrentStage.chapter.index == chapter.index)
            {
                return CurrentStage.index;
            }
            // Stages open in order, so the highest unlocked index is the frontier. For example,
            // stages 0..2 cleared and 3 open gives 3; with none unlocked the result is 0.
            int last = 0;
            foreach (Stage stage in chapter.stages)
            {
                if (stage.isUnlocked) last = stage.index;
            }
            return last;
        }

        // A locked stage does not start.
        public void goToStage(int index)
        {
            Stage stage = getStage(index);
            if (stage == null || !stage.isUnlocked) return;

            // Must run before CurrentStage is replaced, because unloadEventStage acts only on the
            // current stage.
            unloadEventStage();
            CurrentStage = stage;
            // Saved so that the next PortalToGame construction selects this chapter; event stages
            // do not save it.
            PlayerData.setLastPlayedChapterIndex(stage.chapter.index);
            _selectStage.StateController.transit(SelectStage.State.STARTGAME);
        }

        // An event stage from a downloaded bundle: a one-stage chapter of its own. Its progress is kept
        // under EventChapterID and the stage's config name.
        public bool goToEventStage(string fileName, AssetBundle assetBundle)
        {
            // The bundle must hold stage.json in the folder named fileName. A null result returns
            // false and leaves CurrentStage unchanged.
            JsonData root = LevelSerializer.loadJsonFile(assetBundle.LoadAsset<TextAsset>("Assets/Resources/" + fileName + "/stage.json"));
            if (root == null) return false;
            JsonData config = root["config"];
            // A stage of another level format version is refused before anything changes, so the
            // previous stage and its bundle stay as they were.
            if ((string)config["version"] != Common.levelVersion) return false;

            Chapter chapter = new Chapter();
            chapter.id = EventChapterID;
            chapter.gameType = Chapter.GameType.Event;
            chapter.title = string.Empty;
            chapter.desc = string.Empty;
            chapter.isUnlocked = true;

            // The chapter is never added to _chapters, so selection and refresh do not see it; the
            // stage's id is its config name.
            Stage stage = new Stage(chapter, 0, (string)config["name"], fileName, config);
            stage.assetBundle = assetBundle;
            stage.isUnlocked = true;
            chapter.stages.Add(stage);

            // Runs after parsing, so a failed load keeps the previous event stage. The new bundle
            // then stays loaded through CurrentStage until the next unload.
            unloadEventStage();
            CurrentStage = stage;
            _selectStage.StateController.transit(SelectStage.State.STARTGAME);
            return true;
        }

        public void unloadEventStage()
        {
            if (CurrentStage != null && CurrentStage.assetBundle != null)
            {
                // Unload(false) frees the bundle but keeps assets already loaded from it.
                // CurrentStage is cleared only for a bundle stage; a normal CurrentStage is kept.
                CurrentStage.assetBundle.Unload(false);
                CurrentStage = null;
            }
        }

        private Chapter readChapter(JsonData data, int index)
        {
            Chapter chapter = new Chapter();
            chapter.index = index;
            chapter.gameType = Chapter.GameType.Normal;
            chapter.id = (string)data["id"];
            chapter.title = (string)data["title"];
            chapter.desc = (string)data["desc"];
            for (int i = 0; i < data["BGs"].Count; i++)
            {
                chapter.BGs.Add((string)data["BGs"][i]);
            }
            // hided is optional and defaults to false.
            chapter.hided = data.Keys.Contains("hided") && (bool)data["hided"];
            chapter.starCountForClear = (int)data["starCountForClear"];
            chapter.costForUnlockNextChapter = (int)data["costForUnlockNextChapter"];
            chapter.rewardForClear = (int)data["rewardForClear"];

            List<string> stageFiles = new List<string>();
            // loadGame fills stageFiles from the chapter's game file, and each file's position in
            // that list becomes its stage index.
            LevelSerializer.loadGame((string)data["game"], stageFiles);
            for (int i = 0; i < stageFiles.Count; i++)
            {
                JsonData config = LevelSerializer.loadJsonFile(stageFiles[i])["config"];
                Stage stage = new Stage(chapter, i, (string)config["name"], stageFiles[i], config);
                // hard lists stage indexes; for example, [2, 5] marks the third and sixth stages.
                // Each stage scans the whole list, so repeated entries do no harm.
                if (data.Keys.Contains("hard"))
                {
                    for (int h = 0; h < data["hard"].Count; h++)
                    {
                        if ((int)data["hard"][h] == i) stage.isHard = true;
                    }
                }
                chapter.stages.Add(stage);
            }
            return chapter;
        }

        // A chapter opens when the one before is cleared with starCountForClear stars, or when bought with diamonds.
        // A stage opens when the one before is cleared. Settings.unlockAll opens all, with no reward or notice.
        // A chapter's first opening and first completion are marked once (chapter values Opened, Completed);
        // the last chapter's completion pays no reward: its popup only says that more are coming.
        private void refresh()
        {
            // Starts true, so the first chapter is always opened.
            bool prevCompleted = true;
            for (int i = 0; i < _chapters.Count; i++)
            {
                Chapter chapter = _chapters[i];
                // A chapter bought in the shop, saved as unlocked with 1, opens even when the
                // chapter before is not completed.
                bool opened = prevCompleted || PlayerData.getChapterUnlocked(chapter.id) == 1;
                // The Opened notice below depends on opened, not isUnlocked, so unlockAll marks
                // nothing.
                chapter.isUnlocked = opened || Settings.unlockAll;

                chapter.isCleared = true;
                chapter.currentStarCount = 0;
                bool prevCleared = true;
                foreach (Stage stage in chapter.stages)
                {
                    // A stage counts as cleared only when its saved distance equals
                    // Game.maxDistValue.
                    bool cleared = stage.dist == Game.maxDistValue;
                    // Each stage after the first needs the one before it cleared; the first stage
                    // is open whenever its chapter is.
                    stage.isUnlocked = (chapter.isUnlocked && prevCleared) || Settings.unlockAll;
                    // An empty chapter stays cleared with 0 stars, so it completes whenever
                    // starCountForClear is 0 or less.
                    chapter.isCleared &= cleared;
                    chapter.currentStarCount += stage.bestGrade;
                    prevCleared = cleared;
                }
                // Needs both every stage cleared and enough stars. For example, 10 stages with
                // starCountForClear 24 need all 10 cleared and at least 24 of the 30 possible
                // stars.
                bool completed = chapter.isCleared && chapter.currentStarCount >= chapter.starCountForClear;

                // The first chapter is skipped. A later chapter is marked Opened only once, and
                // the selection moves to the chapter before it.
                if (i > 0 && opened && PlayerData.getStageValue(chapter.id, "", "Opened") == 0)
                {
                    PlayerData.setStageValue(chapter.id, "", "Opened", 1);
                    NeedToShowChapterUnlock = true;
                    // When several chapters open in one refresh, the last of them decides the
                    // selection.
                    _selectedChapterIndex = i - 1;
                }
                // The empty stage id stores values for the whole chapter.
                if (completed && PlayerData.getStageValue(chapter.id, "", "Completed") == 0)
                {
                    PlayerData.setStageValue(chapter.id, "", "Completed", 1);
                    if (i == _chapters.Count - 1) NeedToShowLastChapterClear = true;
                    else NeedToGiveReward += chapter.rewardForClear;
                }
                // Completion, not clearing alone, opens the next chapter.
                prevCompleted = completed;
            }

            // Runs after the loop, which may have moved the selection; a hidden selection falls
            // back to chapter 0.
            if (getSelectedChapter().hided) _selectedChapterIndex = 0;
        }

        public class Chapter
        {
            /// <summary>
            /// Both paths here set the type: loaded chapters get Normal and event chapters get
            /// Event.
            /// </summary>
            public enum GameType { Default, Normal, Event }

            public string id;
            public int index;
            public GameType gameType;
            public string title;
            public string desc;
            /// <summary>
            /// Background names in file order.
            /// </summary>
            public List<string> BGs = new List<string>();
            public bool hided;
            public int starCountForClear;
            public int costForUnlockNextChapter;
            internal int rewardForClear;
            public List<Stage> stages = new List<Stage>();

            /// <summary>
            /// These are derived values: refresh recomputes them, and they are not saved.
            /// </summary>
            public bool isUnlocked;
            public bool isCleared;
            public int currentStarCount;
        }

        public class Stage
        {
            public Chapter chapter;
            public int index;
            public string id;
            /// <summary>
            /// The resource path of the stage file for a normal stage, or the bundle folder name
            /// for an event stage.
            /// </summary>
            public string stageFile;
            public AssetBundle assetBundle = null;
            public string title;
            public string type;
            /// <summary>
            /// Stays empty when the goal has no targetName.
            /// </summary>
            public string targetName = string.Empty;
            public bool isHard = false;
            public bool isUnlocked;

            /// <summary>
            /// config must hold title and goal.type; goal.targetName is optional.
            /// </summary>
            public Stage(Chapter chapter, int index, string id, string stageFile, JsonData config)
            {
                this.chapter = chapter;
                this.index = index;
                this.id = id;
                this.stageFile = stageFile;
                title = (string)config["title"];
                JsonData goal = config["goal"];
                type = (string)goal["type"];
                if (goal.Keys.Contains("targetName")) targetName = (string)goal["targetName"];
            }

            // farthest distance (0..Game.maxDistValue) and best grade (0..3)
            public int dist
            {
                // Read from PlayerData on each access, keyed by chapter id and stage id, so
                // nothing is cached here.
                get { return PlayerData.getStageValue(chapter.id, id, "Dist"); }
            }

            public int bestGrade
            {
                get { return PlayerData.getStageValue(chapter.id, id, "BestGrade"); }
            }
        }
    }
}
