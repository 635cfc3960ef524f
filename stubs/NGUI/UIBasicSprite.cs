// Stand-in for NGUI: UIBasicSprite, the sprite/texture base keeping fill and flip values.
public abstract class UIBasicSprite : UIWidget
{
    public enum Flip
    {
        Nothing,
        Horizontally,
        Vertically,
        Both,
    }

    [UnityEngine.SerializeField] protected float mFillAmount = 1f;
    [UnityEngine.SerializeField] protected Flip mFlip = Flip.Nothing;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = UnityEngine.Mathf.Clamp01(value); }
    }

    public Flip flip
    {
        get { return mFlip; }
        set { mFlip = value; }
    }
}
