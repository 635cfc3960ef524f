/*
 * Holds a damage value for each object, 1 by default, read through getDamageValue.
 */
using UnityEngine;

public class HardObjectComponent : MonoBehaviour 
{
    #region Unity Attributes

    [SerializeField] private int damageValue = 1;

	#endregion

	public int getDamageValue()
    {
        return damageValue;
    }
}
