/*
 * Abstract MonoBehaviour base whose subclasses each implement a parameterless Action.
 */
using UnityEngine;

public abstract class BaseSpawnerAction : MonoBehaviour
{
    public abstract void Action();
}
