// Stands in for UnityEngine.Transform and RectTransform: the TRS hierarchy with world/local conversion.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField]
        Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField]
        Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField]
        Vector3 m_LocalScale = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return this.m_LocalPosition; }
            set { this.m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return this.m_LocalRotation; }
            set { this.m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return this.m_LocalScale; }
            set { this.m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return this.m_LocalRotation.eulerAngles; }
            set { this.m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return this.parentTransform == null ? this.m_LocalPosition : this.parentTransform.TransformPoint(this.m_LocalPosition); }
            set { this.m_LocalPosition = this.parentTransform == null ? value : this.parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return this.parentTransform == null ? this.m_LocalRotation : this.parentTransform.rotation * this.m_LocalRotation; }
            set { this.m_LocalRotation = this.parentTransform == null ? value : Quaternion.Inverse(this.parentTransform.rotation) * value; }
        }

        /// <summary>
        /// Private in this stub, unlike Unity, where lossyScale is a public read-only property.
        /// </summary>
        Vector3 lossyScale
        {
            get { return this.parentTransform == null ? this.m_LocalScale : Vector3.Scale(this.parentTransform.lossyScale, this.m_LocalScale); }
        }

        // Setting the parent keeps the world pose, as in Unity.
        public Transform parent
        {
            get { return this.parentTransform; }
            set
            {
                if (ReferenceEquals(value, this.parentTransform))
                {
                    return;
                }
                Vector3 worldPosition = this.position;
                Quaternion worldRotation = this.rotation;
                Vector3 worldScale = this.lossyScale;
                bool wasActive = this.gameObject.activeInHierarchy;
                this.Detach();
                if (value != null)
                {
                    value.AddChild(this);
                }
                this.position = worldPosition;
                this.rotation = worldRotation;
                this.m_LocalScale = value == null ? worldScale : Divide(worldScale, value.lossyScale);
                if (wasActive != this.gameObject.activeInHierarchy)
                {
                    Scene.Refresh(this.gameObject);
                }
            }
        }

        internal void AddChild(Transform child)
        {
            child.parentTransform = this;
            this.children.Add(child);
        }

        internal void Detach()
        {
            if (this.parentTransform != null)
            {
                this.parentTransform.children.Remove(this);
                this.parentTransform = null;
            }
        }

        public int childCount
        {
            get { return this.children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here, where
            // Unity throws a UnityException.
            return this.children[index];
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a copy of the children taken at the call, so reparenting children inside
            // a foreach skips none, unlike Unity, whose enumerator reads the live child list by
            // index.
            return this.children.ToArray().GetEnumerator();
        }

        // Path of child names separated by '/', inactive children included.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string path)
        {
            return this.Find(path);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = this.m_LocalPosition + this.m_LocalRotation * Vector3.Scale(this.m_LocalScale, p);
            return this.parentTransform == null ? local : this.parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = this.parentTransform == null ? p : this.parentTransform.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(this.m_LocalRotation) * (inParent - this.m_LocalPosition), this.m_LocalScale);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return this.rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(this.rotation) * direction;
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(this.m_LocalPosition, this.m_LocalRotation, this.m_LocalScale);
                return this.parentTransform == null ? local : this.parentTransform.localToWorldMatrix * local;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            this.m_LocalRotation = this.m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                this.m_LocalRotation = this.m_LocalRotation * q;
            }
            else
            {
                this.rotation = q * this.rotation;
            }
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    // Anchored layout data for uGUI objects; the pivot is the centre.
    public sealed class RectTransform : Transform
    {
        [SerializeField]
        Vector2 m_AnchoredPosition;
        [SerializeField]
        Vector2 m_SizeDelta;

        public Vector2 anchoredPosition
        {
            get { return this.m_AnchoredPosition; }
            set { this.m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return this.m_SizeDelta; }
            set { this.m_SizeDelta = value; }
        }

        public Vector2 offsetMax
        {
            get { return this.m_AnchoredPosition + this.m_SizeDelta * 0.5f; }
            set
            {
                Vector2 delta = value - this.offsetMax;
                this.m_SizeDelta += delta;
                this.m_AnchoredPosition += delta * 0.5f;
            }
        }
    }
}
