/*
 * Chooses which point of an ordered patrol list a character should walk to next. FindNextPoint
 * scans the list once for the point nearest the character and for the index of the previously
 * reached point. Only when the character stands at the nearest point does it step one index
 * onward. That step follows defaultOrder, or for Ping_Pong the direction of travel, and
 * iterationType decides what happens at the list ends. The caller is expected to pass the returned
 * newPrevPoint back as prevPoint on the next call.
 */
using UnityEngine;

public class PatrolRoute : MonoBehaviour
{
	[SerializeField]
	private PatrolPoint[] patrolPoints;
	[SerializeField]
	private IterationTypeEnum iterationType;
	[SerializeField]
	private OrderEnum defaultOrder;
	
	#region Public & Internal Methods

	public enum IterationTypeEnum
	{
		Ping_Pong,
		Loop,
		One_Shot
	}
	
	public enum OrderEnum
	{
		Increasing,
		Decreasing
	}

	/// <summary>
	/// Returns the nearest point while the character is off the route, otherwise a neighbour of the
	/// point it stands on. Returns null for an empty list, or when a One_Shot route has run past an
	/// end. newPrevPoint is set only when the character is at a point.
	/// </summary>
	public PatrolPoint FindNextPoint(Vector3 currentPosition, PatrolPoint prevPoint, out PatrolPoint newPrevPoint)
	{
		newPrevPoint = null;
		
		int? closestVisitedIndex = null;
		int? prevIndex = null;
		float minDist = Mathf.Infinity;

		for (int i = 0; i < patrolPoints.Length; i++)
		{
			float sqrDist = Vector3.SqrMagnitude(currentPosition - patrolPoints[i].transform.position);

			if (sqrDist < minDist)
			{
				minDist = sqrDist;
				closestVisitedIndex = i;
			}

			if (prevPoint == patrolPoints[i])
			{
				prevIndex = i;
			}
		}

		const float CLOSE_METERS = 2;
		int? nearIndex = null; // Cloest point if very close to it, else null

		// minDist holds a squared distance, so the threshold of 2 corresponds to about 1.41 units
		// of actual distance.
		if (minDist < CLOSE_METERS)
		{
			nearIndex = closestVisitedIndex;
		}

		OrderEnum executionOrder = defaultOrder;

		// In ping pong mode, the order follows the direction from the previous point to the near point.
		if (iterationType == IterationTypeEnum.Ping_Pong && nearIndex != null && prevIndex != null)
		{
			// Example: prev 2 and near 3 give dir 1, so Increasing and a next index of 4; a dir of
			// 0 keeps defaultOrder.
			int dir = nearIndex.Value - prevIndex.Value;

			if (dir > 0)
			{
				executionOrder = OrderEnum.Increasing;
			}
			else if (dir < 0)
			{
				executionOrder = OrderEnum.Decreasing;
			}
		}

		int? newIndex = closestVisitedIndex;
		if (nearIndex != null)
		{

			newIndex = (executionOrder == OrderEnum.Increasing) ? nearIndex + 1 : nearIndex - 1;

			#region Extremes

			if ((newIndex != null) && (newIndex < 0))
			{
				switch (iterationType)
				{
					case IterationTypeEnum.Ping_Pong:
						newIndex = 1;
						break;
					case IterationTypeEnum.Loop:
						newIndex = patrolPoints.Length - 1;
						break;
					case IterationTypeEnum.One_Shot:
						newIndex = -1;
						break;
				}
			}

			// Ping_Pong bounces back: with 5 points, index 5 becomes 3, and the next call sees
			// prev 4 and near 3, so it continues Decreasing.
			if ((newIndex != null) && (newIndex > (patrolPoints.Length - 1)))
			{
				switch (iterationType)
				{
					case IterationTypeEnum.Ping_Pong:
						newIndex = patrolPoints.Length - 2;
						break;
					case IterationTypeEnum.Loop:
						newIndex = 0;
						break;
					case IterationTypeEnum.One_Shot:
						newIndex = -1;
						break;
				}
			}

			#endregion

			newPrevPoint = patrolPoints[nearIndex.Value];
		}

		PatrolPoint newPoint = null;
		
		if (newIndex != null)
		{
			// For One_Shot, -1 marks the end of the route and yields null; any other index is
			// clamped and used.
			if (iterationType != IterationTypeEnum.One_Shot)
			{
				newIndex = Mathf.Clamp(newIndex.Value, 0, patrolPoints.Length - 1);
				newPoint = patrolPoints[newIndex.Value];
			}
			else if (newIndex != -1 || newIndex == null)
			{
				newIndex = Mathf.Clamp(newIndex.Value, 0, patrolPoints.Length - 1);
				newPoint = patrolPoints[newIndex.Value];
			}
			else
			{
				newPoint = null;
			}
		}

		return newPoint;
	}

	#endregion
}
