/*
 * Controller navigation over the UIButtons under a set of selection roots. Refresh gathers the
 * buttons, picks a camera, sorts them by screen position according to groupType and, while in the
 * group, re-chooses a selection when the old one is missing or inactive. MoveSelected steps
 * through the sorted list along the group's axis; stepping past either end or moving off-axis
 * leaves the group and returns the current selection's screen point. The selected button blinks in
 * a fiber, and every change of selection or group state terminates the previous fiber before a new
 * one starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using UnityEngine;

public class ButtonGroup : AbstractGroup
{
	public enum GroupType
	{
		HORIZONTAL,
		VERTICAL,
		CUSTOM
	}

	public ButtonGroup.GroupType groupType;

	/// <summary>
	/// Reused by each blink, which clears and refills it with the current button's renderers.
	/// </summary>
	private List<MeshRenderer> renderers = new List<MeshRenderer>();

	private Fiber blinkFiber;

	private IEnumerator BlinkButton(Transform button)
	{
		this.renderers.Clear();
		this.renderers.AddRange(button.gameObject.GetComponents<MeshRenderer>());
		this.renderers.AddRange(button.GetComponentsInChildren<MeshRenderer>());
		// Yielded before the loop, so this handler, which turns every collected renderer back on,
		// is in place before anything is hidden. The loop never ends on its own, so the fiber
		// stops only when terminated.
		yield return new Fiber.OnExit(delegate
		{
			foreach (MeshRenderer meshRenderer in this.renderers)
			{
				meshRenderer.enabled = true;
			}
		});
		// Each cycle is 0.3 s hidden then 0.3 s shown.
		while (true)
		{
			foreach (MeshRenderer hiddenRenderer in this.renderers)
			{
				hiddenRenderer.enabled = false;
			}
			yield return new Fiber.Wait(0.3f);
			foreach (MeshRenderer shownRenderer in this.renderers)
			{
				shownRenderer.enabled = true;
			}
			yield return new Fiber.Wait(0.3f);
		}
	}

	public override Vector2 MoveSelected(ControllerInputManager.Direction direction)
	{
		if (this.groupType == ButtonGroup.GroupType.HORIZONTAL)
		{
			if (direction == ControllerInputManager.Direction.LEFT)
			{
				// Stepping before the first button clamps to 0 and leaves the group without
				// changing LastSelected: with 3 buttons at index 0, LEFT gives -1, then 0, and the
				// first button's point is returned.
				this.buttonIndex--;
				if (this.buttonIndex < 0)
				{
					this.buttonIndex = 0;
					this.IsInGroup = false;
				}
				else
				{
					this.LastSelected = this.activeSelectables[this.buttonIndex];
				}
				// Screen depth is dropped; only x and y are returned.
				Vector3 screenPoint = this.CurrentCamera.WorldToScreenPoint(this.LastSelected.position);
				return new Vector2(screenPoint.x, screenPoint.y);
			}
			if (direction == ControllerInputManager.Direction.RIGHT)
			{
				this.buttonIndex++;
				if (this.buttonIndex >= this.activeSelectables.Count)
				{
					this.buttonIndex = this.activeSelectables.Count - 1;
					this.IsInGroup = false;
				}
				else
				{
					this.LastSelected = this.activeSelectables[this.buttonIndex];
				}
				Vector3 screenPoint = this.CurrentCamera.WorldToScreenPoint(this.LastSelected.position);
				return new Vector2(screenPoint.x, screenPoint.y);
			}
		}
		if (this.groupType == ButtonGroup.GroupType.VERTICAL)
		{
			// Buttons are sorted by ascending screen y, which grows upward, so DOWN moves toward
			// lower indices.
			if (direction == ControllerInputManager.Direction.DOWN)
			{
				this.buttonIndex--;
				if (this.buttonIndex < 0)
				{
					this.buttonIndex = 0;
					this.IsInGroup = false;
				}
				else
				{
					this.LastSelected = this.activeSelectables[this.buttonIndex];
				}
				Vector3 screenPoint = this.CurrentCamera.WorldToScreenPoint(this.LastSelected.position);
				Debug.DrawRay(this.CurrentCamera.ScreenToWorldPoint(screenPoint), Vector3.up);
				return new Vector2(screenPoint.x, screenPoint.y);
			}
			if (direction == ControllerInputManager.Direction.UP)
			{
				this.buttonIndex++;
				if (this.buttonIndex >= this.activeSelectables.Count)
				{
					this.buttonIndex = this.activeSelectables.Count - 1;
					this.IsInGroup = false;
				}
				else
				{
					this.LastSelected = this.activeSelectables[this.buttonIndex];
				}
				Vector3 screenPoint = this.CurrentCamera.WorldToScreenPoint(this.LastSelected.position);
				return new Vector2(screenPoint.x, screenPoint.y);
			}
		}
		// CUSTOM groups and off-axis directions leave at once. LastSelected must be set here
		// because it is dereferenced.
		this.IsInGroup = false;
		Vector3 selectedPoint = this.CurrentCamera.WorldToScreenPoint(this.LastSelected.position);
		return new Vector2(selectedPoint.x, selectedPoint.y);
	}

	protected override void OnIsInGroupChanged()
	{
		// Stops the old blink first so at most one button blinks.
		if (this.blinkFiber != null)
		{
			this.blinkFiber.Terminate();
		}
		if (this.IsInGroup && this.LastSelected != null)
		{
			this.blinkFiber = new Fiber(this.BlinkButton(this.LastSelected));
		}
	}

	protected override void OnSelectedChanged(Transform previous, Transform current)
	{
		if (this.blinkFiber != null)
		{
			this.blinkFiber.Terminate();
		}
		if (current != null)
		{
			this.blinkFiber = new Fiber(this.BlinkButton(current));
		}
	}

	public override void Refresh()
	{
		// NGUI's camera for this layer is the default; a camera found under a selection root
		// overrides it below.
		UICamera uiCamera = UICamera.FindCameraForLayer(base.gameObject.layer);
		if (uiCamera != null)
		{
			this.CurrentCamera = uiCamera.cachedCamera;
		}
		Camera camera = null;
		this.activeSelectables.Clear();
		foreach (Transform root in this.selectionRoots)
		{
			// The first root that has a camera among its children supplies it.
			if (root != null && camera == null)
			{
				camera = root.gameObject.GetComponentInChildren<Camera>();
			}
			if (root != null)
			{
				foreach (UIButton button in root.GetComponentsInChildren<UIButton>())
				{
					this.activeSelectables.Add(button.transform);
				}
			}
		}
		if (camera != null)
		{
			this.CurrentCamera = camera;
		}
		if (this.activeSelectables.Count == 0)
		{
			this.LastSelected = null;
			this.buttonIndex = -1;
		}
		// A selection no longer under any root is dropped.
		if (this.LastSelected != null && !this.activeSelectables.Contains(this.LastSelected))
		{
			this.LastSelected = null;
			this.buttonIndex = -1;
		}
		// Sorting runs before the entry choice and index lookup below, so buttonIndex refers to
		// sorted order.
		switch (this.groupType)
		{
		case ButtonGroup.GroupType.HORIZONTAL:
			this.SortHorizontal(this.activeSelectables);
			break;
		case ButtonGroup.GroupType.VERTICAL:
			this.SortVertical(this.activeSelectables);
			break;
		case ButtonGroup.GroupType.CUSTOM:
			this.SortCustom(this.activeSelectables);
			break;
		}
		if (this.IsInGroup && 
		    (this.LastSelected == null || 
		    !this.LastSelected.gameObject.activeInHierarchy))
		{
			if (this.LastSelected != null && !this.LastSelected.gameObject.activeInHierarchy)
			{
				// Keeps the screen position of the hidden selection as entryPoint before a new
				// button is chosen.
				this.entryPoint = this.CurrentCamera.WorldToScreenPoint(this.LastSelected.position);
			}
			switch (this.behaviorOnEnter)
			{
			case AbstractGroup.BehaviorOnEnter.GO_TO_FIRST:
				this.GoToFirst();
				break;
			case AbstractGroup.BehaviorOnEnter.GO_TO_PREVIOUS:
				this.GoToPrevious();
				break;
			case AbstractGroup.BehaviorOnEnter.GO_TO_CLOSEST:
				this.GoToClosest();
				break;
			case AbstractGroup.BehaviorOnEnter.GO_TO_CUSTOM:
				this.GoToCustom();
				break;
			}
		}
		if (this.LastSelected != null)
		{
			this.buttonIndex = this.activeSelectables.IndexOf(this.LastSelected);
		}
		else
		{
			// With no selection the index is 0, so the next move starts from the first slot.
			this.buttonIndex = 0;
		}
	}

	protected virtual void SortCustom(List<Transform> buttons)
	{
	}

	private void SortHorizontal(List<Transform> buttons)
	{
		buttons.Sort(delegate (Transform b1, Transform b2)
		{
			Vector3 screenA = this.CurrentCamera.WorldToScreenPoint(b1.position);
			Vector3 screenB = this.CurrentCamera.WorldToScreenPoint(b2.position);
			// The pixel difference is truncated to int, so buttons under one pixel apart compare
			// equal: x 100.4 and 100.9 give (int)(-0.5) = 0, and List.Sort does not keep their
			// order.
			return (int)(screenA.x - screenB.x);
		});
	}

	private void SortVertical(List<Transform> buttons)
	{
		buttons.Sort(delegate (Transform b1, Transform b2)
		{
			Vector3 screenA = this.CurrentCamera.WorldToScreenPoint(b1.position);
			Vector3 screenB = this.CurrentCamera.WorldToScreenPoint(b2.position);
			return (int)(screenA.y - screenB.y);
		});
	}

	public override void ViewChanged()
	{
		// Leaving the view drops focus and stops any blink.
		this.IsInGroup = false;
		if (this.blinkFiber != null)
		{
			this.blinkFiber.Terminate();
		}
	}
}
