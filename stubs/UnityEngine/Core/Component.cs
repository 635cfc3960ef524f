// Stand-in for Unity (UnityEngine): Component and Behaviour, the parts attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool onEnableSent;

        public Component()
        {
            // Takes its GameObject from the one currently under construction, so a component made
            // any other way has none; Unity does not support creating components with new.
            go = GameObject.constructing;
        }

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go == null ? null : go.transform; }
        }

        public override string name
        {
            get { return go == null ? base.name : go.name; }
            set
            {
                if (go == null)
                {
                    base.name = value;
                }
                else
                {
                    go.name = value;
                }
            }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        internal virtual void EngineTick()
        {
        }

        public bool CompareTag(string tag)
        {
            // A tag that was never defined just gives false here; Unity reports such a tag as an
            // error.
            return go.tag == tag;
        }

        public Component GetComponent(Type type)
        {
            return go.GetComponent(type);
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return go.GetComponents(type);
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> results)
        {
            go.GetComponents(results);
        }

        public Component GetComponentInChildren(Type t)
        {
            return go.GetComponentInChildren(t);
        }

        public Component GetComponentInChildren(Type t, bool includeInactive)
        {
            return go.GetComponentInChildren(t, includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type t)
        {
            return go.GetComponentsInChildren(t);
        }

        public Component[] GetComponentsInChildren(Type t, bool includeInactive)
        {
            return go.GetComponentsInChildren(t, includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return go.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            go.GetComponentsInChildren(includeInactive, result);
        }

        public Component GetComponentInParent(Type t)
        {
            return go.GetComponentInParent(t);
        }

        public T GetComponentInParent<T>()
        {
            return go.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>()
        {
            return go.GetComponentsInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return go.GetComponentsInParent<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            go.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            go.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            go.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            go.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                EngineLoop.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && go != null && go.activeInHierarchy; }
        }
    }
}
