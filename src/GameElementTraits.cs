/*
 * Base behaviour for pooled game elements, giving subclasses virtual hooks for spawning,
 * despawning, entering and leaving a game, per-frame updates, gizmos and loading. FindHelpers
 * collects every IGameElementHelper on this object and its descendants once and caches the
 * transform. UpdateFromSerializedGameElement feeds one SerializerHelper first to Load and then to
 * each helper in the order found, then calls PrefabCreated and refreshes the helpers. ShouldSpawn
 * and ShouldDespawn test a position against a min/max window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0414 // assigned but never used

public class GameElementTraits : MonoBehaviour
{
    [NonSerialized] public GameElementPool Pool;

    [NonSerialized] public float bottom;
    [NonSerialized] public float offsetToBoundsCenter;
    
    public int SpawnFrameID { get; set; }
    public bool WantsToBeDespawned { get; set; }
    
    /// <summary>
    /// Set by FindHelpers. UpdatePositionAndRotation uses it, so FindHelpers must have run first.
    /// </summary>
    [NonSerialized] public Transform _transform;

    public delegate void EventHandler(GameElementTraits trait, Game game);

    public event EventHandler OnEnterGame;
    
    private List<IGameElementHelper> helpers;

	void OnEnable()
	{
        // InitPara runs on every enable, including each time a pooled instance is reactivated, not
        // only once.
        InitPara();   // used as awake
	}

    public virtual void InitPara() { }

	public virtual void Despawned()
	{
	}

    public void EnterGame(Game game, int moduleIndex)
    {
        // Subscribers are notified before the GameEntered override runs.
        if (OnEnterGame != null)
            OnEnterGame(this, game);

        GameEntered(game , moduleIndex);
    }

	public void FindHelpers()
	{
		// The helper list is built only once, so helper components added later are not collected.
		if (helpers == null)
		{
			helpers = new List<IGameElementHelper>();
			GetComponentsRecursively(transform);
			
			_transform = transform;
		}
	}

    protected virtual void GameEntered(Game game, int moduleIndex) { }

	public virtual void GameExited(Game game)
	{
	}

    
	// called every frame
	public virtual void GameUpdated()
	{
	}

	
	/// <summary>
	/// Depth first: the object's own components come first, then each child in index order.
	/// </summary>
	void GetComponentsRecursively(Transform t)
	{
		foreach (MonoBehaviour m in t.gameObject.GetComponents<MonoBehaviour>())
		{
			var h = m as IGameElementHelper;

			if (h != null)
				helpers.Add(h);
		}

		for (var i = 0; i < t.childCount; ++i)
			GetComponentsRecursively(t.GetChild(i));
	}

	public virtual void HandleDrawGizmo() { }

	public virtual void HandleDrawGizmoSelected() { }
	
	public virtual void Load(SerializerHelper serializer)
	{
	
	}

	public virtual void PrefabCreated()
	{
	}

	public void RefreshHelpers()
	{
		FindHelpers();

		for (int i = 0; i < helpers.Count; ++i)
			helpers[i].Refresh();
        
	}

	/// <summary>
	/// With minMax (-10,50), position 20 gives spawn true and despawn false, and position -12 gives
	/// despawn true.
	/// </summary>
	public virtual bool ShouldDespawn(ref Vector2 minMax, float position)
	{
		return position < minMax.x;
	}

	public virtual bool ShouldSpawn(ref Vector2 minMax, float position)
	{
		return  position < minMax.y;
	}

	public virtual void Spawned()
	{
	}

	/// <summary>
	/// The order matters: the floats are set and reading begins before Load, then each helper reads
	/// in hierarchy order, so the saved floats must follow that same order.
	/// </summary>
	public void UpdateFromSerializedGameElement(SerializedGameElement serializedGameElement, SerializerHelper serializer)
	{
		serializer.SetLists(serializedGameElement.floats);
		serializer.BeginLoad();
		Load(serializer);
		
		FindHelpers();
		for (int i = 0; i < helpers.Count; ++i)
			helpers[i].Load(serializer);
		
		PrefabCreated();
		
		RefreshHelpers();
	}

	public void UpdatePositionAndRotation(SerializedGameElement serializedGameElement, ref Vector3 offset)
	{
		_transform.position = serializedGameElement.position + offset; 
		_transform.rotation = Quaternion.Euler(serializedGameElement.rotation);
		// Depth scale is stretched by 0.2 percent, so 1 becomes 1.002.
		_transform.localScale = new Vector3(serializedGameElement.scale.x, serializedGameElement.scale.y, serializedGameElement.scale.z * 1.002f );
	}



}
