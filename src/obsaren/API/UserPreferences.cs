/*
 * User settings for music, sound effects and language, stored as JSON through the core save
 * system. Save writes the instance held by UserDataController, not necessarily this one.
 */
namespace obsaren.API
{
    using System;
    using UnityEngine;
    using welvalin.util;
    using welvalin.core;
	using I2.Loc;
	using welvalin;

    [Serializable]
    public class UserPreferences
    {
        #region Public Properties

        // Default data values
        public bool MusicActivated = true;
        public bool FXEffectsActivated = true;

		public string languageSelected = String.Empty;

        #endregion
        #region public methods

        /// <summary>
        /// Method to save changes on UserPreferences
        /// </summary>
        public void Save()
        {
            string serializedData = JsonUtility.ToJson(UserDataController.instance.userPreferences);
            Core.instance.saveLoad.Save(serializedData, GameConstants.SaveUserPreferences);
        } //METHOD

        #endregion

    } //UserPreferences
}
