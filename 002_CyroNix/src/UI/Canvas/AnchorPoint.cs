/*
 * Nine anchor positions of a three-by-three grid, numbered 0 to 8 row by row from the top left.
 * The Corner names alias the four corners.
 */
using CyroNix.Utility;
using UnityEngine;

namespace CyroNix.UI.Canvas
{
    public enum AnchorPoint
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        TopLeftCorner = TopLeft,
        TopRightCorner = TopRight,
        BottomLeftCorner = BottomLeft,
        BottomRightCorner = BottomRight
    }
}
