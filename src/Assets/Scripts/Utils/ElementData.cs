/*
 * Inspector-serializable binding to methods on a target's components. CheckBehaviours lists each
 * component method as MethodData with ParametersData. selectIndexByName picks one, and CallMethod
 * invokes it by reflection with the argument values stored per parameter. CheckBehaviours must run
 * first, because every other lookup here returns nothing while methodElement is null. Running it
 * again discards the chosen index's meaning and any stored parameter values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class ElementData
{
    public int selectedIndex;
    public List<string> tags;
    public MonoBehaviour targetObject;
    public List<MethodData> methodElement;

    public void CheckBehaviours()
    {
        if (targetObject == null)
            return;

        // Rebuilding the list drops previously filled parameter values, and a null target leaves
        // the old list untouched.
        methodElement = new List<MethodData>();
        var excluded = new HashSet<string>();
        // Exclusion is by name only, so a component method sharing a name with any MonoBehaviour
        // or TriggerEventComponent method is dropped, whatever its parameters.
        foreach (MethodInfo m in typeof(MonoBehaviour).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            excluded.Add(m.Name);
        foreach (MethodInfo m in typeof(TriggerEventComponent).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            excluded.Add(m.Name);

        // Lists every MonoBehaviour on the target's GameObject, the target included.
        foreach (Component c in targetObject.GetComponents(typeof(MonoBehaviour)))
        {
            // Reset per component: only the first overload of a name is kept within one component,
            // while two components can each list a method of the same name.
            var added = new HashSet<string>();
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (excluded.Contains(m.Name) || !added.Add(m.Name))
                    continue;
                var parameters = new List<ParametersData>();
                foreach (ParameterInfo p in m.GetParameters())
                {
                    // Entries start with no values set. CallMethod logs an error for them until a
                    // value or sendTriggerObject is filled in.
                    parameters.Add(new ParametersData { parameterName = p.Name, parameterType = p.ParameterType, methodName = m.Name });
                }
                methodElement.Add(new MethodData { methodName = m.Name, targetObject = (MonoBehaviour)c, parameters = parameters });
            }
        }
    }

    /// <summary>
    /// Selects the first entry with the name, and leaves selectedIndex unchanged when none matches.
    /// </summary>
    public void selectIndexByName(string methodName, bool sendTrigger)
    {
        if (methodElement == null)
            return;

        for (int i = 0; i < methodElement.Count; i++)
        {
            if (methodElement[i].methodName != methodName)
                continue;
            selectedIndex = i;
            foreach (ParametersData pData in methodElement[i].parameters)
            {
                // Only GameObject parameters are switched to receive the trigger object. Others
                // keep their stored values.
                if (pData.parameterType == typeof(GameObject))
                    pData.sendTriggerObject = sendTrigger;
            }
            return;
        }
    }

    public void setTags(string[] searchTags)
    {
        // Copies the array, so later changes to searchTags don't reach tags, and a null becomes an
        // empty list.
        tags = searchTags == null ? new List<string>() : new List<string>(searchTags);
    }

    public string[] getAllMethodsName()
    {
        if (methodElement == null)
            return new string[0];

        var names = new string[methodElement.Count];
        for (int i = 0; i < names.Length; i++)
        {
            // Labels read "ComponentType - method", which tells apart same-named methods on
            // different components.
            names[i] = methodElement[i].targetObject.GetType().Name + " - " + methodElement[i].methodName;
        }
        return names;
    }

    public MethodData getMethodByName(string name)
    {
        if (methodElement == null)
            return null;

        // The selected entry wins when its name matches, which picks between same-named methods on
        // different components. Otherwise the first entry with the name is returned.
        if (selectedIndex >= 0 && selectedIndex < methodElement.Count && methodElement[selectedIndex].methodName == name)
            return methodElement[selectedIndex];
        foreach (MethodData mData in methodElement)
        {
            if (mData.methodName == name)
                return mData;
        }
        return null;
    }

    public void CallMethod(string methodName, GameObject target = null)
    {
        MethodData methodData = getMethodByName(methodName);
        if (methodData == null || methodData.targetObject == null)
        {
            Debug.LogError("[ElementData] Method " + methodName + " not found.");
            return;
        }

        var args = new List<object>();
        var types = new List<Type>();
        foreach (ParametersData p in methodData.parameters)
        {
            // Writes the trigger object into parameterObject, replacing any stored reference.
            if (p.sendTriggerObject)
                p.parameterObject = target;

            // The first set value wins: object reference, non-empty string, flagged int, flagged
            // float, then enum. A parameter with stringParameter "a" and intParameterNullable true
            // passes "a", even when its declared type is int.
            if (p.parameterObject != null)
                args.Add(p.parameterObject);
            else if (!string.IsNullOrEmpty(p.stringParameter))
                args.Add(p.stringParameter);
            else if (p.intParameterNullable)
                args.Add(p.intParameter);
            else if (p.floatParameterNullable)
                args.Add(p.floatParameter);
            else if (p.enumParameter != null)
                args.Add(p.enumParameter);
            else
            {
                Debug.LogError("[ElementData] The parameter " + p.parameterName + " of " + methodName + " cannot be null!");
                // One unset parameter aborts the whole call before anything is invoked.
                return;
            }
            // Declared parameter types, not argument types, are collected, so the lookup below
            // finds the stored overload exactly.
            types.Add(p.parameterType);
        }

        // If no method with this name and signature exists on the component's type, the call does
        // nothing and logs nothing.
        MethodInfo method = methodData.targetObject.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static, null, types.ToArray(), null);
        if (method != null)
            method.Invoke(methodData.targetObject, args.ToArray());
    }
}
