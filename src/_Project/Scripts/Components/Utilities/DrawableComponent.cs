// Base of scene markers such as SpawnComponent (in the editor it drew a gizmo where they stand; nothing here draws).
using UnityEngine;

public class DrawableComponent : MonoBehaviour
{
}
