using System.IO.IsolatedStorage;

namespace zMWebBrowser8
{
    /// <summary>
    /// This class will encapsulate state information about
    /// BugReportEmail using Isolated Storage
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Any new key must also be added to RemoveAll, or clearing settings will leave it behind.
        /// </summary>
        private const string BackgroundSettingKeyName = "BackgroundSetting";
        private const string UserEmailSettingsKeyName = "UserEmailSettings";
        private const string FavoritesBoxSettingsKeyName = "FavoritesSettings";

        private const string BackgroundSettingsDefault = "";
        private const string UserEmailSettingsDefault = "";

        /// <summary>
        /// Returned by the Favorites getter whenever nothing is stored, so callers get this same
        /// object each time rather than a fresh list.
        /// </summary>
        FavoritesList DefaultFavorites;

        IsolatedStorageSettings settings;

        /// <summary>
        /// Constructor that gets the application settings.
        /// </summary>
        public AppSettings()
        {
            // Get the settings for this application.
            settings = IsolatedStorageSettings.ApplicationSettings;

            DefaultFavorites = new FavoritesList(false);
        }

        /// <summary>
        /// Update a setting value for our application. If the setting does not
        /// exist, then add the setting.
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool AddOrUpdateValue(string Key, object value)
        {
            bool valueChanged = false;

            // If the key exists
            if (settings.Contains(Key))
            {
                // If the value has changed
                if (settings[Key] != value)
                {
                    // Store the new value
                    settings[Key] = value;
                    valueChanged = true;
                }
            }
            // Otherwise create the key.
            else
            {
                settings.Add(Key, value);
                valueChanged = true;
            }

            return valueChanged;
        }

        /// <summary>
        /// Get the current value of the setting, or if it is not found, set the 
        /// setting to the default setting.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public T GetValueOrDefault<T>(string Key, T defaultValue)
        {
            T value;

            // If the key exists, retrieve the value.
            if (settings.Contains(Key))
            {
                // The cast throws InvalidCastException if the stored object is not a T, so each
                // key must always be read with the type it was written with.
                value = (T)settings[Key];
            }
            // Otherwise, use the default value.
            else
            {
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Save the settings to IsolatedStorage.
        /// </summary>
        public void Save()
        {
            settings.Save();
        }

        public void Remove(string key)
        {
            settings.Remove(key);
        }

        /// <summary>
        /// Only the three known keys are removed, and nothing is persisted until Save is called.
        /// </summary>
        public void RemoveAll()
        {
            settings.Remove(BackgroundSettingKeyName);
            settings.Remove(UserEmailSettingsKeyName);
            settings.Remove(FavoritesBoxSettingsKeyName);
        }

        public FavoritesList Favorites
        {
            get
            {
                // Reading never stores the default, so the key stays absent until the setter runs.
                return GetValueOrDefault<FavoritesList>(FavoritesBoxSettingsKeyName, DefaultFavorites);
            }
            set
            {
                // Writes to isolated storage only when AddOrUpdateValue reports a change.
                if (AddOrUpdateValue(FavoritesBoxSettingsKeyName, value))
                {
                    Save();
                }
            }
        }

        public string UserEmailSettings
        {
            get
            {
                return GetValueOrDefault<string>(UserEmailSettingsKeyName, UserEmailSettingsDefault);
            }
            set
            {
                if (AddOrUpdateValue(UserEmailSettingsKeyName, value))
                {
                    Save();
                }
            }
        }

        public string BackgroundSetting
        {
            get
            {
                return GetValueOrDefault<string>(BackgroundSettingKeyName, BackgroundSettingsDefault);
            }
            set
            {
                if (AddOrUpdateValue(BackgroundSettingKeyName, value))
                {
                    Save();
                }
            }
        }
    }
}
