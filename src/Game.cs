/*
 * Start runs the startup in one pass: director and user data first, then the scene components, the
 * level spawners, the four game states and the menus, and it ends by entering MainMenu. After
 * that, Update steps whichever state CurrentState holds. The settings and the three spawners
 * (playing, middle ground, background) are shared by the rest of the class, and TravelToTheme
 * rebuilds them. Pause changes and application pauses are passed on through events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of the game: boots the managers, the world and the menus in a fixed order, then runs
/// one game state at a time and owns the level spawners of the current theme.
/// </summary>
public class Game : MonoBehaviour
{
    public enum State
    {
        MainMenu,
        Playing,
        FallingDown,
        GameOver
    }

    /// <summary>
    /// A level to play instead of the theme's own; a run of it skips the intro, the tutorial and
    /// the boost selection.
    /// </summary>
    public static Level PlayThisLevel = null;
    /// <summary>
    /// Static and set only by LoadGameElementAtlasAccordingToTime, so it reflects the atlas that
    /// was loaded last.
    /// </summary>
    public static bool IsNight;

    /// <summary>
    /// The spawn window of the playing layer around the camera.
    /// </summary>
    private static readonly Vector2 PlayingMinMax = new Vector2(-5f, 40f);

    public GameDirector director;
    public GameMenu gameMenu;
    public GameCamera gameCamera;
    public GameStartEnvironment startEnvironment;
    public GamePlayer player;
    public Helicopter helicopter;
    public MusicPlayer musicPlayer;
    public Music music;
    public PowerupManager powerups;

    /// <summary>
    /// Reassigned in Start and in TravelToTheme, so code holding an older reference keeps the
    /// previous theme's settings.
    /// </summary>
    [NonSerialized] public GameSettings settings;
    [NonSerialized] public BackgroundEffectsSpawner backgroundEffects;

    /// <summary>
    /// Stays null until Start fills it, so setting CurrentState before Start fails.
    /// </summary>
    private Dictionary<State, GameState> states;
    private GameState currentGameState;
    private State currentState;
    /// <summary>
    /// Private, unlike the other two spawners, so it is reached only through ResetModules,
    /// UpdateModulesFromCamera and DestroyLevel.
    /// </summary>
    private GameLevelSpawner backgroundSpawner;
    private bool paused;

    public event Action<Game> PausedChanged;
    public event Action<bool> ApplicationPaused;

    public GameDirector Director
    {
        get { return this.director; }
    }

    public GameMenu GameMenu
    {
        get { return this.gameMenu; }
    }

    public GameStartEnvironment StartEnvironment
    {
        get { return this.startEnvironment; }
    }

    public GamePlayer Player
    {
        get { return this.player; }
    }

    public Helicopter Helicopter
    {
        get { return this.helicopter; }
    }

    public MusicPlayer MusicPlayer
    {
        get { return this.musicPlayer; }
    }

    public Music Music
    {
        get { return this.music; }
    }

    public PowerupManager Powerups
    {
        get { return this.powerups; }
    }

    public GameSettings Settings
    {
        get { return this.settings; }
    }

    public GameSession Session { get; set; }
    public GameLevelSpawner LevelSpawner { get; private set; }
    public GameLevelSpawner MiddleGroundSpawner { get; private set; }
    public float MovementMultiplier { get; set; }
    public bool ControlsEnabled { get; set; }
    public bool InBoostSelectionMode { get; set; }
    public bool DisableCurrencyNotification { get; set; }

    public bool Paused
    {
        get { return this.paused; }
        set
        {
            // PausedChanged fires only on an actual change, so setting the same value twice raises
            // it once.
            if (this.paused != value)
            {
                this.paused = value;
                if (PausedChanged != null)
                {
                    PausedChanged(this);
                }
            }
        }
    }

    /// <summary>
    /// Setting a state leaves the current one and enters the new one at once, even when it is the
    /// same state.
    /// </summary>
    public State CurrentState
    {
        get { return this.currentState; }
        set
        {
            // The very first assignment has no state to exit.
            if (this.currentGameState != null)
            {
                this.currentGameState.Exit();
            }
            this.currentState = value;
            this.currentGameState = this.states[value];
            this.currentGameState.Enter();
        }
    }

    public T GetGameState<T>(State state) where T : GameState
    {
        // A T that does not match the registered state's type throws an InvalidCastException.
        return (T)this.states[state];
    }

    public bool IsSpecialAbilityActive(SpecialAbility ability)
    {
        // True when either the current character's ability or the current board's ability matches.
        return Director.UserSettings.Characters.Current.Definition.Ability == ability || Director.UserSettings.Boards.Current.Definition.ability == ability;
    }

    public void LoadGameElementAtlasAccordingToTime()
    {
        // IsNight is set before the atlas loads, and settings.SetTime receives its inverse: true
        // means day.
        IsNight = ShouldUseNightAtlas();
        GameElementDatabase.GetDatabase().LoadAtlasTexture(IsNight);
        this.settings.SetTime(!IsNight);
    }

    public void ResetModules(bool includeBackground)
    {
        // The background spawner is reset only on request; the playing and middle ground spawners
        // are always reset.
        LevelSpawner.Reset();
        MiddleGroundSpawner.Reset();
        if (includeBackground)
        {
            this.backgroundSpawner.Reset();
        }
    }

    public void SaveUserSettings()
    {
        Director.UserSettings.Save();
    }

    /// <summary>
    /// In Time mode it is night from 18:00 to 6:00 local time.
    /// </summary>
    public bool ShouldUseNightAtlas()
    {
        switch (this.settings.AtlasMode)
        {
            case GameSettings.AtlasModeType.Day:
                return false;
            case GameSettings.AtlasModeType.Night:
                return true;
            default:
                // Hours 0 to 5 and 18 to 23 count as night. For example, 5 is night, 6 is day, 17
                // is day and 18 is night.
                int hour = DateTime.Now.Hour;
                return hour < 6 || hour >= 18;
        }
    }

    /// <summary>
    /// Switches to the theme, rebuilds the level from its settings, elements and modules, and
    /// enters the main menu again so it shows the new theme.
    /// </summary>
    public void TravelToTheme(ThemeTypes theme)
    {
        ThemeManager.Instance.CurrentTheme = theme;
        // The settings are reloaded after the theme changes, so CreateLevel reads the new theme's
        // levels. DestroyLevel must run before this so the old pools are gone first.
        this.settings = GameSettings.GetSettings();
        DestroyLevel();
        CreateLevel();
        SaveUserSettings();
        // Exits the current state and enters MainMenu again, even when the game is already in
        // MainMenu.
        CurrentState = State.MainMenu;
    }

    /// <summary>
    /// With adjustForAnchorpointDifference the middle ground and background spawn at the height the
    /// playing level has climbed to.
    /// </summary>
    public void UpdateModulesFromCamera(Camera camera, float playerX, bool adjustForAnchorpointDifference)
    {
        if (adjustForAnchorpointDifference && LevelSpawner.HasCurrentStartAnchor)
        {
            // With a current start anchor y of 12 and a default y of 2, the difference is 10. A
            // middle ground default y of 3 then spawns at 13.
            float difference = LevelSpawner.CurrentStartAnchor.y - LevelSpawner.GameElementSpawner.DefaultStartSpawnLocation.y;
            MiddleGroundSpawner.GameElementSpawner.SetYSpawnPosition(MiddleGroundSpawner.GameElementSpawner.DefaultStartSpawnLocation.y + difference);
            this.backgroundSpawner.GameElementSpawner.SetYSpawnPosition(this.backgroundSpawner.GameElementSpawner.DefaultStartSpawnLocation.y + difference);
        }
        LevelSpawner.Update(camera, playerX);
        MiddleGroundSpawner.Update(camera, playerX);
        this.backgroundSpawner.Update(camera, playerX);
        if (this.backgroundEffects != null)
        {
            // Keeps the effects five units below the playing layer's spawned height, following the
            // player's x.
            this.backgroundEffects.SetPosition(playerX, LevelSpawner.GameElementSpawner.SpawnedPosition.y - 5);
        }
    }

    public Powerup UsePowerup(string guid, GamePlayer player)
    {
        return Powerups.UsePowerup(guid, player);
    }

    private void CreateLevel()
    {
        ThemeTypes theme = ThemeManager.Instance.CurrentTheme;
        GameElementDatabase gameElements = GameElementDatabase.GetDatabase();
        // The element pools must exist before the modules are read, which refer to them.
        gameElements.CreateObjects(transform, 0);
        ModuleDatabase modules = ModuleDatabase.LoadModuleDatabase("ModuleDatabase", gameElements);
        Vector3 spawnLocation = StartEnvironment.ModuleSpawnLocation.position;
        // Static geometry is created as modules need it, so no pool is filled in advance.
        LevelSpawner = new GameLevelSpawner(this, gameElements, PlayThisLevel != null ? PlayThisLevel : this.settings.PlayingLevel, modules, spawnLocation, PlayingMinMax, 0);
        MiddleGroundSpawner = new GameLevelSpawner(this, gameElements, this.settings.MiddleGroundLevel, modules, spawnLocation, GameLevelSpawner.GetMiddlegroundMinMax(theme), 0);
        this.backgroundSpawner = new GameLevelSpawner(this, gameElements, this.settings.BackgroundLevel, modules, spawnLocation, GameLevelSpawner.GetBackgroundMinMax(theme), 0);
        if (this.settings.backgroundEffects != null)
        {
            this.backgroundEffects = ((GameObject)Instantiate(this.settings.backgroundEffects)).GetComponent<BackgroundEffectsSpawner>();
            this.backgroundEffects.Initialize(this);
            // Starts at x 5 until UpdateModulesFromCamera moves it to the player.
            this.backgroundEffects.SetPosition(5, LevelSpawner.GameElementSpawner.SpawnedPosition.y - 5);
        }
        // Runs after the element objects are created, so the atlas is applied to the new elements.
        LoadGameElementAtlasAccordingToTime();
    }

    private void DestroyLevel()
    {
        // Needs all three spawners from an earlier CreateLevel, so this works only after Start.
        foreach (GameLevelSpawner spawner in new GameLevelSpawner[] { LevelSpawner, MiddleGroundSpawner, this.backgroundSpawner })
        {
            spawner.GameElementSpawner.Clear();
            spawner.GameElementSpawner.DestroyStaticGeometry();
        }
        GameElementDatabase.GetDatabase().DestroyObjects();
        // The database is reset after its objects are destroyed, before CreateLevel builds the
        // next set.
        GameElementDatabase.ResetDatabase();
        if (this.backgroundEffects != null)
        {
            this.backgroundEffects.Deinitialize();
            Destroy(this.backgroundEffects.gameObject);
            this.backgroundEffects = null;
        }
    }

    /// <summary>
    /// Forwards the platform's pause to subscribers; this does not change Paused.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (ApplicationPaused != null)
        {
            ApplicationPaused(pause);
        }
    }

    private void Start()
    {
        // The director gets the game before the settings and user data load, so its later setup
        // steps can reach it.
        Director.SetAsSingleton();
        Director.SetGame(this);
        this.settings = GameSettings.GetSettings();
        // User settings are loaded before they are initialized, and both happen before analytics,
        // managers and ad providers.
        Director.LoadUserSettings();
        Director.InitializeUserSettings();
        Director.InitializeAnalytics();
        Director.InitializeMenuDependentManagers();
        Director.InitializeAdProviders();

        this.gameCamera.Initialize(this);
        StartEnvironment.Initialize(this);
        Player.Initialize(this);
        Helicopter.Initialize(this);
        MusicPlayer.Initialize(this);
        // The level exists before the states are created and set up.
        CreateLevel();
        this.states = new Dictionary<State, GameState>();
        this.states.Add(State.MainMenu, new GameStateMainMenu());
        this.states.Add(State.Playing, new GameStatePlaying());
        this.states.Add(State.FallingDown, new GameStateFallingDown());
        this.states.Add(State.GameOver, new GameStateGameOver());
        // Every state is set up once here, before any of them is entered.
        foreach (GameState state in this.states.Values)
        {
            state.Setup(this);
        }

        // The menu is initialized after the states exist, and the post-menu director setup runs
        // after the menu.
        GameMenu.Initialize(this);
        Director.InitializePostMenus();
        // The first state entry; before this line, Update does nothing.
        CurrentState = State.MainMenu;
    }

    private void Update()
    {
        // Null until Start sets the first state, so earlier frames skip the step.
        if (this.currentGameState != null)
        {
            this.currentGameState.Step();
        }
    }
}
