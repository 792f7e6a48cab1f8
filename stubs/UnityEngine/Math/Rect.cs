// Stands in for UnityEngine.Rect: an axis-aligned 2D rectangle from (x, y) with width and height.
using System.Globalization;

namespace UnityEngine {
    public struct Rect {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin { get { return this.x; } }
        public float yMin { get { return this.y; } }
        public float xMax { get { return this.x + this.width; } }
        public float yMax { get { return this.y + this.height; } }
        public Vector2 center { get { return new Vector2(this.x + this.width * 0.5f, this.y + this.height * 0.5f); } }

        public bool Contains(Vector2 point) {
            return point.x >= this.xMin && point.x < this.xMax && point.y >= this.yMin && point.y < this.yMax;
        }

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", this.x, this.y, this.width, this.height);
        }
    }
}
