/*
 * Builds a prize wheel from a wheel definition and animates a spin that ends on a winner picked in
 * advance. UpdateWheel removes the old items and creates new ones. Each board in the category
 * becomes one item, with a blank-slot item after it; with no boards the wheel gets eight blank
 * items. It then spaces the items evenly and gives the wheel a random start angle. DoTheSpin picks
 * and records the winner before anything moves. It then waits for a key with a hand hint, spins
 * up, spins at constant speed, and spins down onto the winner, raising CurrentStateChanged at each
 * stage. Initialize must run first, because it creates the item list and stores game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpinTheWheelWheel : MonoBehaviour
{
	public Transform wheelPivot;
	public AnimationCurve spinCurve;
	public SpinTheWheelCenter center;
	public GameObject itemPrefab;
	public Transform itemParent;
	public AnimationCurve rotationSpeedToPitch;

	/// <summary>
	/// Unwrapped angle in degrees; it keeps growing across spins, and the pivot receives its
	/// negation on z.
	/// </summary>
	private float _wheelAngle;

	private SpinTheWheelItem winnerItem;
	private SpinWheelDefinition spinWheel;

	// Sound stuff
	float rotationSpeed;
	float previousRotation;
	/// <summary>
	/// Ring buffer of the last six per-frame speeds, which UpdateSound averages to choose the tick
	/// pitch.
	/// </summary>
	float[] rotationSpeeds = new float[6];
	int rotationSpeedIndex;
	/// <summary>
	/// Index of the last tick that played a sound; DoTheSpin resets it to 0 before each spin.
	/// </summary>
	int lastRotationPlayedSound;
	float lastPlayedSoundTime;
	/// <summary>
	/// Degrees of rotation per tick sound; with 15, a full turn gives 24 ticks, but they are never
	/// closer than 0.05 s apart.
	/// </summary>
	public float soundDivider = 15;

	List<SpinTheWheelItem> items;

	Game game;

	/// <summary>
	/// DoTheSpin sets these states in declaration order, from Started to Stopped.
	/// </summary>
	public enum WheelState
	{
		Started,
		SpinningUp,
		Spinning,
		SpinningDown,
		Stopped,
	}

	WheelState currentState;

	public event Action<WheelState> CurrentStateChanged;

	public WheelState CurrentState
	{
		get { return currentState; }
		// The event fires on every assignment, even an unchanged value; Initialize writes the
		// field directly, so it raises no event.
		set
		{
			currentState = value;
			if (CurrentStateChanged != null)
				CurrentStateChanged(currentState);
		} 
	}

	public float wheelAngle
	{
		get { return _wheelAngle; }
		set
		{
			_wheelAngle = value;
			wheelPivot.localEulerAngles = new Vector3(0, 0, - _wheelAngle);

			// The sound code sees the angle shifted by a fixed offset, so ticks do not fall on
			// exact multiples of soundDivider.
			UpdateSound(_wheelAngle + 1.86f);
		}
	}

	public SpinTheWheelItem WinnerItem { get { return winnerItem; } }

	public void Initialize(Game game)
	{
		this.game = game;
		items = new List<SpinTheWheelItem>();
		currentState = WheelState.Stopped;
	}

	public void UpdateWheel(Game game, SpinWheelDefinition spinWheel)
	{
		this.spinWheel = spinWheel;

		ClearItems();

		List<BoardDefinition> boards = game.Director.boardDatabase.GetBoardsInCategory(spinWheel.BoardCategory);

		if (boards.Count > 0)
		{
			// The center mesh gets one segment per item: two per board, one for the board and one
			// for the blank after it.
			center.UpdateMesh(boards.Count * 2);

			for (int i = 0; i < boards.Count * 2; i++)
			{
				if (i % 2 == 0)
				{
					BoardDefinition board = boards[i / 2];

					Board boardEntity = game.Director.UserSettings.Boards.GetEntityFromDefinition(board);

					// A board not owned yet (no entity) or not maxed out appears as a board item;
					// a maxed board is replaced by a random BoardSlots prize.
					if (boardEntity == null || !game.Director.UserSettings.Boards.IsBoardMaxedOut(boardEntity, game.Director.boardDatabase))
					{
						CreateItem(board, null);
					}
					else
					{
						CreateItem(null, spinWheel.BoardSlots.GetRandomSlot(UnityEngine.Random.value, game).CreateInstance());
					}
				}
				else
				{
					CreateItem(null, spinWheel.BlankSlots.GetRandomSlot(UnityEngine.Random.value, game).CreateInstance());
				}
			}
		}
		else
		{
			int numItems = 8;
			center.UpdateMesh(numItems);

			for (int i = 0; i < numItems; i++)
			{
				CreateItem(null, spinWheel.BlankSlots.GetRandomSlot(UnityEngine.Random.value, game).CreateInstance());
			}
		}

		AlignItems();

		// Random start angle from 0 to 360 degrees.
		wheelAngle = Mathf.Lerp(0, 360, UnityEngine.Random.value);
	}

	/// <summary>
	/// Callers pass either a board or a slot, with the other left null.
	/// </summary>
	void CreateItem(BoardDefinition board, SpinWheelSlotDefinition slot)
	{
		GameObject itemGameObject = (GameObject)Instantiate(itemPrefab);
		itemGameObject.transform.parent = itemParent;
		itemGameObject.transform.localPosition = Vector3.zero;
		itemGameObject.transform.localRotation = Quaternion.identity;
		itemGameObject.transform.localScale = Vector3.one;
		// Puts the item on the wheel's layer so the same camera renders it.
		NGUITools.SetLayer(itemGameObject, gameObject.layer);

		SpinTheWheelItem item = itemGameObject.GetComponent<SpinTheWheelItem>();
		items.Add(item);

		item.UpdateUI(game, board, slot, spinWheel);
	}
	
	/// <summary>
	/// With 6 items the step is 60 degrees, so items sit at 30, 90, 150 and so on, each 160 units
	/// from the center along its own angle.
	/// </summary>
	void AlignItems()
	{
		float angle = 360f / items.Count;
		for (int i = 0; i < items.Count; i++)
		{
			items[i].transform.localRotation = Quaternion.Euler(0, 0, angle * 0.5f + angle * i);
			items[i].transform.localPosition = items[i].transform.localRotation * new Vector3(0, 160, 0);
		}
	}
	
	void ClearItems()
	{
		for (int i = 0; i < items.Count; i++)
		{
			// Moves animatingPivot back under its item, so destroying the item also destroys it.
			items[i].animatingPivot.parent = items[i].transform;
			Destroy(items[i].gameObject);
		}
		items.Clear();
	}

	private AttentionHand CreateHand()
	{
		Vector3 to = wheelPivot.position + new Vector3(1.5f, -1, -1);
		Vector3 from = wheelPivot.position + new Vector3(0.55f, -0.5f, -1);
		AttentionHand hand = game.GameMenu.CreateHand(gameObject, to, from, false);
		
		// Circles the hand around the wheel center, then halves its movement duration and touch
		// cycle.
		hand.MoveCircular(wheelPivot.position + new Vector3(0, 0, -1), 0.5f, 10, 55, 1, AnimationCurve.EaseInOut(0, 0, 1, 1));
		hand.MovementDuration *= 0.5f;
		hand.TouchCycleSpeed *= 0.5f;
		return hand;
	}

	IEnumerator WaitWithHand()
	{
		AttentionHand hand = CreateHand();
		// The delegate registered with Fiber.OnExit destroys the hand when this routine ends.
		yield return new Fibers.Fiber.OnExit(delegate
		{
			Destroy(hand.gameObject);
			hand = null;
		});

		while (!Input.anyKeyDown)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Unlike Mathf.Lerp, t is not clamped, so curve values outside 0 to 1 make the angle
	/// overshoot.
	/// </summary>
	float Lerp(float from, float to, float t)
	{
		return from + (to - from) * t;
	}

	/// <summary>
	/// The first half uses the curve from 0 to 0.5 and the second half from 0.5 to 1, each
	/// rescaled. For example, 0.175 revolutions with the target equal to the current angle gives 63
	/// degrees. In the second half the shortest delta is forced into 0 to 360, so the wheel only
	/// moves forward. For example, 2 revolutions plus 90 gives 810 degrees, and the time is scaled
	/// by 810 / rotationSpeed.
	/// </summary>
	IEnumerator SpinWheel(float revolutions, float timeToSpin, float targetAngle, AnimationCurve curve, bool firstHalf)
	{
		float angle = wheelAngle;

		float totalNumberOfDegrees = revolutions * 360 + Mathf.DeltaAngle(angle, targetAngle);
		
		if (!firstHalf)
		{
			float deltaAngle = Mathf.DeltaAngle(angle, targetAngle);
			if (deltaAngle < 0)
				deltaAngle += 360;
			
			totalNumberOfDegrees = revolutions * 360 + deltaAngle;
			timeToSpin *= totalNumberOfDegrees / rotationSpeed;
		}
		
		float sourceAngle = angle;
		float destAngle = angle + totalNumberOfDegrees;
		
		float previousAngle = sourceAngle;

		List<float> deltas = new List<float>();

		float timer = 0;
		while (true)
		{
			float progress = Mathf.Clamp01(timer / timeToSpin);
			float curveProgress = curve.Evaluate(firstHalf ? progress * 0.5f : 0.5f + progress * 0.5f);
			// Maps the half-curve back onto the full range: in the first half, curve(0.5p) × 2; in
			// the second, (curve(0.5 + 0.5p) − 0.5) × 2.
			curveProgress = firstHalf ? curveProgress * 2.0f : (curveProgress - 0.5f) * 2.0f;
			
			wheelAngle = Lerp(sourceAngle, destAngle, curveProgress);
			rotationSpeed = (wheelAngle - previousAngle)/Time.deltaTime;
			previousAngle = wheelAngle;

			deltas.Add(rotationSpeed);

			while(deltas.Count > 3)
				deltas.RemoveAt(0);
			
			// The loop runs one more frame after the timer passes timeToSpin, so the last frame is
			// drawn with progress clamped to 1.
			if (timer > timeToSpin)
			{
				float speedSum = 0;

				for(int i=0;i<deltas.Count;i++)
					speedSum += deltas[i];

				rotationSpeed = speedSum / deltas.Count;

				// The speed handed to the constant phase is the curve's slope between 0.49 and 0.5
				// over the whole angle range, divided by 1% of timeToSpin.
				float beginAngle = Lerp(sourceAngle, destAngle, curve.Evaluate(0.49f));
				float endAngle = Lerp(sourceAngle, destAngle, curve.Evaluate(0.5f));
				rotationSpeed = (endAngle - beginAngle) / (timeToSpin * 0.01f);

				break;
			}
			else
			{
				timer += Time.deltaTime;
				yield return null;
			}
		}
	}

	delegate bool SkipDelegate();

	/// <summary>
	/// The parameter hides the field of the same name. The wheel advances by speed × deltaTime
	/// until timeToSpin runs out, or until skip returns true after the frame's move.
	/// </summary>
	IEnumerator SpinWithConstantSpeed(float rotationSpeed, float timeToSpin, SkipDelegate skip)
	{
		while (timeToSpin > 0)
		{
			timeToSpin -= Time.deltaTime;
			wheelAngle += rotationSpeed * Time.deltaTime;
			
			if (skip())
				break;

			yield return null;
		}
	}

	/// <summary>
	/// Works only on frames with nonzero deltaTime. The tick is floor(rotation / soundDivider); for
	/// example, 46.86 / 15 gives tick 3. A sound plays only when the tick is higher than the last
	/// one played, and the pitch comes from the six-sample average speed.
	/// </summary>
	void UpdateSound(float rotation)
	{
		if (Time.deltaTime > 0.00001f)
		{
			rotationSpeeds[rotationSpeedIndex % rotationSpeeds.Length] = (rotation - previousRotation) / Time.deltaTime;
			previousRotation = rotation;
			rotationSpeedIndex++;

			float rotationSpeed = 0;
			for (int i = 0; i < rotationSpeeds.Length; i++)
			{
				rotationSpeed += rotationSpeeds[i];
			}
			rotationSpeed /= rotationSpeeds.Length;

			int tick = Mathf.FloorToInt(rotation / soundDivider);
			if (tick > lastRotationPlayedSound && Time.time - lastPlayedSoundTime > 0.05f)
			{
				float pitch = rotationSpeedToPitch.Evaluate(rotationSpeed);
				game.Director.Sounds.spinWheelTick.Play(pitch, false);
				lastRotationPlayedSound = tick;
				lastPlayedSoundTime = Time.time;
			}
		}
	}

	public IEnumerator DoTheSpin()
	{
		lastRotationPlayedSound = 0;

		winnerItem = FindWinnerItem();
		// The second argument is true when the winner is not a new board, so the spin counts
		// toward the blank streak.
		game.Director.UserSettings.SpinWheel.AddPrize(spinWheel.BoardCategory, !winnerItem.IsPrizeANewBoard);

		CurrentState = WheelState.Started;

		yield return WaitWithHand();

		CurrentState = WheelState.SpinningUp;

		// The target equals the current angle, so this spin-up turns the wheel 63 degrees in 0.35
		// s.
		yield return SpinWheel(0.175f, 0.35f, wheelAngle, spinCurve, true);

		CurrentState = WheelState.Spinning;

		yield return SpinWithConstantSpeed(rotationSpeed, 0.6f, delegate()
		{
			return Input.anyKeyDown;
		});

		CurrentState = WheelState.SpinningDown;

		float randomOffsetAngle = 0;
		// Ends with wheelAngle matching, modulo 360, the winner item's local z rotation set in
		// AlignItems.
		yield return SpinWheel(2, 3, winnerItem.transform.localEulerAngles.z + randomOffsetAngle, spinCurve, false);

		CurrentState = WheelState.Stopped;
	}

	/// <summary>
	/// When a board is guaranteed, picks uniformly among new-board items; otherwise, or if there
	/// are none, picks uniformly among all items, ignoring slot weights.
	/// </summary>
	SpinTheWheelItem FindWinnerItem()
	{
		int boardsInCategory = game.Director.UserSettings.Boards.BoardsOwnedInCategory(spinWheel.BoardCategory);
		if (game.Director.UserSettings.SpinWheel.IsBoardGuaranteed(spinWheel.BoardCategory, boardsInCategory))
		{
			List<SpinTheWheelItem> boardPrizes = new List<SpinTheWheelItem>();
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].IsPrizeANewBoard)
				{
					boardPrizes.Add(items[i]);
				}
			}
		
			if (boardPrizes.Count > 0)
			{
				return boardPrizes[UnityEngine.Random.Range(0, boardPrizes.Count)];
			}
		}

		return items[UnityEngine.Random.Range(0, items.Count)];
	}
}
