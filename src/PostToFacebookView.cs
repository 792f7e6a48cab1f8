/*
 * A message dialog that reports how it was closed. ExitCode is -1 while open, 0 after the optional
 * button and 1 after close, and only the first click counts. ShowMessage resets it to -1, hides
 * the button when its text is null or empty, and refreshes the controller input groups.
 */
using UnityEngine;

public class PostToFacebookView : View, IGameView 
{
	public UILabel messageLabel;
	public UILabel button0TextLabel;
	public GameObject button0;
	int exit = -1;
	
	void Button0Clicked( UIEvent e )
	{
		if ( exit == -1 )
		{
			exit = 0;
		}
	}
	
	void CloseClicked( UIEvent e )
	{
		if ( exit == -1 )
		{
			exit = 1;
		}
	}
	
	public void Initialize( GameMenu gameMenu )
	{
	}

	public void ShowMessage( string message, string button0Text )
	{
		messageLabel.text = message;
		button0.SetActive( !string.IsNullOrEmpty( button0Text ) );
		if ( !string.IsNullOrEmpty( button0Text ) )
		{
			button0TextLabel.text = button0Text;
		}
		exit = -1;
		ControllerInputManager.Instance.RefreshGroups();
	}
	
	public int ExitCode { get { return exit; } }
	public bool Finished { get { return exit != -1; } }
}
