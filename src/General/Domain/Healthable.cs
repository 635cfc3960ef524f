/*
 * Tracks health and ki for a Unity object, caps both at their totals, regenerates them on a timer,
 * can hold health at a configured floor, and clears a flawless flag on the first positive damage.
 * Each frame while health is above zero, Update restores regenHealth and regenKi once a shared
 * timer passes regenFrequency, then clamps both values, and after that it always calls OnUpdate.
 * DealDamage lowers health, raises OnDamageTaken and calls OnDeath whenever health ends at or
 * below zero. Subclasses hook into Awake, Start, OnDestroy, Update and death through the empty
 * virtual methods.
 */
using UnityEngine;
using System;

public class Healthable : MonoBehaviour
{
    #region SERIALIZE_FIELDS

    [Header("############### Health ###############")]
    [SerializeField]
    private float health;

    [SerializeField]
    private float totalHealth;

    [SerializeField]
    private float regenHealth = 0.1f;

    [SerializeField]
    [Header("(Health Lock Min Value)")]
    private bool lockHealthAtMinValue;

    /// <summary>
    /// AddHealth and SubtractHealth apply this floor only while lockHealthAtMinValue is set;
    /// SetHealth ignores it. With a floor above zero, DealDamage can never bring health to zero, so
    /// OnDeath is not reached through it.
    /// </summary>
    [SerializeField]
    private float healthLockMinValue;

    [Header("############### Ki ###############")]
    [SerializeField]
    private float ki;

    [SerializeField]
    private float totalKi;

    [SerializeField]
    private float regenKi;

    /// <summary>
    /// Scales amounts passed to AddKi only; regeneration goes through AddKiWithoutRecoverFactor and
    /// is never scaled.
    /// </summary>
    [SerializeField]
    private float kiRecoverFactor = 1;

    [Header("############### RegenFrequency ###############")]
    [SerializeField]
    private float regenFrequency = 1;

    #endregion SERIALIZE_FIELDS

    #region PRIVATE_FIELDS

    /// <summary>
    /// Seconds since the last restore. It resets only when something was actually restored, so
    /// while both values are full it keeps growing, and the next drop is refilled on the following
    /// frame.
    /// </summary>
    private float regenerationTimer;

    /// <summary>
    /// Starts true and is cleared by the first positive DealDamage; only the IsFlawless setter can
    /// set it back.
    /// </summary>
    private bool isFlawless = true;

    #endregion PRIVATE_FIELDS

    #region CALLBACKS

    public delegate void OnDamageTakenHandler(GameObject attacker);

    public event OnDamageTakenHandler OnDamageTaken;

    public System.Action<float> OnHealthAdded;

    #endregion CALLBACKS

    #region PROPERTIES

    public float TotalHealth
    {
        get { return this.totalHealth; }
        set { this.totalHealth = value; }
    }

    public float RegenHealth
    {
        get { return regenHealth; }
        set { regenHealth = value; }
    }

    public bool IsFlawless
    {
        get { return this.isFlawless; }
        set { this.isFlawless = value; }
    }

    public bool LockHealthAtMinValue
    {
        get { return lockHealthAtMinValue; }
        set { lockHealthAtMinValue = value; }
    }

    public float HealthLockMinValue
    {
        get { return healthLockMinValue; }
        set { healthLockMinValue = value; }
    }

    public float TotalKi
    {
        get { return this.totalKi; }
        set { this.totalKi = value; }
    }

    public float RegenKi
    {
        get { return regenKi; }
        set { regenKi = value; }
    }

    public float KiRecoverFactor
    {
        get { return kiRecoverFactor; }
        set { kiRecoverFactor = value; }
    }

    #endregion PROPERTIES

    #region UNITY_CALLS

    private void Awake()
    {
        this.InitializeOnAwake();
    }

    private void Start()
    {
        this.InitializeOnStart();
    }

    private void OnDestroy()
    {
        BeingDestroyed();
    }

