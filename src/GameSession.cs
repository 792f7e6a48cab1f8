/*
 * Holds the running state of one play session: score, coins, streaks, grind bonus, distance
 * travelled, time played, collected powerups and how the player died. Every Give method multiplies
 * its points by ScoreMultiplier, and streak and grind payouts go both into their own totals and
 * into Score. Grinding is a two-step cycle: GiveGrind builds up CurrentGrindBonus and opens a time
 * window, and Update, called each frame with the settings, pays the bonus out once the window runs
 * out with no new grind. The death type is fixed by the first TrySetDeathType call until
 * ResetDeathType clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All the headers and variables relating to the current session of play that the player is making
/// </summary>
public class GameSession
{
    public enum GameDeathType
    {
        None,
        Stumble,
        Falling,
        Spycam,
        Drone,
        Missile,
		Drowning
    }

	public delegate void GameSessionHandler(GameSession session);
	public event GameSessionHandler GrindBonusActiveChanged;

	public delegate void GrindBonusCompleteHandler(GameSession session, int grindScore);
	public event GrindBonusCompleteHandler GrindBonusCompleted;

	public delegate void StreakCompleteHandler(GameSession session, int bonusPoints, bool isCoinStreak);
	public event StreakCompleteHandler StreakCompleted;
	
	public float CameraDistance { get; set; }

	public int Coins { get; set; }

	public int CoinStreaksMissed { get; set; }
	
	public int ContinuesUsed { get; set; }
    public float CurrentGrindBonus { get; set; }
    public Vector2 DeathPosition { get; private set; }
    public GameDeathType DeathType { get; private set; }
    public int FinalScoreAfterGameOverView { get; set; }

	private bool grindBonusActive;
	public bool GrindBonusActive
	{
		get { return grindBonusActive; }
		// Setting true always sets the timer back to zero, even while already active, so each new
		// grind contact extends the window. The event fires only on an actual change.
		set
		{
			if (value)
			{
				grindBonusTimer = 0f;
			}

			if (grindBonusActive != value)
			{
				grindBonusActive = value;
				if (GrindBonusActiveChanged != null)
				{
					GrindBonusActiveChanged(this);
				}
			}

		}
	}

	private float grindBonusDuration;
	
	private float grindBonusTimer;
	
	public float GrindScore { get; private set; }

	public Dictionary<PowerupType, int> PowerupsPickedUp { get; private set; }
	
	public int RunId { get; set; }
	public float Score { get; set; }
	
	/// <summary>
	/// Rounds up, so a score of 12.1 shows as 13.
	/// </summary>
	public int ScoreDisplayValue { get { return Mathf.CeilToInt(Score); } }
	
	public int ScoreMultiplier { get; set; }

	public float SkateDistance { get; set; }
	
	public string SkateDistanceDisplay { get { return String.Format("{0}m", Language.FormatNumber(SkateDistanceDisplayValue)); } }
	/// <summary>
	/// Rounds the metre value up: 10.3 skate units become 20.6 m and display as 21.
	/// </summary>
	public int SkateDistanceDisplayValue { get { return Mathf.CeilToInt(SkateToMeters(SkateDistance)); } }

	public int StreakCoins { get; set; }
	
	public float StreakScore { get; private set; }
	
	public int StreakScoreMultiplier { get; set; }
	
	public GameSessionSuperSkate SuperSkate { get; set; }

    public float TimePlayed { get; set; }

	public float TimeScale { get; set; }

	/// <summary>
	/// Distance skated since TimeScaleReferenceDistance was last set; for example 150 - 100 gives
	/// 50.
	/// </summary>
	public float TimeScaleDistance { get { return SkateDistance - TimeScaleReferenceDistance; } }
	
	public float TimeScaleReferenceDistance { get; set; }
	
	public GameSession()
	{
		// SuperSkate must exist before Reset runs, because Reset calls SuperSkate.Reset().
		SuperSkate = new GameSessionSuperSkate();

		Reset();
	}
	
	public void ApplyRank(int rank)
	{
		// Each rank point adds about one percent to the score, and the result is then rounded up
		// to a whole number.
		Score = Score * (1f + (rank * 0.01f));
		Score = Mathf.CeilToInt(Score);
	}
	
	public void GiveGrind(float amount, float grindBonusPctPerSecond)
	{
		// The bonus grows with how long the current grind has lasted: amount 10, 2 s of grind and
		// 1 per second give 10 * (1 + 2) = 30.
		CurrentGrindBonus += amount * (1f + (grindBonusDuration * grindBonusPctPerSecond));
		GrindBonusActive = true;
	}

    public void GiveGrindScore(int grindScore)
    {
        GrindScore += grindScore * ScoreMultiplier;
    }

    public void GiveScore(int score)
    {
        Score += score * ScoreMultiplier;
	}
	
	public void GiveStreak(int count, bool isCoinStreak)
	{
		if (!isCoinStreak)
		{
			// A count of 12 gives ceil(12 / 5.2) = 3, times StreakScoreMultiplier. Both calls
			// below multiply again by ScoreMultiplier, and the event reports that multiplied
			// value.
			int score = Mathf.CeilToInt(count / 5.2f) * StreakScoreMultiplier;
			//We have a streak score now and a regular stream score
			GiveStreakScore(score);
			//Give the points as well
			GiveScore(score);
			if (StreakCompleted != null)
			{
				StreakCompleted(this, score * ScoreMultiplier, isCoinStreak);
			}
		}
		else
		{
			// Coin streaks only add the raw count to StreakCoins; no multiplier is applied and
			// Coins is untouched.
			StreakCoins += count;
			//Spawn a coin streak text which shows how many coins
			if (StreakCompleted != null)
			{
				StreakCompleted(this, count, isCoinStreak);
			}
		}
	}
	
	public void GiveStreakScore(int streakScore)
	{
		StreakScore += streakScore * ScoreMultiplier;
	}
	
	public void NotifyPowerupPickedUp(PowerupType powerup, Game game)
	{
		// The first pickup of a type creates its entry at 0 so the increment below always has a
		// key.
		if (!PowerupsPickedUp.ContainsKey(powerup))
		{
			PowerupsPickedUp.Add(powerup, 0);
		}

		PowerupsPickedUp[powerup]++;
		
		// The shift gives each powerup type its own bit. Enum values must stay below 32, because
		// an int shift count wraps at 32.
		game.Director.GameEventManager.FireEvent(GameEventType.PickupAllPowerups, 1 << (int)powerup);
		game.Director.GameEventManager.FireEvent(GameEventType.PickupAnyPowerup);

	}

	/// <summary>
	/// Resets all game session data.
	/// </summary>
	public void Reset()
	{
		DeathType = GameDeathType.None;
		Score = 0;
		Coins = 0;
		StreakCoins = 0;
		StreakScore = 0;
		GrindScore = 0;
		grindBonusTimer = 0;
		grindBonusDuration = 0;
		// Assigns the field directly, so GrindBonusActiveChanged does not fire during a reset.
		grindBonusActive = false;
		ScoreMultiplier = 1;
		TimePlayed = 0;
		TimeScale = 1;
		// A new dictionary is created, so code still holding the old one keeps the old counts.
		PowerupsPickedUp = new Dictionary<PowerupType, int>();
		CameraDistance = 0f;
		SkateDistance = 0f;
		CurrentGrindBonus = 0;
		StreakScoreMultiplier = 1;
		SuperSkate.Reset();
		TimeScaleReferenceDistance = 0f;
		FinalScoreAfterGameOverView = 0;
		CoinStreaksMissed = 0;
	}

	/// <summary>
	/// Resets the death type so we can check against it again
	/// </summary>
	public void ResetDeathType()
	{
		DeathType = GameDeathType.None;
		DeathPosition = Vector2.zero;
	}

	/// <summary>
	/// Converts skate units into meters.
	/// </summary>
	public float SkateToMeters(float skateUnits)
	{
		return skateUnits * 2f;
	}
	
	/// <summary>
	/// Attempts to set the death type the first time it is called. All later calls do nothing until the death type is reset.
	/// </summary>
	public void TrySetDeathType(GameDeathType deathType, Vector3 gamePlayerPosition)
	{
		// The first cause of death wins, and later calls are ignored.
		if (DeathType == GameDeathType.None)
		{
			DeathType = deathType;

			DeathPosition = new Vector2(gamePlayerPosition.x, gamePlayerPosition.y);
		}
	}

	public void Update(GameSettings settings)
	{
		UpdateGrindScore(settings);
		// Uses Time.deltaTime, so play time follows Unity's time scale.
		TimePlayed += Time.deltaTime;
	}
	
	public void UpdateCameraDistance(float amount)
	{
		CameraDistance += amount;
	}

	private void UpdateGrindScore(GameSettings settings)
	{
        //we could be on a grind but it's already passed so we do nothing
        if (GrindBonusActive == true)
		{
	        // The timer is checked before it advances, so the payout happens on the first frame
	        // after the timer reaches the window.
	        if (grindBonusTimer >= settings.GrindBonusTimeWindow)
	        {
		        // The change event fires before the points are added.
		        GrindBonusActive = false;
		        // The grind total and Score each get this value times ScoreMultiplier, while
		        // GrindBonusCompleted receives the value without the multiplier.
		        int grindScore = Mathf.CeilToInt(CurrentGrindBonus);
		        GiveGrindScore(grindScore);
		        GiveScore(grindScore);

		        CurrentGrindBonus = 0f;
		        grindBonusDuration = 0f;
				if (GrindBonusCompleted != null)
				{
					GrindBonusCompleted(this, grindScore);
				}
			}
	        else
	        {
		        grindBonusTimer += Time.deltaTime;
		        grindBonusDuration += Time.deltaTime;
	        }
        }
	}
	
	public void UpdateSkateDistance(float amount)
	{
		SkateDistance += amount;
	}
}
