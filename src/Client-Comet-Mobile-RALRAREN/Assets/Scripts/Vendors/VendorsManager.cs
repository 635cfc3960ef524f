/*
 * Tracks an upgrade level for each vendor and maps it onto per-level data configured in the
 * Inspector. Awake registers the first instance as the static Instance, subscribes to
 * PersistenceManager's load and save events, and builds three dictionaries keyed by ShopkeeperType
 * from vendorsInspector, with every level starting at 0. Callers raise a level with UpgradeVendor
 * and read the current or next VendorLevelData, the max-level flag and the upgrade item id. Loaded
 * levels overwrite the in-memory ones, and before a save each level is appended as an Id/Level
 * string pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static SmartObjects.Shopkeeper;

public class VendorsManager : MonoBehaviour
{
    /// <summary>
    /// Settings for one vendor level; its position in VendorInspector's array is the level number
    /// it describes.
    /// </summary>
    [Serializable]
    public class VendorLevelData
    {
        [SerializeField]
        private String title;
        [SerializeField]
        private String dialog;
        [SerializeField]
        private int price;            
        [SerializeField]
        private int koku;
        [SerializeField]
        private int item;

        [SerializeField]
        private CharacterPresetIdEnum preset;

        public string Title { get { return title; } set { title = value; } }
        
        public string Dialog { get { return dialog; } set { dialog = value; } }

        public int Price { get { return price; } set { price = value; } }

        public int Koku { get { return koku; } set { koku = value; } }

        public int Item { get { return item; } set { item = value; } }
        public CharacterPresetIdEnum Preset { get { return preset; } set { preset = value; } }

    }

    /// <summary>
    /// Links one ShopkeeperType to its upgrade item id and its level data, ordered from level 0
    /// upward.
    /// </summary>
    [Serializable]
    public class VendorInspector
    {
        [SerializeField]
        private ShopkeeperType id;

        [SerializeField]
        private string scrolId;

        [SerializeField]
        private VendorLevelData[] vendorLevelDatas;

        public ShopkeeperType Id { get { return id; } set { id = value; } }

        public string ScrolId { get { return scrolId; } set { scrolId = value; } }

        public VendorLevelData[] VendorLevelDatas { get { return vendorLevelDatas; } set { vendorLevelDatas = value; } }
    }    

    [SerializeField]
    private VendorInspector[] vendorsInspector;

    private Dictionary<ShopkeeperType, VendorLevelData[]> vendorsDatas;

    private Dictionary<ShopkeeperType, int> vendorsLevel;

    private Dictionary<ShopkeeperType, string> vendorsScrollId;

    private static VendorsManager instance;

    public static VendorsManager Instance { get { return instance; } }

    /// <summary>
    /// Only the first instance builds the dictionaries and subscribes to persistence events; any
    /// later one just logs an error. PersistenceManager.Instance must already exist when this runs.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

            PersistenceManager.Instance.OnStateDataLoaded += OnStateDataLoaded;
            PersistenceManager.Instance.OnWillSaveStateData += OnWillSaveStateData;

            vendorsDatas = new Dictionary<ShopkeeperType, VendorLevelData[]>();
            vendorsLevel = new Dictionary<ShopkeeperType, int>();
            vendorsScrollId = new Dictionary<ShopkeeperType, string>();
            // Dictionary.Add throws if two inspector entries share the same Id.
            Array.ForEach(vendorsInspector, inspector =>
            {
                vendorsDatas.Add(inspector.Id, inspector.VendorLevelDatas);
                vendorsScrollId.Add(inspector.Id, inspector.ScrolId);
                // Level 0 selects the first element of VendorLevelDatas.
                vendorsLevel.Add(inspector.Id, 0);
            });
            return;
        }
        Debug.LogError("[VendorsManager] The scene has more than 1 VendorsManager, this will cause errors and unexpected behavior.");
    }

    /// <summary>
    /// The level is not clamped here, so callers should check IsVendorOnMaxLevel first; otherwise
    /// GetVendorLevelData would index past the end of the array.
    /// </summary>
    public void UpgradeVendor(ShopkeeperType shopkeeperType)
    {
        if(vendorsLevel.ContainsKey(shopkeeperType)){
            vendorsLevel[shopkeeperType]++;
        }
    }

    public VendorLevelData GetVendorLevelData(ShopkeeperType shopkeeperType)
    {
        if (vendorsDatas.ContainsKey(shopkeeperType)){
            // The current level is used directly as the array index, so level 2 reads the third
            // entry.
            return vendorsDatas[shopkeeperType][GetVendorLevel(shopkeeperType)];
        }
        Debug.LogError("[VendorsManager]No level data for " + shopkeeperType);
        return null;
    }

    public VendorLevelData GetVendorNextLevelData(ShopkeeperType shopkeeperType)
    {
        if (vendorsDatas.ContainsKey(shopkeeperType))
        {            
            // Reading level + 1 is only in range while the vendor is below its last index.
            if(!IsVendorOnMaxLevel(shopkeeperType)){
                return vendorsDatas[shopkeeperType][GetVendorLevel(shopkeeperType) + 1];
            }
            Debug.LogError("[VendorsManager]Vendor Level overpass vendor max level " + shopkeeperType);
            return null;
        }
        Debug.LogError("[VendorsManager]No level data for " + shopkeeperType);
        return null;
    }

    public bool IsVendorOnMaxLevel(ShopkeeperType shopkeeperType)
    {
        if (vendorsDatas.ContainsKey(shopkeeperType))
        {
            // With 3 level entries the last index is 2, so a vendor at level 2 or higher counts as
            // maxed.
            return GetVendorLevel(shopkeeperType) >= vendorsDatas[shopkeeperType].Length - 1;
        }
        Debug.LogError("[VendorsManager]No level data for " + shopkeeperType);
        // Unknown vendors report true, so they are treated as not upgradable.
        return true;
    }

    public int GetVendorLevel(ShopkeeperType shopkeeperType)
    {
        if (vendorsLevel.ContainsKey(shopkeeperType)){
            return vendorsLevel[shopkeeperType];
        }
        Debug.LogError("[VendorsManager]No level for " + shopkeeperType + " on vendorsLevel");
        return 0;
    }

    public string GetVendorUpgradeItemId(ShopkeeperType shopkeeperType)
    {
        if (vendorsScrollId.ContainsKey(shopkeeperType))
        {
            return vendorsScrollId[shopkeeperType];
        }
        Debug.LogError("[VendorsManager]No ScrollId for " + shopkeeperType + " on vendorsScrollId" );
        return string.Empty;
    }

    /// <summary>
    /// Each saved record is a string dictionary whose "Id" and "Level" values are converted back to
    /// the enum and an int. Ids missing from the Inspector are still added, so they are saved again
    /// even though they have no level data.
    /// </summary>
    private void OnStateDataLoaded(PersistenceStateData data)
    {        
        for (int i = 0; i < data.VendorsLevelData.Count; i++)
        {
            ShopkeeperType id = DictionaryUtils.SafeCastSelectValue<ShopkeeperType, string>(data.VendorsLevelData[i], "Id");
            int level = DictionaryUtils.SafeCastSelectValue<int, string>(data.VendorsLevelData[i], "Level");

            if (!vendorsLevel.ContainsKey(id))
            {
                vendorsLevel.Add(id, level);
            }

            vendorsLevel[id] = level;
        }          
    }

    /// <summary>
    /// Writes one record per tracked vendor, with the enum turned into a string and the level as a
    /// decimal string, matching the keys OnStateDataLoaded reads.
    /// </summary>
    void OnWillSaveStateData(PersistenceStateData data)
    {            
        foreach (KeyValuePair<ShopkeeperType, int> item in vendorsLevel)
        {
            data.VendorsLevelData.Add(new Dictionary<string, string>()
            {
                {"Id", EnumUtils.ParseToString(item.Key)},
                {"Level", Convert.ToString(item.Value)},
            });
        }            
    }
}
