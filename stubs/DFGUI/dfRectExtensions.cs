// Stand-in for Daikon Forge GUI's dfRectExtensions: Rect.Intersects.
using UnityEngine;

public static class dfRectExtensions
{
    public static bool Intersects(this Rect rect, Rect other)
    {
        return rect.xMin < other.xMax && other.xMin < rect.xMax && rect.yMin < other.yMax && other.yMin < rect.yMax;
    }
}
