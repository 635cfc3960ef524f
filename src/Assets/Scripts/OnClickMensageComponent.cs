/*
 * On click, shows the configured text as a centre notification when a NotifyManager instance
 * exists.
 */
using UnityEngine;

public class OnClickMensageComponent : MonoBehaviour {
    [SerializeField]
    private string text;
	
	void OnClick()
    {
        if (NotifyManager.Instance != null)
        {
            NotifyManager.Instance.ShowCenterNotification(text);
        }
    }
}
