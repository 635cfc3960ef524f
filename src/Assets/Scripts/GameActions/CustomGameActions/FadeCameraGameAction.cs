/*
 * When the GameAction activates, it fades the camera's fade sprite between two alpha values over a
 * set duration. Activation applies the starting colour and turns on per-frame updating. Update
 * then advances a timer and reports completion once the duration has passed.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/FadeCamera")]
public class FadeCameraGameAction : MonoBehaviour
{
    [SerializeField, Range(0, 1)]
    private float initialAlpha = default;
    [SerializeField, Range(0, 1)]
    private float finalAlpha = default;
    [SerializeField]
    private float effectDuration = default;

    private GameAction sequenceObject;
    private CameraController cameraController;
    /// <summary>
    /// Black; only the alpha channel ever changes.
    /// </summary>
    private Color fadeColor = new Color(0, 0, 0);
    private float timer;
    private bool updateOn;

    private void Start()
    {
        cameraController = CameraController.Instance;
        sequenceObject = GetComponent<GameAction>();
        sequenceObject.OnActivate += ObjectOnActivated;
    }

    void Update()
    {
        if (updateOn)
        {
            timer += Time.deltaTime;
            // Example: with a duration of 2, after 1 s of accumulated time the value is 0.5 and
            // alpha is midway. Mathf.Lerp clamps, so past 1 the alpha sits at finalAlpha, and Done
            // fires on the first frame where the value exceeds 1.
            float normalizedValue = timer / effectDuration;
            fadeColor.a = Mathf.Lerp(initialAlpha, finalAlpha, normalizedValue);
            cameraController.FadeEffectSpriteRenderer.color = fadeColor;

            if (normalizedValue > 1)
            {
                sequenceObject.Done();
                updateOn = false;
            }
        }
    }

    private void ObjectOnActivated(GameAction obj)
    {
        updateOn = true;
        fadeColor.a = initialAlpha;
        cameraController.FadeEffectSpriteRenderer.color = fadeColor;
    }
}
