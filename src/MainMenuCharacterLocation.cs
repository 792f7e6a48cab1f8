/*
 * Gives a menu spot two local offsets and returns the chosen one in world space, so the spot
 * follows its transform.
 */
using UnityEngine;

public class MainMenuCharacterLocation : MonoBehaviour
{
	public	Vector3							LeftPosition;
	public	Vector3							RightPosition;
	
	public Vector3 GetPosition(bool right)
	{
		return transform.TransformPoint(right ? RightPosition : LeftPosition);
	}
}
