/*
 * Springs a scroll view's panel so a target's position lands at the panel's center, moving only
 * along the axes the scroll view allows. The panel is found on Awake, and any call before then
 * does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollView))]
public class UICenterScroll : MonoBehaviour
{
    [SerializeField]
    private float springStrength = 8f;

    private UIScrollView scrollView;

    private void Awake()
    {
        scrollView = GetComponent<UIScrollView>();
    }

    public void CenterOn(Transform target)
    {
        // Returns silently when the target, the scroll view or its panel is missing.
        if (target == null || scrollView == null || scrollView.panel == null)
            return;

        Vector3[] corners = scrollView.panel.worldCorners;
        // The midpoint of opposite corners 0 and 2 is the panel's world-space center.
        Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
        Transform panelTransform = scrollView.panel.cachedTransform;
        // Measured in panel-local space, so the offset matches the panel's localPosition units.
        Vector3 offset = panelTransform.InverseTransformPoint(target.position) - panelTransform.InverseTransformPoint(panelCenter);
        if (!scrollView.canMoveHorizontally)
            offset.x = 0f;
        if (!scrollView.canMoveVertically)
            offset.y = 0f;
        // Z is zeroed so the spring never changes the panel's depth.
        offset.z = 0f;

        // Moving the panel by minus the offset brings the target to the center. A target 100 units
        // right of center shifts the panel's local x by -100.
        SpringPanel.Begin(scrollView.panel.cachedGameObject, panelTransform.localPosition - offset, springStrength);
    }
}
