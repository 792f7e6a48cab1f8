using System;
using UnityEngine;

/// <summary>
/// The sound effects played from game code. One-shot sounds play on the shared AudioPool; a
/// looping sound gets its own object, which the caller destroys.
/// </summary>
public class SoundDatabase : ScriptableObject
{
    [Serializable]
    public class Sound
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        /// <summary>
        /// A sound may take over a pooled source playing a lower priority.
        /// </summary>
        public int priority;

        public AudioSource Play()
        {
            return this.Play(1f, this.loop);
        }

        /// <summary>
        /// Null when every pooled source is busy with a more important sound.
        /// </summary>
        public AudioSource Play(float pitch, bool loop)
        {
            AudioSource source = loop ? new GameObject("Sound").AddComponent<AudioSource>() : AudioPool.GetAudioSource(this.priority);
            if (source != null)
            {
                source.clip = this.clip;
                source.volume = this.volume;
                source.pitch = pitch;
                source.loop = loop;
                source.Play();
            }
            return source;
        }
    }

    /// <summary>
    /// Size of the AudioPool.
    /// </summary>
    public int maxSounds = 16;

    public Sound bonusScoreAppear;
    public Sound bonusScoreImpact;
    public Sound boostShield;
    public Sound buttonClick;
    public Sound characterMenuRun;
    public Sound characterSuperSkateActivated;
    public Sound claimClicked;
    public Sound continueClicked;
    public Sound enemyPuff;
    public Sound levelUp;
    public Sound medalHit;
    public Sound openShopItem;
    public Sound powerupFinished;
    public Sound powerupRocketLoop;
    public Sound powerupShieldCollect;
    public Sound purchaseButtonClick;
    public Sound spinWheelTick;
    public Sound tutorialStepTick;

    public void Initialize(Game game)
    {
        AudioPool.InitializePool(this.maxSounds);
    }
}
