/*
 * Reads the batch library's runtime settings from the App.config beside the executable, and reads
 * the tenant API row from the Sqlite database that config points to. Every getter opens the config
 * file again through GetConfig, so a value saved by WriteAppSetting is seen on the next read.
 * SqliteDBPath depends on the SharedDB flag, and TenantApiSettings depends on SqliteDBPath, so the
 * flag decides which database file every reader here opens.
 */
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Sqlite;
using System;
using System.Configuration;
using System.Security.Principal;

namespace ELDALIA.CYTARIX.Batch.Library
{
    public static class AppSettings
    {
        public static CytarixApiSettings TenantApiSettings
        {
            get
            {
                // Opens its own connection for each read and returns the row whose ID is 1; the
                // using block disposes the connection once that row is read.
                using (Database db = new Database(SqliteDBPath))
                {
                    var query = $"SELECT * FROM CytarixApiSettings WHERE ID=1";
                    return db.ExecuteQuerySingleResult<CytarixApiSettings>(query);
                }
            }
        }
        public static string CarrierCodeColumnName
        { get { return getAppSettingStringValue("CarrierCodeColumnName"); } }

        public static string SqliteDBPath
        {
            get
            {
                // With SharedDB false the database sits under the executable folder, e.g. a base
                // of C:\App\ gives C:\App\Sqlite\CytarixBatchDB.sqlite; otherwise the SharedDBPath
                // setting is used exactly as written.
                if(SharedDB is false)
                    return getBaseDirectory() + "Sqlite\\CytarixBatchDB.sqlite";

                return getAppSettingStringValue("SharedDBPath");
            }
        }

        public static bool SharedDB
        {
            get
            {
                // Value cannot fail here, because the helper always returns a non-null result; a
                // flag that is not true or false reads as false.
                return getAppSettingBoolValue("SharedDB").Value;
            }
        }

        public static String BaseDirectory
        {
            get
            {
                return getBaseDirectory();
            }
        }

        public static string WindowsUserName
            { get { return GetWindowsIdentityName(); } }

        public static int MaximumConsecutiveRequestFails
        { get { return getAppSettingIntValue("MaximumConsecutiveRequestFails").Value; } }

        public static bool CreatePlaceholder
        { get { return getAppSettingBoolValue("CreatePlaceholder").Value; } }

        /// <summary>
        /// Maps the App.config in the base directory explicitly, so reads and writes here use that
        /// file whatever config the host process loaded.
        /// </summary>
        static Configuration GetConfig()
        {
            string exeConfigPath = (getBaseDirectory() + "\\App.config");
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = exeConfigPath;            
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        public static void WriteAppSetting(string keyName, string keyValue)
        {
            Configuration config = GetConfig();
            // Only an existing key can be changed: for a key missing from the file the indexer
            // yields null, and this line throws before anything is saved.
            config.AppSettings.Settings[keyName].Value = keyValue;
            config.Save(ConfigurationSaveMode.Modified);
            // Reloads appSettings for code that reads through ConfigurationManager; the getters in
            // this class already reopen the file.
            ConfigurationManager.RefreshSection("appSettings");
        }

        private static string getAppSettingStringValue(string keyName)
        {
            Configuration config = GetConfig();
            return config.AppSettings.Settings[keyName].Value;
        }
        private static int? getAppSettingIntValue(string keyName)
        {
            Configuration config = GetConfig();
            var configurationValue = config.AppSettings.Settings[keyName].Value;
            // TryParse leaves 0 when the text is not an integer, so such a value comes back as 0
            // and never as null.
            _ = int.TryParse(configurationValue, out int parsedValue);
            return parsedValue;
        }
        private static bool? getAppSettingBoolValue(string keyName)
        {
            Configuration config = GetConfig();
            var configurationValue = config.AppSettings.Settings[keyName].Value;
            // The same pattern as the int helper: text that is not a boolean comes back as false.
            _ = bool.TryParse(configurationValue, out bool parsedValue);
            return parsedValue;
        }

        private static string getBaseDirectory()
        {
            // Falls back to an empty string, so every path built from it becomes relative to the
            // current directory.
            return AppContext.BaseDirectory ?? "";
        }

        private static string GetWindowsIdentityName()
        {
            return WindowsIdentity.GetCurrent().Name;
        }
    }
}
