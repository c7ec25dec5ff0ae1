/*
 * Holds the game model: it builds the physics world, lanes, walls, entities and managers, and
 * advances them one fixed tick at a time. It also wraps the player's coin, diamond and boost
 * balances, which are stored in PlayerData. Either initialize or initializeMinimal must run first.
 * The minimal form creates only the controllers, shop and input manager, so the world, entity,
 * lane and camera methods need the full form. basicFixedUpdate drives input, entities and the
 * world with a shared tick counter that stops while any pause is outstanding. Currency and boost
 * changes update PlayerData, fire change notifiers or confirm popups, and report to analytics by
 * channel.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace logic
{
    // 게임 플래폼. (model 역할)
    public class Platform
    {
        /// <summary>
        /// Tick counter handed to the input manager, entity manager and world on each fixed update;
        /// it starts at 0 on initialization and does not advance while paused.
        /// </summary>
        protected uint _sequence;
        /// <summary>
        /// Number of outstanding pause calls; the game counts as paused while this is above zero,
        /// so nested pauses need matching resumes.
        /// </summary>
        private int _pauseCount;
        private StateController _stateController;
        private IncidentControllerBasic _incidentController; // view의 상호작용 처리
        private IncidentControllerPopup _popupController; //팝업 인터페이스 처리

        //엔티티 및 게임 요소. 객체의 처리의 편의를 위해 게임 요소별로 화를 분리한다.
        private phys.World _world; //게임(물리) 세계 //세계속에 객체들이 존쟇함.

        //엔티티
        private Hero _hero;
        private Pet _pet;
        private Camera _camera;
        private OtherHeroManager _otherHeroManager;
        private EntityManager _entityManager;

        //시각효과 
        private EffectManager _effectManager;
        private InputManager _inputManager;
        private Shop _shop;
        private System.Random _random;

        //오브젝트 개수
        private int _lanesCount;
        private int _wallsCount;
        protected List<Lane> _lanes;
        protected List<Wall> _walls;

        // 변경 알림 인터페이스
        public misc.ChangeNotifier VillageCoinsChange = new misc.ChangeNotifier();
        /// <summary>
        /// Both notifiers are called with the new total after each successful balance change and
        /// are cleared on initialization, so listeners registered before an initialize call no
        /// longer receive changes.
        /// </summary>
        public misc.ChangeNotifier DiamondsChange = new misc.ChangeNotifier();

        /// <summary>
        /// Static handle to the popup controller of the most recently initialized Platform, so code
        /// without a Platform reference can raise popups; release sets it back to null.
        /// </summary>
        public static IncidentControllerPopup CurrentPopupController = null;

        // 로비만 불러와지는 경우
        public void initializeMinimal(System.Random random, Type stateType, int statesCount, Type incidentType, int incidentsCount)
        {
            // Lobby-only setup: no world, lanes, walls or entities are built, so basicFixedUpdate,
            // updateCameraState and the body and lane methods fail afterwards, and the entity
            // properties return null.
            _sequence = 0;
            _pauseCount = 0;
            _random = random;

            _stateController = new StateController();
            _stateController.reset(stateType, statesCount);
            _incidentController = new IncidentControllerBasic();
            _incidentController.reset(incidentType, incidentsCount);
            _popupController = new IncidentControllerPopup();
            // The popup controller is reset with PopupIncident.COUNT, so adding a popup id means
            // raising COUNT as well.
            _popupController.reset(typeof(PopupIncident), PopupIncident.COUNT);
            CurrentPopupController = _popupController;
            VillageCoinsChange.clear();
            DiamondsChange.clear();

            _shop = new Shop(this);
            _inputManager = new InputManager(this);
        }

        //모델 초기화
        // random : 난수 발생기
        // stateType : 모델의 상태 종류
        // statesCount : 모델의 상태 개수
        // incidentsCount : 모델의 상태 처리 함수 개수 //뷰가 보내준 상태 처리함수
        public void initialize(System.Random random, Type stateType, int statesCount, Type incidentType, int incidentsCount, int lanesCount, float lanesInterval, int wallsCount)
        {
            _sequence = 0;
            _pauseCount = 0;
            _random = random;

            _stateController = new StateController(); //세계,객체들의 상태 
            _stateController.reset(stateType, statesCount);
            _incidentController = new IncidentControllerBasic(); //뷰와 상태간에 주고받는 처리 함수 저장
            _incidentController.reset(incidentType, incidentsCount);
            _popupController = new IncidentControllerPopup();
            _popupController.reset(typeof(PopupIncident), PopupIncident.COUNT);
            CurrentPopupController = _popupController;
            VillageCoinsChange.clear();
            DiamondsChange.clear();

            //물리엔진의 세계.
            _world = new phys.World();

            //차선 생성
            _lanesCount = lanesCount;
            // Slot 0 (Floor.NOWHERE) holds null so a Floor value indexes its lane directly; with
            // lanesCount 3 the list becomes [null, lane1, lane2, lane3]. Insert at index
            // (int)floor only works because the slots are filled in ascending order, each insert
            // landing at the current end.
            _lanes = new List<Lane>(lanesCount + 1);
            _lanes.Insert(Floor.NOWHERE, null);
            for (Floor floor = Floor.ONE; (int)floor < lanesCount + 1; ++floor)
            {
                _lanes.Insert((int)floor, new Lane(Common.lanesInitialHeight, lanesInterval, floor));
                addBody(phys.GroupId.basic, _lanes[(int)floor]);
            }

            //벽 생성
            _wallsCount = wallsCount;
            _walls = new List<Wall>(wallsCount + 1);
            _walls.Insert(Floor.NOWHERE, null);
            // Walls use the same layout as lanes, but their count comes from wallsCount, which can
            // differ from lanesCount; that is why getWall checks bounds.
            for (Floor floor = Floor.ONE; (int)floor < wallsCount + 1; ++floor)
            {
                // Walls are the only objects built here with the shared random generator.
                _walls.Insert((int)floor, new Wall(_random, Common.wallsInitialHeight, lanesInterval, floor));
                addBody(phys.GroupId.basic, _walls[(int)floor]);
            }

            //엔티티 생성. 게임의 세계 속에는 존재하고 물리엔진의 처리를 받아야하는 객체들을 말한다.
            _hero = new Hero(this);
            addBody(phys.GroupId.basic, _hero);
            _pet = new Pet(this);
            addBody(phys.GroupId.basic, _pet);
            _camera = new Camera(this);
            _camera.Rect = new Rect(0, 0, Common.cameraWidth, Common.cameraHeight);
            addBody(phys.GroupId.basic, _camera);
            _otherHeroManager = new OtherHeroManager(this);
            _entityManager = new EntityManager(this);

            //게임 시각요소 관리자 생성. 물리엔진과는 상관없는 각종 시각효과 담당.
            _effectManager = new EffectManager(this);

            //조이스틱 입력 처리자
            _inputManager = new InputManager(this);

            //게임상점
            _shop = new Shop(this);
        }

        //갱신(기본) 간단하게 하기 위해, 특수 함수는 따로 뺌
        public void basicFixedUpdate()
        {
            // Per tick the order is input, then entity logic, then the physics world, all given
            // the same sequence value.
            _inputManager.update(_sequence);

            _entityManager.update(_sequence); //게임 세계의 시간에 따른 상태 갱신.
            // The world is still called while paused and is told so through the flag; only the
            // counter is held. For example, if paused at 100, every tick passes 100 until resume,
            // then the next tick passes 100 again and the one after 101.
            _world.update(_sequence, IsPaused);
            if (!IsPaused)
            {
                _sequence++;
            }
        }

        // 일시정지시킨다.
        public void pause()
        {
            // Pauses nest: after two pause calls, IsPaused stays true until two resume calls have
            // been made.
            _pauseCount++;
        }

        // 일시정지가 풀린다.
        public void resume()
        {
            _pauseCount--;
            // Clamping at zero keeps an unmatched resume from banking a credit; without it, resume
            // followed by pause would leave the count at 0 and the game unpaused.
            if (_pauseCount<0)
            {
                _pauseCount = 0; 
            }
        }

        public bool IsPaused
        {
            get { return _pauseCount > 0; }
        }

        public void release()
        {
            // The static popup handle is cleared first. Shop, world and entity manager are each
            // null-checked, so release also works after initializeMinimal, where the world and
            // entity manager were never created.
            CurrentPopupController = null;

            if (_shop != null) _shop.release();

            if (_world != null)
            {
                _world.release();
            }

            if (_entityManager != null)
            {
                _entityManager.release();
            }
        }

        // 게임시각요소 보간 계산과 카메라 갱신
        public void updateCameraState(float remainder)
        {
            // The camera blends between the world's previous and current state using remainder;
            // this needs the full initialize, since the world and camera do not exist otherwise.
            _camera.updateState(remainder, _world.CurrentState, _world.PreviousState);
        }

        //물리엔진의 세계의 특정 집단을 원하는 순으로 참조하여 리턴한다.
        public phys.Group getGroup(phys.GroupId gid)
        {
            return _world.getGroup(gid);
        }

        //물리엔진의 세계의 특정 집단에 객체 추가
        public bool addBody(phys.GroupId gid, phys.Body body)
        {
            // Returns the group's own result for the add.
            return _world.getGroup(gid).addBody(body);
        }

        public phys.Body getBody(phys.GroupId gid, phys.BodyId id)
        {
            return _world.getGroup(gid).getBody(id);
        }

        public void eraseBody(phys.GroupId gid, phys.BodyId id)
        {
            _world.getGroup(gid).eraseBody(id);
        }

        public void eraseAllBodies(phys.GroupId gid)
        {
            _world.getGroup(gid).eraseAll();
        }

        public Lane getLane(Floor floor)
        {
            // Indexes directly by Floor with no range check: Floor.NOWHERE returns the null
            // placeholder, and a floor above LanesCount throws ArgumentOutOfRangeException.
            return _lanes[(int)floor];
        }

        public Wall getWall(Floor floor)
        {
            // Returns null both for Floor.NOWHERE and for any floor above WallsCount.
            return _walls.Count > (int)floor ? _walls[(int)floor] : null;
        }

        //상태제어자 리턴
        public StateController StateController
        { 
            get 
            {
                return _stateController; 
            } 
        }

        //제어자 리턴
        public IncidentControllerBasic IncidentController
        {
            get { return _incidentController; }
        }

        //팝업 제어자 리턴
        public IncidentControllerPopup PopupController
        {
            get { return _popupController; }
        }
         
        public Hero Hero
        {
            get { return _hero; }
        }
        
        public Pet Pet
        {
            get { return _pet; }
        }

        public Camera Camera
        {
            get { return _camera; }
        }
        public InputManager InputManager
        {
            get { return _inputManager; }
        }

        public OtherHeroManager OtherHeroManager
        {
            get { return _otherHeroManager; }
        }

        public EntityManager EntityManager
        {
            get { return _entityManager; }
        }

        public EffectManager EffectManager
        {
            get { return _effectManager; }
        }

        public Shop Shop
        {
            get { return _shop; }
        }

        //현재 세계의 상태를 리턴하기 위한 프로퍼티
        public phys.State CurrentState
        {
            get { return _world.CurrentState; }
        }

        // 난수발생기를 리턴하기 위한 프러퍼티
        public System.Random random
        {
            get { return _random; }
        }

        public int LanesCount
        {
            get { return _lanesCount; }
        }

        public int WallsCount
        {
            get { return _wallsCount; }
        }

        /// <summary>
        /// These channels choose which analytics events follow a balance change, and for diamonds
        /// which confirm popup is shown; UNDEFINED still changes the balance but triggers no
        /// analytics.
        /// </summary>
        public enum AddCoinsChannel { UNDEFINED, BYPLAY, BYDIAMONDS, BYNOTICEREWARD, BYPRIVATEREWARD }
        public enum AddDiamondsChannel { UNDEFINED, BYCASH, BYCOINS, BYAD, BYCHAPTERREWARD, BYNOTICEREWARD, BYPRIVATEREWARD }
        public enum SubDiamondsChannel { UNDEFINED, TOBUYCOINS, TOUNLOCKCHAPTER, TOREFILLPLAYHEARTS, TOBUYINFINITEPLAYHEARTS }
        public enum AddBoostChannel { UNDEFINED, BYNOTICEREWARD, BYPRIVATEREWARD }

        public int getVillageCoins()
        {
            // Balances live in PlayerData; Platform only wraps the reads and writes with
            // notification, popups and analytics.
            return PlayerData.getVillageCoins();
        }

        public void addVillageCoins(int i, AddCoinsChannel acc)
        {
            // Negative amounts are ignored without feedback; zero still stores, notifies and logs.
            if (i < 0)
                return;

            int c = i + PlayerData.getVillageCoins();
            PlayerData.setVillageCoins(c);
            // The statistic receives the new total, not the amount added.
            Statistics.setMaxCoins(c);
            VillageCoinsChange.call(c); //GUI와 열결되있는 코인 변화 알림

            switch (acc)
            {
                case AddCoinsChannel.BYPLAY:
                    AnalyticsData.earnCoins(i);
                    // Play earnings are tagged with the current stage's chapter and stage ids only
                    // when a stage exists; AnalyticsData.earnCoins is recorded either way.
                    PortalToGame.Stage stage = PortalToGame.CurrentStage;
                    if (null != stage)
                    {
                        AnalyticsManager.newResourceEventEarnCoinsByPlay(stage.chapter.id, stage.id, i);
                    }  
                    break;
                case AddCoinsChannel.BYDIAMONDS: // 다이아를 통해 코인을 획득했다면...
                    // 다이아를 통해 코인을 획득한 경우는 딱히 셰어가 필요없을 거 같음. 
                    break;
                case AddCoinsChannel.BYNOTICEREWARD:
                    AnalyticsData.earnCoins(i);
                    AnalyticsManager.newResourceEventEarnCoinsByNotice(i);
                    AnalyticsManager.newDesignEarnByNotice("coin", i);
                    break;
                case AddCoinsChannel.BYPRIVATEREWARD:
                    AnalyticsData.earnCoins(i);
                    AnalyticsManager.newResourceEventEarnCoinsByPrivate(i);
                    break;
                default:
                    break;
            }
        }

        public bool subVillageCoins(int i)
        {
            // Fails without changing anything for a negative amount or an insufficient balance.
            // For example, with 30 coins, i = 50 returns false, while i = 30 leaves 0 and
            // notifies. No analytics are sent for coin spending here.
            if (i < 0)
                return false;

            int c = PlayerData.getVillageCoins();
            if (i > c)
                return false;

            c -= i;
            PlayerData.setVillageCoins(c);
            VillageCoinsChange.call(c);

            return true;
        }

        public int getDiamonds()
        {
            return PlayerData.getDiamonds();
        }

        public void addDiamonds(int i, AddDiamondsChannel adc, int addInfo = 0, String addInfoString = "")
        {
            if (i < 0)
                return;

            // The extra arguments depend on the channel. For BYCOINS, addInfo is the number of
            // coins spent (shown in the popup and logged) and addInfoString is the product id.
            // BYCASH and BYCHAPTERREWARD use addInfoString as the product id.
            int c = i + PlayerData.getDiamonds();
            PlayerData.setDiamonds(c);
            DiamondsChange.call(c);

            // The sound plays for every accepted addition, including zero, but the confirm popup
            // only appears for the BYAD, BYCASH and BYCOINS channels.
            SoundManager.Instance().play(SoundManager.Instance().soundBuyDiamond);
            showAddDiamondConfirmPopup(i, adc, addInfo);

            logAddDiamonds(i, adc, addInfo, addInfoString);
        }

        public bool subDiamonds(int i, SubDiamondsChannel sdc, int addInfo = 0, String addInfoString = "")
        {

            // Same checks as subVillageCoins; analytics are logged only after the balance has
            // actually been reduced.
            if (i < 0)
                return false;

            int c = PlayerData.getDiamonds();
            if (i > c)
                return false;

            c -= i;
            PlayerData.setDiamonds(c);
            DiamondsChange.call(c);

            logConsumeDiamonds(i, sdc, addInfo, addInfoString);
            return true;
        }

        // 부스트 추가
        public void addBoosts(String name, int count, AddBoostChannel abc)
        {
            // Negative counts are ignored. Otherwise the new total is stored and a confirm popup
            // shows the amount gained and the new total, whatever the channel.
            if (count < 0)
                return;

            int c = count + PlayerData.getBoostAmount(name);
            PlayerData.setBoostAmount(name, c);

            String s = String.Format(Text.earnBoost, Text.boostNames[name], count.ToString("N0"), c.ToString("N0")); // {0}을(를) {1}개 획득했습니다.
            _popupController.callIncidentFuncs(PopupIncident.CONFIRM, (int)view.ConfirmPopup.Type.GOOD, null, s);

            // Only the two reward channels are reported to analytics; UNDEFINED has no case.
            switch (abc)
            {
                case AddBoostChannel.BYNOTICEREWARD:
                    AnalyticsManager.newResourceEventEarnBoostsByNotice(name, count);
                    AnalyticsManager.newDesignEarnByNotice(name, count);
                    break;
                case AddBoostChannel.BYPRIVATEREWARD:
                    AnalyticsManager.newResourceEventEarnBoostsByPrivate(name, count);
                    break;
            }
        }

        // 부스트 개수 리턴
        public int getBoostAmount(String name)
        {
            return PlayerData.getBoostAmount(name);
        }

        // 부스트 사용
        public bool subBoosts(String name, int count)
        {
            if (count < 0)
                return false;

            // A failed check leaves the stored amount unchanged and logs nothing; a successful use
            // is logged as an earned-boost use.
            int c = PlayerData.getBoostAmount(name);
            if (count > c)
                return false;

            c -= count;
            PlayerData.setBoostAmount(name, c);

            AnalyticsManager.newResourceEventUseEarnedBoost(name, count);
            return true;
        }

        /// <summary>
        /// Returns without a popup for any channel other than BYAD, BYCASH and BYCOINS, since no
        /// message is built for those channels.
        /// </summary>
        private void showAddDiamondConfirmPopup(int diamonds, AddDiamondsChannel adc, int addInfo)
        {
            string s;

            switch (adc)
            {
                case AddDiamondsChannel.BYAD:
                    s = String.Format(Text.successToBuyDiamondsByAd, diamonds.ToString("N0")); // 광고를 끝까지 시청해 주셔서 감사합니다.\n{0} 다이아몬드를 획득했습니다.
                    break;
                case AddDiamondsChannel.BYCASH: // 결제를 통해 다이아몬드를 구매했다면...
                    s = String.Format(Text.successToBuyDiamondsByCash, diamonds.ToString("N0")); // 결제가 승인되었습니다.\n{0} 다이아몬드를 획득했습니다.
                    break;
                case AddDiamondsChannel.BYCOINS: // 코인을 통해 다이아몬드를 구매했다면...
                    // For coin purchases, addInfo carries the coin cost, which is shown before the
                    // diamond amount.
                    s = String.Format(Text.successToBuyDiamondsByCoins, addInfo.ToString("N0"), diamonds.ToString("N0")); // {0} 코인을 소비해 {1} 다이아몬드를 획득했습니다.
                    break;
                default:
                    return;
            }

            _popupController.callIncidentFuncs((int)PopupIncident.CONFIRM, 10, null, s);
        }

        /// <summary>
        /// Reports diamond gains by channel; BYAD records an ad watch together with the diamonds,
        /// and BYCHAPTERREWARD sends addInfoString to the star-reward event.
        /// </summary>
        private void logAddDiamonds(int diamonds, AddDiamondsChannel adc, int addInfo, String addInfoString)
        {
            switch (adc)
            {
                case AddDiamondsChannel.BYAD:
                    AnalyticsData.watchAd(0, diamonds);
                    AnalyticsManager.newResourceEventDiamondByAd(diamonds);
                    break;
                case AddDiamondsChannel.BYCASH:
                    // productId is declared in this case and reused by the later cases, because
                    // all sections of a C# switch share one scope.
                    String productId = addInfoString;
                    AnalyticsData.payCash(diamonds);
                    AnalyticsManager.newResourceEventDiamondByCash(productId, diamonds);
                    break;
                case AddDiamondsChannel.BYCOINS:
                    productId = addInfoString;
                    int coin = addInfo;
                    AnalyticsData.consumeCoins(coin, diamonds, 0);
                    AnalyticsManager.newResourceEventDiamondByCoin(productId, coin, diamonds);
                    break;
                case AddDiamondsChannel.BYCHAPTERREWARD:
                    productId = addInfoString;
                    AnalyticsData.earnDiasByReward(diamonds);
                    AnalyticsManager.newResourceEventDiamondByStarReward(productId, diamonds);
                    break;
                case AddDiamondsChannel.BYNOTICEREWARD:
                    AnalyticsData.earnDiasByReward(diamonds);
                    AnalyticsManager.newResourceEventDiamondByNotice(diamonds);
                    AnalyticsManager.newDesignEarnByNotice("diamond", diamonds);
                    break;
                case AddDiamondsChannel.BYPRIVATEREWARD:
                    AnalyticsData.earnDiasByReward(diamonds);
                    AnalyticsManager.newResourceEventDiamondByPrivate(diamonds);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Reports diamond spending by channel. addInfo is read as coins bought for TOBUYCOINS and
        /// as hearts refilled for TOREFILLPLAYHEARTS, and addInfoString as the chapter id for
        /// TOUNLOCKCHAPTER. In consumeDias the hearts go second and the coins third.
        /// </summary>
        private void logConsumeDiamonds(int diamonds, SubDiamondsChannel sdc, int addInfo, String addInfoString)
        {
            switch (sdc)
            {
                case SubDiamondsChannel.TOBUYCOINS:
                    int coin = addInfo;
                    AnalyticsData.consumeDias(diamonds, 0, coin);
                    AnalyticsManager.newResourceEventCoinByDiamond(diamonds, coin);
                    break;
                case SubDiamondsChannel.TOUNLOCKCHAPTER:
                    String chapterId = addInfoString;
                    AnalyticsData.consumeDias(diamonds, 0, 0);
                    AnalyticsManager.newResourceEventUnlockChapter(chapterId, diamonds);
                    break;
                case SubDiamondsChannel.TOREFILLPLAYHEARTS:
                    int hearts = addInfo;
                    AnalyticsData.consumeDias(diamonds, hearts, 0);
                    // The heart-refill event needs the current stage's chapter and stage ids, so
                    // it is skipped when no stage is active; the consumeDias record is made either
                    // way.
                    PortalToGame.Stage stage = PortalToGame.CurrentStage;
                    if (null != stage)
                    {
                        AnalyticsManager.newResourceEventHeartByDiamond(stage.chapter.id, stage.id, diamonds, hearts);
                    }
                    break;
                case SubDiamondsChannel.TOBUYINFINITEPLAYHEARTS:
                    // Infinite hearts are recorded in AnalyticsData only, with no AnalyticsManager
                    // event.
                    AnalyticsData.consumeDias(diamonds, 0, 0);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Popup incident ids run from 0 to 11 and are used as indexes into the popup controller;
        /// COUNT sizes that controller on initialization and has to stay one past the highest id.
        /// </summary>
        public class PopupIncident
        {
            public static readonly int BUYCOINS = 0;     // 코인 구매 창
            public static readonly int BUYDIAMONDS = 1;  // 다이아몬드 구매 창
            public static readonly int CONFIRM = 2;      // 확인만 가능한 창(IsHideCheckYes를 사용하면 취소만 가능한 창)
            public static readonly int YESNO = 3;        // 예/아니오 선택 창
            public static readonly int BUYCOINS_SUCCESS = 4;        // 코인 구매 성공 창
            public static readonly int SELECT_STAGE = 5; // 스테이지 선택
            public static readonly int SELECT_HERO = 6; // 히어로 선택
            public static readonly int PAUSE = 7; // 일시정지
            public static readonly int OPTION = 8; // 옵션
            public static readonly int START_STAGE = 9; // 스테이지 시작시 팝업.
            public static readonly int VERSIONUP_CONFIRM = 10; // 버전업 관련
            public static readonly int LACKOFDIAMONDS_CONFIRM = 11; // 다이아몬드 부족 확인 창
            public static readonly int COUNT = 12;
        }
    }
}
