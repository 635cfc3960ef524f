// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service: login succeeds only for the profile in a local file in the data folder.
using System.Collections.Generic;
using System.IO;
using DeltaDNA.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    internal class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }

        public IDictionary<string, object> ResultDictionary { get; set; }

        public string RawResult { get; set; }

        public bool Cancelled { get; set; }
    }

    public static class FB
    {
        public const string ProfileFile = "facebook_profile.json";

        private static Dictionary<string, object> profile;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return profile != null; }
        }

        /// <summary>
        /// Never calls onHideUnity and ignores authResponse; the SDK calls onHideUnity whenever its
        /// own UI is shown or hidden.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            // Only logs; the SDK's ActivateApp logs an app-activation event with Facebook.
            Debug.Log("[FB] app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string path = Path.Combine(Application.persistentDataPath, ProfileFile);
            profile = File.Exists(path) ? Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
            Result result = profile != null
                ? new Result { RawResult = Json.Serialize(profile), ResultDictionary = new Dictionary<string, object>(profile) }
                : new Result { Cancelled = true, RawResult = "{\"cancelled\":true}", ResultDictionary = new Dictionary<string, object> { { "cancelled", true } } };
            if (callback != null)
            {
                EngineLoop.nextUpdate.Add(() => callback(result));
            }
        }

        public static void LogOut()
        {
            profile = null;
        }

        /// <summary>
        /// Answers only /me from the profile loaded at login, ignores method and formData, and
        /// calls back before it returns; the SDK sends a Graph API request and calls back when the
        /// response arrives.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result = new Result();
            string[] parts = query.Split('?');
            if (profile == null || parts[0].TrimEnd('/') != "/me")
            {
                result.Error = profile == null ? "An active access token must be used to query information about the current user." : "Unsupported query: " + query;
            }
            else
            {
                Dictionary<string, object> fields = new Dictionary<string, object>();
                string requested = parts.Length > 1 && parts[1].StartsWith("fields=") ? parts[1].Substring(7) : "id,name";
                foreach (string field in ("id," + requested).Split(','))
                {
                    object value;
                    if (profile.TryGetValue(field, out value))
                    {
                        fields[field] = value;
                    }
                }
                result.ResultDictionary = fields;
                result.RawResult = Json.Serialize(fields);
            }
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
