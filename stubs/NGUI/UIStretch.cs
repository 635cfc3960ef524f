// Stand-in for NGUI: UIStretch, sizing its widget to the screen or a container.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
    /// <summary>
    /// Only four styles exist here, while NGUI's UIStretch also has BasedOnHeight and keep-ratio
    /// fill and fit styles.
    /// </summary>
    public enum Style
    {
        None,
        Horizontal,
        Vertical,
        Both,
    }

    public GameObject container;
    public Style style = Style.None;
    public bool runOnlyOnce = true;
    public Vector2 relativeSize = Vector2.one;

    void Start()
    {
        Update();
    }

    void Update()
    {
        UIWidget w = GetComponent<UIWidget>();
        UIWidget c = container != null ? container.GetComponent<UIWidget>() : null;
        if (w != null && style != Style.None)
        {
            float width = (c != null ? c.width : Screen.width) * relativeSize.x;
            float height = (c != null ? c.height : Screen.height) * relativeSize.y;
            if (style != Style.Vertical)
            {
                w.width = Mathf.RoundToInt(width);
            }
            if (style != Style.Horizontal)
            {
                w.height = Mathf.RoundToInt(height);
            }
        }
        if (runOnlyOnce)
        {
            enabled = false;
        }
    }
}
