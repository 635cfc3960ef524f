/*
 * On activation, it closes the tutorial gesture through TutorialManager and completes immediately,
 * without waiting for any closing effect.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/CloseGesture")]
public class CloseGestureGameAction : MonoBehaviour
{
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
        TutorialManager.Instance.CloseGesture();
        gameAction.Done();
    }
}
