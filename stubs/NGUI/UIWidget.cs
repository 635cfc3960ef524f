// Stand-in for NGUI: UIWidget, a centred rectangle that keeps color, alpha, size and textures.
using UnityEngine;

public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected Material mMat;
    [SerializeField] protected Texture mTex;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(2, value); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(2, value); }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    public virtual Material material
    {
        get { return mMat; }
        set { mMat = value; }
    }

    public virtual Texture mainTexture
    {
        get { return mTex != null ? mTex : (mMat != null ? mMat.mainTexture : null); }
        set { mTex = value; }
    }

    /// <summary>
    /// Always centred on the transform's origin, for example 100 by 60 gives corners at plus or
    /// minus 50 and 30; NGUI's widget shifts its corners by its pivot, which this stub does not
    /// have.
    /// </summary>
    public override Vector3[] localCorners
    {
        get
        {
            float x = mWidth * 0.5f;
            float y = mHeight * 0.5f;
            return new[] { new Vector3(-x, -y), new Vector3(-x, y), new Vector3(x, y), new Vector3(x, -y) };
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; ++i)
            {
                c[i] = transform.TransformPoint(c[i]);
            }
            return c;
        }
    }

    protected override void OnAnchor()
    {
        Transform parent = transform.parent;
        Vector3 pos = transform.localPosition;
        float l = pos.x - mWidth * 0.5f, r = pos.x + mWidth * 0.5f, b = pos.y - mHeight * 0.5f, t = pos.y + mHeight * 0.5f;
        if (leftAnchor.target)
        {
            Vector3[] s = GetSides(leftAnchor, parent);
            l = Mathf.Lerp(s[0].x, s[2].x, leftAnchor.relative) + leftAnchor.absolute;
        }
        if (rightAnchor.target)
        {
            Vector3[] s = GetSides(rightAnchor, parent);
            r = Mathf.Lerp(s[0].x, s[2].x, rightAnchor.relative) + rightAnchor.absolute;
        }
        if (bottomAnchor.target)
        {
            Vector3[] s = GetSides(bottomAnchor, parent);
            b = Mathf.Lerp(s[0].y, s[2].y, bottomAnchor.relative) + bottomAnchor.absolute;
        }
        if (topAnchor.target)
        {
            Vector3[] s = GetSides(topAnchor, parent);
            t = Mathf.Lerp(s[0].y, s[2].y, topAnchor.relative) + topAnchor.absolute;
        }
        transform.localPosition = new Vector3((l + r) * 0.5f, (b + t) * 0.5f, pos.z);
        SetDimensions(Mathf.RoundToInt(r - l), Mathf.RoundToInt(t - b));
    }
}
