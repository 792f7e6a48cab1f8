/*
 * Raises PlayClicked when Play is called, if anything has subscribed; Initialize ignores the game.
 */
using UnityEngine;

public class PlayButton : MonoBehaviour
{
	public event System.Action PlayClicked;
	
	public void Initialize( Game game )
	{
	
	}
	
	public void Play()
	{
		if ( PlayClicked != null )
		{
			PlayClicked();
		}
	}
}
