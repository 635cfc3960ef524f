/*
 * Keeps one enemy tied to this spawn point. A coroutine wakes every 3 seconds and first finds an
 * Enemy-tagged object in this object's hierarchy or its parent's, then activates it. After that,
 * once the enemy is dead, it respawns it here. A death must be seen on two checks in a row before
 * a respawn is tried, and canRespawn must then allow it. The loop ends when the application quits.
 */
using UnityEngine;
using System.Collections;

public class SpawnComponent : DrawableComponent
{
	private const int MAX_COLLISION_WITH_GROUND = 2;

    public GameObject enemyObject;

    public LayerMask mask;
    public float distanceToCameraThreshold;
    private bool reSpawn = true;
    private bool quit;

    /// <summary>
    /// Cleared on the first check that sees the enemy dead and set again after a respawn, so a
    /// respawn comes at least one 3-second tick after the death is noticed. A refused respawn
    /// leaves it cleared and is retried on every tick.
    /// </summary>
    private bool fistLoopAfterDeath = true;

    public SpawnComponent()
    {
    }

	public void Start()
	{
		StartCoroutine(spawn());
	}

	IEnumerator spawn()
	{
		while(!quit)
		{
			yield return new WaitForSeconds(3);
			if(enemyObject == null)
			{
				enemyObject = createNewEnemy();
				if(enemyObject != null)
					enemyObject.SetActive(true);
			}
			else
			{
				CharacterBaseController enemy = enemyObject.GetComponent<CharacterBaseController>();
				if(enemy == null) // if the passed object wasnt  compatible with character state machine 
				{
					Debug.LogError("Chosen resourceName or enemyPrefab does not have Character Behaviour");
				}
				if(enemy.GetCharacterComponent().IsDead() && reSpawn)
				{
                    if (fistLoopAfterDeath)
                    {
                        fistLoopAfterDeath = false;
                    }
                    else if (canRespawn())
                    {
						  
						// The enemy is placed half a unit above the spawn point.
						enemyObject.transform.position = transform.position + Vector3.up * 0.5f; 

						enemyObject.transform.rotation = transform.rotation;
						enemy.GetCharacterComponent().respawn();
						enemy.Resurrect(false);
						fistLoopAfterDeath = true;
					}
				}
			}
		}
	}

	public bool canRespawn()
	{ 
		// Only colliders on mask layers within radius 2 are considered; if there are none at all,
		// respawn is allowed.
		Collider[] colliders =Physics.OverlapSphere(transform.position,2,mask);
        if (colliders.Length == 0)
        {
            return true;
        }
	
       
		int counter = 0;

		for(int i =0;i<colliders.Length;i++)
		{
			HudManager.Instance.CreateFloatingText(colliders[i].gameObject,colliders[i].gameObject.name,HudManager.FloatingTextType.DamegeText, 0, false);
			// Only hits tagged Ground or on the enemy's own GameObject are counted; every hit gets
			// floating text with its name, but other hits add nothing.
			if(colliders[i].gameObject.tag == Tags.Ground.ToString() || colliders[i].gameObject == enemyObject)	counter++;
		}

		// Example: ground plus the dead enemy counts 2, which is allowed; a third counted hit
		// blocks respawn unless the camera is at least distanceToCameraThreshold away.
		if(counter <= MAX_COLLISION_WITH_GROUND || TransformUtils.distanceFromCamera(transform) >= distanceToCameraThreshold) 
			return true;


		return false;

	}

	void OnApplicationQuit()
	{
		quit = true;
	}
	
	private GameObject createNewEnemy()
	{
		// Returns an existing child, not a new instance; the parent's hierarchy is searched only
		// when nothing is found under this object.
		GameObject enemy = TransformUtils.getChildWithTagRecursive(gameObject,"Enemy");
		if(enemy != null && enemy.tag != "Enemy")
		{
			enemy.tag = "Enemy";
		}

		if(enemy)
		{
			return enemy;
		}
		
		if(gameObject.transform.parent != null)
		{
			enemy = TransformUtils.getChildWithTagRecursive(gameObject.transform.parent.gameObject,"Enemy");
		}

		if(enemy)
		{
			return enemy;
		}

		Debug.LogWarning("No Game Object Attached");
		return null;
	}	



}
