using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a skin's animations one at a time, with one more queued behind the current one. Entries
/// come from the skin's CharacterAnimationDatabase, or from the clips of an Animation that already
/// holds them.
/// </summary>
public class AnimationPlayer : MonoBehaviour
{
    private Animation animationComponent;
    private CharacterAnimationDatabase database;
    private bool databaseSearched;
    private Dictionary<string, AnimationDatabase.AnimationEntry> clipEntries = new Dictionary<string, AnimationDatabase.AnimationEntry>();
    private AnimationDatabase.AnimationEntry queued;
    private float time;
    private float timeScale = 1.0f;

    public AnimationDatabase.AnimationEntry CurrentAnimation { get; private set; }

    public float TimeScale
    {
        get { return timeScale; }
        set { timeScale = value; }
    }

    public Animation AnimationComponent
    {
        get
        {
            if (animationComponent == null)
            {
                Animation[] found = GetComponentsInChildren<Animation>(true);
                animationComponent = found.Length > 0 ? found[0] : null;
            }
            return animationComponent;
        }
    }

    private CharacterAnimationDatabase Database
    {
        get
        {
            if (!databaseSearched)
            {
                database = GetComponent<CharacterAnimationDatabase>();
                databaseSearched = true;
            }
            return database;
        }
    }

    /// <summary>
    /// Uses the clips an Animation already holds instead of loading a database.
    /// </summary>
    public void InitializeFromAlreadyLoadedDatabase(Animation animation)
    {
        animationComponent = animation;
        database = null;
        databaseSearched = true;
    }

    public void LoadMenuAnimations(string databaseType)
    {
        Database.LoadAndAttachMenuAnimations(databaseType, AnimationComponent);
    }

    public void LoadGameAnimations()
    {
        Database.LoadGameAnimationDatabaseAndAttachToAnimation(AnimationComponent);
    }

    public void UnloadGameAnimations()
    {
        if (Database.GameAnimationDatabase != null)
            Database.UnloadGameAnimationDatabaseAndDetachFromAnimation(AnimationComponent);
    }

    public AnimationDatabase.AnimationEntry GetAnimation(string name)
    {
        if (Database != null && Database.MenuAnimationDatabase != null)
            return Database.GetAnimation(name);

        AnimationClip clip = AnimationComponent.GetClip(name);
        if (clip == null)
            return null;
        AnimationDatabase.AnimationEntry entry;
        if (!clipEntries.TryGetValue(name, out entry) || entry.clip != clip)
        {
            entry = new AnimationDatabase.AnimationEntry { name = name, clip = clip };
            clipEntries[name] = entry;
        }
        return entry;
    }

    /// <summary>
    /// A queued entry starts once the current one has played to its end; null is ignored. There is
    /// no blending, so fade has no effect and immediate only applies a due queued entry at once.
    /// </summary>
    public void Play(AnimationDatabase.AnimationEntry entry, bool queued, float fade = 0.0f, bool immediate = false)
    {
        if (entry == null)
            return;
        if (queued && CurrentAnimation != null)
            this.queued = entry;
        else
            StartEntry(entry);
        if (immediate)
            ForceUpdate();
    }

    public void ForceUpdate()
    {
        Advance(0.0f);
    }

    void Update()
    {
        Advance(Time.deltaTime * timeScale);
    }

    void Advance(float deltaTime)
    {
        time += deltaTime;
        if (queued != null && (CurrentAnimation.clip == null || time >= CurrentAnimation.clip.length))
            StartEntry(queued);
    }

    void StartEntry(AnimationDatabase.AnimationEntry entry)
    {
        CurrentAnimation = entry;
        queued = null;
        time = 0.0f;
        AnimationComponent.Play(entry.name);
    }
}
