/*
 * Pools instances of one prefab that carries GameElementTraits, keeping idle instances in objects
 * and handed-out ones in activeObjects. CreateElement reuses an idle instance or instantiates a
 * new one, then marks it spawned. DestroyElement deactivates an instance and returns it to the
 * idle list. counter follows how many are out at once, and maxObjectsCreated keeps its peak, which
 * Log writes out. If the prefab is null or lacks GameElementTraits, the lists are never created.
 */
using System;
using UnityEngine;

public class GameElementPool
{
	public int  maxObjectsCreated;
    public int counter;

    public bool isCameraLocation;

	private string _name;
	private BetterList<GameElementTraits> activeObjects;
	private GameObject elementPrefab;
	
	
	private int					initialCount;
	private BetterList<GameElementTraits> objects;
	private Transform			parentObject;

	private GameElementTraits trait;
	
	public GameElementPool (GameObject elementPrefab, int initialCount, Transform parentObject)
	{
		this.elementPrefab = elementPrefab; 
		this.parentObject = parentObject;

		if (elementPrefab != null)
		{
			trait = elementPrefab.GetComponent<GameElementTraits>();
	
			if (trait != null)
			{
				objects = new BetterList<GameElementTraits>();
				activeObjects = new BetterList<GameElementTraits>();
				
				// Preloading happens inside the constructor, so initialCount inactive instances
				// exist before it returns.
				Preload(initialCount);		
					
				_name = elementPrefab != null ? elementPrefab.name : "(null)";

                isCameraLocation = trait is CameraLocation;
			}
		}
	}

    static Vector3 disabledPosition = new Vector3(0.0f, 0.0f, 30.0f);

	/// <summary>
	/// Preload passes true, so preloaded instances sit inactive, while CreateElement passes false.
	/// FindHelpers scans the new hierarchy once, up front.
	/// </summary>
	private GameElementTraits Create (bool disable)
	{
		GameObject go = (GameObject)GameObject.Instantiate(elementPrefab);
		GameElementTraits trait = go.GetComponent<GameElementTraits>();

		if (disable)
			go.SetActive(false);

		trait.FindHelpers();
		return trait;
	}

	// instantiates a (Game)Object 
	public GameElementTraits CreateElement()
	{
		GameElementTraits traits = null;
        if (objects.size == 0)
        {
			traits = Create(false);
		}
		else
		{
			traits = objects.Pop(); 
		}
		
		activeObjects.Push(traits);

		      
		if (traits == null) {
			return null;
		}
		else
		{
			// This resets the despawn flag, stamps the current frame and runs the Spawned hook.
			// counter then rises and lifts the peak, so counter 3 with peak 3 becomes 4 with peak
			// 4.
			traits.WantsToBeDespawned = false;
			traits.SpawnFrameID = Time.frameCount;
	
			traits.Spawned();
			counter++; // for debugging
			if (counter > maxObjectsCreated) {
				maxObjectsCreated = counter;
			}
		
		}
		
		return traits;
	}

	/// <summary>
	/// Destroys the GameObjects in both lists and empties them. Later CreateElement calls
	/// instantiate fresh instances.
	/// </summary>
	public void Destroy ()
	{
		foreach (GameElementTraits element in objects)
		{
			if (element != null && element.gameObject != null)
				GameObject.Destroy(element.gameObject);
        }

		foreach (GameElementTraits element in activeObjects)
		{
			if (element != null && element.gameObject != null)
				GameObject.Destroy(element.gameObject);
        }

		objects.Clear();
		activeObjects.Clear();
	}

	/// <summary>
	/// counter drops on every call, so each element should come back only once. SpawnFrameID 0
	/// marks it as pooled.
	/// </summary>
	public void DestroyElement (GameElementTraits gameElement)
	{
		objects.Push(gameElement);
		activeObjects.Remove(gameElement);

        gameElement.gameObject.SetActive(false);
		
		gameElement.Despawned();
		gameElement.SpawnFrameID = 0; // to be tagged

		counter--;
	}
	
	public void Log ( ref string logText)
	{
		// Produces a line such as: if (name == "Box") return 12; using the prefab's own name and
		// the peak count.
		logText += string.Format("if (name == \"{0}\") return {1};",elementPrefab.name, maxObjectsCreated ) ;
		logText += "\n";
	}

	public void Preload(int count)
	{
		for (int i = 0; i < count; ++i)
			objects.Push(Create(true));
	}

	/// <summary>
	/// Touches only idle instances, moving each to disabledPosition before switching it.
	/// </summary>
	public void SetActiveAll(bool active)
	{
		for (int i = 0; i < objects.size; ++i)
		{
			if (objects[i] == null)
				continue;

			objects[i].transform.position = disabledPosition;
			objects[i].gameObject.SetActive(active);
		}
	}

    public string Name
    {
        get { return _name; }
    }

	public GameElementTraits Trait
	{
		get { return trait; }
	}

	
}
