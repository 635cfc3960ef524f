/*
 * Runs a cinematic sequence whose root step is the GameAction on the first child. Activate turns
 * on the camera's animation mode unless that is handled manually, starts the cinematic, stops
 * player movement and activates the child. When the child reports done, End undoes the camera and
 * cinematic state and then either resets for reuse or switches the object off. Activation comes
 * from an outside call to Activate or from the player entering this object's trigger.
 */
using System;
using UnityEngine;

/// <summary>
/// GameAction composer
/// </summary>
public class GameActionsComposer : MonoBehaviour
{
    [SerializeField]
    private bool activateOnTriggerEnter;

    [SerializeField]
    private bool isReusable;

    [Header("Other")]
    [SerializeField]
    private bool manualCameraAnimationModeChange;

    private GameAction mainChildAction;
    private bool activated,done;

    public Action OnActivate;
    public Action OnDone;

    private void Awake()
    {
        // Requires a first child that carries a GameAction. Its OnDone is the only route to End.
        this.mainChildAction = transform.GetChild(0).GetComponent<GameAction>();
        this.mainChildAction.OnDone += MainChildObjectOnDone;
        this.activated = false;
        this.done = false;
    }

    public void Activate()
    {
        if (!activated)
        {
            this.activated = true;
            if (!manualCameraAnimationModeChange)
            {
                CameraController.Instance.SetPlayingAnimationModeTo(true);
            }

            GameManager.Instance.StartCinematic();
            PlayerController.Instance.StopMovement();
            // If the child finishes synchronously, MainChildObjectOnDone and End run inside this
            // call. OnDone and StopCinematic then happen before the OnActivate event below is
            // raised.
            this.mainChildAction.Activate();
            
            if (OnActivate != null)
            {
                OnActivate();
            }
        }
    }

    private void MainChildObjectOnDone(GameAction obj)
    {
        this.done = true;

        if (OnDone != null)
        {
            OnDone();
        }

        End();
    }

    private void End()
    {
        if (!manualCameraAnimationModeChange)
        {
            CameraController.Instance.SetPlayingAnimationModeTo(false);
        }
        GameManager.Instance.StopCinematic();
        if (isReusable)
        {
            this.done = false;
            this.activated = false;
        }
        else
        {
            // A one-shot composer is switched off here. It keeps activated and done set to true,
            // so Activate will not start it again.
            this.gameObject.SetActive(false);
            this.enabled = false;
        }
    }

    public bool IsDone()
    {
        return this.done;
    }

    public bool IsActivated()
    {
        return this.activated;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only a collider whose tag equals the string form of Tags.Player counts, and only when
        // activateOnTriggerEnter is set.
        if (other.tag == EnumUtils.ParseToString(Tags.Player) && this.activateOnTriggerEnter)
        {
            if (!IsActivated())
            {
                this.Activate();
            }
        }
    }
}
