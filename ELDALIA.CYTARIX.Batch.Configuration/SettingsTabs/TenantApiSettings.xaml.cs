/*
 * Loads, validates and saves the single tenant API settings row (ID 1) for a WPF settings page.
 * The constructor calls GetSavedData, which builds a fresh TenantApi model, makes it the
 * DataContext of ApiSettings and fills it from SQLite. On save, the URL check runs on a worker
 * thread, then the username and API key rules run. Only when all three pass does SaveApiSettings
 * write the model, storing the outcome in FormResults for ProcessCompleted to show. SettingsExists
 * chooses between UPDATE and INSERT, and each text box edit marks the form dirty with GetSavedData
 * as its callback.
 */
using Microsoft.Win32;
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Sqlite;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ELDALIA.CYTARIX.Batch.Configuration.SettingsTabs
{
    /// <summary>
    /// Interaction logic for TenantApi.xaml
    /// </summary>
    public partial class TenantApiSettings : Page
    {
        /// <summary>
        /// Replaced with a new instance and rebound on every GetSavedData call, so values not yet
        /// saved are dropped on reload.
        /// </summary>
        private Data.Models.TenantApi tenantAPI;

        /// <summary>
        /// Static, so it is set once, on first use of this type, from
        /// Application.Current.MainWindow; the main window must already be set by then. Spinner and
        /// Modal are read from it and shared by every instance of this page.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
        private static CustomControls.ucSpinner Spinner = mainWin.Spinner;
        private static CustomControls.Modal Modal = mainWin.Modal;


        /// <summary>
        /// True when row ID 1 was found on load or has since been inserted; SaveApiSettings uses it
        /// to pick UPDATE over INSERT.
        /// </summary>
        private bool SettingsExists { get; set; }
        private bool LoadingSavedData { get; set; }

        /// <summary>
        /// Outcome of the latest save; while it is null, ProcessCompleted shows no toast.
        /// </summary>
        private FormSubmissionResults FormResults;


        public TenantApiSettings()
        {
            InitializeComponent();
            GetSavedData();
        }

        public void GetSavedData()
        {
            tenantAPI = new Data.Models.TenantApi();

            // Binding happens before the query, so the page shows an empty model if the row is
            // missing or the read fails.
            this.ApiSettings.DataContext = tenantAPI;

            try
            {
                using (var conn = new Database(AppSettings.SqliteDBPath))
                {
                    string sql = "SELECT URL,Username,ApiKey FROM CytarixApiSettings WHERE ID = 1";

                    var savedSettings = conn.ExecuteQuery(sql);
                    // Columns are read by position in SELECT order: 0 URL, 1 Username, 2 ApiKey.
                    if (savedSettings.Rows.Count > 0)
                    {
                        this.SettingsExists = true;
                        // If the stored URL is not absolute, new Uri throws here. The empty catch
                        // below then leaves Username and ApiKey blank, with SettingsExists already
                        // true.
                        this.tenantAPI.Url = new Uri(savedSettings.Rows[0][0].ToString());
                        this.tenantAPI.Username = savedSettings.Rows[0][1].ToString();
                        this.tenantAPI.ApiKey = savedSettings.Rows[0][2].ToString();
                    }
                    else
                    {
                        this.SettingsExists = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private async void btnApiSettingsSave_Click(object sender, RoutedEventArgs e)
        {
            // Read on the UI thread before Task.Run, because WPF controls can't be accessed from
            // the worker thread that runs validateTenantUrl.
            string tenantUrlValue = TenantUrl.Text;

            // The URL check makes network calls and blocks on them, so it runs off the UI thread.
            // The username and API key checks read their TextBoxes directly and run after the
            // await, back on the UI thread.
            ValidationResult ValidTenantUrl = await Task.Run(() => { return validateTenantUrl(tenantUrlValue); });
            ValidationResult ValidUsername = validateUsername();
            ValidationResult ValidApiKey = validateApiKey();

            // Saving happens only when all three validations pass; otherwise each field is marked
            // or cleared on its own below.
            if (ValidTenantUrl.IsValid && ValidUsername.IsValid && ValidApiKey.IsValid)
            {
                //Spinner
                Spinner.Start(() => ProcessCompleted());
                // The second DivideBy argument goes from 1 here, through 2, 3 and 4 in the
                // validators and 5 in SaveApiSettings, to 6 at the end; the first argument stays
                // 6.
                Spinner.ReportProgress("Processing", IntExtensions.DivideBy(6, 1), true);

                // SaveApiSettings catches its own exceptions, so this await yields a result
                // instead of throwing. It writes the tenantAPI model, not the TextBox text.
                FormResults = await Task.Run(() => { return SaveApiSettings(); });

                //clear any error messages
                FormValidation.ClearInvalidControlMessage(TenantUrl);
                FormValidation.ClearInvalidControlMessage(Username);
                FormValidation.ClearInvalidControlMessage(ApiKey);

                //Hide Spinner
                Spinner.ReportProgress("Processing", IntExtensions.DivideBy(6, 6), true);
            }
            else
            {
                if (!ValidTenantUrl.IsValid)
                {
                    //Highlight error field
                    FormValidation.ShowInvalidControlMessage(TenantUrl, ValidTenantUrl.ErrorContent);
                }
                else
                {
                    //clear any error messages
                    FormValidation.ClearInvalidControlMessage(TenantUrl);
                }

                if (!ValidUsername.IsValid)
                {
                    //Highlight error field
                    FormValidation.ShowInvalidControlMessage(Username, ValidUsername.ErrorContent);
                }
                else
                {
                    //clear any error messages
                    FormValidation.ClearInvalidControlMessage(Username);
                }

                if (!ValidApiKey.IsValid)
                {
                    //Highlight error field
                    FormValidation.ShowInvalidControlMessage(ApiKey, ValidApiKey.ErrorContent);
                }
                else
                {
                    //clear any error messages
                    FormValidation.ClearInvalidControlMessage(ApiKey);
                }
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: the format rule, then a well-formed
        /// URI, then a reachable tenant, then API key validity against the tenantAPI model. For
        /// example, an unreachable host returns the status-code message without making the API key
        /// request. The .Result calls wait on the worker thread started by the click handler.
        /// </summary>
        private ValidationResult validateTenantUrl(string TenantUrlText)
        {
            Spinner.ReportProgress("Processing ", IntExtensions.DivideBy(6, 2), true);

            ValidationRules.TenantApiSettings.TenantUrl tenantUrlValidate = new ValidationRules.TenantApiSettings.TenantUrl();
            var ValidTenantUrl = tenantUrlValidate.Validate(TenantUrlText, CultureInfo.CurrentCulture);

            if (ValidTenantUrl.IsValid)
            {
                //Check if TenantUrl is a Valid URI that resolves to a server and not 404
                if (!new Uri(TenantUrlText).IsValid())
                {
                    tenantUrlValidate.ErrorMessage = "Tenant Base URL is not well formed.";
                    // The validator object itself, carrying the new ErrorMessage, becomes the
                    // ErrorContent later passed to ShowInvalidControlMessage.
                    return new ValidationResult(false, tenantUrlValidate);
                }
                else if (!new Uri(TenantUrlText).TenantIsReachableAsync().Result)
                {
                    tenantUrlValidate.ErrorMessage = "Tenant Base URL did not return a successful response (200 Status Code).";
                    return new ValidationResult(false, tenantUrlValidate);
                }
                else if (!new Uri(TenantUrlText).ApiKeyIsValid(tenantAPI).Result)
                {
                    tenantUrlValidate.ErrorMessage = "User's API Key is invalid.";
                    return new ValidationResult(false, tenantUrlValidate);
                }
            }

            // Reached when the format rule fails, or when all three extra checks pass.
            return ValidTenantUrl;
        }
        /// <summary>
        /// Reads Username.Text, so it must be called on the UI thread; validateApiKey has the same
        /// need.
        /// </summary>
        private ValidationResult validateUsername()
        {
            Spinner.ReportProgress("Processing ", IntExtensions.DivideBy(6, 3), true);

            ValidationRules.TenantApiSettings.Username UsernameValidate = new ValidationRules.TenantApiSettings.Username();
            var validUsername = UsernameValidate.Validate(Username.Text, CultureInfo.CurrentCulture);

            return validUsername;
        }
        private ValidationResult validateApiKey()
        {
            Spinner.ReportProgress("Processing ", IntExtensions.DivideBy(6, 4), true);

            ValidationRules.TenantApiSettings.ApiKey ApiKeyValidate = new ValidationRules.TenantApiSettings.ApiKey();
            var validApiKey = ApiKeyValidate.Validate(ApiKey.Text, CultureInfo.CurrentCulture);

            return validApiKey;
        }

        private FormSubmissionResults SaveApiSettings()
        {
            FormSubmissionResults results = new FormSubmissionResults();

            try
            {
                FormSubmissionResult r;

                using (var conn = new Database(AppSettings.SqliteDBPath))
                {
                    // SettingsExists comes from GetSavedData and is set by the first insert, so later
                    // saves in the same visit update row 1 instead of inserting another row.
                    if (SettingsExists)
                    {
                        Spinner.ReportProgress("Processing ", IntExtensions.DivideBy(6, 5), true);

                        string sqlUpdate = "Update CytarixApiSettings SET URL = @URL,Username=@Username,ApiKey=@ApiKey WHERE ID=1";

                        List<SQLiteParameter> updateParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter() { ParameterName = "@URL", DbType = DbType.String, Value = tenantAPI.Url.ToString() },
                            new SQLiteParameter() { ParameterName = "@Username", DbType = DbType.String, Value = tenantAPI.Username },
                            new SQLiteParameter() { ParameterName = "@ApiKey", DbType = DbType.String, Value = tenantAPI.ApiKey },
                        };

                        conn.ExecuteNonQuery(sqlUpdate, updateParams);
                    }
                    else
                    {
                        Spinner.ReportProgress("Processing ", IntExtensions.DivideBy(6, 5), true);

                        // ID is left out, so the database assigns it, while GetSavedData and the
                        // UPDATE both look for the row with ID 1.
                        string sqlInsert = "INSERT INTO CytarixApiSettings (URL,Username,ApiKey) VALUES (@URL,@Username,@ApiKey)";

                        List<SQLiteParameter> insertParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter() { ParameterName = "@URL", DbType = DbType.String, Value = tenantAPI.Url.ToString() },
                            new SQLiteParameter() { ParameterName = "@Username", DbType = DbType.String, Value = tenantAPI.Username },
                            new SQLiteParameter() { ParameterName = "@ApiKey", DbType = DbType.String, Value = tenantAPI.ApiKey },
                        };

                        conn.ExecuteNonQuery(sqlInsert, insertParams);
                        SettingsExists = true;
                    }


                }

                r = new FormSubmissionResult()
                {
                    Message = "Tenant API Settings Successfully Saved"
                };

                results.ResultsType = Library.StaticTypes.ModalType.Success;
                results.Results = new List<FormSubmissionResult>() { r };

                return results;
            }
            catch (Exception e)
            {
                // Any failure, including a null tenantAPI.Url, is turned into an Error result that
                // carries the exception message, which the toaster then shows.
                var r = new FormSubmissionResult()
                {
                    Message = e.Message
                };

                results.ResultsType = Library.StaticTypes.ModalType.Error;
                results.Results = new List<FormSubmissionResult>() { r };

                return results;
            }
        }

        /// <summary>
        /// Passed to Spinner.Start. Shows the last save's results, if there are any, then marks the
        /// settings form clean.
        /// </summary>
        public void ProcessCompleted()
        {
            if (FormResults != null)
            {
                CustomControls.ModalExtensions.ToasterResults(Modal, FormResults);
            }

            //Check the form data to clean any changes
            Settings.SetFormClean();
        }

        /// <summary>
        /// Marks the form dirty only when the text of the TextBox that raised the event differs
        /// from the handling one. It passes GetSavedData as the callback, which reloads the saved
        /// row into a fresh model. Username_TextChanged and ApiKey_TextChanged repeat this for
        /// their own boxes.
        /// </summary>
        private void TenantUrl_TextChanged(object sender, TextChangedEventArgs e)
        {
            var FocusedItem = (TextBox)e.OriginalSource;
            var ControlTarget = (TextBox)e.Source;

            if (FocusedItem.Text != ControlTarget.Text)
            {
                Settings.SetFormDirty(() =>
                {
                    GetSavedData();
                });
            }
        }

        private void Username_TextChanged(object sender, TextChangedEventArgs e)
        {
            var FocusedItem = (TextBox)e.OriginalSource;
            var ControlTarget = (TextBox)e.Source;

            if (FocusedItem.Text != ControlTarget.Text)
            {
                Settings.SetFormDirty(() =>
                {
                    GetSavedData();
                });
            }
        }

        private void ApiKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            var FocusedItem = (TextBox)e.OriginalSource;
            var ControlTarget = (TextBox)e.Source;

            if (FocusedItem.Text != ControlTarget.Text)
            {
                Settings.SetFormDirty(() =>
                {
                    GetSavedData();
                });
            }
        }
    }
}
