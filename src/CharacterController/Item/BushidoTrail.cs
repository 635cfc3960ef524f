// Weapon swing trail; nothing is drawn here, it holds the start colour WeaponGraphicController fades in and out.
using UnityEngine;

public class BushidoTrail : MonoBehaviour
{
    public Color startColor = Color.white;
}
