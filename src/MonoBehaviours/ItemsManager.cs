/*
 * Loads item definitions from XML text assets into a matrix of name/value strings keyed by item
 * id, and groups ids into named bundles. Awake registers the first instance as a singleton and
 * runs Initialize; the lookup methods read dictionaries that Initialize fills, so they work only
 * after it. Preset methods turn a preset into a list of item id strings: its fixed entries plus
 * one random bundle id for each element that passes a percent roll. InstantiateItem clones the
 * prefab registered for an item's PrefabId and attaches the data components its flags name, and
 * the static mitosis helpers split a stack into a new item.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using static SmartObjects.Shopkeeper;

public class ItemsManager : MonoBehaviour
{
    /// <summary>
    /// Used as a character set for Split, so each CR and each LF is a separator and
    /// RemoveEmptyEntries drops the blanks between them. For example, "a\r\nb\n\nc" splits into a,
    /// b and c whatever line ending the inspector text uses.
    /// </summary>
    private static readonly string NEW_LINE_CHARS = System.Environment.NewLine + "\n\r";

    /// <summary>
    /// Keys for CategorieData and for the category arrays of each shopkeeper type.
    /// </summary>
    public enum ItemCategorieEnum
    {
        None,
        All,
        Weapon,
        Armor,
        Apparel,
        Consumable,
        Fetish,
        Sundry,
        Craft,
        Food,
        Drink,
        Herb,
        Pack,
        Attire,
        Precious,
        Potion,
        Charm,
        Scroll
    }

    [System.Serializable]
    public class CategorieData
    {
        [SerializeField]
        private ItemCategorieEnum id;

        [SerializeField]
        private string spriteName;

        [SerializeField]
        private List<ItemData.SubtypeEnum> subTypes;

        public ItemCategorieEnum Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public string SpriteName
        {
            get
            {
                return spriteName;
            }

            set
            {
                spriteName = value;
            }
        }

        public List<ItemData.SubtypeEnum> SubTypes
        {
            get
            {
                return subTypes;
            }

            set
            {
                subTypes = value;
            }
        }
    }

    [System.Serializable]
    public class ShopkeeperItemsCategoriesData
    {
        [SerializeField]
        private ShopkeeperType id;

        [SerializeField]
        private ItemCategorieEnum[] categories;

        public ShopkeeperType Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public ItemCategorieEnum[] Categories
        {
            get
            {
                return categories;
            }

            set
            {
                categories = value;
            }
        }
    }

    [System.Serializable]
    private struct InspectorPrefabData
    {
        [SerializeField]
        private ItemData.PrefabIdEnum prefabId;

        [SerializeField]
        private GameObject prefabObject;

        public ItemData.PrefabIdEnum PrefabId
        {
            get
            {
                return prefabId;
            }

            set
            {
                prefabId = value;
            }
        }

        public GameObject PrefabObject
        {
            get
            {
                return prefabObject;
            }

            set
            {
                prefabObject = value;
            }
        }
    }

    [System.Serializable]
    private struct InspectorCharacterPreset
    {
        [Disable]
        public string elementName;
        public CharacterPresetIdEnum characterPresetId;
        /// <summary>
        /// Each non-empty line names one bundle of the items matrix.
        /// </summary>
        [Header("Rules")]
        [Multiline(30)]
        public string randomItems;
        /// <summary>
        /// Each non-empty line is copied as-is into the generated list, with no lookup in the
        /// matrix.
        /// </summary>
        [Multiline(10)]
        public string fixedItems;
     }

    private static ItemsManager instance;

    [Header("(Vendors Presets)")]
    [SerializeField]
    private InspectorCharacterPreset[] smithPresets;
    [SerializeField]
    private InspectorCharacterPreset[] cookPresets;
    [SerializeField]
    private InspectorCharacterPreset[] merchantPresets;
    [SerializeField]
    private InspectorCharacterPreset[] priestPresets;
    [SerializeField]
    private InspectorCharacterPreset[] knavePresets;
    [SerializeField]
    private InspectorCharacterPreset[] farmerPresets;
    /// <summary>
    /// Built by Initialize from the six vendor arrays in the order smith, cook, merchant, priest,
    /// knave, farmer; only characterPresetId, fixedItems and elements are set.
    /// </summary>
    private PresetData[] characterPresets;

    [Header("(Loot and Daily)")]
    [SerializeField]
    private PresetData[] lootPresets;
    [SerializeField]
    private PresetData[] dailyRewardPresets;

    [Header("(Xml of Items)")]
    [SerializeField]
    [Tooltip("The xml's with the information about the matrix(default) items.")]
    private List<TextAsset> itemsMatrixXmls;

    [SerializeField]
    [Header("(Registration of Items Prefabs)")]
    private List<InspectorPrefabData> itemsMatrixPrefabsList;

    /// <summary>
    /// Filled from itemsMatrixPrefabsList. Dictionary.Add throws on a repeated PrefabId, which
    /// stops Initialize before any XML is read.
    /// </summary>
    private Dictionary<ItemData.PrefabIdEnum, GameObject> itemsMatrixPrefabs;

    [Header("(Others)")]
    [SerializeField]
    [Tooltip("The prefab that will be used to spawn the collectable item. This is a dumb prefab, with a reference to the real item(Item).")]
    private GameObject dumbCollectableItemPrefab;

    [SerializeField]
    [Header("ItemsCategories")]
    private List<CategorieData> itemsCategoriesList;

    /// <summary>
    /// Built from itemsCategoriesList in Initialize and null until then.
    /// </summary>
    private Dictionary<ItemCategorieEnum, CategorieData> itemsCategoriesDatas = null;

    [SerializeField]
    [Header("ShopkeepersItemCategories")]
    private List<ShopkeeperItemsCategoriesData> shopkeeperItemsCategoriesList;

    private Dictionary<ShopkeeperType, ShopkeeperItemsCategoriesData> shopkeeperItemsCategoriesDatas = null;

    /// <summary>
    /// Maps each item id to the name/value pairs read from that item's XML element. The values stay
    /// strings, and InstantiateItem converts fields such as PrefabId and the Has flags through
    /// DictionaryUtils when it reads them.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> itemsMatrix;

    /// <summary>
    /// Maps a bundle name to the ids of items whose BundleName field names it, in load order; items
    /// with no BundleName belong to no bundle.
    /// </summary>
    private Dictionary<string, List<string>> bundles;

    public static ItemsManager Instance
    {
        get
        {
            return instance;
        }
    }

    public GameObject DumbCollectableItemPrefab
    {
        get
        {
            return dumbCollectableItemPrefab;
        }
    }

    public Dictionary<string, Dictionary<string, string>> ItemsMatrix
    {
        get
        {
            return itemsMatrix;
        }
    }

    public Dictionary<ItemCategorieEnum, CategorieData> ItemsCategoriesDatas
    {
        get
        {
            return itemsCategoriesDatas;
        }

        set
        {
            itemsCategoriesDatas = value;
        }
    }

    public Dictionary<ShopkeeperType, ShopkeeperItemsCategoriesData> ShopkeeperItemsCategoriesDatas
    {
        get
        {
            return shopkeeperItemsCategoriesDatas;
        }

        set
        {
            shopkeeperItemsCategoriesDatas = value;
        }
    }

    #region Unity Methods
    private void Awake()
    {
        // The first instance claims the singleton and initializes. A later one only logs a warning
        // and stays alive with its own dictionaries null.
        if (instance == null)
        {
            instance = this;

            Initialize();
        }
        else
        {
            Debug.LogWarning("[ItemsManager] ItemsManager has multiple instances and it should have only one.", this);
        }
    }

    private void Initialize()
    {
        // One slot per vendor preset. The six loops below fill consecutive ranges, each offset by
        // the total length of the arrays before it.
        characterPresets = new PresetData[smithPresets.Length + cookPresets.Length + merchantPresets.Length + priestPresets.Length + knavePresets.Length + farmerPresets.Length];
       
        for(int i = 0; i < smithPresets.Length; i++)
        {
            string[] fixedItems =  smithPresets[i].fixedItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string[] itemsBundles = smithPresets[i].randomItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            characterPresets[i].characterPresetId = smithPresets[i].characterPresetId;
            characterPresets[i].fixedItems = fixedItems;
            characterPresets[i].elements = new PresetDataElement[itemsBundles.Length];
            for (int j = 0; j < itemsBundles.Length; j++)
            {
                // Vendor bundle elements get percent 100, so RandomGenerateItemsList always draws
                // once from each of them.
                characterPresets[i].elements[j] = new PresetDataElement(100, itemsBundles[j]);
            }
        }
        for(int i = smithPresets.Length; i < smithPresets.Length + cookPresets.Length; i++)
        {
            // Example: with 2 smith and 3 cook presets, i runs from 2 to 4 and index from 0 to 2,
            // so cookPresets[0] lands in characterPresets[2].
            int index = (i - smithPresets.Length);
            string[] fixedItems = cookPresets[index].fixedItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string[] itemsBundles = cookPresets[index].randomItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            characterPresets[i].characterPresetId = cookPresets[index].characterPresetId;
            characterPresets[i].fixedItems = fixedItems;
            characterPresets[i].elements = new PresetDataElement[itemsBundles.Length];
            for (int j = 0; j < itemsBundles.Length; j++)
            {
                characterPresets[i].elements[j] = new PresetDataElement(100, itemsBundles[j]);
            }
        }
        for (int i = smithPresets.Length + cookPresets.Length; i < smithPresets.Length + cookPresets.Length + merchantPresets.Length; i++)
        {
            int index = i - smithPresets.Length - cookPresets.Length;
            string[] fixedItems = merchantPresets[index].fixedItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string[] itemsBundles = merchantPresets[index].randomItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            characterPresets[i].characterPresetId = merchantPresets[index].characterPresetId;
            characterPresets[i].fixedItems = fixedItems;
            characterPresets[i].elements = new PresetDataElement[itemsBundles.Length];
            for (int j = 0; j < itemsBundles.Length; j++)
            {
                characterPresets[i].elements[j] = new PresetDataElement(100, itemsBundles[j]);
            }
        }
        for (int i = smithPresets.Length + cookPresets.Length + merchantPresets.Length; i < smithPresets.Length + cookPresets.Length + merchantPresets.Length + priestPresets.Length; i++)
        {
            int index = i - smithPresets.Length - cookPresets.Length - merchantPresets.Length;
            string[] fixedItems = priestPresets[index].fixedItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string[] itemsBundles = priestPresets[index].randomItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            characterPresets[i].characterPresetId = priestPresets[index].characterPresetId;
            characterPresets[i].fixedItems = fixedItems;
            characterPresets[i].elements = new PresetDataElement[itemsBundles.Length];
            for (int j = 0; j < itemsBundles.Length; j++)
            {
                characterPresets[i].elements[j] = new PresetDataElement(100, itemsBundles[j]);
            }
        }
        for (int i = smithPresets.Length + cookPresets.Length + merchantPresets.Length + priestPresets.Length; i < smithPresets.Length + cookPresets.Length + merchantPresets.Length + priestPresets.Length + knavePresets.Length; i++)
        {
            int index = i - smithPresets.Length - cookPresets.Length - merchantPresets.Length - priestPresets.Length;
            string[] fixedItems = knavePresets[index].fixedItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string[] itemsBundles = knavePresets[index].randomItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            characterPresets[i].characterPresetId = knavePresets[index].characterPresetId;
            characterPresets[i].fixedItems = fixedItems;
            characterPresets[i].elements = new PresetDataElement[itemsBundles.Length];
            for (int j = 0; j < itemsBundles.Length; j++)
            {
                characterPresets[i].elements[j] = new PresetDataElement(100, itemsBundles[j]);
            }
        }
        for (int i = smithPresets.Length + cookPresets.Length + merchantPresets.Length + priestPresets.Length + knavePresets.Length; i < smithPresets.Length + cookPresets.Length + merchantPresets.Length + priestPresets.Length + knavePresets.Length + farmerPresets.Length; i++)
        {
            int index = i - smithPresets.Length - cookPresets.Length - merchantPresets.Length - priestPresets.Length - knavePresets.Length;
            string[] fixedItems = farmerPresets[index].fixedItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string[] itemsBundles = farmerPresets[index].randomItems.Split(NEW_LINE_CHARS.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            characterPresets[i].characterPresetId = farmerPresets[index].characterPresetId;
            characterPresets[i].fixedItems = fixedItems;
            characterPresets[i].elements = new PresetDataElement[itemsBundles.Length];
            for (int j = 0; j < itemsBundles.Length; j++)
            {
                characterPresets[i].elements[j] = new PresetDataElement(100, itemsBundles[j]);
            }
        }


        itemsMatrixPrefabs = new Dictionary<ItemData.PrefabIdEnum, GameObject>();
        itemsMatrixPrefabsList.ForEach((InspectorPrefabData item) =>
        {
            itemsMatrixPrefabs.Add(item.PrefabId, item.PrefabObject);
        });

        if(itemsMatrixXmls.Count == 0)
        {
            // Fallback when no XML is assigned in the inspector; the asset must exist, since its
            // text is read below.
            itemsMatrixXmls.Add(Resources.Load("xml/Items") as TextAsset);
        }

        itemsMatrix = new Dictionary<string, Dictionary<string, string>>();
        bundles = new Dictionary<string, List<string>>();

        for (int i = 0; i < itemsMatrixXmls.Count; i++)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // Setting XmlResolver to null stops LoadXml from fetching external DTDs or entities
            // that the text references.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(itemsMatrixXmls[i].text);

            // Collects every Item element at any depth. Each must have an Id child, whose text
            // becomes the matrix key.
            XmlNodeList xmlNodeList = xmlDocument.GetElementsByTagName("Item");

            for (int j = 0; j < xmlNodeList.Count; j++)
            {
                string id = xmlNodeList[j].SelectSingleNode("Id").InnerText;
                // A repeated id, within one file or across files, keeps the first definition and
                // logs an error instead of replacing it.
                if(!itemsMatrix.ContainsKey(id))
                {
                    itemsMatrix.Add(id, XmlUtils.GenerateNameAndValueDictionary(xmlNodeList[j]));
                    // An item joins a bundle only when its BundleName field is non-empty; the
                    // bundle's list is created on its first id.
                    string bundleName = DictionaryUtils.SafeCastSelectValue<string, string>(itemsMatrix[id], "BundleName");
                    if (!string.IsNullOrEmpty(bundleName))
                    {
                        if (!bundles.ContainsKey(bundleName))
                        {
                            bundles[bundleName] = new List<string>();
                        }
                        bundles[bundleName].Add(id);
                    }
                }
                else
                {
                    Debug.LogError("[ItemsManager] Item ID " + id + " already inserted into items dictionary!", this);
                }
            }
        }


        // Both lookups throw on a repeated Id in their inspector list, because they use
        // Dictionary.Add.
        itemsCategoriesDatas = new Dictionary<ItemCategorieEnum, CategorieData>();
        itemsCategoriesList.ForEach((CategorieData categorieData) =>
        {
            itemsCategoriesDatas.Add(categorieData.Id, categorieData);
        });

        shopkeeperItemsCategoriesDatas = new Dictionary<ShopkeeperType, ShopkeeperItemsCategoriesData>();
        shopkeeperItemsCategoriesList.ForEach((ShopkeeperItemsCategoriesData shopkeeperItemsCategories) =>
        {
            shopkeeperItemsCategoriesDatas.Add(shopkeeperItemsCategories.Id, shopkeeperItemsCategories);
        });
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the singleton, so destroying a duplicate leaves the
        // live one in place.
        if (instance == this)
        {
            instance = null;
        }
    }
    #endregion

    #region Public Methods
    // Character Preset
    public List<string> RandomGenerateItemsList(CharacterPresetIdEnum characterPresetId)
    {
        // Array.Find returns the first preset with this id, or default(PresetData) with null
        // arrays when none matches, so the id must be present.
        PresetData idElement = System.Array.Find(characterPresets, element => element.characterPresetId == characterPresetId);

        return RandomGenerateItemsList(idElement);
    }

    public List<string> RandomGenerateItemsList(LootPresetIdEnum lootPresetId)
    {
        // Same lookup over the loot presets set in the inspector.
        PresetData idElement = System.Array.Find(lootPresets, element => element.lootPresetId == lootPresetId);

        return RandomGenerateItemsList(idElement);
    }

    public List<string> RandomGenerateItemsList(DailyRewardPresetIdEnum dailyRewardPresetId)
    {
        PresetData idElement = System.Array.Find(dailyRewardPresets, element => element.dailyRewardPresetId == dailyRewardPresetId);

        return RandomGenerateItemsList(idElement);
    }
   
    /// <summary>
    /// Builds the list in two passes: every fixed entry in order, then one bundle draw for each
    /// element that passes its roll.
    /// </summary>
    private List<string> RandomGenerateItemsList(PresetData preset)
    {
        List<string> returnList = new List<string>(preset.fixedItems.Length + preset.elements.Length);

        // FIXED ITEMS
        for (int i = 0; i < preset.fixedItems.Length; i++)
        {
            returnList.Add(preset.fixedItems[i]);
        }

        // RANDOMIZED ITEMS
        for (int i = 0; i < preset.elements.Length; i++)
        {
            // Random.Range with ints excludes the upper bound, so the roll is 1 to 99, and an
            // element is drawn when the roll is at most percent. For example, percent 30 passes on
            // 30 of the 99 values, and percent 100 always passes.
            if (Random.Range(1, 100) <= preset.elements[i].percent)
            {
                // The draw is null when the bundle is unknown or empty, and that null is still
                // added to the list.
                returnList.Add(RandomGetItemIdFromBundle(preset.elements[i].bundleName));
            }
        }

        return returnList;
    }

    /// <summary>
    /// Returns only the fixed entries of a character preset, without random draws; the same
    /// not-found rule as RandomGenerateItemsList applies.
    /// </summary>
    public List<string> GetPresetFixedItemList(CharacterPresetIdEnum characterPresetId)
    {
        PresetData idElement = System.Array.Find(characterPresets, element => element.characterPresetId == characterPresetId);

        return GetPresetFixedItemList(idElement);
    }

    private List<string> GetPresetFixedItemList(PresetData preset)
    {
        List<string> returnList = new List<string>(preset.fixedItems.Length);

        // FIXED ITEMS
        for (int i = 0; i < preset.fixedItems.Length; i++)
        {
            returnList.Add(preset.fixedItems[i]);
        }

        return returnList;
    }

    // ItemsMatrix
    public string RandomGetItemIdFromBundle(string bundleName)
    {
        // Returns null for an unknown or empty bundle. Otherwise every id in the bundle is equally
        // likely, because the int Random.Range upper bound Count is exclusive.
        string returnId = null;
        if (bundles.ContainsKey(bundleName))
        {
            if (bundles[bundleName].Count > 0)
            {
                returnId = bundles[bundleName][Random.Range(0, bundles[bundleName].Count)];
            }
        }

        return returnId;
    }

    /// <summary>
    /// Builds a live item: clones the prefab registered for the item's PrefabId, adds the optional
    /// data components, then runs the item's setup calls in a fixed order.
    /// </summary>
    public Item InstantiateItem(string id, Dictionary<string, string> instanceDataDictionary = null)
    {
        // An unknown id logs an error and returns null. A known id whose PrefabId has no
        // registered prefab makes the indexer throw KeyNotFoundException.
        if (itemsMatrix.ContainsKey(id))
        {
            ItemData.PrefabIdEnum instantiatedPrefabId = DictionaryUtils.SafeCastSelectValue<ItemData.PrefabIdEnum, string>(itemsMatrix[id], "PrefabId");

            GameObject instantiatedObject = Instantiate(itemsMatrixPrefabs[instantiatedPrefabId]);
            instantiatedObject.transform.position = Vector3.zero;

            Item instantiatedItem = instantiatedObject.GetComponent<Item>();

            // Each Has flag in the matrix adds one data component before
            // InitializeOtherDataReferences runs, so those components already exist when the setup
            // calls execute.
            if (DictionaryUtils.SafeCastSelectValue<bool, string>(itemsMatrix[id], "HasAttrition"))
            {
                instantiatedItem.gameObject.AddComponent<AttritionData>();
            }

            if (DictionaryUtils.SafeCastSelectValue<bool, string>(itemsMatrix[id], "HasEffect"))
            {
                instantiatedItem.gameObject.AddComponent<EffectData>();
            }

            if (DictionaryUtils.SafeCastSelectValue<bool, string>(itemsMatrix[id], "HasDependence"))
            {
                instantiatedItem.gameObject.AddComponent<DependenceData>();
            }

            if (DictionaryUtils.SafeCastSelectValue<bool, string>(itemsMatrix[id], "HasWeapon"))
            {
                instantiatedItem.gameObject.AddComponent<WeaponData>();
            }

            if (DictionaryUtils.SafeCastSelectValue<bool, string>(itemsMatrix[id], "HasExtraSlots"))
            {
                instantiatedItem.gameObject.AddComponent<ExtraSlotsData>();
            }

            if (DictionaryUtils.SafeCastSelectValue<bool, string>(itemsMatrix[id], "HasKeyLogicActivation"))
            {
                instantiatedItem.gameObject.AddComponent<KeyLogicActivationData>();
            }


            // The order is references, then matrix data, then the optional per-instance data, then
            // Instantiated, so instance values such as a Quantity are applied after the matrix
            // data.
            instantiatedItem.InitializeOtherDataReferences();

            instantiatedItem.SetupMatrixData(itemsMatrix[id]);

            if (instanceDataDictionary != null)
            {
                instantiatedItem.SetupInstanceData(instanceDataDictionary);
            }

            instantiatedItem.Instantiated();

            return instantiatedItem;
        }

        Debug.LogError("[ItemsManager] There is no key " + id + " on dictionary itemsMatrix registered.", this);
        return null;
    }

    public DumbCollectableItemComponent SpawnDumbCollectableObject(Item theItem)
    {
        // Clones the collectable prefab at the origin and calls Setup with the item. It reads the
        // prefab through the static Instance rather than through this object.
        GameObject dumbCollectableItemObject = Instantiate(Instance.DumbCollectableItemPrefab);
        dumbCollectableItemObject.transform.position = Vector3.zero;

        DumbCollectableItemComponent dumbCollectableItem = dumbCollectableItemObject.GetComponent<DumbCollectableItemComponent>();
        dumbCollectableItem.Setup(theItem);

        return dumbCollectableItem;
    }

    public static bool CanApplyMitosis(Item original, int amount)
    {
        // Quantity must stay above amount, so the original always keeps at least one. With
        // Quantity 5, an amount of 3 is allowed and an amount of 5 is not.
        return amount > 0 && original.ItemData.Stackable && original.ItemData.Quantity > amount;
    }

    public static Item ApplyMitosis(Item original, int amount)
    {
        // Splits amount off a stackable item. It lowers the original's quantity first, then
        // instantiates a new item of the same id with Quantity set to amount through instance
        // data. For example, Quantity 5 and amount 3 leave 2 and give a new item with 3. It
        // returns null when the split is not allowed.
        if (CanApplyMitosis(original, amount))
        {
            Dictionary<string, string> instanceData = new Dictionary<string, string>();
            instanceData.Add("Quantity", amount.ToString());
            original.ItemData.Quantity -= amount;
            return Instance.InstantiateItem(original.ItemData.Id, instanceData);
        }

        return null;
    }

    public ShopkeeperItemsCategoriesData GetShopkeeperItemsCategoriesData(ShopkeeperType shopkeeperType)
    {
        // Logs an error and returns null when the type has no entry, so callers must handle null.
        if (shopkeeperItemsCategoriesDatas.ContainsKey(shopkeeperType))
        {
            return shopkeeperItemsCategoriesDatas[shopkeeperType];
        }

        Debug.LogError("[ItemsManager] Not found shopkeeper items categories data for " + shopkeeperType, gameObject);
        return null;
    }

    public CategorieData GetCategorieData(ItemCategorieEnum categorie)
    {
        // Same not-found behaviour as the shopkeeper lookup: logs an error and returns null.
        if (itemsCategoriesDatas.ContainsKey(categorie))
        {
            return itemsCategoriesDatas[categorie];
        }

        Debug.LogError("[ItemsManager] Not found categorie data for " + categorie + " categorie", gameObject);
        return null;
    }

    public static Texture GetItemResourcesTexture(Item item)
    {
        Texture objectTemp;
        // Looks for the icon at Items/<Type>/<SpriteIconName> first, then under the Subtype
        // folder, and returns null when neither Resources path holds a Texture.
        string path = "Items/" + item.ItemData.Type + "/";
        objectTemp = Resources.Load(path + item.ItemData.SpriteIconName) as Texture;
        if (objectTemp == null)
        {
            path = "Items/" + item.ItemData.Subtype + "/";
            objectTemp = Resources.Load(path + item.ItemData.SpriteIconName) as Texture;
        }

        return objectTemp;
    }

    public static Texture GetInAppTexture(string textureName)
    {
        Texture objectTemp;
        string path = "InApp/";
        // Loads from the Resources InApp folder and returns null when nothing by that name is
        // found or the asset is not a Texture.
        objectTemp = Resources.Load(path + textureName) as Texture;

        return objectTemp;
    }
    #endregion

}
