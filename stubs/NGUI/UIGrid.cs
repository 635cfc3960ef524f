// Stand-in for NGUI: UIGrid, laying its active children out in cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                enabled = true;
            }
        }
    }

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf)
            {
                list.Add(t);
            }
        }
        return list;
    }

    public void AddChild(Transform trans)
    {
        if (trans != null)
        {
            trans.parent = transform;
            ResetPosition(GetChildList());
        }
    }

    public bool RemoveChild(Transform t)
    {
        List<Transform> list = GetChildList();
        if (list.Remove(t))
        {
            ResetPosition(list);
            return true;
        }
        return false;
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        Reposition();
        enabled = false;
    }

    public virtual void Reposition()
    {
        // Children keep their hierarchy order, with no sorting, no pivot offset and no
        // onReposition callback, all of which NGUI's UIGrid can apply when it repositions.
        ResetPosition(GetChildList());
    }

    protected void ResetPosition(List<Transform> list)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int cell = maxPerLine > 0 ? i % maxPerLine : i;
            Transform t = list[i];
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * cell, -cellHeight * line, z)
                : new Vector3(cellWidth * line, -cellHeight * cell, z);
        }
    }
}
