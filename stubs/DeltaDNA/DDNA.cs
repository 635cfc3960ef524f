// Stand-in for the DeltaDNA SDK (analytics and engagement server): DDNA records each event locally and prints it; engagements answer from a local file.
using System;
using System.Collections.Generic;
using System.IO;
using DeltaDNA.MiniJSON;
using UnityEngine;

namespace DeltaDNA
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject singleton = new GameObject("[Singleton] " + typeof(T).Name);
                    instance = singleton.AddComponent<T>();
                    DontDestroyOnLoad(singleton);
                }
                return instance;
            }
        }
    }

    public class DDNA : Singleton<DDNA>
    {
        public const string EngagementsFile = "engagements.json";

        public readonly List<Dictionary<string, object>> Events = new List<Dictionary<string, object>>();
        private int uploaded;

        public string ClientVersion { get; set; }

        public string PushNotificationToken { get; set; }

        public string AndroidRegistrationID { get; set; }

        public void RecordEvent(string eventName)
        {
            RecordEvent(eventName, new Dictionary<string, object>());
        }

        public void RecordEvent(string eventName, EventBuilder eventParams)
        {
            RecordEvent(eventName, eventParams.ToDictionary());
        }

        public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
        {
            Events.Add(new Dictionary<string, object> { { "eventName", eventName }, { "eventParams", eventParams } });
            Debug.Log("[DDNA] event " + eventName + " " + Json.Serialize(eventParams));
        }

        /// <summary>
        /// Nothing is sent here, unlike the SDK, which posts the queued events to its collection
        /// service. The stub only logs how many events were recorded since the previous call, and
        /// Events keeps every event.
        /// </summary>
        public void Upload()
        {
            Debug.Log("[DDNA] upload " + (Events.Count - uploaded) + " events");
            uploaded = Events.Count;
        }

        /// <summary>
        /// The callback runs synchronously, before this method returns, with the answer read from
        /// the local file. The SDK instead calls it later, after the engagement server has replied.
        /// </summary>
        public void RequestEngagement(Engagement engagement, Action<Dictionary<string, object>> callback)
        {
            string path = Path.Combine(Application.persistentDataPath, EngagementsFile);
            Dictionary<string, object> all = File.Exists(path) ? Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
            object found;
            Dictionary<string, object> parameters = all != null && all.TryGetValue(engagement.DecisionPoint, out found) && found is Dictionary<string, object>
                ? (Dictionary<string, object>)found : new Dictionary<string, object>();
            Debug.Log("[DDNA] engage " + engagement.DecisionPoint + " " + Json.Serialize(engagement.Parameters) + " -> " + Json.Serialize(parameters));
            callback(new Dictionary<string, object> { { "decisionPoint", engagement.DecisionPoint }, { "parameters", parameters } });
        }
    }

    public class Engagement
    {
        public string DecisionPoint { get; private set; }

        public Dictionary<string, object> Parameters { get; private set; }

        public Engagement(string decisionPoint)
        {
            DecisionPoint = decisionPoint;
            Parameters = new Dictionary<string, object>();
        }

        public Engagement AddParam(string key, object value)
        {
            Parameters[key] = value;
            return this;
        }
    }

    public class EventBuilder
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public EventBuilder AddParam(string key, object value)
        {
            if (value is EventBuilder)
            {
                value = ((EventBuilder)value).ToDictionary();
            }
            parameters[key] = value;
            return this;
        }

        public Dictionary<string, object> ToDictionary()
        {
            return parameters;
        }
    }

    public class ProductBuilder : EventBuilder
    {
        private readonly List<object> items = new List<object>();
        private readonly List<object> virtualCurrencies = new List<object>();

        public ProductBuilder AddItem(string name, string type, int amount)
        {
            items.Add(new Dictionary<string, object>
            {
                { "item", new Dictionary<string, object> { { "itemName", name }, { "itemType", type }, { "itemAmount", amount } } }
            });
            AddParam("items", items);
            return this;
        }

        public ProductBuilder AddVirtualCurrency(string name, string type, int amount)
        {
            virtualCurrencies.Add(new Dictionary<string, object>
            {
                { "virtualCurrency", new Dictionary<string, object> { { "virtualCurrencyName", name }, { "virtualCurrencyType", type }, { "virtualCurrencyAmount", amount } } }
            });
            AddParam("virtualCurrencies", virtualCurrencies);
            return this;
        }

        public ProductBuilder AddRealCurrency(string type, int amount)
        {
            AddParam("realCurrency", new Dictionary<string, object> { { "realCurrencyType", type }, { "realCurrencyAmount", amount } });
            return this;
        }
    }

    public class Product
    {
        private static readonly string[] NoMinorUnits = { "BIF", "CLP", "DJF", "GNF", "ISK", "JPY", "KMF", "KRW", "PYG", "RWF", "UGX", "UYI", "VND", "VUV", "XAF", "XOF", "XPF" };
        private static readonly string[] ThreeMinorUnits = { "BHD", "IQD", "JOD", "KWD", "LYD", "OMR", "TND" };

        public static int ConvertCurrency(string code, decimal value)
        {
            int exponent = Array.IndexOf(NoMinorUnits, code) >= 0 ? 0 : Array.IndexOf(ThreeMinorUnits, code) >= 0 ? 3 : 2;
            return decimal.ToInt32(decimal.Round(value * (decimal)Math.Pow(10, exponent)));
        }
    }
}
