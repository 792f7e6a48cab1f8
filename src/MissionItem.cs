using System;
using System.Collections;
using Fibers;
using UnityEngine;

/// <summary>
/// One mission row: description, progress, and the claim and skip buttons. Claiming flies the
/// row's medal to the rank bar; rank-ups slide the rows out and back in.
/// </summary>
public class MissionItem : MonoBehaviour
{
    public UILabel descriptionLabel;
    public UILabel progressLabel;
    public GameObject completedPivot;
    public GameObject claimButton;
    public GameObject skipButton;
    public UILabel skipPriceLabel;
    public Transform medal;
    /// <summary>
    /// Line under the row, hidden on the last row.
    /// </summary>
    public GameObject separator;
    public float moveDistance = 1000f;
    public float moveDuration = 0.3f;
    public float medalDuration = 0.5f;

    public event Action<MissionItem> ClaimClicked;
    public event Action<MissionItem> SkipClicked;

    private Mission currentMission;
    private string price;
    private int index;
    private bool claimingEnabled;
    private bool claimingNeeded;
    private bool buttonsDisabled;

    public Mission CurrentMission
    {
        get { return currentMission; }
    }

    public Transform ClaimButton
    {
        get { return claimButton.transform; }
    }

    public void Initialize(Game game, int index, Mission mission, RankBar rankBar, bool claimingEnabled, bool isFromPauseMenu, string price = null, bool isLast = false)
    {
        this.index = index;
        this.claimingEnabled = claimingEnabled;
        buttonsDisabled = false;
        separator.SetActive(!isLast);
        gameObject.SetActive(true);
        UpdateUI(mission, price);
    }

    public void UpdateUI(Mission mission, string price)
    {
        currentMission = mission;
        this.price = price;
        ResetMovement();
        RefreshUI();
    }

    public void RefreshUI()
    {
        MissionDefinition definition = currentMission.Definition;
        // Text keys are named after the objective, e.g. MISSION_COINSSPEND, with {0} the goal and
        // {1} the mission data.
        descriptionLabel.text = string.Format(Language.Get("MISSION_" + definition.Objective.ToString().ToUpperInvariant()), Language.FormatNumber(definition.Goal), definition.Data);
        progressLabel.text = string.Format("{0}/{1}", Language.FormatNumber(currentMission.Progress), Language.FormatNumber(definition.Goal));
        bool complete = currentMission.IsComplete;
        completedPivot.SetActive(complete);
        medal.gameObject.SetActive(complete && !currentMission.IsClaimed);
        claimButton.SetActive(!buttonsDisabled && claimingEnabled && complete && !currentMission.IsClaimed);
        // Skipping is offered for a price, and not while completed missions wait to be claimed.
        skipButton.SetActive(!buttonsDisabled && claimingEnabled && !complete && !claimingNeeded && !string.IsNullOrEmpty(price));
        skipPriceLabel.text = price;
    }

    public void DisableButtons()
    {
        buttonsDisabled = true;
        claimButton.SetActive(false);
        skipButton.SetActive(false);
    }

    public void SetClaimingNeeded(bool claimingNeeded)
    {
        this.claimingNeeded = claimingNeeded;
        if (currentMission != null)
        {
            RefreshUI();
        }
    }

    public void ResetMovement()
    {
        Vector3 position = transform.localPosition;
        position.x = 0f;
        transform.localPosition = position;
    }

    /// <summary>
    /// Hides the buttons so the mission being claimed cannot be clicked again.
    /// </summary>
    public void StartClaim()
    {
        claimButton.SetActive(false);
        skipButton.SetActive(false);
    }

    /// <summary>
    /// A skipped mission is completed first; either way it counts as claimed towards the rank.
    /// </summary>
    public void CompleteAndClaim(bool skipped)
    {
        if (skipped)
        {
            currentMission.Progress = currentMission.Definition.Goal;
        }
        currentMission.IsClaimed = true;
    }

    /// <summary>
    /// The medal is hidden and put back in its row when the flight ends or is cut short.
    /// </summary>
    public IEnumerator MoveMedal(Transform destination)
    {
        Vector3 start = medal.localPosition;
        yield return new Fiber.OnExit(delegate
        {
            medal.gameObject.SetActive(false);
            medal.localPosition = start;
        });
        medal.gameObject.SetActive(true);
        yield return FiberAnimations.MoveTransform(medal, medal.position, destination.position, AnimationCurve.EaseInOut(0, 0, 1, 1), medalDuration);
    }

    /// <summary>
    /// Slides the row out to the left; rows leave one after another by index.
    /// </summary>
    public IEnumerator MoveOut()
    {
        yield return FiberHelper.Wait(index * 0.1f);
        Vector3 position = transform.localPosition;
        position.x = 0f;
        yield return FiberAnimations.MoveLocalTransform(transform, position, position + new Vector3(-moveDistance, 0f, 0f), AnimationCurve.EaseInOut(0, 0, 1, 1), moveDuration);
    }

    /// <summary>
    /// Slides the row in from the right to its place.
    /// </summary>
    public IEnumerator MoveIn()
    {
        Vector3 position = transform.localPosition;
        position.x = 0f;
        transform.localPosition = position + new Vector3(moveDistance, 0f, 0f);
        yield return FiberHelper.Wait(index * 0.1f);
        yield return FiberAnimations.MoveLocalTransform(transform, position + new Vector3(moveDistance, 0f, 0f), position, AnimationCurve.EaseInOut(0, 0, 1, 1), moveDuration);
    }

    public void ClaimButtonClicked()
    {
        if (ClaimClicked != null)
        {
            ClaimClicked(this);
        }
    }

    public void SkipButtonClicked()
    {
        if (SkipClicked != null)
        {
            SkipClicked(this);
        }
    }
}
