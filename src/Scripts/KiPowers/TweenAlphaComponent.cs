/*
 * Fades the material alpha of every child renderer between from and to over duration seconds,
 * forward or in reverse. Awake reads where the first renderer's alpha sits on that range, so a
 * play continues from the current look. Update stops moving once it reaches an end.
 */
using UnityEngine;

public class TweenAlphaComponent : MonoBehaviour
{
    [SerializeField] private float from = 0f;
    [SerializeField] private float to = 1f;
    [SerializeField] private float duration = 1f;

    private Renderer[] renderers;
    private float factor;
    private float direction;

    private void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>(true);
        // When from equals to, the division would be by zero, so factor stays 0.
        if (renderers.Length > 0 && !Mathf.Approximately(from, to))
            factor = Mathf.Clamp01((renderers[0].material.color.a - from) / (to - from));
    }

    public void PlayForward()
    {
        direction = 1f;
        enabled = true;
    }

    public void PlayReverse()
    {
        direction = -1f;
        enabled = true;
    }

    private void Update()
    {
        if (direction == 0f)
            return;

        // A zero or negative duration jumps straight to the end in the play direction.
        factor = duration > 0f ? Mathf.Clamp01(factor + direction * Time.deltaTime / duration) : (direction > 0f ? 1f : 0f);
        float alpha = Mathf.Lerp(from, to, factor);
        for (int i = 0; i < renderers.Length; i++)
        {
            Color color = renderers[i].material.color;
            color.a = alpha;
            renderers[i].material.color = color;
        }

        // The clamp makes the ends exact, so these equality checks end the tween.
        if (factor == 0f || factor == 1f)
            direction = 0f;
    }
}
