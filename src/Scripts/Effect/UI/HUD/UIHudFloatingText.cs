/*
 * Animates one floating HUD label. PopulateFloatingText sets its text, colour and start position
 * and starts the clock; Update then fades the label in, holds it, fades it out and destroys the
 * object. Only damage text also rises, by riseDistance spread over the whole run.
 */
using UnityEngine;

public class UIHudFloatingText : MonoBehaviour
{
    [SerializeField]
    private UILabel label = null;

    [SerializeField]
    private float fadeInTime = 0.1f;

    [SerializeField]
    private float betweenFadeTime = 0.6f;

    [SerializeField]
    private float fadeOutTime = 0.35f;

    [SerializeField]
    private float riseDistance = 0.15f;

    private Vector3 startPosition;
    private HudManager.FloatingTextType type;
    private float currentTime;
    private bool playing;

    public void PopulateFloatingText(string text, Color color, HudManager.FloatingTextType floatingTextType, Vector3 position, float viewportOffsetY)
    {
        label.text = text;
        label.color = color;
        // Starts invisible so the first frame begins the fade-in from zero.
        label.alpha = 0f;
        type = floatingTextType;
        startPosition = position;
        currentTime = 0f;
        playing = true;
    }

    private void Update()
    {
        if (!playing)
            return;

        currentTime += Time.deltaTime;
        // With the defaults the run lasts 0.1 + 0.6 + 0.35 = 1.05 seconds; at 0.8 seconds the
        // alpha is (1.05 - 0.8) / 0.35, about 0.71.
        float totalTime = fadeInTime + betweenFadeTime + fadeOutTime;

        if (currentTime < fadeInTime)
            label.alpha = currentTime / fadeInTime;
        else if (currentTime < fadeInTime + betweenFadeTime)
            label.alpha = 1f;
        else
            label.alpha = Mathf.Clamp01((totalTime - currentTime) / fadeOutTime);

        if (type == HudManager.FloatingTextType.DamegeText)
            transform.position = startPosition + Vector3.up * riseDistance * Mathf.Clamp01(currentTime / totalTime);

        if (currentTime >= totalTime)
        {
            // Cleared before Destroy so no later frame runs the fade again.
            playing = false;
            Destroy(gameObject);
        }
    }
}
