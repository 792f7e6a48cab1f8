// Stands in for the engine's legacy Animation, AudioSource and ParticleSystem: nothing is animated
// or heard; they keep the state the game reads back, timed by Time.time.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField]
        float m_Length;

        public float length { get { return this.m_Length; } }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField]
        AnimationClip[] m_Animations = new AnimationClip[0];
        [SerializeField]
        AnimationCullingType m_CullingType;
        Dictionary<string, AnimationClip> clips;

        public AnimationCullingType cullingType { get { return this.m_CullingType; } set { this.m_CullingType = value; } }

        // Clips by name: the serialized ones under their own names, then those added.
        Dictionary<string, AnimationClip> Clips
        {
            get
            {
                if (this.clips == null)
                {
                    this.clips = new Dictionary<string, AnimationClip>();
                    foreach (AnimationClip c in this.m_Animations)
                    {
                        if (c != null)
                        {
                            this.clips[c.name] = c;
                        }
                    }
                }
                return this.clips;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            this.Clips[newName] = clip;
        }

        public void RemoveClip(string clipName)
        {
            this.Clips.Remove(clipName);
        }

        public AnimationClip GetClip(string name)
        {
            return this.Clips.TryGetValue(name, out AnimationClip c) ? c : null;
        }

        // Nothing is animated; a clip of that name plays.
        public bool Play(string animation)
        {
            return this.GetClip(animation) != null;
        }
    }

    public class AudioClip : Object
    {
        [SerializeField]
        float m_Length;

        public float length { get { return this.m_Length; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip m_Clip;
        [SerializeField]
        bool m_PlayOnAwake = true;
        [SerializeField]
        bool m_Loop;
        [SerializeField]
        float m_Volume = 1f;
        [SerializeField]
        float m_Pitch = 1f;
        bool playing;
        float playStart;

        public AudioClip clip { get { return this.m_Clip; } set { this.m_Clip = value; } }
        public bool playOnAwake { get { return this.m_PlayOnAwake; } set { this.m_PlayOnAwake = value; } }
        public bool loop { get { return this.m_Loop; } set { this.m_Loop = value; } }
        public float volume { get { return this.m_Volume; } set { this.m_Volume = value; } }
        public float pitch { get { return this.m_Pitch; } set { this.m_Pitch = value; } }

        // Seconds into the clip.
        public float time
        {
            // Read-only here, unlike Unity's, which seeks when set. For example, 3 s after Play at
            // pitch 2 on a looping 4 s clip, it reads 6 % 4 = 2.
            get
            {
                if (!this.playing || this.m_Clip == null)
                {
                    return 0f;
                }
                float t = (Time.time - this.playStart) * this.m_Pitch;
                return this.m_Loop && this.m_Clip.length > 0f ? t % this.m_Clip.length : Mathf.Min(t, this.m_Clip.length);
            }
        }

        public bool isPlaying
        {
            get { return this.playing && this.m_Clip != null && (this.m_Loop || (Time.time - this.playStart) * this.m_Pitch < this.m_Clip.length); }
        }

        /// <summary>
        /// Starts even on a disabled component, unlike Unity, which refuses to play a disabled
        /// audio source.
        /// </summary>
        public void Play()
        {
            this.playing = true;
            this.playStart = Time.time;
        }

        public void Stop()
        {
            this.playing = false;
        }
    }

    public sealed class ParticleSystem : Component
    {
        bool playing;
        bool paused;

        // How many times Play was called: lets a test see that an effect fired.
        public int playCount;

        /// <summary>
        /// Never advances while the system plays; only Stop, Simulate or a caller changes it.
        /// Unity's time follows playback.
        /// </summary>
        public float time { get; set; }

        public bool isPaused
        {
            get { return this.paused; }
        }

        public void Play()
        {
            this.playing = true;
            this.paused = false;
            this.playCount++;
        }

        public void Stop()
        {
            this.playing = false;
            this.paused = false;
            this.time = 0f;
        }

        public void Pause()
        {
            this.paused = this.playing;
        }

        // Jumps to a time and leaves the system paused there.
        public void Simulate(float t)
        {
            this.time = t;
            this.playing = true;
            this.paused = true;
        }
    }
}
