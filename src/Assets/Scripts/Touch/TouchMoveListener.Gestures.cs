/*
 * Gesture handlers of the touch movement listener. A swipe moves a particle trail under the finger
 * and can fire a swipe attack. A held single touch is projected onto a horizontal plane through
 * the player to drive movement, or to aim the bow while in the AimingBow state. The handlers share
 * touchMovementState, swipeAttackOnCurrentTouch and onDrivingMovement with the rest of the class.
 * Once a swipe attack sets swipeAttackOnCurrentTouch, OnTouch stops driving until something clears
 * the flag.
 */
using UnityEngine;

public partial class TouchMoveListener
{
    /// <summary>
    /// Casts from the game camera through the touch point with no distance limit, testing only the
    /// layers in the given mask.
    /// </summary>
    bool CastRaycast(Gesture gesture, out RaycastHit hit, int layers)
    {
        Ray ray = CameraController.Instance.GameCamera.ScreenPointToRay(gesture.position);
        return Physics.Raycast(ray, out hit, Mathf.Infinity, layers);
    }

    /// <summary>
    /// Reports success only when at least one collider in the mask was hit.
    /// </summary>
    bool CastRaycastAll(Gesture gesture, out RaycastHit[] hits, int layers)
    {
        Ray ray = CameraController.Instance.GameCamera.ScreenPointToRay(gesture.position);
        hits = Physics.RaycastAll(ray, Mathf.Infinity, layers);
        return hits.Length > 0;
    }

    void OnSwipe(Gesture gesture)
    {
        // Multi-finger swipes and swipes made while driving the player are ignored entirely.
        if (gesture.touchCount != 1 || touchMovementState == TouchMovementState.DriveMovement)
        {
            return;
        }

        // The trail is created the first time it is needed, once ParticlesController exists. After
        // that it follows the finger at depth trailZComponent.
        if (CanShowTouchUi())
        {
            Vector3 trailPosition = gesture.GetTouchToWorldPoint(trailZComponent);
            if (trail == null && ParticlesController.Instance != null)
            {
                trail = ParticlesController.Instance.CreateParticle(ParticlesController.ParticleType.SWIPE_TRAIL, false, trailPosition);
            }
            else if (trail != null)
            {
                trail.transform.position = trailPosition;
            }
        }

        // Speed is swipe length over gesture time. Clamping the time to Epsilon avoids dividing by
        // zero, and 300 units in 0.2 s gives 1500.
        float swipeSpeed = gesture.swipeVector.magnitude / Mathf.Max(gesture.actionTime, Mathf.Epsilon);
        // Fires at most once while swipeAttackOnCurrentTouch is clear, only for fast swipes during
        // a combat animation.
        if (!swipeAttackOnCurrentTouch && swipeSpeed > GESTURE_THRESHOLD_TO_BE_SWIPE && playerController.IsInCombatAnimation())
        {
            if (CanPlayerReponseToInput())
            {
                ExecuteSwipeAttack(gesture);
            }

            // The flag is set, and the event raised, even when the player couldn't respond, so the
            // same touch can't try again.
            swipeAttackOnCurrentTouch = true;
            if (OnSwipeAttack != null)
            {
                OnSwipeAttack(ConvertSwipeToAttackDirection(gesture.swipe));
            }
        }
    }

    void OnTouch(Gesture gesture)
    {
        // Aiming takes over every touch and skips the movement guards below, because AimBow runs
        // its own checks.
        if (touchMovementState == TouchMovementState.AimingBow)
        {
            AimBow(gesture);
            return;
        }

        // A single finger is needed, with no swipe attack on this touch, driving not restricted,
        // touch movement enabled and the player able to respond.
        if (gesture.touchCount != 1 || swipeAttackOnCurrentTouch || restrictDrivePlayer
            || !InputManager.Instance.TouchForMovementOn || !CanPlayerReponseToInput())
        {
            return;
        }

        // Driving may start or continue only from Idle, MovingToTapTarget or DriveMovement.
        if (touchMovementState != TouchMovementState.Idle && touchMovementState != TouchMovementState.MovingToTapTarget
            && touchMovementState != TouchMovementState.DriveMovement)
        {
            return;
        }

        // Before driving starts, a touch shorter than TIME_LIMIT_FINGER_TO_BE_SWIPE is left to the
        // swipe handler. Once driving, every update passes.
        if (!onDrivingMovement && gesture.actionTime < TIME_LIMIT_FINGER_TO_BE_SWIPE)
        {
            return;
        }

        // The plane is moved to the player's height on every call, so the target stays level with
        // the player as it moves.
        playerPlane.SetNormalAndPosition(Vector3.up, playerController.transform.position);
        Ray ray = CameraController.Instance.GameCamera.ScreenPointToRay(gesture.position);
        float enter;
        // Returns when the ray is parallel to the plane or points away from it, so no target
        // exists.
        if (!playerPlane.Raycast(ray, out enter))
        {
            return;
        }

        drivingPosition = ray.GetPoint(enter);
        drivingDirection = drivingPosition - playerController.transform.position;
        // Flattened so the direction is purely horizontal.
        drivingDirection.y = 0f;

        // The state changes only on the first driving update of a drive.
        if (!onDrivingMovement)
        {
            onDrivingMovement = true;
            ChangeTouchMovementState(TouchMovementState.DriveMovement);
        }

        if (drivingParticle != null)
        {
            UpdateDrivingParticlePosition(gesture);
        }

        if (onDrivingPlayer != null)
        {
            // Listeners receive the world point on the plane, not the direction.
            onDrivingPlayer(drivingPosition);
        }
    }

    // While the bow is drawn the finger pulls the string: the player aims away from it, harder the farther it goes.
    void AimBow(Gesture gesture)
    {
        if (gesture.touchCount != 1 || !CanPlayerReponseToInput())
        {
            return;
        }

        playerPlane.SetNormalAndPosition(Vector3.up, playerController.transform.position);
        Ray ray = CameraController.Instance.GameCamera.ScreenPointToRay(gesture.position);
        float enter;
        if (playerPlane.Raycast(ray, out enter))
        {
            // Player at (0,0,0) and finger hit at (2,0,-1) give pull (-2,0,1). The pull is not
            // normalized, so its length reaches AimLongRangeWeapon.
            Vector3 pull = playerController.transform.position - ray.GetPoint(enter);
            pull.y = 0f;
            playerController.AimLongRangeWeapon(pull, true);
        }
    }
}
