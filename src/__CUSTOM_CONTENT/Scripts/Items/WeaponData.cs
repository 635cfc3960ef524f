/*
 * Holds a weapon's definition: a graphic object id, category and class enums, free-text
 * subcategory and specimen names, seven float combat stats and a projectile id. SetupMatrixData
 * fills all thirteen serialized fields from a string-keyed dictionary through
 * DictionaryUtils.SafeCastSelectValue, converting to int, float or the nested enums. The instance
 * and persistence overrides are empty, so nothing here is saved or restored per item.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ItemsSystem/Data/WeaponData")]
public class WeaponData : AbstractItemData {
  /// <summary>
  /// None is 0, the default for an unassigned weaponCategory; values are serialized by position, so
  /// reordering shifts what existing assets hold.
  /// </summary>
  public enum CategoryEnum {
    None,
    Blade,
    Blunt,
    Pole,
    Ranged,
    Flexible
  }
  
  /// <summary>
  /// Unlike the other enums, 0 here is Unarmed and NONE is the last member (16). A weaponClass that
  /// was never assigned, or was set to the type's default, therefore reads as Unarmed rather than
  /// NONE. Adding members between Grenade and NONE changes NONE's number.
  /// </summary>
  public enum ClassEnum {
    Unarmed,
    OneHandedSwift,
    TwoHandedSwift,
    OneHandedBulky,
    TwoHandedBulky,
    Spear,
    Polearm,
    Staff,
    Bastard,
    Throw,
    LongBow,
    ShortBow,
    Chained,
    Rifle,
    Pistol,
    Grenade,
    NONE,
  }
  
  [SerializeField]
  private int           graphicObjectId;
  [SerializeField]
  private CategoryEnum  weaponCategory;
  /// <summary>
  /// Subcategory and specimen are free strings, not enums, so any value in the data is kept as is.
  /// </summary>
  [SerializeField]
  private string        weaponSubCategory;
  [SerializeField]
  private string        weaponSpecimen;
  [SerializeField]
  private ClassEnum     weaponClass;
  /// <summary>
  /// The seven float stats below are stored as read; nothing here checks their range or sign.
  /// </summary>
  [SerializeField]
  private float         range;
  [SerializeField]
  private float         arc;
  [SerializeField]
  private float         damage;
  [SerializeField]
  private float         rate;
  [SerializeField]
  private float         speed;
  [SerializeField]
  private float         defense;
  [SerializeField]
  private float         critical;
  /// <summary>
  /// The projectile id is kept as a string, separate from the int GraphicObjectId.
  /// </summary>
  [SerializeField]
  private string        projectileId;

  #region getter/setter
  public int GraphicObjectId {
    get {
      return this.graphicObjectId;
    }
    set {
      this.graphicObjectId = value;
    }
  }
  
  public CategoryEnum WeaponCategory {
    get {
      return this.weaponCategory;
    }
    set {
      this.weaponCategory = value;
    }
  }
  public string WeaponSubCategory {
    get {
      return this.weaponSubCategory;
    }
    set {
      this.weaponSubCategory = value;
    }
  }
  public string WeaponSpecimen {
    get {
      return this.weaponSpecimen;
    }
    set {
      this.weaponSpecimen = value;
    }
  }
  public ClassEnum WeaponClass {
    get {
      return this.weaponClass;
    }
    set {
      this.weaponClass = value;
    }
  }
  
  public float Range {
    get {
      return this.range;
    }
    set {
      this.range = value;
    }
  }
  
  public float Arc {
    get {
      return this.arc;
    }
    set {
      this.arc = value;
    }
  }
  
  public float Damage {
    get {
      return this.damage;
    }
    set {
      this.damage = value;
    }
  }
  
  public float Rate {
    get {
      return this.rate;
    }
    set {
      this.rate = value;
    }
  }
  
  public float Speed {
    get {
      return this.speed;
    }
    set {
      this.speed = value;
    }
  }
  
  public float Defense {
    get {
      return this.defense;
    }
    set {
      this.defense = value;
    }
  }
  
  public float Critical {
    get {
      return this.critical;
    }
    set {
      this.critical = value;
    }
  }

  public string ProjectileId {
    get {
      return this.projectileId;
    }
    set {
      this.projectileId = value;
    }
  }
  #endregion

  /// <summary>
  /// Assigns all thirteen properties unconditionally, replacing any Inspector values; the keys
  /// match the property names exactly.
  /// </summary>
  public override void SetupMatrixData(Dictionary<string, string> data) {
    GraphicObjectId     = DictionaryUtils.SafeCastSelectValue<int, string>(data, "GraphicObjectId");
    WeaponCategory      = DictionaryUtils.SafeCastSelectValue<CategoryEnum, string>(data, "WeaponCategory");
    WeaponSubCategory   = DictionaryUtils.SafeCastSelectValue<string, string>(data, "WeaponSubCategory");
    WeaponSpecimen      = DictionaryUtils.SafeCastSelectValue<string, string>(data, "WeaponSpecimen");
    WeaponClass         = DictionaryUtils.SafeCastSelectValue<ClassEnum, string>(data, "WeaponClass");
    Range               = DictionaryUtils.SafeCastSelectValue<float, string>(data, "Range");
    Arc                 = DictionaryUtils.SafeCastSelectValue<float, string>(data, "Arc");
    Damage              = DictionaryUtils.SafeCastSelectValue<float, string>(data, "Damage");
    Rate                = DictionaryUtils.SafeCastSelectValue<float, string>(data, "Rate");
    Speed               = DictionaryUtils.SafeCastSelectValue<float, string>(data, "Speed");
    Defense             = DictionaryUtils.SafeCastSelectValue<float, string>(data, "Defense");
    Critical            = DictionaryUtils.SafeCastSelectValue<float, string>(data, "Critical");
    ProjectileId        = DictionaryUtils.SafeCastSelectValue<string, string>(data, "ProjectileId");
  }
  
  /// <summary>
  /// Empty, as is GeneratePersistenceData, so weapon stats are never written to saved instance
  /// data.
  /// </summary>
  public override void SetupInstanceData(Dictionary<string, string> data) {
  }
  
  public override void GeneratePersistenceData(Dictionary<string, string> data) {
  }
}
