// Stands in for UnityEngine.Camera: perspective and orthographic projection from the transform,
// looking along local +Z (left-handed); viewport (0,0) is bottom-left and z is the depth along forward.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField]
        float m_FieldOfView = 60f;
        [SerializeField]
        float m_NearClipPlane = 0.3f;
        [SerializeField]
        float m_FarClipPlane = 1000f;
        [SerializeField]
        bool m_Orthographic;
        [SerializeField]
        float m_OrthographicSize = 5f;
        [SerializeField]
        float m_Depth;
        [SerializeField]
        int m_CullingMask = -1;
        [SerializeField]
        CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

        public float fieldOfView { get { return this.m_FieldOfView; } set { this.m_FieldOfView = value; } }
        public float nearClipPlane { get { return this.m_NearClipPlane; } set { this.m_NearClipPlane = value; } }
        public float farClipPlane { get { return this.m_FarClipPlane; } set { this.m_FarClipPlane = value; } }
        public bool orthographic { get { return this.m_Orthographic; } set { this.m_Orthographic = value; } }
        public float orthographicSize { get { return this.m_OrthographicSize; } set { this.m_OrthographicSize = value; } }
        public float depth { get { return this.m_Depth; } set { this.m_Depth = value; } }
        public int cullingMask { get { return this.m_CullingMask; } set { this.m_CullingMask = value; } }
        public CameraClearFlags clearFlags { get { return this.m_ClearFlags; } set { this.m_ClearFlags = value; } }

        // The screen's aspect.
        public float aspect
        {
            // Unity's Camera.aspect can also be set and otherwise follows the camera's pixel
            // rectangle; here it is read-only and always the whole screen's width over height, so
            // 1920 by 1080 gives about 1.78, and the conversions below likewise ignore any
            // viewport rect.
            get { return (float)Screen.width / Screen.height; }
        }

        public static Camera[] allCameras
        {
            get
            {
                return System.Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled);
            }
        }

        // Half the view's height at depth 1 (perspective) or in world units (orthographic).
        float HalfHeight
        {
            get { return this.m_Orthographic ? this.m_OrthographicSize : Mathf.Tan(this.m_FieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(this.transform.rotation) * (position - this.transform.position);
            float h = this.m_Orthographic ? this.HalfHeight : this.HalfHeight * p.z;
            return new Vector3(0.5f + 0.5f * p.x / (h * this.aspect), 0.5f + 0.5f * p.y / h, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = this.WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // The point in camera space at viewport (x, y) and the given depth.
        Vector3 ViewportToCamera(float x, float y, float z)
        {
            float h = this.m_Orthographic ? this.HalfHeight : this.HalfHeight * z;
            return new Vector3((2f * x - 1f) * h * this.aspect, (2f * y - 1f) * h, z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = this.ViewportToCamera(position.x / Screen.width, position.y / Screen.height, position.z);
            return this.transform.position + this.transform.rotation * p;
        }

        // From the near plane through the viewport point.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Quaternion r = this.transform.rotation;
            Vector3 near = this.ViewportToCamera(position.x, position.y, this.m_NearClipPlane);
            Vector3 direction = this.m_Orthographic ? Vector3.forward : near;
            return new Ray(this.transform.position + r * near, r * direction);
        }
    }
}
