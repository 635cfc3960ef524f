// Stand-in for NGUI: UIDragScrollView, passing presses and drags on its object to a scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnEnable()
    {
        if (scrollView == null)
        {
            scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        }
    }

    void OnPress(bool pressed)
    {
        if (scrollView != null && enabled && gameObject.activeInHierarchy)
        {
            scrollView.Press(pressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (scrollView != null && enabled && gameObject.activeInHierarchy)
        {
            scrollView.Drag();
        }
    }
}
