// Stand-in for iTween: MoveUpdate eases an object toward a target position each time it is called, as iTween does.
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static void MoveUpdate(GameObject target, Vector3 position, float time)
    {
        Transform moved = target.transform;
        Vector3 current = moved.position;
        float omega = 2f / Mathf.Max(0.0001f, time);
        float x = omega * Time.deltaTime;
        float factor = (1f + x) / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
        moved.position = position + (current - position) * factor;
    }
}
