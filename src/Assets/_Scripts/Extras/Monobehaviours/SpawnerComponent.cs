/*
 * Spawns its prefabs once, on the first activation: an explicit Activate, or the player coming
 * within activationDistance when activateByDistance is set. A rule given through
 * SetRuleToBecomeInative can later deactivate it, which disables the live spawned objects. The
 * player coming back within range re-enables them without spawning again. Spawned objects report
 * through NotifyThatObjectIsDone; once all have, OnDoneCustomAction fires once and Update stops
 * doing anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnerComponent : MonoBehaviour
{
    [SerializeField] private GameObject[] objectsToSpawn;
    [SerializeField] private Transform[] spawnPoints;
    [SerializeField] private bool activateByDistance = false;
    [SerializeField] private float activationDistance = 20f;

    public event Action<GameObject, int> OnObjectSpawned;
    public event Action OnActivatedCustomAction;
    public event Action OnDoneCustomAction;

    private readonly List<GameObject> spawnedObjects = new List<GameObject>();
    private readonly List<GameObject> doneObjects = new List<GameObject>();
    /// <summary>
    /// Polled every frame while activated.
    /// </summary>
    private Func<bool> ruleToBecomeInative;
    private bool activated;
    private bool spawned;
    private bool done;
    /// <summary>
    /// Kept so that objects spawned after MakeAllSpawnedEnemiesAlwaysAwareOfPlayer also get the
    /// flag.
    /// </summary>
    private bool alwaysAwareOfPlayer;

    public float ActivationDistance
    {
        get { return activationDistance; }
    }

    private void Update()
    {
        if (done)
        {
            return;
        }

        if (!activated)
        {
            // After the first spawn, reactivation by distance works even when activateByDistance
            // is false.
            if ((activateByDistance || spawned) && PlayerController.Instance != null
                && Vector3.Distance(transform.position, PlayerController.Instance.transform.position) <= activationDistance)
            {
                Activate();
            }
        }
        else if (ruleToBecomeInative != null && ruleToBecomeInative())
        {
            activated = false;
            SetAliveObjectsActive(false);
            Debug.Log("[SpawnerComponent] " + name + " became inactive.", this);
        }
    }

    public void Activate()
    {
        if (activated || done)
        {
            return;
        }

        activated = true;
        if (spawned)
        {
            SetAliveObjectsActive(true);
            return;
        }

        spawned = true;
        Debug.Log("[SpawnerComponent] " + name + " activated: spawning " + objectsToSpawn.Length + " objects.", this);
        for (int i = 0; i < objectsToSpawn.Length; i++)
        {
            // Spawn points are reused in turn: 5 objects over 2 points use points 0,1,0,1,0. With
            // no points, the spawner's own transform is used.
            Transform point = spawnPoints.Length > 0 ? spawnPoints[i % spawnPoints.Length] : transform;
            GameObject obj = Instantiate(objectsToSpawn[i], point.position, point.rotation);
            spawnedObjects.Add(obj);

            // Only CoreBehaviours on the spawned root get the back-reference, since GetComponents
            // does not search children.
            CoreBehaviour[] behaviours = obj.GetComponents<CoreBehaviour>();
            for (int j = 0; j < behaviours.Length; j++)
            {
                behaviours[j].SetSpawner(this);
            }

            if (alwaysAwareOfPlayer)
            {
                MakeAlwaysAware(obj);
            }

            if (OnObjectSpawned != null)
            {
                OnObjectSpawned(obj, i);
            }
        }

        if (OnActivatedCustomAction != null)
        {
            OnActivatedCustomAction();
        }

        // With an empty objectsToSpawn, 0 done >= 0 spawned, so the spawner is done right away.
        CheckDone();
    }

    public bool IsActivated()
    {
        return activated;
    }

    public List<GameObject> GetSpawnedObjects()
    {
        // The live list is returned, so changes by callers alter done counting.
        return spawnedObjects;
    }

    public void SetRuleToBecomeInative(Func<bool> rule)
    {
        ruleToBecomeInative = rule;
    }

    public void MakeAllSpawnedEnemiesAlwaysAwareOfPlayer()
    {
        alwaysAwareOfPlayer = true;
        for (int i = 0; i < spawnedObjects.Count; i++)
        {
            MakeAlwaysAware(spawnedObjects[i]);
        }
    }

    public void NotifyThatObjectIsDone(GameObject obj)
    {
        // Unknown objects and repeated reports are ignored, so each object counts once.
        if (spawnedObjects.Contains(obj) && !doneObjects.Contains(obj))
        {
            doneObjects.Add(obj);
            CheckDone();
        }
    }

    private void CheckDone()
    {
        if (!done && doneObjects.Count >= spawnedObjects.Count)
        {
            done = true;
            Debug.Log("[SpawnerComponent] " + name + " done: all " + spawnedObjects.Count + " objects are done.", this);
            if (OnDoneCustomAction != null)
            {
                OnDoneCustomAction();
            }
        }
    }

    private void MakeAlwaysAware(GameObject obj)
    {
        EnemyComponent enemy = obj != null ? obj.GetComponent<EnemyComponent>() : null;
        if (enemy != null)
        {
            enemy.IsAlwaysAwareOfPlayer = true;
        }
    }

    private void SetAliveObjectsActive(bool active)
    {
        for (int i = 0; i < spawnedObjects.Count; i++)
        {
            // Skips destroyed objects and done ones, so done objects are never re-enabled.
            if (spawnedObjects[i] != null && !doneObjects.Contains(spawnedObjects[i]))
            {
                spawnedObjects[i].SetActive(active);
            }
        }
    }
}
