/*
 * Sets up the landscape play area. resetScreen switches the static scene size and position to
 * landscape values, fits the orthographic main camera, places the up and down controls for the
 * chosen hand and applies the saved sound and music options. Handedness, sound and music come from
 * logic.PlayerData; sound reaches effects through the SoundManager singleton, and music goes to
 * the BGMScript on the BGM object. Scene objects are found by name, so the camera, the BGM object
 * and the Interface buttons must exist when these run.
 */
using UnityEngine;

public static class UI {

	/// <summary>
	/// Portrait defaults of 7.2 by 12.8 until resetScreen swaps in landscape values.
	/// </summary>
	public static Vector3 sceneLocalPosition = new Vector3(0, 0, 1);
	public static Vector2 sceneSize = new Vector2(7.2f, 12.8f);

	public static void resetScreen()
	{
		sceneLocalPosition = new Vector3(2.8f, 2.4f, 1);
		sceneSize = new Vector2(12.8f, 7.2f);

		// Let the orthographic camera show exactly the area with 1280 * 720 resolution.
		float ratio = (float)Screen.width / Screen.height;
		// Makes ratio the short side over the long side whatever the orientation: 1920x1080 gives
		// 0.5625 and 1024x768 gives 0.75.
		if (ratio > 1)
			ratio = 1 / ratio;
		float comparingRatio = 720.0f / 1280.0f; // 0.5625f
		// Half-height in world units. At 0.5625 it is 3.6, a view 7.2 tall and 12.8 wide; at 0.75
		// it is 4.8, 9.6 tall and still 12.8 wide on a landscape screen, so taller screens gain
		// vertical room instead of losing the sides.
		float size = (720.0f * ratio) / (comparingRatio) / 200.0f;
		Transform cameraTransform = GameObject.Find("/Main Camera").transform;
		cameraTransform.GetComponent<Camera>().orthographicSize = size;
		
		// Any nonzero value means left-handed, while the sound and music options below count as on
		// only when they are exactly 1.
		bool isLeftHand = logic.PlayerData.getOptionLeftHand() != 0;
		setUpDownBtnPosition(isLeftHand);
		resetSoundAndMusic();
	}

	
	static void resetSoundAndMusic() 
	{
		// set the sound mute setting (global)
		bool sound = logic.PlayerData.getOptionSound() == 1;
		// Sounds already playing follow this at the sound manager's next update.
		SoundManager.Instance().setMute(!sound);
		
		// music option
		bool music = logic.PlayerData.getOptionMusic() == 1;
		
		BGMScript bgm = GameObject.Find("BGM").GetComponent<BGMScript>();
		bgm.setMute(!music);		
	}

