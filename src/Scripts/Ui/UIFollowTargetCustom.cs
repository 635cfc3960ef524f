/*
 * Each frame after movement, places this UI object over its target by mapping the target's
 * position through the main camera's viewport into the UI camera.
 */
using UnityEngine;

public class UIFollowTargetCustom : MonoBehaviour
{
    public Transform target;

    private void LateUpdate()
    {
        if (target == null || Camera.main == null || Ui.UIManager.Instance == null)
            return;

        Vector3 viewportPoint = Camera.main.WorldToViewportPoint(target.position);
        viewportPoint.z = 0f;
        transform.position = Ui.UIManager.Instance.UiCamera.ViewportToWorldPoint(viewportPoint);
    }
}
