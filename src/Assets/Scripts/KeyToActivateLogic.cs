/// <summary>
/// Component responsible for controlling actions regarding the use of a key on a logic object
/// Object must have a collider and be tagged as Logic
///</summary>

using UnityEngine;
using System;

/// <summary>
/// Should be very well integrated with the Item
/// </summary>
public class KeyToActivateLogic : MonoBehaviour {

    /// <summary>
    /// This is the code that will be checked to activate this logic
    /// </summary>
    [SerializeField]
    private string keyExpected;
    public string KeyExpected
    {
        get { return keyExpected; }
    }

    //Action to be invoked when using the Item
    public Action OnLogicActivated;

    //Predicate for activation. To be created dynamically
    public Predicate<Item> LogicActivationTest;

    private void Awake()
    {
        // Registers in Awake, so GameManager.Instance must already exist when this object wakes.
        GameManager.Instance.ListOfKeysToActivateLogic.Add(this);
    }

    public void OnDestroy()
    {
        // Guarded so that destruction order relative to GameManager doesn't matter.
        if (GameManager.Instance != null && GameManager.Instance.ListOfKeysToActivateLogic != null)
        {
            GameManager.Instance.ListOfKeysToActivateLogic.Remove(this);
        }
    }

    public bool IsLogicActivationTestSuccessfull(Item item)
    {
        // With no predicate assigned, every item passes.
        if (LogicActivationTest != null) { return LogicActivationTest(item); }

        //Default
        return true;
    }

    /// <summary>
    /// Uses the Item with this Code to actiivate this logic, treating the ablitiy of the character
    /// </summary>
    public void Activate()
    {
        //Prevent Error
        GameManager.Instance.ListOfKeysToActivateLogic.Remove(this);

        // Unregistered before the callback runs, so a handler scanning the list no longer finds
        // this logic.
        if (OnLogicActivated != null)
        {
            OnLogicActivated();
        }
    }
}
