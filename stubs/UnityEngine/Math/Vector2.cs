// Stands in for UnityEngine.Vector2: a 2D vector, convertible to and from Vector3.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public float sqrMagnitude { get { return this.x * this.x + this.y * this.y; } }
        public float magnitude { get { return (float)Math.Sqrt(this.sqrMagnitude); } }

        public Vector2 normalized
        {
            get
            {
                float mag = this.magnitude;
                return mag > Vector3.kEpsilon ? this / mag : zero;
            }
        }

        public void Normalize()
        {
            this = this.normalized;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static Vector2 operator /(Vector2 a, float d)
        {
            return new Vector2(a.x / d, a.y / d);
        }

        public static bool operator ==(Vector2 a, Vector2 b)
        {
            return (a - b).sqrMagnitude < Vector3.kEpsilon * Vector3.kEpsilon;
        }

        public static bool operator !=(Vector2 a, Vector2 b)
        {
            return !(a == b);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        public bool Equals(Vector2 other)
        {
            return this.x.Equals(other.x) && this.y.Equals(other.y);
        }

        public override bool Equals(object other)
        {
            return other is Vector2 && this.Equals((Vector2)other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.x, this.y);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", this.x, this.y);
        }
    }
}
