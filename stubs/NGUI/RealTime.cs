// Stand-in for NGUI: RealTime, time that ignores Time.timeScale.
using UnityEngine;

public static class RealTime
{
    public static float time
    {
        get { return Time.realtimeSinceStartup; }
    }

    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}
