/*
 * Wraps a game server's HTTP API for Unity: each public method builds a parameter list, starts a
 * coroutine that sends it with Unity's WWW class, and passes the raw response text to the caller's
 * callback. Most calls are signed the same way. A Unix-second timestamp and an uppercase SHA-1 hex
 * digest go with them, and the digest covers the API key, that timestamp, selected field values
 * and the secret key, in that order. The session UUID kept in _session_uuid is attached to most
 * requests and read when each one is built. So it should be set first, through
 * GetNewUUIDIfNotInPersistent or SetSessionUUID. Only sign-up parses its reply here; the nested
 * classes give the JSON shapes that callers can fill with JsonUtility.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

/// <summary>
/// A MonoBehaviour so it can run coroutines: every network method calls StartCoroutine on this
/// component, and Unity stops those coroutines if its GameObject is deactivated or destroyed, so
/// pending callbacks would then never run.
/// </summary>
public class BackEndManager : MonoBehaviour {

	/// <summary>
	/// Cached singleton reference, filled lazily by Instance and never cleared here.
	/// </summary>
	protected static BackEndManager _instance;

	/// <summary>
	/// Lazy accessor. It returns the cached component, else the first active one found in the
	/// loaded scenes, else a new GameObject named after the class with the component added.
	/// </summary>
	public static BackEndManager Instance
	{
		get
		{
			if (_instance != null) return _instance;
			// Reuses a component already placed in a scene; such an instance is returned as is and
			// keeps the lifetime of its scene.
			_instance = FindObjectOfType<BackEndManager>();
			if(_instance == null)
			{
				_instance = new GameObject(typeof(BackEndManager).Name).AddComponent<BackEndManager>();
				// Only the instance created here is kept across scene loads.
				DontDestroyOnLoad(_instance.gameObject);   
			}
			return _instance;
		}
	}

    #region Declarations

    /// <summary>
    /// Read from the environment on every access rather than cached, so the next request sees a
    /// changed GAME_SERVER_URL. Endpoints such as "user/login" are appended directly to this value,
    /// so an override needs a trailing slash.
    /// </summary>
    static string _API_URL { get { string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL"); return string.IsNullOrEmpty(url) ? "https://api.game.example/pro/" : url; } }
	/// <summary>
	/// Uses the same variable as _API_URL and appends the file name to it, so an override base
	/// ending in "/srv/" yields ".../srv/maintenance.state".
	/// </summary>
	static string _maintenanceURL { get { string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL"); return string.IsNullOrEmpty(url) ? "https://resources.game.example/maintenance.state" : url + "maintenance.state"; } }

	/// <summary>
	/// Sent as the api_key field and placed first in every signature input.
	/// </summary>
	const string _apiKey = "YOUR_API_KEY";
	/// <summary>
	/// Never added as a request field; it is only appended last to each signature input before
	/// hashing.
	/// </summary>
	const string _secretKey = "YOUR_SECRET_KEY";

	/// <summary>
	/// Session identity, sent as session_uuid and hashed into most signatures. Each method copies
	/// the current value when it builds its parameters, so changing it later does not affect
	/// requests already started.
	/// </summary>
	string _session_uuid = string.Empty;

    /// <summary>
    /// Encoding used to turn signature input into bytes; with ASCII, any character outside that
    /// range becomes '?' before hashing.
    /// </summary>
    System.Text.Encoding _enc = System.Text.Encoding.ASCII;

    #endregion

    #region Container Classes

    /// <summary>
    /// One request field as a name and a value. Its position in the list sets the order of fields
    /// in the query string or form.
    /// </summary>
    public class ReqParams : List<ReqParams>
    {
        public string paramName; public string paramValue;
        public ReqParams(string newName, string newValue) { paramName = newName; paramValue = newValue; }
    }

    /// <summary>
    /// Pending pack types, as the server's PackType numbers them.
    /// </summary>
    public static class PackType
    {
        public const int NORMAL = 1;
        public const int OFFERS = 2;
    }

    /// <summary>
    /// The account services that UnlinkAccount takes: 1 Play Games, 2 Game Center, any other Facebook.
    /// </summary>
    public static class ServiceIdentifiers_linkAccount
    {
        public const int PlayGames = 1;
        public const int GameCenter = 2;
        /// <summary>
        /// LinkAccount(int, ...) only tells 1 (sent as psuuid) from every other value (sent as
        /// gcuuid). Facebook linking goes through the string overload instead.
        /// </summary>
        public const int Facebook = 3;
    }

    #endregion

    #region Session JSON

    /// <summary>
    /// Shape of the sign-up reply read by GetNewUUIDIfNotInPersistent. JsonUtility fills fields by
    /// exact name, so renaming a field stops it being read from the same JSON.
    /// </summary>
    [Serializable]
    public class SessionData
    {
        /// <summary>
        /// Success starts at 0, so a reply without a Success key counts as failure; only the value
        /// 1 is treated as success.
        /// </summary>
        public int Success; public string Session_UUID = string.Empty;

        public SessionData()
        {
            Success = 0;
        }
    }

    #endregion

    #region Public Access

    /// <summary>
    /// Returns the session currently held, whichever path set it last.
    /// </summary>
    public string GetSessionUUID()
	{
		return _session_uuid;
	}

	/// <summary>
	/// Restores a stored session without a network call; the value is taken as given, with no
	/// check.
	/// </summary>
	public void SetSessionUUID(string session_UUID)
	{
		_session_uuid = session_UUID;
	}

	#endregion

	#region Networking

	/// <summary>
	/// Fetches the maintenance state file with a plain unsigned GET. The callback gets either the
	/// WWW error string or the body, with nothing telling them apart, and nothing is delivered if
	/// the callback is null.
	/// </summary>
	IEnumerator GetMaintenanceResponse(Action<string> responseCallback = null)
	{
		WWW www = new WWW(_maintenanceURL);
		// Suspends the coroutine until the download completes or fails; error and text are only
		// meaningful after this resumes.
		yield return www;
		// check for errors
		if (www.error != null)
		{
			if(responseCallback != null)
				responseCallback.Invoke(www.error);
		}
		else
		{
			if (responseCallback != null)
				responseCallback.Invoke(www.text);
		}        
	}
		
    /// <summary>
    /// Unsigned GET of _API_URL plus endPoint with no query, using the same error-or-body delivery
    /// as GetMaintenanceResponse.
    /// </summary>
    IEnumerator GetRequest(string endPoint, Action<string> responseCallback = null)
    {
        WWW www = new WWW(_API_URL + endPoint);
        yield return www;
        // check for errors
        if (www.error != null)
        {
            if (responseCallback != null)
                responseCallback.Invoke(www.error);
        }
        else
        {
            if (responseCallback != null)
                responseCallback.Invoke(www.text);
        }
    }

    /// <summary>
    /// Signed-request GET: joins the fields in list order into a query string. For example
    /// [("api_key","k"),("ts","t")] builds "api_key=k&amp;ts=t&amp;", the trim leaves
    /// "api_key=k&amp;ts=t", and the URL becomes _API_URL + endPoint + "?api_key=k&amp;ts=t".
    /// </summary>
    IEnumerator GetRequest(string endPoint, List<ReqParams> reqParameters, Action<string> responseCallback = null, Action<bool> noInternet = null)
    {
        string parameters = string.Empty;
        foreach (var p in reqParameters) { parameters += p.paramName + "=" + p.paramValue + "&"; }
        // Drops the trailing "&". The list needs at least one entry, because with an empty list
        // Length - 1 is -1 and Substring throws.
        parameters = parameters.Substring(0, parameters.Length - 1);
        WWW www = new WWW(_API_URL + endPoint + "?" + parameters);
        yield return www;
        // check for errors
        if (www.error != null)
        {
            // When noInternet is supplied, any WWW error goes to it as true and responseCallback
            // is skipped. Without it, the error text reaches responseCallback in place of a body.
            if (noInternet != null)
                noInternet.Invoke(true);
            else if (responseCallback != null)
                responseCallback.Invoke(www.error);
        }
        else
        {
            if (responseCallback != null)
                responseCallback.Invoke(www.text);
        }
    }

    /// <summary>
    /// POST counterpart of the parameter GetRequest, with the same error routing: fields go into a
    /// WWWForm body in list order instead of the URL.
    /// </summary>
    IEnumerator PostRequest(string endPoint, List<ReqParams> reqParameters, Action<string> responseCallback = null, Action<bool> noInternet = null)
    {
        WWWForm form = new WWWForm();
        foreach (var reqParameter in reqParameters)
        {
            form.AddField(reqParameter.paramName, reqParameter.paramValue);
        }
        // Passing a form makes WWW send a POST rather than a GET.
        WWW www = new WWW(_API_URL + endPoint, form);
        yield return www;
        // check for errors
        if (www.error != null)
        {
            if (noInternet != null)
                noInternet.Invoke(true);
            else if (responseCallback != null)
                responseCallback.Invoke(www.error);
        }
        else
        {
            if (responseCallback != null)
                responseCallback.Invoke(www.text);
        }
    }

    #endregion

    #region Utils

    /// <summary>
    /// Returns the SHA-1 of text in the given encoding as hex. BitConverter.ToString formats the 20
    /// digest bytes as uppercase pairs joined by dashes ("A1-B2-..."), and removing the dashes
    /// leaves the 40-character string sent as the signature.
    /// </summary>
    string CalculateSHA1(string text, System.Text.Encoding enc)
    {
        byte[] buffer = enc.GetBytes(text);
        System.Security.Cryptography.SHA1CryptoServiceProvider cryptoTransformSHA1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
        string hash = BitConverter.ToString(cryptoTransformSHA1.ComputeHash(buffer)).Replace("-", string.Empty);

        return hash;
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, truncated by the int cast and returned as a
    /// decimal string. Each caller calls this once and uses that one string for both the ts field
    /// and the signature input, so the two always agree.
    /// </summary>
    string unixTimestamp()
    {
        int ts = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
        return ts.ToString();
    }

    #endregion

    #region Sign In / Register

    /// <summary>
    /// Sign-up coroutine. It signs psuuid, gcuuid, fbui, fbat, email and nickname, in that order
    /// and without the session UUID, then waits on the nested POST to user/signup before finishing.
    /// It passes no noInternet callback, so a failed request hands its error text to
    /// responseCallback.
    /// </summary>
    IEnumerator RequestNewUUID(string psuuid, string gcuuid, string fbui, string fbat, string email, string nickname, Action<string> responseCallback)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = psuuid + gcuuid + fbui + fbat + email + nickname;

        // Signature input is api key, timestamp, field values, secret key. For SetNickname with
        // session "S" and nickname "N" it is _apiKey + ts + "SN" + _secretKey; changing the order
        // or the set of concatenated values changes the hash.
        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("psuuid", psuuid));
        reqParameters.Add(new ReqParams("gcuuid", gcuuid));
        reqParameters.Add(new ReqParams("fbui", fbui));
        reqParameters.Add(new ReqParams("fbat", fbat));
        reqParameters.Add(new ReqParams("email", email));
        reqParameters.Add(new ReqParams("nickname", nickname));
        // The signature is computed before the list is built, so where it sits among the fields
        // only changes field order, not its value.
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        yield return StartCoroutine(PostRequest("user/signup", reqParameters, responseCallback));
    }


	/// <summary>
	/// Starts the maintenance fetch and returns at once; the callback runs later from the coroutine
	/// on Unity's main thread.
	/// </summary>
	public void GetMaintenanceInfo(Action<string> response)
	{
		StartCoroutine(GetMaintenanceResponse(response));
	}

	/// <summary>
	/// With a non-empty uuid, it takes that as the session and calls responseOK(true) before
	/// returning, with no request made. Otherwise it signs up and calls responseOK later: true only
	/// when the reply parses with Success 1, and false otherwise with the session cleared. The uuid
	/// argument itself is never sent.
	/// </summary>
	public void GetNewUUIDIfNotInPersistent(string uuid, string psuuid, string gcuuid, string fbui, string fbat, string email, string nickname, Action<bool> responseOK)
	{
        if (string.IsNullOrEmpty(uuid))
        {
            //we have not generated a uuid already in the past
            StartCoroutine(RequestNewUUID(psuuid, gcuuid, fbui, fbat, email, nickname, delegate (string parameterResponse)
            {
                //the response was not null
                if (!string.IsNullOrEmpty(parameterResponse))
                {
                    SessionData parsedResponse;
                    // A failed request also arrives here, as WWW error text that is not JSON.
                    // JsonUtility throws ArgumentException for it, and catching that turns it into
                    // a false result instead of an exception inside the coroutine.
                    try { parsedResponse = JsonUtility.FromJson<SessionData>(parameterResponse); }
                    catch (ArgumentException) { parsedResponse = null; }

                    // Requires both a parsed object and Success exactly 1; 0 or any other number
                    // fails.
                    if (parsedResponse != null && parsedResponse.Success == 1)
                    {
                        //set the locally accessible uuid
                        _session_uuid = parsedResponse.Session_UUID;
                        responseOK(true);
                    }
                    else
                    {
                        // Cleared so a failed sign-up does not leave an earlier session in place.
                        _session_uuid = string.Empty;
                        responseOK(false);
                    }
                }
                else
                {
                    // An empty reply body is also a failure.
                    _session_uuid = string.Empty;
                    responseOK(false);
                }
            }));

        }
        else
        {
            //we already had a uuid stored
            _session_uuid = uuid;
            // Called synchronously, before this method returns, unlike the sign-up path where it
            // runs when the request completes.
            responseOK(true);
        }
	}
    #endregion

    #region User

    /// <summary>
    /// Signed GET of "user" whose signature covers only the session UUID. The reply text goes to
    /// userResponseCallback unparsed.
    /// </summary>
    public void GetUser(Action<string> userResponseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp


        //add all params here
        string paramsTogether = _session_uuid;

        // Signature input here is _apiKey + ts + session + _secretKey.
        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(GetRequest("user", reqParameters, userResponseCallback, noInternet));

    }

    /// <summary>
    /// POST to user/login. The signature covers psuuid + gcuuid + fbui; the current session UUID is
    /// sent as a field but is not part of the hash.
    /// </summary>
    public void Login(string psuuid, string gcuuid, string fbui, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = psuuid + gcuuid + fbui;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("psuuid", psuuid));
        reqParameters.Add(new ReqParams("gcuuid", gcuuid));
        reqParameters.Add(new ReqParams("fbui", fbui));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("user/login", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// Sends uuid as psuuid when type is 1 and as gcuuid for any other type. The signature is
    /// session + uuid either way, so the field name chosen does not change the hash.
    /// </summary>
    public void LinkAccount(int type, string uuid, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        if(type == 1)
        {
            reqParameters.Add(new ReqParams("psuuid", uuid));
        }
        else
        {
            reqParameters.Add(new ReqParams("gcuuid", uuid));
        }
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("user/linkaccount", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// Facebook overload posting to the same endpoint as the int overload; the server sees which
    /// fields are present. It signs session, access token, user id, email and nickname in that
    /// order.
    /// </summary>
    public void LinkAccount(string fbAccessToken, string fbUserId, string email, string nickname, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + fbAccessToken + fbUserId + email + nickname;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("fbat", fbAccessToken));
        reqParameters.Add(new ReqParams("fbui", fbUserId));
        reqParameters.Add(new ReqParams("email", email));
        reqParameters.Add(new ReqParams("nickname", nickname));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("user/linkaccount", reqParameters, responseCallback, noInternet));
    }

    /// <summary>
    /// Type 1 sends ps, type 2 sends gc, and anything else sends fb, each with the value "1". The
    /// signature always appends "1" after the session to match that value, so the chosen service is
    /// not part of the hash.
    /// </summary>
    public void UnlinkAccount(int type, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + "1";

        // Signature input is _apiKey + ts + session + "1" + _secretKey for all three services.
        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        if(type == 1) reqParameters.Add(new ReqParams("ps", "1"));
        else if(type == 2) reqParameters.Add(new ReqParams("gc", "1"));
        else reqParameters.Add(new ReqParams("fb", "1"));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("user/unlinkaccount", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// POST to user/nickname, signing session + nickname.
    /// </summary>
    public void SetNickname(string nickname, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + nickname;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("nickname", nickname));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("user/nickname", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// The signature covers only the session. The four onboarding values are sent as decimal
    /// strings after the signature field and are not part of the hash.
    /// </summary>
    public void SetOnboardingData(int tutorial, int tutorialPhase, int collection, int store, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        reqParameters.Add(new ReqParams("tutorial", tutorial.ToString()));
        reqParameters.Add(new ReqParams("tutorialphase", tutorialPhase.ToString()));
        reqParameters.Add(new ReqParams("collection", collection.ToString()));
        reqParameters.Add(new ReqParams("store", store.ToString()));
        // start the request
        StartCoroutine(PostRequest("user/onboarding", reqParameters, responseCallback, noInternet));

    }
    /// <summary>
    /// POST to user/refer, signing session + referer.
    /// </summary>
    public void ReferUser(string referer, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + referer;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("referer", referer));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("user/refer", reqParameters, responseCallback, noInternet));
    }

    /// <summary>
    /// Signed GET whose fbids value goes both into the hash after the session and, as one string,
    /// into the query string.
    /// </summary>
    public void FacebookFriends(string fbids, Action<string> userResponseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp


        //add all params here
        string paramsTogether = _session_uuid + fbids;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("fbids", fbids));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(GetRequest("user/fbfriends", reqParameters, userResponseCallback, noInternet));
    }

    /// <summary>
    /// Signed GET of user/profile. The requested profile is sent as static_uuid and hashed after
    /// the session.
    /// </summary>
    public void GetProfile(string profile_static_uuid, Action<string> userResponseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp


        //add all params here
        string paramsTogether = _session_uuid + profile_static_uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("static_uuid", profile_static_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(GetRequest("user/profile", reqParameters, userResponseCallback, noInternet));
    }

    /// <summary>
    /// POST to games/exit, signing session + room; room is added after the signature field, which
    /// does not affect the hash.
    /// </summary>
    public void ExitOnlineGame(string room, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + room;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        reqParameters.Add(new ReqParams("room", room));
        // start the request
        StartCoroutine(PostRequest("games/exit", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// Posts to games/new with only a deck, which is not signed. The NewGameOnline overloads post
    /// to the same endpoint and add room, or room and ia.
    /// </summary>
    public void NewGame(int deckId, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        reqParameters.Add(new ReqParams("deck", deckId.ToString()));
        // start the request
        StartCoroutine(PostRequest("games/new", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// Adds room to the games/new request and signs session + room; deck is sent but not hashed.
    /// </summary>
    public void NewGameOnline(string room, int deckId, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + room;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        reqParameters.Add(new ReqParams("room", room));
        reqParameters.Add(new ReqParams("deck", deckId.ToString()));
        // start the request
        StartCoroutine(PostRequest("games/new", reqParameters, responseCallback, noInternet));
    }

    /// <summary>
    /// Like the previous overload but also sends ia as a decimal string. The signature is still
    /// session + room only.
    /// </summary>
    public void NewGameOnline(string room, int deckId, int ia, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + room;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        reqParameters.Add(new ReqParams("room", room));
        reqParameters.Add(new ReqParams("ia", ia.ToString()));
        reqParameters.Add(new ReqParams("deck", deckId.ToString()));
        // start the request
        StartCoroutine(PostRequest("games/new", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// Signs session + game + card, with the int printed in decimal: session "S", game 42, card "C"
    /// hash as "S42C". The ia, round and score fields are sent but not hashed.
    /// </summary>
    public void UpdateGame(int game, string card, int ia, string round1, string round2, string round3, string score, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + game + card;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("game", game.ToString()));
        reqParameters.Add(new ReqParams("card", card));
        reqParameters.Add(new ReqParams("ia", ia.ToString()));
        reqParameters.Add(new ReqParams("round1", round1));
        reqParameters.Add(new ReqParams("round2", round2));
        reqParameters.Add(new ReqParams("round3", round3));
        reqParameters.Add(new ReqParams("score", score));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("games/update", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// Signs session, game, the three rounds and score in that order; wbd is sent as a decimal
    /// string and not hashed.
    /// </summary>
    public void FinishGame(int game, string round1, string round2, string round3, string score, int wbd, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + game + round1 + round2 + round3 + score;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("game", game.ToString()));
        reqParameters.Add(new ReqParams("round1", round1));
        reqParameters.Add(new ReqParams("round2", round2));
        reqParameters.Add(new ReqParams("round3", round3));
        reqParameters.Add(new ReqParams("score", score));
        reqParameters.Add(new ReqParams("wbd", wbd.ToString()));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("games/finish", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// POST to decks/update signing session + deck + cards. Deck 5 with cards "X" contributes "5X"
    /// after the session.
    /// </summary>
    public void UpdateDeck(int deck, string cards, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + deck + cards;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("deck", deck.ToString()));
        reqParameters.Add(new ReqParams("cards", cards));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("decks/update", reqParameters, responseCallback, noInternet));
    }

    /// <summary>
    /// POST to decks/delete, signing session + deck number.
    /// </summary>
    public void DeleteDeck(int deck, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + deck;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("deck", deck.ToString()));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("decks/delete", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// Signs session + faction + cards; the deck name is sent but not hashed.
    /// </summary>
    public void NewDeck(int faction, string name, string cards, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + faction + cards;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("faction", faction.ToString()));
        reqParameters.Add(new ReqParams("name", name));
        reqParameters.Add(new ReqParams("cards", cards));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("decks/new", reqParameters, responseCallback, noInternet));
    }

    /// <summary>
    /// Signed GET of rankings/top that covers only the session.
    /// </summary>
    public void RankingTop(Action<string> userResponseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(GetRequest("rankings/top", reqParameters, userResponseCallback, noInternet));
    }

    /// <summary>
    /// Minimal reply shape where only Success is read; it starts at 0, so a missing key reads as
    /// failure.
    /// </summary>
    public class ResponseServer
    {
        public int Success;
        public ResponseServer() { Success = 0; }
    }

    /// <summary>
    /// Reply shape with a Card string next to Success, both starting empty or zero.
    /// </summary>
    public class ResponseCardActionServer
    {
        public int Success; public string Card = string.Empty;
        public ResponseCardActionServer() { Success = 0; }
    }

    /// <summary>
    /// Reply shape with a Dust count next to Success.
    /// </summary>
    public class ResponseMeltAllServer
    {
        public int Success; public int Dust;
        public ResponseMeltAllServer() { Success = 0; }
    }

    /// <summary>
    /// One entry of the ranks list, filled by name from the JSON.
    /// </summary>
    [Serializable]
    public class RankItem
    {
        public int Id; public int MinTrophies; public int GoldVictory;
    }

    [Serializable]
    public class RanksList
    {
        public List<RankItem> Ranks = new List<RankItem>();
    }

    /// <summary>
    /// Player summary used in friend lists and rankings; LastGames holds GamesStatus entries.
    /// </summary>
    [Serializable]
    public class UserItem
    {
        public int Trophies; public int RankId; public int GamesPlayedOnline; public int GamesWonOnline;
        public string Session_UUID = string.Empty; public string Static_UUID = string.Empty; public string Nickname = string.Empty; public string CardAvatar = string.Empty; public string FacebookUserId = string.Empty;
        public string RankName = string.Empty;
        public List<GamesStatus> LastGames = new List<GamesStatus>();
    }

    [Serializable]
    public class GamesStatus
    {
        public int Id;
        public string User1 = string.Empty; public string User2 = string.Empty;
        public int User1Trophies; public int User2Trophies;
        public int Finished; public int User1Rounds; public int User2Rounds;
        public int User1Round1; public int User1Round2; public int User1Round3;
        public int User2Round1; public int User2Round2; public int User2Round3;
    }

    /// <summary>
    /// Wrapper so JsonUtility can read a JSON object whose FacebookFriends key holds the array,
    /// since it cannot read a bare top-level array.
    /// </summary>
    [Serializable]
    public class UserList
    {
        public List<UserItem> FacebookFriends = new List<UserItem>();
    }

    [Serializable]
    public class StorePackageItem
    {
        public int PackType;
        public int Id; public int PacksIncluded; public int Promo; public int PaidWithGold; public int GoldRequired;
        public string Name = string.Empty; public string PackageId = string.Empty;
    }
    /// <summary>
    /// Groups StorePackageItem entries under one PackType value.
    /// </summary>
    [Serializable]
    public class StorePackagesList
    {
        public int PackType;
        public List<StorePackageItem> Packages = new List<StorePackageItem>();
    }
    /// <summary>
    /// Top-level wrapper holding every group in StorePackagesAvailable.
    /// </summary>
    [Serializable]
    public class StorePackages
    {
        public List<StorePackagesList> StorePackagesAvailable = new List<StorePackagesList>();
    }

    public class UpdateDeckResponse
    {
        public int Success;
        public List<obsaren.API.CardDataServer> Cards = new List<obsaren.API.CardDataServer>();
    }

    [Serializable]
    public class NewDeckResponse
    {
        public int Success;
        public obsaren.API.DeckDataServer Deck = new obsaren.API.DeckDataServer();
    }

    [Serializable]
    public class GetPackCardsResponse
    {
        public int Success; 
        public List<obsaren.API.CardDataServer> Cards = new List<obsaren.API.CardDataServer>();
    }

    [Serializable]
    public class GetPendingPacksResponse
    {
        public int PackType;
        public List<obsaren.API.PendingPackData> Packs = new List<obsaren.API.PendingPackData>();
    }
    /// <summary>
    /// Holds pending packs grouped by PackType in PendingPacks2, with Success alongside.
    /// </summary>
    public class GetPendingPacksUser
    {
        public int Success;
        public List<GetPendingPacksResponse> PendingPacks2 = new List<GetPendingPacksResponse>();
    }

    /// <summary>
    /// Extended profile shape, with six top-played card slots and LastOnlineGames next to the
    /// fields shared with UserItem.
    /// </summary>
    [Serializable]
    public class UserProfileItem
    {
        public int Trophies; public int RankId; public int GamesPlayedOnline; public int GamesWonOnline; public int TopPlayedFactionId; public string TopPlayedCard1; public string TopPlayedCard2; public string TopPlayedCard3; public string TopPlayedCard4; public string TopPlayedCard5; public string TopPlayedCard6; public int CollectionSize; public int MissionsFinished; public int GamesPlayedIA; public int GamesWonIA;
        public string Session_UUID = string.Empty; public string Static_UUID = string.Empty; public string Nickname = string.Empty; public string CardAvatar = string.Empty; public string FacebookUserId = string.Empty;
        public string RankName = string.Empty; public string TopPlayedFaction = string.Empty;
        public string SignupDate = string.Empty;
        public List<GamesStatus> LastOnlineGames = new List<GamesStatus>();
    }

    /// <summary>
    /// Wrapper whose Ranking key holds the ranked UserItem array.
    /// </summary>
    [Serializable]
    public class RankingList
    {
        public List<UserItem> Ranking = new List<UserItem>();
    }

    /// <summary>
    /// Wrapper whose News key holds the NewsItem array.
    /// </summary>
    [Serializable]
    public class NewsList
    {
        public List<NewsItem> News = new List<NewsItem>();
    }

    [Serializable]
    public class NewsItem
    {
        public int Id; public int Content;
        public string Name = string.Empty; public string Date = string.Empty;
    }

    /// <summary>
    /// Online status shape: player count, estimated wait in seconds and a GamesStatus list.
    /// </summary>
    [Serializable]
    public class OnlineStatusResponse
    {
        public int Success;
        public int OnlinePlayers;
        public int EstimatedWaitingSeconds;
        public List<GamesStatus> Games = new List<GamesStatus>();
    }


    /// <summary>
    /// New-game reply shape; JsonUtility matches fields by exact name, so these names must stay
    /// spelled as they are to keep being filled.
    /// </summary>
    [Serializable]
    public class NewGameResponse
    {
        public int Success; public int Id; public int FactionlIdRival; 
        public int UserRivalTrophies;
        public int UserRivalRank; public int OutcomeTrophiesWinning; public int OutcomeTrophiesLoosing; public int OutcomeGoldWinning;
        public List<obsaren.API.CardDataServer> CardsLocal = new List<obsaren.API.CardDataServer>(); public string HeroLocal = string.Empty; public List<string> CardsLocalShuffled = new List<string>();
        public string FactionRival = string.Empty; public List<obsaren.API.CardDataServer> CardsRival = new List<obsaren.API.CardDataServer>(); public string HeroRival = string.Empty; public List<string> CardsRivalShuffled = new List<string>();
        public List<int> RandomNumbers = new List<int>();public RewardsGame RewardsGame = new RewardsGame();
        public string UserRivalNickname = string.Empty; public string UserRivalCardAvatar = string.Empty;
    }

    /// <summary>
    /// Rewards attached to a new game: gold, pack count and a list of cards.
    /// </summary>
    [Serializable]
    public class RewardsGame
    {
        public int Gold; public int Packs;
        public List<obsaren.API.CardDataServer> Cards = new List<obsaren.API.CardDataServer>();
    }

    [Serializable]
    public class ResponseUpdateGame
    {
        public int Success; public int Id;
    }

    /// <summary>
    /// Signed GET of "packs" that hashes session + pack. It takes no noInternet callback, so a
    /// failed request reaches responseCallback as error text.
    /// </summary>
    public void GetPackCards(int pack, Action<string> responseCallback)
    {
        String ts = unixTimestamp(); // unix timestamp

        string paramsTogether = _session_uuid + pack;
        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("pack", pack.ToString()));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(GetRequest("packs", reqParameters, responseCallback));
    }

    /// <summary>
    /// POST to packs/open with the same signature as GetPackCards. Failures also arrive as error
    /// text in responseCallback.
    /// </summary>
    public void SetPackOpened(int pack, Action<string> responseCallback)
    {
        String ts = unixTimestamp(); // unix timestamp

        string paramsTogether = _session_uuid + pack;
        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("pack", pack.ToString()));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("packs/open", reqParameters, responseCallback));
    }

    /// <summary>
    /// POST to missions/getreward, signing session + mission number.
    /// </summary>
    public void GetMissionRewards(int mission, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + mission;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("mission", mission.ToString()));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("missions/getreward", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// POST to missions/animationdone whose signature covers only the session.
    /// </summary>
    public void SetNewMissionAnimationDone(Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("missions/animationdone", reqParameters, responseCallback, noInternet));
    }


    /// <summary>
    /// Signed GET of store/packages that covers only the session.
    /// </summary>
    public void GetStorePackages(Action<string> userResponseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        string paramsTogether = _session_uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(GetRequest("store/packages", reqParameters, userResponseCallback, noInternet));

    }

    /// <summary>
    /// Signs session + store + token + package in that order, so package 7 adds "7" after the
    /// token. The signature field comes before the purchase fields in the form, which does not
    /// change the hash.
    /// </summary>
    public void StorePurchase(string store, string token, int package, Action<string> responseCallback, Action<bool> noInternet = null)
    {

        String ts = unixTimestamp(); // unix timestamp

        string paramsTogether = _session_uuid + store + token + package;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        reqParameters.Add(new ReqParams("store", store));
        reqParameters.Add(new ReqParams("token", token));
        reqParameters.Add(new ReqParams("package", package.ToString()));
        // start the request
        StartCoroutine(PostRequest("store/purchase", reqParameters, responseCallback, noInternet));

    }

    /// <summary>
    /// Sends only api_key: no timestamp, session or signature. That makes it usable before any
    /// session exists.
    /// </summary>
    public void CheckApiVersion(Action<string> userResponseCallback, Action<bool> noInternet = null)
    {
        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        // start the request
        StartCoroutine(GetRequest("config/checkapiversion", reqParameters, userResponseCallback, noInternet));
    }

    /// <summary>
    /// Signed GET of config/ranks that covers only the session.
    /// </summary>
    public void GetRanks(Action<string> userResponseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(GetRequest("config/ranks", reqParameters, userResponseCallback, noInternet));
    }

    /// <summary>
    /// Signed GET of config/news that covers only the session.
    /// </summary>
    public void GetNews(Action<string> userResponseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(GetRequest("config/news", reqParameters, userResponseCallback, noInternet));
    }

    /// <summary>
    /// Signed GET of games/onlinestatus with no noInternet callback, so errors arrive as text in
    /// responseCallback.
    /// </summary>
    public void GetOnlineStatus(Action<string> responseCallback)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(GetRequest("games/onlinestatus", reqParameters, responseCallback));
    }

    /// <summary>
    /// Signed GET of config/cards that covers only the session.
    /// </summary>
    public void GetCards(Action<string> userResponseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(GetRequest("config/cards", reqParameters, userResponseCallback, noInternet));
    }

    /// <summary>
    /// POST to collection/setnewcardviewed, signing session + card.
    /// </summary>
    public void SetNewCardViewed(string card, Action<string> userResponseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + card;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("card", card));  
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("collection/setnewcardviewed", reqParameters, userResponseCallback, noInternet));
    }
    /// <summary>
    /// Posts to the same collection/craftcard endpoint as CreateCard but sends no create field. Its
    /// signature appends "0" after session + card, where CreateCard appends "1".
    /// </summary>
    public void BreakCard(string card, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + card + "0";

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("card", card));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("collection/craftcard", reqParameters, responseCallback, noInternet));
    }
    /// <summary>
    /// Posts to collection/craftcard with create set to "1". The signature input session + card +
    /// "1" mirrors that value.
    /// </summary>
    public void CreateCard(string card, Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid + card + "1";

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));
        reqParameters.Add(new ReqParams("card", card));
        reqParameters.Add(new ReqParams("create", "1"));
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("collection/craftcard", reqParameters, responseCallback, noInternet));
    }


    /// <summary>
    /// POST to collection/craftall whose signature covers only the session; it sends no card, so it
    /// acts on the collection as a whole.
    /// </summary>
    public void MeltAll(Action<string> responseCallback, Action<bool> noInternet = null)
    {
        String ts = unixTimestamp(); // unix timestamp

        //add all params here
        string paramsTogether = _session_uuid;

        string signature = CalculateSHA1(_apiKey + ts + paramsTogether + _secretKey, _enc);

        List<ReqParams> reqParameters = new List<ReqParams>();
        reqParameters.Add(new ReqParams("api_key", _apiKey)); // add at least the API key
        reqParameters.Add(new ReqParams("ts", ts));
        reqParameters.Add(new ReqParams("session_uuid", _session_uuid));       
        reqParameters.Add(new ReqParams("signature", signature));
        // start the request
        StartCoroutine(PostRequest("collection/craftall", reqParameters, responseCallback, noInternet));
    }
    #endregion
}
