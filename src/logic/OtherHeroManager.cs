/*
 * Holds the rival heroes of a stage, one per goal type, in the basic group beside the hero, and
 * pauses or resumes their recorded play together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace logic
{
public class OtherHeroManager
{
	// Rivals take body ids far above the fixed ones in ID.
	private const uint firstBodyId = 1000;

	private Platform _platform;
	private Dictionary<string, OtherHero> _heroes = new Dictionary<string, OtherHero>();

	public OtherHeroManager(Platform platform)
	{
		_platform = platform;
	}

	/// <summary>
	/// Returns null when the goal type already has a rival.
	/// </summary>
	public OtherHero addHero(string goalType, BaseHero.HeroType heroType, Vector3 pos, HeroRecorder recorder)
	{
		if (_heroes.ContainsKey(goalType)) return null;

		var hero = new OtherHero(_platform, (phys.BodyId)(firstBodyId + (uint)_heroes.Count), heroType, recorder);
		hero.setPos(pos);
		if (!_platform.addBody(phys.GID.basic, hero)) return null;

		_heroes.Add(goalType, hero);
		return hero;
	}

	public OtherHero getHero(string goalType)
	{
		OtherHero hero;
		_heroes.TryGetValue(goalType, out hero);
		return hero;
	}

	public void pauseRecordedPlay()
	{
		foreach (var hero in _heroes.Values) hero.pauseRecordedPlay();
	}

	public void resumeRecordedPlay()
	{
		foreach (var hero in _heroes.Values) hero.resumeRecordedPlay();
	}
}
}
