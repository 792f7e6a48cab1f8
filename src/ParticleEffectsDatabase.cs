using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The particle effects played from game code.
/// </summary>
public class ParticleEffectsDatabase : ScriptableObject
{
    [Serializable]
    public class Effect
    {
        public ParticleSystem prefab;

        /// <summary>
        /// Seconds an automatically despawned instance lives.
        /// </summary>
        public float lifetime = 2f;

        public void Despawn(ParticleSystem system)
        {
            system.Stop();
            UnityEngine.Object.Destroy(system.gameObject);
        }

        /// <summary>
        /// Plays a new instance at the position; with autoDespawn it is removed after its lifetime,
        /// otherwise the caller despawns it.
        /// </summary>
        public ParticleSystem Play(Vector3 position, bool autoDespawn = false)
        {
            ParticleSystem system = (ParticleSystem)UnityEngine.Object.Instantiate(this.prefab);
            system.transform.position = position;
            system.Play();
            if (autoDespawn)
            {
                FiberCtrl.Pool.Run(this.DespawnLater(system));
            }
            return system;
        }

        private IEnumerator DespawnLater(ParticleSystem system)
        {
            yield return FiberHelper.Wait(this.lifetime);
            this.Despawn(system);
        }
    }

    public Effect enemiesPuff;
    public Effect shockwave;
    public Effect shockwaveShield;
    public Effect superSkateSpeedField;
}
