/*
 * Registers a rule with the sibling spawner that decides when it may go inactive. The rule returns
 * true only when no spawned enemy is aware of an enemy, the spawner is activated, and the player
 * is beyond the activation distance.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SpawnerComponent))]
public class CharacterSpawnerInativeRuleComponent : CoreBehaviour
{
	SpawnerComponent spawnerComponent;

	void Awake ()
	{
		spawnerComponent = GetComponent<SpawnerComponent>();
		spawnerComponent.SetRuleToBecomeInative(InativeRule);
	}

	bool InativeRule()
	{
		bool canBeInative = true;
		var objects = spawnerComponent.GetSpawnedObjects();
		List<EnemyComponent> enemiesComps = new List<EnemyComponent>();

		for (int i = 0; i < objects.Count; i++)
		{
			EnemyComponent comp = objects[i].GetComponent<EnemyComponent>();
			if(comp != null)
				enemiesComps.Add(comp);
		}

		for (int i = 0; i < enemiesComps.Count; i++)
		{
			if(enemiesComps[i].IsAwareOfAnEnemy())
			{
				canBeInative = false;
				break;
			}
		}

		// Spawned objects without an EnemyComponent never block inactivity. The distance test is
		// strict, so a player exactly at ActivationDistance keeps the spawner active.
		return  canBeInative && spawnerComponent.IsActivated() && Vector3.Distance(transform.position, PlayerController.Instance.transform.position) > spawnerComponent.ActivationDistance;
	}
}
