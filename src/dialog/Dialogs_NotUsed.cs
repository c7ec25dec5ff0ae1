/*
 * Pauses play behind an animated options panel and runs its toggles and buttons, finding
 * everything by scene path. A single lazily created instance wires the close, resume, restart,
 * exit and hidden buttons once. showOption opens the panel, pauses the game and loads the saved
 * sound, music and left-hand values into the toggles, and only then attaches their change
 * handlers. Each toggle change saves its value, applies it and reports it to analytics. hideOption
 * closes the panel, releases the UI lock taken on open, and resumes play unless restart or exit
 * has already taken over.
 */
using UnityEngine;
using UnityEngine.UI;
using logic;
using view;
using Text = UnityEngine.UI.Text;


namespace dialog {
  class Dialogs_NotUsed
  {
    Transform _optionTransform;
    Text _debugText;
    /// <summary>
    /// True from a successful open until a hide in the Idle state; it keeps UIController use and
    /// release paired.
    /// </summary>
    bool _isShowing;
    SelectStagePopup _selectStagePopup;

    // to show buttons depends on level - basic or on village
    GameObject _villageBtns;

    GameObject _stageBtns;

    int _secretBtnCnt ; // for unlock all

    /// <summary>
    /// All lookups are by absolute scene path, so this must first run while the Game/Option
    /// hierarchy exists. Clearing runtime listeners first leaves each button with exactly one
    /// handler.
    /// </summary>
    Dialogs_NotUsed()
    {
      _optionTransform = GameObject.Find("Game/Option").transform;
      _stageBtns = _optionTransform.Find("Option/StageBtns").gameObject;
      _villageBtns = _optionTransform.Find("Option/VillageBtns").gameObject;

      _stageBtns.SetActive(true);
      _villageBtns.SetActive(false);

      Button button = GameObject.Find("Game/Option/Option/Close").GetComponent<Button>();
      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => { onOptionCloseClick(); });

      button = _stageBtns.transform.Find("Exit").GetComponent<Button>();
      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => { onOptionExitClick(); });

