/*
 * Describes an item's core definition: identity, prefab and slot kind, classification enums,
 * presentation strings, flags for use and trade, and a quantity and price. SetupMatrixData copies
 * all 28 serialized fields from a string-keyed dictionary through
 * DictionaryUtils.SafeCastSelectValue, converting to bool, int or the nested enums as each
 * property needs. Quantity is the only per-instance value. GeneratePersistenceData writes it with
 * Id into a save dictionary, and SetupInstanceData reads it back, so a saved stack size replaces
 * the matrix one when instance setup follows matrix setup.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemData : AbstractItemData {
  /// <summary>
  /// Unity serializes enum fields by their integer value, so inserting or reordering members
  /// changes what existing assets hold. Item_Armor is 14 now; a new member inserted before it would
  /// take 14, and stored Item_Armor values would then read as that new member. The same holds for
  /// every enum in these classes.
  /// </summary>
  public enum PrefabIdEnum {
    None,
    Weapon_Melee_1hSlash,
    Weapon_Melee_2hSlash,
    Weapon_Melee_1hCrush,
    Weapon_Melee_2hCrush,
    Weapon_Melee_Spear,
    Weapon_Melee_Polearm,
    Weapon_Throw,
    Weapon_Chained,
    Weapon_Ranged,
    Item_DoUndo,
    Item_Normal,
    Item_UsedOnPack,
    Item_ExtraSlots,
    Item_Armor
  }
  
  /// <summary>
  /// Runs from None (0) to Celestial (9); DumbCollectableItemComponent passes Quality together with
  /// SpriteIconName to the map icon's SetSprite.
  /// </summary>
  public enum QualityEnum {
    None,
    Low,
    Regular,
    Superior,
    Masterful,
    Magnificent,
    Demonic,
    Mythical,
    Imperial,
    Celestial
  }
  
  /// <summary>
  /// None is 0, which is also the value of a slotType field that was never assigned.
  /// </summary>
  public enum SlotTypeEnum {
    None,
    Weapon,
    Helm,
    Armor,
    Miscellaneous,
    Ready,
    Backpack,
    Shoulder,
    Face,
    Neck,
    Body,
    Waist,
    Feet,
    Finger,
    Fan
  }
  
  /// <summary>
  /// As with the others, None (0) is the default, and once serialized, members are matched by
  /// position, not by name.
  /// </summary>
  public enum SubtypeEnum {
    None,
    Melee,
    Ranged,
    Throw,
    Armor,
    Helm,
    Attire,
    Arrow,
    Bullet,
    Oil,
    Incense,
    Mon,
    Ration,
    Food,
    Drink,
    Aid,
    Charm,
    Mirror,
    Lock,
    Lantern,
    Burner,
    Adventure,
    Slot,
    Potion,
    Gem,
    Jewel,
    Upgrade,
    Pauldron,
    Ingot,
    Ore,
    Scroll,
    Herb,
    Artwork
  }
  
  public enum ThemeEnum {
    None,
    Wave,
    Forest,
    Wind,
    Mountain,
    Fire,
    Horse,
    Hawk,
    Dragonfly,
    Kamikase,
    Ichimonji,
    Moon,
    Rain,
    Sting,
    Phoenix,
    Dragon,
    Tengu,
    Oni,
    Muramasa
  }
  
  /// <summary>
  /// Fitting (7) and Fittings (15) are distinct values, so a check against one does not match items
  /// typed with the other.
  /// </summary>
  public enum TypeEnum {
    None,
    Weapon,
    Armor,
    Helm,
    Consumable,
    Special,
    Usable,
    Fitting,
    Munition,
    Pack,
    Quest,
    Treasure,
    Attire,
    Craft,
    Micellaneous,
    Fittings
  }
  
  /// <summary>
  /// Id is one of the two values GeneratePersistenceData saves, alongside Quantity.
  /// </summary>
  [SerializeField]
  private string        id;
  [SerializeField]
  private PrefabIdEnum  prefabId;
  [SerializeField]
  private SlotTypeEnum  slotType;
  [SerializeField]
  private string        bundleName;
  /// <summary>
  /// The Has* flags below share names with EffectData, WeaponData, ExtraSlotsData and
  /// KeyLogicActivationData. They are plain values read from matrix data, and nothing in these
  /// classes checks them against each other.
  /// </summary>
  [SerializeField]
  private bool          hasAttrition;
  [SerializeField]
  private bool          hasDependence;
  [SerializeField]
  private bool          hasEffect;
  [SerializeField]
  private bool          hasWeapon;
  [SerializeField]
  private bool          hasExtraSlots;
  [SerializeField]
  private bool          hasKeyLogicActivation;
  [SerializeField]
  private string        name;
  [SerializeField]
  private TypeEnum      type;
  [SerializeField]
  private SubtypeEnum   subtype;
  [SerializeField]
  private string        description;
  /// <summary>
  /// Sprite name handed to the map icon together with Quality when a collectable is set up.
  /// </summary>
  [SerializeField]
  private string        spriteIconName;
  [SerializeField]
  private QualityEnum   quality;
  [SerializeField]
  private ThemeEnum     theme;
  [SerializeField]
  private bool          equippable;
  [SerializeField]
  private bool          unique;
  [SerializeField]
  private bool          stackable;
  /// <summary>
  /// useQuantity and quantity are independent fields; Quantity is loaded and saved regardless of
  /// UseQuantity or Stackable.
  /// </summary>
  [SerializeField]
  private bool          useQuantity;
  [SerializeField]
  private int           quantity;
  [SerializeField]
  private bool          negotiable;
  /// <summary>
  /// Price is a plain int read from matrix data and, unlike Quantity, is not saved per instance.
  /// </summary>
  [SerializeField]
  private int           price;
  [SerializeField]
  private bool          useButtonShow;
  [SerializeField]
  private string        useButtonLabel;
  /// <summary>
  /// canBeUsedInCombat and playAnimationWhenUsing are only stored here; nothing in these classes
  /// reads them.
  /// </summary>
  [SerializeField]
  private bool          canBeUsedInCombat;
  [SerializeField]
  private bool          playAnimationWhenUsing;
  
  #region getter/setter
  
  public string Id {
    get {
      return this.id;
    }
    set {
      this.id = value;
    }
  }
  
  public PrefabIdEnum PrefabId {
    get {
      return this.prefabId;
    }
    set {
      this.prefabId = value;
    }
  }
  
  public SlotTypeEnum SlotType {
    get {
      return this.slotType;
    }
    set {
      this.slotType = value;
    }
  }
  
  public string BundleName {
    get {
      return this.bundleName;
    }
    set {
      this.bundleName = value;
    }
  }
  
  public bool HasAttrition {
    get {
      return this.hasAttrition;
    }
    set {
      this.hasAttrition = value;
    }
  }
  
  public bool HasDependence {
    get {
      return this.hasDependence;
    }
    set {
      this.hasDependence = value;
    }
  }
  
  public bool HasEffect {
    get {
      return this.hasEffect;
    }
    set {
      this.hasEffect = value;
    }
  }
  
  public bool HasWeapon {
    get {
      return this.hasWeapon;
    }
    set {
      this.hasWeapon = value;
    }
  }
  
  public bool HasExtraSlots {
    get {
      return this.hasExtraSlots;
    }
    set {
      this.hasExtraSlots = value;
    }
  }
  
  public bool HasKeyLogicActivation {
    get {
      return this.hasKeyLogicActivation;
    }
    set {
      this.hasKeyLogicActivation = value;
    }
  }
  
  public string Name {
    get {
      return this.name;
    }
    set {
      this.name = value;
    }
  }
  
  public TypeEnum Type {
    get {
      return this.type;
    }
    set {
      this.type = value;
    }
  }
  
  public SubtypeEnum Subtype {
    get {
      return this.subtype;
    }
    set {
      this.subtype = value;
    }
  }
  
  public string Description {
    get {
      return this.description;
    }
    set {
      this.description = value;
    }
  }
  
  public string SpriteIconName {
    get {
      return this.spriteIconName;
    }
    set {
      this.spriteIconName = value;
    }
  }
  
  public QualityEnum Quality {
    get {
      return this.quality;
    }
    set {
      this.quality = value;
    }
  }
  
  public ThemeEnum Theme {
    get {
      return this.theme;
    }
    set {
      this.theme = value;
    }
  }
  
  public bool Equippable {
    get {
      return this.equippable;
    }
    set {
      this.equippable = value;
    }
  }
  
  public bool Unique {
    get {
      return this.unique;
    }
    set {
      this.unique = value;
    }
  }
  
  public bool Stackable {
    get {
      return this.stackable;
    }
    set {
      this.stackable = value;
    }
  }
  
  public bool UseQuantity {
    get {
      return this.useQuantity;
    }
    set {
      this.useQuantity = value;
    }
  }
  
  public int Quantity {
    get {
      return this.quantity;
    }
    set {
      this.quantity = value;
    }
  }
  
  public bool Negotiable {
    get {
      return this.negotiable;
    }
    set {
      this.negotiable = value;
    }
  }
  
  public int Price {
    get {
      return this.price;
    }
    set {
      this.price = value;
    }
  }
  
  public bool UseButtonShow {
    get {
      return this.useButtonShow;
    }
    set {
      this.useButtonShow = value;
    }
  }
  
  public string UseButtonLabel {
    get {
      return this.useButtonLabel;
    }
    set {
      this.useButtonLabel = value;
    }
  }
  
  public bool CanBeUsedInCombat {
    get {
      return this.canBeUsedInCombat;
    }
    set {
      this.canBeUsedInCombat = value;
    }
  }
  
  public bool PlayAnimationWhenUsing {
    get {
      return this.playAnimationWhenUsing;
    }
    set {
      this.playAnimationWhenUsing = value;
    }
  }
  #endregion
  
  /// <summary>
  /// Every property is assigned, so earlier values, Inspector edits included, are replaced. The
  /// keys are the property names exactly as written, e.g. "HasKeyLogicActivation".
  /// </summary>
  public override void SetupMatrixData(Dictionary<string, string> data) {
    this.Id                       = DictionaryUtils.SafeCastSelectValue<string, string>(data, "Id");
    this.PrefabId                 = DictionaryUtils.SafeCastSelectValue<PrefabIdEnum, string>(data, "PrefabId");
    this.SlotType                 = DictionaryUtils.SafeCastSelectValue<SlotTypeEnum, string>(data, "SlotType");
    this.BundleName               = DictionaryUtils.SafeCastSelectValue<string, string>(data, "BundleName");
    this.HasAttrition             = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "HasAttrition");
    this.HasDependence            = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "HasDependence");
    this.HasEffect                = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "HasEffect");
    this.HasWeapon                = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "HasWeapon");
    this.HasExtraSlots            = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "HasExtraSlots");
    this.HasKeyLogicActivation    = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "HasKeyLogicActivation");
    this.Name                     = DictionaryUtils.SafeCastSelectValue<string, string>(data, "Name");
    this.Type                     = DictionaryUtils.SafeCastSelectValue<TypeEnum, string>(data, "Type");
    this.Subtype                  = DictionaryUtils.SafeCastSelectValue<SubtypeEnum, string>(data, "Subtype");
    this.Description              = DictionaryUtils.SafeCastSelectValue<string, string>(data, "Description");
    this.SpriteIconName           = DictionaryUtils.SafeCastSelectValue<string, string>(data, "SpriteIconName");
    this.Quality                  = DictionaryUtils.SafeCastSelectValue<QualityEnum, string>(data, "Quality");
    this.Equippable               = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "Equippable");
    this.Unique                   = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "Unique");
    this.Theme                    = DictionaryUtils.SafeCastSelectValue<ThemeEnum, string>(data, "Theme");
    this.Stackable                = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "Stackable");
    this.UseQuantity              = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "UseQuantity");
    // Matrix value for Quantity; SetupInstanceData may overwrite it with a saved count.
    this.Quantity                 = DictionaryUtils.SafeCastSelectValue<int, string>(data, "Quantity");
    this.Negotiable               = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "Negotiable");
    this.Price                    = DictionaryUtils.SafeCastSelectValue<int, string>(data, "Price");
    this.UseButtonShow            = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "UseButtonShow");
    this.UseButtonLabel           = DictionaryUtils.SafeCastSelectValue<string, string>(data, "UseButtonLabel");
    this.CanBeUsedInCombat        = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "CanBeUsedInCombat");
    this.PlayAnimationWhenUsing   = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "PlayAnimationWhenUsing");
  }
  
  /// <summary>
  /// Restores only Quantity; Id is written by GeneratePersistenceData but not read back here.
  /// Example: with a matrix Quantity of 1 and a saved "5", Quantity is 5 after both setups run in
  /// that order.
  /// </summary>
  public override void SetupInstanceData(Dictionary<string, string> data) {
    this.Quantity                 = DictionaryUtils.SafeCastSelectValue<int, string>(data, "Quantity");
  }
  
  /// <summary>
  /// Dictionary.Add throws ArgumentException if "Id" or "Quantity" is already in data, so a save
  /// dictionary can take these keys only once. The other data classes shown add nothing, so they
  /// cannot clash.
  /// </summary>
  public override void GeneratePersistenceData(Dictionary<string, string> data) {
    data.Add("Id",                Id);
    // Written as text through int.ToString, e.g. 5 becomes "5", the form SetupInstanceData reads
    // back as an int.
    data.Add("Quantity",          Quantity.ToString());
  }
}
