/*
 * Builds and drives the stage-select screen. It shows a paged chapter drawer, a paged stage list
 * for the selected chapter, the chapter's background, star progress, currency, and social-login
 * buttons, and it turns clicks into chapter selection, stage start, purchases or state transitions
 * on the SelectStage platform. setup rebuilds everything from PortalToGame data in a fixed order,
 * and selectChapter re-runs setup(0) after each chapter change. Page layout shares the
 * _currentPosX cursor: setupPage creates a page, and the resize helpers place items left to right
 * from that cursor. The Android back handler is kept on an InputManager stack through matched
 * push/pop calls in setupBasic, turnOn, turnOff and selectChapter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System;
using System.Collections.Generic;
using logic;

using misc;

using Text = UnityEngine.UI.Text;

namespace view
{
    public class SelectStagePopup : PopupDialog {
        /// <summary>
        /// Slots per page in both paged lists: chapter i lands on page i / 4 at slot i % 4, and the
        /// stage list uses the same split.
        /// </summary>
        const int stageCountPerPage = 4; 

        SelectStage _selectStage;
        SelectStageViewParent _selectStageViewParent;

        /// <summary>
        /// Horizontal cursor inside the page being filled; each setup loop resets it per page, and
        /// resizeItem/resizeContentAndItem read it and advance it.
        /// </summary>
        float _currentPosX;

        /// <summary>
        /// True while the chapter drawer is open; turnOn/turnOff check it so the animator flag and
        /// the back-handler push/pop happen once per change.
        /// </summary>
        bool _isSelectChapterOn = false;
        Animator _selectChapterAnimator;

        NoticeUI _noticeUI = null;

        static readonly Color[] stageBackColor = new Color[] {
            new Color(244f / 255f, 206f / 255f, 53f / 255f),
            new Color(208f / 255f, 56f / 255f, 47f / 255f),
            new Color(72f / 255f, 190f / 255f, 215f / 255f)
        };
        static readonly Color stageBackColorForGoToChapter = new Color(72f / 255f, 85f / 255f, 96f / 255f);

        static readonly float unlockBtnWidthSmall = 352f;
        static readonly float unlockBtnWidthBig = 380f;

        /// <summary>
        /// Scene references cached in static fields, so they are looked up only when null and are
        /// shared by every instance of this popup; Unity's overloaded null check also treats
        /// destroyed objects as null, so they are found again after the scene objects are rebuilt.
        /// </summary>
        static Text ChapterTitle = null;
        static Text ChapterDesc = null;
        static Text UserName = null;
        static Transform BG = null;
        static Text StarCount = null;
        static GameObject BackBtn = null;
        static GameObject SelectChapterBtn = null;
        static GameObject ShopBtn = null;
        static GameObject OptionBtn = null;
        static GameObject CafeBtn = null;
        static GameObject EveryplayBtn = null;
        static GameObject AchievementBtn = null;
        static GameObject GPGLoginBtn = null;

        /// <summary>
        /// Set from outside this class; viewUpdate polls it, runs setupGPGS once and clears it.
        /// </summary>
        public static bool NeedGPGLoginCheck = false;

        static GameObject buyUnlockBtnObject = null;
        static GameObject UnlockDescObject = null;


        /// <summary>
        /// Hooks the currency labels to the platform's change notifications, so later coin or
        /// diamond changes update the bottom bar without rebuilding the popup.
        /// </summary>
        public SelectStagePopup( ViewParent viewParent, Platform platform ) : base( viewParent, platform, "/Game/SelectStage" , Platform.PopupIncident.SELECT_STAGE) {
            _selectStageViewParent = viewParent as SelectStageViewParent;
            _selectStage = _platform as SelectStage;
            _platform.VillageCoinsChange.push(setVillageCoins);
            _platform.DiamondsChange.push(setDiamonds);
        }
        
        /// <summary>
        /// With a nonzero arg, a player who has not finished the very first stage is sent straight
        /// into it and false is returned, skipping all UI setup. Otherwise the hero, chapter
        /// drawer, stage list and basic info are built in that order, with the drawer closed, and
        /// any pending chapter-clear notice is shown last, after the UI exists.
        /// </summary>
        protected override bool setup( int arg ) {
            if ( arg != 0 && checkAndGoToTheFirstStage() ) {
                return false;
            }

            setVillageCoins(_platform.getVillageCoins());
            setDiamonds(_platform.getDiamonds());

            setupHero();
            setupSelectChapter();
            setupSelectStage();

            // The drawer animator is fetched after the lists are rebuilt, and the flag is reset so
            // the next openChapter opens rather than closes.
            _selectChapterAnimator = GameObject.Find(_inside + "/SelectChapter").GetComponent<Animator>();
            _isSelectChapterOn = false;

            setupBasic();

            showChapterClearPopup();
            
            return true;
        }

        private void setupHero(){
            // Maps the stored hero type to the animator controller names for the hero and its pet;
            // any type not listed falls back to Pet-Chick with the Hero-DT controller.
            var NowHero = (logic.BaseHero.HeroType) logic.PlayerData.getHero();
            String PetName, HeroName;

            switch(NowHero){
                case BaseHero.HeroType.SG:
                    PetName = "Pet-GrayCat";
                    HeroName = "Hero-SG";
                    break;
                
                case BaseHero.HeroType.DT:
                    PetName = "Pet-DiaSword";
                    HeroName = "Hero-DT";
                    break;

                case BaseHero.HeroType.TK:
                    PetName = "Pet-FatChicken";
                    HeroName = "Hero-TK";
                    break;

                case BaseHero.HeroType.PH:
                    PetName = "Pet-FlowerPot";
                    HeroName = "Hero-PH";
                    break;

                default:
                    PetName = "Pet-Chick";
                    HeroName = "Hero-DT";
                    break;
            }

            Animator HeroAnimator = GameObject.Find(_inside + "/BackScreen/Lanes/Entities/Hero").GetComponent<Animator>();
            Animator PetAnimator = GameObject.Find(_inside + "/BackScreen/Lanes/Entities/Pet").GetComponent<Animator>();

            HeroAnimator.runtimeAnimatorController = AnimatorsHolder.GetRuntimeAnimatorControllers()[HeroName];
            PetAnimator.runtimeAnimatorController  = AnimatorsHolder.GetRuntimeAnimatorControllers()[PetName];

            // Only the pet animation is slowed, to three quarters speed; the hero keeps its normal
            // speed.
            PetAnimator.speed = 0.75f;
        }
        
        /// <summary>
        /// Rebuilds the chapter drawer into pages of four items, up to five pages, and scrolls to
        /// the page that holds the current chapter. Hidden chapters are shown greyed, with their
        /// button disabled and the topper visible.
        /// </summary>
        private void setupSelectChapter() {
            GameObject scrollObject = GameObject.Find(_inside + "/SelectChapter/Back/Scroll");
            HorizontalScrollSnap scroll = scrollObject.GetComponent<HorizontalScrollSnap>();
            RectTransform scrollRT = scrollObject.GetComponent<RectTransform>();
			
			float width = scrollRT.sizeDelta.x;
            float height = scrollRT.sizeDelta.y;

            int thisChapter = _selectStage.PortalToGame.getCurrentChapterIndex();
            
            // RemoveAllChild
			RectTransform content = GameObject.Find(_inside + "/SelectChapter/Back/Scroll/Viewport/Content").GetComponent<RectTransform>();
			// Children are first copied to a list because destroying them while enumerating the
			// Transform would change the collection being iterated; DestroyImmediate removes them
			// at once so the new pages do not mix with old ones in the same frame.
			List<Transform> childs= new List<Transform>();

			foreach(Transform child in content) {
			    childs.Add(child);
			} 

			foreach(Transform child in childs) {
				GameObject.DestroyImmediate(child.gameObject);
			}

			float initialOffset = 0f;

            int pageNumCounter;
            for(pageNumCounter = 0; pageNumCounter < 5; ++pageNumCounter) {
                _currentPosX = 0;
                RectTransform page = setupPage("ChapterPage", pageNumCounter, content, width, height);
                // Set when the chapter list ends on this page, so the page loop stops after it.
                // With 6 chapters, page 1 gets chapters 4 and 5, then index 6 is null and an empty
                // placeholder fills the next slot, so two pages are built.
                bool currentPageEmpty = false;
                for(int i = 0; i < stageCountPerPage; ++i){
                    int index = pageNumCounter * stageCountPerPage + i;
                    PortalToGame.Chapter chapter = _selectStage.PortalToGame.getChapter(index);
                    // The first missing chapter is shown as an empty placeholder in its slot, and
                    // the page stops filling.
                    if(chapter == null) {
                        GameObject emptyObj = GameObject.Instantiate(PrefabsHolder.GetPrefabs()[ "ChapterItemEmpty" ]);
                        RectTransform emptyObjRT = emptyObj.GetComponent<RectTransform>();
                        resizeItem(page, emptyObjRT);
                        currentPageEmpty = true;
                        break;
                    }
                    
                    GameObject itemObj = GameObject.Instantiate(PrefabsHolder.GetPrefabs()[ "ChapterItem" ]);
                    RectTransform itemRT = itemObj.GetComponent<RectTransform>();
                    resizeItem(page, itemRT);
                    Button itemButton = itemObj.GetComponent<Button>();
                    Text title = itemObj.transform.Find("Number").GetComponent<Text>();
					Text desc = itemObj.transform.Find("Title").GetComponent<Text>();
                    GameObject topper = itemObj.transform.Find("Topper").gameObject;
                    Transform BG = itemObj.transform.Find("BG").transform;

                    itemButton.onClick.RemoveAllListeners();
                    // index is declared inside the loop body, so each lambda captures its own
                    // chapter index rather than the final loop value.
                    itemButton.onClick.AddListener(() => { selectChapter(index); });
                    desc.text = chapter.desc;
					title.text = chapter.title;
                    itemButton.interactable = ! chapter.hided;
                    topper.SetActive(chapter.hided);
                    
					desc.color = chapter.hided ? Color.gray : Color.white;
					title.color = chapter.hided ? Color.gray : Color.white;

					setupBG(BG, chapter);

                    // Remembers the page holding the current chapter; the content is later shifted
                    // left by that page's x so the page is in view when the drawer opens.
                    if(index == thisChapter) initialOffset = -page.anchoredPosition.x;
                    // Looks one chapter ahead: when this is the last chapter, the page is marked
                    // as final even if it is full. With 8 chapters the flag is set at index 7, and
                    // no empty page 2 is created.
                    if(_selectStage.PortalToGame.getChapter(index + 1) == null){
                        currentPageEmpty = true;
                    }
                }
                if ( currentPageEmpty ) break;
            }

            RectTransform bullets = GameObject.Find(_inside + "/SelectChapter/Back/Scroll/Bullets").GetComponent<RectTransform>();
            // A break on page p leaves pageNumCounter at p, so p + 1 bullets match the pages
            // built.
            setupBullets(bullets, pageNumCounter+1);

            scroll.refresh();
            // The offset is applied after scroll.refresh and before updateBulletsInfo, so the
            // bullets are updated after the content has moved to the chosen page.
            content.anchoredPosition = new Vector2(initialOffset, content.anchoredPosition.y);
            scroll.updateBulletsInfo();
        }

        /// <summary>
        /// Rebuilds the stage list of the selected chapter in the same paged way as the drawer and
        /// scrolls to the page of the last played stage. A locked chapter starts at page 0, because
        /// lastPlayedStage stays 0.
        /// </summary>
        private void setupSelectStage() {
            GameObject scrollObject = GameObject.Find(_inside + "/Scroll");
            HorizontalScrollSnap scroll = scrollObject.GetComponent<HorizontalScrollSnap>();
            RectTransform scrollRT = scrollObject.GetComponent<RectTransform>();
			
			float width = scrollRT.sizeDelta.x;
            float height = scrollRT.sizeDelta.y;

            int lastPlayedStage = 0;
            if (_selectStage.PortalToGame.getSelectedChapter().isUnlocked) {
                lastPlayedStage = _selectStage.PortalToGame.getLastPlayedStageIndex();
            }

            // RemoveAllChild
            RectTransform content = GameObject.Find(_inside + "/Scroll/Viewport/Content").GetComponent<RectTransform>();
			List<Transform> childs= new List<Transform>();

			foreach(Transform child in content) {
			    childs.Add(child);
			} 

			foreach(Transform child in childs) {
				GameObject.DestroyImmediate(child.gameObject);
			}

            float initialOffset = 0f;

            int pageNumCounter;
            for(pageNumCounter = 0; pageNumCounter < 5; ++pageNumCounter) {
                // Each stage page starts its items 34 units from the page's left edge, unlike the
                // chapter pages, which start at 0.
                _currentPosX = 34;

                RectTransform page = setupPage("StagePage", pageNumCounter, content, width, height);
                bool currentPageEmpty = false;
                for(int i = 0; i < stageCountPerPage; ++i) {
                    int index = i + pageNumCounter * stageCountPerPage;
                    PortalToGame.Stage stage = _selectStage.PortalToGame.getStage(index);
                    // Past the last stage, a go-to-next-chapter item takes the slot, unless this
                    // is the final chapter. If the stages exactly fill a page (for example 4
                    // stages), the item sits alone on a new page.
                    if(stage == null) {
                        setupGoToChapter(page);
                        currentPageEmpty = true;
                        break; 
                    }
                    setupStage(page, stage);
                    if(index == lastPlayedStage) {
                        initialOffset = -page.anchoredPosition.x;
                    }
                }

                if ( currentPageEmpty ) break;
            }

            RectTransform bullets = GameObject.Find(_inside + "/Scroll/Bullets").GetComponent<RectTransform>();
            setupBullets(bullets, pageNumCounter+1);

            scroll.refresh();
            content.anchoredPosition = new Vector2(initialOffset, content.anchoredPosition.y);
            scroll.updateBulletsInfo();
        }

        /// <summary>
        /// Fills the chapter header (title, description, star count), background and
        /// unlock-purchase area, then wires all buttons. Besides the first setup, it runs again
        /// after each selectChapter, so every call must leave the back-handler stack balanced with
        /// selectChapter's pop.
        /// </summary>
        private void setupBasic() {
            if ( ChapterTitle == null ) ChapterTitle = GameObject.Find( _inside + "/ChapterInfo/ChapterTitle" ).GetComponent<Text>();
            if ( ChapterDesc == null ) ChapterDesc = GameObject.Find( _inside + "/ChapterInfo/ChapterDesc" ).GetComponent<Text>();
            if ( UserName == null ) UserName = GameObject.Find(_inside + "/Bottom/UserName").GetComponent<Text>();
            if ( BG == null ) BG = GameObject.Find( _inside + "/BackScreen/BG" ).transform;
            if ( StarCount == null ) StarCount = GameObject.Find( _inside + "/ChapterInfo/StarStatus/StarCount" ).GetComponent<Text>();
            
            PortalToGame.Chapter selectedChapter = _selectStage.PortalToGame.getSelectedChapter();
            ChapterTitle.text = selectedChapter.title;
            ChapterDesc.text = selectedChapter.desc;
            setupSpriteBG(BG, selectedChapter);
            // Shown as current/required stars, for example "12/30".
            StarCount.text = string.Format("{0}/{1}", selectedChapter.currentStarCount, selectedChapter.starCountForClear);
            setupBuyUnlockBtn();

            if ( OptionBtn == null ) OptionBtn = GameObject.Find( _inside + "/ChapterInfo/OptionBtn" );
            if ( BackBtn == null ) BackBtn = GameObject.Find( _inside + "/SelectChapter/Back/BackBtn" );
            if ( SelectChapterBtn == null ) SelectChapterBtn = GameObject.Find( _inside + "/BackBtn");
            if ( ShopBtn == null ) ShopBtn = GameObject.Find(_inside + "/Bottom/ShopBtn");
            if ( CafeBtn == null ) CafeBtn = GameObject.Find( _inside + "/Bottom/CafeBtn" );
            if ( EveryplayBtn == null ) EveryplayBtn = GameObject.Find( _inside + "/Bottom/EveryplayBtn" );
            if ( AchievementBtn == null ) AchievementBtn = GameObject.Find(_inside + "/Bottom/AchievementBtn");
            if ( GPGLoginBtn == null ) GPGLoginBtn = GameObject.Find(_inside + "/Bottom/GPGLoginBtn");

            // The drawer's own back button leaves the screen, and the main back button toggles the
            // drawer.
            ViewHelper.setupButton(BackBtn, back);
            ViewHelper.setupButton(SelectChapterBtn, openChapter);
            ViewHelper.setupButton(ShopBtn, showShop);
            ViewHelper.setupButton(OptionBtn, showOption);
            ViewHelper.setupButton(CafeBtn, showCafe);
            ViewHelper.setupButton(EveryplayBtn, showEveryplay);
            ViewHelper.setupButton(AchievementBtn, showAchievementsUI);
            ViewHelper.setupButton(GPGLoginBtn, showGPGLoginUI);

            // While the drawer is closed, the Android back key toggles it open; selectChapter pops
            // this entry before the next setup pushes it again.
            _platform.InputManager.pushAndroidBackFunc(openChapter);

            setupGPGS();

            // A new NoticeUI is created on every setup; viewUpdate drives whichever one is
            // current.
            _noticeUI = new NoticeUI(_selectStage, _inside);
        }

        void showCafe() {
            SoundManager.Instance().play(SoundManager.Instance().soundClick);
            PlatformManager.showCafe();
        }

        void showEveryplay() {
            SoundManager.Instance().play(SoundManager.Instance().soundClick);
            EveryplayManager.show();
        }

        void showAchievementsUI() {
            SoundManager.Instance().play(SoundManager.Instance().soundClick);
            // The result flag is ignored; the login and achievement buttons are refreshed after
            // the call, whether it succeeds or fails.
            PlatformManager.showAchievement( (success) => {
                setupGPGS();
            } );
        }

        void showGPGLoginUI() {
            SoundManager.Instance().play(SoundManager.Instance().soundClick);
            PlatformManager.login( (success) => {
                setupGPGS();
            }, false );
        }

        /// <summary>
        /// Shows the login button when not authenticated and the achievements button when
        /// authenticated. When signed in, it shows the social user name, saves it and forwards it
        /// to Networks only when it differs from the stored name and is not empty, stores the ID
        /// when there is one, and requests a server auth code.
        /// </summary>
        void setupGPGS() {
            bool enabled = PlatformManager.isAuthenticated();
            if ( GPGLoginBtn != null ) GPGLoginBtn.SetActive( ! enabled );
            if ( AchievementBtn != null ) AchievementBtn.SetActive( enabled );

            if ( ! enabled ) return;

            string userName = PlatformManager.getSocialUserName();
            if ( UserName != null ) {
                UserName.text = userName;
                if ( PlayerData.getGoogleUserName() != userName ) {
                    PlayerData.setGoogleUserName( userName );
                    if ( ! string.IsNullOrEmpty( userName ) ) Networks.Instance().setGoogle( userName );
                }
            }
            
            string id = PlatformManager.getID();
            if ( id != null ) PlayerData.setGoogleID( id );
            PlatformManager.getServerAuthCode( onServerAuthCode );
        }

        /// <summary>
        /// The server auth code callback takes no action with the status or code.
        /// </summary>
        void onServerAuthCode(GooglePlayGames.BasicApi.CommonStatusCodes status, string code) {
        }

        /// <summary>
        /// Fills six UI Image layers named "1" to "6" from the chapter's BGs in reverse order and
        /// disables the unused layers. With BGs [a, b, c], layer 1 shows c, layer 2 shows b, layer
        /// 3 shows a, and layers 4 to 6 are hidden.
        /// </summary>
        void setupBG(Transform BG, PortalToGame.Chapter chapter) {
            for ( int i=0; i<6; ++i ){
                Image layer = BG.Find((i + 1).ToString()).GetComponent<Image>();
                if ( i >= chapter.BGs.Count ) {
                    layer.enabled = false;
                    continue;
                }
                else {
                    layer.enabled = true;
                }

                int reverseIndex = chapter.BGs.Count - i - 1;
                layer.sprite = SpritesHolder.GetSprites()[ "backgrounddata/" + chapter.BGs[ reverseIndex ] ];
            }
        }

        /// <summary>
        /// Same layering and reversal as setupBG, but for SpriteRenderer layers in the world-space
        /// backdrop instead of UI Images.
        /// </summary>
        void setupSpriteBG(Transform BG, PortalToGame.Chapter chapter) {
            for ( int i=0; i<6; ++i ){
                SpriteRenderer layer = BG.Find((i + 1).ToString()).GetComponent<SpriteRenderer>();
                if ( i >= chapter.BGs.Count ) {
                    layer.enabled = false;
                    continue;
                }
                else {
                    layer.enabled = true;
                }

                int reverseIndex = chapter.BGs.Count - i - 1;
                layer.sprite = SpritesHolder.GetSprites()[ "backgrounddata/" + chapter.BGs[ reverseIndex ] ];
            }
        }

        /// <summary>
        /// Shows the buy-unlock button and its description only when isItPossibleToBuyUnlock holds.
        /// The description shows how many stars are still missing and is hidden when none are
        /// missing.
        /// </summary>
        private void setupBuyUnlockBtn() {
            if ( UnlockDescObject == null ) {
                UnlockDescObject = GameObject.Find( _inside + "/ChapterInfo/UnlockDesc" );
            }
            if ( buyUnlockBtnObject == null ) {
                buyUnlockBtnObject = GameObject.Find( _inside + "/ChapterInfo/BuyUnlock" );
            }

            bool visible = isItPossibleToBuyUnlock();

            buyUnlockBtnObject.SetActive(visible);
            UnlockDescObject.SetActive(visible);

            if ( ! visible ) return;

            PortalToGame.Chapter selectedChapter = _selectStage.PortalToGame.getSelectedChapter();

            // For example, a chapter needing 30 stars with 24 collected gives 6 for the
            // description.
            int leftStarCountToUnlock = selectedChapter.starCountForClear - selectedChapter.currentStarCount;
            if ( leftStarCountToUnlock > 0 ) {
                Text desc = UnlockDescObject.transform.Find("Text").GetComponent<Text>();
                desc.text = string.Format(logic.Text.worldUnlockDesc, leftStarCountToUnlock);
            }
            else {
                UnlockDescObject.SetActive(false);
            }

            Button buyUnlockBtn = buyUnlockBtnObject.GetComponent<Button>();

            int currentChapterRequireDiamonds = selectedChapter.costForUnlockNextChapter;
            buyUnlockBtn.interactable = visible;
            Color color = visible ? Color.white : new Color(0.5f, 0.5f, 0.5f, 0.5f);
            buyUnlockBtn.transform.Find("Text").GetComponent<Text>().color = color;
            buyUnlockBtn.transform.Find("Diamonds/Cnt").GetComponent<Text>().color = color;
            buyUnlockBtn.transform.Find("Diamonds/DiamondUnit").GetComponent<Image>().color = color;
            buyUnlockBtn.transform.Find("Diamonds/Cnt").GetComponent<Text>().text = currentChapterRequireDiamonds.ToString();
            RectTransform rectTransform = buyUnlockBtn.GetComponent<RectTransform>();
            // A wider button is used for three-digit costs: a cost of 150 gets the 380-wide
            // button, and 99 gets the 352-wide one.
            if ( currentChapterRequireDiamonds >= 100 ) {
                rectTransform.sizeDelta =  new Vector2( unlockBtnWidthBig, rectTransform.sizeDelta.y );
            }
            else {
                rectTransform.sizeDelta =  new Vector2( unlockBtnWidthSmall, rectTransform.sizeDelta.y );
            }

            // Listeners are cleared first because the button object is cached and this runs on
            // every setup; without that, each rebuild would add another onBuyUnlock call.
            buyUnlockBtn.onClick.RemoveAllListeners();
            buyUnlockBtn.onClick.AddListener( onBuyUnlock );
        }

        /// <summary>
        /// True only when the selected chapter is unlocked and cleared, and the chapter after the
        /// current index exists and is still locked.
        /// </summary>
        private bool isItPossibleToBuyUnlock() {
            PortalToGame.Chapter selectedChapter = _selectStage.PortalToGame.getSelectedChapter();

            if ( ! selectedChapter.isUnlocked ) return false;
            if ( ! selectedChapter.isCleared ) return false;

            int currentChapterIndex = _selectStage.PortalToGame.getCurrentChapterIndex();
            PortalToGame.Chapter nextChapter = _selectStage.PortalToGame.getChapter( currentChapterIndex + 1);

            if ( nextChapter == null || nextChapter.isUnlocked ) return false;

            return true;
        }

        #region SetupScrollView
        /// <summary>
        /// Places an item at the cursor inside a page and advances the cursor by the item width
        /// plus interval, keeping the item's prefab height. From 34 with width 200 and interval 20,
        /// the next item goes at 254.
        /// </summary>
        private void resizeContentAndItem( RectTransform content, RectTransform item, float interval = 0f) {
            item.SetParent (content);
            item.localScale = Vector2.one;
            item.anchoredPosition = new Vector2(_currentPosX, 0);
            _currentPosX += item.sizeDelta.x;          
            _currentPosX += interval;
        }
        /// <summary>
        /// Same placement as resizeContentAndItem, but it also stretches the item to the page's
        /// full height; the chapter drawer uses it.
        /// </summary>
        private void resizeItem(RectTransform content, RectTransform item, float interval = 0f) {
            item.SetParent (content);
            item.localScale = Vector2.one;
            item.anchoredPosition = new Vector2(_currentPosX, 0);
            item.sizeDelta = new Vector2(item.sizeDelta.x, content.rect.height);
            _currentPosX += item.sizeDelta.x;
            _currentPosX += interval;
        }

        /// <summary>
        /// Creates page number currentPage + 1 and widens the scroll content to hold that many
        /// pages, which the bullets and snapping rely on. With a page width of 1000, page index 2
        /// sits at x 2000 and the content becomes 3000 wide.
        /// </summary>
        private RectTransform setupPage(String prefabName, int currentPage, RectTransform contentRT, float eachPageWidth, float eachPageHeight) {
            int pageNum = currentPage + 1;

			GameObject pageObject = GameObject.Instantiate(PrefabsHolder.GetPrefabs()[ prefabName ]);
			pageObject.name = "Page" + pageNum.ToString();

            // resize content for using bullets
            contentRT.sizeDelta = new Vector2(eachPageWidth * pageNum, contentRT.sizeDelta.y);

            RectTransform pageRT = pageObject.GetComponent<RectTransform>();
            pageRT.SetParent (contentRT);
            pageRT.localScale = Vector2.one;
            pageRT.sizeDelta = new Vector2(eachPageWidth, eachPageHeight);
            pageRT.anchoredPosition = new Vector2(eachPageWidth * currentPage, 0);

            return pageRT;
        }

        /// <summary>
        /// Replaces the bullet row with count bullets spaced 40 apart, then shifts the row left by
        /// half its span to centre it. For 3 bullets, they sit at 0, 40 and 80 and the row moves to
        /// -40.
        /// </summary>
        private void setupBullets(RectTransform parent, int count) {
            float interval = 40f;

            List<Transform> childs= new List<Transform>();

			foreach(Transform child in parent) {
			    childs.Add(child);
			} 

			foreach(Transform child in childs) {
				GameObject.DestroyImmediate(child.gameObject);
			}

            for(int i = 0; i < count; ++i) {
                GameObject bulletObject = GameObject.Instantiate(PrefabsHolder.GetPrefabs()[ "PageBullet" ]);
                RectTransform bulletRT = bulletObject.GetComponent<RectTransform>();

                bulletRT.SetParent(parent);
                bulletRT.localScale = Vector2.one;

                float posX = i * interval;
                bulletRT.anchoredPosition = new Vector2(posX, 0);
            }
            parent.anchoredPosition = new Vector2(- (interval * 0.5f) * (count - 1), parent.anchoredPosition.y);
        }
        #endregion

        #region SetupList

        /// <summary>
        /// Yellow tint for a go-to-chapter requirement that is not yet met; met requirements turn
        /// grey instead.
        /// </summary>
        static readonly Color lockColor = new Color(1, 228f / 255f, 0);

        /// <summary>
        /// Instantiates one stage button on a page, 20 units after the previous one. Its number is
        /// shown one-based, its background sprite is chosen by stage type (hard stages override
        /// it), and it shows either a star rating or a distance percentage, plus a target icon and
        /// a lock overlay.
        /// </summary>
        private RectTransform setupStage(RectTransform content, PortalToGame.Stage stage) {
            GameObject stageObject = GameObject.Instantiate(PrefabsHolder.GetPrefabs()[ "StageItem" ]);
            RectTransform stageRT = stageObject.GetComponent<RectTransform>();

            resizeContentAndItem(content ,stageRT, 20);

            Text stageNum = stageRT.Find("StageNumber/Number").GetComponent<Text>();
            stageNum.text = (stage.index+1).ToString();

            // setup play btn.
			Transform stageBtn = stageRT.Find("Back");

            Button btn = stageBtn.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                SoundManager.Instance().play(SoundManager.Instance().soundClick);
                // The stage is captured by the lambda, so each button starts its own stage index.
                startStage(stage.index);

            });

            Image stageBtnImage = stageBtn.GetComponent<Image>();

            String typeString;
            switch ( stage.type ) {
                case "monster":
                    typeString = "stage_bt3";
                    break;
                case "item":
                    typeString = "stage_bt3";
                    break;
                case "coin":
                    typeString = "stage_bt2";
                    break;
                case "time":
                    typeString = "stage_bt1";
                    break;
                default:
                    typeString = "stage_bt1";
                    break;
            }

            if ( stage.isHard ) {
                typeString = "stage_danger";
            }

            stageBtnImage.sprite = SpritesPool.loadSprite( "interfacedata/" + typeString );

			// setup stars.
			Transform stars = stageRT.Find("Stars");
			Image star0 = stars.Find("Star0").GetComponent<Image>();
			Image star1 = stars.Find("Star1").GetComponent<Image>();
			Image star2 = stars.Find("Star2").GetComponent<Image>();
			Image star3 = stars.Find("Star3").GetComponent<Image>();
			Text dist = stars.Find("Dist").GetComponent<Text>();
			
			star0.enabled = false;
			star1.enabled = false;
			star2.enabled = false;
			star3.enabled = false;
			dist.enabled = false;
			
			// Stars appear only for an unlocked stage whose dist has reached Game.maxDistValue;
			// grades 1 to 3 light one matching star, and any other grade shows Star0. Otherwise
			// the progress is floored to a whole percent, so a dist of 456 against a maximum of
			// 1000 shows "45%".
			if (stage.dist == Game.maxDistValue && stage.isUnlocked) {
				switch (stage.bestGrade) {
				case 1:
					star1.enabled = true;
					break;
				case 2:
					star2.enabled = true;
					break;
				case 3:
					star3.enabled = true;
					break;
				default:
					star0.enabled = true;
					break;
				}
			} else {
				dist.enabled = true;
				int distRate = Mathf.FloorToInt (100f * stage.dist / Game.maxDistValue);
				dist.text = distRate.ToString () + "%";
			}

			// setup Target.
			Image stageIconImage = stageRT.Find("Target/Item").GetComponent<Image>();

            Sprite stageIcon = null;
            if ( stage.isHard ) {
                stageIcon = SpritesPool.loadSprite( "interfacedata/skull" );
            }
            else {
                stageIcon = ViewHelper.getEntityIcon( stage.type, stage.targetName, true );
            }
            stageIconImage.sprite = stageIcon;
            if ( stageIcon != null ) {
                // The target image is sized to twice the sprite's own rect, so a 32x32 sprite is
                // drawn at 64x64; with no sprite, the size is left unchanged.
                stageIconImage.GetComponent<RectTransform>().sizeDelta = stageIcon.rect.size * 2;
            }
            
            // setup Lock
			Transform locked = stageRT.Find("Locked");
			locked.gameObject.SetActive(! stage.isUnlocked);
            
            return stageRT;
        }


        /// <summary>
        /// Adds the item that leads to the next chapter after the last stage, or returns null
        /// without creating anything when the selected chapter is the final one. Its label is index
        /// + 2, the next chapter's one-based number.
        /// </summary>
        RectTransform setupGoToChapter(RectTransform content) {
            PortalToGame.Chapter selectedChapter = _selectStage.PortalToGame.getSelectedChapter();
            int totalChapterCount = _selectStage.PortalToGame.getTotalChaptersCount();
            if ( selectedChapter.index + 1 >= totalChapterCount ) return null;

            GameObject goToChapterObject = GameObject.Instantiate(PrefabsHolder.GetPrefabs()[ "StageItemGoToChapter" ]);
            RectTransform goToChapterRT = goToChapterObject.GetComponent<RectTransform>();

            resizeContentAndItem(content, goToChapterRT, 20);
            Text numText = goToChapterRT.Find("GoToChapter/Number").GetComponent<Text>();
            numText.text = (selectedChapter.index+2).ToString();
            
            Transform stageBtn = goToChapterRT.Find("Back");
            Button btn = stageBtn.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(goToNextChapter);


            // There are two requirements, each with its own lock row: the chapter must be cleared,
            // and the required stars must be collected. A met row is greyed and struck through
            // with its bar. The lock overlay disappears only when both are met.
            bool currentChapterCleared = selectedChapter.isCleared;
            bool sufficientStars = selectedChapter.currentStarCount >= selectedChapter.starCountForClear;

            //setup lock #1
            Image lockImage1 = goToChapterRT.Find("Locked/Lock1").GetComponent<Image>();
            Text lockText1 = goToChapterRT.Find("Locked/Lock1Text").GetComponent<Text>();
            Image lockBar1 = goToChapterRT.Find("Locked/Lock1Bar").GetComponent<Image>();

            Color color = currentChapterCleared ? Color.gray * 0.75f : lockColor;

            lockImage1.color = color;
            lockText1.color = color;
            lockBar1.enabled = currentChapterCleared;
            
            //setup lock #2
            Image lockImage2 = goToChapterRT.Find("Locked/Lock2").GetComponent<Image>();
            Image lockMedalImage2 = goToChapterRT.Find("Locked/Lock2Image").GetComponent<Image>();
            Text lockText2 = goToChapterRT.Find("Locked/Lock2Text").GetComponent<Text>();
            Image lockBar2 = goToChapterRT.Find("Locked/Lock2Bar").GetComponent<Image>();

            lockText2.text = string.Format(logic.Text.needStars, selectedChapter.starCountForClear);

            color = sufficientStars ? Color.gray * 0.75f : lockColor;

            lockText2.color = color;
            lockMedalImage2.color = color;
            lockImage2.color = color;
            lockBar2.enabled = sufficientStars;

            bool isLocked = true;
            if ( currentChapterCleared && sufficientStars ) isLocked = false;

            Transform locked = goToChapterRT.Find("Locked");
            locked.gameObject.SetActive(isLocked);
            
            return goToChapterRT;
        }

        #endregion SetupList
        #region Functions

        /// <summary>
        /// Consumes the chapter-result flags set in PortalToGame. When a chapter was just unlocked,
        /// the next chapter becomes the last played one if it exists. Then at most one confirm
        /// popup is raised, with any diamond reward granted first. The flags are reset at the end
        /// so the notice is not repeated on the next setup.
        /// </summary>
        private void showChapterClearPopup(){
            PortalToGame.Chapter selectedChapter = _selectStage.PortalToGame.getSelectedChapter();
            if ( PortalToGame.NeedToShowChapterUnlock ) {
                int unlockedChapterIndex = selectedChapter.index + 1;
                if ( unlockedChapterIndex < _selectStage.PortalToGame.getTotalChaptersCount() ) {
                    PlayerData.setLastPlayedChapterIndex( unlockedChapterIndex );
                }
            }

            if ( PortalToGame.NeedToShowChapterUnlock && PortalToGame.NeedToGiveReward > 0) {
                _selectStage.addDiamonds( PortalToGame.NeedToGiveReward, Platform.AddDiamondsChannel.BYCHAPTERREWARD, 0, selectedChapter.id );
                // Confirming this popup moves straight to the newly unlocked chapter through
                // goToNextChapter.
                _selectStage.PopupController.callIncidentFuncs( Platform.PopupIncident.CONFIRM, 8, goToNextChapter, null);
            }
            else if ( PortalToGame.NeedToShowChapterUnlock ) {
                _selectStage.PopupController.callIncidentFuncs( Platform.PopupIncident.CONFIRM, 6, goToNextChapter, null);
            }
            else if ( PortalToGame.NeedToShowLastChapterClear ) {
                _selectStage.PopupController.callIncidentFuncs( Platform.PopupIncident.CONFIRM, 11, null, null);
            }
            else if ( PortalToGame.NeedToGiveReward > 0) {
                _selectStage.addDiamonds( PortalToGame.NeedToGiveReward, Platform.AddDiamondsChannel.BYCHAPTERREWARD, 0, selectedChapter.id );
                _selectStage.PopupController.callIncidentFuncs( Platform.PopupIncident.CONFIRM, 7, null, null);
            }

            PortalToGame.resetNeededActs();
        }

        private void startStage( int index ){
            SoundManager.Instance().play(SoundManager.Instance().soundPortalGateClick);
            _selectStage.PortalToGame.goToStage( index );
        }

        /// <summary>
        /// Runs once per frame: it consumes the GPG login flag and advances the notice UI.
        /// </summary>
        public override void viewUpdate( float dt ) {
            if ( NeedGPGLoginCheck ) {
                setupGPGS();
                NeedGPGLoginCheck = false;
            }
            if ( _noticeUI != null ) _noticeUI.update(dt);
        }

        /// <summary>
        /// Switches chapters and rebuilds the whole screen. turnOff closes the drawer and pops its
        /// back handler; the next pop removes the handler pushed by setupBasic, which setup(0)
        /// pushes again, so the stack does not grow. Passing 0 skips the first-stage redirect in
        /// setup.
        /// </summary>
        void selectChapter( int index ){
            SoundManager.Instance().play(SoundManager.Instance().soundClick);
            _selectStage.PortalToGame.selectChapter( index );
            turnOff();

            _platform.InputManager.popAndroidBackFunc();
            setup(0);
        }

        /// <summary>
        /// Relies on setupGoToChapter and the unlock popup offering this only when a next chapter
        /// exists; the index passed is the selected chapter's index + 1.
        /// </summary>
        void goToNextChapter() {
            PortalToGame.Chapter currentChapter = _selectStage.PortalToGame.getSelectedChapter();
            selectChapter(currentChapter.index + 1);
        }

        void openChapter(){
            SoundManager.Instance().play(SoundManager.Instance().soundClick);

            if ( _isSelectChapterOn ) turnOff();
            else turnOn();
        }

        /// <summary>
        /// When the cost exceeds the diamonds held, the shortfall is reported, for example a cost
        /// of 120 with 50 held reports 70; otherwise a yes/no confirm calls buyUnlock on yes.
        /// </summary>
        void onBuyUnlock() {
            SoundManager.Instance().play(SoundManager.Instance().soundClick);

            PortalToGame.Chapter selectedChapter = _selectStage.PortalToGame.getSelectedChapter();
            if ( selectedChapter.costForUnlockNextChapter > _platform.getDiamonds() ) {
                int notEnough = selectedChapter.costForUnlockNextChapter - _platform.getDiamonds();
                _platform.PopupController.callIncidentFuncs(Platform.PopupIncident.LACKOFDIAMONDS_CONFIRM, notEnough, null, null);
            }
            else {
                _platform.PopupController.callIncidentFuncs(Platform.PopupIncident.YESNO, 7, buyUnlock, null);
            }
        }

        /// <summary>
        /// Re-checks the conditions at confirm time, since the state may have changed while the
        /// popup was open; after a successful purchase the state machine reloads the screen, which
        /// shows the newly unlocked chapter.
        /// </summary>
        void buyUnlock() {
            if ( ! isItPossibleToBuyUnlock() ) return;

            int currentChapterIndex = _selectStage.PortalToGame.getCurrentChapterIndex();
            PortalToGame.Chapter nextChapter = _selectStage.PortalToGame.getChapter( currentChapterIndex + 1);

            if ( nextChapter == null ) return;

            PortalToGame.Chapter selectedChapter = _selectStage.PortalToGame.getSelectedChapter();
            if (_platform.Shop.buyUnlockChapter(selectedChapter.costForUnlockNextChapter, nextChapter.id)) {
                _selectStage.StateController.transit(SelectStage.State.RELOAD);
            }
        }

        void back() {
            SoundManager.Instance().play(SoundManager.Instance().soundClick);
            _selectStage.StateController.transit(SelectStage.State.END);
        }

        /// <summary>
        /// Returns true, after selecting chapter 0 and starting its first stage, when that stage's
        /// dist has not reached Game.maxDistValue; returns false otherwise, so setup continues
        /// normally.
        /// </summary>
        bool checkAndGoToTheFirstStage() {
        	PortalToGame.Stage currentStage = _selectStage.PortalToGame.getChapter(0).stages[0];
            if( currentStage.dist == Game.maxDistValue ){
                return false;
            }

            _selectStage.PortalToGame.selectChapter( 0 );
            startStage( 0 );
            return true;
        }
        void showShop(){
            SoundManager.Instance().play(SoundManager.Instance().soundVillageChestClick);
            _platform.PopupController.callIncidentFuncs( Platform.PopupIncident.BUYDIAMONDS, 0, null, null );
        }
        void showOption(){
            // Ignored while the chapter drawer is open.
            if ( _isSelectChapterOn ) return;

            SoundManager.Instance().play(SoundManager.Instance().soundClick);
            _platform.PopupController.callIncidentFuncs( Platform.PopupIncident.OPTION, 0, null, null );
        }

        /// <summary>
        /// Closing resets the notice drawer and pops the back handler that turnOn pushed.
        /// </summary>
        void turnOff(){
            if ( _isSelectChapterOn ) {
                _isSelectChapterOn = false;
                _selectChapterAnimator.SetBool( "on", _isSelectChapterOn );
                if ( _noticeUI != null ) _noticeUI.resetDrawer();
                _platform.InputManager.popAndroidBackFunc();
            }
        }
        void turnOn(){
            if ( ! _isSelectChapterOn ) {
                _isSelectChapterOn = true;
                _selectChapterAnimator.SetBool( "on", _isSelectChapterOn );
                // While the drawer is open, the Android back key runs back, which ends the
                // SelectStage state instead of closing the drawer.
                _platform.InputManager.pushAndroidBackFunc(back);
            }
        }
        #endregion

        /// <summary>
        /// Called on setup and from the platform's change notifications; it returns silently when
        /// the label is not in the scene. "N0" adds thousands separators and no decimals, for
        /// example "12,345" in an English culture.
        /// </summary>
        void setVillageCoins(int coins)
        {
            GameObject ctrlObject = GameObject.Find( _inside + "/Bottom/Currency/Coin/Coins" );
            if ( ctrlObject == null) return;
            Text ctrl = ctrlObject.GetComponent<Text>();
            ctrl.text = coins.ToString("N0");
        }
        /// <summary>
        /// Works like setVillageCoins, for the diamond label.
        /// </summary>
        void setDiamonds(int diamonds)
        {
            GameObject ctrlObject = GameObject.Find( _inside + "/Bottom/Currency/Diamond/Diamonds" );
            if ( ctrlObject == null) return;
            Text ctrl = ctrlObject.GetComponent<Text>();
            ctrl.text = diamonds.ToString("N0");
        }
    }
}
