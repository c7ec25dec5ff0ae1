/*
 * Shows the diamond shop list. setup resets the ad-showing state and sets the category to ByCash;
 * the shown code never assigns another category. It fills the fixed ItemFree slot from entry 0 and
 * Item1 onward from the remaining product entries. Each item gets either a cash or a coin buy
 * button, a price label and a click handler. The free entry, marked by an empty id, is gated by a
 * rewarded-ad cooldown; every other entry sends its product id to the shop.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using logic;
using misc;
using LitJson;
using Text = UnityEngine.UI.Text;

namespace view
{
	public class BuyDiamondsPopup : PopupDialog
	{
		private enum Category
		{
			ByCash,
			ByCoins,
		}
		
		/// <summary>
		/// Chooses which product list and which buy button each item uses.
		/// </summary>
		private BuyDiamondsPopup.Category _category;
		
		public BuyDiamondsPopup (ViewParent viewParent, logic.Platform platform)
			: base (viewParent, platform, "/Game/BuyDiamonds", logic.Platform.PopupIncident.BUYDIAMONDS)
		{
		}
		
		protected override bool setup (int arg)
		{
			logic.AdNetworks.Instance().resetAdShowing();
			_category = Category.ByCash;

			Button btn = GameObject.Find (_inside + "/Close").GetComponent<Button> ();
			btn.onClick.RemoveAllListeners ();
			btn.onClick.AddListener (closeAndResetAndroidBack);

			setupDesc ();

			Transform content = GameObject.Find (_inside + "/Scroll/Viewport/Content").transform;
			
			setupItem (content, "ItemFree", 0);
			// Entry 0 is the free slot, so the loop covers indices 1 to Length-1. With 5 entries
			// it fills Item1 to Item4, and each of those objects must exist under Content.
			for (int i = 1; i <= ProductsList.diamonds.Length - 1; i++) {
				setupItem (content, "Item" + i.ToString (), i);
			}

			_platform.InputManager.pushAndroidBackFunc (closeAndResetAndroidBack);
			return true;
		}

		private void closeAndResetAndroidBack ()
		{
			closeWS();
			_platform.InputManager.popAndroidBackFunc ();
		}

		private void setupDesc ()
		{
			Text desc = GameObject.Find (_inside + "/Desc").GetComponent<Text> ();
			desc.text = logic.Text.buyDiamondsDesc;
		}
		
		private void setupItem (Transform content, string objName, int index)
		{
			Transform item = content.Find (objName);
			
			ProductsList.Diamond pdata = null;
			// Both lists are read with the same index, so their entries must line up with the same
			// item slots.
			if (_category == Category.ByCash) {
				pdata = ProductsList.diamonds [index];
			} else {
				pdata = ProductsList.diamondsByCoins [index];
			}
			
			Transform diamonds = item.Find ("Back/Diamonds");
			// Only the x position comes from product data; y keeps the layout's value.
			diamonds.transform.localPosition = new Vector2 (pdata.posx, diamonds.transform.localPosition.y);
			
			Text diamondsTxt = diamonds.Find ("Cnt").GetComponent<Text> ();
			diamondsTxt.text = pdata.diamonds.ToString ("N0");
			
			Transform buyByCash = item.Find ("BuyByCash");
			Transform buyByCoins = item.Find ("BuyByCoins");
			Transform activeBuyObj = null;
			// The free entry always uses the cash button, even in the coins category.
			if (_category == Category.ByCash || pdata.id == string.Empty) {
				buyByCoins.gameObject.SetActive (false);
				buyByCash.gameObject.SetActive (true);
				activeBuyObj = buyByCash;
			} else {
				buyByCash.gameObject.SetActive (false);
				buyByCoins.gameObject.SetActive (true);
				activeBuyObj = buyByCoins;
			}
			
			Text priceTxt = activeBuyObj.Find ("Cnt").GetComponent<Text> ();
			// A zero price reads "FREE!!", but the free entry below overwrites this with "FREE!".
			if (pdata.price == 0) {
				priceTxt.text = "FREE!!";
			} else {
				priceTxt.text = pdata.price.ToString ("N0");
			}

			Button btn = activeBuyObj.GetComponent<Button> ();
			// Items are reused between showings, so old handlers are cleared before rebinding.
			btn.onClick.RemoveAllListeners();

			if (pdata.id == string.Empty) {
				priceTxt.text = "FREE!";

				long nowSec = misc.Helper.GetUtcSec ();
				// Cooldown check: with the ad last shown at 1000 s and a 300 s wait, the limit is
				// 1300. At 1200 the button stays disabled; from 1300 on it is enabled, because the
				// test is strictly greater.
				long limitSec = PlayerData.getRewardedAdLastShownTime () + Common.secWaitingTimeForRewardedAd;
				if (limitSec > nowSec) {
					setInteractable(btn, false);
				}else{
					setInteractable(btn, true);
					// The lambda captures the button so buyFree can disable it at once.
					btn.onClick.AddListener(() => {buyFree(btn);});
				}
			}else{
				// pdata is captured per item, so each button sends its own product id.
				btn.onClick.AddListener(() => {buyRequest(pdata.id);});
			}
		}

		private void buyFree(Button btn)
		{
			// Disabled before asking the shop so repeated taps are ignored; only a later setup can
			// enable it again.
			setInteractable(btn, false);
			
			_platform.Shop.buyFreeDiamonds ();
			SoundManager.Instance().play(SoundManager.Instance().soundClickFreeDiamond);
		}

		private void setInteractable(Button btn, bool interactable)
		{
			btn.interactable = interactable;

			// Each buy button needs a child named Currency with an Image, which is greyed out
			// along with the button.
			Image gray = btn.gameObject.transform.Find ("Currency").GetComponent<Image>();
			gray.color = interactable ? Color.white : Color.gray;
		}

		private void buyRequest(string id)
		{
			// For cash the click sound plays before the purchase; for coins a sound plays only
			// when the shop reports success.
			if (_category == Category.ByCash) {
				SoundManager.Instance().play(SoundManager.Instance().soundClickDiamond);
				if (_platform.Shop.buyDiamonds(id)) {
				}
			} else {
				if (_platform.Shop.buyDiamondsByCoins(id)) {
					SoundManager.Instance().play(SoundManager.Instance().soundBuyCoins);
				}
			}
		}
	}
}
