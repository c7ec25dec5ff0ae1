/*
 * Shows the current notice in a slide-out drawer on the stage select screen. The scene objects are
 * looked up once, kept in static fields and shared by every instance. Each instance reads the
 * notice from SelectStage.Notice, lays out the drawer by notice type and text length, and shows
 * one confirm button variant. While no notice is loaded, update calls setup. Confirming or expiry
 * reloads the detail and refreshes the alert badge and the confirm button, and the animator's on
 * bool records whether the drawer is open.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using logic;
using misc;
using Text = UnityEngine.UI.Text;

namespace view
{
    public class NoticeUI
    {
        /// <summary>
        /// Each static is found only while it is still null, so a later instance built with a
        /// different inside path reuses the objects found first.
        /// </summary>
        static GameObject NoticeBtn;
        static GameObject IconFrameBtn;
        static GameObject Info;
        static GameObject Confirm;
        static GameObject ConfirmDia;
        static GameObject ConfirmCoin;
        static GameObject ConfirmBoost_SH;
        static GameObject ConfirmBoost_DC;
        static GameObject ConfirmEventStage;

        /// <summary>
        /// The confirm button variant chosen by setupByType; it stays null until a notice is laid
        /// out, and setupBtn checks for that.
        /// </summary>
        private GameObject _confirmBtn;
        private SelectStage _selectStage;
        private Animator _animator;
        private logic.Notice.Detail _detail;
        private float _elapsedSecForNotice = 1f;

        #region Constructor, Setup, Update
        /// <summary>
        /// Notice is declared further down but is static like the other cached objects. With
        /// _detail null, setupBtn leaves the drawer button disabled and hides its alert badge until
        /// setup loads a notice.
        /// </summary>
        public NoticeUI(SelectStage selectStage, string inside) {
            if (Notice == null)
                Notice = GameObject.Find(inside + "/ChapterInfo/Notice");

            if (NoticeBtn == null)
                NoticeBtn = GameObject.Find(inside + "/ChapterInfo/NoticeBtn");

            if (IconFrameBtn == null)
                IconFrameBtn = GameObject.Find(inside + "/ChapterInfo/Notice/IconFrameBtn");

            if (Info == null)
                Info = GameObject.Find(inside + "/ChapterInfo/Notice/Info");

            if (Confirm == null)
                Confirm = GameObject.Find(inside + "/ChapterInfo/Notice/Confirms/Confirm");

            if (ConfirmDia == null)
                ConfirmDia = GameObject.Find(inside + "/ChapterInfo/Notice/Confirms/ConfirmDia");

            if (ConfirmCoin == null)
                ConfirmCoin = GameObject.Find(inside + "/ChapterInfo/Notice/Confirms/ConfirmCoin");

            if (ConfirmBoost_DC == null)
                ConfirmBoost_DC = GameObject.Find(inside + "/ChapterInfo/Notice/Confirms/ConfirmBoost_DC");

            if (ConfirmBoost_SH == null)
                ConfirmBoost_SH = GameObject.Find(inside + "/ChapterInfo/Notice/Confirms/ConfirmBoost_SH");

            if (ConfirmEventStage == null)
                ConfirmEventStage = GameObject.Find(inside + "/ChapterInfo/Notice/Confirms/ConfirmEventStage");

            ViewHelper.setupButton(NoticeBtn, toggleDrawer);
            ViewHelper.setupButton(IconFrameBtn, closeDrawer);
            NoticeBtn.GetComponent<Button>().interactable = false;
            _detail = null;
            _selectStage = selectStage;
            _animator = Notice.GetComponent<Animator>();
            setupBtn();
        }

        /// <summary>
        /// With no notice, the view stays empty; an expired notice is closed instead of shown.
        /// Otherwise it lays out by type, sizes by text, refreshes the buttons and fills the text
        /// and icon. If the detail's icon does not load, the letter sprite is used.
        /// </summary>
        public void setup() {
            _detail = _selectStage.Notice.getDetail();

            if (_detail == null)
                return;

            if (_selectStage.Notice.checkExpired()) {
                closeAndReset();
                return;
            }

            setupByType();
            setupByText();
            setupBtn();
            Notice.transform.Find("Text").GetComponent<Text>().text = _detail.text;
            Image iconFrameBtnImage = Notice.transform.Find("IconFrameBtn/Image").GetComponent<Image>();
            Sprite iconSprite = SpritesPool.loadSprite(_detail.icon);
            Debug.Log(_detail.icon);
            if (iconSprite == null) iconSprite = SpritesPool.loadSprite("interfacedata/notice_letter");
            iconFrameBtnImage.sprite = iconSprite;
            iconFrameBtnImage.SetNativeSize();

            // A notice not yet marked shown opens the drawer by itself. Event-stage notices store
            // isShown only once confCount reaches limit, so until then the drawer opens again on
            // later setups, with no alert sound. Other types play the alert and are marked shown
            // at once.
            if (!_detail.isShown) {
                openDrawer();
                if ( _detail.type == (int)logic.Notice.NoticeType.EVENT_STAGE) {
                    if ( _detail.confCount >= _detail.limit )
                        PlayerData.setNoticeValue(_detail.timestamp, "isShown", 1);
                } else {
                    SoundManager.Instance().play(SoundManager.Instance().soundNoticeAlert);
                    PlayerData.setNoticeValue(_detail.timestamp, "isShown", 1);
                }
            }
        }

        private static GameObject Notice = null;

        /// <summary>
        /// The counter starts at 1 and is never reset, so the one-second gate passes from the first
        /// call. From then on, setup runs on every update while no notice is loaded.
        /// </summary>
        public void update(float dt) {
            _elapsedSecForNotice += dt;
            if (_elapsedSecForNotice < 1f)
                return;

            if (_detail == null)
                setup();
        }
        #endregion

        #region Setup Views
        /// <summary>
        /// Every flag starts false, so the SetActive calls below hide all variants but the one
        /// chosen. REWARD_BOOST picks a variant by rewardItem and falls back to the plain Confirm
        /// button for other items. Unknown types also use Confirm.
        /// </summary>
        private void setupByType() {
            if (_detail == null)
                return;

            bool info = false;
            bool confirm = false;
            bool confirmDia = false;
            bool confirmCoin = false;
            bool confirmBoost_DC = false;
            bool confirmBoost_SH = false;
            bool confirmEventStage = false;

            RectTransform line = Notice.transform.Find("Line").GetComponent<RectTransform>();

            string confirmBtnText = "";
            switch ((logic.Notice.NoticeType)_detail.type) {
                case logic.Notice.NoticeType.REWARD_DIA:
                    // Reward types put the divider line at y 116; event stages use 164, leaving
                    // room for the info block.
                    line.anchoredPosition = new Vector2(line.anchoredPosition.x, 116f);
                    confirmDia = true;
                    _confirmBtn = ConfirmDia;
                    confirmBtnText = logic.Text.noticeReward_Dia;
                    break;

                case logic.Notice.NoticeType.REWARD_COIN:
                    line.anchoredPosition = new Vector2(line.anchoredPosition.x, 116f);
                    confirmCoin = true;
                    _confirmBtn = ConfirmCoin;
                    confirmBtnText = logic.Text.noticeReward_Coin;
                    break;

                case logic.Notice.NoticeType.REWARD_BOOST:

                    line.anchoredPosition = new Vector2(line.anchoredPosition.x, 116f);
                    switch (_detail.rewardItem) {
                        case "boostDoubleCoins":
                            confirmBoost_DC = true;
                            _confirmBtn = ConfirmBoost_DC;
                            confirmBtnText = logic.Text.noticeReward_Boost_DC;
                            break;
                        case "boostShield":
                            confirmBoost_SH = true;
                            _confirmBtn = ConfirmBoost_SH;
                            confirmBtnText = logic.Text.noticeReward_Boost_SH;
                            break;
                        default:
                            confirm = true;
                            _confirmBtn = Confirm;
                            confirmBtnText = logic.Text.noticeReward_Confirm;
                            break;
                    }
                    break;

                case logic.Notice.NoticeType.EVENT_STAGE:
                    line.anchoredPosition = new Vector2(line.anchoredPosition.x, 164f);
                    info = true;
                    confirmEventStage = true;
                    _confirmBtn = ConfirmEventStage;
                    confirmBtnText = logic.Text.noticeReward_EventStage;
                    // Activates Info and ConfirmEventStage directly as well; the flags set just
                    // above keep them active through the SetActive calls that follow.
                    setupEventStageInfo();
                    break;

                case logic.Notice.NoticeType.NOREWARD:
                default:
                    confirm = true;
                    _confirmBtn = Confirm;
                    confirmBtnText = logic.Text.noticeReward_Confirm;
                    break;
            }

            Info.SetActive(info);
            Confirm.SetActive(confirm);
            ConfirmCoin.SetActive(confirmCoin);
            ConfirmDia.SetActive(confirmDia);
            ConfirmBoost_DC.SetActive(confirmBoost_DC);
            ConfirmBoost_SH.SetActive(confirmBoost_SH);
            ConfirmEventStage.SetActive(confirmEventStage);



            ViewHelper.setupButton(_confirmBtn, this.confirm);
            // string.Format fills the chosen label with the reward count in N0 form, so 1500
            // appears as 1,500 in an English culture.
            _confirmBtn.transform.Find("Text").GetComponent<Text>().text = string.Format(confirmBtnText, _detail.rewardCount.ToString("N0"));

        }

        private void setupByText() {
            if (_detail == null)
                return;

            // The line count is clamped to 1 to 12, and the height grows 42 for each line after
            // the first. Example: a three-line non-event notice gives 182 + 42 * 2 = 266; event
            // stages start from 370.
            int lines = Mathf.Clamp(_detail.text.Split(new[] { '\n' }).Length, 1, 12);
            float defaultHeight = 182f;
            if (_detail.type == (int)logic.Notice.NoticeType.EVENT_STAGE) defaultHeight = 370f;
            float height = defaultHeight + (21f * 2) * (lines - 1);
            var rect = Notice.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
        }

        /// <summary>
        /// With no notice, the drawer button is disabled and the badge hidden. Otherwise the button
        /// is enabled and confirming is allowed only for an unconfirmed notice whose event-stage
        /// count, if it has one, is below its limit. That flag drives the badge, the confirm
        /// button's interactable state and its alpha, 1 or 0.25.
        /// </summary>
        private void setupBtn() {
            Button btn = NoticeBtn.GetComponent<Button>();
            GameObject notiAlert = NoticeBtn.transform.Find("Noti").gameObject;

            if (_detail == null) {
                notiAlert.SetActive(false);
                btn.interactable = false;
                return;
            }

            bool canConfirm = !_detail.isConfirmed;
            if ( _detail.type == (int)logic.Notice.NoticeType.EVENT_STAGE && _detail.confCount >= _detail.limit) {
                canConfirm = false;
            }
            btn.interactable = true;
            notiAlert.SetActive(canConfirm);
            if (_confirmBtn != null) {
                _confirmBtn.GetComponent<Button>().interactable = canConfirm;
                _confirmBtn.GetComponent<CanvasGroup>().alpha = canConfirm ? 1f : 0.25f;
            }
        }

        /// <summary>
        /// Grade comes from the stored BestGrade of the event stage; 1 to 3 pick that many stars,
        /// and any other value shows star0.
        /// </summary>
        private void setupEventStageInfo() {
            Info.SetActive(true);
            ConfirmEventStage.SetActive(true);
            Image image = ConfirmEventStage.transform.Find("Image").GetComponent<Image>();
            Image stars = ConfirmEventStage.transform.Find("Stars").GetComponent<Image>();
            Text time = Info.transform.Find("EventStage/Time/Text").GetComponent<Text>();
            Image unit = Info.transform.Find("EventStage/Reward/Unit").GetComponent<Image>();
            Text count = Info.transform.Find("EventStage/Reward/Count").GetComponent<Text>();
            Text limit = Info.transform.Find("EventStage/Limit/Text").GetComponent<Text>();

            Sprite icon = ViewHelper.getEntityIcon(_detail.eventStageTargetType, _detail.eventStageTargetName, true);
            image.sprite = icon;
            if (icon != null)
                image.SetNativeSize();

            int grade = PlayerData.getStageValue(PortalToGame.EventChapterID, _detail.eventStageID, "BestGrade");
            Sprite gradeSprite = null;
            switch (grade) {
                case 1: gradeSprite = SpritesPool.loadSprite("interfacedata/star1"); break;
                case 2: gradeSprite = SpritesPool.loadSprite("interfacedata/star2"); break;
                case 3: gradeSprite = SpritesPool.loadSprite("interfacedata/star3"); break;
                default: gradeSprite = SpritesPool.loadSprite("interfacedata/star0"); break;
            }
            stars.sprite = gradeSprite;

            time.text = _detail.periodText;

            Sprite unitSprite = null;
            // Only diamond and coin have unit sprites; for any other item the sprite is null and
            // the native-size step is skipped.
            switch (_detail.rewardItem) {
                case "diamond":
                    unitSprite = SpritesPool.loadSprite("interfacedata/diamondunit");
                    break;
                case "coin":
                    unitSprite = SpritesPool.loadSprite("interfacedata/coinunit");
                    break;
            }
            unit.sprite = unitSprite;
            if (unit.sprite != null) unit.SetNativeSize();
            count.text = string.Format(logic.Text.count, _detail.rewardCount.ToString("N0"));

            limit.text = string.Format(logic.Text.eventStageLimit, _detail.confCount.ToString("N0"), _detail.limit.ToString("N0"));
        }

        /// <summary>
        /// Closes through the reset trigger instead of act, and plays no slide sound.
        /// </summary>
        public void resetDrawer() {
            _animator.SetBool("on", false);
            _animator.SetTrigger("reset");
        }
        #endregion

        #region Methods
        /// <summary>
        /// After confirming, closeAndReset reloads the detail, so the buttons reflect whatever
        /// getDetail returns next.
        /// </summary>
        private void confirm() {
            SoundManager.Instance().play(SoundManager.Instance().soundClick);

            _selectStage.Notice.confirm();
            closeAndReset();
        }

        private void toggleDrawer() {
            SoundManager.Instance().play(SoundManager.Instance().soundClick);

            // The animator's on bool serves as the drawer's open state, so open and closed are not
            // tracked twice.
            bool isOn = _animator.GetBool("on");
            if (isOn)
                closeDrawer();
            else
                openDrawer();
        }

        private void closeDrawer() {
            bool isOn = _animator.GetBool("on");
            // Returns early when already closed, so the slide-out sound plays only on a real
            // change.
            if (!isOn)
                return;

            _animator.SetBool("on", false);
            _animator.SetTrigger("act");
            SoundManager.Instance().play(SoundManager.Instance().soundNoticeSlideOut);
        }

        private void openDrawer() {
            bool isOn = _animator.GetBool("on");
            // Returns early when already open, so the slide-in sound plays only on a real change.
            if (isOn)
                return;

            _animator.SetBool("on", true);
            _animator.SetTrigger("act");
            SoundManager.Instance().play(SoundManager.Instance().soundNoticeSlideIn);
        }

        private void checkExpired() {
            if (_detail == null)
                return;

            if (_selectStage.Notice.checkExpired())
                closeAndReset();
        }

        /// <summary>
        /// Reloads the detail instead of clearing it, so setupBtn shows the next notice or disables
        /// the button when getDetail returns null. Layout is not redone here; setupByType and
        /// setupByText run only from setup.
        /// </summary>
        private void closeAndReset() {
            _detail = _selectStage.Notice.getDetail();

            setupBtn();
            closeDrawer();
        }
        #endregion
    }
}
