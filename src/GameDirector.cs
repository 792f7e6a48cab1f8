/*
 * Builds and owns the game's service objects, including cloud, social, push, league, tournament,
 * configuration, purchase, ad, analytics and user settings, and exposes them through accessors and
 * a static instance set by SetAsSingleton. Setup is split into stages that depend on each other.
 * LoadUserSettings fills UserSettings and records whether saved data existed.
 * InitializeUserSettings then builds the Facebook, push, cloud and configuration clients and wires
 * the settings to the databases. InitializeMenuDependentManagers needs that cloud client and
 * configuration, and Initialize subscribes to the league manager and Facebook client and starts
 * cloud syncing on a single guarded fiber.
 */
using UnityEngine;
using System.Collections;
using Prime31;
using System;
using System.Collections.Generic;
using Fibers;

public class GameDirector : MonoBehaviour
{
  public MissionDatabase missionDatabase;
	public RankDatabase rankDatabase;
	public CharacterDatabase characterDatabase;
	public GameObject mainMenuCharacterPrefab;
	public BoardDatabase boardDatabase;
	public BoostDatabase boostDatabase;
  public ParticleEffectsDatabase ParticleEffects;
  public InterfaceSettings interfaceSettings;
  public MissionDatabase achievementsDatabase;
  public AbilityDatabase abilityDatabase;

	public TravelWorld travelWorld;

  /// <summary>
  /// The single fiber shared by both sync coroutines; SyncCloud starts either the fast or the full
  /// one on it.
  /// </summary>
  private Fiber syncCloudFiber = new Fiber();
  private LeagueManager leagueManager;
	private OneSignalManager oneSignalManager;
  private SoundDatabase sounds;
	private SuperSkateDatabase superSkateDatabase;
	/// <summary>
	/// Set at the start of Initialize, so the body of Initialize runs at most once.
	/// </summary>
	private bool isFullyInitialized;
	/// <summary>
	/// True while a sync coroutine is running; SyncCloud does not start another one unless it is
	/// forced.
	/// </summary>
	private bool syncCloudInProgress;
	private TournamentManager tournamentManager;
	private bool wasUserSettingsLoaded;
	private ReviewManager reviewManager;
      
  public GameEventManager GameEventManager { get; set; }
  /// <summary>
  /// Set only when a full sync reaches its end, and SyncCloud uses it to pick the fast path.
  /// Initialize and the return to the foreground both clear it.
  /// </summary>
  private bool hasSyncedFullThisSession;
  private InAppPurchaseManager iapManager;
  private UserSettingsManager userSettings;
  public UserSettingsManager UserSettings {
  	get
  	{
  		return userSettings;
  	}
  	set
  	{
  		userSettings = value;
  	}
  }
  private AdProviderManager adProviderManager;
  private Analytics analytics;
  private CloudClient cloudClient;
  private ConfigurationManager configurationManager;
  private static GameDirector instance;
  private DailyLoginManager dailyLoginManager;
  private FacebookLoginNagManager facebookLoginNagManager;
  private FacebookOpenGraphManager facebookOpenGraphManager;
  private Game game;
  private GameServiceClientBase gameServiceClient;
  public GameServiceClientBase GameServiceClient
  {
    get
    {
      if (gameServiceClient == null)
      {
        // Created on first access rather than during the setup stages.
        gameServiceClient = GameServiceClientBase.Create(true, true);
      }
      return gameServiceClient;
    }
  }
  
  /// <summary>
  /// Limits the outdated-version notice to once per session; it is cleared when the app resumes.
  /// </summary>
  private bool hasShownNotLatestVersionThisSession = false;
  
  private XperiaGamesClubManager xperiaGamesClubManager;
  private FacebookClient facebookClient;
	
	// PRIVATE METHODS
	private void ApplicationWillEnterForeground()
  {
    // Clearing these makes the next sync a full one and lets the version notice appear again;
    // forceNewFiber starts the sync even while another is running.
    hasSyncedFullThisSession = false;
    SyncCloud(true);
    ClearNotifications();
    hasShownNotLatestVersionThisSession = false;
	}

  public void ClearNotifications()
  {
  }
  
