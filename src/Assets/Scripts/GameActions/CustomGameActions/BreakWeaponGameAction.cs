/*
 * Halves the durability of one weapon held by the configured character when the GameAction
 * activates, then completes.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/BreakWeapon")]
public class BreakWeaponGameAction : MonoBehaviour
{
    [SerializeField]
    private CharacterComponent character = default;
    [SerializeField]
    private string weaponId = default;

    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        // Only the primary weapon is changed when there is one; otherwise the secondary is. A
        // durability of 80 becomes 40, and a second activation makes it 20.
        if(character.PrimaryWeapon != null)
        {
            character.PrimaryWeapon.Item.AttritionData.CurrentDurability *= 0.50f;
        }
        else if(character.SecondaryWeapon != null)
        {
            character.SecondaryWeapon.Item.AttritionData.CurrentDurability *= 0.50f;
        }
        gameAction.Done();

    }
}
