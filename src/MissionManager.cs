/*
 * Keeps a player's active missions and the IDs of completed ones, both marked for JSON
 * serialization, and picks new missions from a MissionDatabase. SetDatabaseAndEventManager has to
 * run before anything that reads the database: activation, Begin, mission creation and validation.
 * Begin checks stored missions against the database, fills the list to three, then starts each
 * mission and subscribes to its progress; End stops them all and unsubscribes. Resolving a mission
 * records its ID as completed, and CreateMission then draws the lowest-Order candidate that
 * remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionManager
{
	public delegate void MissionCompleteHandler(MissionManager manager, Mission mission);

	public delegate void MissionCreatedHandler(MissionManager manager, Mission mission);

	public delegate bool MissionEvaluatorHandler(MissionDefinition missionDefinition);

	public delegate IEnumerable<MissionDefinition> CustomAvailableMissionsDelegate();

	/// <summary>
	/// Consulted by GetNextMission only after database candidates exist; its definitions go in
	/// after the sort, each inserted at index 0, so the last one that passes the filters is the one
	/// returned.
	/// </summary>
	public CustomAvailableMissionsDelegate CustomAvailableMissions;

	/// <summary>
	/// When set, a definition is a candidate only if this returns true; null accepts every
	/// definition.
	/// </summary>
	public MissionEvaluatorHandler MissionEvaluator;

	[JsonSerializable("activeMissions", JsonOption.Container, typeof(Mission))]
	public List<Mission> ActiveMissions { get; set; }

	/// <summary>
	/// The ID is stored as both key and value; only the keys are ever checked.
	/// </summary>
	[JsonSerializable("completedMissions", JsonOption.Container, typeof(string))]
	public Dictionary<string, string> CompletedMissions { get; set; }

	private MissionDatabase database;

	private bool enabled;

	private GameEventManager eventManager;

	public bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			// Every mission is ended first and restarted only when the new value is true, so
			// setting true twice ends and restarts them; ProgressChanged subscriptions are left as
			// they are.
			for (int i = 0; i < ActiveMissions.Count; i++)
			{
				ActiveMissions[i].Ended(this);
			}
			enabled = value;
			if (enabled)
			{
				for (int j = 0; j < ActiveMissions.Count; j++)
				{
					ActiveMissions[j].Started(this);
				}
			}
		}
	}

	public GameEventManager EventManager
	{
		get
		{
			return eventManager;
		}
	}

	public int MissionProgress
	{
		get
		{
			// Counts missions that are both complete and claimed, e.g. two complete missions of
			// which one is claimed give 1.
			int claimedCount = 0;
			for (int i = 0; i < ActiveMissions.Count; i++)
			{
				if (ActiveMissions[i].IsComplete && ActiveMissions[i].IsClaimed)
				{
					claimedCount++;
				}
			}
			return claimedCount;
		}
	}

	public event MissionCompleteHandler MissionComplete;

	public event MissionCreatedHandler MissionCreated;

	public MissionManager()
	{
		ActiveMissions = new List<Mission>();
		CompletedMissions = new Dictionary<string, string>();
	}

	public void ActivateAllActiveMissions()
	{
		for (int i = 0; i < ActiveMissions.Count; i++)
		{
			Mission mission = ActiveMissions[i];
			// The definition is refreshed by ID; unlike ValidateCurrentMissions, no mission is
			// removed here.
			mission.Definition = database.Get(mission.ID);
			mission.Started(this);
			// Removing before adding keeps exactly one subscription, however often this runs.
			mission.ProgressChanged -= HandleMissionProgressChanged;
			mission.ProgressChanged += HandleMissionProgressChanged;
		}
	}

	public void ActivateAllMissionsDefined()
	{
		for (int i = 0; i < ActiveMissions.Count; i++)
		{
			Mission mission = ActiveMissions[i];
			MissionDefinition definition = database.Get(mission.ID);
			if (definition == null)
			{
				// Stepping i back keeps the loop on the element that shifted into the removed
				// slot.
				ActiveMissions.RemoveAt(i--);
			}
			else
			{
				mission.Definition = definition;
			}
		}
		// Adds every definition that is neither completed nor active, ignoring Order and
		// MissionEvaluator.
		for (int j = 0; j < database.missions.Count; j++)
		{
			MissionDefinition missionDefinition = database.missions[j];
			if (!CompletedMissions.ContainsKey(missionDefinition.ID) && !IsMissionDefinitionActive(missionDefinition))
			{
				Mission newMission = new Mission();
				newMission.Definition = missionDefinition;
				ActiveMissions.Add(newMission);
			}
		}
		for (int k = 0; k < ActiveMissions.Count; k++)
		{
			Mission mission = ActiveMissions[k];
			mission.Definition = database.Get(mission.ID);
			mission.Started(this);
			mission.ProgressChanged -= HandleMissionProgressChanged;
			mission.ProgressChanged += HandleMissionProgressChanged;
		}
	}

	private void AddMissionCandidates(List<MissionDefinition> availableMissions, IEnumerable<MissionDefinition> candidates)
	{
		foreach (MissionDefinition definition in candidates)
		{
			// Definitions with Order 0 never qualify; activity is checked both by ID and by
			// definition reference.
			if (definition.Order != 0 && !IsMissionIDActive(definition.ID) && !CompletedMissions.ContainsKey(definition.ID) && !IsMissionDefinitionActive(definition) && (MissionEvaluator == null || MissionEvaluator(definition)))
			{
				// Inserting at the front reverses input order, which GetNextMission's sort then
				// overrides.
				availableMissions.Insert(0, definition);
			}
		}
	}

	private Mission AddMissionOrGetActive(string id)
	{
		// Returns null for an ID unknown to the database; otherwise reuses the active mission with
		// that ID or appends a new one, without starting or subscribing it.
		Mission mission = null;
		MissionDefinition missionDefinition = database.Get(id);
		if (missionDefinition == null)
		{
			return null;
		}
		for (int i = 0; i < ActiveMissions.Count; i++)
		{
			if (ActiveMissions[i].ID == id)
			{
				mission = ActiveMissions[i];
				break;
			}
		}
		if (mission == null)
		{
			mission = new Mission();
			ActiveMissions.Add(mission);
		}
		mission.Definition = missionDefinition;
		return mission;
	}

	public bool AnyUnclaimedMissions()
	{
		for (int i = 0; i < ActiveMissions.Count; i++)
		{
			if (ActiveMissions[i].IsComplete && !ActiveMissions[i].IsClaimed)
			{
				return true;
			}
		}
		return false;
	}

	public void Begin()
	{
		// Validation runs first so every remaining mission has a Definition, which
		// IsLevelUpMissionActive reads.
		ValidateCurrentMissions();
		if (ActiveMissions.Count < 3)
		{
			// With one active non-level-up mission, this appends a second and the loop adds a
			// third at index 0.
			if (!IsLevelUpMissionActive())
			{
				CreateMission();
			}
			while (ActiveMissions.Count < 3)
			{
				Mission mission = CreateMission();
				ActiveMissions.Remove(mission);
				ActiveMissions.Insert(0, mission);
			}
		}
		// Missions created above were already started and subscribed; remove-then-add keeps them
		// to one handler.
		for (int i = 0; i < ActiveMissions.Count; i++)
		{
			Mission mission = ActiveMissions[i];
			mission.Definition = database.Get(mission.ID);
			mission.Started(this);
			mission.ProgressChanged -= HandleMissionProgressChanged;
			mission.ProgressChanged += HandleMissionProgressChanged;
		}
	}

	public void CompleteMission(Mission mission)
	{
		// Unlike ResolveMission, this neither ends the mission nor unsubscribes, and keys by
		// mission.ID.
		ActiveMissions.Remove(mission);
		if (!CompletedMissions.ContainsKey(mission.ID))
		{
			CompletedMissions.Add(mission.ID, mission.ID);
		}
	}

	public void CompleteOneMission()
	{
		Mission mission = null;
		for (int i = 0; i < ActiveMissions.Count; i++)
		{
			Mission candidate = ActiveMissions[i];
			if (!candidate.IsComplete)
			{
				mission = candidate;
				break;
			}
		}
		if (mission != null)
		{
			// Jumps the first incomplete mission straight to its goal; nothing happens if all are
			// complete.
			mission.Progress = mission.Definition.Goal;
		}
	}

	public Mission CreateMission()
	{
		// Returns null when no candidate exists; otherwise the mission is subscribed and started
		// before MissionCreated is raised.
		MissionDefinition nextMission = GetNextMission();
		if (nextMission == null)
		{
			return null;
		}
		Mission mission = new Mission();
		mission.Definition = nextMission;
		ActiveMissions.Add(mission);
		mission.ProgressChanged += HandleMissionProgressChanged;
		mission.Started(this);
		if (this.MissionCreated != null)
		{
			this.MissionCreated(this, mission);
		}
		return mission;
	}

	public void CreateMissionsWithIDs(List<string> ids)
	{
		// Drops active missions whose ID is absent from ids, then adds the rest; a repeated ID
		// finds its existing mission, unknown IDs are skipped, and new missions are not started.
		for (int i = 0; i < ActiveMissions.Count; i++)
		{
			if (!ids.Contains(ActiveMissions[i].ID))
			{
				ActiveMissions.RemoveAt(i--);
			}
		}
		for (int j = 0; j < ids.Count; j++)
		{
			AddMissionOrGetActive(ids[j]);
		}
	}

	public void End()
	{
		// Ends and unsubscribes every mission but keeps it in ActiveMissions.
		for (int i = 0; i < ActiveMissions.Count; i++)
		{
			Mission mission = ActiveMissions[i];
			mission.Ended(this);
			mission.ProgressChanged -= HandleMissionProgressChanged;
		}
	}

	public void GameStarted(Game game)
	{
		for (int i = 0; i < ActiveMissions.Count; i++)
		{
			ActiveMissions[i].GameStarted(game);
		}
	}

	private MissionDefinition GetNextMission()
	{
		List<MissionDefinition> candidates = new List<MissionDefinition>();
		// Loops until candidates exist, clearing completions for every database mission when none
		// qualify, so a finished cycle starts over. If nothing qualifies even with no completion
		// left to clear (all Order 0, or the evaluator rejects all), no mission is returned.
		bool cleared;
		do
		{
			cleared = false;
			candidates.Clear();
			AddMissionCandidates(candidates, database.missions);
			if (candidates.Count <= 0)
			{
				foreach (MissionDefinition mission in database.missions)
				{
					if (CompletedMissions.ContainsKey(mission.ID))
					{
						CompletedMissions.Remove(mission.ID);
						cleared = true;
					}
				}
			}
		}
		while (candidates.Count <= 0 && cleared);
		// Ascending Order, e.g. Orders 5, 2 and 9 return the definition with 2.
		candidates.Sort(OrderMethod);
		if (candidates.Count == 0)
		{
			return null;
		}
		if (CustomAvailableMissions != null && CustomAvailableMissions.GetInvocationList().Length > 0)
		{
			AddMissionCandidates(candidates, CustomAvailableMissions());
		}
		return candidates[0];
	}

	private void HandleMissionProgressChanged(Mission obj)
	{
		// Unsubscribing once complete means MissionComplete fires only once per subscription.
		if (obj.IsComplete)
		{
			obj.ProgressChanged -= HandleMissionProgressChanged;
			if (this.MissionComplete != null)
			{
				this.MissionComplete(this, obj);
			}
		}
	}

	private bool IsLevelUpMissionActive()
	{
		for (int i = 0; i < ActiveMissions.Count; i++)
		{
			// Requires every active mission to have a Definition.
			if (ActiveMissions[i].Definition.IsLevelUpMission)
			{
				return true;
			}
		}
		return false;
	}

	private bool IsMissionDefinitionActive(MissionDefinition missionDefinition)
	{
		foreach (Mission activeMission in ActiveMissions)
		{
			if (activeMission.Definition == missionDefinition)
			{
				return true;
			}
		}
		return false;
	}

	private bool IsMissionIDActive(string id)
	{
		foreach (Mission activeMission in ActiveMissions)
		{
			if (activeMission.ID == id)
			{
				return true;
			}
		}
		return false;
	}

	private int OrderMethod(MissionDefinition x, MissionDefinition y)
	{
		return x.Order.CompareTo(y.Order);
	}

	/// <summary>
	/// Removes, unsubscribes and ends the mission, then marks its definition's ID completed so
	/// GetNextMission skips it until a cycle reset.
	/// </summary>
	public void ResolveMission(Mission mission)
	{
		ActiveMissions.Remove(mission);
		mission.ProgressChanged -= HandleMissionProgressChanged;
		mission.Ended(this);
		if (!CompletedMissions.ContainsKey(mission.Definition.ID))
		{
			CompletedMissions.Add(mission.Definition.ID, mission.Definition.ID);
		}
	}

	public Mission ResolveMissionAndCreateNew(Mission mission, bool favoriteLevelUpMissions)
	{
		ActiveMissions.Remove(mission);
		mission.ProgressChanged -= HandleMissionProgressChanged;
		mission.Ended(this);
		if (!CompletedMissions.ContainsKey(mission.Definition.ID))
		{
			CompletedMissions.Add(mission.Definition.ID, mission.Definition.ID);
		}
		// May return null when GetNextMission finds no candidate.
		return CreateMission();
	}

	public void SetDatabaseAndEventManager(MissionDatabase database, GameEventManager eventManager)
	{
		this.database = database;
		this.eventManager = eventManager;
	}

	public void ValidateCurrentMissions()
	{
		// Missions whose ID is no longer in the database are removed; the rest get the current
		// definition.
		for (int i = 0; i < ActiveMissions.Count; i++)
		{
			Mission mission = ActiveMissions[i];
			MissionDefinition definition = database.Get(mission.ID);
			if (definition == null)
			{
				ActiveMissions.RemoveAt(i--);
			}
			else
			{
				mission.Definition = definition;
			}
		}
	}
}
