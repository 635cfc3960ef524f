// Stand-in for NGUI: UIRect, the anchored rectangle base of widgets and panels.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        [System.NonSerialized] public UIRect rect;
        [System.NonSerialized] public Camera targetCam;

        public AnchorPoint() { }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }
    }

    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
        OnStart,
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchorsType = AnchorUpdate.OnUpdate;

    bool mAnchorsCached;
    bool mStarted;

    public Transform cachedTransform
    {
        get { return transform; }
    }

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    public abstract float alpha { get; set; }

    public abstract Vector3[] localCorners { get; }

    public abstract Vector3[] worldCorners { get; }

    public bool isAnchored
    {
        get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; }
    }

    public void ResetAnchors()
    {
        mAnchorsCached = true;
        foreach (AnchorPoint ap in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
        {
            ap.rect = ap.target ? ap.target.GetComponent<UIRect>() : null;
            ap.targetCam = ap.target && ap.rect == null ? ap.target.GetComponent<Camera>() : null;
        }
    }

    public void UpdateAnchors()
    {
        if (!mAnchorsCached)
        {
            ResetAnchors();
        }
        if (isAnchored)
        {
            OnAnchor();
        }
    }

    protected virtual void OnAnchor() { }

    /// <summary>
    /// Returns the four corners (bottom-left, top-left, top-right, bottom-right) of the target's
    /// area; NGUI's GetSides returns the midpoints of the left, top, right and bottom sides
    /// instead. OnAnchor here reads only corners 0 and 2, so the lerped edges come out the same.
    /// </summary>
    protected Vector3[] GetSides(AnchorPoint ap, Transform relativeTo)
    {
        Vector3[] c;
        if (ap.rect != null)
        {
            c = ap.rect.worldCorners;
        }
        else if (ap.targetCam != null)
        {
            float z = ap.targetCam.WorldToViewportPoint(transform.position).z;
            c = new[] { ap.targetCam.ViewportToWorldPoint(new Vector3(0f, 0f, z)), ap.targetCam.ViewportToWorldPoint(new Vector3(0f, 1f, z)),
                ap.targetCam.ViewportToWorldPoint(new Vector3(1f, 1f, z)), ap.targetCam.ViewportToWorldPoint(new Vector3(1f, 0f, z)) };
        }
        else
        {
            Vector3 p = ap.target.position;
            c = new[] { p, p, p, p };
        }
        for (int i = 0; i < 4; ++i)
        {
            c[i] = relativeTo != null ? relativeTo.InverseTransformPoint(c[i]) : c[i];
        }
        return c;
    }

    protected virtual void OnEnable()
    {
        mAnchorsCached = false;
        if (mStarted && updateAnchorsType == AnchorUpdate.OnEnable)
        {
            UpdateAnchors();
        }
    }

    protected void Start()
    {
        mStarted = true;
        if (updateAnchorsType != AnchorUpdate.OnUpdate)
        {
            UpdateAnchors();
        }
    }

    public void Update()
    {
        if (updateAnchorsType == AnchorUpdate.OnUpdate)
        {
            UpdateAnchors();
        }
    }
}
