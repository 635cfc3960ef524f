/*
 * Shows a combat sprite that fades in, holds at full opacity and fades out while its width tween
 * plays in reverse, then destroys its own GameObject. StartConfigureSprite sets the sprite name,
 * plays the width tween forward and starts the sequence. Update then drives the states in order
 * FADE_IN, BETWEEN_FADES and FADE_OUT. Each state damps the alpha of colorTarget with
 * Mathf.SmoothDamp and copies that colour to the sprite every frame.
 */
using UnityEngine;

public class UIHudCombatSprites : MonoBehaviour
{
    [SerializeField]
    private UISprite sprite = null;

    [SerializeField]
    private float fadeInTime = 0.1f;

    [SerializeField]
    private float betweenFadeTime = 1.25f;

    [SerializeField]
    private float fadeOutTime = 0.35f;

    [SerializeField]
    private TweenWidth tween = null;

    private FadeState fadeState;
    private float currentFadeStateTime;
    private float alphaSmoothDampVel;
    private Color colorTarget;
    private float maxTimeOnFadeOut;

    void Awake()
    {
        fadeState = FadeState.NONE;
        currentFadeStateTime = 0f;
        alphaSmoothDampVel = 0f;
        sprite.color = Color.clear;
        colorTarget = Color.white;
        // SmoothDamp only approaches 0 asymptotically, so the fade-out is capped at twice
        // fadeOutTime (0.7 s with the default 0.35) in case alpha never drops below 0.01.
        maxTimeOnFadeOut = fadeOutTime * 2f;
    }

    void Update()
    {
        if (fadeState != FadeState.NONE)
        {
            if (fadeState == FadeState.FADE_IN)
            {
                colorTarget.a = Mathf.SmoothDamp(colorTarget.a, 1f, ref alphaSmoothDampVel, fadeInTime);
                sprite.color = colorTarget;

                currentFadeStateTime += Time.deltaTime;
                // The state changes on alpha, not elapsed time; with the 0.1 s smooth time alpha
                // passes 0.95 within a few tenths of a second.
                if (colorTarget.a > 0.95f)
                {
                    fadeState = FadeState.BETWEEN_FADES;
                    currentFadeStateTime = 0f;
                }
            }

            else if (fadeState == FadeState.BETWEEN_FADES)
            {
                // Alpha keeps damping toward 1 during the hold, so it finishes climbing from just
                // above 0.95 to full opacity.
                colorTarget.a = Mathf.SmoothDamp(colorTarget.a, 1f, ref alphaSmoothDampVel, fadeInTime);
                sprite.color = colorTarget;

                currentFadeStateTime += Time.deltaTime;
                if (currentFadeStateTime > betweenFadeTime)
                {
                    fadeState = FadeState.FADE_OUT;
                    currentFadeStateTime = 0f;
                    // Zeroing the velocity makes the fade-out start from rest instead of carrying
                    // the upward velocity left over from the fade-in.
                    alphaSmoothDampVel = 0f;

                    tween.from = 1;
                    // The reverse width tween lasts four times fadeOutTime (1.4 s by default),
                    // which is longer than the 0.7 s cap, so the object can be destroyed before
                    // the tween ends.
                    tween.duration = fadeOutTime * 4f;
                    tween.PlayReverse();
                }
            }

            else if (fadeState == FadeState.FADE_OUT)
            {
                colorTarget.a = Mathf.SmoothDamp(colorTarget.a, 0f, ref alphaSmoothDampVel, fadeOutTime);
                sprite.color = colorTarget;

                currentFadeStateTime += Time.deltaTime;
                if (colorTarget.a < 0.01f || currentFadeStateTime > maxTimeOnFadeOut)
                {
                    fadeState = FadeState.NONE;
                    currentFadeStateTime = 0f;
                    Destroy(gameObject);
                }
            }

            else
            {
                Debug.LogWarning("[UIHudFloatingText] Invalid state: " + fadeState, this);
            }
        }
    }

    /// <summary>
    /// Calling this again in the middle of a sequence returns to FADE_IN from the current alpha,
    /// keeping the current damping velocity.
    /// </summary>
    public void StartConfigureSprite(string spriteName)
    {
        tween.PlayForward();
        sprite.spriteName = spriteName;
        fadeState = FadeState.FADE_IN;
    }

    private enum FadeState { NONE, FADE_IN, BETWEEN_FADES, FADE_OUT }
}