	/// <summary>
	/// Grants the board named "Social Blast" to a logged-in user; it is created only when
	/// GetEntityFromDefinition finds no entry for it, and a logged-out call does nothing.
	/// </summary>
	public void EnsureLoggedInItemsAreGiven(bool isLoggedIn)
	{
      if (isLoggedIn)
      {
          BoardDefinition socialBlastBoardDef = this.game.Director.boardDatabase.GetBoardFromName("Social Blast");
          if (this.game.Director.UserSettings.Boards.GetEntityFromDefinition(socialBlastBoardDef) == null)
          {
              this.game.Director.UserSettings.Boards.Create(socialBlastBoardDef);
          }
      }
	}
  
  public T GetGameServiceClientAs<T>() where T:class
  {
    return this.GameServiceClient as T;
  }

	/// <summary>
	/// Schedules two local reminders, 12 hours and 1 hour before the active league ends, but only
	/// when more than 12 hours remain; otherwise neither is scheduled. Example: a league ending 30
	/// hours from now gets reminders 18 and 29 hours from now.
	/// </summary>
	private void HandleActiveLeagueChanged()
  {
    if (leagueManager.ActiveLeague.UtcEndTime - DateTime.UtcNow > TimeSpan.FromHours(12))
		{
			DateTime utcEndTimeMinus12 = leagueManager.ActiveLeague.UtcEndTime - TimeSpan.FromHours(12);
		
			LocalNotificationManager.Notification notification12 = new LocalNotificationManager.Notification();
			notification12.WhenEpochSeconds = utcEndTimeMinus12.ToUtcEpoch();
			notification12.AlertBody = Language.Get("LEAGUE_ENDS_12");
			notification12.AlertAction = Language.Get("PLAY_NOW");
			notification12.BadgeCount = 1;
			
			LocalNotificationManager.Schedule("leagueEndsIn12Hours", notification12);
	
			DateTime utcEndTimeMinus1 = leagueManager.ActiveLeague.UtcEndTime - TimeSpan.FromHours(1);
		
			LocalNotificationManager.Notification notification1 = new LocalNotificationManager.Notification();
			notification1.WhenEpochSeconds = utcEndTimeMinus1.ToUtcEpoch();
			notification1.AlertBody = Language.Get("LEAGUE_ENDS_1");
			notification1.AlertAction = Language.Get("PLAY_NOW");
			notification1.BadgeCount = 1;
			
			LocalNotificationManager.Schedule("leagueEndsIn1Hour", notification1);
		}
	}

  private void HandleFacebookLogin()
  {
    // Resets the daily login timer only when the login leaves a valid session.
    if (facebookClient.IsSessionValid)
    {
      dailyLoginManager.ResetTimer();
    }
  }
	
  /// <summary>
  /// Like awake, but called explicitly by the main menu after the loading screen pops away
  /// </summary>
	public void Initialize()
	{
		// Needs game to be set, facebookClient from InitializeUserSettings and leagueManager from
		// InitializeMenuDependentManagers. The sync started here uses the league and tournament
		// managers, and it calls analytics when a Facebook session and a cloud user exist.
		if (!isFullyInitialized)
		{
			isFullyInitialized = true;
      
			using (new BasicProfilerTimer("GameDirector 7"))
			{
			facebookOpenGraphManager = new FacebookOpenGraphManager(game.Director);
			}
			using (new BasicProfilerTimer("GameDirector 8"))
			{
			facebookLoginNagManager = new FacebookLoginNagManager();
			}
      
			using (new BasicProfilerTimer("GameDirector 13"))
			{
			reviewManager = new ReviewManager(this);
			}
			using (new BasicProfilerTimer("GameDirector 16"))
			{
			dailyLoginManager = new DailyLoginManager();
			}
			using (new BasicProfilerTimer("GameDirector 21"))
			{
			// Forces this first sync down the full path.
			hasSyncedFullThisSession = false;
			SyncCloud();
			facebookClient.FacebookLogin += HandleFacebookLogin;
			leagueManager.ActiveLeagueChanged += HandleActiveLeagueChanged;
			}
      
		}
	}

