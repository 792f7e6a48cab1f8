/// <summary>
/// Keeps two animation sets for one character, a menu set and a game set. Each is loaded from
/// Resources by a path taken from the databases table, looked up by a type key.
/// LoadAndAttachMenuAnimations has to run first: it records the current type, which
/// LoadGameAnimationDatabase then reuses, and GetAnimation reads the menu set without a null check.
/// Lookups search the menu set first and fall back to the game set. Unloading detaches the set,
/// unloads each clip and the database asset, and clears the reference so the next load reads from
/// Resources again.
/// </summary>
public class CharacterAnimationDatabase : UnityEngine.MonoBehaviour
{
    [System.Serializable]
    public class DatabaseReference
    {
        public string databaseType;
        public string MenuDatabase;        
        public string GameDatabase;
    }

    public DatabaseReference[] databases;

    private string currentDatabaseType;
    private AnimationDatabase gameAnimationDatabase;
    private AnimationDatabase menuAnimationDatabase;
    
    public AnimationDatabase GameAnimationDatabase { get { return gameAnimationDatabase; } }
    public AnimationDatabase MenuAnimationDatabase { get { return menuAnimationDatabase; } }

    /// <summary>
    /// Searches the table in order by type key; an unknown or null key falls back to the first
    /// entry, so the table needs at least one entry.
    /// </summary>
    private DatabaseReference FindDatabase(string databaseType)
    {
        for (int i = 0; i < databases.Length; i++)
        {
            if (databases[i].databaseType == databaseType)
                return databases[i];
        }

        return databases[0];
    }

	/// <summary>
	/// A menu entry hides a game entry of the same name; the game set is searched only when it is
	/// loaded.
	/// </summary>
	public AnimationDatabase.AnimationEntry GetAnimation(string name)
	{
		AnimationDatabase.AnimationEntry animationEntry = menuAnimationDatabase.GetAnimation(name);

		if (animationEntry == null && gameAnimationDatabase != null)
			animationEntry = gameAnimationDatabase.GetAnimation(name);

		return animationEntry;
	}
	
	public float GetDuration(string name)
	{
		return GetAnimation(name).clip.length;
	}
    
	/// <summary>
	/// Clearing currentDatabaseType makes the next LoadAndAttachMenuAnimations reload even for the
	/// same type; the references are dropped without detaching or unloading anything.
	/// </summary>
	public void Initialize()
    {
        menuAnimationDatabase = null;
        gameAnimationDatabase = null;
        currentDatabaseType = null;
    }

    public void LoadAndAttachMenuAnimations(string databaseType, UnityEngine.Animation animation, bool force = false)
    {
        // The same type without force does nothing, so repeated calls keep the set that is already
        // attached.
        if (currentDatabaseType != databaseType || force)
        {
            currentDatabaseType = databaseType;
            if (menuAnimationDatabase != null)
            {
                menuAnimationDatabase.DetachFromAnimation(animation);
                foreach (AnimationDatabase.AnimationEntry entry in menuAnimationDatabase.animations)
                {
                    UnityEngine.Resources.UnloadAsset(entry.clip);
                }
                menuAnimationDatabase.animations.Clear();
                // Unloaded too, so a later load reads it afresh instead of this emptied copy.
                UnityEngine.Resources.UnloadAsset(menuAnimationDatabase);

                menuAnimationDatabase = null;
            }

            DatabaseReference databaseReference = FindDatabase(currentDatabaseType);
            menuAnimationDatabase = UnityEngine.Resources.Load<AnimationDatabase>(databaseReference.MenuDatabase);
            menuAnimationDatabase.AttachToAnimation(animation);
        }
    }

    public void LoadGameAnimationDatabase()
    {
        // Uses the type recorded by the last menu load; if there has been none, FindDatabase falls
        // back to the first entry.
        gameAnimationDatabase = UnityEngine.Resources.Load<AnimationDatabase>(FindDatabase(currentDatabaseType).GameDatabase);
    }

    public void LoadGameAnimationDatabaseAndAttachToAnimation(UnityEngine.Animation animation)
    {
        LoadGameAnimationDatabase();
        gameAnimationDatabase.AttachToAnimation(animation);
    }

    public void UnloadGameAnimationDatabaseAndDetachFromAnimation(UnityEngine.Animation animation)
    {
        gameAnimationDatabase.DetachFromAnimation(animation);
        foreach(AnimationDatabase.AnimationEntry entry in gameAnimationDatabase.animations)
        {
            UnityEngine.Resources.UnloadAsset(entry.clip);
        }
        gameAnimationDatabase.animations.Clear();
        UnityEngine.Resources.UnloadAsset(gameAnimationDatabase);
        gameAnimationDatabase = null;
    }
}
