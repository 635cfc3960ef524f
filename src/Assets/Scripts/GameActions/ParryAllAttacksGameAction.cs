/*
 * On activation, copies the configured flag onto the chosen character's ParryAllAttacksOnCinematic
 * property and reports the action done in the same call; a second instance with the flag cleared
 * writes false back.
 */
using UnityEngine;

/// <summary>
/// Component that sets whether a character parries all attacks during a cinematic.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/ParryAllAttacks")]
public class ParryAllAttacksGameAction : MonoBehaviour
{
    [SerializeField]
    private CharacterComponent characterComponent;

    [SerializeField]
    private bool parryAllAttacks;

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
        characterComponent.ParryAllAttacksOnCinematic = parryAllAttacks;
        gameAction.Done();
    }

}
