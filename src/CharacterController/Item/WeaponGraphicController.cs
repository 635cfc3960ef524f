/*
 * Shows and fades a weapon trail. Awake saves the trail's start color and makes the trail fully
 * transparent. OnFxStart activates the trail with the saved color. OnFxEnd sets a flag that makes
 * Update fade the alpha to zero and then disable the trail.
 */
using UnityEngine;

public class WeaponGraphicController : MonoBehaviour {

    [SerializeField]
    private BushidoTrail trail;

    [SerializeField]
    private float trailFadeTime = 1f;

    private Color trailColor;
    private Color targetColor;
    private bool trailFadeOut;
    private float trailFadeCurrentTime;

    void Awake() {
        if (trail != null) {
            targetColor = new Color(trail.startColor.r, trail.startColor.g, trail.startColor.b, 0f);
            trailColor = trail.startColor;
            trail.startColor = targetColor;
        }
    }

    public void OnFxStart() {
        if (trail != null) {
            trail.gameObject.SetActive(true);
            trailFadeOut = false;
            trail.startColor = trailColor;
        }
    }

    public void OnFxEnd() {
        if (trail != null) {
            trailFadeOut = true;
        }
    }

    void Update() {
        // The flag is only set when trail exists, which is why trail is not null-checked here.
        if (trailFadeOut == true) {            
            if (trail.startColor.a > 0) {
                trailFadeCurrentTime += Time.deltaTime;
                // Lerps from the current alpha each frame, so the fade slows as it goes and
                // reaches zero once elapsed time reaches trailFadeTime.
                float alpha = Mathf.Clamp01(Mathf.Lerp(trail.startColor.a, targetColor.a, trailFadeCurrentTime / trailFadeTime));
                Color currentColor = new Color(trail.startColor.r, trail.startColor.g, trail.startColor.b, alpha);
                trail.startColor = currentColor;
            }
            else {
                trailFadeOut = false;
                trailFadeCurrentTime = 0;
                trail.gameObject.SetActive(false);
            }
        }
    }
}
