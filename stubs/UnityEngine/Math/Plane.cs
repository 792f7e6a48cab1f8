// Stands in for UnityEngine.Plane: a normal and a distance from the origin, with ray casting.
namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        // The normal follows the winding a, b, c: (b - a) x (c - a).
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            this.m_Normal = Vector3.Cross(b - a, c - a).normalized;
            this.m_Distance = -Vector3.Dot(this.m_Normal, a);
        }

        // False when the ray runs parallel to the plane or the plane lies behind its origin.
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, this.m_Normal);
            float ndot = -Vector3.Dot(ray.origin, this.m_Normal) - this.m_Distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}
