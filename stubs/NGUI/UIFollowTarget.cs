// Stand-in for NGUI HUDText: UIFollowTarget, keeping a UI object over a world target's screen point.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;
    public bool disableIfInvisible = true;

    int mIsVisible = -1;

    public void SetTarget(Transform t)
    {
        target = t;
        mIsVisible = -1;
        FindCameras();
    }

    void FindCameras()
    {
        if (target != null && gameCamera == null)
        {
            gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
        }
        if (uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
    }

    void Start()
    {
        FindCameras();
        Update();
    }

    void Update()
    {
        // Without a target or a camera this stub just returns and keeps its object, while
        // HUDText's UIFollowTarget destroys its object once the target is gone.
        if (target == null || gameCamera == null || uiCamera == null)
        {
            return;
        }
        Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
        int visible = (gameCamera.orthographic || pos.z > 0f) && pos.x > 0f && pos.x < 1f && pos.y > 0f && pos.y < 1f ? 1 : 0;
        if (visible == 1)
        {
            pos = uiCamera.ViewportToWorldPoint(pos);
            if (transform.parent != null)
            {
                pos = transform.parent.InverseTransformPoint(pos);
            }
            pos.z = 0f;
            transform.localPosition = pos;
        }
        if (mIsVisible != visible)
        {
            mIsVisible = visible;
            if (disableIfInvisible)
            {
                for (int i = 0; i < transform.childCount; ++i)
                {
                    transform.GetChild(i).gameObject.SetActive(visible == 1);
                }
            }
        }
    }
}
