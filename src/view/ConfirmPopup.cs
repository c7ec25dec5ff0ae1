/*
 * Shows a single-message confirmation popup. setup takes a Type index, picks the matching message
 * from logic.Text.confirmPopup, plays an error or success sound for the type's group, and wires
 * Close and Ok to close the popup. setCallback can replace the Ok handler so that it closes and
 * then runs an action. setText can replace the message with a custom string. The Android back
 * handler is pushed in setup and popped on close.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace view
{
	public class ConfirmPopup : PopupDialog
	{
		public enum Type {
			NONE,
			NONEED,
			NONEEDTOBUYHEART,
			NONEEDTOBUYBOOST,
			FAILTOSHOWREWARDEDAD,
			DIAMONDSSHOPINAVAILABLE,
			CHAPTERUNLOCKED,
			DIAMONDREWARDED,
			CHAPTERUNLOCKED_N_DIAMONDREWARDED,
			SHORTOFCOINS,
			SUCCESSTOBUYDIAMONDS,
			ENDOFCHAPTER,
			GOOD,
			/// <summary>
			/// COUNT is not a message; it marks the end of the valid range checked in setup.
			/// </summary>
			COUNT
		};

		public ConfirmPopup (ViewParent viewParent, logic.Platform platform)
			: base (viewParent, platform, "/Game/Confirm", logic.Platform.PopupIncident.CONFIRM)
		{
		}

		protected override bool setup (int type)
		{
			Button btn = GameObject.Find (_inside + "/Close").GetComponent<Button> ();
			btn.onClick.RemoveAllListeners ();
			btn.onClick.AddListener (closeAndResetAndroidBack);
			
			//Ok
			btn = GameObject.Find (_inside + "/Ok").GetComponent<Button> ();
			btn.onClick.RemoveAllListeners ();
			btn.onClick.AddListener (closeAndResetAndroidBack);
			
			// Types at or above COUNT fall back to index 0, so logic.Text.confirmPopup needs an
			// entry for each value below COUNT.
			if (type >= (int)Type.COUNT) {
				type = 0;
			}
			Text desc = GameObject.Find (_inside + "/Desc").GetComponent<Text> ();
			desc.text = logic.Text.confirmPopup [type];

			// Error types play the error sound and unlock, reward, end-of-chapter and GOOD types
			// play the star sound; SUCCESSTOBUYDIAMONDS plays nothing.
			if(type == (int)Type.NONEED ||
			   type == (int)Type.NONEEDTOBUYHEART ||
			   type == (int)Type.NONEEDTOBUYBOOST ||
			   type == (int)Type.FAILTOSHOWREWARDEDAD ||
			   type == (int)Type.DIAMONDSSHOPINAVAILABLE ||
			   type == (int)Type.SHORTOFCOINS) {
				SoundManager.Instance().play(SoundManager.Instance().soundError);
			}else if(type == (int)Type.CHAPTERUNLOCKED ||
			         type == (int)Type.CHAPTERUNLOCKED_N_DIAMONDREWARDED ||
			         type == (int)Type.DIAMONDREWARDED ||
			         type == (int)Type.ENDOFCHAPTER ||
			         type == (int)Type.GOOD) {
				SoundManager.Instance().play(SoundManager.Instance().soundUICompleteStar);
			}else if(type == (int)Type.SUCCESSTOBUYDIAMONDS) {
			}
			
			_platform.InputManager.pushAndroidBackFunc (closeAndResetAndroidBack);
			return true;
		}

		protected override bool setCallback (logic.VoidFunc func)
		{
			// A null action keeps the plain close handler set in setup.
			if (func == null) {
				return true;
			}

			Button btn = GameObject.Find (_inside + "/Ok").GetComponent<Button> ();
			btn.onClick.RemoveAllListeners ();
			// The popup closes and its back handler is popped before the action runs.
			btn.onClick.AddListener (delegate() {
				closeAndResetAndroidBack ();
				func ();
			});
			return true;
		}

		protected override void setText (string str)
		{
			// A null or empty string keeps the message chosen in setup.
			if (string.IsNullOrEmpty (str)) {
				return;
			}
			Text desc = GameObject.Find (_inside + "/Desc").GetComponent<Text> ();
			desc.text = str;
		}

		private void closeAndResetAndroidBack ()
		{
			closeWS ();

			_platform.InputManager.popAndroidBackFunc ();
		}
	}
}
