/*
 * Runs the boost shop shown between stages. When the stage enters MIDSHOP, the transit callback
 * fills the three item buttons from the game's selected shop list and slides the panel in. If
 * fewer than boostCount items are selected, it goes straight back to running. Tapping an item
 * opens a buy panel. A successful purchase, made directly or retried after a coin-buy success
 * incident, blocks further buying and sets state 10. viewUpdate turns state 10 into the return to
 * RUN once the shop animator is idle, and _isActiveNow pairs each UIController use with one
 * release.
 */
using logic;
using logic.level;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace view
{
    public class InterstageShop
    {
        private logic.Stage _stage;
        private Animator _animator;
        private Animator _buyAnimator;
        /// <summary>
        /// _state and _stateSec form a small timer that viewUpdate reads: 0 when the shop opens, 2
        /// after more than 3 idle seconds, 10 after a purchase and 11 once goToRun has been called.
        /// </summary>
        private int _state;
        private int _stateCount;
        private float _stateSec;
        /// <summary>
        /// True while this view holds the UIController through use(); it is checked before each
        /// release so that use and release stay paired even when goToRun and releaseGameObjects
        /// both run.
        /// </summary>
        private bool _isActiveNow = false;
        /// <summary>
        /// Set by a successful buy and cleared only by setup, so at most one item can be bought per
        /// shop visit.
        /// </summary>
        private bool _alreadyBought = false;
        /// <summary>
        /// One-based slot of the item whose buy panel is open, or 0 when none is open;
        /// callbackBuyCoinsSuccess uses it to retry the purchase.
        /// </summary>
        private int _currentShowingItem = 0;

        /// <summary>
        /// Both animators are found by absolute scene path, so those objects must exist when this
        /// runs. It registers showInterstageShop for the transit into MIDSHOP and
        /// callbackBuyCoinsSuccess for the BUYCOINS_SUCCESS popup incident.
        /// </summary>
        public InterstageShop(logic.Stage stage)
        {
            _stage = stage;
            _animator = GameObject.Find("/Game/InterstageShop").GetComponent<Animator>();
            _buyAnimator = GameObject.Find("/Game/ShopBuy").GetComponent<Animator>();
            _stage.StateController.pushFuncTransit(typeof(logic.Stage.State), logic.Stage.State.MIDSHOP, showInterstageShop);
            _stage.PopupController.pushFuncIncident(typeof(logic.Platform.PopupIncident), logic.Platform.PopupIncident.BUYCOINS_SUCCESS, callbackBuyCoinsSuccess);
        }

        /// <summary>
        /// Hides both panels at once: forceFinish is fired as well as clearing show, so neither
        /// animator waits to play out its closing. The UI lock is released only if this view holds
        /// it.
        /// </summary>
        public void releaseGameObjects()
        {
            if (_isActiveNow)
                UIController.Instance().release();

            _isActiveNow = false;
            _animator.SetBool("show", false);
            _animator.SetTrigger("forceFinish");
            _buyAnimator.SetBool("show", false);
            _buyAnimator.SetTrigger("forceFinish");
        }

        /// <summary>
        /// Acts only while the stage is in MIDSHOP and the shop animator's base layer is in Idle,
        /// so the timers advance only after animations settle. Example: after buy sets state 10,
        /// the first idle frame with dt 0.016 pushes _stateSec past 0.01, the state becomes 11 and
        /// goToRun leaves the shop, so state 10 is handled at most once.
        /// </summary>
        public void viewUpdate(float dt)
        {
            if (_animator == null)
                return;

            if (_stage.StateController.CurrentState != logic.Stage.State.MIDSHOP)
                return;

            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                if (_state == 0)
                {
                    _stateSec += dt;
                    if (_stateSec > 3f)
                    {
                        _state = 2;
                        _stateSec = 0;
                    }
                }
                else if (_state == 10)
                {
                    _stateSec += dt;
                    if (_stateSec > 0.01f)
                    {
                        _state = 11;
                        _stateSec = 0;
                        goToRun();
                    }
                }
            }
        }

        /// <summary>
        /// Go button handler; the state check stops a late click from starting the run again after
        /// the stage has already left MIDSHOP.
        /// </summary>
        void go()
        {
            if (_stage.StateController.CurrentState != logic.Stage.State.MIDSHOP)
                return;

            goToRun();
        }


        /// <summary>
        /// Releases the UI lock, hides both panels, restores the hero's recording, switches the
        /// stage to RUN, starts the hero and resumes the other heroes' recorded play, in that
        /// order.
        /// </summary>
        private void goToRun()
        {
            if (_isActiveNow)
                UIController.Instance().release();

            _isActiveNow = false;
            _animator.SetBool("show", false);
            _buyAnimator.SetBool("show", false);
            _stage.Hero.resumeRecordBeforeRun();
            _stage.StateController.transit(logic.Stage.State.RUN);
            _stage.Hero.run();
            _stage.OtherHeroManager.resumeRecordedPlay();
        }

        /// <summary>
        /// When setup rejects the item list, the shop is skipped and play resumes at once.
        /// Otherwise the timers reset, and any forceFinish left over from releaseGameObjects is
        /// cleared so it cannot cut off the show animation. The UI lock is taken only if not
        /// already held.
        /// </summary>
        private void showInterstageShop()
        {
            if (!setup())
            {
                goToRun();
                return;
            }

            _state = 0;
            _stateSec = 0;

            _animator.ResetTrigger("forceFinish");
            _animator.SetBool("show", true);

            if (!_isActiveNow)
                UIController.Instance().use();

            _isActiveNow = true;
        }

        /// <summary>
        /// i is the one-based slot and indexes list[i - 1]. Listeners are cleared before adding, so
        /// reopening the panel for another item leaves one handler per button, and the Buy lambda
        /// captures this call's i.
        /// </summary>
        private void showBuy(int i)
        {
            if (_alreadyBought)
                return;

            _currentShowingItem = i;

            var btnClose = GameObject.Find("/Game/ShopBuy/ShopBuy/Close").GetComponent<Button>();
            btnClose.onClick.RemoveAllListeners();
            btnClose.onClick.AddListener(closeBuy);
            var btnCancel = GameObject.Find("/Game/ShopBuy/ShopBuy/Cancel").GetComponent<Button>();
            btnCancel.onClick.RemoveAllListeners();
            btnCancel.onClick.AddListener(closeBuy);
            var btnBuy = GameObject.Find("/Game/ShopBuy/ShopBuy/Buy").GetComponent<Button>();
            btnBuy.onClick.RemoveAllListeners();
            btnBuy.onClick.AddListener(() =>
            {
                buy(i);
            });

            var list = _stage.Game.interstageShop.getSelected();
            var item = list[i - 1];
            var titleText = GameObject.Find("/Game/ShopBuy/ShopBuy/Title").GetComponent<Text>();
            var descText = GameObject.Find("/Game/ShopBuy/ShopBuy/Desc").GetComponent<Text>();
            var iconImage = GameObject.Find("/Game/ShopBuy/ShopBuy/IconImage").GetComponent<Image>();
            var priceText = GameObject.Find("/Game/ShopBuy/ShopBuy/Buy/Coins/Cnt").GetComponent<Text>();

            titleText.text = item.nameEng;
            descText.text = item.desc;
            iconImage.sprite = SpritesPool.loadSprite("interfacedata/" + item.icon);
            // N0 adds group separators and no decimals, so 12000 appears as 12,000 in an English
            // culture.
            priceText.text = item.price.ToString("N0");

            _buyAnimator.ResetTrigger("forceFinish");
            _buyAnimator.SetBool("show", true);
            SoundManager.Instance().play(SoundManager.Instance().soundClickBoost);
        }

        private void buy(int i)
        {
            if (_alreadyBought)
                return;

            // The game-side buy takes the zero-based index. When it returns false, nothing changes
            // and the buy panel stays open; on success this only sets state 10, and viewUpdate
            // performs the exit later.
            if (!_stage.Game.interstageShop.buy(i - 1))
                return;

            _alreadyBought = true;
            SoundManager.Instance().play(SoundManager.Instance().soundBuyBoost);
            _state = 10;
            _stateSec = 0;
        }

        /// <summary>
        /// Ignored after a purchase, so the panel stays while the exit to RUN is pending. Otherwise
        /// it clears the open slot so that a later coin-buy success buys nothing.
        /// </summary>
        private void closeBuy()
        {
            if (_alreadyBought)
                return;

            SoundManager.Instance().play(SoundManager.Instance().soundClick);
            _currentShowingItem = 0;
            _buyAnimator.SetBool("show", false);
        }

        /// <summary>
        /// After a coin purchase succeeds, this retries buying the item whose panel is still open;
        /// the incident's arguments are not used.
        /// </summary>
        private void callbackBuyCoinsSuccess(int coins, logic.VoidFunc f, string addstr)
        {
            if (_currentShowingItem == 0)
                return;

            buy(_currentShowingItem);
        }

        /// <summary>
        /// Returns false without touching any button when fewer than boostCount items are selected,
        /// which makes showInterstageShop skip the shop. Otherwise it resets the per-visit purchase
        /// state and rewires the Go button and item slots 1 to 3, each of which reads that entry
        /// from the list.
        /// </summary>
        private bool setup()
        {
            var list = _stage.Game.interstageShop.getSelected();
            if (list.Count < logic.InterstageShop.boostCount)
                return false;

            _alreadyBought = false;
            _currentShowingItem = 0;

            var btnGo = GameObject.Find("/Game/InterstageShop/InterstageShop/Go").GetComponent<Button>();
            btnGo.onClick.RemoveAllListeners();
            btnGo.onClick.AddListener(go);

            setupItemBtn(1);
            setupItemBtn(2);
            setupItemBtn(3);

            // Clearing the panel root's listeners leaves it with no click action.
            var interstageShopClose = GameObject.Find("/Game/InterstageShop/InterstageShop").GetComponent<Button>();
            interstageShopClose.onClick.RemoveAllListeners();

            return true;
        }

        private void setupItemBtn(int i)
        {
            // The path comes from the slot number: slot 2 gives .../Item2, with Name and Coin
            // children. The button is made interactable again on each visit.
            var path = "/Game/InterstageShop/InterstageShop/Item" + i.ToString();
            var btnItem = GameObject.Find(path).GetComponent<Button>();
            var itemName = GameObject.Find(path + "/Name").GetComponent<Text>();
            var itemCoin = GameObject.Find(path + "/Coin").GetComponent<Text>();

            btnItem.onClick.RemoveAllListeners();
            btnItem.onClick.AddListener(() => { showBuy(i); });
            btnItem.interactable = true;

            var list = _stage.Game.interstageShop.getSelected();
            var item = list[i - 1];
            btnItem.image.sprite = SpritesPool.loadSprite("interfacedata/" + item.image);
            itemName.text = item.name;
            itemCoin.text = item.price.ToString("N0");
        }
    }
}
