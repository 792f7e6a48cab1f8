using UnityEngine;

public class ChangeAnchorPos : MonoBehaviour {

	RectTransform rect;
	MoreGames MG;

	void Start () {
		rect = GetComponent<RectTransform>();
		MG = GetComponent<MoreGames>();
		// This fixed offset is applied once, at Start.
		rect.anchoredPosition = new Vector2(-310,-335);
	}
	
	void Update () {
	
	}
}