	/// <summary>
	/// Anchor min and max are set to the same point, so each button sits at an offset from the
	/// middle of a screen edge; only x changes, and each button keeps its y.
	/// </summary>
	public static void setUpDownBtnPosition(bool isLeftHand)
	{
		RectTransform upBtn = (RectTransform)GameObject.Find("/Interface/UpBtn").transform;
		RectTransform upBtnSub = (RectTransform)GameObject.Find("/Interface/UpBtnSub").transform;
		RectTransform upBtnSpr = (RectTransform)GameObject.Find("/Interface/UpBtnSpr").transform;
		RectTransform downBtn = (RectTransform)GameObject.Find("/Interface/DownBtn").transform;
		RectTransform downBtnSub = (RectTransform)GameObject.Find("/Interface/DownBtnSub").transform;
		RectTransform downBtnSpr = (RectTransform)GameObject.Find("/Interface/DownBtnSpr").transform;
		RectTransform leftSpecialBtn = (RectTransform)GameObject.Find("/Interface/LeftSpecialBtn").transform;
		RectTransform rightSpecialBtn = (RectTransform)GameObject.Find("/Interface/RightSpecialBtn").transform;

		float upBtnPositionX;
		float upBtnSprPositionX;
		float downBtnPositionX;
		float downBtnSprPositionX;
		float leftSpecialBtnPositionX;
		float rightSpecialBtnPositionX;
		Vector2 upBtnAnchor;
		Vector2 downBtnAnchor;
		
		Vector2 sideSpecialLeftAnchor;
		Vector2 sideSpecialRightAnchor;
		// Left-handed puts up on the left edge 3.2 inward and down on the right edge; right-handed
		// mirrors this. Each Sub object shares its button's anchor and offset, and each Spr object
		// sits 0.9 from that edge. The special buttons get the same values either way.
		if (isLeftHand)
		{
			upBtnAnchor = new Vector2(0.0f, 0.5f);
			downBtnAnchor = new Vector2(1.0f, 0.5f);
			sideSpecialLeftAnchor = new Vector2(0.0f, 0.5f);
			sideSpecialRightAnchor = new Vector2(1.0f, 0.5f);
			upBtnPositionX = 3.2f;
			upBtnSprPositionX = 0.9f;
			downBtnPositionX = -3.2f;
			downBtnSprPositionX = -0.9f;
			leftSpecialBtnPositionX = 0.9f;
			rightSpecialBtnPositionX = -0.9f;

		}
		else
		{
			upBtnAnchor = new Vector2(1.0f, 0.5f);
			downBtnAnchor = new Vector2(0.0f, 0.5f);
			sideSpecialLeftAnchor = new Vector2(0.0f, 0.5f);
			sideSpecialRightAnchor = new Vector2(1.0f, 0.5f);
			upBtnPositionX = -3.2f;
			upBtnSprPositionX = -0.9f;
			downBtnPositionX = 3.2f;
			downBtnSprPositionX = 0.9f;
			leftSpecialBtnPositionX = 0.9f;
			rightSpecialBtnPositionX = -0.9f;
		}


		upBtn.anchorMax = upBtnAnchor;
		upBtn.anchorMin = upBtnAnchor;

		upBtnSub.anchorMax = upBtnAnchor;
		upBtnSub.anchorMin = upBtnAnchor;
		
		upBtnSpr.anchorMax = upBtnAnchor;
		upBtnSpr.anchorMin = upBtnAnchor;
		
		downBtn.anchorMax = downBtnAnchor;
		downBtn.anchorMin = downBtnAnchor;
		
		downBtnSub.anchorMax = downBtnAnchor;
		downBtnSub.anchorMin = downBtnAnchor;

		downBtnSpr.anchorMax = downBtnAnchor;
		downBtnSpr.anchorMin = downBtnAnchor;
		
		leftSpecialBtn.anchorMax = sideSpecialLeftAnchor;
		leftSpecialBtn.anchorMin = sideSpecialLeftAnchor;
		
		rightSpecialBtn.anchorMax = sideSpecialRightAnchor;
		rightSpecialBtn.anchorMin = sideSpecialRightAnchor;

		upBtn.anchoredPosition = new Vector2(upBtnPositionX, upBtn.anchoredPosition.y);
		upBtnSub.anchoredPosition = new Vector2(upBtnPositionX, upBtnSub.anchoredPosition.y);
		
		upBtnSpr.anchoredPosition = new Vector2(upBtnSprPositionX, upBtnSpr.anchoredPosition.y);
		
		downBtn.anchoredPosition = new Vector2(downBtnPositionX, downBtn.anchoredPosition.y);
		downBtnSub.anchoredPosition = new Vector2(downBtnPositionX, downBtnSub.anchoredPosition.y);
		
		downBtnSpr.anchoredPosition = new Vector2(downBtnSprPositionX, downBtnSpr.anchoredPosition.y);
		
		leftSpecialBtn.anchoredPosition = new Vector2(leftSpecialBtnPositionX, leftSpecialBtn.anchoredPosition.y);
		
		rightSpecialBtn.anchoredPosition = new Vector2(rightSpecialBtnPositionX, rightSpecialBtn.anchoredPosition.y);
	}
}
