/*
 * Base class for tutorial gestures that also acts as a small per-frame tween engine for UI widgets
 * and transforms. Four lists hold active jobs: size scaling, alpha fading, timed local moves, and
 * speed-based moves toward another transform. ScaleWidget, FadeWidget, MoveTransform and
 * MoveTransformToTransform add a job, or overwrite the existing one for the same widget or
 * transform, so each target has at most one job of each kind. Update advances every list with
 * Time.deltaTime, and a finished job is removed before its callback runs, which lets the callback
 * start a new job on the same target. Awake must run before any job is started, so subclasses call
 * base.Awake and base.Update from their overrides.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class TutorialGesture : MonoBehaviour 
{
    private bool isOnScreen;
    private bool isOnFadeOut;

    /// <summary>
    /// Subclasses raise OnFinishedPlay when the play sequence ends and OutsideOnFadeOutFinished
    /// when the close fade ends; both are left null until outside code assigns them.
    /// </summary>
    public Action OnFinishedPlay;
    public Action OutsideOnFadeOutFinished;

    public bool IsOnFadeOut
    {
        get { return isOnFadeOut; }
        set { isOnFadeOut = value; }
    }

    public bool IsOnScreen
    {
        get { return isOnScreen; }
        set { isOnScreen = value; }
    }

    #region Code For Animations

    /// <summary>
    /// Each record holds one job. currentTime grows by deltaTime each frame until it reaches
    /// duration.
    /// </summary>
    private class ScaleTextureData
    {
        public UIWidget widget;
        public Vector2 startSize;
        public Vector2 endSize;
        public float currentTime;
        public float duration;
        public Action onFinishDelegate;
    }

    private class FadeWidgetData
    {
        public UIWidget widget;
        public float startAlpha;
        public float endAlpha;
        public float currentTime;
        public float duration;
        public Action onFinishDelegate;
    }

    private class MoveTransfomData
    {
        public Transform moveTransform;
        public Vector3 startPosition;
        public Vector3 endPosition;
        public float currentTime;
        public float duration;
        public Action onFinishDelegate;
    }

    /// <summary>
    /// This record has no duration. The job runs until moveTransform reaches the target's current
    /// world position.
    /// </summary>
    private class MoveTransfomToTransformData
    {
        public Transform moveTransform;
        public Transform target;
        public float speed;
        public Action onFinishDelegate;
    }

    /// <summary>
    /// These lists are created in Awake, so any Start call made before Awake finds them null.
    /// </summary>
    private List<ScaleTextureData> ScaleList;
    private List<FadeWidgetData> FadeList;
    private List<MoveTransfomData> MoveList;
    private List<MoveTransfomToTransformData> MoveToTransformList;

    protected virtual void Awake()
    {
        ScaleList = new List<ScaleTextureData>();
        FadeList = new List<FadeWidgetData>();
        MoveList = new List<MoveTransfomData>();
        MoveToTransformList = new List<MoveTransfomToTransformData>();
    }

    /// <summary>
    /// The update order is fixed: scale, fade, move, then move-to-target. A callback that starts a
    /// job of a later kind gets that job's first step in the same frame, while a job of an earlier
    /// kind waits until the next frame.
    /// </summary>
    protected virtual void Update()
    {
        UpdateScaleWidget();
        UpdateFadeWidget();
        UpdateMoveObject();
        UpdateMoveObjectToTransform();
    }

    private void UpdateScaleWidget()
    {
        for (int i = 0; i < ScaleList.Count; i++)
        {
            ScaleList[i].currentTime += Time.deltaTime;

            // The size is Lerp(start, end, currentTime / duration), clamped to the range 0 to 1.
            // For example, scaling from 100x100 to 60x60 over 0.5 s gives 80x80 at 0.25 s. A
            // duration of 0 makes the ratio infinite, so the widget snaps to endSize and finishes
            // on its first update. SetDimensions takes ints, so fractional sizes are truncated.
            Vector2 size = Vector2.Lerp(ScaleList[i].startSize, ScaleList[i].endSize, ScaleList[i].currentTime / ScaleList[i].duration);
            ScaleList[i].widget.SetDimensions((int)size.x, (int)size.y);

            if (ScaleList[i].currentTime >= ScaleList[i].duration)
            {
                // The callback is copied out and the entry removed before the call. A callback
                // that calls ScaleWidget on the same widget therefore adds a fresh job instead of
                // editing the finished one.
                Action callback = null;

                ScaleList[i].currentTime = 0f;

                if (ScaleList[i].onFinishDelegate != null)
                    callback = ScaleList[i].onFinishDelegate;

                ScaleList.Remove(ScaleList[i]);

                if (callback != null)
                    callback();
            }
        }
    }

    /// <summary>
    /// Calling this for a widget that already has a job overwrites that job in place. The timer
    /// resets to 0 and the callback is replaced, so the old callback never fires.
    /// </summary>
    public void ScaleWidget(UIWidget widget, Vector2 startSize, Vector2 endSize, float duration, Action onFinishDelegate = null)
    {
        int index = IndexOnScaleList(widget);
        if (index < 0)
        {
            ScaleTextureData scaleTextureData = new ScaleTextureData();
            scaleTextureData.widget = widget;
            scaleTextureData.startSize = startSize;
            scaleTextureData.endSize = endSize;
            scaleTextureData.currentTime = 0f;
            scaleTextureData.duration = duration;
            scaleTextureData.onFinishDelegate = onFinishDelegate;

            ScaleList.Add(scaleTextureData);
        }
        else
        {
            ScaleList[index].widget = widget;
            ScaleList[index].startSize = startSize;
            ScaleList[index].endSize = endSize;
            ScaleList[index].currentTime = 0f;
            ScaleList[index].duration = duration;
            ScaleList[index].onFinishDelegate = onFinishDelegate;
        }
    }

    /// <summary>
    /// This drops the job without invoking its callback, and does nothing if the widget has no job.
    /// </summary>
    public void StopScaleWidget(UIWidget widget)
    {
        int index = IndexOnScaleList(widget);
        if (index > -1)
        {
            ScaleList.Remove(ScaleList[index]);
        }
    }

    /// <summary>
    /// This is a linear search by reference, returning -1 when the widget has no scale job.
    /// </summary>
    public int IndexOnScaleList(UIWidget widgetToCompare)
    {
        for (int i = 0; i < ScaleList.Count; i++)
        {
            if (ScaleList[i].widget == widgetToCompare)
                return i;
        }
        return -1;
    }

    private void UpdateFadeWidget()
    {
        for (int i = 0; i < FadeList.Count; i++)
        {
            FadeList[i].currentTime += Time.deltaTime;

            // Fading uses the same timing as scaling. For example, a fade from 0 to 1 over 1 s
            // gives an alpha of 0.25 at 0.25 s.
            float alpha = Mathf.Lerp(FadeList[i].startAlpha, FadeList[i].endAlpha, FadeList[i].currentTime / FadeList[i].duration);
            FadeList[i].widget.alpha = alpha;

            if (FadeList[i].currentTime >= FadeList[i].duration)
            {
                FadeList[i].currentTime = 0f;

                Action callback = null;

                if (FadeList[i].onFinishDelegate != null)
                    callback = FadeList[i].onFinishDelegate;

                // As with scaling, removal happens before the callback, so the callback can start
                // a new fade on the same widget.
                FadeList.Remove(FadeList[i]);

                if (callback != null)
                    callback();
            }
        }
    }

    /// <summary>
    /// Each widget has one fade at most. Calling this again replaces the start, end, duration and
    /// callback, and restarts the timer.
    /// </summary>
    public void FadeWidget(UIWidget widget, float startAlpha, float endAlpha, float duration, Action onFinishDelegate = null)
    {
        int index = IndexOnFadeList(widget);
        if (index < 0)
        {
            FadeWidgetData fadeWidgetData = new FadeWidgetData();
            fadeWidgetData.widget = widget;
            fadeWidgetData.startAlpha = startAlpha;
            fadeWidgetData.endAlpha = endAlpha;
            fadeWidgetData.currentTime = 0f;
            fadeWidgetData.duration = duration;
            fadeWidgetData.onFinishDelegate = onFinishDelegate;

            FadeList.Add(fadeWidgetData);
        }
        else
        {
            FadeList[index].widget = widget;
            FadeList[index].startAlpha = startAlpha;
            FadeList[index].endAlpha = endAlpha;
            FadeList[index].currentTime = 0f;
            FadeList[index].duration = duration;
            FadeList[index].onFinishDelegate = onFinishDelegate;
        }
    }

    /// <summary>
    /// This cancels the fade without running its callback. The widget keeps whatever alpha it last
    /// reached.
    /// </summary>
    public void StopFadeWidget(UIWidget widget)
    {
        int index = IndexOnFadeList(widget);
        if (index > -1)
        {
             FadeList.Remove(FadeList[index]);
        }
    }

    public int IndexOnFadeList(UIWidget widgetToCompare)
    {
        for (int i = 0; i < FadeList.Count; i++)
        {
            if (FadeList[i].widget == widgetToCompare)
                return i;
        }
        return -1;
    }

    private void UpdateMoveObject()
    {
        for (int i = 0; i < MoveList.Count; i++)
        {
            MoveList[i].currentTime += Time.deltaTime;

            // This writes localPosition, so startPosition and endPosition are in the parent's
            // local space.
            Vector3 position = Vector3.Lerp(MoveList[i].startPosition, MoveList[i].endPosition, MoveList[i].currentTime / MoveList[i].duration);
            MoveList[i].moveTransform.localPosition = position;

            if (MoveList[i].currentTime >= MoveList[i].duration)
            {
                MoveList[i].currentTime = 0f;

                Action callback = null;

                if (MoveList[i].onFinishDelegate != null)
                    callback = MoveList[i].onFinishDelegate;

                MoveList.Remove(MoveList[i]);

                if (callback != null)
                    callback();
            }
        }
    }

    /// <summary>
    /// A transform with a running move is retargeted in place with its timer at 0, and the old
    /// callback is discarded.
    /// </summary>
    public void MoveTransform(Transform moveTransform, Vector3 startPosition, Vector3 endPosition, float duration, Action onFinishDelegate = null)
    {
        int index = IndexOnMoveList(moveTransform);
        if (index < 0)
        {
            MoveTransfomData moveTransfomData = new MoveTransfomData();
            moveTransfomData.moveTransform = moveTransform;
            moveTransfomData.startPosition = startPosition;
            moveTransfomData.endPosition = endPosition;
            moveTransfomData.currentTime = 0f;
            moveTransfomData.duration = duration;
            moveTransfomData.onFinishDelegate = onFinishDelegate;

            MoveList.Add(moveTransfomData);
        }
        else
        {
            MoveList[index].moveTransform = moveTransform;
            MoveList[index].startPosition = startPosition;
            MoveList[index].endPosition = endPosition;
            MoveList[index].currentTime = 0f;
            MoveList[index].duration = duration;
            MoveList[index].onFinishDelegate = onFinishDelegate;
        }
    }

    public void StopMoveTransform(Transform moveTransform)
    {
        int index = IndexOnMoveList(moveTransform);
        if (index > -1)
        {
            MoveList.Remove(MoveList[index]);
        }
    }

    public int IndexOnMoveList(Transform transformToCompare)
    {
        for (int i = 0; i < MoveList.Count; i++)
        {
            if (MoveList[i].moveTransform == transformToCompare)
                return i;
        }
        return -1;
    }

    private void UpdateMoveObjectToTransform()
    {
        for (int i = 0; i < MoveToTransformList.Count; i++)
        {
            // Each frame steps toward the target's current world position by speed * deltaTime,
            // clamped to the remaining distance so the transform never overshoots. For example,
            // speed 500 with deltaTime 0.02 gives a 10-unit step, and with 4 units left the
            // transform moves exactly 4. At speed 0 the step is 0, and the job stays until
            // stopped.
            float distance = Vector3.Distance(MoveToTransformList[i].target.position, MoveToTransformList[i].moveTransform.position);

            float movement = Mathf.Clamp(MoveToTransformList[i].speed * Time.deltaTime, 0, distance);

            Vector3 positionAux = MoveToTransformList[i].moveTransform.position + (Vector3.Normalize(MoveToTransformList[i].target.position - MoveToTransformList[i].moveTransform.position) * movement);
            MoveToTransformList[i].moveTransform.position = positionAux;

            // Unity's Vector3 equality is approximate, so the clamped final step ends the job. A
            // moving target is chased until it is reached.
            if (MoveToTransformList[i].moveTransform.position == MoveToTransformList[i].target.position)
            {
                Action callback = null;

                if (MoveToTransformList[i].onFinishDelegate != null)
                    callback = MoveToTransformList[i].onFinishDelegate;

                MoveToTransformList.Remove(MoveToTransformList[i]);

                if (callback != null)
                    callback();
            }
        }
    }

    /// <summary>
    /// Unlike the timed jobs, there is no duration to reset. A second call only swaps the target,
    /// speed and callback while the transform keeps its current position.
    /// </summary>
    public void MoveTransformToTransform(Transform moveTransform, Transform target, float speed, Action onFinishDelegate)
    {
        int index = IndexOnMoveToTransformList(moveTransform);
        if (index < 0)
        {
            MoveTransfomToTransformData moveTransfomToTransformData = new MoveTransfomToTransformData();
            moveTransfomToTransformData.moveTransform = moveTransform;
            moveTransfomToTransformData.target = target;
            moveTransfomToTransformData.speed = speed;
            moveTransfomToTransformData.onFinishDelegate = onFinishDelegate;

            MoveToTransformList.Add(moveTransfomToTransformData);
        }
        else
        {
            MoveToTransformList[index].moveTransform = moveTransform;
            MoveToTransformList[index].target = target;
            MoveToTransformList[index].speed = speed;
            MoveToTransformList[index].onFinishDelegate = onFinishDelegate;
        }
    }

    public void StopMoveTransformToTransform(Transform moveTransform)
    {
        int index = IndexOnMoveToTransformList(moveTransform);
        if (index > -1)
        {
            MoveToTransformList.Remove(MoveToTransformList[index]);
        }
    }

    public int IndexOnMoveToTransformList(Transform transformToCompare)
    {
        for (int i = 0; i < MoveToTransformList.Count; i++)
        {
            if (MoveToTransformList[i].moveTransform == transformToCompare)
                return i;
        }
        return -1;
    }

    #endregion

    /// <summary>
    /// These are the lifecycle calls each gesture implements: show it on screen, play its
    /// animation, fade it out with optional destruction, and return it to its start state.
    /// </summary>
    public abstract void ShowGesture(Transform target);
    public abstract void PlayGesture();
    public abstract void CloseGesture(bool destroy);
    public abstract void ResetGesture();
}
