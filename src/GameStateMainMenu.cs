/*
 * Keeps one lazily created menu character per character definition, stored in an array with the
 * same indices as the definitions list, and tracks which index is in focus. Move and
 * FocusCharacter change that index, pass an owned selection to the user settings, then either
 * animate the carousel on a manual fiber or snap every character into place. Logic steps that
 * fiber and every active character once per frame while the state runs. Initialize must run before
 * any other member, since it creates the list and array the rest index into.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using UnityEngine;

/// <summary>
/// The main menu in the start environment: a carousel of every character, the one in focus with
/// its neighbours beside it, under the main menu view. An owned character in focus is the one that
/// plays.
/// </summary>
public class GameStateMainMenu : GameState
{
    private const float MoveDuration = 0.8f;

    private List<CharacterDefinition> definitions;
    /// <summary>
    /// Null until GetCharacter first needs that index. Characters that leave the stage are only
    /// deactivated and kept for reuse.
    /// </summary>
    private MainMenuCharacter[] characters;
    /// <summary>
    /// May point at a character the player does not own. SelectionChanged only makes owned
    /// characters current.
    /// </summary>
    private int selected;
    private Vector3 gameCameraStartPosition;
    /// <summary>
    /// Only Logic steps this fiber. PlaceCharacters terminates it so that a snap placement is not
    /// overridden by an unfinished move.
    /// </summary>
    private Fiber moveFiber = new Fiber(FiberBucket.Manual);

    public event Action CharactersUpdated;

    public MainMenuCharacter ActiveCharacter
    {
        get { return GetCharacter(this.selected); }
    }

    public CharacterDefinition SelectedCharacter
    {
        get { return this.definitions[this.selected]; }
    }

    public void EnsureGameAnimationsLoadedForActiveCharacter()
    {
        ActiveCharacter.skinner.skin.animationPlayer.LoadGameAnimations();
    }

    /// <summary>
    /// Puts the character straight into focus, with its neighbours beside it.
    /// </summary>
    public void FocusCharacter(CharacterDefinition character)
    {
        this.selected = this.definitions.IndexOf(character);
        SelectionChanged();
        PlaceCharacters();
    }

    public void HideAllCharacters()
    {
        foreach (MainMenuCharacter character in this.characters)
        {
            if (character != null)
            {
                character.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Turns the carousel one step: previous brings the left neighbour into focus, otherwise the
    /// right one. Characters leave on the side the carousel turns to and come in from the other.
    /// </summary>
    public void Move(bool previous)
    {
        // With one character, Wrap gives back the same index. With none, its modulo would divide
        // by zero.
        if (this.definitions.Count < 2)
        {
            return;
        }
        // With 5 characters and index 0 in focus, previous gives Wrap(-1) = 4 and next gives
        // Wrap(1) = 1.
        this.selected = Wrap(this.selected + (previous ? -1 : 1));
        SelectionChanged();

        GameStartEnvironment environment = game.StartEnvironment;
        Vector3 left = environment.locationPrev.GetPosition(false);
        Vector3 right = environment.locationNext.GetPosition(true);
        List<IEnumerator> moves = new List<IEnumerator>();
        for (int i = 0; i < this.definitions.Count; i++)
        {
            MainMenuCharacterLocation location = GetLocation(i);
            // Read before GetCharacter can create the character. A new character starts inactive,
            // so it counts as off stage and enters from the edge location.
            bool onStage = this.characters[i] != null && this.characters[i].gameObject.activeSelf;
            if (location != null)
            {
                MainMenuCharacter character = GetCharacter(i);
                character.IsInFocus = i == this.selected;
                Vector3 source = onStage ? character.transform.position : (previous ? left : right);
                moves.Add(character.Move(source, location.transform.position, MoveDuration, character.IsInFocus, false, false));
            }
            else if (onStage)
            {
                this.characters[i].IsInFocus = false;
                moves.Add(this.characters[i].Move(this.characters[i].transform.position, previous ? right : left, MoveDuration, false, true, false));
            }
        }
        // Compound runs all the moves together, and they advance only as Logic steps moveFiber.
        this.moveFiber.Start(FiberHelper.Compound(moves.ToArray()));
    }

    public void UpdateCharacterBoards()
    {
        foreach (MainMenuCharacter character in this.characters)
        {
            if (character != null)
            {
                character.UpdateBoard(game.Director.UserSettings.Boards.Current.Definition);
            }
        }
    }

    protected override void Initialize(Game game)
    {
        this.definitions = game.Director.characterDatabase.entities;
        this.characters = new MainMenuCharacter[this.definitions.Count];
        // When the current character's definition is not in the database, IndexOf returns -1 and
        // the first character is used.
        this.selected = Mathf.Max(0, this.definitions.IndexOf(game.Director.UserSettings.Characters.Current.Definition));
        // Recorded once at setup so OnEnabled can return the camera to this position after every
        // run.
        this.gameCameraStartPosition = game.gameCamera.transform.position;
    }

    protected override void OnEnabled()
    {
        // A run starts its camera blend from where the game camera stands, so it goes back to
        // where the start put it.
        game.gameCamera.transform.position = this.gameCameraStartPosition;
        game.gameCamera.SetEnabled(false);
        GameStartEnvironment environment = game.StartEnvironment;
        environment.camera.enabled = true;
        environment.FadeToCamera(environment.IdleCamera);
        environment.BackInMainMenu();

        // A run borrows the skin of the character it plays; it goes back under its menu character.
        foreach (MainMenuCharacter character in this.characters)
        {
            // A character's shared skin can be left under another pivot by
            // GamePlayerSkinner.CreateSkin. Only those skins are reattached.
            if (character != null && character.skinner.skin.transform.parent != character.skinner.pivot)
            {
                character.ReattachSkin();
            }
        }
        // Snaps every character into place and cancels any carousel move left over from a previous
        // visit.
        PlaceCharacters();

        game.GameMenu.MainViews.ShowView<MainMenuView>().InvokeMainMenuEnter();

        game.Director.Initialize();
        // The daily bonus view is pushed only when MarkLogin returns true.
        if (game.Director.DailyLoginManager.MarkLogin())
        {
            game.GameMenu.OverlayViews.PushView<DailyLoginBonusView>().Show(game.Director.ConfigurationManager.Config.DailyLoginBonus);
        }
    }

    protected override void OnDisabled()
    {
        this.moveFiber.Terminate();
        game.GameMenu.GetView<MainMenuView>().InvokeMainMenuExit();
    }

    protected override IEnumerator Logic()
    {
        while (true)
        {
            // The move fiber is stepped before the characters, so each character steps from its
            // position for this frame.
            this.moveFiber.Step();
            foreach (MainMenuCharacter character in this.characters)
            {
                if (character != null && character.gameObject.activeSelf)
                {
                    character.Step();
                }
            }
            yield return null;
        }
    }

    private MainMenuCharacter GetCharacter(int index)
    {
        if (this.characters[index] == null)
        {
            // The character is initialized with its definition, whether it is in focus, and the
            // current board. It stays inactive until PlaceCharacters or a move shows it.
            GameObject instance = (GameObject)UnityEngine.Object.Instantiate(game.Director.mainMenuCharacterPrefab);
            MainMenuCharacter character = instance.GetComponent<MainMenuCharacter>();
            character.Initialize(this.definitions[index], index == this.selected);
            character.UpdateBoard(game.Director.UserSettings.Boards.Current.Definition);
            instance.SetActive(false);
            this.characters[index] = character;
        }
        return this.characters[index];
    }

    /// <summary>
    /// Where the character stands in the carousel, or null when it is off stage. With two
    /// characters the other one stands on the right.
    /// </summary>
    private MainMenuCharacterLocation GetLocation(int index)
    {
        // With 5 characters and index 0 in focus, index 1 is next, index 4 is previous, and
        // indices 2 and 3 get null.
        if (index == this.selected)
        {
            return game.StartEnvironment.locationFocus;
        }
        else if (index == Wrap(this.selected + 1))
        {
            return game.StartEnvironment.locationNext;
        }
        else if (index == Wrap(this.selected - 1))
        {
            return game.StartEnvironment.locationPrev;
        }
        return null;
    }

    private void PlaceCharacters()
    {
        this.moveFiber.Terminate();
        for (int i = 0; i < this.definitions.Count; i++)
        {
            MainMenuCharacterLocation location = GetLocation(i);
            if (location != null)
            {
                MainMenuCharacter character = GetCharacter(i);
                character.gameObject.SetActive(true);
                character.transform.position = location.transform.position;
                character.transform.rotation = Quaternion.identity;
                character.IsInFocus = i == this.selected;
                character.Repositioned();
            }
            else if (this.characters[i] != null)
            {
                this.characters[i].gameObject.SetActive(false);
            }
        }
        // Raised only after snap placement. Move does not raise it.
        if (CharactersUpdated != null)
        {
            CharactersUpdated();
        }
    }

    private void SelectionChanged()
    {
        // Returns null for an unowned character, so browsing onto one keeps the previous current
        // character. Settings are saved only when the current character actually changes.
        Character owned = game.Director.UserSettings.Characters.GetEntityFromDefinition(SelectedCharacter);
        if (owned != null && owned != game.Director.UserSettings.Characters.Current)
        {
            game.Director.UserSettings.Characters.Current = owned;
            game.SaveUserSettings();
        }
    }

    private int Wrap(int index)
    {
        // Adding Count keeps an index of -1 from going negative. With 3 characters, Wrap(-1) = 2
        // and Wrap(3) = 0. Indices below -Count are not handled.
        return (index + this.definitions.Count) % this.definitions.Count;
    }
}
