/*
 * On activation, points smartObjectsInteractor at targetSmartObject and runs a coroutine that can
 * keep the GameAction open until that object's interaction has both begun and ended, checking once
 * per frame. With waitInteractionEndToDone off, the coroutine reaches Done before its first yield,
 * inside the activation call.
 */
using System.Collections;
using SmartObjects;
using UnityEngine;

/// <summary>
/// Trigger de interacción al smart object que almacena
/// </summary>
[AddComponentMenu("GameActions/CustomAction/SmartObjectInteractGameAction")]
[RequireComponent(typeof(GameAction))]
public class SmartObjectInteractGameAction : MonoBehaviour
{
    [SerializeField]
    private SmartObjectsInteractor smartObjectsInteractor;

    /// <summary>
    /// Defaults to true. When set, Done waits for targetSmartObject.IsInteracting() to turn true
    /// and then false again.
    /// </summary>
    [SerializeField]
    private bool waitInteractionEndToDone = true;

    [SerializeField]
    private SmartObject targetSmartObject;

    private GameAction gameAction;

    private void Awake()
    {
        this.gameAction = this.GetComponent<GameAction>();
    }

    private void Start()
    {
        this.gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        StartCoroutine(CoroutineAction());
    }

    private IEnumerator CoroutineAction()
    {
        smartObjectsInteractor.SetSmartObjectToInteract(targetSmartObject);
        if (waitInteractionEndToDone)
        {
            // Wait until start interaction
            while (!targetSmartObject.IsInteracting())
            {
                yield return null;
            }
            // Wait until end interaction
            while (targetSmartObject.IsInteracting())
            {
                yield return null;
            }
        }
        gameAction.Done();
    }
    
}
