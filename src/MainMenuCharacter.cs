/*
 * Drives one character standing in the main menu: it runs idle, buy and move animations on the
 * character's skin through a manually stepped fiber. ReattachSkin rebuilds the skin and looks up
 * its named animations, and it must run before any animation method is used. Step advances the
 * fiber only while the skin is parented to the skinner's pivot, and it restarts the idle loop when
 * the skin returns to the pivot. Move tweens the character between menu spots and then resumes
 * idling. Skin movement events slide the character along x.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuCharacter : MonoBehaviour
{
	public	GamePlayerSkinner				skinner;
	public	ParticleSystem					changeOutfitParticleEffect;
	
	public	bool							IsInFocus { get; set; }

	private AnimationDatabase.AnimationEntry shiftBoard;
	private	AnimationDatabase.AnimationEntry run;
	private List<AnimationDatabase.AnimationEntry> 
											otherIdles;
	private AnimationDatabase.AnimationEntry menuBackGround;
	private Fibers.Fiber					logic;
	/// <summary>
	/// The last move destination. StartSkating snaps the character back to it.
	/// </summary>
	private Vector3							lastTarget;
	private Transform						lastParent;
	private AnimationDatabase.AnimationEntry lastAnim;
	private bool							isBuying;
	private int								isAlwaysAnimating;
	public	CharacterDefinition				Character { get; private set; }
	private AnimationDatabase.AnimationEntry idle;
	private AnimationDatabase.AnimationEntry buyAnimation;
	private AnimationDatabase.AnimationEntry startSkating;

	public void Buy()
	{
		if (buyAnimation != null)
		{
			// The flag stops a second buy from starting while the first is still playing.
			if (!isBuying)
			{
				isBuying = true;
				logic.Push(BuyLogic());
			}
		}
	}

	private System.Collections.IEnumerator BuyLogic()
	{
		// A move or outfit change that ends the logic early still allows the next buy.
		yield return new Fibers.Fiber.OnExit(delegate() { isBuying = false; });
		skinner.skin.animationPlayer.Play(buyAnimation, false, 0, false);
		// Queues the idle so the player drops back to it after the buy clip, which ends the wait
		// below.
		skinner.skin.animationPlayer.Play(idle, true, 0, false);
		while (skinner.skin.animationPlayer.CurrentAnimation == buyAnimation)
		{
			yield return null;
		}
		isBuying = false;
	}
	
	private void HandlePlayerskinnerskinMoved(GamePlayerSkin skin, Vector3 velocity)
	{
		// Caps the frame step at 0.05 s, so a frame of 0.1 s (10 fps) moves the character only
		// 0.05 s worth of velocity.
		float time = Mathf.Min(0.05f, Time.deltaTime);
		// Only sideways x motion is applied. Height and depth stay fixed.
		velocity.y = velocity.z = 0;
		Transform t = transform;
		t.position += velocity * time;
	}

	private System.Collections.IEnumerator IdleBehaviour(bool isInFocus, bool waitForShiftBoard = true)
	{
		// Cleared so that the first random idle may be any clip.
		lastAnim = null;
		if (isInFocus && waitForShiftBoard && shiftBoard != null)
		{
			// Lets the shift-board clip finish before the idle variations start.
			yield return FiberHelper.Wait(shiftBoard.clip.length);
		}
		if (menuBackGround == null || isInFocus)
		{
			while (true)
			{
				// Passing the last clip stops the same alternate idle from playing twice in a row
				// when there is more than one.
				yield return PlayRandomAnimation(lastAnim);
				if (idle.clip != null)
				{
					// Waits 90% of a base idle cycle between variations.
					yield return FiberHelper.Wait(idle.clip.length * 0.9f);
				}
			}
		}
		else
		{
			// A character out of focus with a background clip plays that clip once and then holds
			// in this loop.
			skinner.skin.animationPlayer.Play(menuBackGround, false);
			while (true)
			{
				yield return null;
			}
		}
	}
	
	public void Initialize(CharacterDefinition character, bool isInFocus)
	{
		this.Character = character;
		// A Manual bucket fiber advances only through logic.Step, which Step calls.
		logic = new Fibers.Fiber(Fibers.FiberBucket.Manual);
		logic.Start(IdleBehaviour(isInFocus));
		skinner.CreateSkin(character);
	}

	public System.Collections.IEnumerator Move(Vector3 source, Vector3 target, float duration, bool playShiftBoard, bool disableWhenFinished, bool rotate90Deg)
	{
		// Stops the current idle or buy logic so it cannot compete with the run animation.
		logic.Terminate();
		gameObject.SetActive(true);
		lastTarget = target;
		skinner.skin.animationPlayer.Play(run, false);
		// The character faces along source minus target, flattened so it does not tilt.
		Vector3 lookAt = source - target;
		lookAt.y = 0;
		Quaternion targetRotation = Quaternion.LookRotation(lookAt);
		float blendDuration;
		if (rotate90Deg)
		{
			targetRotation *= Quaternion.Euler(0, 90, 0);
			blendDuration = 0.2f;
		}
		else
		{
			blendDuration = 0.4f;
		}
		// At 90% of the duration the character switches to idle, with a shift-board clip first
		// when asked. The last wait and the turn back to identity add up to the full duration:
		// with duration 1 and no 90-degree turn, that is 0.6 s and then 0.4 s.
		yield return FiberHelper.Compound(
			FiberAnimations.MoveTransform(transform, source, target, null, duration),
			FiberAnimations.RotateGlobalTransform(transform, transform.rotation, targetRotation, AnimationCurve.EaseInOut(0, 0, 1, 1), duration * 0.2f),
			FiberAnimations.TimedEvent(duration * 0.9f, () => { if (shiftBoard != null&&playShiftBoard) skinner.skin.animationPlayer.Play(shiftBoard, false); skinner.skin.animationPlayer.Play(idle, shiftBoard != null&&playShiftBoard); }),
			FiberHelper.Combine(FiberHelper.Wait(duration * (1 - blendDuration)), FiberAnimations.RotateGlobalTransform(transform, targetRotation, Quaternion.identity, AnimationCurve.EaseInOut(0, 0, 1, 1), duration * blendDuration))
		);
		if (disableWhenFinished)
		{
			gameObject.SetActive(false);
		}
		// Idling waits for the shift-board clip only when one was requested for this move.
		logic.Start(IdleBehaviour(playShiftBoard));
	}
	
	public void OutfitChanged()
	{
		logic.Terminate();
		// Restarts idling at once, without the shift-board wait.
		logic.Push(IdleBehaviour(true, false));
	}
	
	public void PlayingStarted()
	{
		skinner.skin.GameStarted();
	}
	
	private System.Collections.IEnumerator PlayRandomAnimation(AnimationDatabase.AnimationEntry notThisOne)
	{
		if (otherIdles.Count == 0)
		{
			yield break;
		}
		AnimationDatabase.AnimationEntry anim = null;
		if (otherIdles.Count == 1)
		{
			anim = otherIdles[0];
		}
		else
		{
			int minAnimPickRange = 0;
			do
			{
				// Random.Range with ints excludes the upper bound, so any index in the list can be
				// picked.
				anim = otherIdles[Random.Range(minAnimPickRange, otherIdles.Count)];
			}
			while (anim != null && anim == notThisOne);
		}
		if (anim != null)
		{
			lastAnim = anim;
			skinner.skin.animationPlayer.Play(anim, false);
			skinner.skin.animationPlayer.Play(idle, true);
			while (skinner.skin.animationPlayer.CurrentAnimation == anim)
			{
				yield return null;
			}
		}
	}
	
	public void ReattachSkin()
	{
		// Resets the pivot before the new skin is built so it starts at the pivot origin.
		skinner.pivot.localPosition = new Vector3(0, 0, 0);
		skinner.CreateSkin(Character);
		idle = skinner.skin.animationPlayer.GetAnimation("MainMenuIdle");
		run = skinner.skin.animationPlayer.GetAnimation("MainMenuRun");
		shiftBoard = skinner.skin.animationPlayer.GetAnimation("MainMenuShiftBoard");
		buyAnimation = skinner.skin.animationPlayer.GetAnimation("MainMenuBuy");
		startSkating = skinner.skin.animationPlayer.GetAnimation("MainMenuStart");
		skinner.skin.animationPlayer.Play(idle, false, 0, true);
		skinner.skin.animationPlayer.ForceUpdate();
		skinner.skin.ForceLateUpdate();
		skinner.skin.animationPlayer.AnimationComponent.cullingType = AnimationCullingType.AlwaysAnimate;

		// Get "Alt Idle" animations
		otherIdles = new List<AnimationDatabase.AnimationEntry>();
		// Stops at the first missing number, so a gap such as a missing MainMenuIdle3 hides
		// MainMenuIdle4 and later clips.
		for (int i = 2; true; i++)
		{
			AnimationDatabase.AnimationEntry idleAnim = skinner.skin.animationPlayer.GetAnimation("MainMenuIdle" + i);
			if (idleAnim == null)
			{
				break;
			}
			otherIdles.Add(idleAnim);
		}
		
		// Get menu background anim
		menuBackGround = skinner.skin.animationPlayer.GetAnimation("MenuBackGround");
		
		skinner.skin.Moved = HandlePlayerskinnerskinMoved;
		skinner.skin.DynamicShadow = false;
		// Recording the parent now means Step reacts only to later re-parenting.
		lastParent = skinner.skin.transform.parent;
		skinner.skin.MenuStarted();
	}
	
	public void Repositioned()
	{
		lastTarget = transform.position;
	}
	
	public void StartIdleAnim()
	{
		logic.Terminate();
		skinner.skin.animationPlayer.Play(idle, false, 0.2f);
	}
	
	public void StartSkating()
	{
		transform.position = lastTarget;
		skinner.skin.animationPlayer.Play(startSkating, false, 0.3f);
	}
	
	public void Step()
	{
		if (logic != null)
		{
			if (skinner.skin.transform.parent != lastParent)
			{
				lastParent = skinner.skin.transform.parent;
				if (lastParent == skinner.pivot)
				{
					// The skin has come back to the pivot, so the out-of-focus idle restarts.
					logic.Start(IdleBehaviour(false));
				}
			}
			// While the skin hangs elsewhere, the fiber is paused instead of stepped.
			if (skinner.skin.transform.parent == skinner.pivot)
			{
				logic.Step();
			}
		}
	}
	
	public void UpdateBoard(BoardDefinition boardDefinition)
	{
		skinner.CreateBoard(boardDefinition);
		// Rebuilding the skin picks up the new board and reloads every animation entry.
		ReattachSkin();
	}
}
