// Base of scene markers (such as SpawnComponent) that draw a gizmo where they stand in the editor.
using UnityEngine;

public class DrawableComponent : MonoBehaviour
{
    [SerializeField] private Color gizmoColor = Color.red;
    [SerializeField] private float gizmoRadius = 0.5f;

    protected virtual void OnDrawGizmos()
    {
        Gizmos.color = gizmoColor;
        Gizmos.DrawWireSphere(transform.position, gizmoRadius);
    }
}
