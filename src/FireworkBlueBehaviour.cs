/*
 * Adds sound to a particle firework. Every LateUpdate it copies the live particles and, for each
 * one that will expire before the next frame, plays a random explosion clip. It then starts
 * _crackleMultiplier coroutines that each play a crackle after a delay.
 */
using UnityEngine;
using System.Collections;

using misc;

public class FireworkBlueBehaviour : MonoBehaviour
{
	public float _shootPitchMax = 1.25f;
	public float _shootPitchMin = 0.75f;
	public float _shootVolumeMax = 0.1f;
	public float _shootVolumeMin = 0.05f;
	public float _explosionPitchMax = 1.25f;
	public float _explosionPitchMin = 0.75f;
	public float _explosionVolumeMax = 0.75f;
	public float _explosionVolumeMin = 0.25f;
	public float _crackleDelay = 0.5f;
	public int _crackleMultiplier = 2;
	public float _cracklePitchMax = 1.25f;
	public float _cracklePitchMin = 0.75f;
	public float _crackleVolumeMax = 0.1f;
	public float _crackleVolumeMin = 0.05f;

	public void LateUpdate()
	{
		// The buffer is re-allocated each frame at the current particle count.
		ParticleSystem.Particle[] list = new ParticleSystem.Particle[base.GetComponent<ParticleSystem>().particleCount];
		int numParticlesAlive = base.GetComponent<ParticleSystem>().GetParticles(list);
		for (int i = 0; i < numParticlesAlive; i++)
		{
			// Remaining lifetime under one frame's duration means this particle dies before the
			// next LateUpdate, so each particle triggers its explosion once.
			if (list[i].lifetime < Time.deltaTime)
			{
				SoundManager.Instance().play(SoundManager.Instance().soundFireworkExp[G.random.Next(0, 6)]);
				for(int j = 0; j < _crackleMultiplier; j++)
					StartCoroutine(Crackle(_crackleDelay + j * 0.1f));
			}
		}
	}

	public IEnumerator Crackle(float delay)
	{
		yield return new WaitForSeconds(delay);
		SoundManager.Instance().play(SoundManager.Instance().soundFireworkCrackle[G.random.Next(0, 3)]);
	}
}
