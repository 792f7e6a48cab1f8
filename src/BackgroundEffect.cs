/*
 * Sits on each spawned background effect. Awake caches every child behaviour, particle system and
 * animation so SetPause can switch them off and on together. It also carries the lifetime and slot
 * index the spawner reads, and owns an Update-bucket fiber that is terminated when the object is
 * destroyed.
 */
using Fibers;
using UnityEngine;

public class BackgroundEffect : MonoBehaviour
{
	public float LifeTime;
	public int SlotIndex { get; set; }

	public Fiber fiber = new Fiber(FiberBucket.Update);

	Animation[]     animations;
	MonoBehaviour[] behaviours;
	ParticleSystem[] particleSystems;

	void Awake()
	{
		// Passing true also collects inactive children; the list includes this component itself.
		behaviours = GetComponentsInChildren<MonoBehaviour>(true);
		particleSystems = GetComponentsInChildren<ParticleSystem>(true);
		animations = GetComponentsInChildren<Animation>(true);
	}

	void OnDestroy()
	{
		Fiber.TerminateIfAble(fiber);
	}

	public void SetPause(bool pause)
	{
		for (int i = 0; i < behaviours.Length; ++i)
		{
			if (behaviours[i] != null)
			{
				// Behaviours, particle systems and animations are only touched when still present,
				// since children can be destroyed while the effect lives.
				behaviours[i].enabled = !pause;
			}
		}

		for (int i = 0; i < particleSystems.Length; ++i)
		{
			if (particleSystems[i] == null)
			{
				continue;
			}
			if (pause)
			{
				particleSystems[i].Pause();
			}
			else
			{
				// Play resumes a particle system that was paused.
				particleSystems[i].Play();
			}
		}

		for (int i = 0; i < animations.Length; ++i)
		{
			if (animations[i] != null)
			{
				animations[i].enabled = !pause;
			}
		}
	}
}
