/*
 * Stores one integer count of extra slots for an item in a Unity-serialized field, which
 * SetupMatrixData fills from matrix data.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ItemsSystem/Data/ExtraSlotsData")]
public class ExtraSlotsData : AbstractItemData {
  [SerializeField]
  private int extraSlots;
  
  #region getter/setter
  
  public int ExtraSlots {
    get {
      return this.extraSlots;
    }
    set {
      this.extraSlots = value;
    }
  }
  #endregion
  
  public override void SetupMatrixData(Dictionary<string, string> data) {
    ExtraSlots = DictionaryUtils.SafeCastSelectValue<int, string>(data, "ExtraSlots");
  }
  
  /// <summary>
  /// Empty, as is GeneratePersistenceData, so the count is never taken from or written to saved
  /// data.
  /// </summary>
  public override void SetupInstanceData(Dictionary<string, string> data) {
  }
  
  public override void GeneratePersistenceData(Dictionary<string, string> data) {
  }
}
