/*
 * Coroutine yield instruction that waits a number of unscaled real seconds, so Time.timeScale does
 * not stretch it.
 */
using UnityEngine;

public class BushidoWaitForRealTimeSeconds : CustomYieldInstruction
{
	private float waitTime;
	
	public BushidoWaitForRealTimeSeconds(float time)
	{
		// Absolute deadline: created at realtime 5 with time 2, waiting ends once
		// realtimeSinceStartup reaches 7.
		waitTime = Time.realtimeSinceStartup + time;
	}
	
	public override bool keepWaiting
	{
		get {
			return Time.realtimeSinceStartup < waitTime;
		}
	}
}
