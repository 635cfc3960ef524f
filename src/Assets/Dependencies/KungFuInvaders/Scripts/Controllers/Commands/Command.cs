/*
 * Base for ScriptableObject assets that each run one action when execute is called.
 */
using UnityEngine;

public abstract class Command : ScriptableObject
{
    public abstract void execute();
}
