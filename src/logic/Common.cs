/*
 * Holds global tuning values: server endpoints, version strings, world and lane geometry, hero,
 * item and monster parameters, prices and economy rates. The speed and timing group starts at
 * zero, and resetBPM fills it: the method picks a preset by beat rate, then derives the dependent
 * speeds from heroRunningSpeed. Static initializers run in declaration order, so fields computed
 * from heroRunningSpeed hold zero until resetBPM runs.
 */
using System;
using UnityEngine;
using misc;


namespace logic {
	public static class Common {

		////////////////////////////////////////////////
		// server

		public const string cdnServer = "https://cdn.example";
		public const string basicAPIKey = "YOUR_API_KEY";
		public const string basicAPIServer = "https://api.example/prod";

		////////////////////////////////////////////////
		// version

		public static Version version = new Version();
		public static string levelVersion = "1.3-160924";
		public static string moduleVersion = "0.5-160525";

		////////////////////////////////////////////////
		// speed

		public static float speedScale = Settings.superSpeed ? 10f : 2f;

		/// <summary>
		/// Zero until resetBPM assigns the preset for the chosen beat rate.
		/// </summary>
		public static float fixedDeltaTime = 0;
		public static float heroRunningSpeed = 0;
		public static float heroWalkingSpeed = 0;
		public static float timeToReachLane = 0;
		public static float extraHeightForJumpUp = 0;
		public static float initialHeightForJumpDown = 0;
		public static float longJumpCoef = 1.0f;
		/// <summary>
		/// Thirty-three entries, of which only the default resetBPM branch writes indices 17 to 32;
		/// nothing in this class sets the others.
		/// </summary>
		public static float[] doubleJumpCoefs = new float[33];
		public static float highJumperCoef = 0.5f;
		public static float monsterHighJumperCoef = 0.5f;
		public static float airFrictionCoef = 0.5f;
		public static float jumpDownEndCoef = 0.5f;
		public static float timeToPassThroughLane = 0;
		public static uint seqUnitDelta = 0;
		public static float timeUnitDelta = 0;
		public static Vector3 gravity = new Vector3();
		public static Vector3 initialVelForOneLaneJump = new Vector3();

		public static float heroRestorationAccX = 12.5f;
		public static float heroAccSpeedXSmall = 0f;
		public static float heroAccSpeedXBig = 0f;
		public static float heroMaxAddSpeed = 0f;

		public static float discreteRatio = 10000f;

		////////////////////////////////////////////////
		// world

		// u = 0.8 d = u/3
		public static float U = 0.8f;
		/// <summary>
		/// Lengths below are multiples of U. For example, cameraWidth is 0.8 * 16 = 12.8 and
		/// cameraDampXTime is 0.125 / 0.64 ≈ 0.195.
		/// </summary>
		public static float worldUnitWidth = U;
		public static UnitPos cameraWidthUnitSize = 16;
		public static float cameraWidth = U*cameraWidthUnitSize;
		public static float cameraHeight = 7.2f;
		public static float cameraInitialPosX = U*2;
		public static float cameraDampYTime = 0.08f;
		public static float cameraDampXTime = 0.125f/U/U;
		/// <summary>
		/// resetBPM overwrites this for each beat rate.
		/// </summary>
		public static float cameraDampXCompensation = -U*1;
		public static float cameraXDiffFromHero = U*1.25f;

		////////////////////////////////////////////////
		// lane

		public static int lanesCount = 5;
		public static float lanesInitialHeight = 1f;
		/// <summary>
		/// Lanes are 1.68 apart, and lanesSubYDistance is a third of that, 0.56.
		/// </summary>
		public static float lanesYDistance = U*2.1f;
		public static float lanesSubYDistance = lanesYDistance/3f;
		public static float lanesYDistanceForVillage = U*2.1f;
		public static float laneUnitWidth = U;
		public static float laneVerticalCenterHeight = 0.22f - 0.08f;
		public static float emptyLaneSideBufferWidth = U/4f;
		public static uint extraLaneUnitSize = 2;

		////////////////////////////////////////////////
		// wall

		public const int minEntityUnitSizeOutOfCamera = 5;
		public static float wallsInitialHeight = 1;
		public static float wallUnitWidth = U*2;

		////////////////////////////////////////////////
		// hero

