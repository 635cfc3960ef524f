/*
 * Base for item data components that load template and per-instance string data and write
 * persistence data.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AbstractItemData : MonoBehaviour
{
    public abstract void SetupMatrixData(Dictionary<string, string> data);
    public abstract void SetupInstanceData(Dictionary<string, string> data);
    public abstract void GeneratePersistenceData(Dictionary<string, string> data);
}
