/*
 * Draws the anchor in the editor as three white lines crossing at its position along the x, y and
 * z axes, and stores a bounds mode of None, Left or Right.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ModuleAnchor : MonoBehaviour {

	public enum BoundsMode
	{
		None = 0,
		Left = 1,
		Right = 2,
	}
	
	public BoundsMode boundsMode;
	
	void OnDrawGizmos(){
		
		Vector3 pos = this.transform.position;
		// Each line reaches 10 units to both sides of the anchor, so each one is 20 units long.
		Vector3 size = new Vector3(10f, 10f, 10f);

		// Gizmos
		Gizmos.color = new Color(1, 1, 1, 0.8f);
		Gizmos.DrawLine(pos + new Vector3(0, -size.y, 0), pos + new Vector3(0, size.y, 0));
		Gizmos.DrawLine(pos + new Vector3(-size.y, 0, 0), pos + new Vector3(size.y, 0, 0));
		Gizmos.DrawLine(pos + new Vector3(0, 0, -size.z), pos + new Vector3(0, 0, size.z));
	}
}
