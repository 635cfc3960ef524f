/*
 * Owns a list of FlankSpots placed around its own position and answers enemy queries about them.
 * Each frame it refreshes one spot: it moves the spot to its target position, snaps it onto the
 * NavMesh and sets ValidToUse from a line-of-sight test. Queries consider only spots that are free
 * and valid: the closest spot, a random walkable spot, and the occupant with the lowest aggro.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class FlankSpotsManager : MonoBehaviour {

    [SerializeField] private List<FlankSpot> flankSpotsList;
    private int currentIndexToUpdate;

    void Awake()
    {
        currentIndexToUpdate = 0;
    }

    void Update()
    {
        // Resetting forward every frame keeps this object unrotated, so the spots' local
        // directions stay fixed in world space.
        transform.forward = Vector3.forward;
        // One spot is refreshed per frame in round-robin order, so with 8 spots each one is
        // revalidated every 8 frames.
        UpdatePositionOnNavMesh(flankSpotsList[currentIndexToUpdate]);
        currentIndexToUpdate++;
        if (currentIndexToUpdate >= flankSpotsList.Count) {
            currentIndexToUpdate = 0;
        }
    }

    private void UpdatePositionOnNavMesh(FlankSpot flankSpot)
    {
        flankSpot.transform.localPosition = flankSpot.LocalPositionTarget;
        NavMeshHit hit;
        // The spot is moved to the nearest NavMesh point within 1.5 units. If none is found, the
        // spot is marked invalid and stays at its raw target position.
        if (NavMesh.SamplePosition(flankSpot.transform.position, out hit, 1.5f, NavMesh.AllAreas))
        {
            flankSpot.transform.position = hit.position;

            RaycastHit blockingHit;
            // The linecast runs from this object to the spot, both raised by one unit. Any hit on
            // the sight-blocking layers (ground excluded) marks the spot invalid.
            if (!Physics.Linecast(transform.position + Vector3.up, flankSpot.transform.position + Vector3.up, out blockingHit, BushidoCollision.BlockSightExceptGroundLayers))
            {
                flankSpot.ValidToUse = true;
            } else
            {
                flankSpot.ValidToUse = false;
            }

        } else
        {
            flankSpot.ValidToUse = false;
        }
    }

    /// <summary>
    /// Compares squared distances, which gives the same order without square roots. Returns null
    /// when no spot is both available and valid.
    /// </summary>
    public FlankSpot FindClosestFlankSpot(EnemyComponent enemy)
    {
        int closestIndex = -1;
        float smallestDistance = Mathf.Infinity;
        for (int i = 0; i < flankSpotsList.Count; i++)
        {
            if ((flankSpotsList[i].Available) && (flankSpotsList[i].ValidToUse))
            {
                float distance = (enemy.transform.position - flankSpotsList[i].transform.position).sqrMagnitude;
                if (distance < smallestDistance)
                {
                    closestIndex = i;
                    smallestDistance = distance;
                }
            }
        }

        if (closestIndex > -1)
        {
            return flankSpotsList[closestIndex];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Strict less-than means the first occupant in list order wins ties. Returns null when every
    /// spot is free.
    /// </summary>
    public EnemyComponent GetEnemyWithLowestAggroOnFlankSpot()
    {
        float lowestAggro = Mathf.Infinity;
        int lowestAggroIndex = -1;
        for (int i = 0; i < flankSpotsList.Count; i++)
        {
            if (flankSpotsList[i].OccupiedBy != null && flankSpotsList[i].OccupiedBy.Aggro < lowestAggro)
            {
                lowestAggro = flankSpotsList[i].OccupiedBy.Aggro;
                lowestAggroIndex = i;
            }
        }

        if (lowestAggroIndex > -1)
        {
            return flankSpotsList[lowestAggroIndex].OccupiedBy;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Starts at a random index and walks forward, wrapping past the end, until it returns to the
    /// start, so each spot is tested at most once. The first spot that is available, valid and
    /// reachable with free walk space is returned, or null if none is.
    /// </summary>
    public FlankSpot FindAvailableRandomFlankSpot(EnemyComponent enemy, AbstractCharacterController enemyController)
    {
        FlankSpot bestSpot = null;

        if ((flankSpotsList != null) && (flankSpotsList.Count > 0))
        {
            int randomIndex = Random.Range(0, flankSpotsList.Count - 1);
            int index = randomIndex;
            do
            {
                if ((flankSpotsList[index].Available) && (flankSpotsList[index].ValidToUse) && enemy.ThereIsFreeWalkSpaceTo(flankSpotsList[index].transform.position, BushidoCollision.AllCharactersLayer, false))
                {
                    bestSpot = flankSpotsList[index];
                    break;
                }

                index++;
                if (index >= flankSpotsList.Count)
                {
                    index = 0;
                }
            } while (index != randomIndex);
        } else
        {
            Debug.LogError("[flankSpotsListManager] flankSpotsList is empty or null!", this);
        }

        return bestSpot;
    }

}
