using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of named animation clips, added to and removed from a skin's Animation as a whole.
/// </summary>
public class AnimationDatabase : ScriptableObject
{
    [Serializable]
    public class AnimationEntry
    {
        public string name;
        public AnimationClip clip;
    }

    public List<AnimationEntry> animations = new List<AnimationEntry>();

    public AnimationEntry GetAnimation(string name)
    {
        for (int i = 0; i < animations.Count; i++)
        {
            if (animations[i].name == name)
                return animations[i];
        }
        return null;
    }

    public void AttachToAnimation(Animation animation)
    {
        for (int i = 0; i < animations.Count; i++)
            animation.AddClip(animations[i].clip, animations[i].name);
    }

    public void DetachFromAnimation(Animation animation)
    {
        for (int i = 0; i < animations.Count; i++)
            animation.RemoveClip(animations[i].name);
    }
}
