/*
 * Pins a UI element to the on-screen position of a world transform. Awake caches the first NGUI UI
 * camera and the main camera. SetTargetToFollow stores the target and places the element at once,
 * and Update places it again every frame while a target is set.
 */
using UnityEngine;

public class UIBlockIcon : MonoBehaviour
{
    private Camera gameCamera;
    private Camera uiCamera;
    private Transform targetToFollow;

    private void Awake()
    {
        uiCamera = UICamera.list[0].GetComponent<Camera>();
        gameCamera = Camera.main;
    }

    private void Update()
    {
        if (targetToFollow != null)
            UpdatePositionBasedOnTarget(targetToFollow);
    }

    public void UpdatePositionBasedOnTarget(Transform target)
    {
        if (target != null)
        {
            Vector3 pos = gameCamera.WorldToViewportPoint(target.position);

            // Clamping to 0.05–0.95 keeps the icon 5% inside each screen edge, so an off-screen
            // target shows at the nearest border.
            pos.x = Mathf.Clamp(pos.x, 0.05f, 0.95f);
            pos.y = Mathf.Clamp(pos.y, 0.05f, 0.95f);
            // A target behind the game camera gets a negative depth; the clamp keeps the point in
            // front of the UI camera.
            pos.z = Mathf.Clamp(pos.z, 0.0001f, float.PositiveInfinity);

            transform.position = uiCamera.ViewportToWorldPoint(pos);
            // Local x and y are rounded to whole units and z is set to 0, so the widget sits on
            // integer coordinates in the UI plane.
            pos = transform.localPosition;
            pos.x = Mathf.RoundToInt(pos.x);
            pos.y = Mathf.RoundToInt(pos.y);
            pos.z = 0f;
            transform.localPosition = pos;
        }
    }

    public void SetTargetToFollow(Transform targetToFollowParam)
    {
        targetToFollow = targetToFollowParam;
        UpdatePositionBasedOnTarget(targetToFollow);
    }
}
