// Stand-in for MegaFiers' bezier float key track: keys at Times with Values and slopes, evaluated as cubic Hermite segments.
using System;

[Serializable]
public class MegaBezFloatKeyControl
{
    public float[] Times;
    public float[] Values;
    public float[] InTangents;
    public float[] OutTangents;

    // Clamped to the first and last key; missing tangents count as flat.
    public float GetFloat(float t)
    {
        int last = Times.Length - 1;
        if (t <= Times[0])
        {
            return Values[0];
        }
        if (t >= Times[last])
        {
            return Values[last];
        }
        int i = Array.BinarySearch(Times, t);
        if (i >= 0)
        {
            return Values[i];
        }
        i = ~i - 1;
        float span = Times[i + 1] - Times[i];
        float u = (t - Times[i]) / span;
        float u2 = u * u, u3 = u2 * u;
        float m0 = Tangent(OutTangents, i) * span;
        float m1 = Tangent(InTangents, i + 1) * span;
        return (2f * u3 - 3f * u2 + 1f) * Values[i] + (u3 - 2f * u2 + u) * m0 + (-2f * u3 + 3f * u2) * Values[i + 1] + (u3 - u2) * m1;
    }

    static float Tangent(float[] tangents, int i)
    {
        return tangents != null && i < tangents.Length ? tangents[i] : 0f;
    }
}
