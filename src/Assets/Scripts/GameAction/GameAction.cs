/*
 * The base hook for one step of a scripted sequence. Activate raises OnActivate once, until Done
 * clears the flag, and Done raises OnDone.
 */
using System;
using UnityEngine;

/// <summary>
/// Game action base class.
/// </summary>
public class GameAction : MonoBehaviour
{
    private bool activated;

    public Action<GameAction> OnDone;
    public Action<GameAction> OnActivate;

    public void Activate()
    {
        if (!activated)
        {
            // The flag is set before OnActivate runs. A handler that calls Done synchronously, as
            // several custom actions do, therefore clears it again before Activate returns.
            activated = true;
            if (OnActivate != null)
            {
                OnActivate(this);
            }
        }
    }

    public void Done()
    {
        // Clears the flag even if Activate was never called, and raises OnDone on every call.
        activated = false;
        if (OnDone != null)
        {
            OnDone(this);
        }
    }

    public bool IsActivated()
    {
        return activated;
    }
}
