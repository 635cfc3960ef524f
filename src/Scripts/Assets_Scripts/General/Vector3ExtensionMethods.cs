/*
 * Squared-distance helpers for Vector3, optionally measured only on the horizontal XZ plane.
 */
using UnityEngine;

public static class Vector3ExtensionMethods {

    public static float SqrDistanceTo(this Vector3 vectorA, Vector3 vectorB)
    {
        return Vector3.SqrMagnitude(vectorA - vectorB);
    }

    /// <summary>
    /// Vector3 is a struct passed by value, so zeroing y here changes only the local copies.
    /// </summary>
    public static float SqrDistanceTo(this Vector3 vectorA, Vector3 vectorB, bool ignoreY)
    {
        if (ignoreY)
        {
            vectorA.y = 0;
            vectorB.y = 0;
        }
        return vectorA.SqrDistanceTo(vectorB);
    }

}
