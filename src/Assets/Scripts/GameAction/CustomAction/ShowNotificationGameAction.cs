/*
 * Shows one in-game notification through NotifyManager when the GameAction on the same object is
 * activated, then marks that action done in the same call. The inspector fields are grouped by
 * notification kind, and ShowNotification reads only the group that matches type. The other groups
 * are ignored.
 */
using UnityEngine;

/// <summary>
/// Show notification
/// </summary>
[AddComponentMenu("GameActions/CustomAction/SetCameraAnimationModeGameAction")]
[RequireComponent(typeof(GameAction))]
public class ShowNotificationGameAction : MonoBehaviour
{
    [SerializeField]
    private NotificationType type;
    [SerializeField]
    [Multiline]
    private string text;
    [Header("Center Notification")]
    [SerializeField]
    private bool haveTitle;
    [SerializeField]
    private string titleText;
    [Header("Simple Push Notification")]
    [SerializeField]
    private UISimplePushNotification.SimpleNotificationStartPosition sideOffView;
    [Header("Top Notification")]
    [SerializeField]
    private float time;
    
    private enum NotificationType
    {
        SimplePush,
        Center,
        Top
    }
    
    private GameAction gameAction;

    private void Awake()
    {
        this.gameAction = this.GetComponent<GameAction>();
    }

    private void Start()
    {
        // The handler is attached in Start, so an Activate that happens before this component's
        // Start does not reach it.
        this.gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        ShowNotification();
    }

    private void ShowNotification()
    {
        switch (this.type)
        {
            case NotificationType.SimplePush:
                NotifyManager.Instance.ShowSimplePushNotification(this.text,sideOffView);
                break;
            case NotificationType.Top:
                NotifyManager.Instance.ShowTopNotification(this.text, this.time);
                break;
            case NotificationType.Center:
                NotifyManager.Instance.ShowCenterNotification(this.text, this.haveTitle, this.titleText);
                break;
        }
        // Runs as soon as the NotifyManager call returns, so nothing here waits for the
        // notification to be dismissed before the chain moves on.
        gameAction.Done();
    }
}
