/*
 * Marks one position in a formation around a target, at a set direction and a variable distance,
 * that at most one enemy can occupy. When SetOccupation assigns an enemy, the spot picks a random
 * distance and two random timers. Update then moves the spot between random distances, pins it to
 * the enemy's melee distance while that enemy is authorized for melee, and from time to time asks
 * the enemy to switch spots. The owning manager reads LocalPositionTarget to place the spot and
 * writes ValidToUse.
 */
using UnityEngine;

public class FlankSpot : MonoBehaviour {

    [SerializeField] private float minDistanceToTarget = 2.5f;
    [SerializeField] private float maxDistanceToTarget = 5.5f;

    private const float MIN_TIME_TO_MOVE = 0;
    private const float MAX_TIME_TO_MOVE = 12;
    private const float MIN_TIME_TO_CHANGE_SPOT_NOT_MELEE = 3;
    private const float MAX_TIME_TO_CHANGE_SPOT_NOT_MELEE = 25;
    private const float MIN_TIME_TO_CHANGE_SPOT_ON_MELEE = 5;
    private const float MAX_TIME_TO_CHANGE_SPOT_ON_MELEE = 40;

    /// <summary>
    /// Time since the last random distance change, compared with intervalTimeToMove.
    /// </summary>
    float currentTimeOnPosition;
    float intervalTimeToMove;
    /// <summary>
    /// Time on this spot, compared with intervalTimeToChangeSpot to trigger a request to switch
    /// spots.
    /// </summary>
    float currentTimeOnSpot;
    float intervalTimeToChangeSpot;

    float flankDistance;
    EnemyComponent occupiedBy;
    bool onMelee;
    /// <summary>
    /// The unit direction taken from the editor-placed local position; distance changes only scale
    /// along it.
    /// </summary>
    Vector3 originalLocalPosDirection;
    Vector3 localPositionTarget;
    bool validToUse;

    public bool Available
    {
        get
        {
            return occupiedBy == null;
        }
    }

    public float FlankDistance
    {
        get
        {
            return flankDistance;
        }
    }

    public EnemyComponent OccupiedBy
    {
        get
        {
            return occupiedBy;
        }
    }

    public bool ValidToUse
    {
        get
        {
            return validToUse;
        }
        set
        {
            validToUse = value;
        }
    }

    public Vector3 LocalPositionTarget {
        get
        {
            return localPositionTarget;
        }
    }

    void Awake()
    {
        occupiedBy = null;
        currentTimeOnPosition = 0;
        currentTimeOnSpot = 0;
        onMelee = false;
        validToUse = true;
        // Example: a local position of (3,0,4) gives the direction (0.6,0,0.8). A spot placed at
        // the parent's origin would give a zero direction.
        originalLocalPosDirection = transform.localPosition.normalized;
        localPositionTarget = transform.localPosition;
    }

    void Update()
    {
        if (occupiedBy != null) {
            // While the enemy is not authorized for melee, the distance is re-randomized every
            // intervalTimeToMove seconds. SetOnMelee(false) runs every frame but re-randomizes
            // only on the change from melee.
            if (!occupiedBy.AuthorizedToMeleeDistance)
            {
                currentTimeOnPosition += Time.deltaTime;
                if (currentTimeOnPosition > intervalTimeToMove)
                {
                    SetNewRandomFlankDistance();
                    currentTimeOnPosition = 0;
                    SetNewIntervalTimeToMove();
                }
                SetOnMelee(false);
            }
            else
            {
                // Called every frame while authorized, so the distance keeps tracking the enemy's
                // current melee distance.
                SetOnMelee(true);
            }

            currentTimeOnSpot += Time.deltaTime;
            if(currentTimeOnSpot > intervalTimeToChangeSpot)
            {
                occupiedBy.TryToSwitchToAnotherFlankSpot();
                currentTimeOnSpot = 0;
                SetNewIntervalTimeToChangeSpot();
            }
        }
    }

