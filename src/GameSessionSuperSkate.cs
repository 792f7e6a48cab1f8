using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSessionSuperSkate
{
	public event Action<GameSessionSuperSkate> AllLettersCollectedChanged;
	public event Action<GameSessionSuperSkate> LetterIndexChanged;
	public event Action<GameSessionSuperSkate> WordChanged;

	public int ActivatedCounter { get; private set; }
	
	public bool AllLettersCollected
	{
		get
		{
			return allLettersCollected;
		}

		private set
		{
			if(allLettersCollected != value)
			{
				allLettersCollected = value;

				if(allLettersCollected)
				{
					// Counts each time the word is completed, since the last Reset.
					ActivatedCounter++;
				}

				if(AllLettersCollectedChanged != null)
				{
					AllLettersCollectedChanged(this);
				}
			}
		}
	}
	private bool allLettersCollected;

	public bool Enabled { get { return Word != null; } }

	/// <summary>
	/// Gets or sets the index of the next letter to pick up. Is a value from 0 (no letters) to Word.Length (all letters)
	/// </summary>
	public int LetterIndex
	{
		get
		{
			return letterIndex;
		}

		private set
		{
			letterIndex = value;
			AllLettersCollected = Word != null && letterIndex >= Word.Length;

			if(LetterIndexChanged != null)
			{
				LetterIndexChanged(this);
			}
		}
	}
	private int letterIndex;
	private List<int> wordIndices = new List<int>();

	/// <summary>
	/// Gets the letter that will be displayed in the next box.
	/// </summary>
	public string NextLetter
	{
		get
		{
			if(!Enabled)
			{
				return null;
			}

			if(Word.Length == 0)
			{
				return null;
			}

			//Once all the letters have been activated, stop giving the player new letters.
			if(AllLettersCollected)
			{
				return null;
			}

			// Letters come out in the shuffled order held in wordIndices, not in word order.
			return (LetterIndex >= 0 && LetterIndex < Word.Length) ? Word[wordIndices[LetterIndex]].ToString() : null;
		}
	}

	public string Word
	{
		get
		{
			return wordField;
		}

		private set
		{
			wordField = value;
		}
	}
	private string wordField;

	public GameSessionSuperSkate()
	{
	}

	/// <summary>
	/// Increments letter index to represent the player collecting a new letter.
	/// </summary>
	public void CollectLetter()
	{
		if(Enabled && !AllLettersCollected)
		{
			LetterIndex++;
		}
	}

	public bool IsLetterCollected(int index)
	{
		if(!Enabled)
		{
			return false;
		}

		if(index >= wordIndices.Count)
		{
			return false;
		}

		// Only the first LetterIndex entries of the shuffled order count as collected.
		for(int i = 0; i < LetterIndex; i++)
		{
			if(wordIndices[i] == index)
			{
				return true;
			}
		}
		return false;
	}
	
	public void Reset()
	{
		ActivatedCounter = 0;
	}

	public void SetWord(string word)
	{
		Word = word;

		wordIndices.Clear();
		if(Enabled)
		{
			for (int i = 0; i < Word.Length; i++)
			{
				wordIndices.Add(i);
			}

			// The random comparer yields a shuffled order; it is not a consistent comparison, so
			// the order is not uniformly random.
			wordIndices.Sort((x, y) => (UnityEngine.Random.value < 0.5f) ? -1 : 1);
		}

		// Always runs, so a null or new word restarts collection from zero and clears
		// AllLettersCollected.
		LetterIndex = 0;

		if(WordChanged != null)
		{
			WordChanged(this);
		}
	}
}