		public static int heroMaxTreeLife = 0;
		public static int heroMaxLife = 2;
		public static int heroStartLife = 1;
		public static uint heroWalkOverSeqCount = 2;
		public static float heroRadius = 0.4f;
		public static float heroTouchRadius = 0.45f;
		public static float heroTouchRadiusForItem = 0.61f;
		public static float heroInitialPosX = 0;
		public static float heroInitialPosXForVillage = 3.5f;
		public static float heroBurningSec = 1f;
		public static float heroRespawnIntervalSec = 0.8f;
		public static float heroRestAfterRespawnSec = 1f;
		public static float heroInvincibleSec = 2f;
		public static float heroSpeedUpShoutTermSec = 0.5f;

		////////////////////////////////////////////////
		// hero actions

		////////////////
		// stage

		public static int heroStartPos = 11;
		public static int heroGoalPos = -16;
		/// <summary>
		/// Evaluates to -13, and otherHeroEndPos to -10.
		/// </summary>
		public static int heroEndPos = heroGoalPos + 3;
		public static int otherHeroEndPos = heroEndPos + 3;

		////////////////////////////////////////////////
		// item

		public static float basicItemRadius = 0.28f;

		////////////////////////////////////////////////
		// obstacle

		public static float basicObstacleRadius = 0.2f;

		////////////////////////////////////////////////
		// monster

		public static float basicMonsterRadius = 0.2f;
		public static int basicMonsterHP = 1;

		////////////////////////////////////////////////
		// boost and tile effect

		public static float basicEquipmentRadius = 0f;
		public static int[] boostPrices = {1000, 500, 200, 1000};
		public static float boostMagnetInitDist = 2f;
		public static float boostMagnetMaxDist = 8f;
		public static float boostMagnetCoef = 800f;
		/// <summary>
		/// These five are computed while heroRunningSpeed is still zero, so they read zero until
		/// resetBPM recomputes them. resetBPM uses tile factors of 1 and -0.5 rather than 0.6 and
		/// -0.6.
		/// </summary>
		public static float boostMagnetMaxSpeed = heroRunningSpeed*3.5f;
		public static float speedTileSpeed = heroRunningSpeed*0.6f;
		public static float slowTileSpeed = -heroRunningSpeed*0.6f;
		public static float speedTileSpeedForMonster = heroRunningSpeed*0.25f;
		public static float slowTileSpeedForMonster = -heroRunningSpeed*0.25f;
		public static float basicEffectRadius = 1f;


		////////////////////////////////////////////////
		// mission

		public static int stageMissionMaxGrade = 3;

		////////////////////////////////////////////////
		// attack

		public static readonly Vector3 swordLocalPos = new Vector3(0.8f, 0.2f, 0f);
		public static readonly float swordReach = 1.2f;
		public static readonly uint attackLogicFrameCount = 6;

		////////////////////////////////////////////////
		// common

		public static uint slotCapacity = 64;
		public static int bagCapacity = 9;

		public static int reserveCountEffect = 20;
		public static int reserveCountItem = 100;
		public static int reserveCountEachObstacle = 100;
		public static int reserveCountEachMonster = 30;
		public static int reserveCountEachEquipment = 3;

		public static int coinValueBit = 1;
		public static int coinValueCoin = 5;
		public static int coinValueRing = 10;
		public static int smallItemPixelWidth = 25;

		////////////////////////////////////////////////
		// account setting (advance play)

		public static int minimumChapterHighScore = 10000;
		public static int minimumHighScore = 50000;
		public static int ScoreForOneCoin = 100;
		public static int ScoreForOneDist = 5;
		public static int ScoreForOneMonster = 100;

		public static int CoinsForOneDia = 500;
		public static int CoinsFromOneDia = 100;

		public static int InitialBoostAmount = 3;
		public static int InitialDiamonds = 15;

		/// <summary>
		/// Calls Reserve on Effect, Item, Monster, Obstacle and Equipment in turn.
		/// </summary>
		public static void reserveLogicObjects() {
			Effect.Reserve();
			Item.Reserve();
			Monster.Reserve();
			Obstacle.Reserve();
			Equipment.Reserve();
		}

		public static int InitialPlayHearts = 7;
		public static int RefillPlayHeartsByWaiting = 5;
		public static int RefillPlayHeartsByAd = 7;
		public static int DiaCostForInfinitePlayHearts = 20000;
		public static int DiaCostForRefillPlayHearts = 10;
		public static int RefillPlayHeartsByDias = 7;

		////////////////////////////////////////////////
		// etc

		public static long secTimeForRefillPlayHearts = 120;
		public static float probabilityForInterStageAd = 0.33f;
		public static long secWaitingTimeForRewardedAd = 3600L;

