// Stand-in for NGUI: UIPanel, keeping its alpha and clipping region.
using UnityEngine;

public class UIPanel : UIRect
{
    public enum Clipping
    {
        None,
        SoftClip,
    }

    [SerializeField] float mAlpha = 1f;
    [SerializeField] Clipping mClipping = Clipping.None;
    [SerializeField] Vector4 mClipRange = Vector4.zero;
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }

    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    public Vector4 finalClipRegion
    {
        get
        {
            // The clip offset is added even without clipping, and the unclipped size is raw screen
            // pixels; NGUI's UIPanel gives (0, 0, view size) with no offset when clipping is None.
            Vector4 r = mClipping != Clipping.None ? mClipRange : new Vector4(0f, 0f, Screen.width, Screen.height);
            return new Vector4(r.x + mClipOffset.x, r.y + mClipOffset.y, r.z, r.w);
        }
    }

    public override Vector3[] localCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - r.z * 0.5f, x1 = r.x + r.z * 0.5f, y0 = r.y - r.w * 0.5f, y1 = r.y + r.w * 0.5f;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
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
}
