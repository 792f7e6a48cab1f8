/*
 * Spawns pooled background effects along the x axis as this spawner's transform moves. Initialize
 * fills each Effect's pool and subscribes to pause changes, Update feeds each Effect the current x
 * while the game is unpaused, and Deinitialize destroys every instance and unsubscribes. Normal
 * effects spawn on a timer inside repeating active windows and are recycled after a lifetime or
 * once the spawner passes a set distance. Sequence effects fill fixed slots every ActiveEvery
 * units inside a window around the position. During play, instances are deactivated and returned
 * to the pool instead of being destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fibers;

public class BackgroundEffectsSpawner : MonoBehaviour
{
	[Serializable]
	public class Effect
	{
		public GameObject prefab;

		public float SpawnFequency = 1.0f;
		public int SpawnQuantity = 1;
		public float ActiveOffset;
		public float ActiveEvery;
		public float ActiveRange;
		public int poolSize = 1;
		public Vector2 spawnRange;

		public float SpawnZPosition;

		public enum SpawnBehavior
		{
			Normal,
			Sequence
		}
		
		public SpawnBehavior spawnBehavior;

		/// <summary>
		/// Create moves an instance from pool to activeEffects, and Destroy moves it back.
		/// </summary>
		List<BackgroundEffect> activeEffects;
		List<BackgroundEffect> pool;
		/// <summary>
		/// Seconds since the last spawn burst.
		/// </summary>
		float timer;

		public float aliveDistance;

		/// <summary>
		/// Slot window from the last rescan; the sequence only rescans when the window changes.
		/// </summary>
		int previousEndSlot;
		int previousStartSlot;

		BackgroundEffect Create()
		{
			BackgroundEffect effect;

			// An empty pool makes a new instance, so poolSize only sets how many are created in
			// advance.
			if (pool.Count == 0)
			{
				effect = ((GameObject)GameObject.Instantiate(prefab)).GetComponent<BackgroundEffect>();
			}
			else
			{
				// Taking the last element avoids shifting the rest of the list.
				effect = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
			}

			activeEffects.Add(effect);
			effect.gameObject.SetActive(true);
			return effect;
		}

		public void Deinitialize()
		{
			foreach (BackgroundEffect effect in pool)
			{
				GameObject.Destroy(effect.gameObject);
			}

			foreach (BackgroundEffect effect in activeEffects)
			{
				GameObject.Destroy(effect.gameObject);
			}

			pool.Clear();
			activeEffects.Clear();
		}

		void Destroy(BackgroundEffect effect)
		{
			effect.gameObject.SetActive(false);
			pool.Add(effect);
			activeEffects.Remove(effect);
		}

		bool DoesEffectExistsWithSlotIndex(int slot)
		{
			for (int i = 0; i < activeEffects.Count; ++i)
			{
				if (activeEffects[i].SlotIndex == slot)
				{
					return true;
				}
			}
			return false;
		}

		public void Initialize()
		{
			activeEffects = new List<BackgroundEffect>();
			pool = new List<BackgroundEffect>();

			for (int i = 0; i < poolSize; ++i)
			{
				// Prewarming: each new instance is deactivated and placed in the pool at once.
				Destroy(((GameObject)GameObject.Instantiate(prefab)).GetComponent<BackgroundEffect>());
			}
		}
		
		/// <summary>
		/// Wraps distance into one period and reports whether it falls in the first ActiveRange
		/// units; this needs a positive ActiveEvery. With ActiveEvery 100 and ActiveRange 30: 120
		/// gives 20 (active), 250 gives 50 (inactive), and -20 gives 80 (inactive).
		/// </summary>
		public bool IsActive(float distance)
		{
			while (distance < 0.0f)
			{
				distance += ActiveEvery;
			}
			distance %= ActiveEvery;
			return distance < ActiveRange;
		}

		public void SetPause(bool pause)
		{
			for (int i = 0; i < activeEffects.Count; ++i)
			{
				activeEffects[i].SetPause(pause);
			}
		}

		public void Update(float distance, BackgroundEffectsSpawner spawner)
		{
			if (spawnBehavior == SpawnBehavior.Normal)
			{
				UpdateNormal(distance, spawner);
			}
			else
			{
				UpdateSequence(distance, spawner);
			}
		}

		public void UpdateNormal(float distance, BackgroundEffectsSpawner spawner)
		{
			float originalDistance = distance;
			distance += ActiveOffset;

			if (!IsActive(distance))
			{
				// Because the timer is held at full, it exceeds SpawnFequency on the first active
				// frame, so a window starts with an immediate spawn.
				timer = SpawnFequency;	// making sure the time isn't wasted...
				return;
			}

			timer += Time.deltaTime;
			if (timer > SpawnFequency)
			{
				// The timer restarts from zero, so any overshoot past SpawnFequency is dropped.
				timer = 0.0f;
				for (int spawnedIndex = 0; spawnedIndex < SpawnQuantity; ++spawnedIndex)
				{
					BackgroundEffect effect = Create();
					effect.transform.parent = null;
					// x is the offset distance plus a random point in spawnRange: at position 100
					// with ActiveOffset 5 and spawnRange (0, 10), x lands between 105 and 115.
					effect.transform.position = new Vector3(distance + Mathf.Lerp(spawnRange.x, spawnRange.y, UnityEngine.Random.value), 0.0f, SpawnZPosition);

					if (effect.LifeTime > 0.0f)
					{
						// A pooled instance may still have a fiber from its last use, so that
						// fiber is ended before a new one starts.
						Fiber.TerminateIfAble(effect.fiber);
						effect.fiber.Start(Waiter(spawner, effect, effect.LifeTime));
					}
					else
					{
                        Fiber.TerminateIfAble(effect.fiber);

                        // The effect is recycled once the spawner reaches the unshifted spawn
                        // position plus aliveDistance, or plus 30 when aliveDistance is 0; spawned
                        // at 100, it goes back to the pool at 130.
                        effect.fiber.Start(
							spawner.WaitForPosition(originalDistance + (aliveDistance == 0 ? 30 : aliveDistance), 
							() =>
							{
								Destroy(effect);
							}
						));
					}
				}
			}
		}

		public void UpdateSequence(float distance, BackgroundEffectsSpawner spawner)
		{
			const float backwardsBuffer = 10f;
			const float forwardsBuffer = 20f;

			float startDistance = distance - backwardsBuffer;
			float endDistance = distance + forwardsBuffer;
			
			// Example: distance 50 with ActiveEvery 10 gives slots floor(40/10)=4 through
			// ceil(70/10)=7, placed at x 40, 50, 60 and 70; slots below 1 are clamped to 1.
			int startSlot = Mathf.FloorToInt(startDistance / ActiveEvery);
			int endSlot = Mathf.CeilToInt(endDistance / ActiveEvery);

			if (endSlot < 1) endSlot = 1;
			if (startSlot < 1) startSlot = 1;

			if (startSlot != previousStartSlot || endSlot != previousEndSlot)
			{
				previousStartSlot = startSlot;
				previousEndSlot = endSlot;

				for (int slot = startSlot; slot <= endSlot; ++slot)
				{
					// Slots that already hold an effect are skipped, so each slot gets at most one
					// effect per scan.
					if (!DoesEffectExistsWithSlotIndex(slot))
					{
						BackgroundEffect effect = Create();
						effect.transform.parent = null;
						effect.transform.position = new Vector3(slot * ActiveEvery, 0.0f, SpawnZPosition);
						effect.SlotIndex = slot;
					}
				}

				//Gather all the effects out of bounds...
				for (int i = 0; i < activeEffects.Count; ++i)
				{
					BackgroundEffect effectInside = activeEffects[i];
					if (effectInside.SlotIndex < startSlot || effectInside.SlotIndex > endSlot)
					{
						//We're not currently on screen, so we need to get rid of this one.
						Destroy(effectInside);
						// Destroy removes the entry from activeEffects, which moves the next
						// effect into index i, so i is stepped back to check it.
						--i;
					}
				}
			}
		}

		/// <summary>
		/// The lifetime only counts down while the game is unpaused, and the effect returns to the
		/// pool when it reaches zero.
		/// </summary>
		IEnumerator Waiter(BackgroundEffectsSpawner spawner, BackgroundEffect effect, float timer)
		{
			while (timer > 0.0f)
			{
				if (!spawner.game.Paused)
				{
					timer -= Time.deltaTime;
				}

				yield return null;
			}
			Destroy(effect);
		}
	}

	public Effect[] effects;

	Transform _transform;
	Game game;

	public void Deinitialize()
	{
		foreach (var effect in effects)
		{
			effect.Deinitialize();
		}
		this.game.PausedChanged -= HandlePausedChanged;
	}

	void HandlePausedChanged(Game obj)
	{
		for (int i = 0; i < effects.Length; ++i)
		{
			effects[i].SetPause(game.Paused);
		}
	}

	public void Initialize(Game game)
	{
		this.game = game;

		for (int i = 0; i < effects.Length; ++i)
		{
			effects[i].Initialize();
		}

		_transform = transform;
		// The pause handler is attached here and detached by Deinitialize.
		this.game.PausedChanged += HandlePausedChanged;
	}

	public void SetPosition(float position, float yPos)
	{
		_transform.position = new Vector3(position, yPos, 0.0f);
	}

	void Update()
	{
		if (game != null && !game.Paused)
		{
			for (int i = 0; i < effects.Length; ++i)
			{
				// The spawner's world x serves as the distance for every effect.
				effects[i].Update(_transform.position.x, this);
			}
		}
	}

	/// <summary>
	/// Runs the callback when the spawner's x reaches position, or earlier if this object is
	/// inactive or the game is at the main menu.
	/// </summary>
	IEnumerator WaitForPosition(float position, Action callback)
	{
		while(_transform.position.x < position)
		{
			if (!gameObject.activeSelf ||
				(game != null && game.CurrentState == Game.State.MainMenu))
			{
				break;
			}
			yield return null;
		}
		callback();
	}
}
