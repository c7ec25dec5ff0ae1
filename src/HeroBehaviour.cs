/*
 * Blinks the SpriteRenderer on this object through a coroutine. Only one blink runs at a time, and
 * StopBlink ends it early through a shared flag. The renderer is always left visible when the
 * blink finishes.
 */
using UnityEngine;
using System.Collections;

public class HeroBehaviour : MonoBehaviour
{
	bool _isBlinking = false;
	bool _needToStopBlink = false;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Returns false without starting anything while a blink is running. With nTimes ≤ 0 the loop
	/// is skipped and the sprite simply stays visible.
	/// </summary>
	public bool Blink(int nTimes, float timeOn, float timeOff)
	{
		if (_isBlinking)
		{
			return false;
		}
		StartCoroutine(RunBlink(nTimes, timeOn, timeOff));
		return true;
	}

	public void StopBlink()
	{
		_needToStopBlink = true;
	}

	IEnumerator RunBlink(int nTimes, float timeOn, float timeOff)
	{
		_isBlinking = true;
		_needToStopBlink = false;

		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		while (nTimes > 0)
		{
			renderer.enabled = true;
			yield return new WaitForSeconds(timeOn);
			// The stop flag is checked only after each wait, so StopBlink takes effect up to
			// timeOn or timeOff seconds later.
			if (_needToStopBlink)
			{
				break;
			}
			renderer.enabled = false;
			yield return new WaitForSeconds(timeOff);
			nTimes--;

			if (_needToStopBlink)
			{
				break;
			}
		}
		renderer.enabled = true;
		_isBlinking = false;
	}
}
