/*
 * Two marker attributes with no data: one for methods, and one PropertyAttribute for serialized
 * fields.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class EditorButtonAttribute : Attribute
{
}

public class DisableAttribute : PropertyAttribute
{
}
