/*
 * Slides a text notification in from a left or right start point, holds it on screen, slides it
 * back out and then raises OnSimplePushEnd. Awake maps each direction to its inspector transform.
 * A show call puts the background on that transform and starts a chain of coroutines:
 * PushInUpdate, then WaitShowTime for 0.8 seconds, then PushOutUpdate at twice the speed.
 * currentCoroutine holds the most recently started link, and each link stops it before starting
 * the next. This lets a new show call cancel whichever phase is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UISimplePushNotification : MonoBehaviour
{
    /// <summary>
    /// Inspector pair linking a direction to the transform whose local position is that direction's
    /// start point.
    /// </summary>
    [Serializable]
    private struct StartPosition
    {
        public Transform positionTransform;
        public SimpleNotificationStartPosition directionID;
    }

    //const
    private const float LERP_MOVEMENT_OFFSET = 0.2f;
    /// <summary>
    /// Push-out uses double the Lerp factor of push-in.
    /// </summary>
    private const float MULTIPLIER_PUSH_OUT_VELOCITY = 2f;

    //enums
    public enum SimpleNotificationStartPosition
    {
        Left = 0,
        Right = 1,
    } 

    //serialized
    [SerializeField]
    private Transform notificationBackground;
    [SerializeField]
    private UILabel notificationLabel;
    [SerializeField]
    private List<StartPosition> startPositions;
    /// <summary>
    /// How far along x the notification travels inward from its start point.
    /// </summary>
    [SerializeField]
    private float notificationDisplacement;
    /// <summary>
    /// Scales the per-frame Lerp factor. With a value of 5 and a 0.02 s frame the factor is 0.1, so
    /// each frame covers a tenth of the remaining gap.
    /// </summary>
    [SerializeField]
    private float notificationDisplacementVelocity;

    //private
    private Dictionary<SimpleNotificationStartPosition, Transform> notificationStartPositionsDictionary;
    private Transform selectedStartPositionTransform;
    private SimpleNotificationStartPosition selectedStartPosition;
    private Coroutine currentCoroutine;

    //delegates
    public Action OnSimplePushEnd;

    #region Unity methods
    void Awake()
    {
        notificationStartPositionsDictionary = new Dictionary<SimpleNotificationStartPosition, Transform>();
        // When two entries share a direction, only the first is kept.
        for (int i = 0; i < startPositions.Count; i++)
        {
            if (!notificationStartPositionsDictionary.ContainsKey(startPositions[i].directionID))
            {
                notificationStartPositionsDictionary.Add(startPositions[i].directionID, startPositions[i].positionTransform);
            }
        }
    }
    #endregion

    public void ShowSimplePushNotification(string text, SimpleNotificationStartPosition startPosition)
    {
        // The dictionary indexer throws if startPositions had no entry for this direction.
        selectedStartPositionTransform = notificationStartPositionsDictionary[startPosition];
        notificationLabel.text = text;

        StartPush(startPosition);
    }

    private void StartPush(SimpleNotificationStartPosition startPosition)
    {
        selectedStartPositionTransform = notificationStartPositionsDictionary[startPosition];

        selectedStartPosition = startPosition;
        notificationBackground.localPosition = selectedStartPositionTransform.localPosition;
        // The target keeps the start's y and z; only x moves inward. Left adds the displacement
        // and Right subtracts it, so a start x of -500 with a displacement of 300 gives a Left
        // target of -200.
        Vector3 targetPosition = selectedStartPositionTransform.localPosition;

        if (selectedStartPosition == SimpleNotificationStartPosition.Left)
        {
            targetPosition.x = selectedStartPositionTransform.localPosition.x + notificationDisplacement;
        }
        else if (selectedStartPosition == SimpleNotificationStartPosition.Right)
        {
            targetPosition.x = selectedStartPositionTransform.localPosition.x - notificationDisplacement;
        }

        // Stopping the running phase makes a repeated call restart the slide from the start point
        // instead of running two animations at once.
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }

        currentCoroutine = StartCoroutine(PushInUpdate(targetPosition));
    }

    IEnumerator PushInUpdate(Vector3 targetPosition)
    {
        if (selectedStartPosition == SimpleNotificationStartPosition.Left)
        {
            // Left comes in from lower x, so this loop runs until x passes target minus 0.2. The
            // Right branch mirrors it from higher x.
            while (notificationBackground.localPosition.x < targetPosition.x - LERP_MOVEMENT_OFFSET)
            {
                notificationBackground.localPosition = Vector3.Lerp(notificationBackground.localPosition, targetPosition, notificationDisplacementVelocity * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }

            OnPushInEnd();
        }
        else if (selectedStartPosition == SimpleNotificationStartPosition.Right)
        {
            while (notificationBackground.localPosition.x > targetPosition.x + LERP_MOVEMENT_OFFSET)
            {
                notificationBackground.localPosition = Vector3.Lerp(notificationBackground.localPosition, targetPosition, notificationDisplacementVelocity * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }

            OnPushInEnd();
        }
    }

    private void OnPushInEnd()
    {
        StopCoroutine(currentCoroutine);

        currentCoroutine = StartCoroutine(WaitShowTime());
    }

    IEnumerator WaitShowTime()
    {
        // Fixed time the notification stays on screen before it slides out.
        yield return new WaitForSeconds(0.8f);

        StopCoroutine(currentCoroutine);

        // Heads back to the start transform's position, so the outward slide ends where the inward
        // one began.
        currentCoroutine = StartCoroutine(PushOutUpdate(selectedStartPositionTransform.localPosition));
    }

    IEnumerator PushOutUpdate(Vector3 targetPosition)
    {
        if (selectedStartPosition == SimpleNotificationStartPosition.Left)
        {
            while (notificationBackground.localPosition.x > targetPosition.x + LERP_MOVEMENT_OFFSET)
            {
                notificationBackground.localPosition = Vector3.Lerp(notificationBackground.localPosition, targetPosition, notificationDisplacementVelocity * Time.deltaTime * MULTIPLIER_PUSH_OUT_VELOCITY);
                yield return new WaitForEndOfFrame();
            }

            OnPushOutEnd();
        }
        else if (selectedStartPosition == SimpleNotificationStartPosition.Right)
        {
            while (notificationBackground.localPosition.x < targetPosition.x - LERP_MOVEMENT_OFFSET)
            {
                notificationBackground.localPosition = Vector3.Lerp(notificationBackground.localPosition, targetPosition, notificationDisplacementVelocity * Time.deltaTime * MULTIPLIER_PUSH_OUT_VELOCITY);
                yield return new WaitForEndOfFrame();
            }

            OnPushOutEnd();
        }
    }

    private void OnPushOutEnd()
    {
        StopCoroutine(currentCoroutine);

        // UINotifyWindow subscribes here to hide its container and pass the end event on.
        if (OnSimplePushEnd != null)
        {
            OnSimplePushEnd();
        }
    }
}