	public void InitializeAdProviders()
	{
		// Built on the first call; later calls keep the existing manager.
		if (adProviderManager == null)
		{
			using (new BasicProfilerTimer("GameDirector InitializeAdProviders"))
			{
				adProviderManager = new AdProviderManager(this.game);
			}
		}
	}

  public void InitializeAnalytics()
  {
    // The predicate reports whether the game is in the Playing state; it reads game when invoked,
    // so SetGame must have run by then.
    TactileRequest.Configure(
      () =>
      {
        return game.CurrentState == Game.State.Playing;
      },
      30f,
      2);
    using (new BasicProfilerTimer("GameDirector 1.1"))
    {
      analytics = new Analytics(this.game);
    }
  }

  public void InitializeMenuDependentManagers()
  {
    using (new BasicProfilerTimer("GameDirector 9.1"))
    {
    	// Both managers take the current theme as an int along with the cloud client, so
    	// InitializeUserSettings must have run first.
    	tournamentManager = new TournamentManager((int)ThemeManager.Instance.CurrentTheme, cloudClient);
    }
    using (new BasicProfilerTimer("GameDirector 9.2"))
    {
  	leagueManager = new LeagueManager((int)ThemeManager.Instance.CurrentTheme, cloudClient);
    }
    using (new BasicProfilerTimer("GameDirector 9.3"))
    {
      xperiaGamesClubManager = new XperiaGamesClubManager();
    }


    using (new BasicProfilerTimer("GameDirector 10"))
    {
      // Tokens are initialized before DailyEvent, which receives them.
      UserSettings.Tokens.Initialize(configurationManager, UserSettings.Characters, UserSettings.Boards);
      UserSettings.DailyEvent.Initialize(configurationManager, UserSettings.Tokens);
      boardDatabase.Initialize(configurationManager);
      characterDatabase.Initialize(configurationManager);
      boostDatabase.Initialize(configurationManager);
      ThemeManager.Instance.SetConfigurationManager(configurationManager);
    }
    
    using (new BasicProfilerTimer("GameDirector 17"))
    {
    superSkateDatabase = new SuperSkateDatabase();
    }
    using (new BasicProfilerTimer("GameDirector 18"))
    {
    // Random.Range with integer bounds excludes the upper bound, so the seed lies between 0 and
    // 999999.
    superSkateDatabase.ShuffleWords(UnityEngine.Random.Range(0, 1000000));
    }
    
    using (new BasicProfilerTimer("GameDirector 20"))
    {
    // GameEventManager is created in InitializeUserSettings.
    GameEventManager.BindToGame(this.game);
    }
    
    using (new BasicProfilerTimer("GameDirector 12"))
    {
    iapManager = new InAppPurchaseManager(this);
    }
		
		using (new BasicProfilerTimer("GameDirector 1.2"))
		{
			// Each call adds another handler to these static events.
			ActivityManager.onResumeEvent += ApplicationWillEnterForeground;
			ActivityManager.onOpenUrlEvent += OnOpenUrl;
		}
  }

	public void InitializePostMenus()
	{
		using (new BasicProfilerTimer("GameDirector 1"))
		{
		// Clears the in-progress flag so the next SyncCloud can start without forceNewFiber.
		syncCloudInProgress = false;
		}
	}
  
