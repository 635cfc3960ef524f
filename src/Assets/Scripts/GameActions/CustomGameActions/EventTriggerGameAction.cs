/*
 * On activation, it raises the configured event through EventsManager, optionally activating it
 * first. Both steps are also exposed publicly through IEventTrigger.
 */
using UnityEngine;
using EventsSystem;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/EventTrigger")]
public class EventTriggerGameAction : MonoBehaviour, IEventTrigger
{
    [SerializeField]
    private EventIdEnum eventId = EventIdEnum.None;
    [SerializeField]
    private bool activate = default;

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
        // Completion is reported before the event is activated or triggered, so this action does
        // not wait on anything the event causes.
        gameAction.Done();

        if(activate)
            ActivateEvent();

        TriggerEvent();
    }

    public void ActivateEvent()
    {
        EventsManager.Instance.ActivateEvent(eventId);
    }

    public void TriggerEvent()
    {
        EventsManager.Instance.TriggerEvent(eventId);
    }
}
