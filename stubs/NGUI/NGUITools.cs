// Stand-in for NGUI: NGUITools, the hierarchy helpers the game and the stand-in use.
using UnityEngine;

public static class NGUITools
{
    public static void SetActiveSelf(GameObject go, bool state)
    {
        if (go != null && go.activeSelf != state)
        {
            go.SetActive(state);
        }
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go != null ? go.GetComponentInParent<T>() : null;
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        return trans != null ? trans.gameObject.GetComponentInParent<T>() : null;
    }

    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (UICamera uic in UICamera.list)
        {
            Camera c = uic.cachedCamera;
            if (c != null && (c.cullingMask & mask) != 0)
            {
                return c;
            }
        }
        Camera cam = Camera.main;
        if (cam != null && (cam.cullingMask & mask) != 0)
        {
            return cam;
        }
        foreach (Camera c in Camera.allCameras)
        {
            if (c != null && c.enabled && (c.cullingMask & mask) != 0)
            {
                return c;
            }
        }
        return null;
    }
}
