/*
 * Drives one tutorial step as three timed callback sequences: start events after onEventStarted,
 * done events after onEnd, and behaviour events released when a behavior tree's shared bools match
 * configured values. A periodic custom update compares the tree's SharedBool variables with each
 * behaviour event's BoolComponent list and queues at most one newly satisfied event per pass.
 * Every frame, onUpdate advances whichever sequences are active and waits each entry's
 * yieldTimeToBegin before calling it. isEnable is cleared while a start sequence or a done
 * sequence (except for CameraGoAndBack steps) runs. It is set again when that sequence finishes,
 * and onStartEndEvent or onFinishedEvent report completion.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BehaviorDesigner.Runtime;

public class TutorialPointComponent : CoreBehaviour
{
    public bool isEnable = true;
    public GameObject cameraTarget;
    public GameObject touchPoint;
    public TutorialPointComponent next;

    public float cameraYieldStartTime;
    public float cameraStayTime;
    public float pointMargin;
    public float cameraHeight;
    public float cameraDistance;

    public bool isGoAndBack;
    public bool pausePlayerInput;
    public bool setTarget;
    public bool drawRadius;
    public bool exactPoint;

    public TouchEventType type;

    public Action onFinishedEvent;
    public Action onStartEndEvent;

    public BehaviorTree treeBehaviour;
    [HideInInspector]
    public List<BoolComponent> boolComponents;
    [HideInInspector]
    public List<ElementDataOnlyPublic> onDoneEvents;
    [HideInInspector]
    public List<ElementDataOnlyPublic> behaviourEvents;
    [HideInInspector]
    public List<ElementDataOnlyPublic> startEvents;
    

    private List<SharedVariable> allSharedVariables = new List<SharedVariable>();
    private List<SharedBool> allSharedBools;
    private List<ElementDataOnlyPublic> behaviorMethodsQueue = new List<ElementDataOnlyPublic>();

    private bool onEndPoint;
    private bool onBehaviourPoint;
    private bool onStartPoint;

    private ElementDataOnlyPublic currentMethodEndData;
    private ElementDataOnlyPublic currentMethodBehaviourData;
    private ElementDataOnlyPublic currentMethodStartData;

    private float timerBehaviorMethods;
    private float timerStartMethods;
    private float timerEndMethods;

    private int indexEndMethods;
    private int indexStartMethods;

    // Use this for initialization
    void Start()
    {
        // Configures and enables the CoreBehaviour custom update at a 0.4 interval; onCustomUpdate
        // is this class's override of it.
        customUpdateFrequence = 0.4f;
        enableCustomUpdate(true);

        if (treeBehaviour)
        {
            // Without a tree the variable list stays empty, so no behaviour event can match.
            allSharedVariables = treeBehaviour.GetAllVariables();
        }       
    }

    protected override void onCustomUpdate()
    {
        // A single flag is shared by all entries and BoolComponents in this pass. A BoolComponent
        // whose name matches no shared bool leaves the previous value unchanged.
        bool canStart= false;
        foreach (ElementDataOnlyPublic data in behaviourEvents)
        {
            // Each behaviour event is queued at most once; this flag is set when it is queued.
            if (data.hasEndedBoolComponent)
            {
                continue;
            }

            // Entries with a null boolComponents list are never queued.
            if (data.boolComponents != null)
            {
                foreach (BoolComponent boolComp in data.boolComponents)
                {
                    foreach (SharedBool sharedBool in getAllSharedBoolInTree())
                    {
                        if (sharedBool.Name == boolComp.boolName)
                        {
                            if (boolComp.boolValue == sharedBool.Value)
                            {
                                canStart = true;
                            }
                            else {
                                canStart = false;
                                // The first mismatch stops checking this entry.
                                break;
                            }
                        }
                    }

                    if (!canStart)
                    {
                        break;
                    }
                }

                // Only one entry is queued per pass, so the next satisfied entry waits for the
                // following custom update.
                if (canStart)
                {
                    behaviorMethodsQueue.Add(data);
                    data.hasEndedBoolComponent = true;
                    onBehaviourPoint = true;
                    break;
                }              
            }
        }
    }

    
    public void onEventStarted()
    {
        isEnable = false;

        // With no start events, or a first entry without a target, the step reports start
        // completion immediately and stays enabled.
        if (startEvents == null || startEvents.Count <= 0 || startEvents[0].targetObject == null)
        {
            isEnable = true;
            Debug.LogWarning("[TutorialPointComponent] WARNING: onEventStarted is not completely implemented. If this is needed it needs to be completed.", this);
            if (onStartEndEvent != null)
            {
                onStartEndEvent();
            }
            return;
        }
            
        // Arms the start sequence, which onUpdate then runs from index 0.
        currentMethodStartData = startEvents[0];
        onStartPoint = true;
        indexStartMethods = 0;
    }

    /// <summary>
    /// Returns false if any BoolComponent's value differs from the first shared bool with the same
    /// name. Names missing from the tree are ignored, and a missing tree counts as cleared.
    /// </summary>
    public bool clearBehaviorTasks()
    {
        if (treeBehaviour == null)
        {
            return true;
        }

        // Refreshes the variable list, although getAllSharedBoolInTree keeps returning the list it
        // cached on its first call.
        allSharedVariables = treeBehaviour.GetAllVariables();


        foreach (BoolComponent boolComp in boolComponents)
        {
            foreach (SharedBool sharedBool in getAllSharedBoolInTree())
            {
                if (sharedBool.Name == boolComp.boolName)
                {
                    if (boolComp.boolValue != sharedBool.Value)
                    {
                        return false;
                    }
                    break;
                }
            }
        }

        return true;
    }

    public void onEnd()
    {
        // CameraGoAndBack steps stay enabled while their done events run.
        if (type != TouchEventType.CameraGoAndBack)
        {
            isEnable = false;
        }


        // With no done events, or a first entry without a target, onFinishedEvent fires
        // immediately.
        if (onDoneEvents == null || onDoneEvents.Count <= 0 || onDoneEvents[0].targetObject == null)
        {
            if (onFinishedEvent != null)
            {
                onFinishedEvent();
            }
           return;
        }

        currentMethodEndData = onDoneEvents[0];
        onEndPoint = true;
        indexEndMethods = 0;
    }

    protected override void onUpdate()
    {
        if (onEndPoint)
        {
            timerEndMethods += Time.deltaTime;
            // The timer resets after each call, so each yieldTimeToBegin is a delay from the
            // previous call, not from onEnd.
            if (timerEndMethods >= currentMethodEndData.yieldTimeToBegin)
            {
                callMethod(currentMethodEndData);

                // Advances while the index is below Count - 2. With 3 entries, entries 0 and 1 are
                // called and the sequence then finishes; with 1 or 2 entries, only entry 0 is
                // called.
                if (indexEndMethods < onDoneEvents.Count - 2)
                {
                    indexEndMethods++;
                    currentMethodEndData = onDoneEvents[indexEndMethods];
                }
                else
                {
                    onEndPoint = false;
                    isEnable = true;

                    if (onFinishedEvent != null)
                    {
                        onFinishedEvent();
                    }
                }
                timerEndMethods = 0f;
            }
        }
            

        if (onStartPoint)
        {
            timerStartMethods += Time.deltaTime;
            if (timerStartMethods >= currentMethodStartData.yieldTimeToBegin)
            {
                callMethod(currentMethodStartData);

                // Uses the same Count - 2 bound as the done sequence, so the same entries are
                // called.
                if (indexStartMethods < startEvents.Count - 2)
                {
                    indexStartMethods++;
                    currentMethodStartData = startEvents[indexStartMethods];
                }
                else
                {
                    isEnable = true;
                    onStartPoint = false;
                    Debug.LogWarning("[TutorialPointComponent] WARNING: onEventStarted is not completely implemented. If this is needed it needs to be completed.", this);
                    if (onStartEndEvent != null)
                    {
                        onStartEndEvent();
                    }
                }
                timerStartMethods = 0f;
            }
        }
            

        if (onBehaviourPoint)
        {
            // Takes the head of the queue that onCustomUpdate fills.
            if (currentMethodBehaviourData == null)
            {
                currentMethodBehaviourData = behaviorMethodsQueue[0];
            }

            timerBehaviorMethods += Time.deltaTime;
            if (timerBehaviorMethods >= currentMethodBehaviourData.yieldTimeToBegin)
            {
                callMethod(currentMethodBehaviourData);

                // The queue is consumed first in, first out. The behaviour sequence stops once it
                // is empty and starts again when onCustomUpdate queues more.
                if (behaviorMethodsQueue.Count > 1)
                {
                    behaviorMethodsQueue.RemoveAt(0);
                    currentMethodBehaviourData = behaviorMethodsQueue[0];
                }
                else
                {
                    behaviorMethodsQueue.RemoveAt(0);
                    currentMethodBehaviourData = null;
                    onBehaviourPoint = false;
                }

                timerBehaviorMethods = 0f;
            }         
                
        }      
    }

   public void callMethod(ElementDataOnlyPublic data)
    {
        // Skips the call when selectedIndex is past the end of the method list for the entry's
        // class.
        if (data.getAllMethodsName(data.className).Length <= data.selectedIndex)
        {
            Debug.Log("allMethods is " + data.getAllMethodsName(data.className).Length + " and element method is" + data.selectedIndex);
            return;
        }

        string fullMethodName = data.getAllMethodsName(data.className)[data.selectedIndex];

        // The full label is passed unchanged, with no target object.
        data.CallMethod(fullMethodName, null);
    }

    private List<SharedBool> getAllSharedBoolInTree()
    {
        // Built once from allSharedVariables on first use and reused on every later call.
        if (allSharedBools != null)
        {
            return allSharedBools;
        }

        allSharedBools = new List<SharedBool>();
        foreach (SharedVariable sharedVariables in allSharedVariables)
        {
            // Uses an exact type match, so subclasses of SharedBool are left out.
            if (sharedVariables.GetType() == typeof(SharedBool))
            {
                allSharedBools.Add(sharedVariables as SharedBool);
            }
        }
        return allSharedBools;
    }

    void OnDrawGizmosSelected()
    {
        // Shows pointMargin as a translucent green sphere in the Scene view while the object is
        // selected.
        if (drawRadius)
        {
            Color color = Color.green;
            color.a = 0.3f;

            Gizmos.color = color;
            Gizmos.DrawSphere(transform.position, pointMargin);
        }
    }

}

/// <summary>
/// A serialized pair naming a tree SharedBool and the value it must hold, read by onCustomUpdate
/// and clearBehaviorTasks.
/// </summary>
[Serializable]
public class BoolComponent
{
    public string boolName;
    public bool boolValue;
    public int selectedValue;
}
