/*
 * Runs the app's top-level scene flow through intro, opening, stage selection and gameplay. Each
 * scene has a logic object and a view parent, both created on entry and released on exit. Update
 * hands each frame to the current scene. When a scene's state controller reaches a leaving state,
 * the scene is set to NULL, and a coroutine fades the cover in, waits 0.7 seconds, releases the
 * old pair and starts the next one. Gameplay advances the stage in fixed-size steps drawn from
 * frame time, and outside pause, resume, restart and exit calls are routed to whichever pair is
 * current.
 */
using logic;
using scene;
using UnityEngine;
using view;

public class ManagerScript : MonoBehaviour
{
  /// <summary>
  /// Static handle to the running instance, assigned in Start; it is null before that.
  /// </summary>
  public static ManagerScript This = null;

  //Private
  MainMenu _mainMenu;
  OpeningViewParent _openingViewParent;
  Opening _opening;
  SelectStageViewParent _selectStageViewParent;
  SelectStage _selectStage;
  StageViewParent _stageViewParent;
  Stage _stage;
  Game _game;
  /// <summary>
  /// Frame time not yet consumed by fixed stage steps, carried across frames by gameUpdate.
  /// </summary>
  float _remainder;

  public enum Scene
  {
    NULL,
    INTRO,
    OPENING,
    SELECTSTAGE,
    GAME
  };
  /// <summary>
  /// NULL marks a transition in flight: no scene update runs, and pause or resume touch nothing.
  /// </summary>
  Scene _scene;
  public Scene CurrentScene { get { return _scene; } }

  /// <summary>
  /// True from resumeGame until the delayed resume has run, so callers can tell that a resume is
  /// pending.
  /// </summary>
  bool _isResumingNow = false;

  /// <summary>
  /// Sets the static handle before initialize, so code reached from there can already use it.
  /// </summary>
  void Start()
  {
    This = this;

    Application.targetFrameRate = 60;
    initialize();
    introStart();
  }

  /// <summary>
  /// Runs one-time setup of services before the intro begins; sound is loaded and logic objects are
  /// reserved before any scene is built, and login is requested before user info.
  /// </summary>
  void initialize()
  {
    Common.version.resetFromSystem();
    PlayerData.addTotalLaunchCount();
    AnalyticsManager.init();
    AnalyticsData.launchApp();

    UIController.Instance().checkEventSystem();

    UI.resetScreen();

    StoreManager.Instance().initialize();
    AdNetworks.Instance().initialize();

    SoundManager.Instance().loadAll();

    Common.reserveLogicObjects();

    Networks.Instance().login();
    Networks.Instance().getUserInfo();
  }

  void Update()
  {
    // Scene.NULL has no case, so during a transition only the sound update runs.
    switch (_scene)
    {
      case Scene.INTRO: introUpdate(); break;
      case Scene.OPENING: openingUpdate(); break;
      case Scene.SELECTSTAGE: selectStageUpdate(); break;
      case Scene.GAME: gameUpdate(); break;
    }
    SoundManager.Instance().update();
  }

  /// <summary>
  /// Clearing the opposite trigger first stops a FadeOut that has been set but not consumed from
  /// firing after this FadeIn.
  /// </summary>
  void coverOn()
  {
    Animator animator = GameObject.Find("Scenes/Cover").GetComponent<Animator>();
    animator.ResetTrigger("FadeOut");
    animator.SetTrigger("FadeIn");
  }

  void coverOff()
  {
    Animator animator = GameObject.Find("Scenes/Cover").GetComponent<Animator>();
    animator.ResetTrigger("FadeIn");
    animator.SetTrigger("FadeOut");
  }

  /// <summary>
  /// Pauses the logic and view of the current scene; during INTRO or NULL nothing is paused.
  /// </summary>
  public void pauseGame()
  {
    if (_scene == Scene.GAME)
    {
      _stage.pause();
      _stageViewParent.pause();
    }
    else if (_scene == Scene.OPENING)
    {
      _opening.pause();
      _openingViewParent.pause();
    }
    else if (_scene == Scene.SELECTSTAGE)
    {
      _selectStage.pause();
      _selectStageViewParent.pause();
    }
  }

  /// <summary>
  /// The actual resume is delayed by half a second in resumeGameSlowly.
  /// </summary>
  public void resumeGame()
  {
    _isResumingNow = true;
    StartCoroutine(resumeGameSlowly());
  }

