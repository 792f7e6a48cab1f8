/*
 * On start, moves this object's RectTransform anchor to the fixed offset (-310, -335).
 */
using UnityEngine;

public class ChangeAnchorPos : MonoBehaviour {

	RectTransform rect;
	MoreGames moreGames;

	void Start () {
		rect = GetComponent<RectTransform>();
		moreGames = GetComponent<MoreGames>();
		rect.anchoredPosition = new Vector2(-310,-335);
	}
	
	void Update () {
	
	}
}
