// Stand-in for NGUI: UIRoot, the top of a UI hierarchy with its virtual screen height.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    public int manualHeight = 720;

    public int activeHeight
    {
        get { return manualHeight; }
    }

    public float pixelSizeAdjustment
    {
        get { return (float)activeHeight / Screen.height; }
    }

    protected virtual void OnEnable()
    {
        list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }
}