  public bool isResumingNow()
  {
    return _isResumingNow;
  }

  System.Collections.IEnumerator resumeGameSlowly()
  {
    yield return new WaitForSeconds(0.5f);
    // The scene is read again after the wait, so if a transition set it to NULL in the meantime,
    // nothing is resumed.
    if (_scene == Scene.GAME)
    {
      _stage.resume();
      _stageViewParent.resume();
    }
    else if (_scene == Scene.OPENING)
    {
      _opening.resume();
      _openingViewParent.resume();
    }
    else if (_scene == Scene.SELECTSTAGE)
    {
      _selectStage.resume();
      _selectStageViewParent.resume();
    }
    // Cleared even when no scene was resumed.
    _isResumingNow = false;
  }

  /// <summary>
  /// Returns false outside gameplay; otherwise it sets RESTART so that gameUpdate's state check
  /// starts goToGameAgain, and it returns true even when no stage is held.
  /// </summary>
  public bool restartGame()
  {
    if (_scene != Scene.GAME)
    {
      return false;
    }

    if (_stage != null)
    {
      _stage.StateController.transit(Stage.State.RESTART);
      _stage.Game.restartByUser();
    }
    return true;
  }
  /// <summary>
  /// Same pattern as restartGame, but with END, which makes gameUpdate start goBackToSelectStage.
  /// </summary>
  public bool exitGame()
  {
    if (_scene != Scene.GAME)
    {
      return false;
    }

    if (_stage != null)
    {
      _stage.StateController.transit(Stage.State.END);
      _stage.Game.endByUser();
    }
    return true;
  }

  /// <summary>
  /// The cover is faded out here, and goToOpening at once fades it back in and moves on after 0.7
  /// seconds.
  /// </summary>
  void introStart()
  {
    _scene = Scene.INTRO;

    GameObject introObject = GameObject.Find("Scenes/Intro");
    introObject.transform.localPosition = UI.sceneLocalPosition;
    coverOff();
    StartCoroutine(goToOpening());
  }

  void introUpdate()
  {
  }

  System.Collections.IEnumerator goToOpening()
  {
    coverOn();
    yield return new WaitForSeconds(0.7f);
    GameObject introObject = GameObject.Find("Scenes/Intro");
    // Moves the intro object away from UI.sceneLocalPosition before the opening is built.
    introObject.transform.localPosition = new Vector3(0, -20f, 1f);
    openingStart();
  }

  /// <summary>
  /// Logic is initialized before the view, because the view's initialize takes the logic object.
  /// </summary>
  void openingStart()
  {
    _scene = Scene.OPENING;

    _opening = new Opening();
    _openingViewParent = new OpeningViewParent();
    _opening.initialize();
    _openingViewParent.initialize(_opening);

    coverOff();
  }

  /// <summary>
  /// Setting the scene to NULL on GOTOSELECTSTAGE stops this method from running again, so the
  /// transition coroutine starts only once.
  /// </summary>
  void openingUpdate()
  {
    _openingViewParent.updateChildren(Time.deltaTime);
    _opening.InputManager.update(0);
    _opening.InputManager.setNeedToCheckInput();
    if (_opening.StateController.CurrentState == Opening.State.GOTOSELECTSTAGE)
    {
      _scene = Scene.NULL;
      BGMScript bgmScript = GameObject.Find("BGM").GetComponent<BGMScript>();
      // The BGM fades over one second only when the named track is playing.
      if (bgmScript.getName() == "AnotherTerrestrial")
      {
        bgmScript.off(1f);
      }
      StartCoroutine(goToSelectStageFromOpening());
    }
  }

  /// <summary>
  /// Releases view objects before the logic, then forces a garbage collection.
  /// </summary>
  void endOpening()
  {
      _openingViewParent.releaseGameObjects();
    _openingViewParent = null;
    _opening.release();
    _opening = null;

    System.GC.Collect();
  }

  System.Collections.IEnumerator goToSelectStageFromOpening()
  {
    SoundManager.Instance().play(SoundManager.Instance().soundLaneAppear);
    coverOn();
    yield return new WaitForSeconds(0.7f);
    endOpening();
    // Only this path passes true for both flags, so the tutorial and hero checks run only when
    // coming from the opening.
    selectStageStart(true, true);
  }

