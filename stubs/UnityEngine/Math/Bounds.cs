// Stands in for UnityEngine.Bounds: an axis-aligned box given by its center and extents.
using System.Globalization;

namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.m_Center = center;
            this.m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get { return this.m_Center; }
            set { this.m_Center = value; }
        }

        public Vector3 size
        {
            get { return this.m_Extents * 2f; }
            set { this.m_Extents = value * 0.5f; }
        }

        public Vector3 extents
        {
            get { return this.m_Extents; }
            set { this.m_Extents = value; }
        }

        public Vector3 min
        {
            get { return this.m_Center - this.m_Extents; }
            set { this.SetMinMax(value, this.max); }
        }

        public Vector3 max
        {
            get { return this.m_Center + this.m_Extents; }
            set { this.SetMinMax(this.min, value); }
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            this.m_Extents = (max - min) * 0.5f;
            this.m_Center = min + this.m_Extents;
        }

        public void Encapsulate(Vector3 point)
        {
            this.SetMinMax(Vector3.Min(this.min, point), Vector3.Max(this.max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            this.Encapsulate(bounds.center - bounds.extents);
            this.Encapsulate(bounds.center + bounds.extents);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", this.m_Center, this.m_Extents);
        }
    }
}
