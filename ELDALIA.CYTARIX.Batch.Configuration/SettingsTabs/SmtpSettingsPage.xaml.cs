/*
 * Edits and saves SMTP settings stored as a single record with ID 1, and sends a test email on a
 * background task. The record is loaded when the password box's Loaded event fires, copied into
 * the five text boxes, and the text is copied back into the same object on save. Saving first runs
 * formValid, which checks every field with the Required rule and shows or clears a message per
 * field. The test-email controls are enabled after a load or a passing validation and disabled
 * when validation fails. A test send starts the spinner with a callback that reads the task's
 * result once it has been assigned.
 */
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Helpers;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.Configuration.SettingsTabs
{
    /// <summary>
    /// Interaction logic for SmtpSettingsPage.xaml
    /// </summary>
    public partial class SmtpSettingsPage : Page
    {
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        /// <summary>
        /// Replaced by the stored record on load; until then a save would write into this fresh
        /// instance.
        /// </summary>
        private SmtpSettings smtpSettings = new SmtpSettings();

        public SmtpSettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks all five fields without stopping at the first failure, so each invalid box gets
        /// its own message in one pass and each valid one has an old message cleared; returns false
        /// if any field failed.
        /// </summary>
        private bool formValid()
        {
            bool results = true;

            // One Required instance is reused for every field, since Validate depends only on the
            // value and culture passed.
            ValidationRule required = new Required();
            var SmtpServerResult = required.Validate(SmtpServer.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!SmtpServerResult.IsValid)
            {
                FormValidation.ShowInvalidControlMessage(SmtpServer, SmtpServerResult.ErrorContent);
                results = false;
            }
            else
            {
                FormValidation.ClearInvalidControlMessage(SmtpServer);
            }

            var SmtpPortResult = required.Validate(SmtpPort.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!SmtpPortResult.IsValid)
            {
                FormValidation.ShowInvalidControlMessage(SmtpPort, SmtpPortResult.ErrorContent);
                results = false;
            }
            else
            {
                FormValidation.ClearInvalidControlMessage(SmtpPort);
            }

            var SmtpUserResult = required.Validate(SmtpUser.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!SmtpUserResult.IsValid)
            {
                FormValidation.ShowInvalidControlMessage(SmtpUser, SmtpUserResult.ErrorContent);
                results = false;
            }
            else
            {
                FormValidation.ClearInvalidControlMessage(SmtpUser);
            }

            var SmtpPassResult = required.Validate(SmtpPass.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!SmtpPassResult.IsValid)
            {
                FormValidation.ShowInvalidControlMessage(SmtpPass, SmtpPassResult.ErrorContent);
                results = false;
            }
            else
            {
                FormValidation.ClearInvalidControlMessage(SmtpPass);
            }

            var SendFromEmailResult = required.Validate(SendFromEmail.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!SendFromEmailResult.IsValid)
            {
                FormValidation.ShowInvalidControlMessage(SendFromEmail, SendFromEmailResult.ErrorContent);
                results = false;
            }
            else
            {
                FormValidation.ClearInvalidControlMessage(SendFromEmail);
            }

            return results;
        }

        private void btnSmtpSettingsSave_Click(object sender, RoutedEventArgs e)
        {
            // If validation fails, nothing is saved and the test controls are turned off until a
            // later valid save or reload.
            if (formValid())
            {
                smtpSettings.Server = SmtpServer.Text;
                smtpSettings.Port = SmtpPort.Text;
                smtpSettings.User = SmtpUser.Text;
                smtpSettings.Pass = SmtpPass.Text;
                smtpSettings.SendFromEmail = SendFromEmail.Text;
                // The test controls are enabled before UpdateItem runs, so they stay enabled even
                // when the save throws and the error modal is shown.
                SmtpTestEmail.IsEnabled = true;
                btnTestSmtp.IsEnabled = true;
                try
                {
                    // Persists the object loaded with ID 1, so repeated saves overwrite the same
                    // record.
                    smtpSettings.UpdateItem();
                    Modal.Show(Modals.SuccessToaster("SMTP Server Settings Saved"));
                }
                catch (Exception ex)
                {
                    Modal.Show(Modals.Error(ex.Message));
                }
            }
            else
            {
                SmtpTestEmail.IsEnabled = false;
                btnTestSmtp.IsEnabled = false;
            }
        }

        private void SmtpPass_Loaded(object sender, RoutedEventArgs e)
        {
            // Loads the record with ID 1 and makes it the page's DataContext as well as filling
            // the boxes directly.
            smtpSettings = new SmtpSettings().GetItemByID(1);
            DataContext = smtpSettings;

            SmtpServer.Text = smtpSettings.Server;
            SmtpPort.Text = smtpSettings.Port;
            SmtpUser.Text = smtpSettings.User;
            SmtpPass.Text = smtpSettings.Pass;
            SendFromEmail.Text = smtpSettings.SendFromEmail;
            SmtpTestEmail.IsEnabled = true;
            btnTestSmtp.IsEnabled = true;
        }

        private void SmtpTestCallback()
        {
            // Reading Result blocks the calling thread until the send finishes if it has not
            // already; the callback needs EmailTestSuccess to be assigned by the time it runs.
            if (EmailTestSuccess.Result)
            {
                Modal.Show(Modals.Success("Test Email Successful Sent"));
            }
            else
            {
                Modal.Show(Modals.Error("Test Email Failed to Send"));
            }
        }

        private Task<bool> EmailTestSuccess { get; set; }

        private void btnTestSmtp_Click(object sender, RoutedEventArgs e)
        {
            string testEmail = SmtpTestEmail.Text;
            if (testEmail.IsNotNullorEmpty())
            {
                // The callback is handed to the spinner before the task exists; it reads
                // EmailTestSuccess, which is assigned on the next statement.
                Spinner.Start(() => { SmtpTestCallback(); });
                EmailTestSuccess = Task.Run(() =>
                {

                    EmailClient emailClient = new EmailClient();
                    // The task runs off the UI thread, so spinner updates are marshalled to the
                    // dispatcher; Invoke waits for the update before the send starts.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Spinner.ReportProgress("", 1, false);
                    });

                    // The task's bool comes from SendTestMessage and is what SmtpTestCallback
                    // later reports as success or failure.
                    return emailClient.SendTestMessage(testEmail);
                });
            }
            else
            {
                // An empty or null address skips the spinner and the background task entirely.
                Modal.Show(Modals.Error("Test Email Address is Missing"));
            }
        }
    }
}
