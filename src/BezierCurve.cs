using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bezier curve through its control points (world positions), of any degree.
/// </summary>
public class BezierCurve : MonoBehaviour
{
    [SerializeField] List<Transform> points = new List<Transform>();

    /// <summary>
    /// t runs 0 (first point) to 1 (last point) and is clamped; without points it is this
    /// object's position.
    /// </summary>
    public Vector3 GetPointAt(float t)
    {
        if (points == null || points.Count == 0)
            return transform.position;

        t = Mathf.Clamp01(t);
        // De Casteljau: blend neighbours until one point is left.
        Vector3[] p = new Vector3[points.Count];
        for (int i = 0; i < p.Length; i++)
            p[i] = points[i].position;
        for (int n = p.Length - 1; n > 0; n--)
        {
            for (int i = 0; i < n; i++)
                p[i] = Vector3.Lerp(p[i], p[i + 1], t);
        }
        return p[0];
    }
}
