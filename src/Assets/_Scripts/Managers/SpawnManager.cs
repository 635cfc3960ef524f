/*
 * Remembers which spawn position index to use for each game state, and carries that table through
 * the persisted state. Set and Get read and write the table, and Get returns 0 for any state never
 * set. The persistence manager's save event appends one pair of strings per state, and its load
 * event reads them back. SilentSaveSpawnPosition writes the table through the persistence
 * manager's silent load and save calls instead of the event path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(GameAction))]
public class SpawnManager : MonoBehaviour
{
	//----------------------------------------------------------------------
	// Private static variables
	private static SpawnManager instance = null;

	//----------------------------------------------------------------------
	// Private variables
	private Dictionary<GameState.STATE, int> spawnPositionDictionary;

	//----------------------------------------------------------------------
	// Public properties
	public static SpawnManager Instance { get { return instance; } }
	
	//----------------------------------------------------------------------
	// Unity methods
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			spawnPositionDictionary = new Dictionary<GameState.STATE, int>();
			PersistenceManager.Instance.OnWillSaveStateData += OnWillSaveStateData;
			PersistenceManager.Instance.OnStateDataLoaded += OnStateDataLoaded;
		}
		else
		{
			Debug.LogError("[SpawnManager] The scene has more than 1 SpawnManager, this will cause errors and unexpected behavior.");
		}
	}

	//----------------------------------------------------------------------
	// Public methods
	public void SetSpawnPositionIndex(GameState.STATE state, int portalIndex)
	{
		if (spawnPositionDictionary.ContainsKey(state))
		{
			spawnPositionDictionary[state] = portalIndex;
		}
		else
		{
			spawnPositionDictionary.Add(state, portalIndex);
		}
	}

	public int GetSpawnPositionIndex(GameState.STATE state)
	{
		// The null check covers calls made before Awake has built the table; that case and an
		// unknown state both fall back to index 0.
		if ((spawnPositionDictionary != null) && spawnPositionDictionary.ContainsKey(state))
		{
			return spawnPositionDictionary[state];
		}
		return 0;
	}

	//--------------------------------------------------------------------------
	// Private methods
	private void OnStateDataLoaded(PersistenceStateData data)
	{
		for (int i=0; i<data.SpawnPositionData.Count; ++i)
		{
			GameState.STATE state = DictionaryUtils.SafeCastSelectValue<GameState.STATE, string>(data.SpawnPositionData[i], "GameState");
			int spawnPosition = DictionaryUtils.SafeCastSelectValue<int, string>(data.SpawnPositionData[i], "Index");

			// Table entries missing from the data are kept, and when one state appears twice the
			// later entry wins.
			if (!spawnPositionDictionary.ContainsKey(state))
			{
				spawnPositionDictionary.Add(state, 0);
			}
			spawnPositionDictionary[state] = spawnPosition;
		}
	}

	private void OnWillSaveStateData(PersistenceStateData data)
	{
		foreach (KeyValuePair<GameState.STATE, int> entry in spawnPositionDictionary)
		{
			// Appends to whatever the list already holds; each state becomes a pair keyed
			// GameState and Index, the same keys the load handler reads.
			data.SpawnPositionData.Add(new Dictionary<string, string>()
			{
				{"GameState", EnumUtils.ParseToString(entry.Key)},
				{"Index", Convert.ToString(entry.Value)}
			});
		}
	}

	public void SilentSaveSpawnPosition()
	{
		// The stored data is reloaded and the current table is appended after the existing
		// entries; because loading lets later entries win, these values take effect.
		PersistenceStateData data = PersistenceManager.Instance.SilentlyLoadStateData();
		foreach (KeyValuePair<GameState.STATE, int> entry in spawnPositionDictionary)
		{
			data.SpawnPositionData.Add(new Dictionary<string, string>()
			{
				{"GameState", EnumUtils.ParseToString<GameState.STATE>(entry.Key)},
				{"Index", Convert.ToString(entry.Value)}
			});
		}
		PersistenceManager.Instance.SilentlySaveStateData(data);
	}
}
