// Stand-in for Daikon Forge GUI's dfVectorExtensions: the vector helpers the game calls.
using System;
using UnityEngine;

public static class dfVectorExtensions
{
    public static Vector3 RoundToInt(this Vector3 vector)
    {
        return new Vector3((float)Math.Round(vector.x), (float)Math.Round(vector.y), (float)Math.Round(vector.z));
    }
}
