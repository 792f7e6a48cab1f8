/*
 * Rotates a set of collider transforms about their local y axis to follow the parent world's
 * scale. Initialize caches each collider's forward axis expressed in its parent's space once.
 * Refresh carries those vectors through parentWorld, scales their x and y by constants divided by
 * parentWorld's x and z scale, and turns the result into a yaw.
 */
using UnityEngine;

public class CurvedRampColliders : MonoBehaviour, IGameElementHelper {

    // configuration
    public Transform[] colliders;
	public Transform parentWorld = null;
	
	// internal data
	
	private Vector3[] vectors;

    //--------------------------------------------------------------------------
    #region Private Functions
    //--------------------------------------------------------------------------

    private void Initialize () {
        // The colliders array is read only on this first call, so entries added to it later get no
        // cached vector.
        this.vectors = new Vector3[this.colliders.Length];
        for (int i = 0; i < this.colliders.Length; ++i) {
            this.vectors[i] = this.colliders[i].parent.InverseTransformDirection (this.colliders[i].TransformDirection (new Vector3 (0.0f, 0.0f, 1.0f)));
        }
    }

    //--------------------------------------------------------------------------
    #endregion

    public void Load (SerializerHelper serializer) {
    }

    public void OnInspectorGUI () {
    }

    public void OnSceneGUI () {
    }

    public void Refresh () {
		if (this.vectors == null) {
			this.Initialize ();
		}

        // Dividing by the parent's scale makes the factors shrink as the world is scaled up.
        float barrelWidth = 6.8149600f / this.parentWorld.localScale.x;
        float barrelHeight = 5.7333100f / this.parentWorld.localScale.z;
        for (int i = 0; i < this.vectors.Length; ++i) {
            Vector3 normal = this.parentWorld.parent.InverseTransformDirection (this.parentWorld.TransformDirection (this.vectors[i]));
            normal.x *= barrelWidth;
            normal.y *= barrelHeight;

			// Draws the adjusted normal three units long from each collider, for the Scene view
			// only.
			Debug.DrawLine(this.colliders[i].position, this.colliders[i].position + normal.normalized * 3f);
						
            // Atan2 returns radians and 57.29578 converts them to degrees. A normal of (1, 0)
            // gives atan2(1, -0) = 90 degrees; a normal of (0, -1) gives 0.
            this.colliders[i].localRotation = Quaternion.Euler (0.0f, Mathf.Atan2(normal.x, -normal.y) * 57.29578f, 0.0f);
        }
    }

    public void Save (SerializerHelper serializer) {
    }
}
