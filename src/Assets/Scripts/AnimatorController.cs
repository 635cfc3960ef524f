using UnityEngine;
using System.Collections;

/// <summary>
/// Animator controller special stuff.
/// </summary>
public class AnimatorController : MonoBehaviour {

    /// <summary>
    /// A one-shot turns its bool back off by coroutine, so if this object is disabled before the
    /// duration ends, the bool stays true.
    /// </summary>
    private const float ONE_SHOT_DEFAULT_PARAM_DURATION = 0.3f;  //The time that the param will be set by animator before turn off

    private Animator animator;

    private int speedOneShotsRunning;    //How many speed-changing one-shots are still waiting to restore the speed
    private float speedBeforeOneShots;   //The animator speed before the first of the running speed-changing one-shots

    void Awake ()
	{
        //Take the animator component of this object for futher use
        animator = GetComponent<Animator>();
        if (animator == null)
        {
            Debug.LogError("[AnimatorController] There is no Animator on " + name);
        }
    }

    /// <summary>
    /// Set a Animator parameter (boolean) and then turn off that parameter in a ONE_SHOT_DEFAULT_PARAM_DURATION seconds
    /// The purpose of this method is to simplify the code to the animations that does not need much information or controls (like trigger SetTrigger() in animator.benavior)
    /// </summary>
    /// <param name="animHash">The hash of the Animator parameter</param>
    public void PlayOneShot(int animHash, float duration = ONE_SHOT_DEFAULT_PARAM_DURATION)
    {
        // The coroutine sets this bool back to false after duration seconds.
        animator.SetBool(animHash, true);
        StartCoroutine(StopAnimatorParam(animHash, duration));
    }

    public void PlayOneShot(string animHash)
    {
        animator.SetBool(animHash, true);
        StartCoroutine(StopAnimatorParam(animHash, ONE_SHOT_DEFAULT_PARAM_DURATION));
    }

    /// <summary>
    /// Sets the bool and runs the animator at newSpeed for duration seconds. The speed from before
    /// the first overlapping call comes back only when the last one ends. Example: speed 1, then
    /// calls at 2 and 3 run 3 until both end, then 1 again.
    /// </summary>
    public float PlayOneShot(string animHash, float duration, float newSpeed = 1)
    {
        animator.SetBool(animHash, true);

        // Only the first of overlapping calls records the speed, so later calls do not record a
        // speed an earlier one already changed.
        if (speedOneShotsRunning++ == 0)
            speedBeforeOneShots = animator.speed;
        StartCoroutine(StopAnimatorParam(animHash, duration, speedBeforeOneShots));
        animator.speed = newSpeed;

        return 1f;
    }

    /// <summary>
    /// Set a Animator parameter (integer) with a value and then after ONE_SHOT_DEFAULT_PARAM_DURATION seconds
    /// set that animator parameter to a given resetParamValue value.
    /// </summary>
    /// <param name="animHash">The hash of the Animator parameter</param>
    public void PlayOneShot(int animHash, int paramValue, int resetParamValue = 0, float duration = ONE_SHOT_DEFAULT_PARAM_DURATION)
    {
        animator.SetInteger(animHash, paramValue);
        // After duration seconds the integer is set to resetParamValue, not back to its earlier
        // value.
        StartCoroutine(StopAnimatorParam(animHash, resetParamValue, duration));
    }

    private IEnumerator StopAnimatorParam(int animHash)
    {
        yield return new WaitForSeconds(estimateEnd());
        animator.SetBool(animHash, false);
    }

    private IEnumerator StopAnimatorParam(int animHash, float timeToTurnOff)
    {
        yield return new WaitForSeconds(timeToTurnOff);
        animator.SetBool(animHash, false);
    }

    private IEnumerator StopAnimatorParam(int animHash, int paramValue, float timeToTurnOff)
    {
        yield return new WaitForSeconds(timeToTurnOff);
        animator.SetInteger(animHash, paramValue);
    }

    private IEnumerator StopAnimatorParam(string animHash, float timeToTurnOff)
    {
        yield return new WaitForSeconds(timeToTurnOff);
        animator.SetBool(animHash, false);
    }

    private IEnumerator StopAnimatorParam(string animHash, float timeToTurnOff, float previousSpeed)
    {
        yield return new WaitForSeconds(timeToTurnOff);
        animator.SetBool(animHash, false);
        // Restores the speed only when no other speed-changing one-shot is still waiting, so an
        // early finish does not cut short a later one's speed.
        if (--speedOneShotsRunning == 0)
            animator.speed = previousSpeed;
    }

    /// <summary>
    /// Evaluate the estimate end. Usefull so the send trigger with OneShot does not get stuck!
    /// </summary>
    /// <returns>The default one-shot parameter duration</returns>
    private float estimateEnd()
    {
        return ONE_SHOT_DEFAULT_PARAM_DURATION;
    }
}
