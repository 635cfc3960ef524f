/*
 * For each object the sibling spawner reports, calls InitializeLevel with the inspector level (0
 * to 30) when the object has an EnemyComponent, and ignores other objects.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(SpawnerComponent))]
public class EnemyModifierOnObjectSpawned : MonoBehaviour {
	SpawnerComponent spawnerComponent;

	[SerializeField]
	[Range(0,30)]
	int level;

	public void Awake()
	{
		spawnerComponent = GetComponent<SpawnerComponent>();
		spawnerComponent.OnObjectSpawned += ObjectSpawned;
	}

	void ObjectSpawned(GameObject obj, int atIndex)
	{
		EnemyComponent component = obj.GetComponent<EnemyComponent>();
		if(component != null)
		{
			component.InitializeLevel(level);
		}
	}
}