      button = _stageBtns.transform.Find("Restart").GetComponent<Button>();
      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => { onOptionRestartClick(); });
      // Resume shares the close handler, so it plays the click and resumes the game.
      button = _stageBtns.transform.Find("Resume").GetComponent<Button>();
      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => { onOptionCloseClick(); });


      button = GameObject.Find("Game/Option/Option/SecretBtn").GetComponent<Button>();
      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => { secretBtnClick(); });

      _debugText = _optionTransform.Find("Option/Debug").GetComponent<Text>();
      _debugText.text = string.Empty;
      _isShowing = false;
    }

    static Dialogs_NotUsed instance = null;

    public void releaseGameObjects()
    {

      //HINT there is no need to release this transfrom - but dummy call is awesome :)
      _optionTransform.localPosition = new Vector3(0.0f, 15.0f, 1.0f);
    }

    /// <summary>
    /// Calling this while the panel is open, or outside its Off state, hides it instead, so one
    /// button can toggle the panel. needVillageBtns is always true here, so the village buttons are
    /// the ones shown.
    /// </summary>
    public void showOption(Platform platform, SelectStagePopup selectStagePopup)
    {
      _selectStagePopup = null;

      bool needVillageBtns = true;
      bool needToResume = true;

      if (ManagerScript.This.isResumingNow())
        return;

      Animator animator = _optionTransform.GetComponent<Animator>();
      if (animator.GetCurrentAnimatorStateInfo(0).IsName("Off") && !_isShowing)
      {
        UIController.Instance().use();
        _isShowing = true;
        animator.SetBool("show", true);
        ManagerScript.This.pauseGame();

        _secretBtnCnt = 0;
        setupToggles();
        setupToggleListeners();
        setupBottomBtns(needVillageBtns);

        _selectStagePopup = selectStagePopup;
      }
      else if (needToResume)
      {
        hideOption(true);
      }
    }

    /// <summary>
    /// Does nothing unless the animator is in Idle, so a call made mid-animation is dropped.
    /// </summary>
    public void hideOption(bool needToResume = true)
    {
      Animator animator = _optionTransform.GetComponent<Animator>();
      if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
      {
        if (_isShowing)
        {
          UIController.Instance().release();
        }

        _isShowing = false;
        animator.SetBool("show", false);
        if (needToResume)
          ManagerScript.This.resumeGame();
      }
    }

    /// <summary>
    /// Listeners are removed before isOn is set so that loading saved values does not fire the
    /// handlers, which would play a click, save again and send analytics. Left hand counts any
    /// nonzero value as on, while sound and music are on only for exactly 1.
    /// </summary>
    void setupToggles()
    {
      bool leftHandOn = PlayerData.getOptionLeftHand() != 0;
      Toggle toggle = _optionTransform.Find("Option/LeftHand/Toggle").GetComponent<Toggle>();
      toggle.onValueChanged.RemoveAllListeners();
      toggle.isOn = leftHandOn ;
      UI.setUpDownBtnPosition(leftHandOn);

      bool soundOn = PlayerData.getOptionSound() == 1;
      toggle = _optionTransform.Find("Option/Sound/Toggle").GetComponent<Toggle>();
      toggle.onValueChanged.RemoveAllListeners();
      toggle.isOn = soundOn;
      SoundManager.Instance().setMute(!soundOn);

      bool musicOn = PlayerData.getOptionMusic() == 1;
      toggle = _optionTransform.Find("Option/Music/Toggle").GetComponent<Toggle>();
      toggle.onValueChanged.RemoveAllListeners();
      toggle.isOn = musicOn;
      BGMScript bgm = GameObject.Find("BGM").GetComponent<BGMScript>();
      bgm.setMute(!musicOn);


    }

    void setupToggleListeners()
    {
      Toggle toggle = _optionTransform.Find("Option/LeftHand/Toggle").GetComponent<Toggle>();
      toggle.onValueChanged.RemoveAllListeners();
      toggle.onValueChanged.AddListener((value) => { onLeftHandToggled(value); });

      toggle = _optionTransform.Find("Option/Music/Toggle").GetComponent<Toggle>();
      toggle.onValueChanged.RemoveAllListeners();
      toggle.onValueChanged.AddListener((value) => { onMusicToggled(value); });

      toggle = _optionTransform.Find("Option/Sound/Toggle").GetComponent<Toggle>();
      toggle.onValueChanged.RemoveAllListeners();
      toggle.onValueChanged.AddListener((value) => { onSoundToggled(value); });
    }

    void setupBottomBtns(bool needVillageBtns)
    {
      _stageBtns.SetActive(!needVillageBtns);//still got 1 btn !
      _villageBtns.SetActive(needVillageBtns);
    }

    /// <summary>
    /// After the increment the count is at least 1, so the first click already sets all three flags
    /// and turns the button red.
    /// </summary>
    void secretBtnClick()
    {
      _secretBtnCnt++;

      if (_secretBtnCnt < 1) return;

      Settings.unlockAll = true;
      Settings.changeHero = true;
      Settings.infiniteRefillHearts = true;

      Image secretBtnImage = GameObject.Find("Game/Option/Option/SecretBtn").GetComponent<Image>();
      secretBtnImage.color = Color.red;
    }

    void onOptionCloseClick()
    {
      SoundManager.Instance().play(SoundManager.Instance().soundClick);
      hideOption(true);
    }

    void onOptionRestartClick()
    {
      SoundManager.Instance().play(SoundManager.Instance().soundClick);
      // The panel closes without resuming only when the manager reports success; on false it stays
      // open and paused.
      if (ManagerScript.This.restartGame())
      {
        hideOption(false);
      }
    }

    void onOptionExitClick()
    {
      SoundManager.Instance().play(SoundManager.Instance().soundClick);
      if (ManagerScript.This.exitGame())
      {
        hideOption(false);
      }
    }

    void onEditModeToggled(bool value)
    {
    }

    void onLeftHandToggled(bool value)
    {
      SoundManager.Instance().play(SoundManager.Instance().soundClick);
      bool isLeftHand = value;
      UI.setUpDownBtnPosition(isLeftHand);
      PlayerData.setOptionLeftHand(isLeftHand ? 1 : 0);
      AnalyticsManager.newDesignEventOptionIsLeft(isLeftHand);
    }

    void onMusicToggled(bool value)
    {
      SoundManager.Instance().play(SoundManager.Instance().soundClick);
      bool musicOn = value;
      PlayerData.setOptionMusic(musicOn ? 1 : 0);
      BGMScript bgm = GameObject.Find("BGM").GetComponent<BGMScript>();
      bgm.setMute(!musicOn);
      AnalyticsManager.newDesignEventOptionMusic(value);
    }

    /// <summary>
    /// Unmuting comes before the click, so switching sound on plays the click and switching it off
    /// is silent.
    /// </summary>
    void onSoundToggled(bool value)
    {
      bool soundOn = value;
      PlayerData.setOptionSound(soundOn ? 1 : 0);
      SoundManager.Instance().setMute(!soundOn);
      SoundManager.Instance().play(SoundManager.Instance().soundClick);
      AnalyticsManager.newDesignEventOptionSound(value);
    }

    //read only
    public static Dialogs_NotUsed Instance()
    {
      if (instance == null)
      {
        instance = new Dialogs_NotUsed();
      }
      return instance;
    }
  }
}
