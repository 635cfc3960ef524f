/*
 * Links a tap collider to the character and smart object it stands for, and turns the collider off
 * when that character dies. Awake fills unset references: objects tagged Enemy look for a
 * CharacterComponent on the parent, and other objects look for a SmartObject on themselves and
 * then on the parent. The handler for the character's death event is subscribed in Awake and
 * removed in OnDestroy, and OnEnable turns the collider back on.
 */
using UnityEngine;

/// <summary>
/// Receives the inputs actions as OnMouseDown, OnMouseEnter, OnMouseExit.
/// This class have the logic to identify which are the SmartObject that are under the mouse.
/// </summary>
[RequireComponent(typeof(Collider))]
public class TapReceiver : MonoBehaviour
{
    [SerializeField]
    private CharacterComponent characterComponent;
    
    [SerializeField]
    private SmartObjects.SmartObject smartObject;
    
    private Collider tapCollider;

    public CharacterComponent CharacterComponentOwner
    {
        get { return characterComponent; }
        set { characterComponent = value; }        
    }
    
    public SmartObjects.SmartObject SmartObject
    {
        get { return smartObject; }
        set { smartObject = value; }
    }

    private void Awake()
    {
        // Unity calls Awake before OnEnable, so the collider is already cached when OnEnable needs
        // it.
        tapCollider = GetComponent<Collider>();

        // Generic code for Tap Receiver to always works
        if (characterComponent == null)
        {
            if (this.tag == "Enemy")
            {
                if (this.transform.parent != null)
                {
                    // The error is logged, but the parent is still searched, so the field may end
                    // up set anyway.
                    Debug.LogError("[InputReceiver] CharacterComponent field is null on " + transform.parent.name + " and there will be no SmartObject.", this);
                    characterComponent = this.transform.parent.GetComponent<CharacterComponent>();
                }
                else
                {
                    Debug.LogError("[InputReceiver] CharacterComponent field is null on " + transform.name + " and there will be no SmartObject.", this);
                }
            }
        }

        if (characterComponent != null)
        {
            // Subscribed only when a character was found; OnDestroy removes the same handler.
            characterComponent.OnDeathAction += OnCharacterDeath;
        }
        
        if (smartObject == null)
        {
            // Enemy-tagged objects are never given a SmartObject here.
            if (this.tag != "Enemy")
            {
                smartObject = this.GetComponent<SmartObjects.SmartObject>();
                if (smartObject == null)
                {
                    if (this.transform.parent != null)
                    {
                        Debug.LogWarning("[InputReceiver] smartObject field is null on " + transform.parent.name + " and there will be no SmartObject.", this);
                        smartObject = this.transform.parent.GetComponent<SmartObjects.SmartObject>();
                    }
                    else
                    {
                        Debug.LogError("[InputReceiver] smartObject field is null on " + transform.name + " and there will be no SmartObject.", this);
                    }
                }
            }
        }
    }

    private void OnEnable()
    {
        if(tapCollider != null)
        {
            // Turns the collider back on when the object is re-enabled, e.g. after a death turned
            // it off.
            tapCollider.enabled = true;
        }
    }

    private void OnDestroy()
    {
        if (characterComponent != null)
        {
            characterComponent.OnDeathAction -= OnCharacterDeath;
        }
    }

    private void OnCharacterDeath()
    {
        if (tapCollider != null)
        {
            tapCollider.enabled = false;
        }
    }
}
