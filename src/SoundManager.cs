/*
 * Keeps one shared set of named sound effects, each a clip with a volume, and plays them through a
 * pool of AudioSource components on the scene object named AudioSourcePool. loadAll fills the
 * named entries by looking clips up through load, then builds the per-hero shout table. play
 * borrows a pooled source, gives it the entry's clip, its volume and the current mute flag, and
 * tracks it. update must then be called repeatedly: it re-applies the mute flag to sources still
 * playing and hands finished ones back to the pool. Instance creates the single object lazily, and
 * the constructor needs the pool object to exist in the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using logic;
using misc;

/// <summary>
/// Reached only through Instance, so every caller shares the same pool, mute flag and loaded clips.
/// </summary>
class SoundManager
{

	/// <summary>
	/// Volume given to each new pooled source and to any SoundType not given another; loadAll
	/// overrides it per entry, for example 0.9 for soundGainTarget and 0.25 for the boost selection
	/// sounds.
	/// </summary>
	const float soundDefaultVolume = 0.6f;

	// Sound Object Pooling
	private ObjectPool<AudioSource> _audioSourcePool;
	private GameObject _audioSourcePoolObject;
	/// <summary>
	/// Sources handed out by play that update still watches; a source leaves this set only when
	/// update finds it stopped and returns it to the pool.
	/// </summary>
	private HashSet<AudioSource> _playingSources = new HashSet<AudioSource>();
	/// <summary>
	/// Scratch set that update refills and swaps with _playingSources on each call, so no new set
	/// is allocated per call and the set being enumerated is never modified.
	/// </summary>
	private HashSet<AudioSource> _playingSourcesBackup = new HashSet<AudioSource>();

	// Sound Effect Variables
	public class SoundType
	{
		/// <summary>
		/// Clip and volume pair that play reads; an entry whose clip is null is skipped by play and
		/// nothing sounds.
		/// </summary>
		private AudioClip _audioClip;
		private float _volume = soundDefaultVolume;

		public SoundType()
		{
		}

		public AudioClip get(){ return _audioClip; }
		public float getVolume() { return _volume; }
		/// <summary>
		/// Calling with no arguments clears the clip and resets the volume to 0.6, which makes play
		/// return null for this entry; loadAll does this for soundStart.
		/// </summary>
		public void set(AudioClip audioClip = null, float volume = soundDefaultVolume)
		{
			_audioClip = audioClip;
			_volume = volume;
		}
	}

	/// <summary>
	/// Copied onto a source by play when it starts and by update on every pass while it plays, so a
	/// change through setMute reaches sounds already playing at the next update.
	/// </summary>
	bool _muted;

	/// <summary>
	/// Indexed as [hero type][shout slot][variant]; loadHeroShouts fills it, index 0 is null and
	/// the slots follow the order used in loadEachHeroShout.
	/// </summary>
	public List<List<List<SoundType>>> soundHeroShout;

	public SoundType soundStart = new SoundType();
	public SoundType soundGameOver = new SoundType();
	public SoundType soundJumpUp = new SoundType();
	public SoundType soundJumpDown = new SoundType();
	public SoundType soundJumpDownShort = new SoundType();
	public SoundType soundFallDown = new SoundType();
	public SoundType soundGetItemCoin = new SoundType();
	public SoundType soundGetItemDefault = new SoundType();
	public SoundType soundGainTarget = new SoundType();
	public SoundType soundHitByTrap = new SoundType();
	public SoundType soundHitByBanana = new SoundType();
	public SoundType soundPushByMonster = new SoundType();
	public SoundType soundBurning = new SoundType();
	public SoundType soundOverTheBottomMargin = new SoundType();
	/// <summary>
	/// Array sizes are fixed here and loadAll sets each index explicitly, so an element added to an
	/// array stays without a clip until a matching set call is added, and play skips it.
	/// </summary>
	public SoundType[] soundSwordWhooshes = new SoundType[] { new SoundType(), new SoundType() };
	public SoundType[] soundSwordHits = new SoundType[] { new SoundType(), new SoundType(), new SoundType() };
	public SoundType soundCollideWall = new SoundType();
	public SoundType soundOpenBox = new SoundType();
	public SoundType soundLaneAppear = new SoundType();
	public SoundType soundBeeAppearing = new SoundType();
	public SoundType soundSlimeAppearing = new SoundType();
	public SoundType soundFireAppearing = new SoundType();
	public SoundType soundPortalGateClick = new SoundType();
	public SoundType soundHeartTreeClick = new SoundType();
	public SoundType soundVillageChestClick = new SoundType();
	public SoundType soundObtainHeart = new SoundType();
	public SoundType soundHeartAppear = new SoundType();
	public SoundType soundTrap = new SoundType();
	public SoundType soundCircularSaw = new SoundType();
	public SoundType soundPoopSurprise = new SoundType();
	public SoundType soundClick = new SoundType();
	public SoundType soundBuyBoost = new SoundType();
	public SoundType soundBuyCoins = new SoundType();
	public SoundType soundClickBoost = new SoundType();
	public SoundType soundClickDiamond = new SoundType();
	public SoundType soundClickFreeDiamond = new SoundType();
	public SoundType soundBuyDiamond = new SoundType();
	public SoundType soundError = new SoundType();
	public SoundType soundSelectBoost = new SoundType();
	public SoundType soundDeselectBoost = new SoundType();
	public SoundType soundNoticeAlert = new SoundType();
	public SoundType soundNoticeSlideIn = new SoundType();
	public SoundType soundNoticeSlideOut = new SoundType();
	public SoundType soundSkull = new SoundType();
	public SoundType soundJumper = new SoundType();
	public SoundType soundStoneImpact = new SoundType();
	public SoundType soundStoneImpactSmall = new SoundType();
	public SoundType soundStoneImpactSmallest = new SoundType();
	public SoundType soundAlert = new SoundType();
	public SoundType soundAlertInit = new SoundType();
	public SoundType soundWhooshAir = new SoundType();
	public SoundType soundUIReady = new SoundType();
	public SoundType soundUIStart = new SoundType();
	public SoundType soundUIComplete = new SoundType();
	public SoundType soundUICompleteStar = new SoundType();
	public SoundType[] soundUIPoints = new SoundType[] { new SoundType(), new SoundType() };
	public SoundType[] soundDrawBow = new SoundType[] { new SoundType(), new SoundType() };
	public SoundType[] soundShootArrow = new SoundType[] { new SoundType(), new SoundType() };
	public SoundType soundBatWait = new SoundType();
	public SoundType soundBatSqueal = new SoundType();
	public SoundType[] soundBombExpl = new SoundType[] { new SoundType(), new SoundType() };
	public SoundType soundBombFuse = new SoundType();
	public SoundType soundBubbleShieldAppear = new SoundType();
	public SoundType soundBubbleShieldBurst = new SoundType();
	public SoundType soundShoutAppear = new SoundType();
	public SoundType soundShoutDisappear = new SoundType();
	public SoundType[] soundHello = new SoundType[] { new SoundType(), new SoundType() };
	public SoundType[] soundFireworkExp = new SoundType[] { new SoundType(), new SoundType(), new SoundType(), new SoundType(), new SoundType(), new SoundType() };
	public SoundType[] soundFireworkCrackle = new SoundType[] { new SoundType(), new SoundType(), new SoundType() };


	/// <summary>
	/// Private so the only way in is Instance.
	/// </summary>
	private SoundManager()
	{
		_muted = false;

		// GameObject.Find only returns active objects, so an active object named AudioSourcePool
		// must be in the scene when the instance is first created; every pooled source is added to
		// it as a component.
		_audioSourcePoolObject = GameObject.Find("AudioSourcePool");

		// Factory the pool uses for new sources: effects, listener effects and reverb zones are
		// bypassed and doppler is off, so every effect plays with the same treatment, and nothing
		// plays until play calls Play.
		_audioSourcePool = new ObjectPool<AudioSource>( () => 
			{
				AudioSource source = _audioSourcePoolObject.AddComponent<AudioSource>();
				source.volume = soundDefaultVolume;
				source.bypassEffects = true;
				source.bypassListenerEffects = true;
				source.bypassReverbZones = true;
				source.dopplerLevel = 0.0f;
				source.playOnAwake = false;
				return source;
			});
		// Asks the pool to reserve 10 sources.
		_audioSourcePool.reserve(10);
	}
	

	private static SoundManager instance = null;
	/// <summary>
	/// Only the bare file name is the key into AudioClips: "gameover.wav" looks up "gameover" and
	/// "Fireworks - Pow001-2.wav" looks up "Fireworks - Pow001-2", so folders and the extension in
	/// callers make no difference.
	/// </summary>
	public AudioClip load(string name)
	{
		return AudioClips.get(Path.GetFileNameWithoutExtension(name));
	}
	public void unload(AudioClip clip)
	{
	}

	/// <summary>
	/// Returns null without touching the pool when the entry or its clip is null. Otherwise the
	/// returned source stays with the pool: once update sees it has stopped it goes back to the
	/// pool and may be handed out again, so a caller should not keep using it after the clip ends.
	/// </summary>
	public AudioSource play(SoundType sound)
	{
		if (sound == null)
		{
			return null;
		}

		AudioClip audioClip = sound.get();

		if (audioClip == null)
		{
			return null;
		}

		AudioSource source = _audioSourcePool.getObject();
		
		// Registered before Play so a later update can reclaim it; a source left out of this set
		// would never go back to the pool.
		_playingSources.Add(source);
		
		source.volume = sound.getVolume();
		source.clip = audioClip;
		// Applies the current flag from the start; update keeps it in step afterwards.
		source.mute = _muted;
		
		source.Play();
		
		return source;
	}

	/// <summary>
	/// Each call sorts the tracked sources into still playing, which keep being tracked and get the
	/// current mute flag, and stopped, which are released to the pool.
	/// </summary>
	public void update ()
	{
		_playingSourcesBackup.Clear();

		// Survivors are copied into the scratch set instead of removing stopped ones here, because
		// removing from a HashSet while enumerating it throws.
		foreach (AudioSource source in _playingSources)
		{
			if (source.isPlaying)
			{
				source.mute = _muted;
				_playingSourcesBackup.Add(source);
			}
			else
			{
				_audioSourcePool.releaseObject(source);
			}
		}

		// Swapping the two sets makes the survivors the tracked set and leaves the old set to be
		// cleared at the start of the next call.
		HashSet<AudioSource> temp = _playingSources;
		_playingSources = _playingSourcesBackup;
		_playingSourcesBackup = temp;
	}

	/// <summary>
	/// Only stores the flag; new sounds take it in play and sounds already playing take it at the
	/// next update.
	/// </summary>
	public void setMute(bool mute){ _muted = mute; }


	/// <summary>
	/// Creates the manager on the first call, which runs the constructor and its pool setup; later
	/// calls return the same object.
	/// </summary>
	public static SoundManager Instance(){
		if (instance == null){
			instance = new SoundManager ();
		}
		return instance;
	}


	/// <summary>
	/// Sets each entry from a clip found through load; volumes other than 0.6 are per-sound
	/// overrides. soundStart is given no clip, so playing it does nothing. Calling this again
	/// overwrites every entry.
	/// </summary>
	public void loadAll ()
	{
		soundStart.set();
		soundGameOver.set(Instance().load ("gameover.wav"), soundDefaultVolume);
		soundJumpUp.set(Instance().load ("Jump1_short.wav"), soundDefaultVolume);
		soundJumpDown.set(Instance().load ("Jump1_short_down.wav"), soundDefaultVolume);
		soundFallDown.set(Instance().load ("Jump1_falldown.wav"), soundDefaultVolume);
		soundJumpDownShort.set(Instance().load ("Land.wav"), soundDefaultVolume);		
		soundGetItemCoin.set(Instance().load ("item_coin.wav"), soundDefaultVolume);
		soundGetItemDefault.set(Instance().load ("item_default.wav"), soundDefaultVolume);
		soundGainTarget.set(Instance().load ("gain_target.wav"), 0.9f);		
		soundHitByTrap.set(Instance().load ("hitbyobs1.wav"), soundDefaultVolume);
		soundHitByBanana.set(Instance().load ("hitbybanana.wav"), soundDefaultVolume);		
		soundPushByMonster.set(Instance().load ("pushbymon2.wav"), soundDefaultVolume);
		soundBurning.set(Instance().load ("Burning_mono.wav"), soundDefaultVolume);

		soundOverTheBottomMargin.set(Instance().load ("UI_Error_Orchestral_Brass_stereo.wav"), soundDefaultVolume);

		soundSwordWhooshes[0].set(Instance().load ("Sword_Whoosh_1.wav"), soundDefaultVolume);
		soundSwordWhooshes[1].set(Instance().load ("Sword_Whoosh_2.wav"), soundDefaultVolume);
		soundSwordHits[0].set(Instance().load ("Sword_Hit_1.wav"), soundDefaultVolume);
		soundSwordHits[1].set(Instance().load ("Sword_Hit_2.wav"), soundDefaultVolume);
		soundSwordHits[2].set(Instance().load ("Sword_Hit_3.wav"), soundDefaultVolume);
		soundCollideWall.set(Instance().load ("Collide_Wall2.wav"), soundDefaultVolume);

		// Relics
		soundLaneAppear.set(Instance().load ("laneAppear.wav"), 0.9f);
		soundBeeAppearing.set(Instance().load ("Bee_Buzzing.wav"), soundDefaultVolume);
		soundSlimeAppearing.set(Instance().load ("Slime_Walk.wav"), soundDefaultVolume);
		soundFireAppearing.set(Instance().load ("Fire_Burn_Appear.wav"), 0.3f);
		soundOpenBox.set(Instance().load ("openbox.wav"), soundDefaultVolume);

		soundPortalGateClick.set(Instance().load ("PortalGateClick.wav"), 0.8f);
		soundHeartTreeClick.set(Instance().load ("HeartTreeClick.wav"), soundDefaultVolume);
		soundVillageChestClick.set(Instance().load ("VillageChestClick.wav"), soundDefaultVolume);
		soundObtainHeart.set(Instance().load ("ObtainHeart.wav"), soundDefaultVolume);
		soundHeartAppear.set(Instance().load ("HeartAppear.wav"), soundDefaultVolume);

		// relics..
		soundTrap.set(Instance().load ("Trap.wav"), soundDefaultVolume);
		soundCircularSaw.set(Instance().load ("CircularSaw.wav"), soundDefaultVolume);
		soundPoopSurprise.set(Instance().load ("poopSurprise.wav"), 0.4f);
		soundClick.set(Instance().load ("click.wav"), soundDefaultVolume);

		soundBuyBoost.set(Instance().load ("buyBoost.wav"), soundDefaultVolume);
		soundBuyCoins.set(Instance().load ("buyCoins.wav"), soundDefaultVolume);
		soundClickBoost.set(Instance().load ("clickBoost.wav"), soundDefaultVolume);
		soundClickDiamond.set(Instance().load ("clickDiamond.wav"), soundDefaultVolume);
		soundClickFreeDiamond.set(Instance().load ("clickFreeDiamond.wav"), 0.8f);
		soundBuyDiamond.set(Instance().load ("buyDiamond.wav"), soundDefaultVolume);
		soundError.set(Instance().load ("error.wav"), soundDefaultVolume);
		soundSelectBoost.set(Instance().load ("selectBoost.wav"), 0.25f);
		soundDeselectBoost.set(Instance().load ("deselectBoost.wav"), 0.25f);
		soundNoticeAlert.set(Instance().load ("noticeAlert.wav"), soundDefaultVolume);
		soundNoticeSlideIn.set(Instance().load ("noticeSlideIn.wav"), 0.3f);
		soundNoticeSlideOut.set(Instance().load ("noticeSlideOut.wav"), 0.4f);

		soundSkull.set(Instance().load ("skull.wav"), soundDefaultVolume);
		soundJumper.set(Instance().load ("jumper.wav"), 0.7f);

		soundStoneImpact.set(Instance().load ("stoneImpact.wav"), soundDefaultVolume);
		soundStoneImpactSmall.set(Instance().load ("stoneImpactSmall.wav"), soundDefaultVolume);
		soundStoneImpactSmallest.set(Instance().load ("stoneImpactSmallest.wav"), soundDefaultVolume);
		soundAlert.set(Instance().load ("alert.wav"), soundDefaultVolume);
		soundAlertInit.set(Instance().load ("alertInit.wav"), soundDefaultVolume);
		soundWhooshAir.set(Instance().load ("whooshAir.wav"), soundDefaultVolume);

		soundUIComplete.set(Instance().load ("complete.wav"), soundDefaultVolume);
		soundUIReady.set(Instance().load ("ready.wav"), soundDefaultVolume);
		soundUIStart.set(Instance().load ("startAfterReady.wav"), soundDefaultVolume);
		soundUICompleteStar.set(Instance().load ("completeStar.wav"), soundDefaultVolume);
		soundUIPoints[0].set(Instance().load ("ui_point_1.wav"), soundDefaultVolume);
		soundUIPoints[1].set(Instance().load ("ui_point_2.wav"), soundDefaultVolume);

		soundDrawBow[0].set(Instance().load ("drawBow1.wav"), soundDefaultVolume);
		soundDrawBow[1].set(Instance().load ("drawBow2.wav"), soundDefaultVolume);
		soundShootArrow[0].set(Instance().load ("shootArrow1.wav"), soundDefaultVolume);
		soundShootArrow[1].set(Instance().load ("shootArrow2.wav"), soundDefaultVolume);

		soundBatWait.set(Instance().load ("batWait.wav"), soundDefaultVolume);
		soundBatSqueal.set(Instance().load ("batSqueal.wav"), soundDefaultVolume);
		soundBombExpl[0].set(Instance().load ("bombExpl1.wav"), soundDefaultVolume);
		soundBombExpl[1].set(Instance().load ("bombExpl2.wav"), soundDefaultVolume);
		soundBombFuse.set(Instance().load ("bombFuse.wav"), soundDefaultVolume);
		soundBubbleShieldAppear.set(Instance().load ("bubbleShieldAppear.wav"), soundDefaultVolume);
		soundBubbleShieldBurst.set(Instance().load ("bubbleShieldBurst.wav"), 0.8f);

		soundShoutAppear.set(Instance().load ("shout_appear.wav"), 0.5f);
		soundShoutDisappear.set(Instance().load ("shout_disappear.wav"), soundDefaultVolume);


		// Hero Shouts

		soundHello[0].set(Instance().load ("dt-hello1.wav"), soundDefaultVolume);
		soundHello[1].set(Instance().load ("sg-hello1.wav"), soundDefaultVolume);

		soundFireworkExp[0].set(Instance().load ("Fireworks - Pow001.wav"), 0.4f);
		soundFireworkExp[1].set(Instance().load ("Fireworks - Pow001-2.wav"), 0.4f);
		soundFireworkExp[2].set(Instance().load ("Fireworks - Pow002.wav"), 0.4f);
		soundFireworkExp[3].set(Instance().load ("Fireworks - Pow002-2.wav"), 0.4f);
		soundFireworkExp[4].set(Instance().load ("Fireworks - Pow003.wav"), 0.4f);
		soundFireworkExp[5].set(Instance().load ("Fireworks - Pow004.wav"), 0.4f);
		soundFireworkCrackle[0].set(Instance().load ("Fireworks - Crackle001.wav"), 0.4f);
		soundFireworkCrackle[1].set(Instance().load ("Fireworks - Crackle002.wav"), 0.4f);
		soundFireworkCrackle[2].set(Instance().load ("Fireworks - Crackle003.wav"), 0.4f);

		// Builds the shout table from scratch, so a second loadAll replaces the table rather than
		// appending to it.
		loadHeroShouts();

	}

	void loadHeroShouts()
	{
		// arr: 0 start, 1 restart, 2 double jump, 3 fall die, 4 speed up, 5 effect end, 6 banana, 7~8 die;
		soundHeroShout = new List<List<List<SoundType>>>();
		// Placeholder at index 0 so hero types 1 to 4 index the outer list directly.
		soundHeroShout.Add(null);
		for (int i = 0; i < 4; ++i) {
			soundHeroShout.Add(new List<List<SoundType>>());
		}

		// Each number is the variant count for the slot at the same position: dt's first 5 loads
		// dt-start1.wav to dt-start5.wav, and its last 8 loads dt-die21.wav to dt-die28.wav.
		loadEachHeroShout(1, "dt", new int[] {5,4,5,1,6,3,6,3,8}, 0.4f);
		loadEachHeroShout(2, "sg", new int[] {5,4,4,1,6,4,6,3,3}, 0.4f);
		// Hero types 3 and 4 get all nine slots with no variants, so every slot list for them is
		// empty.
		loadEachHeroShout(3, "default", new int[] {0,0,0,0,0,0,0,0,0});
		loadEachHeroShout(4, "default", new int[] {0,0,0,0,0,0,0,0,0});
	}

	/// <summary>
	/// Appends nine empty slot lists to the hero's entry, then fills them in the fixed order start,
	/// restart, doublejump, falldie, speed, clear, banana, die1, die2. sizes needs at least nine
	/// elements. The hero's entry must exist and be empty beforehand, or slots 0 to 8 would point
	/// at lists added earlier.
	/// </summary>
	void loadEachHeroShout(int heroType, string prefix, int[] sizes, float volume = soundDefaultVolume)
	{
		for (int i = 0; i < 9; ++i) {
			soundHeroShout[heroType].Add(new List<SoundType>());
		}
		
		addHeroVoice(soundHeroShout[heroType][0], prefix + "-start", sizes[0], volume);
		addHeroVoice(soundHeroShout[heroType][1], prefix + "-restart", sizes[1], volume);
		addHeroVoice(soundHeroShout[heroType][2], prefix + "-doublejump", sizes[2], volume);
		addHeroVoice(soundHeroShout[heroType][3], prefix + "-falldie", sizes[3], volume);
		addHeroVoice(soundHeroShout[heroType][4], prefix + "-speed", sizes[4], volume);
		addHeroVoice(soundHeroShout[heroType][5], prefix + "-clear", sizes[5], volume);
		addHeroVoice(soundHeroShout[heroType][6], prefix + "-banana", sizes[6], volume);
		addHeroVoice(soundHeroShout[heroType][7], prefix + "-die1", sizes[7], volume);
		addHeroVoice(soundHeroShout[heroType][8], prefix + "-die2", sizes[8], volume);
	}

	/// <summary>
	/// Variant numbers start at 1: size 3 with file "sg-die2" loads sg-die21.wav, sg-die22.wav and
	/// sg-die23.wav. Size 0 adds nothing.
	/// </summary>
	void addHeroVoice(List<SoundType> voices, string file, int size, float volume)
	{
		for (int i = 0; i < size; ++i) {
			SoundType soundType = new SoundType();
			soundType.set(Instance().load(file + (i + 1).ToString() + ".wav"), volume);
			voices.Add(soundType);
		}
	}
};
