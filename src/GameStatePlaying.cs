/*
 * Runs one play session as a game state, from the start sequence to game over. Logic owns a manual
 * game fiber that only advances while the game is unpaused. The fiber runs NormalMode, which first
 * plays the chopper reveal and then either the tutorial, boost selection or a resurrect fly-in.
 * After that it updates controls, the player, the pet and the camera every frame, and hands off to
 * DeathMode and EndGame when the player dies. Collecting every super-skate letter starts
 * SuperSkateMode on the same fiber, and that routine jumps back into NormalMode(false) when it
 * ends. A second manual fiber is stepped every frame, even while paused, and swaps middle-ground
 * content while the player crosses pier or street modules of the additional level. Fields such as
 * isResurrecting, lastAlivePosition and continuePriceFactor persist across state re-entry, so a
 * continue can resume the run without rebuilding the session.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using InControl;
using Fibers;

public class GameStatePlaying : GameState
{
  /// <summary>
  /// Polled once per frame by EndGame before it moves to game over; the wait ends on the first call
  /// that returns true.
  /// </summary>
  public delegate bool EndGameWaiter();

  /// <summary>
  /// Horizontal lead of the camera over the player. MoveCamera eases it toward +1 while the player
  /// is alive and toward -1 once the player is dead.
  /// </summary>
  float cameraOffset;
  /// <summary>
  /// Camera position captured when a new game is enabled. MoveCamera blends away from it while
  /// cameraOffsetToEnvCamera counts down.
  /// </summary>
  Vector3 cameraStartPosition;
  /// <summary>
  /// Set by ResurrectGame and read by OnEnabled and NormalMode to skip new-game setup. NormalMode
  /// clears it once the resurrect phase has run.
  /// </summary>
  bool isResurrecting;
  /// <summary>
  /// True only when the resurrection came from a continue. Only then does Resurrecting fly the
  /// player in; otherwise that routine does nothing.
  /// </summary>
  bool isResurrectingFromContinue;
  /// <summary>
  /// Last grounded player position, recorded every frame the player is alive. ResurrectGame puts
  /// the player 1 unit above it when repositioning.
  /// </summary>
  Vector3 lastAlivePosition;
  /// <summary>
  /// Score display value seen on the previous UpdatePlayer call, used to turn the running score
  /// into per-frame deltas. CreateNewGame resets it to 0.
  /// </summary>
  int lastScore;
  Fibers.Fiber gameLoop;
  /// <summary>
  /// Runs the pier or street routine for the current module. It uses the manual bucket, so it only
  /// advances when CheckForModuleChange steps it.
  /// </summary>
  Fibers.Fiber specialModulesLogic = new Fibers.Fiber(Fibers.FiberBucket.Manual);
  GameSession session;
  /// <summary>
  /// Number of hard-currency continues bought this run, which doubles the continue price in
  /// EndGame. It is reset only for a new game, so it survives resurrections.
  /// </summary>
  int continuePriceFactor;

  PetBehaviour pet;
  /// <summary>
  /// Remaining seconds of the blend from the start-environment camera to the follow camera. It is 1
  /// for a normal start and 0 when a single level is played directly.
  /// </summary>
  float cameraOffsetToEnvCamera = 0;

  /// <summary>
  /// Module that was current on the previous frame, compared by reference to detect when the
  /// spawner moves on to a new module.
  /// </summary>
  Module lastModule;
  /// <summary>
  /// Maps the remaining blend time to a blend weight with ease-in-out, so the camera leaves and
  /// settles smoothly.
  /// </summary>
  AnimationCurve cameraStartOffsetCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

  /// <summary>
  /// Set by the global UI press event and cleared at the end of each UpdateControls call. A tap
  /// that lands on UI therefore does not also make the player jump.
  /// </summary>
  bool uiWasPressed;
  /// <summary>
  /// Reused list of bridge bounds filled by DeathMode, so the death check allocates no new list.
  /// </summary>
  BetterList<Boundable> cloudBridges = new BetterList<Boundable>();

  protected override System.Collections.IEnumerator Logic()
  {
    // The game fiber starts in NormalMode(true), so a fresh run shows boost selection unless it is
    // resurrecting.
    gameLoop = new Fibers.Fiber(NormalMode(true), Fibers.FiberBucket.Manual);
    // Terminating the game fiber on exit also runs the OnExit cleanups registered by whichever
    // routine is active inside it.
    yield return new Fibers.Fiber.OnExit(delegate()
    {
      gameLoop.Terminate();
    });

    while (true)
    {
      // While paused the game fiber is frozen, but module checks still run below.
      if (!game.Paused)
        gameLoop.Step();
      CheckForModuleChange();
      yield return null;
    }
  }

  /// <summary>
  /// Detects a change of the spawner's current module and sets whether the chopper is allowed
  /// there. For additional-level modules where the chopper is allowed, it starts the pier or street
  /// routine on specialModulesLogic. The check compares references, so re-entering the same module
  /// object does not restart the routine.
  /// </summary>
  void CheckForModuleChange()
  {
    if (lastModule != game.LevelSpawner.GameElementSpawner.CurrentModule)
    {
      lastModule = game.LevelSpawner.GameElementSpawner.CurrentModule;
      if (lastModule != null)
      {
        // Office and casino modules disallow the chopper and never get special middle-ground
        // logic.
        bool hasChopper = !IsModuleOffice(lastModule);
        game.Helicopter.ChopperAllowed = hasChopper;
        // Special logic applies only to modules whose ID appears in one of the additional level's
        // pools.
        if (game.settings.PlayingLevel.additionalLevel != null && IsModuleInLevel(game.settings.PlayingLevel.additionalLevel, lastModule.ID))
        {
          if (hasChopper)
          {
            if (IsPierModule(lastModule))
              specialModulesLogic.Start(PierModuleLogic(game.LevelSpawner.GameElementSpawner.CurrentModuleInfo));
            else
              specialModulesLogic.Start(StreetModuleLogic(game.LevelSpawner.GameElementSpawner.CurrentModuleInfo));
          }
        }
      
      }
    }

    // Stepped every frame, not only on a change, so a running pier or street routine keeps polling
    // the player's x position.
    specialModulesLogic.Step();
  }

  /// <summary>
  /// Swaps the middle ground while the player crosses a pier. For example, with the module placed
  /// at x=100 and an anchor span of 40, the end anchor is at 140. At player x=104 the middle ground
  /// is cleared and refilled from the additional middle-ground level. The routine then finishes at
  /// x=126, and its OnExit refills the regular middle-ground level around the player.
  /// </summary>
  IEnumerator PierModuleLogic(ModuleGameElementSpawner.ModuleInfo pierModule)
  {
    var settings = GameSettings.GetSettings();
    yield return new Fibers.Fiber.OnExit(delegate()
    {
      game.MiddleGroundSpawner.Reset();
      game.MiddleGroundSpawner.PushLevel(settings.MiddleGroundLevel, 0);
      game.MiddleGroundSpawner.Update(game.gameCamera.camera, game.Player._transform.position.x);
    });
    Vector3 startAnchorPosition = pierModule.position;
    // World end anchor: the placement position plus the module's span from its start anchor to its
    // end anchor.
    Vector3 endAnchorPosition = pierModule.position + (pierModule.module.endAnchor - pierModule.module.startAnchor);

    float positionToDisableMiddleGround = startAnchorPosition.x + 4;
    float positionToEnableMiddleGround = endAnchorPosition.x - 14;

    while (game.Player._transform.position.x < positionToDisableMiddleGround)
      yield return null;
    game.MiddleGroundSpawner.Reset();
    // Clears spawned middle-ground elements, using the pier's position as the clear location,
    // before the new level is pushed.
    game.MiddleGroundSpawner.GameElementSpawner.Clear(pierModule.position);
    game.MiddleGroundSpawner.PushLevel(settings.AdditionalMiddleGroundLevel, 0);
    game.MiddleGroundSpawner.Update(game.gameCamera.camera, game.Player._transform.position.x);

    while (game.Player._transform.position.x < positionToEnableMiddleGround)
      yield return null;
  }

  /// <summary>
  /// Hides the middle-ground module spawner from 6 units past the street module's start anchor
  /// until 9 units before its end. The OnExit callback makes it visible again on finish or
  /// termination.
  /// </summary>
  IEnumerator StreetModuleLogic(ModuleGameElementSpawner.ModuleInfo streetModule)
  {
    yield return new Fibers.Fiber.OnExit(delegate()
    {
      game.MiddleGroundSpawner.ModuleGameElementSpawner.Visible = true;
    });

    Vector3 startAnchorPosition = streetModule.position;
    Vector3 endAnchorPosition = streetModule.position + (streetModule.module.endAnchor - streetModule.module.startAnchor);

    float positionToDisableMiddleGround = startAnchorPosition.x + 6;
    float positionToEnableMiddleGround = endAnchorPosition.x - 9;

    while (game.Player._transform.position.x < positionToDisableMiddleGround)
      yield return null;

    game.MiddleGroundSpawner.ModuleGameElementSpawner.Visible = false;

    while (game.Player._transform.position.x < positionToEnableMiddleGround)
      yield return null;
  }

  /// <summary>
  /// Returns true if any element of the module comes from a pool named BuildingOffice or
  /// BuildingCasino. Elements without a pool are skipped, and a module with no elements returns
  /// false.
  /// </summary>
  bool IsModuleOffice(Module module)
  {
    for (int i = 0; i < module.elements.Count; ++i)
    {
      if (module.elements[i].pool != null)
      {
        if (module.elements[i].pool.Name == "BuildingOffice")
          return true;
        if (module.elements[i].pool.Name == "BuildingCasino")
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Linear search over every module entry of every pool in the level, matching on module ID
  /// string.
  /// </summary>
  bool IsModuleInLevel(Level level, string id)
  {
    for (int i = 0; i < level.pools.Count; ++i)
    {
      ModulePool pool = level.pools[i];
      for (int j = 0; j < pool.modules.Count; ++j)
      {
        if (pool.modules[j].module == id)
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Returns true if any pooled element of the module comes from the BuildingPier pool.
  /// </summary>
  bool IsPierModule(Module module)
  {
    for (int i = 0; i < module.elements.Count; ++i)
    {
      if (module.elements[i].pool != null)
      {
        if (module.elements[i].pool.Name == "BuildingPier")
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Builds a fresh session and resets the world, player and camera for a new run. It is called
  /// only from OnEnabled when the state is not resurrecting.
  /// </summary>
  void CreateNewGame()
  {
    session = new GameSession();
    // The board and the character can each double the streak multiplier, so the result is 1, 2 or
    // 4.
    session.StreakScoreMultiplier = 1;
    if (game.Director.UserSettings.Boards.Current.Definition.ability == SpecialAbility.StreakBonusDoubler)
      session.StreakScoreMultiplier *= 2;
    if (game.Director.UserSettings.Characters.Current.Definition.Ability == SpecialAbility.StreakBonusDoubler)
      session.StreakScoreMultiplier *= 2;


    // The first super-skate word is requested with activation count 0. SuperSkateMode later asks
    // for the next word using the session's activation counter.
    session.SuperSkate.SetWord(game.Director.SuperSkateDatabase.GetNextWord(0, game));
    // The handlers are attached to this new session object, which then becomes game.Session.
    session.SuperSkate.AllLettersCollectedChanged += HandleSessionSuperSkateAllLettersCollectedChanged;
    session.StreakCompleted += HandleSessionStreakCompleted;
    session.GrindBonusCompleted += HandleSessionGrindBonusCompleted;
    game.Session = session;

    // The level spawner is cleared at the start environment's module spawn location, so new
    // modules begin there.
    game.LevelSpawner.GameElementSpawner.Clear(game.StartEnvironment.ModuleSpawnLocation.position);
    game.MiddleGroundSpawner.GameElementSpawner.ClearWithDefaultLocation();

    game.ResetModules(true);

    // The player starts where the main-menu character is standing, so the run continues visually
    // from the menu.
    MainMenuCharacter character = game.GetGameState<GameStateMainMenu>(Game.State.MainMenu).ActiveCharacter;
    game.Player.SetPosition(character.transform.position);
    game.Player.Reset(game.Settings);
    if (game.IsSpecialAbilityActive(SpecialAbility.TripleJump))
      game.Player.MaxJumpCount = 3;

    game.GetGameState<GameStateMainMenu>(Game.State.MainMenu).EnsureGameAnimationsLoadedForActiveCharacter();
    game.Player.SwitchCharacter(game.Director.UserSettings.Characters.Current);
    game.Player.animator.GameStarted(game);
    // The camera is snapped to the start player location before the first MoveCamera, which with
    // moveUpAndDown false only sets x and z.
    game.gameCamera.transform.position = game.StartEnvironment.PlayerLocation.position;
    game.gameCamera.Reset();
    MoveCamera(1.0f, false);
    UpdateCamera(false);

    game.ControlsEnabled = true;
    game.MovementMultiplier = 1.0f;
    // Reset after the initial MoveCamera so the follow camera starts leading the player by 1 unit.
    cameraOffset = 1.0f;

    game.Director.UserSettings.Missions.GameStarted(game);
    game.Director.UserSettings.Achievements.GameStarted(game);
    game.Director.GameEventManager.FireEvent(GameEventType.GameStarted);
    if (game.ShouldUseNightAtlas())
      game.Director.GameEventManager.FireEvent(GameEventType.StartNightGame);

    lastScore = 0;
  }

  /// <summary>
  /// Freezes the character's skeleton animation while paused and lets the screen sleep only while
  /// paused.
  /// </summary>
  void PauseChanged(Game game)
  {
    game.Player.skinner.skin.animationPlayer.TimeScale = (game.Paused ? 0.0f : 1.0f);
    Screen.sleepTimeout = game.Paused ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
  }

  void HandleUIGlobalEventsOnPress(GameObject gameObject, object value)
  {
    uiWasPressed = true;
  }

  void HandleGamePlayerJumped(GamePlayer player, int jumpCounter)
  {
    // The internal event for a double or a single jump is chosen from player.DoubleJump and cast
    // to the public event type.
    game.Director.GameEventManager.FireEvent((GameEventType)(player.DoubleJump ? InternalGameEventType.DoubleJump : InternalGameEventType.Jump));
  }

  void HandleSessionStreakCompleted(GameSession session, int bonusPoints, bool isCoinStreak)
  {
    game.Director.GameEventManager.FireEvent(GameEventType.GetStreakBonusScore, bonusPoints);
    game.Director.GameEventManager.FireEvent(GameEventType.StreakBonusActivated);
  }
  
  void HandleSessionGrindBonusCompleted(GameSession session, int grindScore)
  {
    game.Director.GameEventManager.FireEvent(GameEventType.Grind, grindScore);
  }

  void HandleSessionSuperSkateAllLettersCollectedChanged(GameSessionSuperSkate superSkate)
  {
    // The handler also fires when the flag changes back, so super skate starts only when every
    // letter is collected.
    if (superSkate.AllLettersCollected)
    {
      StartSuperSkateMode();
    }
  }

  protected override void Initialize(Game game)
  {
    // Installs PlayerMovementSpeed as the player's speed callback once at initialization, so every
    // later frame reads the current session values.
    game.Player.MovementSpeed = PlayerMovementSpeed;
    isResurrecting = false;
  }

  /// <summary>
  /// Returns the player's forward speed. Gap is how far the session camera distance is ahead of the
  /// skated distance. With no positive gap, or during the first 20% of a stumble, the player runs
  /// at base speed. While stumbling, speed is scaled by a factor from 0.75 to 1; for example, at
  /// StumblingProgress 0.1 the factor is 0.875. Otherwise the catch-up multiplier lets the player
  /// close the gap before IsPlayerDead's 3-unit limit ends the run.
  /// </summary>
  float PlayerMovementSpeed()
  {
    float gap = game.Session.CameraDistance - game.Session.SkateDistance;
    bool stumbling = game.Player.IsStumbling && game.Player.StumblingProgress < 0.2f;
    if (gap <= 0.0f || stumbling)
      return game.Settings.SkateSpeed * game.MovementMultiplier * (stumbling ? Mathf.Lerp(0.75f, 1.0f, game.Player.StumblingProgress / 0.2f) : 1.0f);

    return game.Settings.SkateSpeed * game.Settings.SkateSpeedCatchUpMultiplier * game.MovementMultiplier;
  }

  void ApplicationWillEnterForeground()
  {
  }

  /// <summary>
  /// Handlers subscribed here are removed in OnDisabled, so each enable and disable pair leaves no
  /// duplicates. A resurrecting entry only re-enables the camera and in-game UI, while a fresh
  /// entry runs the full new-game setup.
  /// </summary>
  protected override void OnEnabled()
  {
    game.gameCamera.Reset();
    game.PausedChanged += PauseChanged;
    game.Player.Jumped += HandleGamePlayerJumped;
    UIGlobalEvents.OnPress += HandleUIGlobalEventsOnPress;
    ActivityManager.onNewIntentEvent += ApplicationWillEnterForeground;
    game.ApplicationPaused += ApplicationPaused;

    if (game.Director.AdProviderManager != null)
      game.Director.AdProviderManager.CacheVideo(AdProviderManager.FREE_CONTINUE_LOCATION);

    if (isResurrecting)
    {
      game.gameCamera.SetEnabled(true);
      game.GameMenu.MainViews.ShowView<InGameUI>().Begin();
    }
    else
    {
      // We are starting a new game
      continuePriceFactor = 0;
      // The start-environment camera blend is skipped when a single level is played directly.
      cameraOffsetToEnvCamera = (Game.PlayThisLevel != null ? 0.0f : 1.0f);
      // Captured before CreateNewGame moves the camera, so the blend starts from where the menu
      // camera was.
      cameraStartPosition = game.gameCamera.transform.position;
      CreateNewGame();

      Time.timeScale = 1.0f;

      pet = game.Director.UserSettings.Pets.CurrentPet;
      if (pet != null)
        pet.Begin(game, game.Player);

      game.MusicPlayer.StartGame(game.Music);
      game.GameMenu.GetView<BoostView>().Show();

      game.Director.UserSettings.Tokens.BeginRun(game);
      Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
  }

  /// <summary>
  /// Opens the pause menu when the application is paused mid-run, but not after death or during
  /// boost selection.
  /// </summary>
  void ApplicationPaused(bool paused)
  {
    if (paused && !game.Player.IsDead && !game.InBoostSelectionMode)
      game.GameMenu.OverlayViews.ShowView<PauseMenuView>().Show();
  }

  protected override void OnDisabled()
  {
    UIGlobalEvents.OnPress -= HandleUIGlobalEventsOnPress;
    game.PausedChanged -= PauseChanged;
    game.Player.Jumped -= HandleGamePlayerJumped;

    game.gameCamera.SetEnabled(false);
    Time.timeScale = 1.0f;

    if (pet != null)
      pet.End();
    ActivityManager.onNewIntentEvent -= ApplicationWillEnterForeground;
    game.ApplicationPaused -= ApplicationPaused;

    // Places background effects relative to the spawner's current spawned height as play stops.
    if (game.backgroundEffects != null)
      game.backgroundEffects.SetPosition(5, game.LevelSpawner.GameElementSpawner.SpawnedPosition.y - 5);
    Screen.sleepTimeout = SleepTimeout.SystemSetting;

  }

  /// <summary>
  /// Positions the game camera for one frame. X follows the player plus cameraOffset, and z is
  /// forced to 0. Y eases toward the camera zone height only when moveUpAndDown is set, using
  /// smooth as the lerp factor; without a zone it uses the current start anchor's y, or else keeps
  /// the current y. While the start blend runs, the result is pulled toward cameraStartPosition: at
  /// 1 second remaining the camera sits at the start position, and at 0 it sits fully on the follow
  /// position.
  /// </summary>
  void MoveCamera(float smooth, bool moveUpAndDown)
  {
    Vector3 destination = game.gameCamera.transform.position;
    destination.x = game.Player._transform.position.x + cameraOffset;
    // The offset applied this frame is the previous value; only then is it eased at rate 2 per
    // second toward -1 for a dead player or +1 otherwise.
    cameraOffset = Mathf.Lerp(cameraOffset, (game.Player.IsDead ? -1.0f : 1.0f), Time.deltaTime * 2.0f);

    destination.z = 0;

    if (moveUpAndDown)
    {
      float zoneHeight;
      if (!game.gameCamera.GetZoneHeight(out zoneHeight))
      {
        zoneHeight = game.LevelSpawner.HasCurrentStartAnchor ? game.LevelSpawner.CurrentStartAnchor.y : destination.y;
      }
      destination.y = Mathf.Lerp(destination.y, zoneHeight, smooth);
    }

    if (cameraOffsetToEnvCamera > 0.0f)
    {
      destination = Vector3.Lerp(destination, cameraStartPosition, cameraStartOffsetCurve.Evaluate(cameraOffsetToEnvCamera));
      // The countdown uses scaled time, so slow motion stretches the blend.
      cameraOffsetToEnvCamera -= Time.deltaTime;
    }
    else
      cameraOffsetToEnvCamera = 0;

    game.gameCamera.transform.position = destination;
  }

  private bool IsSuperSkate
  {
    get
    {
      return session.SuperSkate.AllLettersCollected;
    }
  }

  /// <summary>
  /// Death is either an explicit player death or falling behind. For example, CameraDistance 53 and
  /// SkateDistance 49.5 give a gap of 3.5, which is over the 3-unit limit. Super skate skips the
  /// gap check but not an explicit death.
  /// </summary>
  private bool IsPlayerDead()
  {
    if (game.Player.IsDead)
      return true;

    if (IsSuperSkate)
      return false; // Player cant die during super skate

    float gap = session.CameraDistance - session.SkateDistance;
    return gap > 3f;
  }

  /// <summary>
  /// Runs the slow-motion boost selection window, then activates the chosen boosts and ability
  /// boosts. The whole routine is skipped when a single level is played directly. The pause handler
  /// and the OnExit callback restore the time scale, camera, player limits and selection flag even
  /// if the fiber is terminated mid-window.
  /// </summary>
  private IEnumerator BoostSelectionMode()
  {
    var boostView = game.GameMenu.GetView<BoostView>();
    if (Game.PlayThisLevel == null)
    {
      bool anyBoostsAdded = false;
      if (game.IsSpecialAbilityActive(SpecialAbility.FreeHeadStart))
      {
        // Free HeadStart and Shield abilities add one of each boost to the inventory each run,
        // before the menu buttons are refreshed.
        game.Director.UserSettings.Boosts.AddAmountFromShopItemType(ShopItemType.Headstart, 1);
        anyBoostsAdded = true;
      }

      if (game.IsSpecialAbilityActive(SpecialAbility.FreeShield))
      {
        game.Director.UserSettings.Boosts.AddAmountFromShopItemType(ShopItemType.Shield, 1);
        anyBoostsAdded = true;
      }

      if (anyBoostsAdded)
        boostView.boostMenu.UpdateButtons();

      game.gameCamera.AnimateCamera(game.gameCamera.BoostModuleView, 1.0f);

      // Limits the player to values of 0 and above during selection; LimitsEnabled is turned off
      // again on exit.
      game.Player.Limits = new Vector2(0, float.MaxValue);
      game.Player.LimitsEnabled = true;

      game.InBoostSelectionMode = true;

      // Remembers the time scale from before slow motion. While paused the time scale is forced to
      // 1 and the slowed value is restored on unpause, so pause menus run at normal speed.
      float oldTimeScale = Time.timeScale;
      float timeScaleWhenPaused = oldTimeScale;
      Action<Game> pauseChanged = (g) => {
        if (g.Paused)
        {
          timeScaleWhenPaused = Time.timeScale;
          Time.timeScale = 1.0f;
        }
        else
          Time.timeScale = timeScaleWhenPaused;
      };

      game.PausedChanged += pauseChanged;
      yield return new Fibers.Fiber.OnExit(delegate ()
      {
        game.InBoostSelectionMode = false;
        game.gameCamera.AnimateToNormal(1.0f);
        game.Player.LimitsEnabled = false;
        Time.timeScale = oldTimeScale;
        game.PausedChanged -= pauseChanged;
      });

      float duration = 3.0f;
      float timer = 0.0f;
      float timeScaleTarget = 0.5f;
      // Pressing Go pushes the timer to the full duration, so the loop ends on its next check, and
      // retargets the time scale to the old value.
      boostView.OnGoClicked = delegate()
      {
        timer = duration;
        timeScaleTarget = oldTimeScale;
      }; 

      // The timer advances by scaled delta time, so in slow motion the 3-second window lasts
      // longer in real time.
      for (timer = 0; timer < duration; timer += Time.deltaTime)
      {
        if (timer > 1.0f)
          boostView.ShowSkip();
        // Dividing by the time scale cancels the slowdown in deltaTime, so the ease toward the
        // target runs at about the same real-time rate. The ease starts after 0.2 seconds and is
        // skipped while time is stopped.
        if (Time.timeScale > 0.0f && timer > 0.2f)
          Time.timeScale = Mathf.Lerp(Time.timeScale, timeScaleTarget, 12 * (Time.deltaTime / Time.timeScale));
        UpdatePlayer();
        UpdateCamera(false);
        yield return null;
      }

      // Each activated boost with stock consumes one unit and spawns its prefab. It stays
      // activated only while units remain, so the selection carries into the next run.
      int boostActivatedCounter = 0;
      for (int i = 0; i < game.Director.UserSettings.Boosts.Entities.Count; ++i)
      {
        var boost = game.Director.UserSettings.Boosts.Entities[i];

        if (boost.Amount > 0 && boost.IsActivated)
        {
          boost.Amount--;
          boost.IsActivated = boost.Amount > 0;

          var go = GameObject.Instantiate(boost.Definition.Prefab) as GameObject;
          game.Player.ActivateBoost(game, go.GetComponent<BoostBehaviour>());
          boostActivatedCounter++;
        }
      }

      if (boostActivatedCounter > 0)
      {
        game.SaveUserSettings();

        // Activate achievement
        if (boostActivatedCounter >= game.Director.UserSettings.Boosts.Entities.Count)
          game.Director.GameEventManager.FireEvent(GameEventType.ActivateAllBoostsInAGame);
      }

      // An existing shield is activated. Without one, RegenerateShield creates a shield and
      // immediately deactivates it.
      ShieldBoost shield = game.Player.GetActiveBoost<ShieldBoost>();
      if (shield == null)
      {
        if (game.IsSpecialAbilityActive(SpecialAbility.RegenerateShield))
        {
          var boostDefinition = game.Director.boostDatabase.GetDefinitionFromShopItemType(ShopItemType.Shield);
          var go = GameObject.Instantiate(boostDefinition.Prefab) as GameObject;
          shield = go.GetComponent<ShieldBoost>();
          game.Player.ActivateBoost(game, shield);
          shield.Deactivate();
        }
      }
      else
      {
        shield.Activate();
      }

      // Ability boosts for the current character and then the board are added if the database has
      // them; both lookups use the character's outfit ID.
      var behaviour = game.Director.abilityDatabase.GetAbilityBoost(game.Director.UserSettings.Characters.Current.Definition.Ability, game.Director.UserSettings.Characters.Current.CurrentOutfitID);
      if (behaviour != null)
        game.Player.ActivateBoost(game, behaviour);

      behaviour = game.Director.abilityDatabase.GetAbilityBoost(game.Director.UserSettings.Boards.Current.Definition.ability, game.Director.UserSettings.Characters.Current.CurrentOutfitID);
      if (behaviour != null)
        game.Player.ActivateBoost(game, behaviour);

      // FrequentFlyer gives one super-skate letter at the start of a run.
      if (game.IsSpecialAbilityActive(SpecialAbility.FrequentFlyer))
        session.SuperSkate.CollectLetter();
    }
  }

  /// <summary>
  /// Main run routine. showBoostSelection is true for a fresh start and false when returning from
  /// super skate, which skips the reveal and boost selection. A resurrect skips the reveal,
  /// tutorial and boosts and runs Resurrecting instead. The endless loop then updates the run every
  /// frame and enters DeathMode inline when the player dies or falls.
  /// </summary>
  private IEnumerator NormalMode(bool showBoostSelection)
  {
    if (!isResurrecting && showBoostSelection)
      yield return RevealChopperState();

    game.Player.LimitsEnabled = false;
    game.Player.GravityMultiplier = 1.0f;

    if (!isResurrecting)
    {
      if (game.Director.UserSettings.TutorialActive)
        yield return Tutorial();
      else if (showBoostSelection)
        yield return BoostSelectionMode();
    }
    else
      yield return Resurrecting();
    // Cleared only after Resurrecting completes, so a death during the fly-in still counts as
    // resurrecting.
    isResurrecting = false;

    while (true)
    {
      UpdateControls();
      UpdatePlayer();
      if (pet != null)
        pet.Step();
      UpdateCamera(true);

      // The time scale is reset every frame. Holding T then speeds time up by 5, and holding L
      // slows it by 5.
      Time.timeScale = 1.0f;

      if (Input.GetKey(KeyCode.T))
        Time.timeScale *= 5.0f;
      if (Input.GetKey(KeyCode.L))
        Time.timeScale /= 5.0f;

      // When DebugView.FlyPlayer is set, death checks are skipped and lastAlivePosition is not
      // updated.
      if (!DebugView.FlyPlayer)
      {
        if (IsPlayerDead() || HasPlayerFallen)
          yield return DeathMode();
        else
          lastAlivePosition = game.Player.LastGroundedPosition;
      }

      yield return null;
    }
  }

  /// <summary>
  /// Terminating the fiber runs the active pier or street routine's OnExit, restoring the middle
  /// ground.
  /// </summary>
  public void TerminateSpecialModuleLogic()
  {
    specialModulesLogic.Terminate();
  }

  /// <summary>
  /// After a continue, flies the player back in invulnerable at triple speed until they are over
  /// the landing module. Other resurrections skip this and return immediately.
  /// </summary>
  private IEnumerator Resurrecting()
  {
    if (isResurrectingFromContinue)
    {
      FlyLogic flyLogic = new FlyLogic(game, game.Player);
      game.Director.Sounds.continueClicked.Play();

      AudioSource rocketSoundLoop = game.Director.Sounds.powerupRocketLoop.Play();
      var hitMethod = new GamePlayer.HitEventHandler(delegate(GamePlayer player, GamePlayer.HitInfo hitInfo)
      {
          // Zeroing damage in the hit handler makes every hit harmless for the duration of the
          // flight.
          hitInfo.Damage = 0;
      });
      game.Player.OnHit += hitMethod;
      game.Player.IsResurrecting = true;
      var levelToLandOn = game.Settings.SuperSkateLandingLevel;
      // The landing target is the first module of the first pool of the landing level; the loop
      // below waits for the spawner to reach that ID.
      var moduleToLandOnID = levelToLandOn.pools[0].modules[0].module;
      game.LevelSpawner.PushLevel(levelToLandOn, 2);

      game.MovementMultiplier = 3.0f;

      // Cleanup restores damage, speed and the flag. It also blasts enemies within radius 3 at the
      // landing point, ends the flight and destroys the looping rocket sound object.
      yield return new Fibers.Fiber.OnExit(delegate()
      {
        game.Player.OnHit -= hitMethod;
        game.Player.IsResurrecting = false;
        BombLogic landingBombLogic = new BombLogic(game);
        landingBombLogic.BombEnemies(game.Player.transform.position, 3.0f);
        flyLogic.End();
        game.MovementMultiplier = 1.0f;
        if (rocketSoundLoop != null)
        {
          GameObject.Destroy(rocketSoundLoop.gameObject);
          rocketSoundLoop = null;
        }
      });
      game.Player.StandingStillDisabled = true;
      UpdatePlayer();

      float timer = 3;
      flyLogic.Begin(game.Player.transform.position, timer, inCutsceneMode: true, dontDieOnLand: true);

      BombLogic bombLogic = new BombLogic(game);
      // Enemies within radius 9 are cleared at the start of the flight.
      bombLogic.BombEnemies(game.Player.transform.position, 9.0f);

      while (true)
      {
        UpdatePlayer();
        UpdateCamera(true);
        // Target point one unit above the camera's origin in camera space, so the player flies
        // along with the camera.
        var wantedPlayerPosition = game.gameCamera.transform.TransformPoint(new Vector3(0, 1, 0));

        flyLogic.FlyTowards(wantedPlayerPosition);

        // Flying continues while there is no current module, the module is not the landing one, or
        // the player is not above ground. It breaks only over the landing module with ground
        // below.
        if (game.LevelSpawner.GameElementSpawner.CurrentModule == null || game.LevelSpawner.GameElementSpawner.CurrentModule.ID != moduleToLandOnID || flyLogic.IsAboveGround() == false)
        {
          timer -= Time.deltaTime;
          yield return null;
        }
        else
        {
          break;
        }
      }
    }
  }

  /// <summary>
  /// Runs the tutorial each frame until tutorial.Run returns true; the camera is not updated on the
  /// completing frame. The OnExit callback ends the tutorial even if the fiber is terminated. The
  /// tutorial is skipped when a single level is played directly.
  /// </summary>
  private IEnumerator Tutorial()
  {
    if (Game.PlayThisLevel == null)
    {
      GameTutorial tutorial = new GameTutorial();
      yield return new Fibers.Fiber.OnExit(delegate()
      {
        tutorial.End();
      });

      tutorial.Start(game);
      while (true)
      {
        UpdateControls();
        UpdatePlayer();
        if (!tutorial.Run())
        {
          UpdateCamera(true);
          yield return null;
        }
        else
          break;
      }
    }
  }

  /// <summary>
  /// Plays the intro through the start-environment camera, then hands control to the game camera
  /// and the in-game UI. The helicopter is always activated, but its reveal and the camera moves
  /// run only for normal starts.
  /// </summary>
  IEnumerator RevealChopperState()
  {
    game.gameCamera.SetEnabled(false);
    game.StartEnvironment.camera.enabled = true;
    game.gameCamera.transform.position = new Vector3(2, 0, 0);

    var startedCharacter = game.GetGameState<GameStateMainMenu>(Game.State.MainMenu).ActiveCharacter;

    game.GameMenu.MainViews.ClearViews();

    // For the first 5 frames, delta time is capped at 1/60 for both Unity and fiber animations, so
    // hitches while the state starts don't jump the animations. The cap is then raised to 0.1.
    Time.maximumDeltaTime = 1.0f / 60.0f;
    FiberAnimations.MaxDeltaTime = 1.0f / 60.0f;
    for (int i = 0; i < 5; ++i)
    {
      Time.maximumDeltaTime = 1.0f / 60.0f;
      FiberAnimations.MaxDeltaTime = 1.0f / 60.0f;
      yield return null;
    }
    Time.maximumDeltaTime = 0.1f;
    FiberAnimations.MaxDeltaTime = 0.1f;
    // The player controller is disabled while the menu character starts skating and is re-enabled
    // once the intro ends.
    game.Player.controller.enabled = false;
    startedCharacter.StartSkating();

    if (Game.PlayThisLevel == null)
    {
      yield return FiberHelper.Wait(0.5f);

      // HeadStart boards add no extra time; other boards add 0.5 seconds to the final camera move.
      var additionalTime = game.Director.UserSettings.Boards.Current.Definition.boardClass == BoardDefinition.BoardClass.HeadStart ? 0 : 0.5f;
      game.Helicopter.gameObject.SetActive(true);
      // The helicopter reveal (1.6 s) and the camera animation run side by side as one step.
      yield return FiberHelper.Compound(
        game.Helicopter.RevealAnimation(game.StartEnvironment.helicopterStartPosition.position, game.StartEnvironment.helicopterEndPosition.position, 1.6f),
        AnimateCamera(additionalTime)
      );

      yield return FiberHelper.Wait(0.1f);
    }
    game.Helicopter.gameObject.SetActive(true);
    game.Player.controller.enabled = true;
    startedCharacter.PlayingStarted();
    game.StartEnvironment.camera.enabled = false;
    game.gameCamera.SetEnabled(true);
    game.Helicopter.GameStarted(game);
    game.GameMenu.MainViews.ShowView<InGameUI>().Begin();

    // Hides all the character renderes after one second
    FiberCtrl.Pool.Run(FiberAnimations.TimedEvent(1.0f, delegate()
    {
      game.GetGameState<GameStateMainMenu>(Game.State.MainMenu).HideAllCharacters();
    }));
  }

  /// <summary>
  /// Moves the start camera from its idle view to the chopper over 1 second, holds for 0.42
  /// seconds, then moves to the game camera over 0.5 seconds plus additionalTime.
  /// </summary>
  private IEnumerator AnimateCamera(float additionalTime)
  {
    AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    yield return FiberAnimations.AnimateCamera(game.StartEnvironment.camera, game.StartEnvironment.IdleCamera, game.StartEnvironment.LookAtChopper, 1.0f, curve, curve, curve);
    game.StartEnvironment.LookingAtChopper();

    yield return new Fibers.Fiber.Wait(0.42f);
    yield return FiberAnimations.AnimateCamera(game.StartEnvironment.camera, game.StartEnvironment.LookAtChopper, game.gameCamera.camera, 0.5f + additionalTime, curve, curve, curve);
  }

  /// <summary>
  /// Freezes movement, shows the game-over camera and picks an ending. Drowning ends the game, and
  /// falling below the bottom anchor switches to the FallingDown state before ending. Otherwise it
  /// watches for 1.2 seconds whether the player drops into a cloud bridge, which switches to
  /// FallingDown without ending, and then ends the game.
  /// </summary>
  private IEnumerator DeathMode()
  {
    game.Player.ClearPowerups();
    // Movement stays frozen until this routine exits, when the OnExit callback resets the
    // multiplier to 1.
    game.MovementMultiplier = 0.0f;
    yield return new Fibers.Fiber.OnExit(delegate()
    {
      game.MovementMultiplier = 1.0f;        
    });

    // A death after a resurrection that was not from a continue also clears the player's boosts.
    if (isResurrecting && !isResurrectingFromContinue)
      game.Player.ClearBoosts();

    game.GameMenu.MainViews.ClearViews();
    // Drowning uses the water camera without a target; other deaths use the game-over view aimed
    // at the player.
    game.gameCamera.AnimateCamera(game.Player.IsDrowning ? game.gameCamera.GameOverInWaterCam : game.gameCamera.GameOverView, 1.0f, game.Player.IsDrowning ? null : game.Player.transform);

    if (game.Player.IsDrowning)
      yield return EndGame(false);
    else if (HasPlayerFallen)
    {
      game.CurrentState = Game.State.FallingDown;
      yield return EndGame(false);
    }
    else
    {
      cloudBridges.Clear();
      for (int i = 0; i < game.LevelSpawner.GameElementSpawner.SpawnedElements.size; ++i)
      {
        var cloudBridge = game.LevelSpawner.GameElementSpawner.SpawnedElements[i] as CloudBridge;
        if (cloudBridge != null)
          cloudBridges.Add(cloudBridge.GetComponent<Boundable>());
      }

      var timer = 1.2f;

      while (timer > 0.0f)
      {
        bool insideBridge = false;
        for (int i = 0; !insideBridge && i < cloudBridges.size; ++i)
        {
          var cb = cloudBridges[i];
          var localPoint = cb.transform.InverseTransformPoint(game.Player.transform.position);

          // The test uses the bridge's local space. For example, with a bounds max y of 2, a local
          // y below 0.4 inside the bridge's x range counts as inside.
          if (localPoint.y < cb.Bounds.max.y + -1.6f && localPoint.x >= cb.Bounds.min.x && localPoint.x <= cb.Bounds.max.x)
          {
            insideBridge = true;
          }
        }
        if (insideBridge)
        {
          game.CurrentState = Game.State.FallingDown;
          yield break;
        }

        UpdatePlayer();
        UpdateCamera(false);
        timer -= Time.deltaTime;
        yield return null;
      }
      yield return EndGame(false);
    }
  }

  /// <summary>
  /// Decides between resurrecting and game over. Active boosts are sorted by descending game-over
  /// priority, and any of them may cancel the game over. If none cancels, a continue is offered at
  /// a price that doubles per hard-currency continue. For example, factor 0 gives 2 diamonds, 1
  /// gives 4, 2 gives 8, and 3 or more gives 16.
  /// </summary>
  public IEnumerator EndGame(bool repositionPlayer, EndGameWaiter endGameWaiter = null)
  {
    bool shouldCancel = false;
    bool continueClicked = false;
    game.Player.ActiveBoosts.Sort(delegate(BoostBehaviour a, BoostBehaviour b)
    {
      return b.OnGameOverPriority().CompareTo(a.OnGameOverPriority());
    });
    for (int i = 0; i < game.Player.ActiveBoosts.Count; ++i)
      game.Player.ActiveBoosts[i].OnGameOver(ref shouldCancel);

    ShieldBoost shield = game.Player.GetActiveBoost<ShieldBoost>();
    if (shield != null)
      shield.ShowVisuals(false);

    if (!shouldCancel)
    {
      ShopItem item = new ShopItem();
      item.Type = ShopItemType.LabelSplitter;
      item.DiamondPrice = 1;
      for (int i = 0; i < Mathf.Min(continuePriceFactor + 1, 4); ++i)
        item.DiamondPrice *= 2;

      Time.timeScale = 1.0f;
      bool finished = false;
      ContinueView.ContinueType continueTypeUsed = ContinueView.ContinueType.None;
      // The callback records the choice; only a hard-currency continue raises the price factor for
      // later deaths.
      game.GameMenu.OverlayViews.ShowView<ContinueView>().Show(delegate(ContinueView.ContinueType continueType)
      {
        continueTypeUsed = continueType;
        continueClicked = continueType != ContinueView.ContinueType.None;
        finished = true;
        if (continueType == ContinueView.ContinueType.HardCurrency)
          continuePriceFactor++;
      }, item);
      // An interstitial is requested right after the continue view opens.
      CytarenSdk.Instance.ShowInterstitial();

      // The camera keeps updating while the continue view waits for an answer.
      while (!finished)
      {
        UpdateCamera(false);
        yield return null;
      }

      if (continueClicked)
      {
        session.ContinuesUsed++;
        game.Director.Analytics.LogContinueUsed(continueTypeUsed);
        game.Director.GameEventManager.FireEvent(GameEventType.BuyContinue);
        shouldCancel = true;
      }
    }

    // Reached when a boost cancelled the game over or a continue was taken; the death type is
    // cleared and the state is re-entered as a resurrection.
    if (shouldCancel)
    {
      game.Session.ResetDeathType();
      ResurrectGame(repositionPlayer, continueClicked);
      // Shield visuals hidden above are shown again only when play resumes.
      if (shield != null)
        shield.ShowVisuals(true);
    }
    else
    {
      // The optional waiter delays game over until it returns true.
      if (endGameWaiter != null)
      {
        while (!endGameWaiter())
          yield return null;
      }

      // Clears the spawned level before game over: enemies explode and coins are picked up.
      RemoveCoinsAndEnemies();
      game.Director.GameEventManager.FireEvent(GameEventType.DieAt, session.SkateDistanceDisplayValue);
      game.CurrentState = Game.State.GameOver;
    }
  }

  /// <summary>
  /// Walks all spawned elements. An element can be both an enemy and a coin, and each matching cast
  /// is acted on.
  /// </summary>
  public void RemoveCoinsAndEnemies()
  {
    var elements = game.LevelSpawner.GameElementSpawner.SpawnedElements;
    for (int i = 0; i < elements.size; ++i)
    {
      var element = elements[i];
      var enemy = element as IEnemy;
      if (enemy != null)
        enemy.Explode();

      var coin = element as Coin;
      if (coin != null)
        coin.Pickup(false);
    }
  }

  void ResurrectGame(bool repositionPlayer, bool fromContinue)
  {
    // These flags make the next Playing state enable skip new-game setup and run Resurrecting
    // instead of intro and boost selection.
    isResurrecting = true;
    isResurrectingFromContinue = fromContinue;
    // Repositioning puts the player 1 unit above the last grounded point. It sets the camera
    // distance equal to the skate distance, so the gap check in IsPlayerDead starts from zero.
    if (repositionPlayer)
    {
      game.Player.transform.position = lastAlivePosition + new Vector3(0, 1, 0);
      game.Session.CameraDistance = game.Session.SkateDistance;
    }
    // The player comes back with exactly 1 hit point.
    game.Player.HitPoints = 1;
    game.CurrentState = Game.State.Playing;
  }

  /// <summary>
  /// Eases MovementMultiplier linearly from its current value to dest over duration. For example,
  /// from 0.05 to 3 over 1 second, it reaches 1.525 at 0.5 seconds. The clamp keeps the final frame
  /// exactly at dest before the routine ends.
  /// </summary>
  private IEnumerator SetMoveSpeed(float dest, float duration)
  {
    float source = game.MovementMultiplier;
    float timer = 0;
    while (true)
    {
      game.MovementMultiplier = Mathf.Lerp(source, dest, Mathf.Clamp01(timer / duration));
      if (timer <= duration)
      {
        timer += Time.deltaTime;
        yield return null;
      }
      else
        break;
    }
  }

  /// <summary>
  /// Starts super skate on the game fiber; it does not start when a single level is played directly
  /// unless force is set.
  /// </summary>
  private void StartSuperSkateMode(bool force = false)
  {
    if (Game.PlayThisLevel == null || force)
      gameLoop.Start(SuperSkateMode());
  }

  /// <summary>
  /// Super skate sequence. First the zoom-in holds the player still. Then camera and player rise
  /// 27.5 units into the super-skate level, followed by a 9.5-second flight steered by the jump
  /// button and a descent onto the landing level. OnExit callbacks undo spawner, hit, event and
  /// music changes if the fiber is cut short. On completion it jumps back to NormalMode(false).
  /// </summary>
  private IEnumerator SuperSkateMode()
  {
    game.LoadGameElementAtlasAccordingToTime();
    game.LevelSpawner.ModuleGameElementSpawner.MinMaxAdjust = new Vector2(0, 10);
    game.MusicPlayer.PlayMusic(game.Music.SuperSkate);
    game.Director.GameEventManager.FireEvent(GameEventType.ActivateSuperSkate);
    // Active Jet powerups are ended so they don't overlap with super skate.
    for (int i = 0; i < game.Player.ActivePowerups.Count; ++i)
    {
      var item = game.Player.ActivePowerups[i];
      if (item as Jet != null)
        item.End();
    }

    if (game.Player.IsPowerUpActive(PowerupType.Magnet))
      game.Director.GameEventManager.FireEvent(GameEventType.ActivateSuperSkateWhileMagnetIsActive);

    game.Player.trailEffect.gameObject.SetActive(false);

    // Re-fires every coin pickup as a super-skate coin pickup event while this mode runs.
    GameEventManager.EventHandler coinPickedUpEvent = delegate(GameEventManager manager, GameEventType gameEvent, int amount, bool isAbsolute, string data)
    {
      if (gameEvent == GameEventType.PickupCoin)
        manager.FireEvent(GameEventType.PickupCoinsWhileInSuperSkate);
    };
    game.Director.GameEventManager.OnEvent += coinPickedUpEvent;

    var hit = new GamePlayer.HitEventHandler(delegate(GamePlayer player, GamePlayer.HitInfo hitInfo)
    {
      // Hits do nothing while super skate is active.
      hitInfo.Damage = 0;
    });
    game.Player.StopGrinding();
    game.Player.GrindingDisabled = true;
    game.Player.SuperSkateModeActive = true;
    game.Player.OnHit += hit;
    yield return new Fibers.Fiber.OnExit(delegate()
    {
      game.LevelSpawner.ModuleGameElementSpawner.MinMaxAdjust = Vector2.zero;
      game.Player.OnHit -= hit;
      game.Director.GameEventManager.OnEvent -= coinPickedUpEvent;
      game.MusicPlayer.StartGame(game.Music);
      game.Player.GrindingDisabled = false;
      game.Player.SuperSkateModeActive = false;
    });

    game.Director.Sounds.characterSuperSkateActivated.Play();

    game.Player.StandingStillDisabled = true;

    bool flyUpFinished = false;

    float zoomInDuration = 0.4f;
    var superSkateView = game.GameMenu.OverlayViews.PushView<SuperSkateView>();
    superSkateView.Show();

    game.Player.animator.BeginSuperSkate(delegate()
    {
      return !flyUpFinished;
    }, superSkateView.TotalDuration + zoomInDuration);

    game.Director.ParticleEffects.enemiesPuff.Play(game.transform.position, true);
    game.Director.ParticleEffects.shockwave.Play(game.transform.position, true);

    yield return game.gameCamera.AnimateToCamera(game.gameCamera.SuperSkateView, AnimationCurve.EaseInOut(0, 0, 1, 1), zoomInDuration, game.Player.transform.position.y + 0.6f);

    // Cancel all kinetic energy
    game.MovementMultiplier = 0.05f;
    // During the zoom-in hold the player cannot sink below the height they had when it began.
    Vector3 pos = game.Player.transform.position;
    float minY = pos.y;

    // The hold lasts for the view's full duration plus the zoom duration again.
    float timer = superSkateView.TotalDuration + zoomInDuration;
    while (timer > 0.0f)
    {
      timer -= Time.deltaTime;
      UpdatePlayer();
      pos = game.Player.transform.position;
      pos.y = Mathf.Max(minY, pos.y);
      game.Player.transform.position = pos;
      UpdateCamera(false);
      yield return null;
    }
    game.MovementMultiplier = 1.0f;
    game.Player.ResetStumble();
    game.Player.trailEffect.TurnOn();
    // Offset by which the camera rises for the flight and later descends again.
    var moveOffset = new Vector3(0, 27.5f, 0);
    var targetPosition = game.gameCamera.transform.position + moveOffset;
    // Vertical band around the camera's y that the player is limited to during flight, from 1 unit
    // below to 1.9 units above.
    float min = -1.0f;
    float max = 1.9f;
    ParticleSystem speedStreaks = null;
    // Pauses and resumes the speed streaks with the game. It is only active after the streaks have
    // been spawned.
    Action<Game> handlePause = delegate(Game g)
    {
      if (speedStreaks != null)
      {
        if (g.Paused)
          speedStreaks.Pause();
        else
          speedStreaks.Play();
      }
    };
    game.PausedChanged += handlePause;
    // Leaving the state mid-flight still unhooks the handler and removes the streaks.
    yield return new Fibers.Fiber.OnExit(delegate()
    {
      game.PausedChanged -= handlePause;
      if (speedStreaks != null)
        game.Director.ParticleEffects.superSkateSpeedField.Despawn(speedStreaks);
    });
    // Runs the rise as parallel steps. The camera climbs over 1 second, and speed ramps to the
    // super-skate multiplier over the same second. At 0.5 seconds the camera switches to the
    // playing view, the super-skate level is pushed and the spawner is cleared near the target. At
    // 0.8 seconds speed streaks are attached 8 units ahead under the camera and grinding is
    // re-enabled.
    yield return FiberHelper.Compound(
      SuperSkateMoveCamera(moveOffset, 1.0f, AnimationCurve.EaseInOut(0, 0, 1, 1), false),
      FiberAnimations.TimedEvent(0.5f, delegate()
      {
        game.gameCamera.AnimateCamera(game.gameCamera.SuperSkatePlayingView, 0.5f);
      }),
      FiberAnimations.TimedEvent(0.5f, delegate()
      {
        game.LevelSpawner.PushLevel(game.Settings.SuperSkateLevel, 0);
        game.LevelSpawner.GameElementSpawner.Clear(targetPosition + new Vector3(3, min, 0));
        game.UpdateModulesFromCamera(game.gameCamera.camera, game.Player.transform.position.x, false);
      }),
      SetMoveSpeed(game.Settings.SuperSkateMultiplierSpeed, 1.0f),
      FiberAnimations.TimedEvent(0.8f, delegate()
      {
        speedStreaks = game.Director.ParticleEffects.superSkateSpeedField.Play(Vector3.zero);
        speedStreaks.transform.parent = game.gameCamera.transform;
        speedStreaks.transform.position = game.Player.transform.position + new Vector3(8, 0);
        game.Player.GrindingDisabled = false;

        if (game.Director.UserSettings.Characters.Current.Definition.Ability == SpecialAbility.SuperSkateMagnet)
        {
          // SuperSkateMagnet characters get a magnet with range 1.45 and doubled acceleration for
          // the flight.
          Magnet magnetPowerup = game.UsePowerup(game.Powerups.GetPowerupGUIDFromType(PowerupType.Magnet), game.Player) as Magnet;
          if (magnetPowerup != null)
          {
            magnetPowerup.Range = 1.45f;
            magnetPowerup.Acceleration *= 2.0f;
          }
        }       
      })
    );

    float superSkateDuration = 9.5f;

    // Gravity is off for the flight; vertical movement is computed directly in the loop below.
    game.Player.GravityMultiplier = 0;
    bool lastButtonDown = false;
    game.gameCamera.AnimateCamera(game.gameCamera.SuperSkatePlayingView, 1.0f);

    while(true)
    {
      // The limit band moves with the camera each frame, so the player stays inside the view.
      game.Player.Limits = new Vector2(game.gameCamera.transform.position.y + min, game.gameCamera.transform.position.y + max);
      game.Player.LimitsEnabled = true;

      if (game.Paused && !speedStreaks.isPaused)
        speedStreaks.Pause();
      else if (!game.Paused && speedStreaks.isPaused)
        speedStreaks.Play();

      InputDevice device = InputManager.ActiveDevice;
      // Mouse, space or the active input device's Action1 all count as holding the button.
      bool buttonDown = Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space) || device.Action1.IsPressed;
      Vector3 movement = game.Player.Movement;

      // On a press edge, vertical speed jumps to at least SuperSkateImpulse, so a new tap responds
      // at once even when falling.
      if (buttonDown != lastButtonDown)
      {
        lastButtonDown = buttonDown;
        if (buttonDown)
          movement.y = Mathf.Max(movement.y, game.Settings.SuperSkateImpulse);
      }

      // Holding the button adds upward force per second up to SuperSkateMaximumForce. Releasing it
      // adds SuperSkateGravity and never lets the value drop below SuperSkateMaximumGravity. For
      // example, with a gravity of -30 and a floor of -8, the player reaches the floor after about
      // 0.27 seconds when starting from 0.
      if (buttonDown)
      {
        movement.y += game.Settings.SuperSkateUpwardsForce * Time.deltaTime;
        if (movement.y > game.Settings.SuperSkateMaximumForce)
          movement.y = game.Settings.SuperSkateMaximumForce;
      }
      else
      {
        movement.y += game.Settings.SuperSkateGravity * Time.deltaTime;
        if (movement.y < game.Settings.SuperSkateMaximumGravity)
          movement.y = game.Settings.SuperSkateMaximumGravity;
      }

      game.Player.Movement = movement;
      UpdatePlayer();
      UpdateCamera(false);
      // The flight lasts 9.5 seconds of scaled time.
      superSkateDuration -= Time.deltaTime;
      if (superSkateDuration >= 0)
        yield return null;
      else
        break;
    }

    // End
    bool hasLanded = false;
    game.Player.animator.EndSuperSkate(delegate()
    {
      return !hasLanded;
    });

    game.Player.StopGrinding();
    // Landing clear point: the camera position before the rise, shifted 6 units back.
    var endPosition = game.gameCamera.transform.position - moveOffset + new Vector3(-6, 0, 0);
    game.Director.ParticleEffects.superSkateSpeedField.Despawn(speedStreaks);
    game.Player.trailEffect.TurnOff();
    game.gameCamera.AnimateCamera(game.gameCamera.SuperSkateFallDownView, 0.5f);
    // The descent uses the settings' landing curve and moves the player toward a point above the
    // camera. At 0.75 seconds the word is cleared, the super-skate level is popped and the landing
    // level is spawned. Speed returns to 1 over 1 second.
    yield return FiberHelper.Compound(
      SuperSkateMoveCamera(-moveOffset, 1.0f, game.Settings.SuperSkateLandCurve, true),
      FiberAnimations.TimedEvent(0.75f, delegate()
      {
        game.Session.SuperSkate.SetWord(null);
        game.LevelSpawner.PopLevel();
        game.LevelSpawner.GameElementSpawner.Clear(endPosition);
        game.LevelSpawner.PushLevel(game.Settings.SuperSkateLandingLevel, 6);
        game.LevelSpawner.Update(game.gameCamera.camera, game.Player.transform.position.x);
        game.gameCamera.AnimateToNormal(1.5f);
      }),
      SetMoveSpeed(1.0f, 1.0f)
    );
    game.Player.Movement = new Vector3(0, -10, 0);
    hasLanded = true;
    game.MovementMultiplier = 1.0f;

    var stats = game.Director.UserSettings.Stats;
    stats.TotalSuperSkateTimes++;

    // The next word depends on how many times super skate has been activated.
    game.Session.SuperSkate.SetWord(game.Director.SuperSkateDatabase.GetNextWord(game.Session.SuperSkate.ActivatedCounter, game));

    if (game.IsSpecialAbilityActive(SpecialAbility.FrequentFlyer))
      session.SuperSkate.CollectLetter();

    // Removed here for the normal ending; the OnExit callback removes it again, which is a no-op
    // for a delegate already removed.
    game.PausedChanged -= handlePause;

    game.Player.StandingStillDisabled = false;
    // Goto replaces this routine with NormalMode(false), skipping the chopper reveal and boost
    // selection.
    yield return new Fibers.Fiber.Goto(NormalMode(false));
  }

  /// <summary>
  /// Moves the camera vertically from its start toward start plus moveOffset along the curve.
  /// Camera x keeps following the player through UpdateCamera. The player keeps its offset from the
  /// camera, or with movePlayerToTop lerps toward a point 2 units above the camera's start. Player
  /// x and z are never changed, and the loop runs one more frame at progress 1.
  /// </summary>
  private IEnumerator SuperSkateMoveCamera(Vector3 moveOffset, float duration, AnimationCurve curve, bool movePlayerToTop)
  {
    var sourcePosition = game.gameCamera.transform.position;
    var destPosition = game.gameCamera.transform.position + moveOffset;
    var offset = game.Player.transform.position - sourcePosition;
    var top = sourcePosition + new Vector3(0, 2, 0);
    top.x = game.Player.transform.position.x;
    top.z = game.Player.transform.position.z;
    var topOffset = top - sourcePosition;

    var timer = 0.0f;
    while (true)
    {
      float progress = curve.Evaluate(Mathf.Clamp01(timer / duration));
      UpdatePlayer();
      UpdateCamera(false);

      sourcePosition.x = game.gameCamera.transform.position.x;
      destPosition.x = sourcePosition.x;
      game.gameCamera.transform.position = Vector3.Lerp(sourcePosition, destPosition, progress);

      var playerPos = game.Player.transform.position;
      playerPos = game.gameCamera.transform.position + (movePlayerToTop ? Vector3.Lerp(offset, topOffset, progress) : offset);
      playerPos.x = game.Player.transform.position.x;
      playerPos.z = game.Player.transform.position.z;
      game.Player.transform.position = playerPos;
      game.Player.SetPosition(game.Player.transform.position);

      if (timer <= duration)
      {
        timer += Time.deltaTime;
        yield return null;
      }
      else
        break;
    }
  }

  /// <summary>
  /// Camera y eases at 2 per second of delta time, then modules are spawned or removed around the
  /// player's x.
  /// </summary>
  public void UpdateCamera(bool adjustForAnchorpointDifference)
  {
    MoveCamera(2 * Time.deltaTime, adjustForAnchorpointDifference);
    game.UpdateModulesFromCamera(game.gameCamera.camera, game.Player.transform.position.x, adjustForAnchorpointDifference);
  }

  /// <summary>
  /// Normally a press jumps. With HoverJump, once a double jump is active, holding the button keeps
  /// the player at least at the hover minimum velocity; a press before that jumps as usual. Input
  /// is ignored when controls are disabled or a UI element took the press.
  /// </summary>
  private void UpdateControls()
  {
    if (game.ControlsEnabled && !uiWasPressed)
    {
      if (!game.IsSpecialAbilityActive(SpecialAbility.HoverJump))
      {
        if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
          game.Player.Jump();
      }
      else
      {
        // Hover min vel
        if (game.Player.DoubleJump)
        {
          if (Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space))          
            game.Player.SetMinimumVelocity(game.Settings.HoverJumpMinimumVelocity);
        }
        else if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
            game.Player.Jump();
      }
    }
    uiWasPressed = false;
  }

  /// <summary>
  /// Advances the player and session one frame, then turns distance and score changes into game
  /// events. The camera distance grows at nominal speed unless the player stands still, while the
  /// skate distance follows the player's real velocity. The gap between them drives catch-up speed
  /// and death.
  /// </summary>
  void UpdatePlayer()
  {
    game.Player.UpdatePlayer();
    game.Session.Update(game.Settings);

    if (game.Player.IsGrinding)
    {
      float multiScore = 1;
      if (game.Director.UserSettings.Characters.Current.Definition.Ability == SpecialAbility.GrindBonusExtra)
        multiScore = game.Settings.GrindBonusAbilityMultiplier;

      // Grind score scales with delta time. For example, 100 per second at 0.02 seconds with
      // multiplier 1 gives 2 points this frame.
      game.Session.GiveGrind(
        game.Settings.GrindScorePerSecond * Time.deltaTime * multiScore, 
        game.Settings.GrindBonusPctPerSecond);
    }

    if (!game.Player.StandingStill)
      game.Session.UpdateCameraDistance(game.Settings.SkateSpeed * game.MovementMultiplier * Time.deltaTime);
    // Events fire only when the displayed distance changes, with the difference between the old
    // and new values.
    var skateDistance = game.Session.SkateDistanceDisplayValue;
    game.Session.UpdateSkateDistance(game.Player.Velocity.x);
    var newSkateDistance = game.Session.SkateDistanceDisplayValue;

    if (skateDistance != newSkateDistance)
    {
      var diff = newSkateDistance - skateDistance;
      game.Director.GameEventManager.FireEvent(GameEventType.MeterSkated, diff);

      for (int i = 0; i < game.Player.ActivePowerups.Count; ++i)
        game.Player.ActivePowerups[i].SkateDistanceChanged(diff);

      // Distance without grinding accumulates; while grinding it is reset to 0 with the absolute
      // flag, and grind meters receive the difference.
      game.Director.GameEventManager.FireEvent(GameEventType.SkateMetersWithoutGrinding, diff);
      if (game.Player.IsGrinding)
      {
        game.Director.GameEventManager.FireEvent(GameEventType.SkateMetersWithoutGrinding, 0, true);
        game.Director.GameEventManager.FireEvent(GameEventType.GrindMeters, diff);
      }
      // As long as no coin streak has been missed, the total displayed distance is reported as an
      // absolute value.
      if (game.Session.CoinStreaksMissed == 0)
        game.Director.GameEventManager.FireEvent(GameEventType.CollectEveryCoinForDistance, newSkateDistance, true);
    }

    int currScore = game.Session.ScoreDisplayValue;
    if (currScore != lastScore)
    {
      var diff = currScore - lastScore;
      lastScore = currScore;
      game.Director.GameEventManager.FireEvent(GameEventType.GetScore, currScore, true);
      
      {
        // Score without powerups gains the difference only when no powerup other than Cloud is
        // active; any other powerup resets it to 0.
        if (game.Player.ActivePowerups.Count > 0)
        {
          bool anyButCloud = false;
          for (int i = 0; i < game.Player.ActivePowerups.Count; ++i)
          {
            if (game.Player.ActivePowerups[i].powerupType != PowerupType.Cloud)
              anyButCloud = true;
          }
          if (anyButCloud)
            game.Director.GameEventManager.FireEvent(GameEventType.GetScoreWithoutPower, 0, true);
          else
            game.Director.GameEventManager.FireEvent(GameEventType.GetScoreWithoutPower, diff);
        }
        else
          game.Director.GameEventManager.FireEvent(GameEventType.GetScoreWithoutPower, diff);
      }
    }
  }

  /// <summary>
  /// Compares the player's y against the level spawner's BottomAnchor; any position below it counts
  /// as falling out of the level.
  /// </summary>
  private bool HasPlayerFallen
  {
    get
    {
      return game.Player.transform.position.y < game.LevelSpawner.BottomAnchor;
    }
  }
}
