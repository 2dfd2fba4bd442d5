// Stand-in for the analytics SDKs (GameAnalyticsSDK, Amplitude, AppsFlyer): each call is printed as one Debug line; nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal static class AnalyticsRecord
{
    internal static void Add(string call)
    {
        Debug.Log("[Analytics] " + call);
    }

    internal static string Text<TValue>(IEnumerable<KeyValuePair<string, TValue>> values)
    {
        return values == null ? "{}" : "{" + string.Join(", ", values.Select(kv => kv.Key + "=" + kv.Value)) + "}";
    }
}

namespace GameAnalyticsSDK
{
    /// <summary>
    /// The SDK's enum also has Undefined = 0, which is missing here.
    /// </summary>
    public enum GAResourceFlowType { Source = 1, Sink = 2 }

    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName) { AnalyticsRecord.Add("GameAnalytics.NewDesignEvent " + eventName); }
        public static void NewDesignEvent(string eventName, float eventValue) { AnalyticsRecord.Add("GameAnalytics.NewDesignEvent " + eventName + " " + eventValue); }
        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            AnalyticsRecord.Add("GameAnalytics.NewResourceEvent " + flowType + " " + currency + " " + amount + " " + itemType + " " + itemId);
        }
        public static void SetCustomId(string customId) { AnalyticsRecord.Add("GameAnalytics.SetCustomId " + customId); }
    }
}

public class Amplitude
{
    public static Amplitude Instance { get; } = new Amplitude();
    /// <summary>
    /// Nothing reads logging in this stub. In Amplitude's Unity SDK it turns on the SDK's own debug
    /// log.
    /// </summary>
    public bool logging;

    /// <summary>
    /// apiKey is ignored and not even printed here, while Amplitude's init sets up its client with
    /// that key.
    /// </summary>
    public void init(string apiKey) { AnalyticsRecord.Add("Amplitude.init"); }
    public void logEvent(string evt) { AnalyticsRecord.Add("Amplitude.logEvent " + evt); }
    public void logEvent(string evt, IDictionary<string, object> properties) { AnalyticsRecord.Add("Amplitude.logEvent " + evt + " " + AnalyticsRecord.Text(properties)); }
    public void setUserProperty(string property, object value) { AnalyticsRecord.Add("Amplitude.setUserProperty " + property + "=" + value); }
    public void setUserId(string userId) { AnalyticsRecord.Add("Amplitude.setUserId " + userId); }
    public void logRevenue(string productId, int quantity, double price) { AnalyticsRecord.Add("Amplitude.logRevenue " + productId + " " + quantity + " " + price); }
}

public static class AFInAppEvents
{
    public const string PURCHASE = "af_purchase";
    public const string CURRENCY = "af_currency";
    public const string REVENUE = "af_revenue";
    public const string QUANTITY = "af_quantity";
    public const string CONTENT_TYPE = "af_content_type";
    public const string CONTENT_ID = "af_content_id";
}

// loadConversionData only records the call: no conversion data is ever delivered, so nothing writes AFConversionData.txt.
public static class AppsFlyer
{
    public static void init(string devKey) { AnalyticsRecord.Add("AppsFlyer.init"); }
    public static void setIsDebug(bool isDebug) { AnalyticsRecord.Add("AppsFlyer.setIsDebug " + isDebug); }
    public static void setAppID(string appID) { AnalyticsRecord.Add("AppsFlyer.setAppID " + appID); }
    public static void setGCMProjectNumber(string projectNumber) { AnalyticsRecord.Add("AppsFlyer.setGCMProjectNumber"); }
    public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
    {
        AnalyticsRecord.Add("AppsFlyer.loadConversionData " + callbackObject);
    }
    public static void trackEvent(string eventName, string eventValue) { AnalyticsRecord.Add("AppsFlyer.trackEvent " + eventName + " " + eventValue); }
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { AnalyticsRecord.Add("AppsFlyer.trackRichEvent " + eventName + " " + AnalyticsRecord.Text(eventValues)); }
}
