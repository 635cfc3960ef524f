using UnityEngine;

public class ResizeFont : MonoBehaviour
{

    private Vector2 firstResolution;
    private Vector2 proportion;

    void Start()
    {
        // Reference resolution the label sizes were set for.
        firstResolution = new Vector2(1136.0f, 640.0f);
        startResize();
    }

    public void startResize()
    {
        if (firstResolution.x != Screen.width || firstResolution.y != Screen.height)//If screen resolutions are different then we have to resize fonts
            resize();
    }

    void resize()
    {
        proportion.x = Screen.width / firstResolution.x;//Calculate width relative
        proportion.y = Screen.height / firstResolution.y;//Calculate height relative
        // Only the height ratio scales the font. For example, at 1280x720 the ratio is 720/640 =
        // 1.125, so size 32 becomes 36. Each call scales the current size again.
        GetComponent<UILabel>().fontSize = (int)(GetComponent<UILabel>().fontSize * Mathf.Abs(proportion.y));//Set label font size relative to screen resolutions
    }
}