	public void InitializeUserSettings ()
	{
    using (new BasicProfilerTimer("GameDirector 4"))
    {
    // Order matters here: the cloud client needs the Facebook and push clients, and the
    // configuration manager needs the cloud client.
    facebookClient = new FacebookClient(Constants.FACEBOOK_APP_ID, Constants.FACEBOOK_APP_NAMESPACE, Constants.FACEBOOK_URL_SUFFIX, Constants.FACEBOOK_REDIRECT_URL, Constants.FACEBOOK_OPENGRAPH_VERSION);
    }
    using (new BasicProfilerTimer("GameDirector 4.5"))
    {
    oneSignalManager = new OneSignalManager(Constants.ONESIGNAL_APP_ID);
    }
    using (new BasicProfilerTimer("GameDirector 5"))
    {
    cloudClient = new CloudClient(facebookClient, oneSignalManager);
    }
    configurationManager = new ConfigurationManager(cloudClient);
    GameEventManager = new GameEventManager();
    
		using (new BasicProfilerTimer("characterDatabase.LoadSkins();"))
		{
    characterDatabase.LoadSkins();
    // Reads configurationManager.Config, so it must follow the configuration manager's
    // construction.
    characterDatabase.ApplyDefaultOutfitsForNonPurchasedCharacters(UserSettings.Characters, configurationManager.Config);
		}
		using (new BasicProfilerTimer("GameDirector 2.1"))
		{
		// Default items are given only when no saved settings were loaded.
		var settingsWereLoaded = wasUserSettingsLoaded;
		UserSettings.Characters.SetMissionAndGameEventManagers(missionDatabase, GameEventManager, rankDatabase, configurationManager);
		UserSettings.Characters.Initialize(characterDatabase);
		UserSettings.Boards.Initialize(boardDatabase);
		UserSettings.Boosts.Initialize(boostDatabase);
		UserSettings.Achievements.SetDatabaseAndEventManager(achievementsDatabase, GameEventManager);
		UserSettings.Achievements.ActivateAllMissionsDefined();
		UserSettings.DailyEvent.Missions.SetDatabaseAndEventManager(missionDatabase, GameEventManager);
		// The rewards are passed as delegates, so each read sees whatever Config is current when
		// the delegate runs.
		UserSettings.LeagueParticipationRewards.Initialize(() => { return configurationManager.Config.LeagueParticipationRewards; });
		UserSettings.TournamentParticipationRewards.Initialize(() => { return configurationManager.Config.TournamentParticipationRewards; });
		// Publishes the settings statically; StaticUserSettings is null until this line runs.
		StaticUserSettings = UserSettings;
	
		if (!settingsWereLoaded)
		{
			// Give default cards
			for (int i = 0; i < 1; i++)
			{
				// The loop bound is 1, so only the first character in the database is granted.
				UserSettings.Characters.Create(characterDatabase.entities[i]);
			}

			// Give default board
			UserSettings.Boards.Create(boardDatabase.entities[0]);
			
			// Make sure it is saved (because Create is only called here, whereas it may be called by other methods as well
			UserSettings.Save();
		}
		
		}
	}
	
  /// <summary>
  /// Sets wasUserSettingsLoaded, which InitializeUserSettings reads, so this must run first. When
  /// no saved settings exist, the new profile starts with 1000 coins, 5 diamonds and the tutorial
  /// on.
  /// </summary>
  public void LoadUserSettings()
  {
    UserSettings = UserSettingsManager.Load(out wasUserSettingsLoaded);

		if (!wasUserSettingsLoaded)
    {
        UserSettings.Currency.Coins = 1000;
        UserSettings.Currency.Diamonds = 5;
        UserSettings.TutorialActive = true;
    }
  }
	
	private void OnOpenUrl(string url)
  {
    // Only an exact match of the scheme followed by ://store is handled. The buy-currency view
    // opens only when the menu and its overlay stack exist; otherwise the URL is ignored.
    if (url == Constants.GAME_URL_SCHEME + "://store")
		{
			if (Game != null && Game.GameMenu != null && Game.GameMenu.OverlayViews != null)
			{
				Game.GameMenu.OverlayViews.PushView<BuyCurrencyView>();
			}
    }
  }

  public static void OpenURL(string normalUrl, string appUrl)
  {
    // Opens normalUrl in the Android web view from the Prime31 Etcetera plugin.
    EtceteraAndroid.showWebView(normalUrl);
  }

  public void SetAsSingleton()
  {
    instance = this;
  }
  
  public void SetGame(Game game)
  {
    this.game = game;  
  }

  /// <summary>
  /// Returns true and starts the notice when the live version in the configuration is higher than
  /// the bundle version, at most once per session. BundleVersion must parse as an integer, or
  /// int.Parse throws. Example: a live version of 42 with bundle "41" shows the notice, while
  /// bundle "42" does not.
  /// </summary>
  public bool ShowNotLatestVersion ()
  {
    if (!hasShownNotLatestVersionThisSession && game.Director.ConfigurationManager.Config.LiveVersionConfig != null && game.Director.ConfigurationManager.Config.LiveVersionConfig.VersionNumber > int.Parse(SystemInfoHelper.BundleVersion))
    {
      hasShownNotLatestVersionThisSession = true;
      FiberCtrl.Pool.Run(ShowNotLatestVersionCr());
      return true;
    }
    return false;
  }
  
