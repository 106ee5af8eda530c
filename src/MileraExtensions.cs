using UnityEngine;

public static class MileraExtensions
{
    public static int getRandomSeed()
    {
        return new System.Random().Next();
    }

    /// <summary>
    /// A copy of the vector with y changed.
    /// </summary>
    public static Vector3 MoveYTo(this Vector3 vector, float y)
    {
        vector.y = y;
        return vector;
    }

    public static Vector3 MoveZTo(this Vector3 vector, float z)
    {
        vector.z = z;
        return vector;
    }

    /// <summary>
    /// Maps value from from1-to1 onto from2-to2, held inside from2-to2.
    /// </summary>
    public static float RemapClamped(this float value, float from1, float to1, float from2, float to2)
    {
        float t = Mathf.Clamp((value - from1) / (to1 - from1), 0, 1);
        return from2 + (to2 - from2) * t;
    }
}
