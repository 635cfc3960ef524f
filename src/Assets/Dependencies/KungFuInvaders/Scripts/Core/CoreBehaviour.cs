/*
 * Base component that skips per-frame work for objects far from the game camera and gives
 * subclasses throttled update hooks. Update and FixedUpdate first ask IsFarAwayFromCamera, which
 * resamples the squared camera distance about once a second and otherwise reuses the last value.
 * When the object is near, they call onUpdate or onFixedUpdate and then the timed onCustomUpdate
 * and onAbsoluteCustomUpdate hooks if their flags are set. The enable, disable and reset helpers
 * drive only the custom update flag and timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoreBehaviour : MonoBehaviour
{
    /// <summary>
    /// Compared with a squared distance, so objects more than 50 units from the camera pause their
    /// updates.
    /// </summary>
    private const float SQR_DISTANCE_TO_CAMERA_THRESHOLD = 2500;
    protected bool considerDistanceToCamera = true;
    private const float OPTIMIZATION_CHECK_INTERVAL = 1.0f;
    private float optimizationCounter = 0;
    private float distanceToCamera = 0;

    protected float customUpdateFrequence = 0.2f;
    protected bool useCustomUpdate = false;
    protected bool useAbsoluteCustomUpdate = false;
    private float timerCustomUpdate = 0;
    private float timerAbsoluteCustomUpdate = 0;

    protected SpawnerComponent spawner;

    #region Unity API

    virtual protected void onUpdate() { } //Children can override this without needing to call base.onUpdate()
    virtual protected void onFixedUpdate() { }
    virtual protected void onCustomUpdate() { }


    virtual protected void onAbsoluteCustomUpdate() { } // Disabled by default

    void Update()
    {
        if(considerDistanceToCamera && IsFarAwayFromCamera())
        {
            return;
        }

        onUpdate();
        
        if (useCustomUpdate)
        {
            timerCustomUpdate += Time.deltaTime;

            // With the default 0.2 the hook runs about five times a second. The timer resets to
            // zero, so any overshoot is dropped rather than carried over.
            if (timerCustomUpdate >= customUpdateFrequence)
            {
                onCustomUpdate();
                timerCustomUpdate = 0;

            }
        }

        // Runs on the same customUpdateFrequence but with its own flag and timer, which the
        // enable, disable and reset helpers leave alone. It is also skipped while the object is
        // far from the camera.
        if (useAbsoluteCustomUpdate)
        {
            timerAbsoluteCustomUpdate += Time.deltaTime;

            if (timerAbsoluteCustomUpdate >= customUpdateFrequence)
            {
                onAbsoluteCustomUpdate();
                timerAbsoluteCustomUpdate = 0;
            }
        }
    }

    void FixedUpdate()
    {
        if (considerDistanceToCamera && IsFarAwayFromCamera())
        {
            return;
        }

        onFixedUpdate();
    }

    /// <summary>
    /// Distance is 0 until the first sample, so a new object counts as near for its first second.
    /// Update and FixedUpdate both add to the counter, so resampling comes sooner than once per
    /// second. With no game camera, nothing is ever treated as far.
    /// </summary>
    protected bool IsFarAwayFromCamera()
    {
        if (CameraController.Instance.GameCamera != null)
        {
            optimizationCounter += Time.deltaTime;
            if (optimizationCounter > OPTIMIZATION_CHECK_INTERVAL)
            {
                optimizationCounter = 0;
                distanceToCamera = Vector3.SqrMagnitude(CameraController.Instance.GameCamera.transform.position - this.transform.position);
            }

            return distanceToCamera > SQR_DISTANCE_TO_CAMERA_THRESHOLD;
        }

        return false;
    }

    #endregion

    #region customUpdate management

    protected void resetCustomUpdate()
    {
        timerCustomUpdate = 0;
    }

    protected void disableCustomUpdate()
    {
        useCustomUpdate = false;
    }

    protected void enableCustomUpdate(bool resetTime = false)
    {
        useCustomUpdate = true;
        // Without resetTime the timer keeps the time it has built up, so the hook may fire on the
        // very next frame.
        timerCustomUpdate = resetTime ? 0 : timerCustomUpdate;
    }

    #endregion

    public void SetSpawner(SpawnerComponent spawnerComponent)
    {
        spawner = spawnerComponent;
    }

    #region Rigidbody
    static List<Animator> allSceneAnimators;
    static List<Rigidbody> allSceneRigidbodies;
    static List<RigidbodySerialize> rigidbodiesValues;
    #endregion
}