  private IEnumerator ShowNotLatestVersionCr()
  {
          yield return null;
  }

	/// <summary>
	/// Logs the registration before deciding whether to sync. A running sync is left alone unless
	/// forceNewFiber is true. The fast path is chosen only after a full sync has completed this
	/// session and both the Facebook session and the cloud user are valid.
	/// </summary>
	public void SyncCloud(bool forceNewFiber = false)
  {
    
		if (FacebookClient.IsSessionValid && CloudClient.HasValidUser)
		{
			analytics.LogUserRegistered(false, FacebookClient.CachedMe);
		}
  
		if (!syncCloudInProgress || forceNewFiber)
    {
			if (hasSyncedFullThisSession && FacebookClient.IsSessionValid && CloudClient.HasValidUser)
			{
				syncCloudFiber.Start(SyncCloudFastCr());
			}
			else
			{
				syncCloudFiber.Start(SyncCloudFullCr());
			}
    }
  }
  
  /// <summary>
  /// The shorter sync refreshes the league, and the tournament when a cloud user exists. It then
  /// updates Facebook and the cloud registration and submits local league and tournament scores. It
  /// ends early when there is no Facebook session, or when no cloud user remains after the Facebook
  /// update.
  /// </summary>
  private IEnumerator SyncCloudFastCr()
  {
    // Marked before the first yield; the OnExit callback clears the flag when the fiber leaves
    // this coroutine.
    syncCloudInProgress = true;
    yield return new Fiber.OnExit(() =>
    {
      syncCloudInProgress = false;
    });
    
    yield return WaitWhileGamePlaying();
    
    // League and tournament refreshes run on the shared pool and are not awaited here.
    FiberCtrl.Pool.Run(leagueManager.UpdateActiveLeagueCr());

    if (!FacebookClient.IsSessionValid)
    {
      yield break;
    }

    if (!CloudClient.HasValidUser)
    {
      // don't try to complete these steps if there is no signed on cloud user cached
    }
    else
    {
      yield return WaitWhileGamePlaying();

      FiberCtrl.Pool.Run(tournamentManager.UpdateActiveTournamentCr());
    }
    yield return WaitWhileGamePlaying();
    yield return FacebookClient.Update();
    if (!CloudClient.HasValidUser)
    {
      yield break;
    }
    yield return WaitWhileGamePlaying();
    yield return CloudClient.UpdateRegistrationCr();

    yield return WaitWhileGamePlaying();
    yield return leagueManager.SubmitLocalScoresCr();
    yield return WaitWhileGamePlaying();
    yield return tournamentManager.SubmitLocalScoresCr();
  }
  
  /// <summary>
  /// The full sync differs from the fast one in four ways. A cloud user without a Facebook session
  /// has its cached data cleared, and the registration update runs with or without a user. Scores
  /// are submitted only when a user exists, and configuration is loaded only when a device is
  /// cached.
  /// </summary>
  private IEnumerator SyncCloudFullCr()
  {
    syncCloudInProgress = true;
    yield return new Fiber.OnExit(() =>
    {
      syncCloudInProgress = false;
    });
    
    yield return WaitWhileGamePlaying();
    
    FiberCtrl.Pool.Run(leagueManager.UpdateActiveLeagueCr());

    
    if (!FacebookClient.IsSessionValid || !CloudClient.HasValidUser)
    {
      // don't try to complete these steps if there is no signed on cloud user cached
    }
    else
    {
      yield return WaitWhileGamePlaying();

      FiberCtrl.Pool.Run(tournamentManager.UpdateActiveTournamentCr());

    }
    
    yield return WaitWhileGamePlaying();
    if (!FacebookClient.IsSessionValid)
    {
      if (CloudClient.HasValidUser)
      {
        // Clears a cached cloud user when the Facebook session is invalid.
        CloudClient.ClearCachedAndPersistedUserData();
      }
    }
    else
    {
      yield return FacebookClient.Update();
    }

    
    if (cloudClient.HasValidUser)
    {
      yield return WaitWhileGamePlaying();
      yield return CloudClient.UpdateRegistrationCr();
    
      yield return WaitWhileGamePlaying();
      yield return leagueManager.SubmitLocalScoresCr();
      
      yield return WaitWhileGamePlaying();
      yield return tournamentManager.SubmitLocalScoresCr();
    }
    else
    {
      yield return WaitWhileGamePlaying();
      yield return CloudClient.UpdateRegistrationCr();
    }
      
    if (cloudClient.CachedDevice == null)
    {
      // Do not get mot-macro-settings or do anything that requires a device to be logged in
    }
    else
    {
      yield return WaitWhileGamePlaying();
      yield return this.configurationManager.LoadConfigurationCr();
    }
    
    // Reached only when every step has completed, so an interrupted full sync leaves the next sync
    // on the full path too.
    hasSyncedFullThisSession = true;
  }