    /// <summary>
    /// Turning melee on copies the occupant's melee distance. Turning it off picks a new random
    /// distance only when the spot was on melee before, so repeated false calls leave the distance
    /// alone.
    /// </summary>
    public void SetOnMelee(bool turnOnMelee)
    {
        if (turnOnMelee)
        {
            if (occupiedBy != null)
            {
                SetFlankDistance(occupiedBy.GetMeleeDistance());
            } else
            {
                Debug.LogError("[FlankSpot] occupiedBy is null and should not be when setting up melee distance!", this);
            }
        }
        else
        {
            if (onMelee != turnOnMelee) //Set a new distance when player stops fighting at melee distance
            {
                SetNewRandomFlankDistance();
            }
        }
        onMelee = turnOnMelee;
    }

    private void SetNewRandomFlankDistance()
    {
        // The float Random.Range includes both ends, so the distance lies within 2.5–5.5 by
        // default.
        SetFlankDistance(Random.Range(minDistanceToTarget, maxDistanceToTarget));
    }

    public void SetFlankDistance(float distance)
    {
        flankDistance = distance;
        UpdateLocalPosition();
    }

    public void SetOccupation(EnemyComponent enemy)
    {
        if(enemy != null)
        {
            occupiedBy = enemy;
            SetNewRandomFlankDistance();
            // The AIManager is notified before the melee check so that its response can already
            // set AuthorizedToMeleeDistance for this enemy.
            AIManager.Instance.RequestForMeleeForEnemyJustAddedOnFlank(occupiedBy);
            if (occupiedBy.AuthorizedToMeleeDistance)
            {
                SetOnMelee(true);
            }

            SetNewIntervalTimeToMove();
            // This runs after SetOnMelee so that the melee state just set chooses between the
            // longer on-melee range (5–40 s) and the shorter one (3–25 s).
            SetNewIntervalTimeToChangeSpot();
        }
        else
        {
            Debug.LogError("[MeleeFlankSpot] Trying to occupy a flank spot with enemy null!", this);
        }
    }

    public void ClearOccupation()
    {
        if (occupiedBy != null)
        {
            AIManager.Instance.OnEnemyRemovalFromFlank(occupiedBy);
            occupiedBy = null;
        }
        currentTimeOnPosition = 0;
        // Passing false here gives a new random distance if the departing enemy was on melee, so
        // the next occupant does not start at melee distance.
        SetOnMelee(false);
    }
    
    private void UpdateLocalPosition()
    {
        // Example: direction (0.6,0,0.8) at distance 5 gives the target (3,0,4). The manager
        // applies this to the real transform.
        localPositionTarget = originalLocalPosDirection * flankDistance;
    }

    private void SetNewIntervalTimeToMove()
    {
        intervalTimeToMove = Random.Range(MIN_TIME_TO_MOVE, MAX_TIME_TO_MOVE);
    }

    private void SetNewIntervalTimeToChangeSpot()
    {
        if (onMelee)
        {
            intervalTimeToChangeSpot = Random.Range(MIN_TIME_TO_CHANGE_SPOT_ON_MELEE, MAX_TIME_TO_CHANGE_SPOT_ON_MELEE);
        }
        else
        {
            intervalTimeToChangeSpot = Random.Range(MIN_TIME_TO_CHANGE_SPOT_NOT_MELEE, MAX_TIME_TO_CHANGE_SPOT_NOT_MELEE);
        }
    }

    /// <summary>
    /// Blue means invalid, green free, red occupied on melee, and yellow occupied but not on melee.
    /// </summary>
    void OnDrawGizmos()
    {
        if (!validToUse)
        {
            Gizmos.color = Color.blue;
        }
        else if (Available)
        {
            Gizmos.color = Color.green;
        }
        else if(onMelee)
        {
            Gizmos.color = Color.red;
        }
        else
        {
            Gizmos.color = Color.yellow;
        }

        Gizmos.DrawWireSphere(transform.position, 0.5f);
    }

}