		/// <summary>
		/// Selects one of four presets: 128, 150 and 200 have their own values, and every other bpm
		/// takes the default branch. It then derives timeUnitDelta, rebuilds misc.Math and
		/// recomputes the speeds that depend on heroRunningSpeed.
		/// </summary>
		public static void resetBPM(int bpm) {
			
			if (bpm == 128) {
				fixedDeltaTime = 1/96f;
				heroRunningSpeed = speedScale*U* 32f/15f;
				timeToReachLane = 0.39f;
				extraHeightForJumpUp = 0.09f;
				initialHeightForJumpDown = 0.06f;
				longJumpCoef = 0.73f;
				timeToPassThroughLane = timeToReachLane + 0.01f;
				seqUnitDelta = 45;
				cameraDampXCompensation = -U*0.6f;
			} else if(bpm == 150) {
				fixedDeltaTime = 0.01f;
				heroRunningSpeed = speedScale*U* 2.50f;
				timeToReachLane = 0.34f;
				extraHeightForJumpUp = 0.08f;
				initialHeightForJumpDown = 0.05f;
				longJumpCoef = 0.65f;
				timeToPassThroughLane = timeToReachLane + 0.01f;
				seqUnitDelta = 40;
				cameraDampXCompensation = -U*0.4f;
			} else if(bpm == 200) {
				fixedDeltaTime = 0.01f;
				heroRunningSpeed = speedScale*U* 3.33333333333333f;
				timeToReachLane = 0.25f;
				extraHeightForJumpUp = 0.1f;
				initialHeightForJumpDown = 0.06f;
				longJumpCoef = 0.73f;
				timeToPassThroughLane = timeToReachLane + 0.01f;
				seqUnitDelta = 30;
				cameraDampXCompensation = -U*0.2f*speedScale;
			} else {
				fixedDeltaTime = 1/64f;
				heroRunningSpeed = speedScale*U* 4;
				// heroWalkingSpeed, jumpDownEndCoef, doubleJumpCoefs and the high-jumper and
				// air-friction coefficients are set only in this branch. The other presets keep
				// whatever values those fields held.
				heroWalkingSpeed = speedScale*U* 2;
				timeToReachLane = 0.22f;
				extraHeightForJumpUp = 0.16f;
				initialHeightForJumpDown = 0.04f;
				longJumpCoef = 0.57f;
				jumpDownEndCoef = 0.58f;
				doubleJumpCoefs[17] = 0.465f;
				doubleJumpCoefs[31] = 1;
				doubleJumpCoefs[32] = 1;
				// Linear ramp from index 17 to index 31: doubleJumpCoefs[i] = 0.465 + 0.535*(i -
				// 17)/14, so index 24 gets 0.7325.
				for(int i = 18; i < 31; i++) {
					float min = doubleJumpCoefs[17];
					float max = doubleJumpCoefs[31];
					float diff = max - min;
					doubleJumpCoefs[i] = min + diff*(i - 17)/14f;
				}
				monsterHighJumperCoef = 1.39f;
				highJumperCoef = 2.5f;
				airFrictionCoef = 2.9525f;
				timeToPassThroughLane = timeToReachLane + 0.01f;
				seqUnitDelta = 64/4;
				cameraDampXCompensation = -U*1f;
			}
			// Seconds per sequence unit: 16 * 1/64 = 0.25 in the default preset, 45/96 = 0.46875
			// at 128, 0.4 at 150 and 0.3 at 200.
			timeUnitDelta = seqUnitDelta*fixedDeltaTime;
			misc.Math.build();
			
			// For the default preset without superSpeed, heroRunningSpeed is 2 * 0.8 * 4 = 6.4.
			// That gives a magnet cap of 22.4, a speed tile of 6.4, a slow tile of -3.2, and
			// acceleration values of 2.56, 5.76 and 7.68.
			boostMagnetMaxSpeed = heroRunningSpeed*3.5f;
			speedTileSpeed = heroRunningSpeed;
			slowTileSpeed = -heroRunningSpeed*0.5f;
			speedTileSpeedForMonster = heroRunningSpeed*0.25f;
			slowTileSpeedForMonster = -heroRunningSpeed*0.25f;

			heroAccSpeedXSmall = heroRunningSpeed*0.4f;
			heroAccSpeedXBig = heroRunningSpeed*0.9f;
			heroMaxAddSpeed = heroRunningSpeed*1.2f;
		}
	}
}
