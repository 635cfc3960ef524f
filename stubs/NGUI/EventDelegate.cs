// Stand-in for NGUI: EventDelegate, the callback lists behind onClick, onChange and onFinished, with the inspector's parameters.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    // A value given to the method's parameter of the same place: an object of the scene.
    [System.Serializable]
    public class Parameter
    {
        /// <summary>
        /// Only an object is kept and passed as is; NGUI's Parameter can also name a field or
        /// property of that object whose value is passed instead.
        /// </summary>
        public Object obj;
    }

    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public bool oneShot;

    MonoBehaviour mTarget;
    string mMethodName;
    Parameter[] mParameters;
    Callback mCallback;

    public EventDelegate() { }

    public EventDelegate(Callback call)
    {
        Set(call);
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        Set(target, methodName);
    }

    public bool isValid
    {
        get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
    }

    // One a parameter of the target's method, to be filled as the inspector does.
    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null)
            {
                MethodInfo mi = mTarget != null ? mTarget.GetType().GetMethod(mMethodName, Flags) : null;
                mParameters = new Parameter[mi != null ? mi.GetParameters().Length : 0];
                for (int i = 0; i < mParameters.Length; i++)
                {
                    mParameters[i] = new Parameter();
                }
            }
            return mParameters;
        }
    }

    public void Set(Callback call)
    {
        mCallback = call;
        mTarget = call != null ? call.Target as MonoBehaviour : null;
        mMethodName = call != null ? call.Method.Name : null;
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mCallback = null;
        mTarget = target;
        mMethodName = methodName;
        mParameters = null;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName))
        {
            return false;
        }
        object[] args = mParameters != null ? System.Array.ConvertAll(mParameters, p => (object)p.obj) : new object[0];
        System.Type[] types = System.Array.ConvertAll(args, a => a != null ? a.GetType() : typeof(Object));
        MethodInfo mi = mTarget.GetType().GetMethod(mMethodName, Flags, null, types, null);
        if (mi == null)
        {
            return false;
        }
        try
        {
            mi.Invoke(mTarget, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        return true;
    }

    bool Same(Callback call)
    {
        return mCallback != null ? mCallback.Equals(call) : (call != null && mTarget == call.Target as MonoBehaviour && mMethodName == call.Method.Name);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return !isValid;
        }
        if (obj is Callback call)
        {
            return Same(call);
        }
        if (obj is EventDelegate del)
        {
            return mCallback != null ? Same(del.mCallback) : (mTarget == del.mTarget && mMethodName == del.mMethodName);
        }
        return false;
    }

    public override int GetHashCode()
    {
        return mMethodName != null ? mMethodName.GetHashCode() : 0;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del == null)
            {
                list.RemoveAt(i);
                continue;
            }
            del.Execute();
            if (i >= list.Count)
            {
                break;
            }
            if (list[i] != del)
            {
                continue;
            }
            if (del.oneShot)
            {
                list.RemoveAt(i);
                continue;
            }
            ++i;
        }
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list != null)
        {
            list.Clear();
            list.Add(del);
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null)
        {
            return null;
        }
        foreach (EventDelegate existing in list)
        {
            if (existing != null && existing.Equals(callback))
            {
                return existing;
            }
        }
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        Add(list, ev, ev.oneShot);
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate existing in list)
        {
            if (existing != null && existing.Equals(ev))
            {
                return;
            }
        }
        EventDelegate copy = new EventDelegate();
        copy.mCallback = ev.mCallback;
        copy.mTarget = ev.mTarget;
        copy.mMethodName = ev.mMethodName;
        copy.mParameters = ev.mParameters;
        copy.oneShot = oneShot;
        list.Add(copy);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null && list[i].Equals(callback))
                {
                    list.RemoveAt(i);
                    return true;
                }
            }
        }
        return false;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null && list[i].Equals(ev))
                {
                    list.RemoveAt(i);
                    return true;
                }
            }
        }
        return false;
    }
}
