/*
 * Repositions a target transform on activation with one of three inspector-selected modes, then
 * completes. It can offset from a reference transform in that transform's local space, copy a
 * transform's position, rotation and scale, or place the target between two transforms no farther
 * than a maximum distance from the second. The offset and between modes can snap the result onto
 * the NavMesh.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/CalculateTransform")]
public class CalculateTransformGameAction : MonoBehaviour
{
    /// <summary>
    /// Search radius, in world units, passed to NavMesh.SamplePosition.
    /// </summary>
    private const float NAVMESH_MAXDISTANCE = 2f;

    private enum CalculationModeEnum
    {
        LocalAddVectorToTransform,
        MirrorTransform,
        PointBetweenTransforms
    }

    [Header("References:")]
    [SerializeField]
    private Transform targetTransform;

    [Header("Mode Selection:")]
    [SerializeField]
    private CalculationModeEnum calculationMode;

    [Header("Calculation parameters:")]
    [SerializeField]
    private bool useNavMesh;
    [SerializeField]
    private Vector3 vectorA;
    [SerializeField]
    private Transform transformA;

    [Header("PointBetweenTransforms parameters:")]
    [SerializeField]
    private Transform transformB;
    [SerializeField]
    private float maxDistance;
    /// <summary>
    /// Squared once in Awake so distances are compared without a square root; changes to
    /// maxDistance after Awake are not picked up.
    /// </summary>
    private float maxDistanceSqr;


    private GameAction gameAction;
    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
        maxDistanceSqr = maxDistance * maxDistance;
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        UnityEngine.AI.NavMeshHit navMeshHit;

        switch (calculationMode)
        {
            case CalculationModeEnum.LocalAddVectorToTransform:
                if(useNavMesh){
                    // TransformVector applies transformA's rotation and scale. A vectorA of
                    // (0,0,1) on a transform scaled 2 and turned to face +X gives an offset of
                    // (2,0,0). The mask ~0 accepts every NavMesh area.
                    bool foundNavMeshPoint = UnityEngine.AI.NavMesh.SamplePosition(transformA.position + transformA.TransformVector(vectorA),out navMeshHit, NAVMESH_MAXDISTANCE, ~0 );
                    print(transformA.position + transformA.TransformVector(vectorA) + " to " + navMeshHit.position);
                    // If no NavMesh point lies within NAVMESH_MAXDISTANCE, the target keeps its
                    // previous position.
                    if (foundNavMeshPoint)
                        targetTransform.position = navMeshHit.position;
                }
                else
                {
                    targetTransform.position = transformA.position + transformA.TransformVector(vectorA);
                }
                break;
            
            case CalculationModeEnum.MirrorTransform:
                targetTransform.position = transformA.position;
                targetTransform.rotation = transformA.rotation;
                targetTransform.localScale = transformA.localScale;
                break;
            
            case CalculationModeEnum.PointBetweenTransforms:

                // Default result: the target stays at transformA when transformA is already within
                // maxDistance of transformB.
                Vector3 calculatedPosition = transformA.position;

                Vector3 targetDirection = transformB.position - transformA.position;
                // Example: with maxDistance 3, A at (0,0,0) and B at (10,0,0), the squared
                // distance 100 exceeds 9. The point is then B moved 3 units toward A, which gives
                // (7,0,0). With the NavMesh on and no hit, the result falls back to A.
                if (targetDirection.sqrMagnitude > maxDistanceSqr)
                {
                    if (useNavMesh)
                    {
                        if (UnityEngine.AI.NavMesh.SamplePosition(transformB.position + (transformA.position - transformB.position).normalized * maxDistance, out navMeshHit, NAVMESH_MAXDISTANCE, ~0))
                        {
                            calculatedPosition = navMeshHit.position;
                        }
                    }
                    else
                    {
                        calculatedPosition = transformB.position + (transformA.position - transformB.position).normalized * maxDistance;
                    }
                }

                targetTransform.position = calculatedPosition;

                break;
        }

        gameAction.Done();
    }
}
