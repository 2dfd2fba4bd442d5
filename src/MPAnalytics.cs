/*
 * Sends game telemetry to Amplitude, AppsFlyer and GameAnalytics through static helpers.
 * startAnalytics configures the first two SDKs. saveUserData pushes the player's cumulative stats
 * from UserDataController as user properties and sets the user id. The sendEvent overloads pass
 * each event to all three services, turning property values into strings where a service needs
 * them. Nothing is stored here: each call forwards what it is given or reads the current user
 * data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using welvalin.util;
using obsaren.API;
using System.Collections;

public static class MPAnalytics{

	public static void startAnalytics () {
		//Initialize Amplitude
		Amplitude amplitude = Amplitude.Instance;
		amplitude.logging = true;
		amplitude.init ("YOUR_AMPLITUDE_API_KEY");
		//Initialize AppsFlyer
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setIsDebug (false);
		AppsFlyer.setAppID ("YOUR_APP_ID");
		// The strings name the receiver object and the success and error methods that conversion
		// data is delivered to.
		AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");		
		AppsFlyer.setGCMProjectNumber ("YOUR_GCM_PROJECT_NUMBER");
	}

	public static void saveUserData () {
		
		
		int gamesWonIA = 0;
		int gamesWonRebelIA = 0;
		int gamesWonThunderIA = 0;
		// Nothing is sent until user data exists.
		if (UserDataController.instance.userData != null)
		{
		    gamesWonIA = UserDataController.instance.userData.gamesWonIA;
			gamesWonRebelIA = 0;
			gamesWonThunderIA = 0;
			// Sums wins per faction, and factions other than these two are ignored. For example,
			// entries Rebel 3, Rebel 2 and Thunder 4 give 5 and 4.
			for (int i = 0; i < UserDataController.instance.userData.gamesFaction.Count; i++) 
			{			
				GamesFactionData game = UserDataController.instance.userData.gamesFaction[i];
				if (game.Faction == "RebelLegion")
				{						
					gamesWonRebelIA += game.GamesWonIA;
				}
				else if(game.Faction == "ThunderGuard")
				{				
					gamesWonThunderIA += game.GamesWonIA;															
				}											
			}			
			Amplitude.Instance.setUserProperty("Games Won", gamesWonIA);
		    Amplitude.Instance.setUserProperty("Games Won Rebel", gamesWonRebelIA);
		    Amplitude.Instance.setUserProperty("Games Won Thunder", gamesWonThunderIA);
		Amplitude.Instance.setUserProperty("Games Played", UserDataController.instance.userData.gamesPlayed);
		Amplitude.Instance.setUserProperty("Games Won (2)", UserDataController.instance.userData.gamesWon);
		Amplitude.Instance.setUserProperty("Games Played (2)", UserDataController.instance.userData.gamesPlayed);
		Amplitude.Instance.setUserProperty("Games Lost (2)", UserDataController.instance.userData.gamesLost);
		// The same staticUUID identifies the player in both GameAnalytics and Amplitude.
		GameAnalytics.SetCustomId(UserDataController.instance.userData.staticUUID);
		Amplitude.Instance.setUserId(UserDataController.instance.userData.staticUUID);
		}
	}

	public static void SendPurchase (string id, int quantity, string currency, decimal price, string type, string content_id, string receipt) {
		
		//LogRevenue 
		Amplitude.Instance.logRevenue( id, quantity, (double)price );
				
		//Send Track
		Dictionary <string, string> parameters = new Dictionary<string, string> ();
		parameters.Add (AFInAppEvents.CURRENCY, "USD");
		parameters.Add (AFInAppEvents.REVENUE, price.ToString());
		parameters.Add (AFInAppEvents.QUANTITY,quantity.ToString());
		parameters.Add (AFInAppEvents.CONTENT_TYPE, type);
		parameters.Add (AFInAppEvents.CONTENT_ID, content_id);
		AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, parameters);

		decimal valueForFirebase = price * 100;
		int valueToSend = decimal.ToInt32( valueForFirebase );

		
	}

	public static void sendEvent(string name)
	{
		Amplitude.Instance.logEvent(name);
		AppsFlyer.trackEvent (name, name);
		GameAnalytics.NewDesignEvent(name);
	}

	public static void sendEvent(string name, IDictionary<string,object> properties)
	{
		// Every property value is turned into a string, so each value must be non-null or ToString
		// throws before anything is sent.
		Dictionary<string, string> result = properties.ToDictionary(x => x.Key, x=> x.Value.ToString());

		foreach (KeyValuePair<string,string> entry in result)
		{
			string nameProperty = entry.Key;
			string valueProperty = entry.Value;
			// GameAnalytics gets one flat design event per property. For example, name "Close_Tip"
			// with {tip: "Tutorial1"} becomes "Close_Tip:tip:Tutorial1".
			string CustomEventName = name + ":" + nameProperty  + ":" + valueProperty;
			GameAnalytics.NewDesignEvent(CustomEventName);
		}
		// Amplitude gets the original object values, and AppsFlyer gets the string copies.
		Amplitude.Instance.logEvent(name, properties);
		AppsFlyer.trackRichEvent(name, result);
	}

	public static void ga_sendEventWithValue(string name, IDictionary<string,object> properties)
	{
		Dictionary<string, string> result = properties.ToDictionary(x => x.Key, x=> x.Value.ToString());
		
		foreach (KeyValuePair<string,string> entry in result)
		{
			string nameProperty = entry.Key;
			float valueProperty = 0;
			// A value that does not parse stays 0. For example, "3.5" sends 3.5 and "abc" sends 0,
			// under the event name "name:key".
			float.TryParse(entry.Value, out valueProperty);
			string CustomEventName = name + ":" + nameProperty;
			GameAnalytics.NewDesignEvent(CustomEventName, valueProperty);
		}
	}

	public static void ga_ResourceFlow(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
	{
		GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId);
	}
}
