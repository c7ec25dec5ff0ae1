/*
 * Shows a popup that offers diamonds in exchange for enough coins to cover a coin shortfall. setup
 * takes the shortfall and rounds it up to whole diamonds. It then fills the labels, wires the
 * Close, Cancel and Buy buttons, and pushes an Android back handler. setCallback stores an action
 * for after a purchase. buy spends the diamonds through the shop, closes the popup, pops the back
 * handler and then runs the stored action.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;

namespace view
{
	public class BuyCoinsPopup : PopupDialog
	{
		private int _diamondsNeed;
		/// <summary>
		/// Blocks a second purchase from repeated Buy clicks while the popup is still open; setup
		/// clears it each time the popup is shown.
		/// </summary>
		private bool _alreadyBought;
		private logic.VoidFunc _funcAfterBuy;

		public BuyCoinsPopup (ViewParent viewParent, logic.Platform platform)
			: base (viewParent, platform, "/Game/BuyCoins", logic.Platform.PopupIncident.BUYCOINS)
		{
		}

		protected override bool setup (int deficit)
		{
			_alreadyBought = false;
			_funcAfterBuy = null;

			//Listeners
			Button btn = GameObject.Find (_inside + "/Close").GetComponent<Button> ();
			// The same button objects are reused on every showing, so old listeners are cleared
			// first to stop handlers from stacking up.
			btn.onClick.RemoveAllListeners ();
			btn.onClick.AddListener (closeAndResetAndroidBack);

			btn = GameObject.Find (_inside + "/Cancel").GetComponent<Button> ();
			btn.onClick.RemoveAllListeners ();
			btn.onClick.AddListener (closeAndResetAndroidBack);

			btn = GameObject.Find (_inside + "/Buy").GetComponent<Button> ();
			btn.onClick.RemoveAllListeners ();
			btn.onClick.AddListener (buy);

			// Rounds up so the coins given cover the shortfall: with a shortfall of 250 and 100
			// coins per diamond, Ceiling(2.5) gives 3 diamonds and 300 coins.
			_diamondsNeed = (int)Math.Ceiling ((float)deficit / (float)logic.Common.CoinsFromOneDia);
			int finalCoinCount = _diamondsNeed * logic.Common.CoinsFromOneDia;

			//Desc
			Text desc = GameObject.Find (_inside + "/Desc").GetComponent<Text> ();
			Text coin = GameObject.Find(_inside + "/Coins/Cnt").GetComponent<Text> ();
			Text diamond = GameObject.Find(_inside + "/Diamonds/Cnt").GetComponent<Text> ();
			Text buyButton = GameObject.Find(_inside + "/Buy/Diamonds/Cnt").GetComponent<Text> ();
			
			desc.text = string.Format (logic.Text.buyCoinsDesc, deficit.ToString ("N0"));
			coin.text = finalCoinCount.ToString ("N0");
			diamond.text = buyButton.text = _diamondsNeed.ToString ("N0");

			SoundManager.Instance ().play (SoundManager.Instance ().soundError);

			// This push is matched by the pop in closeAndResetAndroidBack, so every showing must
			// close through that method to keep the back stack balanced.
			_platform.InputManager.pushAndroidBackFunc (closeAndResetAndroidBack);
			return true;
		}

		protected override bool setCallback (logic.VoidFunc func)
		{
			_funcAfterBuy = func;
			return true;
		}

		private void closeAndResetAndroidBack ()
		{
			closeWS();
			_platform.InputManager.popAndroidBackFunc ();
		}

		private void buy ()
		{
			if (_alreadyBought) {
				return;
			}

			// If the shop refuses, the flag stays false and the popup stays open, so the player
			// can try again.
			if (!_platform.Shop.buyCoins (_diamondsNeed)) {
				return;
			}
			_alreadyBought = true;

			closeAndResetAndroidBack ();

			if (_funcAfterBuy != null) {
				_funcAfterBuy ();
			}
		}
	}
}
