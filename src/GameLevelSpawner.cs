/*
 * Drives level generation with a stack of LevelModuleSpawner objects and one
 * ModuleGameElementSpawner that places module content. The element spawner pulls modules through
 * ModuleFeeder, which reads the spawner on top of the stack. A pushed level with a positive module
 * limit pops itself after that many modules, returning to the level beneath. The base level is
 * pushed with limit 0, so the feeder never pops it, and PopAllCustomLevels keeps it.
 */
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class GameLevelSpawner
{
	private Stack<LevelModuleSpawner> levelModuleSpawners;
	private ModuleDatabase moduleDatabase;
	private ModuleGameElementSpawner moduleGameElementSpawner;

	public GameLevelSpawner(Game game, GameElementDatabase gameElements, Level level, ModuleDatabase moduleDatabase, 
		Vector3 startSpawnLocation, Vector2 minMaxX, int staticGeometryPoolSize)
	{
		this.moduleDatabase = moduleDatabase;

		levelModuleSpawners = new Stack<LevelModuleSpawner>();
		// The base level goes on the stack before the element spawner is built, and its limit 0
		// means no limit.
		PushLevel(level, 0);

		moduleGameElementSpawner = new ModuleGameElementSpawner(game, gameElements, startSpawnLocation, minMaxX.x,
			minMaxX.y, staticGeometryPoolSize);

		moduleGameElementSpawner.ModuleFeeder = (counter) =>
		{
			// The module is taken before the count drops. PushLevel(level, 2) yields two modules
			// from that level, and the second call pops it.
			var module = LevelModuleSpawner.GetNextModule();

			if (LevelModuleSpawner.MaxModuleCount > 0)
			{
				LevelModuleSpawner.MaxModuleCount--;
				if (LevelModuleSpawner.MaxModuleCount == 0)
					PopLevel();
			}

			return module;
		};
	}

	public float BottomAnchor
	{
		get { return moduleGameElementSpawner.BottomAnchor; }
	}

	public Vector3 CurrentStartAnchor
	{
		get { return moduleGameElementSpawner.CurrentStartAnchor; }
	}

	public ModuleGameElementSpawner GameElementSpawner
	{
		get { return moduleGameElementSpawner; }

	}

	public bool HasCurrentStartAnchor
	{
		get { return moduleGameElementSpawner.HasCurrentStartAnchor; }
	}

	public LevelModuleSpawner LevelModuleSpawner
	{
		// Stack.Peek throws InvalidOperationException if the stack is empty.
		get { return levelModuleSpawners.Peek(); }
	}

	public ModuleGameElementSpawner ModuleGameElementSpawner
	{
		get { return moduleGameElementSpawner; }
	}

	public static Vector2 GetBackgroundMinMax(ThemeTypes theme)
	{
		// Fixed ranges per theme, with CHRISTMAS getting the wider ones.
		if (theme == ThemeTypes.CHRISTMAS)
			return new Vector2(-90f, 440f);
		else
			return new Vector2(-50f, 240f);
	}

	public static Vector2 GetMiddlegroundMinMax(ThemeTypes theme)
	{
		if (theme == ThemeTypes.CHRISTMAS)
			return new Vector2(-55f, 135f);
		else
			return new Vector2(-15f, 55f);
	}

	public void PopAllCustomLevels()
	{
		// Stops at one entry, so the base level stays.
		while (levelModuleSpawners.Count > 1)
			PopLevel();
	}

	public Level PopLevel()
	{
		return levelModuleSpawners.Pop().Level;
	}

	public void PushLevel(Level level, int maxModuleCount)
	{
		var levelSpawner = new LevelModuleSpawner();
		levelSpawner.SetLevel(level);
		levelSpawner.SetModuleDatabase(moduleDatabase);
		levelSpawner.MaxModuleCount = maxModuleCount;

		levelModuleSpawners.Push(levelSpawner);
	}

	public Module Reset()
	{
		// Back to the base level, which is reset both before and after reading its first module.
		// Placed elements are then cleared, and the module read here is returned.
		PopAllCustomLevels();

		LevelModuleSpawner.Reset();
		Module module = LevelModuleSpawner.GetNextModule(); 
		
		LevelModuleSpawner.Reset();

		moduleGameElementSpawner.Clear();
		return module;
	}

	public void Update(Camera camera, float currentPosition)
	{
		moduleGameElementSpawner.Update(camera, currentPosition);
	}
}
