// Stands in for UnityEngine.AnimationCurve: keys joined by cubic Hermite segments, with wrap modes outside them.
using System.Linq;

namespace UnityEngine
{
    public class AnimationCurve
    {
        private Keyframe[] curve;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public Keyframe[] keys
        {
            get { return (Keyframe[])this.curve.Clone(); }
            set { this.curve = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        }

        public int length { get { return this.curve.Length; } }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public float Evaluate(float time)
        {
            int n = this.curve.Length;
            if (n < 2)
            {
                return n == 0 ? 0f : this.curve[0].value;
            }
            Keyframe first = this.curve[0];
            Keyframe last = this.curve[n - 1];
            float span = last.time - first.time;
            if (time < first.time || time > last.time)
            {
                WrapMode mode = time < first.time ? this.preWrapMode : this.postWrapMode;
                if (span > 0f && mode == WrapMode.Loop)
                {
                    time = first.time + Mathf.Repeat(time - first.time, span);
                }
                else if (span > 0f && mode == WrapMode.PingPong)
                {
                    time = first.time + Mathf.PingPong(time - first.time, span);
                }
                else
                {
                    return time < first.time ? first.value : last.value;
                }
            }
            int i = 1;
            while (i < n - 1 && this.curve[i].time < time)
            {
                i++;
            }
            return Hermite(this.curve[i - 1], this.curve[i], time);
        }

        private static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            if (float.IsInfinity(m0) || float.IsInfinity(m1))
            {
                return k0.value;
            }
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (s3 - s2) * m1 + (3f * s2 - 2f * s3) * k1.value;
        }
    }
}
