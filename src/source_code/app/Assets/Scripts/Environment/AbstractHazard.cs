/*
 * Empty MonoBehaviour base type shared by the hazard components.
 */
using UnityEngine;

public abstract class AbstractHazard : MonoBehaviour
{
}
