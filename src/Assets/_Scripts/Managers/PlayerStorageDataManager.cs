/*
 * Keeps one scene-wide instance that exposes the player's equipment and backpack, and moves the
 * backpack's slot contents into and out of the persisted state. Awake caches the two required
 * components and subscribes to the persistence manager's save and load events. Saving writes one
 * entry per slot, and loading resizes the backpack, empties it and rebuilds each stored item at
 * its own slot index. RefreshInfinitude recomputes extra capacity from how many items are packed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(EquipmentManager))]
[RequireComponent(typeof(Backpack))]
public class PlayerStorageDataManager : MonoBehaviour
{
	//---------------------------------------------------------------------
	// Private static variables
	private static PlayerStorageDataManager instance = null;

	//---------------------------------------------------------------------
	// Public Properties
	public static PlayerStorageDataManager Instance { get { return instance; } }
	public EquipmentManager Equipment { get { return equipment; } }
	public Backpack Backpack { get { return backpack; } }

	//---------------------------------------------------------------------
	// Private variables
	private EquipmentManager equipment;
	private Backpack backpack;

	//---------------------------------------------------------------------
	// Unity methods
	private void Awake()
	{
		// PersistenceManager.Instance must already exist here; a second manager only logs, and
		// neither caches components nor subscribes.
		if (instance == null)
		{
			instance = this;
			equipment = GetComponent<EquipmentManager>() as EquipmentManager;
			backpack = GetComponent<Backpack>() as Backpack;
			PersistenceManager.Instance.OnWillSaveStateData += OnWillSaveStateData;
			PersistenceManager.Instance.OnStateDataLoaded += OnStateDataLoaded;
		}
		else
		{
			Debug.LogError("[PlayerStorageDataManager] The scene has more than 1 PlayerStorageDataManager, this will cause errors and unexpected behavior.");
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
			PersistenceManager.Instance.OnWillSaveStateData -= OnWillSaveStateData;
			PersistenceManager.Instance.OnStateDataLoaded -= OnStateDataLoaded;
		}
	}

	/// <summary>
	/// Sets extra capacity to three more than the packed count minus natural capacity: 10 packed
	/// with natural 8 gives 5, while 4 packed gives -1, clamped to 0.
	/// </summary>
	public void RefreshInfinitude()
	{
		int itemsPackedCount = backpack.GetQuantityOfItemsPacked();
		int backpackCapacity = backpack.NaturalCapacity;
		int extraCapacity = itemsPackedCount - backpackCapacity + 3;
		backpack.ExtraCapacity = (extraCapacity <= 0) ? 0 : extraCapacity;
		return;
	}

	private void OnStateDataLoaded(PersistenceStateData data)
	{
		if (data.PlayerStoragePersistenceData != null)
		{
			// The list holds one entry per slot, empty ones included, so 12 entries with natural
			// capacity 8 give extra 4; capacity is set before packing so every index i fits.
			int extraCapacity = data.PlayerStoragePersistenceData.Count - equipment.Backpack.NaturalCapacity;
			equipment.Backpack.ExtraCapacity = (extraCapacity <= 0) ? 0 : extraCapacity;
			equipment.Backpack.DestroyAllPackedItems();
			for (int i = 0; i < data.PlayerStoragePersistenceData.Count; ++i)
			{
				if (data.PlayerStoragePersistenceData[i] != null)
				{
					Item item = ItemsManager.Instance.InstantiateItem(data.PlayerStoragePersistenceData[i]["Id"],
						data.PlayerStoragePersistenceData[i]);
					equipment.Backpack.Pack(item, i);
				}
			}
		}
	}

	private void OnWillSaveStateData(PersistenceStateData data)
	{
		// Null for empty slots keeps each list index equal to its slot index, which the load
		// handler relies on when it packs item i into slot i.
		data.PlayerStoragePersistenceData =
			(from item in equipment.Backpack.Slots
			 select ((item != null) ? item.GeneratePersistenceData() : null))
			 .ToList<Dictionary<string, string>>();
	}
}
