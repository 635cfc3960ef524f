/*
 * Shows one of three kinds of notification through NotifyManager when a collider on a layer in
 * layerMask enters this trigger. It can optionally destroy this object afterwards.
 */
using UnityEngine;

public class TriggerNotificationByCollision : MonoBehaviour {

    [SerializeField]
    private LayerMask layerMask;
    [SerializeField]
    private bool destroyOnCollision;
    [SerializeField]
    private NotificationType type;

    [SerializeField]
    [Multiline]
    private string text;

    /// <summary>
    /// This setting is used only by the SimplePush type.
    /// </summary>
    [HeaderAttribute("Simple Push Notification")]
    [SerializeField]
    private UISimplePushNotification.SimpleNotificationStartPosition sideOffView;

    /// <summary>
    /// This display time is used only by the Top type.
    /// </summary>
    [HeaderAttribute("Top Notification")]
    [SerializeField]
    private float time;

    private enum NotificationType
    {
        SimplePush,
        Center,
        Top
    }

    public void OnTriggerEnter(Collider other)
    {
        var otherMask = 1 << other.gameObject.layer;
        // Layer 9 gives 1 << 9 = 512, which must be set in the mask.
        if((otherMask & layerMask) != 0){
            ShowNotification();
            // Without destroyOnCollision, the notification shows again on every qualifying entry.
            if(destroyOnCollision){
                Destroy(gameObject);
            }
        }
    }

    private void ShowNotification()
    {
        switch(type)
        {
            case NotificationType.SimplePush:
                NotifyManager.Instance.ShowSimplePushNotification(text,sideOffView);
                break;
            case NotificationType.Top:
                NotifyManager.Instance.ShowTopNotification(text,time);
                break;
            case NotificationType.Center:
                // The Center type ignores both time and sideOffView.
                NotifyManager.Instance.ShowCenterNotification (text, false, string.Empty);
                break;
        }
    }
}
