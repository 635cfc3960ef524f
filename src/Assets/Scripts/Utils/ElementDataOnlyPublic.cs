/*
 * Keeps a serializable record of one method to call on the MonoBehaviours of targetObject, with
 * stored arguments for it. CheckBehaviours reflects over those components to add and prune
 * methodElement entries, one MethodData per public method, and then re-checks className and
 * methodName against them. getAllClassName and getAllMethodsName turn methodElement into the name
 * arrays that classSelected and selectedIndex index into. CallMethod finds the selected entry
 * again, builds arguments from its ParametersData and invokes it by reflection, so methodElement
 * must be filled first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class ElementDataOnlyPublic
{
    #region PublicProperties

    /// <summary>
    /// Position of methodName in getAllMethodsName(className); reset to 0 when the name disappears.
    /// </summary>
    public int selectedIndex;
    public int tagMaskIndex;
    /// <summary>
    /// Position of className in getAllClassName().
    /// </summary>
    public int classSelected;

    public string className;
    public string methodName;

    public float yieldTimeToBegin;

    public List<string> tags;

    /// <summary>
    /// Every MonoBehaviour on this component's GameObject is scanned by CheckBehaviours.
    /// </summary>
    [SerializeField]
    public MonoBehaviour targetObject;
    public List<BoolComponent> boolComponents;
    /// <summary>
    /// Entries are keyed by method name plus component instance.
    /// </summary>
    public List<MethodData> methodElement;

    public bool hasEndedBoolComponent;
    #endregion

    /// <summary>
    /// Syncs methodElement with the components now on targetObject and keeps existing entries, with
    /// their stored arguments, for methods that still exist. Then clears className or methodName
    /// when they no longer match anything. Returns at once when targetObject is null.
    /// </summary>
    public void CheckBehaviours()
    {
        if (targetObject == null)
            return;

        if (methodElement == null)
            methodElement = new List<MethodData>();

        // Names found during the scan; this component's entries whose name is missing from it are
        // removed below.
        List<string> listMethodsInEvent = new List<string>();


        Component[] targetComponents;

        targetComponents = targetObject.GetComponents(typeof(MonoBehaviour));

        foreach (Component c in targetComponents)
        {
            Type monoType = c.GetType();

            List<MemberInfo> obtainMethods = new List<MemberInfo>(monoType.GetMethods(
                BindingFlags.Static |
                BindingFlags.Public |
                BindingFlags.Instance));

            // Any name that also exists on MonoBehaviour (Invoke, StartCoroutine, ToString and so
            // on) or on TriggerEventComponent is excluded. GetMethods also returns property
            // accessors such as get_ methods, so public properties of the component can become
            // entries.
            List<MemberInfo> monoBehaviourMethods = new List<MemberInfo>(typeof(MonoBehaviour).GetMethods(
                BindingFlags.Static |
                BindingFlags.Public |
                BindingFlags.Instance));

            List<MemberInfo> triggerComponents = new List<MemberInfo>(typeof(TriggerEventComponent).GetMethods(
                BindingFlags.Static |
                BindingFlags.Public |
                BindingFlags.Instance));

            foreach (MemberInfo metInfo in obtainMethods)
            {
                // Matching is by name only, so an overloaded method gets one entry, with the
                // parameters of whichever overload reflection lists first.
                if (!containsMethod(monoBehaviourMethods, metInfo.Name) &&
                    !containsMethod(triggerComponents, metInfo.Name) &&
                    !containsMethodInMethodData((MonoBehaviour)c, metInfo.Name))
                {
                    MethodData newMehodElement = new MethodData();
                    newMehodElement.methodName = metInfo.Name;
                    newMehodElement.targetObject = (MonoBehaviour)(c);
                    newMehodElement.parameters = new List<ParametersData>();

                    methodElement.Add(newMehodElement);
                    listMethodsInEvent.Add(metInfo.Name);
                    MethodBase method = (MethodBase)metInfo;
                    ParameterInfo[] param = method.GetParameters();

                    List<ParametersData> listParameters = new List<ParametersData>();

                    foreach (ParameterInfo p in param)
                    {
                        ParametersData parameterData = new ParametersData
                        {
                            parameterName = p.Name,
                            parameterType = p.ParameterType,
                            parameterObject = null,
                            methodName = newMehodElement.methodName,
                            sendTriggerObject = false
                        };

                        listParameters.Add(parameterData);
                    }

                    newMehodElement.parameters = listParameters;
                }
                else
                {
                    // Already recorded: the name is only marked as present, so the entry and its
                    // stored arguments survive the pruning pass.
                    if (!containsMethod(monoBehaviourMethods, metInfo.Name) &&
                    !containsMethod(triggerComponents, metInfo.Name))
                    {
                        listMethodsInEvent.Add(metInfo.Name);
                    }
                    else
                    {
                        continue;
                    }
                }
            }

            // The i-- re-examines the slot that RemoveAt shifted the next element into; removing
            // index 2 of 5 moves the old index 3 to 2.
            for (int i = 0; i < methodElement.Count; i++)
            {
                if (methodElement[i].targetObject == c)
                {
                    if (!listMethodsInEvent.Contains(methodElement[i].methodName))
                    {
                        methodElement.RemoveAt(i);
                        i--;
                    }
                }
            }

        }


        bool classExist = false;
        // An empty className leaves classExist false, which leads to the error log below.
        if (className != string.Empty)
        {
            string[] classNames = getAllClassName();
            for (int i = 0; i < classNames.Length; i++)
            {
                if (classNames[i] == className)
                {
                    classSelected = i;
                    className = classNames[i];
                    classExist = true;
                    break;
                }
            }
            if (!classExist)
            {
                classSelected = 0;
                className = string.Empty;
            }

        }

        if (!classExist)
            Debug.LogError("Class has been removed (or never exists) from your object and i can't keep method information from nullable value");
        else
        {


            classExist = false;
            // If the method name is still listed for the class, only selectedIndex is refreshed
            // and the method returns; otherwise the selection is cleared.
            if (methodName != string.Empty)
            {

                string[] methodsNames = getAllMethodsName(className);
                for (int i = 0; i < methodsNames.Length; i++)
                {
                    if (methodsNames[i] == methodName)
                    {
                        selectedIndex = i;
                        return;
                    }
                }

                selectedIndex = 0;
                methodName = string.Empty;


            }
        }
    }

    /// <summary>
    /// Sets selectedIndex to the position of methodName in the current class's list and leaves it
    /// unchanged when the name is missing. With sendTrigger true, every GameObject-typed parameter
    /// of every entry with that name, on any component, is flagged to receive the trigger object.
    /// </summary>
    public void selectIndexByName(string methodName, bool sendTrigger)
    {
        string[] methodsNamesForClass = getAllMethodsName(className);

        for (int i = 0; i < methodsNamesForClass.Length; i++)
        {
            string metName = methodsNamesForClass[i];
            if (metName == methodName)
            {
                selectedIndex = i;
                break;
            }
        }

        if (!sendTrigger)
            return;

        foreach (MethodData mData in methodElement)
        {
            if (mData.methodName == methodName)
            {
                foreach (ParametersData pData in mData.parameters)
                {
                    if (pData.parameterType == typeof(GameObject))
                    {
                        pData.sendTriggerObject = sendTrigger;
                    }
                }
            }
        }
    }



    public void setTags(string[] searchTags)
    {
        if (tags == null)
            tags = new List<string>();
    }


    /// <summary>
    /// Distinct component type names in first-seen order; entries on A, B, A give [A, B]. Returns
    /// null when methodElement is null.
    /// </summary>
    public string[] getAllClassName()
    {
        if (methodElement == null)
            return null;

        List<string> classNames = new List<string>();

        foreach (MethodData mData in methodElement)
        {
            string methodName = mData.targetObject.GetType().Name;

            if (!classNames.Contains(methodName))
                classNames.Add(methodName);

        }
        return classNames.ToArray();
    }

    #region Internal Methods

    private bool containsMethod(List<MemberInfo> target, string methodName)
    {
        foreach (MemberInfo meth in target)
        {
            if (meth.Name == methodName)
                return true;
        }

        return false;
    }

    #region Used From "editor"
    /// <summary>
    /// Compares the component instance too, so two components of the same type keep separate
    /// entries.
    /// </summary>
    public bool containsMethodInMethodData(MonoBehaviour classObject, string methodName)
    {
        foreach (MethodData mData in methodElement)
        {
            if (mData.methodName == methodName && mData.targetObject == classObject)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Names of entries whose component type name equals the className field, in methodElement
    /// order, which is the order selectedIndex counts in. Entries with a null target are skipped.
    /// </summary>
    public string[] getAllMethodsName(string selectedClass)
    {
        if (methodElement == null)
            return null;

        List<string> methodsNames = new List<string>();

        foreach (MethodData mData in methodElement)
        {
            if (mData.targetObject != null)
            {
                string methodName = mData.targetObject.GetType().Name;
                if (methodName == className)
                {
                    methodsNames.Add(mData.methodName);
                }
            }
        }
        return methodsNames.ToArray();
    }
    #endregion

    #endregion


    #region GetInfo

    /// <summary>
    /// Invokes the named method on the first entry whose component type matches className. Logs an
    /// error and does nothing when the name is not listed for that class.
    /// </summary>
    public void CallMethod(string methodName, GameObject target = null)
    {
        string[] allMethodsInClass = getAllMethodsName(className);
        bool findMethodInClass = false;

        for (int i = 0; i < allMethodsInClass.Length; i++)
        {
            string metName = allMethodsInClass[i];
            if (methodName == metName)
            {
                findMethodInClass = true;
                break;
            }
        }


        if (!findMethodInClass)
        {
            Debug.LogError("Method Not Found");
            return;
        }



        MethodData metodhData = methodElement.Find(m => m.methodName == methodName && m.targetObject != null && m.targetObject.GetType().Name == className);

        MonoBehaviour targetObject = metodhData.targetObject;
        Type monoType = targetObject.GetType();

        // GetMethod by name alone throws AmbiguousMatchException when the type has several public
        // methods with that name.
        MethodInfo methodTarget = monoType.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);

        if (methodTarget != null)
        {
            List<object> staticMethodArgs = new List<object>();

            // Each parameter resolves by priority: object, then a non-empty string, then int when
            // intParameterNullable is set, then float when floatParameterNullable is set, then
            // enum. If none applies, the call is abandoned.
            foreach (ParametersData p in metodhData.parameters)
            {
                if (p.sendTriggerObject)
                {
                    // The trigger object is written into the stored parameter and stays there
                    // after the call; a null target falls through to the value fields.
                    p.parameterObject = target;
                }

                if (p.parameterObject == null)
                {

                    if (string.IsNullOrEmpty(p.stringParameter))
                    {
                        if (!p.intParameterNullable)
                        {
                            if (!p.floatParameterNullable)
                            {
                                if (p.enumParameter == null)
                                {
                                    Debug.LogError("The Parameter cannot be null!");
                                    return;
                                }
                                else
                                {
                                    staticMethodArgs.Add(p.enumParameter);
                                }
                            }
                            else
                            {
                                staticMethodArgs.Add(p.floatParameter);
                            }
                        }
                        else
                        {
                            staticMethodArgs.Add(p.intParameter);
                        }
                    }
                    else
                    {
                        staticMethodArgs.Add(p.stringParameter);
                    }
                }

                else
                {
                    staticMethodArgs.Add(p.parameterObject);
                }
            }

            // Arguments are positional, so their count and types must match the signature or
            // Invoke throws.
            methodTarget.Invoke(targetObject, staticMethodArgs.ToArray());

        }

    }


    public MethodData getMethodByName(string name)
    {
        foreach (MethodData mData in methodElement)
        {
            if (mData.methodName == name)
                return mData;
        }

        return null;
    }

    /// <summary>
    /// Finds the declared type of a named parameter on the first entry with this method name,
    /// searching non-public methods as well. Falls back to UnityEngine.Object when the method or
    /// the parameter is not found.
    /// </summary>
    public Type getRealType(string methodName, string parameterName)
    {
        MethodData methodTarget = null;
        foreach (MethodData mData in methodElement)
        {
            if (mData.methodName == methodName)
            {
                methodTarget = mData;
                break;
            }
        }

        if (methodTarget == null)
            return typeof(UnityEngine.Object);

        MonoBehaviour targetObject = methodTarget.targetObject;
        Type monoType = targetObject.GetType();

        List<MemberInfo> obtainMethods = new List<MemberInfo>(monoType.GetMethods(
               BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public |
               BindingFlags.Instance));

        List<MemberInfo> monoBehaviourMethods = new List<MemberInfo>(typeof(MonoBehaviour).GetMethods(
            BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public |
               BindingFlags.Instance));

        List<MemberInfo> triggerComponents = new List<MemberInfo>(typeof(TriggerEventComponent).GetMethods(
            BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public |
               BindingFlags.Instance));

        foreach (MemberInfo metInfo in obtainMethods)
        {
            if (!containsMethod(monoBehaviourMethods, metInfo.Name) &&
                !containsMethod(triggerComponents, metInfo.Name))
            {
                if (metInfo.Name == methodName)
                {
                    {
                        MethodBase method = (MethodBase)metInfo;
                        ParameterInfo[] param = method.GetParameters();

                        foreach (ParameterInfo p in param)
                        {
                            if (p.Name == parameterName)
                            {
                                return p.ParameterType;
                            }
                        }
                    }
                }
            }
            else
            {
                continue;
            }
        }

        return typeof(UnityEngine.Object);
    }


    /// <summary>
    /// Null counts as a match: (null, 5) and (5, 5) give true, (3, 5) gives false.
    /// </summary>
    public bool isNullOrValue(int? value, int valueToCheck)
    {
        return (value == null ? valueToCheck : value.Value) == valueToCheck;
    }

    #endregion




}