  /// <summary>
  /// With checkHero set and a hero of 0 or Settings.changeHero true, the hero popup opens;
  /// otherwise the stage popup opens with -1 when checkTutorial is set and 0 when it is not.
  /// </summary>
  void selectStageStart(bool checkTutorial = false, bool checkHero = false)
  {
    _scene = Scene.SELECTSTAGE;

    _selectStage = new SelectStage();
    _selectStageViewParent = new SelectStageViewParent();
    _selectStage.initialize();
    _selectStageViewParent.initialize(_selectStage);

    if (checkHero && (PlayerData.getHero() == 0 || Settings.changeHero)) _selectStage.PopupController.callIncidentFuncs(Platform.PopupIncident.SELECT_HERO, 0);
    else _selectStage.PopupController.callIncidentFuncs(Platform.PopupIncident.SELECT_STAGE, checkTutorial ? -1 : 0);
    coverOff();
    // The version reply can arrive later, so the _scene test keeps the popup off a select stage
    // that has already been left; the check result is passed to the popup as an int.
    if (checkTutorial) Networks.Instance().checkVersion(ver => { Version.CheckResult r = Common.version.check(ver);
      if (r != Version.CheckResult.LATEST && _scene == Scene.SELECTSTAGE) _selectStage.PopupController.callIncidentFuncs(Platform.PopupIncident.VERSIONUP_CONFIRM, (int)r); });
  }

  void selectStageUpdate()
  {
    _selectStageViewParent.updateChildren(Time.deltaTime);
    _selectStage.InputManager.update(0);
    _selectStage.InputManager.setNeedToCheckInput();
    // Each exit state sets the scene to NULL first, so its coroutine starts only once.
    if (_selectStage.StateController.CurrentState == SelectStage.State.STARTGAME)
    {
      _scene = Scene.NULL;
      BGMScript bgmScript = GameObject.Find("BGM").GetComponent<BGMScript>();
      if (bgmScript.getName() == "FunnyStory")
      {
        bgmScript.off(1f);
      }
      StartCoroutine(goToGameFromSelectStage());
    }
    else if (_selectStage.StateController.CurrentState == SelectStage.State.RELOAD)
    {
      _scene = Scene.NULL;
      StartCoroutine(reloadSelectStage());
    }
    else if (_selectStage.StateController.CurrentState == SelectStage.State.END)
    {
      _scene = Scene.NULL;
      StartCoroutine(goBackToOpening());
    }
  }

  /// <summary>
  /// Rebuilds the select stage without the tutorial or hero checks.
  /// </summary>
  System.Collections.IEnumerator reloadSelectStage()
  {
    coverOn();
    yield return new WaitForSeconds(0.7f);
    endSelectStage();
    selectStageStart(false, false);
  }

  void endSelectStage()
  {
    _selectStageViewParent.releaseGameObjects();
    _selectStageViewParent = null;
    _selectStage.release();
    _selectStage = null;
    System.GC.Collect();
  }

  System.Collections.IEnumerator goBackToOpening()
  {
    coverOn();
    yield return new WaitForSeconds(0.7f);
    endSelectStage();
    openingStart();
  }

  System.Collections.IEnumerator goToGameFromSelectStage()
  {
    coverOn();
    yield return new WaitForSeconds(0.7f);
    endSelectStage();
    // Passing false makes gameStart create a new Game and count a play.
    gameStart(false, false);
  }

  /// <summary>
  /// When isFollowingStage is false, a new Game is made and a play is counted; when it is true, the
  /// Game from the previous stage is reused, and if none is held, the method returns before any
  /// stage is built.
  /// </summary>
  void gameStart(
      bool isFollowingStage, bool isRestartedGame = false)
  {
    if (!isFollowingStage)
    {
      _game = new Game();
      PlayerData.addTotalPlayCount();
    }

    if (_game == null)
    {
      return;
    }

    string stageFile = PortalToGame.CurrentStage.stageFile;
    AssetBundle assetBundle = PortalToGame.CurrentStage.assetBundle;

    //isFollowingStage는 플레이 도중 그다음 스테이지임을 알려준다.
    //즉 처음 시작하는 상황에는 Game을 만들어 넘겨주어야 한다.
    _scene = Scene.GAME;
    _stage = new Stage();
    _stageViewParent = new StageViewParent();
    // Order matters: the stage needs the serializer's random value, logic data is applied before
    // custom entities are placed, and the view is initialized from the logic before view data is
    // applied; preloading comes last.
    logic.level.LevelSerializer levelSerializer = new logic.level.LevelSerializer();
    levelSerializer.loadStage(stageFile, assetBundle);
    _stage.initialize(levelSerializer.getRandom(), isFollowingStage, isRestartedGame,
        _game);
    levelSerializer.applyAllToStageLogic(_stage);
    _stage.locateCustomEntities();
    _stageViewParent.initialize(_stage);
    levelSerializer.applyAllToStageView(_stageViewParent);
    _stageViewParent.preload();

    // The interstitial is shown only between consecutive stages, not on first start or restart.
    if (isFollowingStage)
    {
      AdNetworks.Instance().showInterstitial();
    }
  }

