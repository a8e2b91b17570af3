using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Competition.Trampoline
{
    /// <summary>
    /// Names a stroke drawn on screen with one of the gestures
    /// TrampolineTournamentManager.CheckGesture takes, or gives an empty string, which CheckGesture
    /// ignores. A stroke that is small on screen is no gesture, and one that ends where it began is
    /// the D. Any other stroke is cut into straight parts at its corners: one part is a line, two
    /// parts are More Than, Less Than or Check by where the corner points, and three parts are N
    /// (upright ends) or Z (level ends).
    /// </summary>
    public static class TrampolineGestureRecognizer
    {
        /// <summary>
        /// A stroke smaller than this share of the screen height is a tap or a jitter, not a
        /// gesture.
        /// </summary>
        private const float minimumScreenSize = 0.1f;
        /// <summary>
        /// Shares of the stroke's size (its bounding box diagonal): bends nearer the straight part
        /// than cornerTolerance are wobble, and ends nearer each other than closedTolerance close
        /// the stroke.
        /// </summary>
        private const float cornerTolerance = 0.15f;
        private const float closedTolerance = 0.25f;
        /// <summary>
        /// A part within this many degrees of the x or y axis is horizontal or vertical.
        /// </summary>
        private const float axisTolerance = 25f;

        public static string Recognize(List<Vector3> stroke)
        {
            if (stroke.Count < 2)
            {
                return string.Empty;
            }

            List<Vector2> points = new List<Vector2>();
            Vector2 min = stroke[0];
            Vector2 max = stroke[0];
            for (int i = 0; i < stroke.Count; i++)
            {
                points.Add(stroke[i]);
                min = new Vector2(Mathf.Min(min.x, points[i].x), Mathf.Min(min.y, points[i].y));
                max = new Vector2(Mathf.Max(max.x, points[i].x), Mathf.Max(max.y, points[i].y));
            }
            float size = Vector2.Distance(min, max);

            // The stroke was taken through the main camera, so it is measured back through it.
            if (Vector2.Distance(Camera.main.WorldToScreenPoint(min), Camera.main.WorldToScreenPoint(max)) < Screen.height * minimumScreenSize)
            {
                return string.Empty;
            }

            if (Vector2.Distance(points[0], points[points.Count - 1]) < size * closedTolerance)
            {
                return "D";
            }

            List<Vector2> corners = new List<Vector2>();
            corners.Add(points[0]);
            AddCorners(points, 0, points.Count - 1, size * cornerTolerance, corners);
            corners.Add(points[points.Count - 1]);

            switch (corners.Count - 1)
            {
                case 1:
                    return LineName(corners[1] - corners[0]);
                case 2:
                    // The corner seen from the middle of the two ends: pointing right is >, left
                    // is <, down is the tick.
                    Vector2 tip = corners[1] - (corners[0] + corners[2]) / 2f;
                    if (Mathf.Abs(tip.x) > Mathf.Abs(tip.y))
                    {
                        return tip.x > 0f ? "More Than" : "Less Than";
                    }
                    return tip.y < 0f ? "Check" : string.Empty;
                case 3:
                    string firstPart = LineName(corners[1] - corners[0]);
                    string lastPart = LineName(corners[3] - corners[2]);
                    if (firstPart == "Vertical Line" && lastPart == "Vertical Line")
                    {
                        return "N";
                    }
                    if (firstPart == "Horizontal Line" && lastPart == "Horizontal Line")
                    {
                        return "Z";
                    }
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }

        private static string LineName(Vector2 part)
        {
            // 0 degrees is level and 90 upright, whichever way the part was drawn.
            float angle = Mathf.Atan2(Mathf.Abs(part.y), Mathf.Abs(part.x)) * Mathf.Rad2Deg;
            if (angle <= axisTolerance)
            {
                return "Horizontal Line";
            }
            if (angle >= 90f - axisTolerance)
            {
                return "Vertical Line";
            }
            return "Diagonal Line";
        }

        /// <summary>
        /// Adds, in drawing order, the points between start and end that stand farther than
        /// tolerance from the straight part joining them, splitting again at each one found.
        /// </summary>
        private static void AddCorners(List<Vector2> points, int start, int end, float tolerance, List<Vector2> corners)
        {
            int farthestIndex = -1;
            float farthestDistance = tolerance;
            for (int i = start + 1; i < end; i++)
            {
                float distance = DistanceToPart(points[i], points[start], points[end]);
                if (distance > farthestDistance)
                {
                    farthestDistance = distance;
                    farthestIndex = i;
                }
            }

            if (farthestIndex != -1)
            {
                AddCorners(points, start, farthestIndex, tolerance, corners);
                corners.Add(points[farthestIndex]);
                AddCorners(points, farthestIndex, end, tolerance, corners);
            }
        }

        private static float DistanceToPart(Vector2 point, Vector2 from, Vector2 to)
        {
            Vector2 part = to - from;
            if (part.magnitude == 0f)
            {
                return Vector2.Distance(point, from);
            }
            Vector2 offset = point - from;
            return Mathf.Abs(part.x * offset.y - part.y * offset.x) / part.magnitude;
        }
    }
}
