/*
 * Static die rolls. Unity's integer Random.Range excludes its maximum, so (1, 9) yields 1 to 8,
 * and the other rolls likewise run from 1 to their named size.
 */
using UnityEngine;

public class Dice 
{
	public static int getD8()
	{
		return UnityEngine.Random.Range (1, 9);
	}

	public static int getD10 ()
	{
		return UnityEngine.Random.Range (1, 11);
	}

	public static int getD20 ()
	{
		return UnityEngine.Random.Range (1, 21);
	}

	public static int getD100 ()
	{
		return UnityEngine.Random.Range (1, 101);
	}
}
