/*
 * Serializable description of one method parameter and the value to pass. In
 * ElementData.CallMethod the two bool flags decide whether intParameter and floatParameter are
 * used.
 */
using System;

[Serializable]
public class ParametersData
{
    public string parameterName;
    public Type parameterType;
    public string methodName;
    public UnityEngine.Object parameterObject;
    public bool sendTriggerObject;
    public string stringParameter;
    public bool intParameterNullable;
    public int intParameter;
    public bool floatParameterNullable;
    public float floatParameter;
    public Enum enumParameter;
}
