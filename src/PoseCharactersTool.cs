/*
 * Shows one character posed with a board for previewing. Awake loads all skins and their
 * skateboard animations, then selects the first character and the first board through the
 * properties. Setting CurrentCharacter hides and unparents the old model, has the skinner build
 * the new skin and any board, restarts the MainMenuIdle animation and picks the character's last
 * outfit. Setting CurrentBoard builds or removes the board and restarts the idle animation.
 * Assigning the value already held does nothing.
 */
using UnityEngine;

public class PoseCharactersTool : MonoBehaviour
{
	public CharacterDatabase characterDatabase;
	public BoardDatabase boardDatabase;
	public GamePlayerSkinner skinner;
	
	BoardDefinition currentBoard;
	CharacterDefinition currentCharacter;
	CharacterDefinition.Outfit currentOutfit;
	
	void Awake()
	{
		characterDatabase.LoadSkins();
		for ( int i = 0; i < characterDatabase.entities.Count; i++ )
		{
			characterDatabase.entities[ i ].SkinModel.LoadAnimations( "Skateboard" );
		}
		// The character is set before the board, so the character setter skips the board and the
		// board setter then attaches it.
		CurrentCharacter = characterDatabase.entities[ 0 ];
		CurrentBoard = boardDatabase.entities[ 0 ];
	}
	
	public BoardDefinition CurrentBoard
	{
		get
		{
			return currentBoard;
		}
		set
		{
			if ( currentBoard != value )
			{
				currentBoard = value;
				
				// With no character there is no model to attach to, so the board is only stored
				// and the character setter applies it later.
				if ( currentCharacter != null )
				{
					if ( currentBoard != null )
					{
						skinner.CreateBoard( currentBoard );
					}
					else
					{
						skinner.RemoveBoard();
					}

					currentCharacter.SkinModel.animationPlayer.UnloadGameAnimations();
					currentCharacter.SkinModel.animationPlayer.LoadGameAnimations();
					currentCharacter.SkinModel.animationPlayer.Play( currentCharacter.SkinModel.animationPlayer.GetAnimation( "MainMenuIdle" ), false, 0.0f, false );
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
			if ( currentCharacter != value )
			{
				if ( currentCharacter != null )
				{
					currentCharacter.SkinModel.gameObject.SetActive( false );
					currentCharacter.SkinModel.transform.parent = null;
				}

				currentCharacter = value;

				if ( currentCharacter != null )
				{
					skinner.CreateSkin( currentCharacter );
					currentCharacter.SkinModel.Shadow.gameObject.SetActive( false );
					
					if ( currentBoard != null )
					{
						skinner.CreateBoard( currentBoard );
					}
					
					currentCharacter.SkinModel.animationPlayer.UnloadGameAnimations();
					currentCharacter.SkinModel.animationPlayer.LoadGameAnimations();
					currentCharacter.SkinModel.animationPlayer.Play( currentCharacter.SkinModel.animationPlayer.GetAnimation( "MainMenuIdle" ), false, 0.0f, false );
					
					// Selects the last outfit in the list; an empty Outfits list gives index -1
					// and throws.
					this.CurrentOutfit = currentCharacter.Outfits[ currentCharacter.Outfits.Count - 1 ];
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
			// Ignored while no character is selected, so an outfit is only stored when it can be
			// applied at once.
			if ( currentOutfit != value && currentCharacter != null )
			{
				currentOutfit = value;

				currentCharacter.SkinModel.ApplyOutfit( currentOutfit );
			}
		}
	}
}
