/*
 * Subscribes in Awake to the sibling spawner's OnObjectSpawned event, and gives each spawned enemy
 * the patrol route and speed stored at the same index as its spawn.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(SpawnerComponent))]
public class AssignRouteOnObjectSpawned : MonoBehaviour {
	SpawnerComponent spawnerComponent;
	[Serializable]
	struct PatrolRouteSetupStruct
	{
		public PatrolRoute patrolRoute;
		[Range(0,1)]
		public float patrolSpeed;
	}
	[SerializeField]
	PatrolRouteSetupStruct[] patrolRoutesSetup;

	public void Awake()
	{
		spawnerComponent = GetComponent<SpawnerComponent>();
		spawnerComponent.OnObjectSpawned += ObjectSpawned;
	}

	void ObjectSpawned(GameObject obj, int atIndex)
	{
		EnemyComponent component = obj.GetComponent<EnemyComponent>();
		// A spawn index past the end of the array, or an entry with no route, leaves the enemy
		// unchanged. For example, with two entries, a spawn at index 2 is skipped.
		if(component != null && atIndex < patrolRoutesSetup.Length && patrolRoutesSetup[atIndex].patrolRoute != null)
		{
			component.PatrolRoute = patrolRoutesSetup[atIndex].patrolRoute;
			component.GetComponent<AbstractCharacterController>().PatrolSpeed = patrolRoutesSetup[atIndex].patrolSpeed;
		}
	}
}
