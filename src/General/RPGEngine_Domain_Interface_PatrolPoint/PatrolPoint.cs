/*
 * Marks a patrol position in the scene and exposes, read-only, how long to wait there and whether
 * to match its orientation.
 */
using UnityEngine;

public class PatrolPoint : MonoBehaviour
{
    [SerializeField]
    private float waitTime;

    [SerializeField]
    private bool matchOrientation;

    public float WaitTime
    {
        get
        {
            return this.waitTime;
        }
    }

    public bool MatchOrientation
    {
        get
        {
            return this.matchOrientation;
        }
    }
}
