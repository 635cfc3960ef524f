/*
 * Keeps a private deep copy of loaded state data and replays its items into an emulated backpack
 * and equipment set, so that items and money can change and a new save can be written without a
 * live player. The first instance becomes Instance and subscribes StateDataLoaded to
 * PersistenceManager's OnStateDataLoaded event. That handler fills the emulated inventory and
 * caches level and money. CachedSaveStateData rebuilds the item lists from the emulated slots and
 * sends a copy to PersistenceManager, so it needs a load to have happened first, because
 * cachedData is null until then.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// This method simulates a player to receive states, making it possible for being sent via PersistenceManager.
/// This makes possible changes on states to be used without loading the entire level, but loading enough to play it.
/// This class persist items on state (without equip), just to the player on that session,
/// and to that session only, since is a simulation.
/// </summary>
public class CachedPersistenceController : MonoBehaviour
{
    [SerializeField] private Backpack playerEmulatedBackpack;
    [SerializeField] private EquipmentManager playerEmulatedEquipment;

    /// <summary>
    /// Null until the first OnStateDataLoaded event arrives.
    /// </summary>
    private PersistenceStateData cachedData;
    private int level;
    private int money;

    /// <summary>
    /// Set only by the first instance to wake; later instances neither become Instance nor
    /// subscribe to the load event.
    /// </summary>
    private static CachedPersistenceController instance;
    public static CachedPersistenceController Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

            if (PersistenceManager.Instance != null)
            {
                PersistenceManager.Instance.OnStateDataLoaded += StateDataLoaded;
            }
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }

        if (PersistenceManager.Instance != null)
        {
            PersistenceManager.Instance.OnStateDataLoaded -= StateDataLoaded;
        }
    }

    private void StateDataLoaded(PersistenceStateData data)
    {
        // Copied so that changes made here do not reach the data object held by
        // PersistenceManager.
        cachedData = PersistenceStateData.DeepCopy(data);

        //Start player emulating inventory with his current inventory.
        if (cachedData.BackpackPersistenceData != null && cachedData.EquipmentPersistenceData != null)
        {
            // The list index is used as the equipment slot, so entry i is equipped into slot i.
            for (var i = 0; i < cachedData.EquipmentPersistenceData.Count; i++)
            {
                if (cachedData.EquipmentPersistenceData[i] != null &&
                    !string.IsNullOrEmpty(cachedData.EquipmentPersistenceData[i]["Id"]))
                {
                    var item = ItemsManager.Instance.InstantiateItem(cachedData.EquipmentPersistenceData[i]["Id"],
                        cachedData.EquipmentPersistenceData == null ? null : cachedData.EquipmentPersistenceData[i]);
                    if (item != null)
                    {
                        // The item is packed and then unpacked from the emulated backpack before
                        // it is equipped, so it ends up only in the equipment slot.
                        playerEmulatedBackpack.Pack(item);
                        playerEmulatedBackpack.Unpack(item);
                        playerEmulatedEquipment.Equip(item, i);
                    }
                }
            }

            for (var i = 0; i < cachedData.BackpackPersistenceData.Count; i++)
            {
                if (cachedData.BackpackPersistenceData[i] != null &&
                    !string.IsNullOrEmpty(cachedData.BackpackPersistenceData[i]["Id"]))
                {
                    var item = ItemsManager.Instance.InstantiateItem(cachedData.BackpackPersistenceData[i]["Id"],
                        cachedData.BackpackPersistenceData == null ? null : cachedData.BackpackPersistenceData[i]);
                    if (item != null)
                    {
                        // Packed at index i so that backpack positions match the saved layout.
                        playerEmulatedBackpack.Pack(item, i);
                    }
                }
            }
        }

        // Level is only read here; CachedSaveStateData writes money back but never level.
        level = cachedData.Level;
        money = cachedData.Mon;
    }
    
    public void CachedSaveStateData()
    {
        // Each slot maps to one entry, with null for an empty slot, so the saved lists keep slot
        // positions.
        cachedData.BackpackPersistenceData =
            playerEmulatedBackpack.Slots.Select(item => item != null ? item.GeneratePersistenceData() : null).ToList();
        cachedData.EquipmentPersistenceData =
            playerEmulatedEquipment.Slots.Select(item => item != null ? item.GeneratePersistenceData() : null).ToList();
        cachedData.Mon = money;

        // A second deep copy is handed over, so later cache changes do not alter what was passed
        // to SaveStateData.
        PersistenceManager.Instance.SaveStateData(PersistenceStateData.DeepCopy(cachedData));
    }

    public int GetLevel()
    {
        return level;
    }
    
    public int GetMoney()
    {
        return money;
    }

    public void AddMoney(int amount)
    {
        // No bounds check is made, so a negative amount subtracts and can take money below zero.
        money += amount;
    }

    public bool CanPack(Item item)
    {
        return playerEmulatedBackpack.CanPack(item);
    }

    public void Pack(Item item)
    {
        playerEmulatedBackpack.Pack(item);
    }

    public void StoreInPlayerStorage(Item item)
    {
        // Goes to the player storage backpack rather than the emulated one, then calls
        // RefreshInfinitude on the storage manager.
        PlayerStorageDataManager.Instance.Backpack.Pack(item);
        PlayerStorageDataManager.Instance.RefreshInfinitude();
    }
}