    private void Update()
    {
        if (!IsDead())
        {
            this.regenerationTimer += Time.deltaTime;

            // Health and ki share one timer, so a tick that tops up either one resets it for both.
            // Example with regenFrequency 1 and regenHealth 0.1: health at 5 of 10 gains 0.1 on
            // each frame that pushes the timer past 1 second.
            if (this.regenerationTimer > this.regenFrequency)
            {
                if (health < totalHealth)
                {
                    this.AddHealth(this.regenHealth);
                    this.regenerationTimer = 0;
                }

                if (ki < totalKi)
                {
                    this.AddKiWithoutRecoverFactor(this.regenKi);
                    this.regenerationTimer = 0;
                }
            }

            // Pulls back values that SetHealth, SetKi or a lowered total left above the maximum.
            if (health > this.totalHealth)
            {
                SetHealth(this.TotalHealth);
            }

            if (this.ki > this.totalKi)
            {
                this.SetKi(this.totalKi);
            }
        }

        // Runs even when dead, unlike the regeneration and clamping above.
        OnUpdate();
    }

    #endregion UNITY_CALLS

    #region PUBLIC_METHODS

    public float GetHealth()
    {
        return health;
    }

    public float GetHealthProportion()
    {
        // Uses float division with no guard, so a TotalHealth of zero yields infinity or NaN.
        return health / this.TotalHealth;
    }

    public void SetHealth(float toValue)
    {
        health = toValue;
    }

    /// <summary>
    /// Clamps to the total before OnHealthAdded fires, but the callback receives the requested
    /// amount, not the amount actually gained. The floor check comes after the callback.
    /// </summary>
    public void AddHealth(float amount)
    {
        health += amount;

        if (health > this.totalHealth)
        {
            this.SetHealth(this.TotalHealth);
        }

        if (OnHealthAdded != null)
        {
            OnHealthAdded(amount);
        }

        if (this.LockHealthAtMinValue && this.health < this.HealthLockMinValue)
        {
            this.health = this.HealthLockMinValue;
        }
    }

    public void SubtractHealth(float amount)
    {
        health -= amount;

        if (this.LockHealthAtMinValue && this.health < this.HealthLockMinValue)
        {
            this.health = this.HealthLockMinValue;
        }
    }

    /// <summary>
    /// Zero damage does nothing, and negative damage only logs an error, so healing has to go
    /// through AddHealth. OnDamageTaken fires after health is lowered and before OnDeath, and
    /// attacker may be null.
    /// </summary>
    public virtual void DealDamage(float damage, GameObject attacker = null, bool canBreakDefensiveMode = false)
    {
        if (damage > 0)
        {
            if (isFlawless)
            {
                isFlawless = false;
            }

            this.SubtractHealth(damage);

            if (this.OnDamageTaken != null)
            {
                this.OnDamageTaken(attacker);
            }

            if (health <= 0)
            {
                this.OnDeath();
            }
        }
        else if (damage < 0)
        {
            Debug.LogError("[Heathable] Damage cannot be negative!", this);
        }
    }

    public bool IsDead()
    {
        return health <= 0;
    }

    public float GetKi()
    {
        return ki;
    }

    public float GetKiProportion()
    {
        return this.ki / this.totalKi;
    }

    public void SetKi(float toValue)
    {
        ki = toValue;
    }

    /// <summary>
    /// Example: amount 10 with kiRecoverFactor 0.5 adds 5, then the result is clamped to totalKi.
    /// </summary>
    public void AddKi(float amount)
    {
        ki += amount * kiRecoverFactor;

        if (ki > this.totalKi)
        {
            this.SetKi(this.totalKi);
        }
    }

    public void AddKiWithoutRecoverFactor(float amount)
    {
        ki += amount;

        if (ki > this.totalKi)
        {
            this.SetKi(this.totalKi);
        }
    }

    /// <summary>
    /// Ki stops at zero here, whereas health can go negative unless the floor lock is set.
    /// </summary>
    public void SubtractKi(float amount)
    {
        ki -= amount;
        if (ki < 0)
        {
            SetKi(0);
        }
    }

    #endregion PUBLIC_METHODS

    #region MY_BEHAVIOUR_LIKE_METHODS

    /// <summary>
    /// These hooks are called from Awake, Start, OnDestroy and Update; the base versions do
    /// nothing.
    /// </summary>
    protected virtual void InitializeOnAwake()
    {
    }

    protected virtual void InitializeOnStart()
    {
    }

    protected virtual void BeingDestroyed()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    /// <summary>
    /// DealDamage calls this each time it leaves health at or below zero, so it can run more than
    /// once if damage keeps arriving.
    /// </summary>
    protected virtual void OnDeath()
    {
    }

    #endregion MY_BEHAVIOUR_LIKE_METHODS
}