  private IEnumerator WaitWhileGamePlaying()
  {
    // Waits for MainMenu specifically, so any other state, not just Playing, holds the sync back
    // one frame at a time.
    while (game.CurrentState != Game.State.MainMenu)
    {
     yield return null;
    }
  }

  // Manager accessors

  public AdProviderManager AdProviderManager 
  {
  	get 
  	{
  		return this.adProviderManager;
  	}
  }

  public Analytics Analytics 
  {
  	get 
  	{
  		return this.analytics;
  	}
  }

  public CloudClient CloudClient 
  {
  	get 
  	{
  		return this.cloudClient;
  	}
  }

  public ConfigurationManager ConfigurationManager 
  {
  	get 
  	{
  		return this.configurationManager;
  	}
  }

  public DailyLoginManager DailyLoginManager 
  {
  	get 
  	{
  		return this.dailyLoginManager;
  	}
  }

  public FacebookClient FacebookClient 
  {
  	get 
  	{
  		return this.facebookClient;
  	}
  }

  public FacebookLoginNagManager FacebookLoginNagManager 
  {
  	get 
  	{
  		return this.facebookLoginNagManager;
  	}
  }

  public FacebookOpenGraphManager FacebookOpenGraphManager 
  {
  	get 
  	{
  		return this.facebookOpenGraphManager;
  	}
  }

  public Game Game 
  {
  	get 
  	{
  		return this.game;
  	}
  }

  public InAppPurchaseManager InAppPurchaseManager 
  {
  	get 
  	{
  		return this.iapManager;
  	}
  }

  /// <summary>
  /// Null until SetAsSingleton is called.
  /// </summary>
  static public GameDirector Instance 
  {
  	get 
  	{
  		return instance;
  	}
  }

  public bool IsFullyInitialized 
  {
  	get 
  	{
  		return this.isFullyInitialized;
  	}
  }

  public LeagueManager LeagueManager
  {
  	get 
  	{
  		return this.leagueManager;
  	}
  }

  public OneSignalManager OneSignalManager 
  {
  	get 
  	{
  		return this.oneSignalManager;
  	}
  }

  public ReviewManager ReviewManager 
  {
  	get 
  	{
  		return this.reviewManager;
  	}
  }

  public SoundDatabase Sounds 
  {
    get
    {
      // Loaded from Resources and initialized with the current game on first access only.
      if (sounds == null)
      {
        sounds = (SoundDatabase)Resources.Load("SoundDatabase", typeof(SoundDatabase));
        sounds.Initialize(this.game);
      }
      return sounds;
    }
  }

  public static UserSettingsManager StaticUserSettings { get; private set; }

  public SuperSkateDatabase SuperSkateDatabase 
  {
  	get 
  	{
  		return this.superSkateDatabase;
  	}
  }

  public TournamentManager TournamentManager
  {
  	get 
  	{
  		return this.tournamentManager;
  	}
  }
	
  public XperiaGamesClubManager XperiaGamesClubManager 
  {
    get
    {
      return xperiaGamesClubManager;
    }
  }
}
