/*
 * Collects the export and notification settings of a BatchJob in the new-job wizard, after the
 * import mapping step. Each control's Loaded handler fills it from batchJob.JobExports when that
 * object exists. The Checked and Unchecked handlers enable, clear or hide the controls that depend
 * on each choice. Next and Save both run validateForm and then SetExportObject, which writes the
 * control states into JobExports. Next then moves to ExportSettings, and Save, which is shown only
 * when export is not required, moves to Confirm. Back returns to MapData without copying anything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ELDALIA.CYTARIX.Batch.Configuration.Properties;
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.FileProcessing;
using ELDALIA.CYTARIX.Batch.Library.PBDesign;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using SqliteSchema = ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using System.Windows.Markup;

namespace ELDALIA.CYTARIX.Batch.Configuration.NewJob
{
    public partial class ImportCompletedOptions : Page
    {
        /// <summary>
        /// These static fields are set once, when the class is first used, from whatever main
        /// window exists then, and every instance of the page shares them.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static CustomControls.ucSpinner Spinner = mainWin.Spinner;
        private static CustomControls.Modal Modal = mainWin.Modal;
        private static CustomControls.MessagePassThrough MessagePass = mainWin.MsgPass;

        /// <summary>
        /// This is the same object the caller passed in and the page's DataContext; SetExportObject
        /// changes it in place, and that changed object is handed to the next page.
        /// </summary>
        public BatchJob batchJob;

        public ImportCompletedOptions(BatchJob existingBatchJob) {
            InitializeComponent();
            batchJob = existingBatchJob;
            this.DataContext = batchJob;
        }

        /// <summary>
        /// Switches the page to "no export". Both export types are turned off, Save replaces Next
        /// so the wizard skips ExportSettings, and any error colouring on the export checkboxes
        /// goes back to normal colours.
        /// </summary>
        private void ckbExportNotRequired_Checked(object sender, RoutedEventArgs e) {
            ckbExportCsv.IsEnabled = false;
            ckbExportXml.IsEnabled = false;
            ckbExportCsv.IsChecked = false;
            ckbExportXml.IsChecked = false;
            btnSave.Visibility = Visibility.Visible;
            btnNext.Visibility = Visibility.Hidden;
            fileFolderBrowser.IsEnabled = false;
            fileFolderBrowser.SetControlValue(string.Empty, true);
            ddlGroupingNode.IsEnabled = false;
            ddlGroupingNode.SelectedIndex = -1;
            ckbExportCsv.Background = AppColors.OtherColors.White;
            ckbExportCsv.BorderBrush = AppColors.NeutralColors.Gray700;
            ckbExportXml.Background = AppColors.OtherColors.White;
            ckbExportXml.BorderBrush = AppColors.NeutralColors.Gray700;
            fileFolderBrowser.SetControlValue(string.Empty, true);
            // The grouping node is now disabled, and validateForm only checks it while enabled, so
            // a message left over from an earlier check is removed here.
            ValidationRules.FormValidation.ClearInvalidControlMessage(ddlGroupingNode);
        }

        /// <summary>
        /// Turns exporting back on with CSV ticked by default, so the at-least-one-export rule
        /// passes at once. The grouping node stays disabled until XML is ticked.
        /// </summary>
        private void ckbExportNotRequired_Unchecked(object sender, RoutedEventArgs e) {
            ckbExportCsv.IsEnabled = true;
            ckbExportXml.IsEnabled = true;
            ckbExportCsv.IsChecked = true;
            btnSave.Visibility = Visibility.Hidden;
            btnNext.Visibility = Visibility.Visible;
            fileFolderBrowser.IsEnabled = true;
            ddlGroupingNode.IsEnabled = false;
        }

        /// <summary>
        /// Flags are stored as strings, so only the exact text "True" ticks the box; any other
        /// value, null included, unticks it. With no JobExports the XAML default is kept.
        /// </summary>
        private void ckbExportNotRequired_Loaded(object sender, RoutedEventArgs e) {
            if (batchJob.JobExports != null) {
                ckbExportNotRequired.IsChecked = batchJob.JobExports.ExportNotRequired == "True";
            }
        }

        private void ckbExportXml_Loaded(object sender, RoutedEventArgs e) {
            if (batchJob.JobExports != null) {
                ckbExportXml.IsChecked = (batchJob.JobExports.ExportXMls == "True");
            }
        }

        /// <summary>
        /// Leaving XML export clears the grouping choice, so SetExportObject cannot pick up a stale
        /// selection.
        /// </summary>
        private void ckbExportXml_Unchecked(object sender, RoutedEventArgs e) {
            if (ckbExportXml.IsChecked == false) {
                ddlGroupingNode.IsEnabled = false;
                ddlGroupingNode.SelectedIndex = -1;
            }
        }

        private void ckbExportXml_Checked(object sender, RoutedEventArgs e) {
            ddlGroupingNode.IsEnabled = true;
        }

        private void ckbExportCsv_Checked(object sender, RoutedEventArgs e) {
        }

        private void ckbExportCsv_Unchecked(object sender, RoutedEventArgs e) {
        }

        private void ckbExportCsv_Loaded(object sender, RoutedEventArgs e) {
            if (batchJob.JobExports != null) {
                ckbExportCsv.IsChecked = batchJob.JobExports.ExportCSV == "True";
            }
        }

        /// <summary>
        /// No SetExportObject call here, so edits made on this page are not copied to batchJob when
        /// going back.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e) {
            new NavigateTo(Application.Current.MainWindow).Page(this, new MapData(batchJob));
        }

        private void fileFolderBrowser_Loaded(object sender, RoutedEventArgs e) {
            if (batchJob.JobExports != null) {
                fileFolderBrowser.SetControlValue(batchJob.JobExports.FilePath, false);
            }
        }

        private void ckbExportImgLabels_Checked(object sender, RoutedEventArgs e) {
            // The label warning appears only while JobExports is null, that is, when no export
            // settings have been stored yet. Choosing Ok enables the grouping node, and then
            // validateForm requires a value for it.
            if (batchJob.JobExports == null)
                Modal.Show(ELDALIA.CYTARIX.Batch.CustomControls.Modals.Warning("Label exporting will only work if the carrier label is configured as an image.", "Ok", () => labelOkCallBack(), "Cancel", () => labelCancelCallBack(), null));
        }

        private void labelOkCallBack() {
            Modal.ModalClose();
            ddlGroupingNode.IsEnabled = true;
        }

        private void labelCancelCallBack() {
            Modal.ModalClose();
        }

        private void ddlGroupingNode_Loaded(object sender, RoutedEventArgs e) {
            // Offers every mapped node whose XPath has no "~". Content and Tag are both the node
            // name, and Tag is the value SetExportObject saves.
            List<XmlNodeDefinition> nodes = batchJob.GetMappedNodes().Where(x => !x.XPath.Contains("~")).ToList();
            foreach (XmlNodeDefinition node in nodes) {
                ddlGroupingNode.Items.Add(new ComboBoxItem { Content = node.NodeName, Tag = node.NodeName });
            }
            if (batchJob.JobExports != null) {
                // Reselects the saved grouping column by comparing Tags. If several items match,
                // the last one wins; if none match, nothing is selected.
                foreach (ComboBoxItem item in ddlGroupingNode.Items) {
                    if (item.Tag.ToString() == batchJob.JobExports.ExportXMlGroupingColumn) {
                        ddlGroupingNode.SelectedItem = item;
                    }
                }
            }
        }

        private void ckbSendEmailNotifications_Loaded(object sender, RoutedEventArgs e) {
            if (batchJob.JobExports != null) {
                ckbSendEmailNotifications.IsChecked = (batchJob.JobExports.ExportNotification == "True");
            }
        }
        private void txtEmailAddresses_Loaded(object sender, RoutedEventArgs e) {
            if (batchJob.JobExports != null) {
                txtEmailAddresses.Text = batchJob.JobExports.NotificationEmails;
            }
        }

        private void ckbSendEmailNotifications_Checked(object sender, RoutedEventArgs e) {
            txtEmailAddresses.IsEnabled = true;
        }

        /// <summary>
        /// Emptying the text means an unticked notification box saves an empty NotificationEmails
        /// value.
        /// </summary>
        private void ckbSendEmailNotifications_Unchecked(object sender, RoutedEventArgs e) {
            txtEmailAddresses.IsEnabled = false;
            txtEmailAddresses.Text = string.Empty;
            ValidationRules.FormValidation.ClearInvalidControlMessage(txtEmailAddresses);
        }

        /// <summary>
        /// Runs every check without stopping at the first failure, so each invalid control shows
        /// its message in one pass. Returns false if any single check fails. Export checks are
        /// skipped entirely when export is not required.
        /// </summary>
        private bool validateForm() {
            bool formValid = true;
            // Email Notifications
            if ((ckbSendEmailNotifications.IsChecked == true)) {
                ValidationResult txtEmailAddressesValid = new ValidationRules.Required().Validate(txtEmailAddresses.Text, CultureInfo.CurrentCulture);

                if (!txtEmailAddressesValid.IsValid) {
                    formValid = false;
                    ValidationRules.FormValidation.ShowInvalidControlMessage(txtEmailAddresses, txtEmailAddressesValid.ErrorContent);
                } else {
                    ValidationRules.FormValidation.ClearInvalidControlMessage(txtEmailAddresses);
                }
            }

            // Export options
            if ((ckbExportNotRequired.IsChecked == false)) {
                // At least one export?
                if ((!ckbExportCsv.IsChecked.Value && !ckbExportXml.IsChecked.Value)) {
                    // The no-export-type error goes to a toaster modal, because it belongs to no
                    // single control.
                    Modal.Show(ELDALIA.CYTARIX.Batch.CustomControls.Modals.ErrorToaster("At least one export method is required"));
                    formValid = false;
                }

                // Export folder path
                if (!fileFolderBrowser.IsValid(false)) {
                    formValid = false;
                }

                // Grouping node required
                if (ddlGroupingNode.IsEnabled) {
                    ValidationResult ddlGroupingNodeValid = new ValidationRules.Required().Validate(ddlGroupingNode.SelectedValue, CultureInfo.CurrentCulture);

                    if (!ddlGroupingNodeValid.IsValid) {
                        formValid = false;
                        ValidationRules.FormValidation.ShowInvalidControlMessage(ddlGroupingNode, ddlGroupingNodeValid.ErrorContent);
                    } else {
                        ValidationRules.FormValidation.ClearInvalidControlMessage(ddlGroupingNode);
                    }
                }
            }
            return formValid;
        }

        /// <summary>
        /// Copies the control states into batchJob.JobExports, creating the object if it is
        /// missing. Each checkbox becomes "True" or "False", and a null IsChecked is stored as
        /// "False".
        /// </summary>
        private void SetExportObject() {
            if (batchJob.JobExports == null) {
                SqliteSchema.JobExports jobExport = new SqliteSchema.JobExports {
                    ExportCSV = ckbExportCsv.IsChecked == null ? "False" : ckbExportCsv.IsChecked.Value ? "True" : "False",
                    ExportNotification = ckbSendEmailNotifications.IsChecked == null ? "False" : ckbSendEmailNotifications.IsChecked.Value ? "True" : "False",
                    ExportNotRequired = ckbExportNotRequired.IsChecked == null ? "False" : ckbExportNotRequired.IsChecked.Value ? "True" : "False",
                    FilePath = fileFolderBrowser.GetControlValue(true)
                };
                ComboBoxItem comboBoxItem = (ComboBoxItem)ddlGroupingNode.SelectedItem;
                // If nothing is selected, the grouping column is left as it was. For a new object
                // that means unset.
                if (comboBoxItem != null) {
                    if (comboBoxItem.Tag != null) {
                        jobExport.ExportXMlGroupingColumn = comboBoxItem.Tag.ToString();
                    }
                }
                // XML export is stored only after the grouping column, and in the update branch
                // this order lets the "False" check clear a grouping value set just above.
                jobExport.ExportXMls = ckbExportXml.IsChecked == null ? "False" : ckbExportXml.IsChecked.Value ? "True" : "False";
                jobExport.NotificationEmails = txtEmailAddresses.Text;
                batchJob.JobExports = jobExport;
            } else {
                batchJob.JobExports.ExportCSV = ckbExportCsv.IsChecked == null ? "False" : ckbExportCsv.IsChecked.Value ? "True" : "False";
                batchJob.JobExports.ExportNotification = ckbSendEmailNotifications.IsChecked == null ? "False" : ckbSendEmailNotifications.IsChecked.Value ? "True" : "False";
                batchJob.JobExports.ExportNotRequired = ckbExportNotRequired.IsChecked == null ? "False" : ckbExportNotRequired.IsChecked.Value ? "True" : "False";
                batchJob.JobExports.FilePath = fileFolderBrowser.GetControlValue(true);

                ComboBoxItem comboBoxItem = (ComboBoxItem)ddlGroupingNode.SelectedItem;
                if (comboBoxItem != null) {
                    if (comboBoxItem.Tag != null) {
                        batchJob.JobExports.ExportXMlGroupingColumn = comboBoxItem.Tag.ToString();
                    }
                }

                batchJob.JobExports.ExportXMls = ckbExportXml.IsChecked == null ? "False" : ckbExportXml.IsChecked.Value ? "True" : "False";
                // Without XML exports a saved grouping node no longer applies.
                if (batchJob.JobExports.ExportXMls == "False")
                    batchJob.JobExports.ExportXMlGroupingColumn = null;
                batchJob.JobExports.NotificationEmails = txtEmailAddresses.Text;
            }
        }

        /// <summary>
        /// Validates first, so an invalid form neither changes batchJob nor leaves the page.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e) {
            if (validateForm()) {
                SetExportObject();
                new NavigateTo(Application.Current.MainWindow).Page(this, new ExportSettings(batchJob));
            }
        }

        /// <summary>
        /// Runs the same validation and copy as Next, but goes straight to Confirm because exports
        /// were marked as not required.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e) {
            if (validateForm()) {
                SetExportObject();
                new NavigateTo(Application.Current.MainWindow).Page(this, new Confirm(batchJob, true));
            }
        }
    }
}
