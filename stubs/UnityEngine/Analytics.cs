// Stand-in for Unity Analytics (UnityEngine.Analytics: Analytics, AnalyticsEvent) and Remote Settings
// (UnityEngine.RemoteSettings). Events are written to the log as one line each; nothing is sent.
// There is no remote-settings server, so no keys are held and every read returns its default.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform,
    }

    public enum ShareType { None, TextOnly, Image, Video }
    public enum SocialNetwork { None, Facebook, Twitter, Instagram, GooglePlus, Pinterest, WeChat, SinaWeibo, TencentWeibo, QQ, Zhihu, VK, OK_ru }
    public enum StoreType { Soft, Premium }
    public enum AcquisitionType { Soft, Premium }

    public static class Analytics
    {
        /// <summary>The last 1000 events logged, oldest first (name and parameters), for tests to read.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, null);

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            if (events.Count > 1000) events.RemoveAt(0);
            string data = eventData == null || eventData.Count == 0 ? ""
                : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}";
            Debug.Log("Analytics: " + customEventName + data);
            return AnalyticsResult.Ok;
        }
    }

    /// <summary>The standard events, each logged as a custom event with its parameters.</summary>
    public static class AnalyticsEvent
    {
        static AnalyticsResult Send(string name, IDictionary<string, object> eventData, params (string key, object value)[] values)
        {
            var data = new Dictionary<string, object>();
            foreach (var (key, value) in values) if (value != null) data[key] = value;
            if (eventData != null) foreach (var p in eventData) data[p.Key] = p.Value;
            return Analytics.CustomEvent(name, data);
        }

        public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null) => Send(eventName, eventData);
        public static AnalyticsResult LevelStart(int levelIndex, IDictionary<string, object> eventData = null) => Send("level_start", eventData, ("level_index", levelIndex));
        public static AnalyticsResult LevelComplete(int levelIndex, IDictionary<string, object> eventData = null) => Send("level_complete", eventData, ("level_index", levelIndex));
        public static AnalyticsResult LevelFail(int levelIndex, IDictionary<string, object> eventData = null) => Send("level_fail", eventData, ("level_index", levelIndex));
        public static AnalyticsResult LevelUp(int newLevelIndex, IDictionary<string, object> eventData = null) => Send("level_up", eventData, ("new_level_index", newLevelIndex));
        public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null) => Send("tutorial_start", eventData, ("tutorial_id", tutorialId));
        public static AnalyticsResult TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null) => Send("tutorial_complete", eventData, ("tutorial_id", tutorialId));
        public static AnalyticsResult StoreOpened(StoreType storeType, IDictionary<string, object> eventData = null) => Send("store_opened", eventData, ("type", storeType));
        public static AnalyticsResult SocialShare(ShareType shareType, SocialNetwork socialNetwork, string senderId = null, string recipientId = null, IDictionary<string, object> eventData = null)
            => Send("social_share", eventData, ("share_type", shareType), ("social_network", socialNetwork), ("sender_id", senderId), ("recipient_id", recipientId));
        public static AnalyticsResult ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount, string itemId, IDictionary<string, object> eventData = null)
            => Send("item_acquired", eventData, ("currency_type", currencyType), ("transaction_context", transactionContext), ("amount", amount), ("item_id", itemId));
        public static AnalyticsResult IAPTransaction(string transactionContext, float price, string itemId, IDictionary<string, object> eventData = null)
            => Send("iap_transaction", eventData, ("transaction_context", transactionContext), ("price", price), ("item_id", itemId));
    }
}

namespace UnityEngine
{
    /// <summary>Remote Settings with no server: no keys, so every read returns the default it is given.</summary>
    public static class RemoteSettings
    {
        public static int GetCount() => 0;
        public static int GetInt(string key, int defaultValue = 0) => defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => defaultValue;
        public static bool GetBool(string key, bool defaultValue = false) => defaultValue;
        public static string GetString(string key, string defaultValue = "") => defaultValue;
    }
}
