/*
 * On activation, it configures a Healthable: it optionally sets the value, then sets whether the
 * value is locked at a minimum and what that minimum is, then completes. The Ki fields feed the
 * health API.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/ChangeHealthable")]
public class ChangeHealthableGameAction : MonoBehaviour
{
    [SerializeField]
    private Healthable targetHealthable = default;

    [SerializeField]
    [Header("Lock Ki")]
    private float ki = default;
    [SerializeField]
    private bool keepCurrentKiValue = default;
    [SerializeField]
    private bool lockKiAtMinValue = default;
    [SerializeField]
    private bool useCurrentAsKiLockMinValue = default;
    [SerializeField]
    private float kiLockMinValue = default;

    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        // When keepCurrentKiValue is set, ki is ignored and the existing value is kept.
        if(!keepCurrentKiValue)
        {
            targetHealthable.SetHealth(ki);
        }
        
        targetHealthable.LockHealthAtMinValue = lockKiAtMinValue;
        // GetHealth is read after the SetHealth above. With ki 50, keep off and use-current on,
        // the lock minimum is whatever GetHealth returns after the set to 50, and kiLockMinValue
        // is ignored.
        if (useCurrentAsKiLockMinValue)
        {
            targetHealthable.HealthLockMinValue = targetHealthable.GetHealth();
        }
        else
        {
            targetHealthable.HealthLockMinValue = kiLockMinValue;
        }
        
        gameAction.Done();
    }
}
