using UnityEngine;

/// <summary>
/// Message with up to two buttons; any of them, or close, ends it. Several copies may be shown at
/// once (GameMenu clones it).
/// </summary>
public class MessageBoxView : View, IGameView 
{
	public UILabel messageLabel;
	public UILabel button0TextLabel;
	public UILabel button1TextLabel;
	public GameObject button0;
	public GameObject button1;
	bool finished;
	
	void Button0Clicked( UIEvent e )
	{
		finished = true;
	}
	
	void Button1Clicked( UIEvent e )
	{
		finished = true;
	}
	
	void CloseClicked( UIEvent e )
	{
		finished = true;
	}
	
	public void Initialize( GameMenu gameMenu )
	{
	}

	/// <summary>
	/// Null or empty button text hides that button.
	/// </summary>
	public void ShowMessage( string message, string button0Text, string button1Text = null )
	{
		messageLabel.text = message;
		SetButton( button0, button0TextLabel, button0Text );
		SetButton( button1, button1TextLabel, button1Text );
		finished = false;
		ControllerInputManager.Instance.RefreshGroups();
	}
	
	void SetButton( GameObject button, UILabel label, string text )
	{
		button.SetActive( !string.IsNullOrEmpty( text ) );
		if ( !string.IsNullOrEmpty( text ) )
		{
			label.text = text;
		}
	}
	
	public bool Finished { get { return finished; } }
}
