using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The super skate words, one a line in the text asset "SuperSkateWords". Words are handed out in
/// the shuffled order, each super skate of a run asking for a word one letter longer than the
/// shortest, up to the longest. Without words, or in the tutorial, there is no word.
/// </summary>
public class SuperSkateDatabase
{
    private List<string> words = new List<string>();
    private int shortest = int.MaxValue;
    private int longest;
    private int nextIndex;

    public SuperSkateDatabase()
    {
        TextAsset asset = Resources.Load<TextAsset>("SuperSkateWords");
        if (asset == null)
        {
            return;
        }
        foreach (string line in asset.text.Split('\n'))
        {
            string word = line.Trim();
            if (word.Length > 0)
            {
                this.words.Add(word);
                this.shortest = Mathf.Min(this.shortest, word.Length);
                this.longest = Mathf.Max(this.longest, word.Length);
            }
        }
    }

    public void ShuffleWords(int seed)
    {
        System.Random random = new System.Random(seed);
        for (int i = this.words.Count - 1; i > 0; --i)
        {
            int j = random.Next(i + 1);
            string word = this.words[i];
            this.words[i] = this.words[j];
            this.words[j] = word;
        }
        this.nextIndex = 0;
    }

    public string GetNextWord(int activatedCounter, Game game)
    {
        if (this.words.Count == 0 || game.Director.UserSettings.TutorialActive)
        {
            return null;
        }
        int minimumLength = Mathf.Min(this.shortest + activatedCounter, this.longest);
        for (int i = 0; i < this.words.Count; ++i)
        {
            int index = (this.nextIndex + i) % this.words.Count;
            if (this.words[index].Length >= minimumLength)
            {
                this.nextIndex = (index + 1) % this.words.Count;
                return this.words[index];
            }
        }
        return null;
    }
}
