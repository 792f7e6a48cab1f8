/*
 * Lays dashes along a smooth curve through the point transforms. UpdateMesh destroys the previous
 * dashes and samples each segment between neighbouring points in 16 Catmull-Rom steps. It adds up
 * the sampled length and places a clone of the template each time that length reaches the next
 * multiple of spacing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dotted route line: dashes cloned from a template, spacing apart along a Catmull-Rom curve
/// through the points.
/// </summary>
public class TravelSpline : MonoBehaviour
{
    private const int StepsPerSegment = 16;

    public Transform[] points = new Transform[0];
    /// <summary>
    /// Hidden template child.
    /// </summary>
    public GameObject dashPrefab;
    public float spacing = 20f;

    private List<GameObject> dashes = new List<GameObject>();

    public void UpdateMesh()
    {
        for (int i = 0; i < dashes.Count; i++)
        {
            Destroy(dashes[i]);
        }
        dashes.Clear();
        // With fewer than two points no curve exists, so the old dashes stay destroyed and nothing
        // new is made.
        if (points.Length < 2)
        {
            return;
        }
        // The template is active only while cloning, so the clones start active while the template
        // stays hidden.
        dashPrefab.SetActive(true);
        Vector3 previous = Point(0);
        float travelled = 0f;
        float nextDash = 0f;
        for (int i = 0; i < points.Length - 1; i++)
        {
            // Step 0 of a later segment equals the last step of the one before, so it is skipped
            // to avoid counting that point twice.
            for (int step = (i == 0 ? 0 : 1); step <= StepsPerSegment; step++)
            {
                Vector3 p = CatmullRom(Point(i - 1), Point(i), Point(i + 1), Point(i + 2), (float)step / StepsPerSegment);
                travelled += (p - previous).magnitude;
                previous = p;
                // A dash sits at the curve's start because nextDash begins at 0. Each sample
                // places at most one dash, so a spacing shorter than a sample step gives fewer
                // dashes than the length alone would.
                if (travelled >= nextDash)
                {
                    GameObject dash = (GameObject)Instantiate(dashPrefab);
                    dash.transform.parent = transform;
                    dash.transform.localPosition = p;
                    dash.transform.localRotation = Quaternion.identity;
                    dash.transform.localScale = dashPrefab.transform.localScale;
                    dashes.Add(dash);
                    nextDash += spacing;
                }
            }
        }
        dashPrefab.SetActive(false);
    }

    /// <summary>
    /// Point i in this transform's space; indices past either end repeat the end point.
    /// </summary>
    private Vector3 Point(int i)
    {
        // Clamping makes the end points their own outer neighbours, so the curve still begins and
        // ends exactly on the first and last points.
        return transform.InverseTransformPoint(points[Mathf.Clamp(i, 0, points.Length - 1)].position);
    }

    private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t + (3f * p1 - p0 - 3f * p2 + p3) * t * t * t);
    }
}
