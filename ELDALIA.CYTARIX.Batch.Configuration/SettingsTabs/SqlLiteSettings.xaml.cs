/*
 * Chooses between a per-machine SQLite database and a shared one at a configured path, and writes
 * that choice to the app settings. On load, the "single instance" flag is the inverse of
 * AppSettings.SharedDB; in shared mode the file browser shows the configured path, otherwise it
 * shows the first local database file found in a fixed search order. Toggling the checkbox marks
 * the settings form dirty, with a reload of the saved data passed as the callback, and clears the
 * path. Saving validates the path only in shared mode, writes SharedDBPath and SharedDB, then
 * reports through a toaster and marks the form clean on success.
 */
using Microsoft.Win32;
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using SettingsObject = ELDALIA.CYTARIX.Batch.Data.Models.SqliteSettings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using static ELDALIA.CYTARIX.Batch.Library.StaticTypes;

namespace ELDALIA.CYTARIX.Batch.Configuration.SettingsTabs
{
    /// <summary>
    /// Interaction logic for SqlLiteSettings.xaml
    /// </summary>
    public partial class SqlLiteSettings : Page
    {
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        public SqlLiteSettings()
        {
                InitializeComponent();
            // The form is marked clean before loading so that filling the controls starts from an
            // unchanged state.
            Settings.SetFormClean();
            GetSavedData_Sqlite();
        }

        #region Load Configuration
        
        public void GetSavedData_Sqlite()
        {
            // Dropping the DataContext before the new object is assigned at the end makes the
            // bindings pick up a fresh instance.
            SqliteSettings.DataContext = null;
            var configData = new SettingsObject();
            configData.SingleInstance = !AppSettings.SharedDB;
            if (!configData.SingleInstance)
            {
                fileFolderBrowser.SetControlValue(AppSettings.SqliteDBPath, false);
                fileFolderBrowser.IsEnabled = true;
            }
            else
            {
                // Relative path under the user's local and roaming app-data folders where a
                // database file may exist.
                string subFolderInLocalAppData = @"VirtualStore\Program Files (x86)\LorriRa\CYTARIX Batch Processing\Sqlite\CytarixBatchDB.sqlite";
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // Search order is local app data, then roaming app data, then the Sqlite folder
                // under the application's base directory; the first existing file wins. If none
                // exists, the browser keeps whatever value it already had.
                if (File.Exists(System.IO.Path.Combine(localAppData, subFolderInLocalAppData)))
                {
                    fileFolderBrowser.SetControlValue(Path.Combine(localAppData, subFolderInLocalAppData), false);
                }
                else if (File.Exists(System.IO.Path.Combine(appData, subFolderInLocalAppData)))
                {
                    fileFolderBrowser.SetControlValue(Path.Combine(appData, subFolderInLocalAppData), false);
                }
                else if (File.Exists(AppContext.BaseDirectory + $@"Sqlite\CytarixBatchDB.sqlite"))
                {
                    fileFolderBrowser.SetControlValue(AppContext.BaseDirectory + $@"Sqlite\CytarixBatchDB.sqlite", false);
                }
            }
            SqliteSettings.DataContext = configData;
        }
        #endregion

        OpenFileDialog openFileDialog = new OpenFileDialog();
        /// <summary>
        /// Reused across saves; its list is cleared or replaced on every save.
        /// </summary>
        FormSubmissionResults FormResults = new FormSubmissionResults();
        #region UI Events
        private void ckbSingleInstance_Checked(object sender, RoutedEventArgs e)
        {
            // GetSavedData_Sqlite is the callback given to SetFormDirty, so the stored values can
            // be reloaded into the form.
            Settings.SetFormDirty(() => { GetSavedData_Sqlite(); });
            if (ckbSingleInstance.IsChecked.Value)
            {
                // Both branches clear the path, so switching modes never carries the old path
                // over; only checked mode also disables the browser and removes its validation
                // message.
                fileFolderBrowser.SetControlValue(null, false);
                fileFolderBrowser.IsEnabled = false;
                fileFolderBrowser.GetControl().ClearInvalidControlMessage();
            }
            else
            {
                fileFolderBrowser.SetControlValue(null, false);
                fileFolderBrowser.IsEnabled = true;
            }
        }

        private void btnSqliteSave_Click(object sender, RoutedEventArgs e)
        {
            bool isFormGood = true;
            FormResults.Results.Clear();
            // The path is validated only in shared mode; single-instance mode needs no path.
            // IsChecked.Value throws if the checkbox is ever left indeterminate.
            if (!ckbSingleInstance.IsChecked.Value)
            {
                if (!fileFolderBrowser.IsValid(false))
                {
                    isFormGood = false;
                }
            }

            // An invalid form returns without a toaster and without writing any setting.
            if (isFormGood)
            {
                try
                {
                    if (ckbSingleInstance.IsChecked.Value)
                    {
                        // Single-instance mode clears the stored shared path and sets SharedDB to
                        // "False", matching how GetSavedData_Sqlite reads the flag back.
                        fileFolderBrowser.IsEnabled = false;
                        fileFolderBrowser.SetControlValue(string.Empty, false);
                        AppSettings.WriteAppSetting("SharedDBPath", string.Empty);
                        AppSettings.WriteAppSetting("SharedDB", "False");
                    }
                    else
                    {
                        // The path from GetControlValue(true) is stored with SharedDB set to
                        // "True", which makes the next load show this path in the browser.
                        AppSettings.WriteAppSetting("SharedDBPath", fileFolderBrowser.GetControlValue(true));
                        AppSettings.WriteAppSetting("SharedDB", "True");
                    }
                    var result = new FormSubmissionResult { Message = "SQLite Settings Successfully Saved" };
                    FormResults.ResultsType = StaticTypes.ModalType.Success;
                    FormResults.Results = new List<FormSubmissionResult> { result };
                    // Only a successful write clears the dirty state; after an exception the form
                    // stays dirty.
                    Settings.SetFormClean();
                }
                catch (Exception ex)
                {
                    var result = new FormSubmissionResult { Message = ex.Message };
                    FormResults.ResultsType = StaticTypes.ModalType.Error;
                    FormResults.Results = new List<FormSubmissionResult> { result };
                }
                // Shows the success or error result in a toaster once the try or catch block has
                // set it.
                ModalExtensions.ToasterResults(Modal, FormResults);
            }
        }
        #endregion

    }
}
