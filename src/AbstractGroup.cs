using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of selectable buttons that controller input moves through; subclasses fill
/// activeSelectables in Refresh and decide how a direction moves the selection.
/// </summary>
public abstract class AbstractGroup : MonoBehaviour
{
    public enum BehaviorOnEnter
    {
        GO_TO_FIRST,
        GO_TO_PREVIOUS,
        GO_TO_CLOSEST,
        GO_TO_CUSTOM
    }

    public BehaviorOnEnter behaviorOnEnter;
    public Transform[] selectionRoots = new Transform[0];
    public Transform prioritySelectable;
    public AbstractGroup[] leftGroups = new AbstractGroup[0];
    public AbstractGroup[] upGroups = new AbstractGroup[0];
    public AbstractGroup[] rightGroups = new AbstractGroup[0];
    public AbstractGroup[] downGroups = new AbstractGroup[0];

    protected List<Transform> activeSelectables = new List<Transform>();
    protected int buttonIndex;
    /// <summary>
    /// Screen position focus came from; GO_TO_CLOSEST picks the selectable nearest to it.
    /// </summary>
    protected Vector3 entryPoint;

    private bool isInGroup;
    private Transform lastSelected;

    public Camera CurrentCamera { get; protected set; }

    public bool IsInGroup
    {
        get { return isInGroup; }
        protected set
        {
            if (isInGroup != value)
            {
                isInGroup = value;
                OnIsInGroupChanged();
            }
        }
    }

    public Transform LastSelected
    {
        get { return lastSelected; }
        protected set
        {
            if (lastSelected != value)
            {
                Transform previous = lastSelected;
                lastSelected = value;
                OnSelectedChanged(previous, lastSelected);
            }
        }
    }

    public bool HasActiveSelectables
    {
        get { return activeSelectables.Count > 0; }
    }

    /// <summary>
    /// World centre of the selectables, or of the group itself when it has none.
    /// </summary>
    public Vector3 CenterPosition
    {
        get
        {
            if (activeSelectables.Count == 0)
            {
                return transform.position;
            }
            Vector3 sum = Vector3.zero;
            for (int i = 0; i < activeSelectables.Count; i++)
            {
                sum += activeSelectables[i].position;
            }
            return sum / activeSelectables.Count;
        }
    }

    /// <summary>
    /// Selects a button as behaviorOnEnter says, starting from screenPos, and returns the screen
    /// position of the selection.
    /// </summary>
    public Vector2 EnterGroup(Vector2 screenPos)
    {
        entryPoint = screenPos;
        switch (behaviorOnEnter)
        {
        case BehaviorOnEnter.GO_TO_FIRST:
            GoToFirst();
            break;
        case BehaviorOnEnter.GO_TO_PREVIOUS:
            GoToPrevious();
            break;
        case BehaviorOnEnter.GO_TO_CLOSEST:
            GoToClosest();
            break;
        case BehaviorOnEnter.GO_TO_CUSTOM:
            GoToCustom();
            break;
        }
        IsInGroup = true;
        if (LastSelected == null)
        {
            return screenPos;
        }
        Vector3 position = CurrentCamera.WorldToScreenPoint(LastSelected.position);
        return new Vector2(position.x, position.y);
    }

    public abstract Vector2 MoveSelected(ControllerInputManager.Direction direction);

    public abstract void Refresh();

    public virtual void ViewChanged()
    {
        IsInGroup = false;
    }

    protected virtual void OnIsInGroupChanged()
    {
    }

    protected virtual void OnSelectedChanged(Transform previous, Transform current)
    {
    }

    protected void GoToFirst()
    {
        Select(0);
    }

    /// <summary>
    /// Keeps the last selection while it is still selectable, otherwise takes the closest.
    /// </summary>
    protected void GoToPrevious()
    {
        if (LastSelected != null && LastSelected.gameObject.activeInHierarchy && activeSelectables.Contains(LastSelected))
        {
            buttonIndex = activeSelectables.IndexOf(LastSelected);
        }
        else
        {
            GoToClosest();
        }
    }

    protected void GoToClosest()
    {
        int closest = -1;
        float closestDistance = float.MaxValue;
        for (int i = 0; i < activeSelectables.Count; i++)
        {
            Vector3 position = CurrentCamera.WorldToScreenPoint(activeSelectables[i].position);
            float distance = new Vector2(position.x - entryPoint.x, position.y - entryPoint.y).sqrMagnitude;
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = i;
            }
        }
        Select(closest);
    }

    /// <summary>
    /// Goes to prioritySelectable when it is in the group, otherwise to the first button.
    /// </summary>
    protected virtual void GoToCustom()
    {
        int index = prioritySelectable != null ? activeSelectables.IndexOf(prioritySelectable) : -1;
        Select(index >= 0 ? index : 0);
    }

    private void Select(int index)
    {
        if (index >= 0 && index < activeSelectables.Count)
        {
            buttonIndex = index;
            LastSelected = activeSelectables[index];
        }
        else
        {
            buttonIndex = 0;
            LastSelected = null;
        }
    }
}
