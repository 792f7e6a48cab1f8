/*
 * Drives gamepad navigation of the current view's UI. It collects the usable selectable groups
 * under the view, keeps one selected group, and each frame turns stick pushes past 0.5 and the
 * primary action button into moves and clicks. A direction is first offered to the selected group
 * through MoveSelected. Only when the group reports it has been left does the manager pick the
 * nearest on-screen neighbour group in that direction and enter it. NewViewEvent must be called
 * when the view changes, because RefreshGroups searches only under the stored view; Instance is
 * assigned in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ControllerInputManager : MonoBehaviour
{
    /// <summary>
    /// Invoked once per new stick push, after navigation for that direction has already run.
    /// </summary>
    public Action<Direction> movedEvent;

    /// <summary>
    /// Holds the previous frame's Action1 state, so Update can broadcast OnClick only on the frame
    /// the button goes down, not on every held frame.
    /// </summary>
    private bool isClicking;

    public bool IsClicking
    {
        get { return isClicking; }
        private set { isClicking = value; } 
    }

    public enum Direction
    {
        LEFT,
        UP,
        RIGHT,
        DOWN
    }

    private View currentView;
    /// <summary>
    /// Rebuilt by RefreshGroups and holds only groups that were active in the hierarchy and had
    /// active selectables at that moment.
    /// </summary>
    private List<AbstractGroup> buttonGroups = new List<AbstractGroup>();
    /// <summary>
    /// Per-direction latch with one entry per Direction, filled in Start; a held stick counts as a
    /// single move until it falls back under the threshold.
    /// </summary>
    private Dictionary<Direction, bool> hasMoved = new Dictionary<Direction, bool>();
    private static ControllerInputManager instance;

    public static ControllerInputManager Instance
    {
        get
        {
            return instance;
        }
    }

    public bool IsJoystickPresent
    {
        get
        {
            // Evaluated on every access, so a pad plugged in or removed later changes the result.
            return Input.GetJoystickNames().Length > 0;
        }
    }

    void Awake()
    {
        // Each Awake overwrites the static reference, so the last instance to wake is the one
        // returned by Instance.
        instance = this;
    }

    int selectedButtonIndex = 0;
    AbstractGroup selectedGroup;

    /// <summary>
    /// Makes two passes over buttonGroups. The first pass takes the first usable group that has a
    /// prioritySelectable and enters it at that selectable's screen position. Failing that, the
    /// second pass takes the first usable group and enters it with a zero vector. Callers null
    /// selectedGroup beforehand, so nothing is entered when no group qualifies.
    /// </summary>
    private void GoToFirstGroup ()
    {
        // find the first group
        for (int i = 0; i < buttonGroups.Count; i++)
        {
            if (buttonGroups[i].gameObject.activeInHierarchy == true && buttonGroups[i].HasActiveSelectables == true)
            {
                if (buttonGroups[i].prioritySelectable != null)
                {
                    selectedGroup = buttonGroups[i];

                    break;
                }
            }
        }

        if (selectedGroup != null)
        {
            Vector3 screenPos = selectedGroup.CurrentCamera.WorldToScreenPoint(selectedGroup.prioritySelectable.position);
            selectedGroup.EnterGroup(screenPos);
        }
        else
        {
            // find the first group
            for (int i = 0; i < buttonGroups.Count; i++)
            {
                if (buttonGroups[i].gameObject.activeInHierarchy == true && buttonGroups[i].HasActiveSelectables == true)
                {
                    selectedGroup = buttonGroups[i];

                    break;
                }
            }

            if (selectedGroup != null)
            {
                selectedGroup.EnterGroup(Vector2.zero);
            }
        }
    }

    /// <summary>
    /// Refreshes first so the list matches what is currently active, then asks the selected group
    /// to move. The vector returned by MoveSelected is later handed to EnterGroup of whichever
    /// group ends up selected.
    /// </summary>
    private void LoopThroughGroups(Direction direction)
    {
        RefreshGroups();

        if (buttonGroups.Count > 0)
        {
            Vector2 dir = selectedGroup.MoveSelected(direction);

            if (selectedGroup.IsInGroup == false)
            {
                AbstractGroup[] groups = null;
                // Only the neighbour array for this direction supplies candidates, not the whole
                // buttonGroups list.
                switch (direction)
                {
                    case Direction.LEFT:
                        groups = selectedGroup.leftGroups;
                        break;
                    case Direction.UP:
                        groups = selectedGroup.upGroups;
                        break;
                    case Direction.RIGHT:
                        groups = selectedGroup.rightGroups;
                        break;
                    case Direction.DOWN:
                        groups = selectedGroup.downGroups;
                        break;
                }

                AbstractGroup closestGroup = null;
                float closestDistance = float.MaxValue;
                // Picks the candidate whose centre is nearest on screen to the group's last
                // selected element, by squared distance. Offsets of (30,40) and (60,0) give 2500
                // and 3600, so the first candidate wins.
                foreach (AbstractGroup g in groups)
                {
                    if (g.HasActiveSelectables)
                    {
                        Vector2 screenPos = g.CurrentCamera.WorldToScreenPoint(g.CenterPosition);
                        Vector2 lastScreenPos = selectedGroup.CurrentCamera.WorldToScreenPoint(selectedGroup.LastSelected.transform.position);
                        Vector2 diff = screenPos - lastScreenPos;
                        float distance = diff.sqrMagnitude;
                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            closestGroup = g;
                        }
                    }
                }

                if (closestGroup != null)
                {
                    selectedGroup = closestGroup;
                }

                // When no candidate has active selectables, selectedGroup is unchanged, so focus
                // re-enters the group it just left.
                selectedGroup.EnterGroup(dir);
            }
        }
    }

    /// <summary>
    /// The view is stored even without a joystick, so later RefreshGroups calls search the right
    /// root. The old group gets ViewChanged before selection is reset; a null view is only stored.
    /// </summary>
    public void NewViewEvent(View view)
    {
        currentView = view;
        if (IsJoystickPresent == true)
        {
            if (selectedGroup != null)
            {
                selectedGroup.ViewChanged();
            }

            if (view != null)
            {
                RefreshGroups();

                selectedGroup = null;

                if (buttonGroups.Count > 0)
                {
                    GoToFirstGroup();
                }
            }
        }
    }

    /// <summary>
    /// Does nothing without a joystick or a stored view. Inactive children are fetched too, so
    /// every group gets Refresh() called, but only active groups with active selectables are kept.
    /// If the selected group dropped out, selection restarts at the first group.
    /// </summary>
    public void RefreshGroups()
    {
        if (IsJoystickPresent == true && currentView != null)
        {
            buttonGroups.Clear();

            AbstractGroup[] groups = currentView.gameObject.GetComponentsInChildren<AbstractGroup>(true);

            if (groups != null)
            {
                foreach (AbstractGroup group in groups)
                {
                    group.Refresh();

                    if (group.gameObject.activeInHierarchy == true && group.HasActiveSelectables == true)
                    {
                        buttonGroups.Add(group);
                    }
                }

                if (buttonGroups.Contains(selectedGroup) == false)
                {
                    selectedGroup = null;
                    GoToFirstGroup();
                }
            }
        }
    }

    /// <summary>
    /// Deactivating the GameObject stops later Update calls. hasMoved is still filled in either
    /// branch.
    /// </summary>
    void Start()
    {
        if (IsJoystickPresent == false)
        {
            gameObject.SetActive(false);
        }
        else
        {
            InControl.InputManager.Setup();
        }

        foreach(Direction d in System.Enum.GetValues(typeof(Direction)))
        {
            hasMoved.Add(d, false);
        }
    }
    
    void Update()
    {
        if (IsJoystickPresent == true)
        {
            // InControl's manager is updated before ActiveDevice is read, so this frame's input is
            // used.
            InControl.InputManager.Update();
            var inputDevice = InControl.InputManager.ActiveDevice;
            if (inputDevice.Action1.IsPressed == true)
            {
                if ((IsClicking == false) && (selectedGroup != null) && selectedGroup.LastSelected != null)
                {
                    // Sends OnClick to the last selected object and its children;
                    // DontRequireReceiver means no error when nothing handles it.
                    selectedGroup.LastSelected.gameObject.BroadcastMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                }

                IsClicking = true;

            }
            else
            {
                IsClicking = false;
            }

            // Axes are checked independently against 0.5. A diagonal with both components past 0.5
            // fires two moves in one frame, in the order up, right, down, left.
            if (inputDevice.Direction.y > 0.5f)
            {
                if (hasMoved[Direction.UP] == false)
                {
                    LoopThroughGroups(Direction.UP);
                    hasMoved[Direction.UP] = true;
                    
                    if (movedEvent != null)
                    {
                        movedEvent(Direction.UP);
                    }
                }
            }
            else
            {
                hasMoved[Direction.UP] = false;
            }

            if (inputDevice.Direction.x > 0.5f)
            {
                if (hasMoved[Direction.RIGHT] == false)
                {
                    LoopThroughGroups(Direction.RIGHT);
                    hasMoved[Direction.RIGHT] = true;

                    if (movedEvent != null)
                    {
                        movedEvent(Direction.RIGHT);
                    }
                }
            }
            else
            {
                hasMoved[Direction.RIGHT] = false;
            }

            if (inputDevice.Direction.y < -0.5f)
            {
                if (hasMoved[Direction.DOWN] == false)
                {
                    LoopThroughGroups(Direction.DOWN);
                    hasMoved[Direction.DOWN] = true;

                    if (movedEvent != null)
                    {
                        movedEvent(Direction.DOWN);
                    }
                }
            }
            else
            {
                hasMoved[Direction.DOWN] = false;
            }

            if (inputDevice.Direction.x < -0.5f)
            {
                if (hasMoved[Direction.LEFT] == false)
                {
                    LoopThroughGroups(Direction.LEFT);
                    hasMoved[Direction.LEFT] = true;

                    if (movedEvent != null)
                    {
                        movedEvent(Direction.LEFT);
                    }
                }
            }
            else
            {
                hasMoved[Direction.LEFT] = false;
            }
        }
    }
}
