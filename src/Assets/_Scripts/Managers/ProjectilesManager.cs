/*
 * Creates projectile instances by string id from a prefab table filled in the inspector, and
 * parents each new instance under one holder transform. Awake turns the serialized id and prefab
 * pairs into a dictionary, and InstantiateProjectile looks ids up in it. The dictionary is built
 * only on the instance that claims the singleton, so lookups should go through Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProjectilesManager : MonoBehaviour 
{
	//-------------------------------------------------------------
	// Serialized private variables.
	[SerializeField]
	private Transform projectilesHolder;

	[SerializeField]
	private ProjectileRegisterStruct[] projectilesRegister;


	//-------------------------------------------------------------
	// Private variables.
	private static ProjectilesManager instance;

	private Dictionary<string, GameObject> projectiles;


	//-------------------------------------------------------------
	// Public properties
	public static ProjectilesManager Instance
	{
		get { return instance; }
	}
	

	//-------------------------------------------------------------
	// Unity methods
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			projectiles = new Dictionary<string, GameObject>(projectilesRegister.Length);
			Array.ForEach(projectilesRegister, delegate(ProjectileRegisterStruct item)
			{
				// Dictionary.Add throws on a repeated key, so every id in the register must be
				// unique.
				projectiles.Add(item.id, item.prefab);
			});
		}
		else
		{
			Debug.LogWarning("[ProjectilesManager] ProjectilesManager has multiple instances and it should have only one.", this);
		}	
	}


	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}


	//-------------------------------------------------------------
	// Public methods
	public GameObject InstantiateProjectile(string projectileId)
	{
		GameObject projectile;

		// An unregistered id returns null without logging, so callers must check the result.
		if (projectiles.ContainsKey(projectileId))
		{
			projectile = Instantiate(projectiles[projectileId]) as GameObject;
			if (projectile != null)
			{
				// Grouping every spawned projectile under one holder keeps them together in the
				// hierarchy.
				projectile.transform.parent = projectilesHolder;
			}
			else
			{
				Debug.LogError("[ProjectilesManager] Could not instantiate prefab of projectile id " + projectileId, this);
			}
		}
		else
		{
			projectile = null;
		}

		return projectile;
	}


	//-------------------------------------------------------------
	// Nested types
	[Serializable]
	private struct ProjectileRegisterStruct
	{
		public string id;
		public GameObject prefab;
	}
}
