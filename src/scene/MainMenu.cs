/*
 * Drives a level-selection menu built from Unity UI objects found by hierarchy path. On
 * construction and on reset it rebuilds a scrolling list with one button per asset under the stage
 * resource folder. Each button is filled with the level name, a high score, reward icons and the
 * BPM read from the level JSON. Clicking a level stores its name and resource path in static
 * fields and highlights that button. The start button then sets IsEnded only once a level has been
 * chosen, and releaseGameObjects destroys the list buttons and moves the menu aside.
 */
using UnityEngine;
using UnityEngine.UI;

namespace scene
{
    class MainMenu
    {
        private bool _isEnded;
        private GameObject _selectedBtn;

        /// <summary>
        /// Static, so the chosen level is shared by every MainMenu instance; reset clears it.
        /// </summary>
        private static string LevelFileName = string.Empty;
        private static string LevelName = string.Empty;
        private static string STAGEFOLDER = "level/stage/";

        public MainMenu()
        {
            GameObject menuObject = GameObject.Find("Scenes/MainMenu");
            menuObject.transform.localPosition = UI.sceneLocalPosition;

            GameObject startBtn = GameObject.Find("Scenes/MainMenu/StartBtn");
            var button = startBtn.GetComponent<Button>();
            // Removing earlier listeners keeps a menu built more than once from calling
            // onStartClick several times per click.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(onStartClick);

            reset();
        }

        public void update()
        {
        }

        public void releaseGameObjects()
        {
            GameObject menuObject = GameObject.Find("Scenes/MainMenu");
            // Moves the menu root away from UI.sceneLocalPosition, where the constructor placed
            // it.
            menuObject.transform.localPosition = new Vector3(15, -20, 1);

            clearLevels();
        }

        public void reset()
        {
            // Clears the list, restores the plain START label, forgets the chosen level, then
            // rebuilds the buttons.
            clearLevels();
            var startTextObject = GameObject.Find("/Scenes/MainMenu/StartBtn/Text");
            var startText = startTextObject.GetComponent<Text>();
            startText.text = "START";

            LevelFileName = string.Empty;
            LevelName = string.Empty;

            loadStages();
        }

        public bool IsEnded
        {
            get
            {
                return _isEnded;
            }
        }

        private void onStartClick()
        {
            // Start is ignored until onLevelButtonClick has set both fields.
            if (LevelFileName == string.Empty || LevelName == string.Empty)
            {
                return;
            }
            _isEnded = true;
        }

        private void clearLevels()
        {
            var content = GameObject.Find("/Scenes/MainMenu/LevelList/Viewport/Content");
            // Object.Destroy takes effect at the end of the frame, so the old buttons are still
            // children when reset adds new ones in the same frame.
            foreach (Transform t in content.transform)
            {
                GameObject.Destroy(t.gameObject);
            }
        }

        private void loadStages()
        {
            var content = GameObject.Find("/Scenes/MainMenu/LevelList/Viewport/Content");
            var canvasRect = content.GetComponent<RectTransform>();
            // LoadAll returns every asset under the folder; only TextAssets become buttons.
            var levelJsons = Resources.LoadAll(STAGEFOLDER);
            float w = canvasRect.sizeDelta.x;
            float yOffset = -0.8f;
            float btnMargin = 0.3f;
            float btnHeight = 1.0f;
            // Content height is count × (1.0 + 0.3) + 0.3, so 4 assets give 5.5. It counts every
            // loaded asset, including any skipped below.
            canvasRect.sizeDelta = new Vector2(w, levelJsons.Length * (btnHeight + btnMargin) + btnMargin);

            for (var i = 0; i < levelJsons.Length; i++)
            {
                var levelJson = levelJsons[i] as TextAsset;
                if (levelJson == null)
                {
                    continue;
                }

                var btn = GameObject.Instantiate(PrefabsHolder.GetPrefabs()["LevelBtn"]);
                var btnRect = btn.GetComponent<RectTransform>();
                if (btnRect == null)
                {
                    continue;
                }
                btnRect.SetParent(content.transform);
                btn.name = "Btn" + i;
                // Button i sits at y = -0.8 - i × 1.3, so button 2 is at -3.4. Because i counts
                // skipped assets too, a skipped asset leaves a gap.
                btnRect.anchoredPosition3D = new Vector3(0, yOffset - i * (btnHeight + btnMargin), 0);

                // A level whose JSON or config fails to load still gets a visible button, but it
                // is disabled.
                if (!setButton(btn, levelJson))
                {
                    btn.GetComponent<Button>().interactable = false;
                }
            }
        }

