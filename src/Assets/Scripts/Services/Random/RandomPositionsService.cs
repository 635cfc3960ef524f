using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomPositionsService
{
    public RandomPositionsService(){}

    /// <summary>
    ///  Radnomize using XZ Circle
    /// </summary>
    public static Vector3 RandomizeInXzCircle(float maxRadius)
    {
        Vector3 velocity = Vector3.zero;
        Vector2 circlePoint = UnityEngine.Random.insideUnitCircle;
        velocity.x = circlePoint.x;
        velocity.y = 0.0f;
        velocity.z = circlePoint.y;
        velocity.Normalize();
        velocity *= (UnityEngine.Random.Range(1.0f, maxRadius));
        return velocity;
    }
    /// <summary>
    ///  This function will take a position list and will return another position list where
    /// the positions might be slightly offseted to avoid collision between their closing position.
    /// </summary>
    /// <returns></returns>
    public static List<Vector3> RandomizePositions( List<Vector3> positionsToSpawn,
                                                    float radius,
                            float minDistanceBetweenPositions,
                            Func<Vector3, int, bool> willRandomizePosition = null )
    {
        List<Vector3> randomizedPositions = new List<Vector3>();
        // Up to 25 candidates are tried per entry. The first one far enough from every earlier
        // result wins; otherwise the one with the largest sum of squared distances is kept.
        int ITERATED_MAX = 25;
        int iterated = 0;

        iterated = 0;
        randomizedPositions.Clear();

        for (int i = 0; i < positionsToSpawn.Count; i++)
        {
            // The random position might be Vector3.zero that is the original position
            if (willRandomizePosition == null || willRandomizePosition(positionsToSpawn[i], positionsToSpawn.Count))
            {
                Vector3 positionToBeAdded;
                Vector3 closestPosition = Vector3.zero;
                float minDistanceSum = 0.0f;
                float distanceSum = 0.0f;
                for (iterated = 0; iterated < ITERATED_MAX; iterated++)
                {
                    Vector2 circlePoint = UnityEngine.Random.insideUnitCircle;
                    positionToBeAdded.x = circlePoint.x;
                    positionToBeAdded.y = 0.0f;
                    positionToBeAdded.z = circlePoint.y;
                    positionToBeAdded.Normalize();
                    positionToBeAdded *= (UnityEngine.Random.Range(1.0f, radius));

                    // Test distance against the (i) first elements
                    if (TestDistanceAgainstKnownPositions(positionToBeAdded, randomizedPositions, minDistanceBetweenPositions, out distanceSum))
                    {
                        closestPosition = positionToBeAdded;
                        break;
                    }
                    else
                    {
                        if (distanceSum > minDistanceSum)
                        {
                            minDistanceSum = distanceSum;
                            closestPosition = positionToBeAdded;
                        }
                    }
                }

                randomizedPositions.Add(closestPosition);
            }
            else
            {
                randomizedPositions.Add(positionsToSpawn[i]);
            }

        }

        return randomizedPositions;
    }

    /// <summary>
    /// Test distance
    /// </summary>
    /// <returns></returns>
    public static bool TestDistanceAgainstKnownPositions(Vector3 positionToBeTested, List<Vector3> knownPositions, float minDistanceBetweenPositions, out float sumOfDistances)
    {
        bool isCandidateValid = true;
        sumOfDistances = 0.0f;

        for (int testIndex = 0; testIndex < knownPositions.Count; testIndex++)
        {
        
            float squaredDistance;
            
            squaredDistance = Vector3.SqrMagnitude(positionToBeTested - knownPositions[testIndex]);
            sumOfDistances += squaredDistance;
            
            if (squaredDistance < minDistanceBetweenPositions * minDistanceBetweenPositions)
            {
                isCandidateValid = false;
            }
        }

        return isCandidateValid;
    }

    /// <summary>
    /// This will randomly remove items from the list till the list has the same size than the targeted count.
    /// </summary>
    /// <param name="countTarget"></param>
    /// <param name="list"></param>
    public static void RandomDeleteUntilCountReachs(int countTarget, List<Vector3> list)
    {
        // Lists already at or below the target are left unchanged. The int Range excludes its
        // maximum, so the index is always valid.
        if (list.Count > countTarget)
        {
            while (list.Count != countTarget)
            {
                list.RemoveAt( UnityEngine.Random.Range(0, list.Count));
            }
        }
    }
}
