using System.Collections;
using Fibers;
using UnityEngine;

/// <summary>
/// Plays one looping music clip at a time; a new clip starts after the old one has faded out.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    public float volume = 1f;
    public float fadeDuration = 0.5f;

    private AudioSource source;
    private AudioClip current;
    private Fiber fade = new Fiber();

    public void Initialize(Game game)
    {
        this.source = this.gameObject.AddComponent<AudioSource>();
        this.source.playOnAwake = false;
        this.source.loop = true;
    }

    public void StartMenu(Music music, string characterName)
    {
        this.PlayMusic(music.GetMenuMusic(characterName));
    }

    public void StartGame(Music music)
    {
        this.PlayMusic(music.InGame);
    }

    /// <summary>
    /// Asking again for the clip already playing or fading in changes nothing.
    /// </summary>
    public void PlayMusic(AudioClip clip)
    {
        if (clip == this.current)
        {
            return;
        }
        this.current = clip;
        this.fade.Start(this.SwitchTo(clip));
    }

    private IEnumerator SwitchTo(AudioClip clip)
    {
        if (this.source.isPlaying)
        {
            yield return this.Fade(this.source.volume, 0f);
        }
        this.source.Stop();
        this.source.clip = clip;
        if (clip != null)
        {
            this.source.Play();
            yield return this.Fade(0f, this.volume);
        }
    }

    // Unscaled time, so that slow motion and pauses do not hold the music.
    private IEnumerator Fade(float from, float to)
    {
        for (float time = 0f; time < this.fadeDuration; time += Time.unscaledDeltaTime)
        {
            this.source.volume = Mathf.Lerp(from, to, time / this.fadeDuration);
            yield return null;
        }
        this.source.volume = to;
    }
}
