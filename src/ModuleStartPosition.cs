/*
 * A scene marker that draws a translucent green 0.5 by 1 by 0.5 box in the editor.
 */
using UnityEngine;

public class ModuleStartPosition : MonoBehaviour
{
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f, 1f, 0f, 0.8f);
		// Raised by half its height so the box's base rests on the object's position.
		Gizmos.DrawCube(transform.position + new Vector3(0f, 0.5f, 0f), new Vector3(0.5f, 1f, 0.5f));
	}
}
