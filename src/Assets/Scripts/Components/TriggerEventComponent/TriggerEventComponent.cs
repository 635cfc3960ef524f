/*
 * Holds separate lists of ElementData callbacks for trigger and collision enter, stay and exit.
 * When an event fires, it calls every entry whose tags include the other object's tag. Entries
 * come from serialized data or from AddTriggerEvent and AddCollisionEvent, which pick the method
 * by name. Exit callbacks run from a coroutine after a short delay, and stay handlers call
 * StopAllCoroutines, so continued contact can cancel a pending exit. The once and firstContact
 * flags are shared by all lists: after the first tagged enter, later enters are ignored, and while
 * once is set, stay handlers return immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerEventComponent : MonoBehaviour
{
    [HideInInspector]
    public List<ElementData> onTriggerEnter;
    [HideInInspector]
    public List<ElementData> onTriggerStay;
    [HideInInspector]
    public List<ElementData> onTriggerExit;

    [HideInInspector]
    public List<ElementData> onCollisionEnter;
    [HideInInspector]
    public List<ElementData> onCollisionStay;
    [HideInInspector]
    public List<ElementData> onCollisionExit;

    [HideInInspector]
    public bool isNew;

    /// <summary>
    /// Applies to every list. AddTriggerEvent and AddCollisionEvent overwrite it with their isOnce
    /// argument, so the most recent call decides.
    /// </summary>
    public bool once;
    public bool sendThisGameObject;
    /// <summary>
    /// Set on the first tagged enter while once is true, and never cleared in this class.
    /// </summary>
    private bool firstContact;

    public enum triggerType
    {
        Enter,
        Stay,
        Exit
    }

    // Use this for initialization
    void Awake()
    {
        // A single shared placeholder with no method and no target is appended to each list, after
        // any serialized entries.
        ElementData data = new ElementData { methodElement = null, targetObject = null };
        if (onTriggerEnter == null)
        {
            onTriggerEnter = new List<ElementData>();
        }
        if (onTriggerStay == null)
        {
            onTriggerStay = new List<ElementData>();
        }
        if (onTriggerExit == null)
        {
            onTriggerExit = new List<ElementData>();
        }

        if (onCollisionEnter == null)
        {
            onCollisionEnter = new List<ElementData>();
        }
        if (onCollisionStay == null)
        {
            onCollisionStay = new List<ElementData>();
        }
        if (onCollisionExit == null)
        {
            onCollisionExit = new List<ElementData>();
        }       

        //Adding null event
        onTriggerEnter.Add(data);
        onTriggerStay.Add(data);
        onTriggerExit.Add(data);

        onCollisionEnter.Add(data);
        onCollisionStay.Add(data);
        onCollisionExit.Add(data);
    }

    public void AddTriggerEvent(MonoBehaviour behaviour, string methodName, string[] tags, bool sendTrigger, bool isOnce,  triggerType type)
    {
        // The entry targets the given behaviour, chooses its method by name, and is only
        // dispatched for objects carrying one of the given tags.
        ElementData data = new ElementData { methodElement = null, targetObject = behaviour };
        data.CheckBehaviours();
        data.selectIndexByName(methodName,sendTrigger);
        data.setTags(tags);

        once = isOnce;
        isNew = true;
        

        switch (type)
        {
            case triggerType.Enter:
                onTriggerEnter.Add(data);
                break;
            case triggerType.Stay:
                onTriggerStay.Add(data);
                break;
            case triggerType.Exit:
                onTriggerExit.Add(data);
                break;
            // Reached only for a triggerType value other than Enter, Stay or Exit. Nothing is
            // added and isNew is reset.
            default:
                isNew = false;
                break;
        }
    }

    public void AddCollisionEvent(MonoBehaviour behaviour, string methodName, string[] tags, bool sendTrigger, bool isOnce, triggerType type)
    {
        ElementData data = new ElementData { methodElement = null, targetObject = behaviour };
        data.CheckBehaviours();
        data.selectIndexByName(methodName,sendTrigger);
        data.setTags(tags);

        once = isOnce;
        isNew = true;
        switch (type)
        {
            case triggerType.Enter:
                onCollisionEnter.Add(data);
                break;
            case triggerType.Stay:
                onCollisionStay.Add(data);
                break;
            case triggerType.Exit:
                onCollisionExit.Add(data);
                break;
            default:
                isNew = false;
                break;
        }
    }

    //Trigger only catch no static object
    void OnTriggerEnter(Collider obj)
    {
        // In once mode, further enters are ignored after the first tagged contact.
        if (once && firstContact)
        {
            return;
        }

        foreach (ElementData data in onTriggerEnter)
        {
            if (data.tags == null) { continue; }

            // Every matching entry is called, not just the first, with the other collider's
            // GameObject as the target.
            if (data.tags.Contains(obj.tag))
            {
                if (once)
                {
                    firstContact = true;
                }
                CallMethod(data, obj.gameObject);           
            }
        }   
    }

    void OnTriggerStay(Collider obj)
    {
        // While once is set, stay callbacks are skipped entirely.
        if (once) { return; }
        foreach (ElementData data  in onTriggerStay)
        {
            if (data.tags == null)
            {
                continue;
            }

            if (data.tags.Contains(obj.tag))
            {
                // Drops any exit check still waiting, so an exit callback does not fire while a
                // tagged object is still inside.
                StopAllCoroutines();
                if (once)
                {
                    firstContact = true;
                }
                CallMethod(data, obj.gameObject);
                
            }
        }

    }

    void OnTriggerExit(Collider obj)
    {
        foreach (ElementData data in onTriggerExit)
        {
            if (data.tags == null) {
                continue; }

            if (data.tags.Contains(obj.tag))
            {
                // Only one delayed check starts per exit, and that coroutine calls every matching
                // exit entry.
                StartCoroutine(checkTriggerStayState(obj.tag, obj.gameObject));
                break;
            }
        }
    }

    //Collision pick up physics rigidbody
    void OnCollisionEnter(Collision obj)
    {
        if (once && firstContact)
        {

            return;
        }
        foreach (ElementData data in onCollisionEnter)
        {
            if (data.tags == null) { continue; }
            if (data.tags.Contains(obj.gameObject.tag))
            {
                
                if (once)
                {
                    firstContact = true;
                }
                
                // sendThisGameObject makes the callback receive this component's own GameObject
                // instead of the other one. Only collision enter reads it.
                if (sendThisGameObject)
                {
                    CallMethod(data, gameObject);
                }
                else
                {
                    CallMethod(data, obj.gameObject);
                }
            }
        }
        
    }
    
    void OnCollisionStay(Collision obj)
    {
        if (once) { return; }
        // This runs before the tag loop, so any stay contact cancels every coroutine on this
        // component, including pending trigger exit checks.
        StopAllCoroutines();

        foreach (ElementData data in onCollisionStay)
        {           
            if (data.tags == null)
            {
                continue;
            }
            if (data.tags.Contains(obj.gameObject.tag))
            {
                if (once)
                {
                    firstContact = true;
                }
                CallMethod(data, obj.gameObject);
            }
        }

    }

    void OnCollisionExit(Collision obj)
    {
        // There is no tag check here; the coroutine filters by tag after the delay.
        StartCoroutine(checkCollisionStayState(obj.gameObject.tag, obj.gameObject));
    }

    //OnTrigger Coroutines
    IEnumerator checkTriggerStayState(string tag, GameObject obj)
    {
        // Waits about two frames, e.g. 2 × 0.016 s = 0.032 s at 60 fps, which gives OnTriggerStay
        // time to cancel it.
        yield return new WaitForSeconds(Time.deltaTime * 2f);
        foreach (ElementData data in onTriggerExit)
        {
            if (data.tags == null) { continue; }
            if (data.tags.Contains(tag))
            {
                CallMethod(data, obj);
            }
        }
    }

    //OnCollisionCoroutines
    IEnumerator checkCollisionStayState(string tag, GameObject obj)
    {
        
        // A fixed 0.1 s wait that OnCollisionStay can cancel by stopping all coroutines.
        yield return new WaitForSeconds(0.1f);
        foreach (ElementData data in onCollisionExit)
        {
            if (data.tags == null) { continue; }
            if (data.tags.Contains(tag))
            {
                CallMethod(data, obj);
            }
        }
    }

    /// <summary>
    /// Turns the entry's selected method label into a bare method name and calls it through the
    /// entry with the given target.
    /// </summary>
    void CallMethod(ElementData element, GameObject target)
    {

        // Returns early when the entry exposes no method names, which avoids indexing an empty
        // array.
        if (element.getAllMethodsName().Length == 0) { return; }

        string fullMethodName = element.getAllMethodsName()[element.selectedIndex];
        // For a label such as "A - Run", splitting on '-' gives " Run", and splitting that on ' '
        // leaves "Run" at index 1.
        fullMethodName = fullMethodName.Split('-')[1].Split(' ')[1];

        element.CallMethod(fullMethodName, target);
    }

}
