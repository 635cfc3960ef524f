/*
 * Finishes its GameAction a fixed time after activation. Every OnActivate starts a coroutine that
 * waits time seconds and then calls Done, so each activation ends in its own Done call.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("GameActions/CustomAction/Timer")]
[RequireComponent(typeof(GameAction))]
public class TimerGameAction : MonoBehaviour
{
    [SerializeField]
    private float time;

    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        // Subscribing in Start relies on Awake having already fetched gameAction.
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        StartCoroutine(WaitAndDone());
    }

    private IEnumerator WaitAndDone()
    {
        yield return new WaitForSeconds(time);
        gameAction.Done();
    }
}
