using System;
using UnityEngine;

/// <summary>
/// The first run of a new profile. The tutorial levels are fed after the modules already spawned,
/// and a fall, a hit or being left behind puts the player back on the last ground instead of
/// ending the run. It is done once the player has left the last tutorial module, and End switches
/// it off for good.
/// </summary>
public class GameTutorial
{
    private Game game;
    private Level[] levels;
    private int pushedLevels;
    private bool enteredTutorial;

    public void Start(Game game)
    {
        this.game = game;
        this.levels = game.Settings.TutorialLevels;
        // Pushed from the last, so that the first tutorial level is fed first; each is popped once
        // it has fed one pass of its pools.
        for (int i = this.levels.Length - 1; i >= 0; --i)
        {
            int count = this.levels[i].ModulesPerPass;
            if (count > 0)
            {
                game.LevelSpawner.PushLevel(this.levels[i], count);
                this.pushedLevels++;
            }
        }
    }

    /// <summary>
    /// Called every frame after the player moved; true once the tutorial is done.
    /// </summary>
    public bool Run()
    {
        if (this.pushedLevels == 0)
        {
            return true;
        }

        GamePlayer player = this.game.Player;
        GameSession session = this.game.Session;
        if (player.IsDead || player._transform.position.y < this.game.LevelSpawner.BottomAnchor || session.CameraDistance - session.SkateDistance > 3f)
        {
            session.ResetDeathType();
            player.HitPoints = 1;
            player.SetPosition(player.LastGroundedPosition + Vector3.up);
            session.CameraDistance = session.SkateDistance;
        }

        // Tutorial modules are told apart by ID, so the modules of the playing level that come
        // before them must not share their IDs.
        Module module = this.game.LevelSpawner.GameElementSpawner.CurrentModule;
        if (module != null && this.IsTutorialModule(module.ID))
        {
            this.enteredTutorial = true;
        }
        else if (this.enteredTutorial && Array.IndexOf(this.levels, this.game.LevelSpawner.LevelModuleSpawner.Level) < 0)
        {
            return true;
        }
        return false;
    }

    public void End()
    {
        this.game.Director.UserSettings.TutorialActive = false;
        this.game.SaveUserSettings();
    }

    private bool IsTutorialModule(string moduleID)
    {
        for (int i = 0; i < this.levels.Length; ++i)
        {
            if (this.levels[i].IsModuleInLevel(moduleID))
            {
                return true;
            }
        }
        return false;
    }
}
