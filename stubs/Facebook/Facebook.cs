// Stand-in for the Facebook SDK (Facebook.Unity): never signed in unless a test's own call or the host's sign-in setting signs in; Graph calls answer the user's own profile and the friends a test or the host's setting gave, else errors; shares cancel.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface IShareResult : IResult { }
    public interface IAppRequestResult : IResult { }

    // One result type answers every call; Texture stays null (no pictures).
    internal class StandInResult : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public Texture2D Texture { get { return null; } }

        public static StandInResult Failed(string error)
        {
            return new StandInResult { Error = error, RawResult = "{\"error\":{\"message\":\"" + error + "\"}}" };
        }

        public static StandInResult Cancelled()
        {
            return new StandInResult
            {
                RawResult = "{\"cancelled\":true}",
                ResultDictionary = new Dictionary<string, object> { { "cancelled", true } }
            };
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        static string testUserId, testToken;
        static List<object> testFriends = new List<object>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        /// <summary>
        /// Always empty in this stub; the SDK returns the client token set in the app's Facebook
        /// settings.
        /// </summary>
        public static string ClientToken { get { return string.Empty; } }

        /// <summary>Test or host setting only: lets Facebook sign in as this user (signed in now, and again on later logins). Null signs out for good.</summary>
        public static void SetLoggedInForTest(string userId, string token)
        {
            testUserId = userId;
            testToken = token;
            testFriends = new List<object>();
            AccessToken.CurrentAccessToken = null;
            if (userId != null)
                SignIn(new string[0]);
        }

        /// <summary>Test or host setting only: the signed-in user's friends, each "id" to "first last" name.</summary>
        public static void SetFriendsForTest(Dictionary<string, string> friends)
        {
            testFriends = new List<object>();
            foreach (KeyValuePair<string, string> f in friends)
            {
                string[] names = f.Value.Split(new[] { ' ' }, 2);
                testFriends.Add(new Dictionary<string, object>
                {
                    { "id", f.Key }, { "name", f.Value }, { "first_name", names[0] }, { "last_name", names.Length > 1 ? names[1] : "" }
                });
            }
        }

        static void SignIn(IEnumerable<string> permissions)
        {
            AccessToken.CurrentAccessToken = new AccessToken
            {
                UserId = testUserId,
                TokenString = testToken,
                Permissions = new List<string>(permissions ?? new string[0])
            };
        }

        /// <summary>
        /// The callback runs at once, and onHideUnity and authResponse are ignored; the SDK sets
        /// itself up from the app's Facebook settings before it calls onInitComplete.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Debug.Log("[Facebook] Init");
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("[Facebook] ActivateApp");
        }

        /// <summary>
        /// Only written to the log here; the SDK sends the event, with valueToSum and parameters,
        /// to Facebook's app analytics.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[Facebook] LogAppEvent " + logEvent);
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (testUserId != null)
                SignIn(permissions);
            Debug.Log("[Facebook] LogInWithReadPermissions: " + (IsLoggedIn ? "signed in" : "cancelled"));
            if (callback != null)
                callback(IsLoggedIn ? new StandInResult { RawResult = "{}", ResultDictionary = new Dictionary<string, object>() } : StandInResult.Cancelled());
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        // Only the signed-in user's own profile ("/me", "/me?fields=...") answers, with the id the test gave, and
        // with the friends the test gave when asked for friends; all else is an error.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            StandInResult result;
            string q = (query ?? string.Empty).TrimStart('/');
            if (!IsLoggedIn)
                result = StandInResult.Failed("Not signed in to Facebook");
            else if (q == "me" || q.StartsWith("me?"))
            {
                var profile = new Dictionary<string, object> { { "id", AccessToken.CurrentAccessToken.UserId } };
                if (q.Contains("friends"))
                {
                    var cursors = new Dictionary<string, object> { { "before", "" }, { "after", "" } };
                    profile["friends"] = new Dictionary<string, object>
                    {
                        { "data", testFriends }, { "paging", new Dictionary<string, object> { { "cursors", cursors } } }
                    };
                }
                result = new StandInResult { RawResult = JsonConvert.SerializeObject(profile), ResultDictionary = profile };
            }
            else
                result = StandInResult.Failed("Not available");
            if (callback != null) callback(result);
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("[Facebook] ShareLink cancelled: " + contentURL);
            if (callback != null) callback(StandInResult.Cancelled());
        }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
