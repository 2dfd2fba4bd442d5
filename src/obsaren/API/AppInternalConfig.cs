/*
 * Holds app-level flags and the read-news list, stored as JSON through the core save system. Save
 * writes the instance held by UserDataController, so changes made to any other instance are not
 * persisted. IncreaseLosingStreak and Reset save on their own, while the news setters leave saving
 * to the caller.
 */
namespace obsaren.API
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using welvalin.util;
    using welvalin.core;

    [Serializable]
    public class AppInternalConfig
    {
        #region Public Properties

        // Default data values
        public int rankUpdated = 0;
        public int rateAppStatus = 0;
        public string lastRank = "Rank_1";
        public int rankInt = 1;
        public int lastRateApp = 1;
        public int lastImportedNews = 0;
        public int lastReadID = 0;
        public int loadConversionDone = 0;
        public int initialDeckSent = 0;
        public int modalChangeNicknameShown = 0;
        public int storeAlreadyPurchased = 0;
        public int losingStreak = 0;
        public List<ItemNewsMini> UserReadNews = new List<ItemNewsMini>();
        #endregion
        #region public methods
        /// <summary>
        /// Overwrites the entry at pos in place; pos must be an existing index, so with the default
        /// 0 the list must be non-empty.
        /// </summary>
        public void SetItemToReadNewsList(int id, string date, bool unread, int countNews = 0, int totalAbsNews = 0, int pos = 0)
        {
            // Everytime an entry is modified needs to be saved
            UserReadNews[pos].ID = id;
            UserReadNews[pos].Date = date;
            UserReadNews[pos].isUnread = unread;
            UserReadNews[pos].SubNewsCount = countNews;
            UserReadNews[pos].TotalNewsCount = totalAbsNews;
        }
        /// <summary>
        /// Ignores pos and always appends; setting fields after Add still works because the list
        /// holds a reference to the same object.
        /// </summary>
        public void SetItemToReadNewsListNEW(int id, string date, bool unread, int countNews = 0, int totalAbsNews = 0, int pos = 0)
        {
            // Use it ONLY to initialize the entry, Every time it get called, it appends a new entry to the List
            ItemNewsMini newNews = new ItemNewsMini();
            UserReadNews.Add(newNews);
            newNews.ID = id;
            newNews.Date = date;
            newNews.isUnread = unread;
            newNews.SubNewsCount = countNews;
            newNews.TotalNewsCount = totalAbsNews;
        }

        /// <summary>
        /// Marks every entry with the given id as read, not just the first; an unknown id changes
        /// nothing.
        /// </summary>
        public void SetAsRead(int id)
        {
            for (int i = 0; i < UserReadNews.Count; i++)
            {
                if (UserReadNews[i].ID == id)
                {
                    UserReadNews[i].isUnread = false;
                }
            }
        }

        public void IncreaseLosingStreak()
        {
            losingStreak++;
            Save();
        }

        /// <summary>
        /// Method to save changes on appInternalConfig
        /// </summary>
        public void Save()
        {
            string serializedData = JsonUtility.ToJson(UserDataController.instance.appInternalConfig);
            Core.instance.saveLoad.Save(serializedData, GameConstants.SaveAppInternalConfig);
        } //METHOD

        /// <summary>
        /// Restores the scalar defaults and saves, but leaves UserReadNews as it is.
        /// </summary>
        public void Reset()
        {
            lastRank = "Rank_1";
            rankInt = 1;
            rankUpdated = 0;
            rateAppStatus = 0;
            lastRateApp = 1;
            lastImportedNews = 0;
            lastReadID = 0;
            loadConversionDone = 0;
            initialDeckSent = 0;
            modalChangeNicknameShown = 0;
            storeAlreadyPurchased = 0;
            losingStreak = 0;
            Save();
        }

        #endregion

    } //UserPreferences
}
