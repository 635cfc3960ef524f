/*
 * Places the player at a saved spawn point once persisted state has loaded. Awake subscribes to
 * OnStateDataLoadFinish, and the handler unsubscribes itself so it runs once. It looks up the
 * spawn index for the current GameState from SpawnManager, warps the player's NavMeshAgent there
 * and copies the spawn rotation.
 */
using UnityEngine;


public class PlayerSpawnerComponent : MonoBehaviour 
{
	[SerializeField]
	private Transform[] spawnPositions;

	#region Unity API
	
	void Awake()
	{
		PersistenceManager.Instance.OnStateDataLoadFinish += OnStateDataLoadFinish;
	}

	private void OnStateDataLoadFinish()
	{
		PersistenceManager.Instance.OnStateDataLoadFinish -= OnStateDataLoadFinish;

		if (spawnPositions != null)
		{
			if (SpawnManager.Instance.GetSpawnPositionIndex(GameState.state) < spawnPositions.Length &&
			    SpawnManager.Instance.GetSpawnPositionIndex(GameState.state) >= 0)
			{
				PlayerController.Instance.NavMeshAgent.Warp(spawnPositions[SpawnManager.Instance.GetSpawnPositionIndex(GameState.state)].position);
				PlayerController.Instance.transform.rotation = spawnPositions[SpawnManager.Instance.GetSpawnPositionIndex(GameState.state)].rotation;
			}
			else
			{
				Debug.LogError("[PlayerSpawnerComponent] SpawnPositionData is out of bounds - SpawnPositionData: " + SpawnManager.Instance.GetSpawnPositionIndex(GameState.state), this.gameObject);
				
				// An out-of-range index falls back to the first spawn position, keeping the
				// player's current rotation.
				PlayerController.Instance.NavMeshAgent.Warp(spawnPositions[0].position);
			}
		}
		else
		{
			Debug.LogError("[PlayerSpawnerComponent] Has no spawn positions on PlayerSpawnerComponent", this.gameObject);
		}
	}

    #endregion
}
