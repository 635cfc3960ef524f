// Inspector attributes: EditorButton shows a method as a button, Disable shows a field read-only.
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class EditorButtonAttribute : Attribute
{
}

public class DisableAttribute : PropertyAttribute
{
}
