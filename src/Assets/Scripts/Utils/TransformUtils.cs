/*
 * Static helpers for rotation smoothing, local-space angles, distances, hierarchy searches by tag
 * or name, area tests, physics queries for nearby Character objects, sorting Transforms by numeric
 * name and delayed callbacks. The methods stand alone, except the waitForSeconds overloads. They
 * start onRelease coroutines on a MonoBehaviour, which call the callback after the delay. The
 * smoothing helpers scale by Time.deltaTime, so their result depends on frame length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using Object = UnityEngine.Object;

public class TransformUtils : ScriptableObject
{
	private static TransformUtils _instance;

	/// <summary>
	/// Moves a fraction smoothFactor * deltaTime of the way toward facing targetDirection; 6 at 60
	/// fps gives 0.1 per frame, and Lerp clamps fractions above 1 to a snap.
	/// </summary>
	static public Quaternion smothRotation(Quaternion curretnRotation, Vector3 targetDirection, float smoothFactor)
	{
		Quaternion targetRotation = Quaternion.LookRotation(targetDirection, Vector3.up);
		return Quaternion.Lerp(curretnRotation, targetRotation, smoothFactor * Time.deltaTime);
	}

	static public Quaternion smothRotation(Quaternion curretnRotation, Vector3 targetDirection, float smoothFactor, out float lerpValue)
	{
		Quaternion targetRotation = Quaternion.LookRotation(targetDirection, Vector3.up);
		lerpValue = smoothFactor * Time.deltaTime;
		return Quaternion.Lerp(curretnRotation, targetRotation, smoothFactor * Time.deltaTime);
	}

	/// <summary>
	/// A fraction of 1 yields exactly the target rotation, so the current rotation has no effect.
	/// </summary>
	static public Quaternion immediateRotation(Quaternion curretnRotation, Vector3 targetDirection, float smoothFactor = 1f)
	{
		Quaternion targetRotation = Quaternion.LookRotation(targetDirection, Vector3.up);
		return Quaternion.Lerp(curretnRotation, targetRotation, 1);
	}

	/// <summary>
	/// Signed yaw in degrees from obj's forward: 0 straight ahead, positive to the right, ±180
	/// behind. A target at local (1, 0, 1) gives 45.
	/// </summary>
	static public float AngleToTarget(Transform obj, Transform target)
	{
		Vector3 dir = obj.transform.InverseTransformPoint(target.position);
		float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
		return angle;
	}

	static public float AngleToTarget(Transform obj, Vector3 position)
	{
		Vector3 dir = obj.transform.InverseTransformPoint(position);
		float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
		return angle;
	}

	static public float Distance(Character character1, Character character2)
	{
		return Vector3.Distance(character1.transform.position, character2.transform.position);
	}

	/// <summary>
	/// Searches direct children only and returns the first one with the tag, or null.
	/// </summary>
	static public GameObject getChildWithTag(GameObject parent, string tag)
	{
		if (parent.transform.childCount > 0)
		{
			foreach (Transform info in parent.transform)
			{
				if (info != null && info.gameObject != null && info.gameObject.tag == tag)
				{
					return info.gameObject;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Absolute gap after shifting c1 by amount; (2, 5, 1) gives 2.
	/// </summary>
	static public float distanceFromFloat(float c1, float c2, float amount = 0)
	{
		return Mathf.Abs(c1 + amount - c2);
	}

	static public float distanceBetweenVectors(Vector3 b, Vector3 a)
	{
		float c1 = Mathf.Pow(a.x - b.x, 2);
		float c2 = Mathf.Pow(a.y - b.y, 2);
		float c3 = Mathf.Pow(a.z - b.z, 2);

		return Mathf.Sqrt(c1 + c2 + c3);
	}

    /// <summary>
    /// Keeps target's height and places x, z on a circle of radius around orbit. Angle is in
    /// radians, so 0 gives (orbit.x + radius, orbit.z).
    /// </summary>
    static public Vector3 positionAround3D(Vector3 orbit, Vector3 target, float radius, float angle)
    {
        Vector3 pos = target;
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);
        pos.x = orbit.x + cos * radius;
        pos.z = orbit.z + sin * radius;
        return pos;
    }

    /// <summary>
    /// World z becomes the 2D y, and the returned Vector3 has a z of 0.
    /// </summary>
    static public Vector3 positionAround2D(Transform orbit, Transform target, float radius, float angle)
    {
        Vector2 pos = target.position;
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);
        pos.x = orbit.position.x + cos * radius;
        pos.y = orbit.position.z + sin * radius;
        return pos;
    }

	/// <summary>
	/// GetComponentsInChildren includes parent itself and skips inactive objects, so a tagged
	/// parent with children is returned first. A childless parent gives null even when tagged.
	/// </summary>
	static public GameObject getChildWithTagRecursive(GameObject parent, string tag)
	{
		if (parent == null || parent.transform == null)
		{
			return null;
		}

		if (parent.transform.childCount > 0)
		{
			Transform[] infos = parent.GetComponentsInChildren<Transform>();

			foreach (Transform info in infos)
			{
				if (info != null && info.gameObject != null && info.gameObject.tag == tag)
				{
					return info.gameObject;
				}
			}
		}
		return null;
	}


	/// <summary>
	/// An axis is tested only when position.x or position.z is nonzero, and y only when min.y and
	/// max.y are both nonzero. So (0, 5, 3) with min (1, 0, 0) and max (2, 10, 4) passes, because
	/// only z is checked.
	/// </summary>
	static public bool inPositionInArea(Vector3 position, Vector3 min, Vector3 max)
	{
		if (position.x != 0f)
		{
			if (position.x > max.x || position.x < min.x)
			{
				return false;
			}
		}

		if (max.y != 0f && min.y != 0)
		{
			if (position.y > max.y || position.y < min.y)
			{
				return false;
			}

		}

		if (position.z != 0f)
		{
			if (position.z > max.z || position.z < min.z)
			{
				return false;
			}
		}


		return true;
	}

	static public GameObject getChildByName(GameObject parent, string objectName)
	{
		if (parent == null || parent.transform == null)
		{
			return null;
		}

		if (parent.transform.childCount > 0)
		{
			Transform[] infos = parent.GetComponentsInChildren<Transform>();

			foreach (Transform info in infos)
			{
				if (info != null && info.gameObject != null && info.gameObject.name == objectName)
				{
					return info.gameObject;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Casts straight down up to 200 units against layerMask; -1 means nothing was hit.
	/// </summary>
	static public float DistanceToGround(GameObject gObject, LayerMask layerMask)
	{
		float distanceToGround;

		Ray ray = new Ray(gObject.transform.position, -Vector3.up);
		RaycastHit hit = new RaycastHit();

		if (Physics.Raycast(ray, out hit, 200.0f, layerMask))
		{
			distanceToGround = hit.distance;
		}
		else
		{
			distanceToGround = -1;
		}

		return distanceToGround;
	}

	static public float distanceFromCamera(Transform transf)
	{
		return Vector3.Distance(Camera.main.transform.position, transf.position);
	}

	/// <summary>
	/// Collects the string form of every public property of args, such as new { a = "Enemy", b =
	/// "Boss" }, and checks target's tag against them. Each property value must be non-null.
	/// </summary>
	static public bool compareTags(Transform target, System.Object args)
	{
		List<PropertyInfo> pList = new List<PropertyInfo>(args.GetType().GetProperties());
		List<string> tags = new List<string>();

		foreach (PropertyInfo p in pList)
		{
			tags.Add(p.GetValue(args, null).ToString());
		}

		return tags.Contains(target.tag);
	}

	/// <summary>
	/// visionAngle is the half-width of the cone in degrees, with the bounds excluded, so 45
	/// accepts targets within a 90 degree wedge ahead.
	/// </summary>
	static public bool isObjectInSight(Transform actor, Transform target, float visionAngle)
	{

		Vector3 dir = actor.InverseTransformPoint(target.position);
		float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;

		if ((angle > -visionAngle && angle < visionAngle))
		{
			return true;
		}

		return false;


	}


	/// <summary>
	/// Only colliders on the same GameObject as a Character count. A Character with several such
	/// colliders in range is listed once per collider, and the sphere is centred at the actor's
	/// height.
	/// </summary>
	static public List<Character> findAllEnemiesInSight(Character actor, float range, float angle)
	{
		List<Character> inSightObjects = new List<Character>();

		Vector3 pos = actor.gameObject.transform.position;
		pos += Vector3.up * actor.getHeight();

		Collider[] overlappedColliders = Physics.OverlapSphere(pos, range);

		foreach (Collider col in overlappedColliders)
		{
			Character character = col.GetComponent<Character>();
			if (character != null)
			{

				if (actor != character && !character.IsDead())
				{
					Vector3 targetPos = actor.transform.InverseTransformPoint(character.transform.position);

					float dirAngle = Mathf.Atan2(targetPos.x, targetPos.z) * Mathf.Rad2Deg;

					if (!character.IsDead() && (dirAngle > -angle && dirAngle < angle))
					{
						inSightObjects.Add(character);
					}
				}
			}
		}

		return inSightObjects;
	}

	static public List<Character> findAllAffectedTargetsInRange(Character actor, float range)
	{
		List<Character> inSightObjects = new List<Character>();

		Vector3 pos = actor.gameObject.transform.position;
		pos += Vector3.up * actor.getHeight();

		// range acts as a diameter, so 10 gives a radius of 5; no angle filter applies here.
		Collider[] overlappedColliders = Physics.OverlapSphere(pos, range / 2);


		foreach (Collider col in overlappedColliders)
		{
			Character character = col.GetComponent<Character>();
			if (character != null)
			{

				if (actor != character && !character.IsDead() && !character.IsDead())
				{
					inSightObjects.Add(character);
				}
			}
		}
		return inSightObjects;
	}

	/// <summary>
	/// Sorts array[left..right] in place by each Transform's name read as an integer, so every name
	/// must parse with int.Parse. Call it with 0 and Length - 1.
	/// </summary>
	static public void quickSortTransform(int left, int right, Transform[] array)
	{
		int i = left, j = right;
		int pivot = int.Parse(array[(left + right) / 2].name);

		while (i < j)
		{
			while (int.Parse(array[i].name) < pivot) i++;

			while (int.Parse(array[j].name) > pivot) j--;

			if (i <= j)
			{
				Transform toSwap = array[i];
				array[i] = array[j];
				array[j] = toSwap;
				i++; j--;
			}
		}

		if (j > left)
			quickSortTransform(left, j, array);

		if (i < right)
			quickSortTransform(i, right, array);
	}

	/// <summary>
	/// callback must be an instance method of a MonoBehaviour. Its Target hosts the coroutine, so
	/// the call is lost if that GameObject is deactivated or destroyed first.
	/// </summary>
	static public void waitForSeconds(Action callback, float time)
	{
		Type classType = callback.Method.ReflectedType;

		if (!classType.IsSubclassOf(typeof(MonoBehaviour)))
		{
			Debug.Log("Parameter needs to Inherits Mono Behaviour");
			return;
		}

		MonoBehaviour obj = (MonoBehaviour)callback.Target;

		obj.StartCoroutine(
			onRelease(callback, time)
		);
	}

	static public void waitForSeconds(Action callback, float time, MonoBehaviour behavior)
	{
		behavior.StartCoroutine(
			onRelease(callback, time)
		);
	}

	static public void waitForSeconds(Action<System.Object> callback, float time, System.Object args)
	{
		Type classType = callback.Method.ReflectedType;

		if (!classType.IsSubclassOf(typeof(MonoBehaviour)))
		{
			Debug.Log("Parameter needs to Inherits Mono Behaviour");
			return;
		}

		MonoBehaviour obj = (MonoBehaviour)callback.Target;

		obj.StartCoroutine(
			onRelease(callback, time, args)
		);
	}



	/// <summary>
	/// WaitForSeconds uses scaled time, so a timeScale of 0 holds the callback back.
	/// </summary>
	static IEnumerator onRelease(Action callback, float time)
	{
		yield return new WaitForSeconds(time);
		callback();
	}

	static IEnumerator onRelease(Action<System.Object> callback, float time, System.Object args)
	{
		yield return new WaitForSeconds(time);
		callback(args);
	}

}
