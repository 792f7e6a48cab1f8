/*
 * Keeps a static pool of AudioSource objects and hands one out for each request with a priority,
 * preferring an idle source and otherwise taking over one that is playing. InitializePool must run
 * before GetAudioSource, which reads the first entry unconditionally.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioPool : MonoBehaviour
{
    private static List<SoundEntry> sounds = new List<SoundEntry>();

    private class SoundEntry
    {
        public AudioSource audioSource;
        public int         priority;

        /// <summary>
        /// Fraction of the clip already played, from 0 to 1, or 0 when no clip is set.
        /// </summary>
        public float Age { get { return null == audioSource.clip ? 0.0f : audioSource.time / audioSource.clip.length; } }
    }

    /// <summary>
    /// The first idle source is returned at once. Otherwise the lowest-priority playing source is
    /// taken if its priority is below the request. Failing that, the source furthest through its
    /// clip among those whose priority does not exceed the request is taken, and null is returned
    /// if none qualifies. Example: a request of 2 with two playing sources at priorities 1 and 3
    /// takes the one at priority 1.
    /// </summary>
    public static AudioSource GetAudioSource(int priority)
    {
        SoundEntry oldestSound = null;
        SoundEntry lowestPrioritySound = sounds[0];
        foreach (SoundEntry sound in sounds)
        {
            if (!sound.audioSource.isPlaying)
            {
                return MarkSound(sound, priority).audioSource;
            }
            else if (sound.priority <= lowestPrioritySound.priority)
            {
                // Because the comparison is <=, a tie selects the later entry.
                lowestPrioritySound = sound;
            }
            if (priority >= sound.priority)
            {
                if (null == oldestSound || sound.Age > oldestSound.Age)
                {
                    oldestSound = sound;
                }
            }
        }

        if (lowestPrioritySound.priority < priority)
        {
            return MarkSound(lowestPrioritySound, priority).audioSource;
        }
        else if (null != oldestSound)
        {
            return MarkSound(oldestSound, priority).audioSource;
        }
        return null;
    }

    public static void InitializePool(int maxSounds)
    {
        // A new pool replaces the sources of an earlier one.
        sounds.Clear();
        GameObject soundManager = new GameObject("_SoundManager");
        for (int i = 0; i < maxSounds; ++i)
        {
            SoundEntry sound = new SoundEntry();
            sound.audioSource = new GameObject("sound").AddComponent<AudioSource>();

            sound.audioSource.playOnAwake = false;
            sound.audioSource.transform.parent = soundManager.transform;

            sounds.Add(sound);
        }
    }

    private static SoundEntry MarkSound(SoundEntry sound, int priority)
    {
        // The entry takes the new request's priority, so later requests compare against it.
        sound.priority = priority;
        return sound;
    }
}
