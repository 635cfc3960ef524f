/*
 * Swaps the sprite on this object's SpriteRenderer among three parry signal images.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SwitchParrySignalVisual : MonoBehaviour
{
    [SerializeField]
    private Sprite normalParrySignal;
    [SerializeField]
    private Sprite simultaneousParrySignal;
    [SerializeField]
    private Sprite specialSignalSprite;

    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        // Setters called before Awake would find no renderer cached.
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void SetNormalSignal()
    {
        spriteRenderer.sprite = normalParrySignal;
    }

    public void SetSimultaneousSignal()
    {
        spriteRenderer.sprite = simultaneousParrySignal;
    }

    public void SetSpecialSignal()
    {
        spriteRenderer.sprite = specialSignalSprite;
    }
}
