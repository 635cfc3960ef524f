/*
 * Serializable record of a method name, the component that owns it, and its parameters.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MethodData
{
    public string methodName;
    public MonoBehaviour targetObject;
    public List<ParametersData> parameters;
}
