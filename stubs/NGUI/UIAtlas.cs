// Stand-in for NGUI: UIAtlas and UISpriteData, the named sprites an atlas holds.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x;
    public int y;
    public int width;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

    public List<UISpriteData> spriteList
    {
        get { return mSprites; }
        set { mSprites = value ?? new List<UISpriteData>(); }
    }

    /// <summary>
    /// Lookup covers only this atlas's own list, while NGUI's UIAtlas passes the call to its
    /// replacement atlas when one is set.
    /// </summary>
    public UISpriteData GetSprite(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            foreach (UISpriteData sd in mSprites)
            {
                if (sd.name == name)
                {
                    return sd;
                }
            }
        }
        return null;
    }
}
