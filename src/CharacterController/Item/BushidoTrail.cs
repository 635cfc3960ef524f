/*
 * Carries one public start colour, white by default, editable in the Inspector.
 */
using UnityEngine;

public class BushidoTrail : MonoBehaviour
{
    public Color startColor = Color.white;
}