  void gameUpdate()
  {
    //preload? 우선 여기서 처리하고
    //이후 작업이 종료되면 모든 게임 로직 및 뷰 로직을 넘김
    if (_stageViewParent.isPreloaded())
    {
      _stageViewParent.releasePreloaded();
      coverOff();
      _remainder = 0;
      return;
    }

    // Example: with a fixedDeltaTime of 0.02 and a 0.05 s frame, two steps run, 0.01 carries over,
    // and the camera gets 0.5 as the fraction between steps.
    _remainder += Time.deltaTime;
    while (_remainder >= Common.fixedDeltaTime)
    {
      _stage.fixedUpdate();
      _remainder -= Common.fixedDeltaTime;
    }

    _stage.updateCameraState(_remainder / Common.fixedDeltaTime);
    _stageViewParent.updateChildren(Time.deltaTime);

    _stage.InputManager.update(0);
    _stage.InputManager.setNeedToCheckInput();

    // Each exit state sets the scene to NULL first, so its coroutine starts only once.
    if (_stage.StateController.CurrentState == Stage.State.GOTONEXTSTAGE)
    {
      _scene = Scene.NULL;
      StartCoroutine(goToNextStage());
    }
    else if (_stage.StateController.CurrentState == Stage.State.END)
    {
      _scene = Scene.NULL;
      StartCoroutine(goBackToSelectStage());
    }
    else if (_stage.StateController.CurrentState == Stage.State.RESTART)
    {
      _scene = Scene.NULL;
      StartCoroutine(goToGameAgain());
    }
  }

  /// <summary>
  /// Releases the view and stage but keeps _game, so goToNextStage can reuse it.
  /// </summary>
  void endGame()
  {
    _stageViewParent.releaseGameObjects();
    _stageViewParent = null;
    _stage.release();
    _stage = null;
    System.GC.Collect();
  }

  System.Collections.IEnumerator goBackToSelectStage()
  {
    coverOn();
    yield return new WaitForSeconds(0.7f);
    endGame();
    // Stage analytics are sent only when returning to the select stage, not on restart or next
    // stage.
    AnalyticsData.sendAndResetStage();
    selectStageStart(false, false);
  }

  System.Collections.IEnumerator goToGameAgain()
  {
    coverOn();
    yield return new WaitForSeconds(0.7f);
    endGame();
    // A new Game is created, and the stage is told it is a restart.
    gameStart(false, true);
  }

  System.Collections.IEnumerator goToNextStage()
  {
    coverOn();
    yield return new WaitForSeconds(0.7f);
    endGame();
    // Passing true reuses the current Game.
    gameStart(true, false);
  }

  void OnApplicationPause(bool pauseStatus)
  {
    if (pauseStatus)
    {
      Vungle.onPause();
    }
    else
    {
      Vungle.onResume();
      // On return from the background during a running stage, the pause popup is raised.
      if (_scene == Scene.GAME &&
          _stage != null &&
          _stage.StateController.CurrentState == Stage.State.RUN)
      {
        _stage.PopupController.callIncidentFuncs(
            Platform.PopupIncident.PAUSE);
      }
    }
  }

  void OnApplicationFocus(bool hasFocus)
  {
    if (hasFocus)
    {
      AnalyticsData.startFocus();
      AnalyticsData.refocusStage();
    }
    else
    {
      AnalyticsData.endFocus();
      AnalyticsData.sendAndResetFocus();
    }
  }

  /// <summary>
  /// Quitting closes the focus period in the same way as losing focus.
  /// </summary>
  void OnApplicationQuit()
  {
    AnalyticsData.endFocus();
    AnalyticsData.sendAndResetFocus();
  }
}
