/*
 * Preset element giving a 1 to 100 percent chance of drawing one item id from the named bundle.
 */
using UnityEngine;

[System.Serializable]
public struct PresetDataElement
{
    [Range(1,100)]
    public int percent;
    public string bundleName;

    public PresetDataElement(int percent, string bundleName)
    {
        this.percent = percent;
        this.bundleName = bundleName;
    }
}
