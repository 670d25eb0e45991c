// Stand-in for the Math3d helper script (ProjectPointOnLineSegment, SignedDotProduct, LineLineIntersection): plain geometry written from the names and the app's calls.
using UnityEngine;

public static class Math3d
{
    /// <summary>The point of the segment linePoint1-linePoint2 closest to point (clamped to the ends).</summary>
    public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
    {
        Vector3 segment = linePoint2 - linePoint1;
        float lengthSq = Vector3.Dot(segment, segment);
        if (lengthSq == 0f) return linePoint1;
        float t = Mathf.Clamp01(Vector3.Dot(point - linePoint1, segment) / lengthSq);
        return linePoint1 + segment * t;
    }

    /// <summary>
    /// Dot of vectorB with the perpendicular of vectorA about normal (normal x vectorA): its sign tells
    /// on which side of vectorA, seen along normal, vectorB lies; zero when they are parallel.
    /// </summary>
    public static float SignedDotProduct(Vector3 vectorA, Vector3 vectorB, Vector3 normal)
    {
        return Vector3.Dot(Vector3.Cross(normal, vectorA), vectorB);
    }

    /// <summary>
    /// Where the line through linePoint1 along lineVec1 meets the line through linePoint2 along lineVec2.
    /// False (and intersection zero) when the lines are parallel or do not lie in one plane.
    /// </summary>
    public static bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
    {
        Vector3 between = linePoint2 - linePoint1;
        Vector3 cross12 = Vector3.Cross(lineVec1, lineVec2);
        float crossSq = Vector3.Dot(cross12, cross12);
        float planar = Vector3.Dot(between, cross12);
        if (crossSq < 1e-8f || Mathf.Abs(planar) > 1e-4f * Mathf.Sqrt(crossSq) * between.magnitude + 1e-6f)
        {
            intersection = Vector3.zero;
            return false;
        }
        float s = Vector3.Dot(Vector3.Cross(between, lineVec2), cross12) / crossSq;
        intersection = linePoint1 + lineVec1 * s;
        return true;
    }
}
