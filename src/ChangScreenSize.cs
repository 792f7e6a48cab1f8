/*
 * Sets a full-screen resolution from isHorizontal: true requests 720 by 1280, false requests 1280
 * by 720.
 */
using UnityEngine;

public class ChangScreenSize : MonoBehaviour {

	public bool isHorizontal;

	void Start () {
	
	}

	void Update () {
	
	}

	public void ScreenChange()
	{
		if (isHorizontal) {
			Screen.SetResolution (720,1280,true);
			Debug.Log("IsHorizontal");
		}
		else 
		{
			Screen.SetResolution (1280,720,true); 
			Debug.Log("IsVertical");
		}
	}
}
