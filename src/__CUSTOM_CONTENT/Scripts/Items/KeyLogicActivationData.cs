/*
 * Holds a key string, a float activation radius and an integer effectiveness for an item,
 * serialized by Unity and filled only from matrix data; nothing here is per-instance or saved.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ItemsSystem/Data/KeyLogicActivationData")]
public class KeyLogicActivationData : AbstractItemData {
  [SerializeField]
  private string        key;
  [SerializeField]
  private float         activationRadius;
  [SerializeField]
  private int           effectiveness;
  
  #region getter/setter
  public string Key {
    get {
      return this.key;
    }
    set {
      this.key = value;
    }
  }
  
  public int Effectiveness {
    get {
      return this.effectiveness;
    }
    set {
      this.effectiveness = value;
    }
  }

  public float ActivationRadius {
    get {
      return this.activationRadius;
    }
    set {
      this.activationRadius = value;
    }
  }
  #endregion

  /// <summary>
  /// Writes the backing fields directly instead of going through the properties; the result is the
  /// same because each setter only stores its value.
  /// </summary>
  public override void SetupMatrixData(Dictionary<string, string> data) {
    key                   = DictionaryUtils.SafeCastSelectValue<string, string>(data, "Key");
    activationRadius      = DictionaryUtils.SafeCastSelectValue<float, string>(data, "ActivationRadius");
    effectiveness         = DictionaryUtils.SafeCastSelectValue<int, string>(data, "Effectiveness");
  }
  
  /// <summary>
  /// Empty, as is GeneratePersistenceData.
  /// </summary>
  public override void SetupInstanceData(Dictionary<string, string> data) {
  }
  
  public override void GeneratePersistenceData(Dictionary<string, string> data) {
  }
}
