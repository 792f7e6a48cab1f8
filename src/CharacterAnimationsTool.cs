/*
 * Preview harness that shows one character with a board and lets the current character, board and
 * outfit be switched through properties. Awake loads every skin and hides them, the skinner and
 * the first camera from the hierarchy and from saving. It then loads the Skateboard animations for
 * each character and selects the last character and the first board. Each property setter acts
 * only on an actual change. The board and character setters rebuild the board through the skinner
 * and call ReloadAnimations, which swaps the game animations and keeps the clip that was playing.
 */
using System.Collections.Generic;

public class CharacterAnimationsTool : UnityEngine.MonoBehaviour
{
    public CharacterDatabase characterDatabase;
    public BoardDatabase boardDatabase;
    public GamePlayerSkinner skinner;

    private BoardDefinition currentBoard;
    private CharacterDefinition currentCharacter;
    private CharacterDefinition.Outfit currentOutfit;

    public BoardDefinition CurrentBoard
    {
        get
        {
            return currentBoard;
        }
        set
        {
            // A board set before any character exists is only stored; the character setter applies
            // it later.
            if (currentBoard != value)
            {  
                currentBoard = value;
                
                // Reload board animations.
                if (currentCharacter != null)
                {
                    if (currentBoard != null)
                        skinner.CreateBoard(currentBoard);
                    else
                        skinner.RemoveBoard();

                    ReloadAnimations();                
                }
            }
        }
    }

    public CharacterDefinition CurrentCharacter
    {
        get
        {
            return currentCharacter;
        }
        set
        {
            if (currentCharacter != value)
            {        
                // Deactivate previous character.
                if (currentCharacter != null)
                {
                    // The previous skin is hidden and detached from its parent, not destroyed.
                    currentCharacter.SkinModel.gameObject.SetActive(false);
                    currentCharacter.SkinModel.transform.parent = null;
                }
                
                currentCharacter = value;
                
                if (currentCharacter != null)
                {
                    skinner.CreateSkin(currentCharacter);
                    currentCharacter.SkinModel.Shadow.gameObject.SetActive(false);

                    if (currentBoard != null)
                        skinner.CreateBoard(currentBoard);

                    ReloadAnimations();

                    // Selects the last outfit in the list; the CurrentOutfit setter applies it to
                    // the skin model.
                    CurrentOutfit = currentCharacter.Outfits[currentCharacter.Outfits.Count - 1];
                }
            }
        }
    }

    public CharacterDefinition.Outfit CurrentOutfit
    {
        get
        {
            return currentOutfit;
        }
        set
        {
            if (currentOutfit != value && currentCharacter != null)
            {
                currentOutfit = value;

                currentCharacter.SkinModel.ApplyOutfit(currentOutfit);
            }
        }
    }
    
    private int frameCounter;

	private void Awake()
    {
        characterDatabase.LoadSkins();

        // Hide everything for now.
        foreach (KeyValuePair<CharacterDefinition, GamePlayerSkin> entry in characterDatabase.Skins)
        {
            SetHideFlags(entry.Value.transform, UnityEngine.HideFlags.HideInHierarchy | UnityEngine.HideFlags.DontSaveInEditor | UnityEngine.HideFlags.NotEditable);
        }
        SetHideFlags(skinner.transform, UnityEngine.HideFlags.HideInHierarchy | UnityEngine.HideFlags.DontSaveInEditor | UnityEngine.HideFlags.NotEditable);
        SetHideFlags(UnityEngine.Camera.allCameras[0].transform, UnityEngine.HideFlags.HideInHierarchy | UnityEngine.HideFlags.DontSaveInEditor | UnityEngine.HideFlags.NotEditable);

        for (int i = 0; i < characterDatabase.entities.Count; i++)
        {
            characterDatabase.entities[i].SkinModel.LoadAnimations("Skateboard");
        }

        // The character is set first while the board is still null, so the board is created by the
        // CurrentBoard setter on the next line, which reloads the animations a second time.
        CurrentCharacter = characterDatabase.entities[characterDatabase.entities.Count - 1];
        CurrentBoard = boardDatabase.entities[0];
    }
    
    private BoardDefinition FindBoardDefinitionWithClass(BoardDefinition.BoardClass boardClass)
    {
        for (int i = 0; i < boardDatabase.entities.Count; i++)
        {
            if (boardDatabase.entities[i].boardClass == boardClass)
                return boardDatabase.entities[i];
        }

        return null;
    }
    
    public void ReloadAnimations()
    {
        // Remembers the playing clip's name so the same clip resumes after the reload; with
        // nothing playing it falls back to MainMenuIdle.
        string currentAnimationName = currentCharacter.SkinModel.animationPlayer.CurrentAnimation != null ? currentCharacter.SkinModel.animationPlayer.CurrentAnimation.name : null;

        currentCharacter.SkinModel.animationPlayer.UnloadGameAnimations();
        currentCharacter.SkinModel.animationPlayer.LoadGameAnimations();

        currentCharacter.SkinModel.animationPlayer.Play(currentCharacter.SkinModel.animationPlayer.GetAnimation(currentAnimationName ?? "MainMenuIdle"), false, 0f, false);
    }

    public void ReloadSkin()
    {
        BoardDefinition previousBoard = currentBoard;

        // Switches to a board of the other class and back, so the CurrentBoard setter, which acts
        // only on change, runs twice and rebuilds the board and animations. Example: on a
        // Skateboard it moves to the first Scooter, then back; if no Scooter exists, the first
        // step removes the board.
        CurrentBoard = FindBoardDefinitionWithClass(currentBoard.boardClass == BoardDefinition.BoardClass.Skateboard ? BoardDefinition.BoardClass.Scooter : BoardDefinition.BoardClass.Skateboard);
        CurrentBoard = previousBoard;
    }

    public void SetHideFlags(UnityEngine.Transform p, UnityEngine.HideFlags flags)
    {
        p.hideFlags = flags;
        p.gameObject.hideFlags = flags;

        // Enumerating a Transform yields its direct children, so the recursion covers the whole
        // subtree.
        foreach (UnityEngine.Transform i in p)
        {
            SetHideFlags(i, flags);
        }
    }
}
