/*
 * Fits a pivot transform and an optional box collider to the Bounds held by the required Boundable
 * component. Load and Save pass those bounds through a SerializerHelper. Refresh compares the
 * current bounds with referenceBounds, then rescales and moves the pivot and lays the collider
 * along the XY diagonal of the bounds. Awake caches the Boundable, so it must run before the other
 * methods, and it also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Boundable))]
public class GameElementBoundable : MonoBehaviour, IGameElementHelper
{
	public Transform pivot;
	public BoxCollider boxCollider;
	public float boxColliderOffset;

		// references (where pivot was...)
    public Bounds referenceBounds;
    public Vector3 referenceOffset;
    public Vector3 referenceScale;
	public Quaternion referenceRotation;

	
		// hidden
	private Boundable boundable;
	
	private Vector3 fixPosition;

	void Awake()
	{
		boundable = GetComponent<Boundable>();
		// by default
		boundable.MovePivot = true;
		// pivot must be assigned before Awake runs, because its transform is read here.
		fixPosition = pivot.transform.localPosition;			
	}

	public void Load(SerializerHelper serializer)
	{
		boundable.Bounds = serializer.LoadBounds();
	}

    private static int temp_index = 0;
	
    public void Refresh()
    {
        Vector3 referenceSize = referenceBounds.size;
        Vector3 size = boundable.Bounds.size;

            // zero is impossible
        Vector3 scaler = new Vector3(size.x / referenceSize.x, size.y / referenceSize.y , size.z / referenceSize.z);

        if (Mathf.Abs(referenceSize.x) < 0.0001f)
            scaler.x = 1;
        if (Mathf.Abs(referenceSize.y) < 0.0001f)
            scaler.y = 1;
        if (Mathf.Abs(referenceSize.z) < 0.0001f)
            scaler.z = 1;

        // Rotating the ratios moves them onto the pivot's axes and can flip signs. For example, 90
        // degrees about y turns (2,1,0.5) into about (0.5,1,-2), which becomes (0.5,1,2) below.
        Vector3 rotateScaler = referenceRotation * scaler;

            // fix negative stuff
        if (rotateScaler.x < 0.0f) rotateScaler.x = -rotateScaler.x;
        if (rotateScaler.y < 0.0f) rotateScaler.y = -rotateScaler.y;
        if (rotateScaler.z < 0.0f) rotateScaler.z = -rotateScaler.z;

        pivot.transform.localScale = new Vector3(referenceScale.x * rotateScaler.x, referenceScale.y * rotateScaler.y, referenceScale.z * rotateScaler.z);

        // The offset uses the unrotated ratios, so it scales in bounds space rather than pivot
        // space.
        pivot.transform.localPosition = boundable.Bounds.center + new Vector3(referenceOffset.x * scaler.x, referenceOffset.y * scaler.y, referenceOffset.z * scaler.z);

        if (boxCollider != null)
        {
            Vector3 boundsSize = boundable.Bounds.size;
            Bounds bounds = boundable.Bounds;
            // This is the bounds diagonal with depth dropped. Bounds sized (3,4,z) give (3,4,0)
            // with magnitude 5, which becomes the collider's length.
            Vector3 diff = bounds.max - bounds.min;
            diff.z = 0;

            boxCollider.size = new Vector3(boundsSize.z, 1, diff.magnitude);
            boxCollider.transform.localPosition = new Vector3(boundsSize.x, boundsSize.y, 0) * 0.5f;
             boxCollider.transform.localRotation = Quaternion.LookRotation(diff, Vector3.up);
            // After the rotation, this moves the collider along its own local down axis by
            // boxColliderOffset.
            boxCollider.transform.localPosition += (boxCollider.transform.localRotation * Vector3.down) * boxColliderOffset;
        }
    }

	public void Save(SerializerHelper serializer)
	{
		serializer.Save(ref boundable.Bounds);
	}
}
