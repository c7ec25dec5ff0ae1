/*
 * Pre-run screen for a stage. When the stage transits to MIDREADY, it builds the panel with stage
 * info, goal text, heart count and the Go, Back, refill and record buttons. viewUpdate then steps
 * a small state machine that plays a sound, shows the animator and, every 0.25 seconds, refreshes
 * the event-stage counter and the heart refill countdown. Go consumes one heart and starts the
 * run, and Back exits the game. Scene objects are cached in static fields shared by all instances,
 * and _isActiveNow keeps UIController use and release calls paired.
 */
using UnityEngine;
using logic;
using misc;

namespace view {
public class Ready {

/// <summary>
/// Looked up once by loadGameObjects and reused by every later instance.
/// </summary>
static GameObject Back;
static GameObject StageInfo;
static GameObject StageTitle;
static GameObject StageInfoRecordOn;
static GameObject StageInfoRecordOff;
static GameObject Start;
static GameObject Refill;

static GameObject ReplayShareBtn = null;

Stage _stage;
Animator _animator;
bool _isActiveNow;
bool _isReadyForEventStage;
/// <summary>
/// 0 means waiting for MIDREADY, 1 a short delay, 2 showing the animator, 3 periodic refresh, and
/// 10 finished after go.
/// </summary>
int _state;
int _stateCount;
float _stateSec;
/// <summary>
/// Last checkNeedRefill result from setup, read by viewUpdate to decide whether the countdown needs
/// refreshing.
/// </summary>
bool _needRefill;
/// <summary>
/// Countdown label, set only while a refill is needed and null otherwise.
/// </summary>
UnityEngine.UI.Text _disabledGoText;

public Ready(Stage stage) {
	loadGameObjects();
	_stage = stage;
	_animator = GameObject.Find("/Game/ReadyHeartChecker").GetComponent<Animator>();
	// showReady runs when the stage state transits to MIDREADY.
	_stage.StateController.pushFuncTransit(typeof(Stage.State), Stage.State.MIDREADY, showReady);
	_state = 0;
}

static GameObject Inside = null;

public void releaseGameObjects() {
	if (_isActiveNow)	UIController.Instance().release();
	_isActiveNow = false;
	var backBtnButton = Back.GetComponent<UnityEngine.UI.Button>();
	backBtnButton.onClick.RemoveAllListeners();
	_animator.SetBool("show", false);
	_animator.SetTrigger("forceFinish");
}

static void loadGameObjects() {
	string name = "/Game/ReadyHeartChecker/Inside";
	// Each lookup runs only while its field is still null, so later instances reuse the objects
	// found by the first.
	if (Inside == null)               Inside               = GameObject.Find(name);
	if (Back == null)                 Back                 = GameObject.Find(name + "/Back");
	if (StageInfo == null)            StageInfo            = GameObject.Find(name + "/StageInfo");
	if (StageTitle == null)           StageTitle           = GameObject.Find(name + "/StageTitle");
	if (StageInfoRecordOn == null)    StageInfoRecordOn    = GameObject.Find(name + "/RecordPlay/On");
	if (StageInfoRecordOff == null)   StageInfoRecordOff   = GameObject.Find(name + "/RecordPlay/Off");
	if (Start == null)                Start                = GameObject.Find(name + "/Start");
	if (Refill == null)               Refill               = GameObject.Find(name + "/Refill");
	if (ReplayShareBtn == null)       ReplayShareBtn       = GameObject.Find(name + "/ReplayShareBtn");
}

void showReady() {
	// Always called with forceRestartScreen true here, so the Start panel stays visible.
	setup(true);
	_stage.InputManager.pushAndroidBackFunc(back);
	_state = 1;
	_stateSec = 0f;

	showOtherHeroReadyChat();
}

public void viewUpdate(float dt) {
	if (_animator == null) {
		return;
	}
	if (_state == 0 || _state == 10) {
		// 아직 아님 또는 끝.
		return;
	}
	if (_state == 1) {
		// 몇초 기다림.
		_stateSec += dt;
		// Waits a quarter second before playing the ready sound; because of the else branch, state
		// 2 runs on the next frame.
		if (_stateSec < 0.25f) {
			return;
		}
		SoundManager.Instance().play(SoundManager.Instance().soundUIReady);

		_state = 2;
	}else if (_state == 2) {
		// 보여주자
		_animator.ResetTrigger("forceFinish");
		_animator.SetBool("show", true);
		// State 3 is entered in the same frame and falls into the check below, with the timer
		// starting from zero.
		_state = 3;
		_stateSec = 0f;
	}
	if (_state == 3) {
		// mainloop_ready
		_stateSec += dt;
		if (_stateSec < 0.25f) {
			return;
		}
		// Subtracting instead of zeroing keeps ticks on a 0.25 second grid: with 0.3 accumulated,
		// the next tick starts from 0.05.
		_stateSec -= 0.25f;
		updateEventStage();
		if (_needRefill && _disabledGoText != null) {
			bool refillingNow = PlayerData.getPlayHeartsRefillingNow() == 1;
			if (refillingNow) {
				long nowTime = Helper.GetUtcSec();
				// Example: a refill started at 1000 with a 600 second refill time gives fullTime
				// 1600, so at 1200 the label shows 400 seconds left.
				long fullTime = PlayerData.getPlayHeartsRefillStartTime() + Common.secTimeForRefillPlayHearts;
				long remainSec = fullTime - nowTime;
				if (nowTime >= fullTime) {
					// Rebuilds the panel once the wait is over, and setup then normally sees the
					// finished refill and credits the hearts.
					setup(true);
				}else {
					_disabledGoText.text = string.Format(Text.disabledGo, remainSec, Common.RefillPlayHeartsByWaiting);
				}
			}else {
				// When no wait timer is running, the panel is rebuilt as soon as a refill is no
				// longer needed.
				if (!checkNeedRefill()) {
					setup(true);
				}
			}
		}
	}
}

void setup(bool forceRestartScreen = false) {
	// forcePlay is a constant true, so hearts count as infinite whenever
	// Settings.infiniteRefillHearts is true.
	bool forcePlay = true;

	if (!_isActiveNow) {
		UIController.Instance().use();
	}
	_isActiveNow = true;

	PortalToGame.Stage currentStage = PortalToGame.CurrentStage;
	// A restarted game or forceRestartScreen keeps the Start panel visible; otherwise, when no
	// refill is needed, Start is hidden and the Back button starts the run.
	bool playerCanPlay = ! _stage.Game.IsRestartedGame;
	if (forceRestartScreen) {
		playerCanPlay = false;
	}
	var goal = _stage.Game.Goal.getGoal();
	int playTime = _stage.Game.timeLimitMS;
	bool isTimeGoal = (goal.type == "time");
	int remainedHeartCount = PlayerData.getPlayHeartsCount();
	bool isInfiniteHeart = (PlayerData.getInfinitePlayHearts() == 1 || Settings.infiniteRefillHearts == forcePlay);
	// True only when hearts are not infinite and the count is zero or less.
	_needRefill = checkNeedRefill();

	Start.SetActive(true);
	Refill.SetActive(_needRefill);
	StageInfo.SetActive(true);
	ReplayShareBtn.SetActive(EveryplayManager.hasRecorded());

	var replayShareButton = ReplayShareBtn.GetComponent<UnityEngine.UI.Button>();
	// Listeners are cleared before adding because setup runs again on each refresh and would
	// otherwise stack handlers.
	replayShareButton.onClick.RemoveAllListeners();
	replayShareButton.onClick.AddListener(() => {
		EveryplayManager.showShare();
	});

	ViewHelper.setupButton(StageInfoRecordOn, ()=>{ onRecordOnOff(false); });
	ViewHelper.setupButton(StageInfoRecordOff, ()=>{ onRecordOnOff(true); });
	setupRecordBtn();

	var backBtnButton = Back.GetComponent<UnityEngine.UI.Button>();
	backBtnButton.onClick.RemoveAllListeners();

	// 화살표 on
	UnityEngine.UI.Image backImg = StageInfo.transform.Find("Back").GetComponent<UnityEngine.UI.Image>();
	UnityEngine.UI.Image topImg = StageInfo.transform.Find("Top").GetComponent<UnityEngine.UI.Image>();
	// The Back and Top arrow images swap depending on whether a refill is needed.
	backImg.enabled = !_needRefill;
	topImg.enabled = _needRefill;

	var backBtn = Inside.transform.Find("BackBtn").GetComponent<UnityEngine.UI.Button>();
	backBtn.onClick.RemoveAllListeners();
	backBtn.onClick.AddListener(back);

	var goButton = Start.transform.Find("Go").GetComponent<UnityEngine.UI.Button>();
	goButton.onClick.RemoveAllListeners();
	goButton.onClick.AddListener(()=>{go(true);});

	var heartCount = Start.transform.Find("HeartCountText").GetComponent<UnityEngine.UI.Text>();
	var goText = Start.transform.Find("Go/Text").GetComponent<UnityEngine.UI.Text>();
	heartCount.text = isInfiniteHeart ? "" : string.Format(Text.remainedHeart, remainedHeartCount);
	goText.text = Text.go;
	Color color = _needRefill ? Color.gray : Color.white;
	goText.color = color;
	heartCount.color = color;
	// Go is grayed out and disabled while a refill is needed.
	goButton.interactable = !_needRefill;

	UnityEngine.UI.Text prevDistanceText = StageInfo.transform.Find("PrevDist").GetComponent<UnityEngine.UI.Text>();
	int prevDist = 0;
	if ( !_stage.Game.IsRestartedGame ) {
		prevDist = currentStage.dist;
	}else {
		prevDist = PlayerData.getStageValue(currentStage.chapter.id,
		                                           currentStage.id,
		                                           "PrevDist");
	}
	// Floored percentage of the stored distance: if maxDistValue were 1000, a prevDist of 456
	// gives 45 and the text "45%".
	float percentage = Mathf.FloorToInt( 100f * prevDist / Game.maxDistValue );
	prevDistanceText.text = percentage.ToString() + "%";

	var stageInfoDesc = StageInfo.transform.Find("Desc").GetComponent<UnityEngine.UI.Text>();
	var otherHero = _stage.OtherHeroManager.getHero(goal.type);
	BaseHero.HeroType otherType = BaseHero.HeroType.NONE;
	if (otherHero != null) {
		otherType = otherHero.heroType;
	}
	// Hero type stays NONE when no other hero matches the goal type; an empty name falls back to
	// the opponent text.
	string heroName = Text.heroNames[ (int)otherType ];
	if (heroName == string.Empty) {
		heroName = Text.opponent;
	}
	switch (goal.type) {
	case "time":
	{
		stageInfoDesc.text = string.Format(Text.stageInfo_time, heroName);
		break;
	}
	case "item":
	{
		string name;
		// Unknown targets fall back to the "default" entry.
		if (!Text.itemNames.TryGetValue(goal.targetName, out name)) {
			name = Text.itemNames["default"];
		}
		stageInfoDesc.text = string.Format(Text.stageInfo_item, heroName,  name);
		break;
	}
	case "monster":
	{
		string name;
		if (!Text.monsterNames.TryGetValue(goal.targetName, out name)) {
			name = Text.monsterNames["default"];
		}
		stageInfoDesc.text = string.Format(Text.stageInfo_monster, heroName, name);
		break;
	}
	case "coin":
	{
		stageInfoDesc.text = string.Format(Text.stageInfo_coin, goal.conditions[2].count);
		break;
	}
	default:
	{
		break;
	}
	}

	if (_needRefill) {
		AdNetworks.Instance().resetAdShowing();
		long curTime = Helper.GetUtcSec();
		long fullTime = PlayerData.getPlayHeartsRefillStartTime() + Common.secTimeForRefillPlayHearts;
		bool refillingNow = PlayerData.getPlayHeartsRefillingNow() == 1;
		if (refillingNow) {
			// The wait has elapsed, so this clears the flag, credits hearts through the shop and
			// rebuilds the panel. It returns so that this pass, now out of date, goes no further.
			if (curTime >= fullTime) {
				PlayerData.setPlayHeartsRefillingNow(0);
				_stage.Shop.refillPlayHeartsByWaiting();
				setup(forceRestartScreen);
				return;
			}
		}else {
			// The first time the panel needs a refill, the countdown starts from now.
			PlayerData.setPlayHeartsRefillingNow(1);
			PlayerData.setPlayHeartsRefillStartTime(curTime);
			fullTime = PlayerData.getPlayHeartsRefillStartTime() + Common.secTimeForRefillPlayHearts;
		}
		_disabledGoText = Refill.transform.Find("DisabledGo/Text").GetComponent<UnityEngine.UI.Text>();
		long remainSec = fullTime - curTime;
		_disabledGoText.text = string.Format(Text.disabledGo, remainSec, Common.RefillPlayHeartsByWaiting);

		var buyButton = Refill.transform.Find("Buy").GetComponent<UnityEngine.UI.Button>();
		buyButton.onClick.RemoveAllListeners();
		buyButton.onClick.AddListener(buyRefillPlayHearts);
		
		var freeHeartButton = Refill.transform.Find("FreeHeart").GetComponent<UnityEngine.UI.Button>();
		freeHeartButton.onClick.RemoveAllListeners();
		freeHeartButton.onClick.AddListener(requestFreeHearts);

		UnityEngine.UI.Text buyText = Refill.transform.Find("Buy/Text").GetComponent<UnityEngine.UI.Text>();
		buyText.text = string.Format(Text.btnRefillPlayHeartsByDias, Common.RefillPlayHeartsByDias);
		UnityEngine.UI.Text buyPriceText = Refill.transform.Find("Buy/Diamonds/Cnt").GetComponent<UnityEngine.UI.Text>();
		buyPriceText.text = Common.DiaCostForRefillPlayHearts.ToString();
		UnityEngine.UI.Text freeText = Refill.transform.Find("FreeHeart/Text").GetComponent<UnityEngine.UI.Text>();
		freeText.text = string.Format(Text.btnRefillPlayHeartsByAd, Common.RefillPlayHeartsByAd);
		UnityEngine.UI.Text infoText = Refill.transform.Find("Info/Text/HeartCountText").GetComponent<UnityEngine.UI.Text>();
		infoText.text = string.Format(Text.refillingPlayHearts, Common.RefillPlayHeartsByWaiting);

		// The stage description and distance are blanked while the refill panel is shown.
		stageInfoDesc.text = string.Empty;
		prevDistanceText.text = string.Empty;
	}else {
		_disabledGoText = null;
		if (playerCanPlay) {
			Start.SetActive(false);
			ReplayShareBtn.SetActive(false);
			// With Start hidden, the Back button becomes the way to start, without the click
			// sound.
			backBtnButton.onClick.AddListener(()=>{go(false);});
		}
	}
	setupTitle();
	setupEventStage();
}

void setupEventStage() {
	// Go is allowed by default; only an active event-stage notice blocks it until the server count
	// arrives.
	_isReadyForEventStage = true;

	PortalToGame.Stage currentStage = PortalToGame.CurrentStage;
	if (currentStage.chapter.gameType == PortalToGame.Chapter.GameType.Normal ||
	    Notice.CurrentNotice == null ||
	    Notice.CurrentNotice.type != (int)Notice.NoticeType.EVENT_STAGE) {
		// 아직 볼필요 없음.
		return;
	}
	long timestamp = Notice.CurrentNotice.timestamp;
	// If this notice is already confirmed, the screen leaves at once through exitGame.
	if (PlayerData.getNoticeValue(timestamp, "isConfirmed") == 1) {
		// 이미 나갔다가 성공한 경우.
		if (_isActiveNow)	UIController.Instance().release();
		_isActiveNow = false;
		ManagerScript.This.exitGame();
		return;
	}
	// Marks the count as pending, and updateEventStage waits until it becomes non-negative.
	Notice.CurrentNotice.confCount = -1;//-1이면 갱신중이라는 뜻.
	Networks.Instance().getConfirmCount(Notice.CurrentNotice.timestamp);
	_isReadyForEventStage = false;
}

void updateEventStage() {
	PortalToGame.Stage currentStage = PortalToGame.CurrentStage;
	if (currentStage.chapter.gameType == PortalToGame.Chapter.GameType.Normal ||
	    Notice.CurrentNotice == null ||
	    Notice.CurrentNotice.type != (int)Notice.NoticeType.EVENT_STAGE) {
		// 아직 볼필요 없음.
		return;
	}
	// Blocks go while the count is pending, then re-enables it below only when the event has not
	// expired.
	_isReadyForEventStage = false;
	if (Notice.CurrentNotice.confCount < 0) {
		// 아직 전송중.
		return;
	}
	// 갱신해줘야 하는 숫자들.
	bool isExpired = false;

	int curValue = Notice.CurrentNotice.confCount;
	int maxValue = Notice.CurrentNotice.limit;
	// The event counts as full once the confirm count reaches the limit.
	if (curValue >= maxValue) {
		isExpired = true;
	}

	// endTimestamp is divided by 1000 before conversion, so it is held in milliseconds.
	long endUtcSec = Helper.GetUtcSecFromUnixTimestamp(Notice.CurrentNotice.endTimestamp / 1000L);
	long nowUtcSec = Helper.GetUtcSec();
	long remainSec = endUtcSec - nowUtcSec;
	string remainStr;
	// Example: 150 seconds left gives the minutes text with 2 by integer division, and 45 gives
	// the seconds text. A negative value marks the notice expired and shows 0.
	if (remainSec >= 3600) {
		remainStr = Text.remainedTime_1hour;
	}else if (remainSec >= 60) {
		remainStr = string.Format(Text.remainedTime_min, remainSec / 60);
	}else if (remainSec >= 0){
		remainStr = string.Format(Text.remainedTime_sec, remainSec);
	}else {
		isExpired = true;
		remainStr = string.Format(Text.remainedTime_sec, 0);
	}

	UnityEngine.UI.Text eventExplainText = StageTitle.transform.Find("EventExplain").GetComponent<UnityEngine.UI.Text>();
	string tmp = string.Format(Text.eventStageExplain, curValue.ToString("N0"), maxValue.ToString("N0"), remainStr);
	if (isExpired) {
		tmp += "\n\n" + Text.eventStageExplainEnd;
	}
	eventExplainText.text = tmp;

	// Go only works while the event has room and time left; once it has expired, the Go label
	// reads the over text.
	_isReadyForEventStage = ! isExpired;
	if (isExpired) {
		var sTmp = Start.transform.Find("Go/Text").GetComponent<UnityEngine.UI.Text>();
		sTmp.text = Text.over;
	}
}

void setupTitle() {
	PortalToGame.Stage currentStage = PortalToGame.CurrentStage;
	var stageNumText = StageTitle.transform.Find("Stage").GetComponent<UnityEngine.UI.Text>();
	var worldNameText = StageTitle.transform.Find("World").GetComponent<UnityEngine.UI.Text>();
	var titleText = StageTitle.transform.Find("EventTitle").GetComponent<UnityEngine.UI.Text>();
	var explainText = StageTitle.transform.Find("EventExplain").GetComponent<UnityEngine.UI.Text>();
	var dangerObj = StageTitle.transform.Find("Danger").gameObject;

	// Event stages show their own title and a waiting text until updateEventStage fills in the
	// count; hard stages show the Danger marker instead of the world and stage names.
	if (currentStage.chapter.gameType == PortalToGame.Chapter.GameType.Event) {
		worldNameText.text = string.Empty;
		stageNumText.text = string.Empty;
		titleText.text = currentStage.title;
		explainText.text = Text.waitingForServer;
		dangerObj.SetActive(false);
	}else {
		if (currentStage.isHard) {
			dangerObj.SetActive(true);
			worldNameText.text = string.Empty;
			stageNumText.text = string.Empty;
		}else {
			dangerObj.SetActive(false);
			worldNameText.text = currentStage.chapter.title;
			stageNumText.text = currentStage.title;
		}
		titleText.text = string.Empty;
		explainText.text = string.Empty;
	}
}

void go(bool withSound) {
	// Does nothing while the event-stage count is pending or the event has expired.
	if (!_isReadyForEventStage) {
		return;
	}
	if (_isActiveNow) {
		UIController.Instance().release();
	}
	_isActiveNow = false;
	if (withSound) {
		SoundManager.Instance().play(SoundManager.Instance().soundClick);
	}
	SoundManager.Instance().play(SoundManager.Instance().soundUIStart);
	_stage.InputManager.popAndroidBackFunc();
	_animator.SetBool("show", false);

	// The heart is consumed only after the back handler is popped and the panel is hidden.
	_stage.Game.startRunAfterConsumingOneHeart();

	SoundManager.Instance().play(SoundManager.Instance().soundStart);

	offOtherHeroReadyChat();

	// State 10 makes viewUpdate return without doing anything.
	_state = 10;
}

void back() {
	if (_isActiveNow) {
		UIController.Instance().release();
	}
	_isActiveNow = false;
	_stage.InputManager.popAndroidBackFunc();
	SoundManager.Instance().play(SoundManager.Instance().soundClick);
	ManagerScript.This.exitGame();
}

void buyRefillPlayHearts() {
	// Clicks are ignored once hearts are available.
	if (!checkNeedRefill()) {
		return;
	}
	SoundManager.Instance().play(SoundManager.Instance().soundClick);
	// Only a successful purchase rebuilds the panel; otherwise it stays as it is.
	if ( _stage.Shop.buyRefillPlayHearts() ) {
		setup(true);
	}
}

void requestFreeHearts() {
	if (!checkNeedRefill()) {
		return;
	}
	SoundManager.Instance().play(SoundManager.Instance().soundClick);
	// Unlike the diamond purchase, this path does not rebuild the panel.
	_stage.Shop.buyFreePlayHearts();
}

bool checkNeedRefill() {
	bool forcePlay = true;

	int remainedHeartCount = PlayerData.getPlayHeartsCount();
	bool isInfiniteHeart = (PlayerData.getInfinitePlayHearts() == 1 || Settings.infiniteRefillHearts == forcePlay);

	return ! (isInfiniteHeart || remainedHeartCount > 0);
}

void setupRecordBtn() {
	bool isRecordOff = !(PlayerData.getOptionRecord()==1);
	StageInfoRecordOn.SetActive(!isRecordOff);
	StageInfoRecordOff.SetActive(isRecordOff);
}

void onRecordOnOff(bool isRecordOn) {
	SoundManager.Instance().play(SoundManager.Instance().soundClick);

	PlayerData.setOptionRecord(isRecordOn ? 1 : 0);
	AnalyticsManager.newDesignEventOptionRecord(isRecordOn);
	setupRecordBtn();
}

void showOtherHeroReadyChat() {
	PortalToGame.Stage currentStage = PortalToGame.CurrentStage;
	// Looks up the hero by stage type, while setup looks it up by goal type.
	OtherHero otherHero = _stage.OtherHeroManager.getHero(currentStage.type);
	if (otherHero != null) {
		otherHero.showReadyChat();
	}
}

void offOtherHeroReadyChat() {
	PortalToGame.Stage currentStage = PortalToGame.CurrentStage;
	OtherHero otherHero = _stage.OtherHeroManager.getHero(currentStage.type);
	if (otherHero != null) {
		otherHero.offChat();
	}
}

}

} // end of namespace view
