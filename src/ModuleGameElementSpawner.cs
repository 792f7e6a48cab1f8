/*
 * Streams level modules in along the world x axis as the camera moves, and spawns, pools and
 * removes their game elements and static meshes. Update computes a horizontal spawn window,
 * minMax, around the camera and a perpendicular to the right edge of the game camera's view. It
 * then runs SpawnModules, RemoveElements, the trimming of modules and camera locations, the
 * element updates and the static mesh culling, in that order. SpawnModules asks ModuleFeeder for
 * one module at a time, places each after the last, spawns elements that may appear at once and
 * parks the rest until UpdateModuleList finds them in view.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModuleGameElementSpawner
{
	#region Public classes

	/// <summary>
	/// One entry per placed module, holding the world position of its start anchor; currentModules
	/// keeps these in spawn order.
	/// </summary>
	public class ModuleInfo
	{
		public Module module;
		public Vector3 position;
	}

	/// <summary>
	/// Holds a placed module's elements that are not spawned yet; position is spawnedPosition minus
	/// the module's startAnchor and is added to each element's local coordinates.
	/// </summary>
	public class ModuleList
	{
		public Module module;
		public Vector3 position;
		public BetterList<SerializedGameElement> elements = new BetterList<SerializedGameElement>();
		public int moduleIndex;
	}

	#endregion

	#region Inspector settings
	/// <summary>
	/// Added to minX and maxX on every Update to widen or narrow the spawn window.
	/// </summary>
	public Vector2 MinMaxAdjust { get; set; }
	#endregion

	#region Public members

	/// <summary>
	/// Must be assigned before the first Update; SpawnModules calls it with the number of modules
	/// placed so far and stops placing for that frame when it returns null.
	/// </summary>
	public ModuleFeederHandler ModuleFeeder;

	/// <summary>
	/// Lowest bottom of any spawned element, or float.MaxValue when no element is spawned.
	/// </summary>
	public float BottomAnchor
	{
		get { return bottom; }
	}

	/// <summary>
	/// The first entry of currentModules; UpdateModuleInfo drops it once the tracked position
	/// passes the next module's start.
	/// </summary>
	public Module CurrentModule 
	{ 
		get
		{
			if (currentModules.size == 0)
				return null;
			return currentModules[0].module;
		} 
	}

	public ModuleInfo CurrentModuleInfo
	{
		get
		{
			if (currentModules.size == 0)
				return null;
			return currentModules[0];
		}
	}

	/// <summary>
	/// Indexing an empty list throws, so check HasCurrentStartAnchor before reading this.
	/// </summary>
	public Vector3 CurrentStartAnchor
	{
		get { return cameraLocations[0]; }
	}

	public Vector3 DefaultStartSpawnLocation
	{
		get { return defaultStartSpawnLocation; }
	}

	public bool DrawBoxes { get; set; }

	public bool HasCurrentStartAnchor
	{
		get
		{
			if (cameraLocations == null)
				return false;
			if (cameraLocations.Count == 0)
				return false;
			return true;
		}
	}

	public BetterList<GameElementTraits> SpawnedElements
	{
		get { return spawnedElements; }
	}

	public Vector3 SpawnedPosition
	{
		get { return spawnedPosition; }
		set { spawnedPosition = value; }
	}

	public bool Visible
	{
		get
		{
			return visible;
		}
		set
		{
			// Elements are toggled only when the flag changes; elements and meshes spawned later
			// pick up the flag in AddElement and StaticGeometry.Spawn.
			if (visible != value)
			{
				visible = value;
				for (int i = 0; i < spawnedElements.size; ++i)
				{
					spawnedElements[i].gameObject.SetActive(visible);
				}
				for (int i = 0; i < staticGeometry.size; ++i)
				{
					staticGeometry[i].gameObject.SetActive(visible);
				}
			}
		}
	}

	#endregion

	#region Constructor

	public ModuleGameElementSpawner(Game game, GameElementDatabase gameElements, Vector3 startSpawnLocation, float minX, float maxX, int staticGeometryPoolSize)
	{
		this.game = game;
		this.spawnedElements = new BetterList<GameElementTraits>();
		this.gameElements = gameElements;
		this.cameraLocations = new List<Vector3>();
		this.currentModules = new BetterList<ModuleInfo>();
		this.spawnedModules = new BetterList<ModuleList>();
		this.serializer = new SerializerHelper();
		this.staticGeometryPool = new BetterList<StaticGeometry>();
		this.staticGeometry = new BetterList<StaticGeometry>();
		this.moduleLists = new BetterList<ModuleList>();
		// Twenty lists are made up front; GetModuleList creates more when the free list runs out.
		for (int i = 0; i < 20; ++i)
			moduleLists.Add(new ModuleList());
		for (int i = 0; i < staticGeometryPoolSize; ++i)
			CreateStaticGeometry();
		
		Clear(startSpawnLocation);

		this.minX = minX;
		this.maxX = maxX;
		this.visible = true;
		this.defaultStartSpawnLocation = startSpawnLocation;
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Spawns one element through the database and places it with the module offset. It stores
	/// offsetToBoundsCenter as positionMax minus the element's x, so RemoveElements can rebuild the
	/// right edge from wherever the element is now. When the database returns null, nothing is
	/// recorded.
	/// </summary>
	void AddElement(SerializedGameElement serializedGameElement, ref float positionMax, ref Vector3 position, int moduleIndex)
	{
		GameElementTraits element = gameElements.SpawnElement(serializedGameElement);
		if (element == null)
			return;
		element.UpdatePositionAndRotation(serializedGameElement, ref position);
		// For example, a serialized y of 3, a height of 2 and a module y of 10 give a bottom of
		// 11.
		element.bottom = serializedGameElement.position.y - serializedGameElement.size.y + position.y;

		element.offsetToBoundsCenter = positionMax - element._transform.position.x;
		bottom = Mathf.Min(bottom, element.bottom);

		element.UpdateFromSerializedGameElement(serializedGameElement, serializer);
		
		if (DebugView.EnableGameElements)
			element.gameObject.SetActive(visible);
		spawnedElements.Add(element);
		element.EnterGame(game, moduleIndex);
		
		// Camera location elements add their position, and the list is re-sorted by x so that
		// index 0 stays the leftmost one.
		if (element.Pool.isCameraLocation)
		{
			cameraLocations.Add(element._transform.position);
			cameraLocations.Sort(SortCameraLocations);
		}
	}
	/// <summary>
	/// Moves the module's local bounds into world space by spawnedPosition minus startAnchor. The
	/// height is stretched to 100000 so only x and z matter, and the right-most point feeds the
	/// viewport test in SpawnModules.
	/// </summary>
	void CalcModuleBoundingBoxes()
	{
		if (lastSpawnedModule != null)
		{
			lastSpawnedModuleBoundingBox = new Bounds(lastSpawnedModule.bounds.center + spawnedPosition - lastSpawnedModule.startAnchor, lastSpawnedModule.bounds.size);
			lastSpawnedModuleBoundingBox.size = new Vector3(lastSpawnedModuleBoundingBox.size.x, 100000f, lastSpawnedModuleBoundingBox.size.z);
			lastSpawnedModuleRightMostPosition = new Vector3(lastSpawnedModuleBoundingBox.max.x, lastSpawnedModuleBoundingBox.center.y, lastSpawnedModuleBoundingBox.center.z);
		}
	}
	
	void CalculateBottom()
	{
		// Recomputed from scratch after removals, because a running minimum cannot be undone one
		// element at a time.
		bottom = float.MaxValue;
		for (int i = 0; i < spawnedElements.size; ++i)
		{
			bottom = Mathf.Min(bottom, spawnedElements[i].bottom);
		}
	}
	
	/// <summary>
	/// Reuses the start location from the last Clear call.
	/// </summary>
	public void Clear()
	{
		Clear(startSpawnLocation);
	}
	/// <summary>
	/// Despawns every element, returns all module lists and static meshes to their pools, and
	/// rewinds the module counter and spawn position, so the feeder starts again at module 0.
	/// </summary>
	public void Clear(Vector3 startSpawnLocation)
	{
		bottom = float.MaxValue;
		for (int i = 0; i < spawnedElements.size; ++i)
		{
			GameElementTraits element = spawnedElements[i];
			element.GameExited(game);
			gameElements.DespawnElement(element);
		}
		spawnedElements.Clear();
		this.spawnedPosition = Vector3.zero;
		this.moduleCounter = 0;
		this.cameraLocations.Clear();
		this.startSpawnLocation = startSpawnLocation;
		this.currentModules.Clear();
		for (int i = 0; i < spawnedModules.size; ++i)
			ReleaseModuleList(spawnedModules[i]);
		spawnedModules.Clear();
		this.lastSpawnedModule = null;
		this.spawnedPosition = startSpawnLocation;
		
		for (int i = 0; i < staticGeometry.size; ++i)
			ReleaseStaticGeometry(staticGeometry[i]);
		this.staticGeometry.Clear();
	}

	public void ClearWithDefaultLocation()
	{
		Clear(defaultStartSpawnLocation);
	}

	private void CreateStaticGeometry()
	{
		StaticGeometry sg = new StaticGeometry();
		sg.Initialize(gameElements.AtlasMaterial);
		staticGeometryPool.Add(sg);
	}

	/// <summary>
	/// Destroys both pooled and active mesh objects and empties both lists; GetStaticGeometry
	/// afterwards creates new ones as needed.
	/// </summary>
	public void DestroyStaticGeometry()
	{
		foreach (var sg in staticGeometryPool)
			sg.Destroy();
		
		foreach (var sg in staticGeometry)
			sg.Destroy();
		staticGeometryPool.Clear();
		staticGeometry.Clear();
	}
	
	/// <summary>
	/// Pops the last free list and empties its elements; the caller must set module, position and
	/// moduleIndex.
	/// </summary>
	public ModuleList GetModuleList()
	{
		if (moduleLists.size == 0)
			moduleLists.Add(new ModuleList());
		ModuleList ret = moduleLists[moduleLists.size - 1];
		moduleLists.RemoveAt(moduleLists.size - 1);
		ret.elements.Clear();
		return ret;
	}

    /// <summary>
    /// Takes from the end of the pool, creating one object first when the pool is empty.
    /// </summary>
    StaticGeometry GetStaticGeometry()
	{
		if (staticGeometryPool.size == 0)
			CreateStaticGeometry();
		int index = staticGeometryPool.size - 1;
        StaticGeometry sg = staticGeometryPool[index];
		staticGeometryPool.RemoveAt(index);
		return sg;
	}

	public void ReleaseModuleList(ModuleList ml)
    {
        moduleLists.Add(ml);
    }

    void ReleaseStaticGeometry(StaticGeometry staticGeometry)
	{
		staticGeometry.Release();
		staticGeometryPool.Add(staticGeometry);
	}

	void RemoveElements(Camera camera)
	{
		bool removed = false;
		for (int i = 0; i < spawnedElements.size; ++i)
		{
			var element = spawnedElements[i];
			// Rebuilds the element's right edge from its current x and the offset stored in
			// AddElement.
			float positionMax = element._transform.position.x + element.offsetToBoundsCenter;
			if ((element != null && element.WantsToBeDespawned) || element.ShouldDespawn(ref minMax, positionMax))
			{
				// Swap-removal: the last element fills the slot, and --i makes the loop test that
				// moved element too, so the list order is not kept.
				spawnedElements[i] = spawnedElements[spawnedElements.size - 1];
				spawnedElements.RemoveAt(spawnedElements.size - 1);
				--i;
				element.GameExited(game);
				gameElements.DespawnElement(element);
				removed = true;
			}
		}
		if (removed)
			CalculateBottom();
	}
	
	public void SetSpawnPosition(Vector3 spawnPosition)
	{
		this.spawnedPosition = spawnPosition;
	}

	public void SetYSpawnPosition(float yPos)
	{
		this.spawnedPosition.y = yPos;
	}

	/// <summary>
	/// Orders camera locations by ascending x.
	/// </summary>
	static int SortCameraLocations(Vector3 a, Vector3 b)
	{
		return a.x.CompareTo(b.x);
	}
	
	/// <summary>
	/// Each loop pass places one module. The pass stops when the feeder returns null or when the
	/// next module starts beyond the right side of the window.
	/// </summary>
	void SpawnModules(Camera camera)
	{
		while (true)
		{
			if (lastSpawnedModule == null)
			{
                lastSpawnedModule = ModuleFeeder(moduleCounter);
                CalcModuleBoundingBoxes();
			}
			if (lastSpawnedModule == null)
				return;
			// While the module's right edge is left of the viewport (x below 0), the same module
			// is shifted one length to the right and its bounds are recomputed, without spawning
			// anything.
			while (camera.WorldToViewportPoint(lastSpawnedModuleRightMostPosition).x < 0f)
			{
				var dif = lastSpawnedModule.endAnchor - lastSpawnedModule.startAnchor;
				dif.z = 0f;
				spawnedPosition += dif;
                CalcModuleBoundingBoxes();
			}
            // A module starting at or past minMax.y is kept in lastSpawnedModule for a later
            // Update. Parked lists are then given another spawn attempt, and lists that become
            // empty go back to the pool.
            if (lastSpawnedModuleBoundingBox.min.x >= minMax.y)
            {
				for (int i  =0;  i < spawnedModules.size; ++i)
				{
					var mlist = spawnedModules[i];
					if (UpdateModuleList(mlist))
					{
						ReleaseModuleList(mlist);
						spawnedModules.RemoveAt(i--);
					}
				}
				return;
			}
			// Camera locations and ModuleInfo use spawnedPosition plus startAnchor, while the
			// element offset below subtracts it.
			cameraLocations.Add(spawnedPosition + lastSpawnedModule.startAnchor);
			ModuleInfo moduleInfo = new ModuleInfo();
			moduleInfo.module = lastSpawnedModule;
			moduleInfo.position = spawnedPosition + lastSpawnedModule.startAnchor;
			currentModules.Add(moduleInfo);

			ModuleList ml = GetModuleList();
			ml.module = lastSpawnedModule;
			ml.position = spawnedPosition - lastSpawnedModule.startAnchor;
			ml.moduleIndex = moduleCounter;
			++moduleCounter;

			for (int i = 0; i < lastSpawnedModule.elements.Count; ++i)
			{
				var element = lastSpawnedModule.elements[i];
				if (element == null || element.pool == null)
					continue;
				var pool = element.pool;
				if (pool != null)
				{
					// Elements are spawned or parked only for modules without static meshes;
					// modules with static meshes contribute only their meshes.
					if (lastSpawnedModule.staticMeshes == null || lastSpawnedModule.staticMeshes.Length <= 0)
					{
						// Elements whose trait accepts float.MaxValue are spawned at once, with
						// positionMax set to their right edge; the others are parked for
						// UpdateModuleList.
						if (pool.Trait.ShouldSpawn(ref minMax, float.MaxValue))
						{
							float positionMax = element.center.x + ml.position.x + element.size.x * 0.5f;
							AddElement(element, ref positionMax, ref ml.position, ml.moduleIndex);
						}
						else
							ml.elements.Add(element);
					}
				}
			}
			if (lastSpawnedModule.staticMeshes != null)
			{
				for (int i = 0; i < lastSpawnedModule.staticMeshes.Length; ++i)
				{
					StaticGeometry sg = GetStaticGeometry();
					sg.Spawn(ml.position, lastSpawnedModule.staticMeshes[i], visible);
					staticGeometry.Add(sg);
				}
			}
			spawnedModules.Add(ml);
			{
				// Modules chain along x and y while z is dropped; for example, a start of (0,0,0)
				// and an end of (12,1,5) move the spawn position by (12,1,0).
				var length = lastSpawnedModule.endAnchor - lastSpawnedModule.startAnchor;
				length.z = 0f;
				spawnedPosition += length;
			}
			// Clearing this field makes the next pass ask the feeder for the following module.
			lastSpawnedModule = null;
		}
	}

	#endregion
	
	#region Methods

	public void Update(Camera camera, float position)
	{
		cameraPosition = camera.transform.position;
		// For example, a camera x of 50, minX of -10, maxX of 30 and a zero adjust give a window
		// of (40, 80).
		minMax.x = cameraPosition.x + minX + MinMaxAdjust.x;
		minMax.y = cameraPosition.x + maxX + MinMaxAdjust.y;
		
		float tanFovHalfRadians = Mathf.Tan(game.gameCamera.camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		// Direction of the right view edge from the game camera's field of view and aspect; its xz
		// perpendicular (-z, x) is used by UpdateModuleList. This uses game.gameCamera, not the
		// camera argument.
		Vector3 rightFrustumEdge = (game.gameCamera.camera.transform.rotation * new Vector3(tanFovHalfRadians * game.gameCamera.Aspect, 0f, 1f));
		rightFrustumEdge2DPerp.x = -rightFrustumEdge.z;
		rightFrustumEdge2DPerp.y = rightFrustumEdge.x;
		this.SpawnModules(camera);
        this.RemoveElements(camera);
		this.UpdateModuleInfo(position);
		this.UpdateCameraLocations(position);
		this.UpdateElements();
		this.UpdateStaticGeometry();
	}

	private void UpdateCameraLocations(float position)
	{
		// Drops at most one location per call, once position passes the second location's x.
		if (cameraLocations.Count > 1)
		{
			var loc = cameraLocations[1];
			if (position > loc.x)
				cameraLocations.RemoveAt(0);
		}
	}
	
	void UpdateElements()
	{
		for (int i = 0; i < spawnedElements.size; ++i)
			spawnedElements[i].GameUpdated();
	}

	void UpdateModuleInfo(float position)
	{
		// Drops at most one module per call, once position passes the next module's start x.
		if (currentModules.size > 1)
		{
			if (position > currentModules[1].position.x)
				currentModules.RemoveAt(0);
		}
	}

	/// <summary>
	/// Walks parked elements in order and stops at the first whose left edge ShouldSpawn rejects.
	/// Elements whose front-left corner is inside the right view edge are spawned and removed.
	/// Returns true when the list is empty, so it can be released.
	/// </summary>
	bool UpdateModuleList(ModuleList list)
	{
		for (int i = 0; i < list.elements.size; ++i)
		{
			var element = list.elements[i];
			center = element.center;
			size = element.size;
            // The element's left edge in world x; the z below is its center plus half its depth.
            position.x = center.x + list.position.x - size.x * 0.5f;
			if (!element.pool.Trait.ShouldSpawn(ref minMax, position.x))
				break;
			float spawnPos = position.x + size.x;
			position.z = center.z + list.position.z + size.z * 0.5f;
			camToElementCorner2D.x = position.x - cameraPosition.x;
			camToElementCorner2D.y = position.z - cameraPosition.z;
			// Dot product with the edge perpendicular; it is positive when the corner is left of
			// the right view edge. For example, with tan times aspect equal to 1, a corner 5 ahead
			// and 3 to the right gives -3 + 5 = 2, so the element spawns.
			if (rightFrustumEdge2DPerp.x * camToElementCorner2D.x + rightFrustumEdge2DPerp.y * camToElementCorner2D.y > 0f)
			{
				this.AddElement(element, ref spawnPos, ref list.position, list.moduleIndex);
				list.elements.RemoveAt(i--);
			}
		}
		return list.elements.size == 0;
	}
	
	void UpdateStaticGeometry()
	{
		// Meshes are culled only on the left; i-- keeps the loop on the shifted entry.
		for (int i = 0; i < staticGeometry.size; ++i)
		{
			if (staticGeometry[i].OutOfView(ref minMax))
			{
				ReleaseStaticGeometry(staticGeometry[i]);
				staticGeometry.RemoveAt(i--);
			}
		}
	}

	#endregion

	#region Private members
	
	/// <summary>
	/// One pooled GameObject with a MeshFilter and a MeshRenderer on the atlas material, marked
	/// static and kept inactive until Spawn.
	/// </summary>
	class StaticGeometry
	{
		public GameObject gameObject;
		public Bounds boundingBox;
		private MeshFilter meshFilter;
		private Material material;
		private Transform transform;

		public void Destroy()
		{
			GameObject.Destroy(gameObject);
		}

		public void Initialize(Material material)
		{
			gameObject = new GameObject();
			meshFilter = gameObject.AddComponent<MeshFilter>();
			this.material = material;
			gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
			gameObject.isStatic = true;
			gameObject.SetActive(false);
			transform = gameObject.transform;
		}

		public bool OutOfView(ref Vector2 minMax)
		{
			return boundingBox.max.x < minMax.x;
		}

		public void Release()
		{
			gameObject.SetActive(false);
		}

		public void Spawn(Vector3 position, Mesh mesh, bool visible)
		{
			// Bounds come from the passed mesh even when ChangeVersion substitutes another mesh
			// for display.
			boundingBox = mesh.bounds;
			boundingBox.center += position;
			transform.position = position;
			var replaceObj = ChangeVersion.Instance.ReplaceMesh(mesh);
			if(replaceObj != null)
			{
				ReplaceSpecialMesh(replaceObj);
			}
			else
			{
				// A recycled object may still hold a replacement's materials and rotation.
				meshFilter.sharedMesh = mesh;
				gameObject.GetComponent<MeshRenderer>().sharedMaterial = material;
				transform.localEulerAngles = Vector3.zero;
			}

			gameObject.SetActive(visible);
		}

		private void ReplaceSpecialMesh (GameObject _replaceObj)
		{
			if(_replaceObj != null)
			{
				meshFilter.sharedMesh = _replaceObj.GetComponent<MeshFilter>().sharedMesh;
				gameObject.GetComponent<MeshRenderer>().sharedMaterials = _replaceObj.GetComponent<MeshRenderer>().sharedMaterials;
				// Replacement meshes are rotated -90 degrees about x; ordinary spawns turn it back.
				gameObject.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
			}
		}
	}
	
	float bottom;
	/// <summary>
	/// center, size, position and camToElementCorner2D are scratch values for UpdateModuleList.
	/// </summary>
	Vector3 center;
	Vector2 camToElementCorner2D;
	Vector3 cameraPosition;
	List<Vector3> cameraLocations;
	BetterList<ModuleInfo> currentModules;
	Vector3 defaultStartSpawnLocation;
	GameElementDatabase gameElements;
	Game game;
	Module lastSpawnedModule;
	Bounds lastSpawnedModuleBoundingBox;
	Vector3 lastSpawnedModuleRightMostPosition;
	float maxX;
	float minX;
	/// <summary>
	/// x is the left limit and y the right limit of the spawn window in world x, recomputed on each
	/// Update.
	/// </summary>
	Vector2 minMax;
	int moduleCounter;
	BetterList<ModuleList> moduleLists;
	Vector3 position;
	Vector2 rightFrustumEdge2DPerp;
	SerializerHelper serializer;
	Vector3 size;
	BetterList<ModuleList> spawnedModules;
	BetterList<GameElementTraits> spawnedElements;
	Vector3 spawnedPosition;
	Vector3 startSpawnLocation;
	BetterList<StaticGeometry> staticGeometry;
	BetterList<StaticGeometry> staticGeometryPool;
	bool visible;

	#endregion

	#region Delegates

	/// <summary>
	/// Receives the zero-based number of modules placed so far; returning null ends placement for
	/// the frame.
	/// </summary>
	public delegate Module ModuleFeederHandler(int counter);

	#endregion
}
