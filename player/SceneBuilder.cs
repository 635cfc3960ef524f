// What a Unity scene file would hold: objects built inactive, their inspector values and wiring, then activated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Ui;
using UnityEngine;

namespace Player
{
    public class SceneBuilder
    {
        private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>A new inactive object, under parent or as a root, with the given components added in order.</summary>
        public GameObject Object(string name, Transform parent, params Type[] components)
        {
            GameObject gameObject = new GameObject(name);
            if (parent == null)
            {
                gameObject.SetActive(false);
                roots.Add(gameObject);
            }
            else
            {
                gameObject.transform.SetParent(parent, false);
            }
            foreach (Type component in components)
            {
                gameObject.AddComponent(component);
            }
            return gameObject;
        }

        /// <summary>Sets an inspector field (public or [SerializeField], declared on the type or a base).</summary>
        public static T Set<T>(T target, string field, object value)
        {
            FieldFor(target.GetType(), field).SetValue(target, value);
            return target;
        }

        public static object Get(object target, string field)
        {
            return FieldFor(target.GetType(), field).GetValue(target);
        }

        /// <summary>Wires a button object's NGUI onClick to a method of target, as the inspector does.</summary>
        public static UIButton Button(GameObject gameObject, MonoBehaviour target, string method)
        {
            UIButton button = gameObject.GetComponent<UIButton>() ?? gameObject.AddComponent<UIButton>();
            if (gameObject.GetComponent<Collider>() == null)
            {
                gameObject.AddComponent<BoxCollider>();
            }
            EventDelegate.Add(button.onClick, new EventDelegate(target, method));
            return button;
        }

        /// <summary>Wires the placeholder object of a serialized field of window (a GameObject or a component) as a button.</summary>
        public static UIButton Button(MonoBehaviour window, string field, string method)
        {
            object value = Get(window, field);
            GameObject gameObject = value is GameObject ? (GameObject)value : ((Component)value).gameObject;
            return Button(gameObject, window, method);
        }

        /// <summary>Deactivates the placeholder objects of serialized fields of target (GameObjects or components), as saved in the scene.</summary>
        public static void Hide(MonoBehaviour target, params string[] fields)
        {
            foreach (string field in fields)
            {
                object value = Get(target, field);
                (value is GameObject ? (GameObject)value : ((Component)value).gameObject).SetActive(false);
            }
        }

        /// <summary>A window object under the UI root, registered on UIManager's hierarchy list.</summary>
        public T Window<T>(UIManager manager, UIEnumIdentifier id) where T : UIBaseWindow
        {
            T window = Object(typeof(T).Name, manager.transform, typeof(T)).GetComponent<T>();
            Type dataType = typeof(UIManager).GetNestedType("InspectorWindowData", BindingFlags.NonPublic);
            object data = Activator.CreateInstance(dataType);
            FieldFor(dataType, "id").SetValue(data, id);
            FieldFor(dataType, "theWindowObject").SetValue(data, window.gameObject);
            IList list = (IList)Get(manager, "listOfWindowsOnHierarchy");
            list.Add(data);
            return window;
        }

        /// <summary>The UI root: UIRoot and UIManager, its orthographic NGUI camera (a UI unit a screen pixel), the fade sprites, and the
        /// notification window (its pop-ups hidden) that NotifyManager shows in every scene.</summary>
        public UIManager UiRoot()
        {
            GameObject root = Object("UI Root", null, typeof(UIRoot), typeof(UIPanel), typeof(UIManager));
            GameObject camera = Object("Camera", root.transform, typeof(Camera), typeof(UICamera));
            camera.GetComponent<Camera>().orthographic = true;
            camera.GetComponent<Camera>().orthographicSize = root.GetComponent<UIRoot>().manualHeight / 2f;
            // It renders the UI's layers (Default, where these objects are left, and UI), so NGUI finds the main camera for the world's.
            camera.GetComponent<Camera>().cullingMask = LayerMask.GetMask("Default", "UI");
            UIManager manager = root.GetComponent<UIManager>();
            Set(manager, "uiCamera", camera.GetComponent<Camera>());
            foreach (string fade in new[] { "fadeInImageTweenAlpha", "fadeOutImageTweenAlpha" })
            {
                TweenAlpha tween = (TweenAlpha)Get(manager, fade);
                tween.gameObject.AddComponent<UISprite>();
                tween.enabled = false;
            }
            // The nightmare effect waits hidden; FXCheckpointController shows it where its checkpoints darken the screen.
            UITexture nightmare = (UITexture)Get(manager, "nightmareTexture");
            nightmare.material = new Material(Shader.Find("Nightmare"));
            nightmare.gameObject.SetActive(false);
            Hide(Window<UINotifyWindow>(manager, UIEnumIdentifier.UINotifyWindow), "forfeitPopUpContainer", "centerNotificationContainer",
                "topNotificationContainer", "simplePushNotificationContainer", "rateContainer");
            return manager;
        }

        /// <summary>The first component of type T on the scene's objects built so far, active or not.</summary>
        public T Find<T>() where T : Component
        {
            foreach (GameObject root in roots)
            {
                T found = root.GetComponentInChildren<T>(true);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Activates the scene's roots, as the scene's load does once every object holds its values.</summary>
        public void Activate()
        {
            foreach (GameObject root in roots)
            {
                root.SetActive(true);
            }
        }

        private static FieldInfo FieldFor(Type type, string field)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo info = t.GetField(field, FIELDS | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info;
                }
            }
            throw new ArgumentException("no field " + field + " on " + type.Name);
        }
    }
}