        private bool setButton(GameObject btn, TextAsset levelJson)
        {
            var button = btn.GetComponent<Button>();
            // The listener is attached before parsing, so it exists even on buttons that end up
            // disabled.
            button.onClick.AddListener(() => onLevelButtonClick(btn, levelJson.name));

            var rect = btn.GetComponent<RectTransform>();

            rect.Find("Title").gameObject.GetComponent<Text>().text = levelJson.name;
            var highScoreText = rect.Find("HighScore").gameObject.GetComponent<Text>();
            var rewardImages = new Image[3];
            for (var i = 0; i < 3; i++)
            {
                rewardImages[i] = rect.Find("Reward" + i).gameObject.GetComponent<Image>();
            }

            int giftNum = 0;
            int highScore = 0;

            if (highScore > 0)
            {
                highScoreText.text = highScore.ToString();
            }
            else
            {
                highScoreText.text = "0";
            }

            // Icons with an index below giftNum are bright at alpha 0.7, the rest grey at alpha
            // 0.3; with giftNum 0, all three are grey.
            for (var i = 0; i < 3; i++)
            {
                rewardImages[i].color = (giftNum > i) ? new Color(1, 1, 1, 0.7f) : new Color(0.5f, 0.5f, 0.5f, 0.3f);
            }

            var root = logic.level.LevelSerializer.loadJsonFile(levelJson);
            // A parse failure or a config failure both return false, which disables the button.
            if (root == null)
            {
                return false;
            }

            var config = new logic.level.StageConfig();
            if (!logic.level.LevelSerializer.readLevelConfig(root, config, false))
            {
                return false;
            }

            rect.Find("Bpm").gameObject.GetComponent<Text>().text = ((int)logic.Common.speedScale * config.bpm).ToString() + "bpm";

            for (var i = 0; i < 3; i++)
            {
                var itemImage = rewardImages[i];
                string targetSpriteName = config.goal.targetName;
                // Each of the three reward images gets the goal target's sprite and is sized to
                // its pixel size divided by pixelsPerUnit. For example, 64 px at 32 ppu gives 2.
                var targetSprite = view.SpritesPool.loadSprite("stagedata/items/" + targetSpriteName);
                itemImage.GetComponent<Image>().sprite = targetSprite;
                itemImage.GetComponent<RectTransform>().sizeDelta = targetSprite.rect.size / targetSprite.pixelsPerUnit;
            }

            return true;
        }

        private void onLevelButtonClick(GameObject btn, string jsonName)
        {
            LevelName = jsonName;
            // A level asset named "a" gives LevelFileName "level/stage/a".
            LevelFileName = STAGEFOLDER + LevelName;
            var startTextObject = GameObject.Find("/Scenes/MainMenu/StartBtn/Text");
            var startText = startTextObject.GetComponent<Text>();
            startText.text = "START\n" + LevelName;

            // The previous button's highlight drops to alpha 0 before the new one is set to 0.3,
            // so at most one button shows as selected.
            if (_selectedBtn != null)
            {
                _selectedBtn.transform.Find("Selected").gameObject.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0, 0);
            }
            _selectedBtn = btn;
            _selectedBtn.transform.Find("Selected").gameObject.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0, 0.3f);
        }
    }
}
