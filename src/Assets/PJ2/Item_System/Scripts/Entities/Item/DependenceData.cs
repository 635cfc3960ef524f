/*
 * Item data component holding the id of another item, read from template data; instance setup and
 * persistence data do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ItemsSystem/Data/DependenceData")]
public class DependenceData : AbstractItemData
{
    [SerializeField] private string dependenceItemId;

    public string DependenceItemId { get => dependenceItemId; set => dependenceItemId = value; }

    public override void SetupMatrixData(Dictionary<string, string> data)
    {
        DependenceItemId = DictionaryUtils.SafeCastSelectValue<string, string>(data, "DependenceItemId");
    }
    public override void SetupInstanceData(Dictionary<string, string> data) { }
    public override void GeneratePersistenceData(Dictionary<string, string> data) { }
}
