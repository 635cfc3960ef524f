/*
 * Holds one item effect: an effect id, three string arguments, a description and an integer
 * duration, kept in Unity-serialized private fields behind plain get/set properties.
 * SetupMatrixData fills every field from a string-keyed dictionary through
 * DictionaryUtils.SafeCastSelectValue, converting Duration to int. The instance and persistence
 * overrides are empty, so these values are never written to or read back from saved instance data.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ItemsSystem/Data/EffectData")]
public class EffectData : AbstractItemData {
  [SerializeField]
  private string        effectId;
  [SerializeField]
  private string        arg0;
  [SerializeField]
  private string        arg1;
  [SerializeField]
  private string        arg2;
  [SerializeField]
  private string        effectDescription;
  [SerializeField]
  private int           duration;
  
  #region getter/setter
  
  public string EffectId {
    get {
      return this.effectId;
    }
    set {
      this.effectId = value;
    }
  }
  
  public string Arg0 {
    get {
      return this.arg0;
    }
    set {
      this.arg0 = value;
    }
  }
  
  public string Arg1 {
    get {
      return this.arg1;
    }
    set {
      this.arg1 = value;
    }
  }
  
  public string Arg2 {
    get {
      return this.arg2;
    }
    set {
      this.arg2 = value;
    }
  }
  
  public string EffectDescription {
    get {
      return this.effectDescription;
    }
    set {
      this.effectDescription = value;
    }
  }
  
  public int Duration {
    get {
      return this.duration;
    }
    set {
      this.duration = value;
    }
  }
  #endregion
  
  /// <summary>
  /// Assigns all six fields unconditionally, so any value set in the Inspector is replaced once
  /// this runs.
  /// </summary>
  public override void SetupMatrixData(Dictionary<string, string> data) {
    this.EffectId = DictionaryUtils.SafeCastSelectValue<string, string>(data, "EffectId");
    this.Arg0 = DictionaryUtils.SafeCastSelectValue<string, string>(data, "Arg0");
    this.Arg1 = DictionaryUtils.SafeCastSelectValue<string, string>(data, "Arg1");
    this.Arg2 = DictionaryUtils.SafeCastSelectValue<string, string>(data, "Arg2");
    this.EffectDescription = DictionaryUtils.SafeCastSelectValue<string, string>(data, "EffectDescription");
    this.Duration = DictionaryUtils.SafeCastSelectValue<int, string>(data, "Duration");
  }
  
  /// <summary>
  /// Empty, like GeneratePersistenceData below, so nothing in this component varies per item
  /// instance.
  /// </summary>
  public override void SetupInstanceData(Dictionary<string, string> data) {
  }
  
  public override void GeneratePersistenceData(Dictionary<string, string> data) {
  }
}
