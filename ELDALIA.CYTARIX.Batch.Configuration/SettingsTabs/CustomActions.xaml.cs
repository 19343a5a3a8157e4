/*
 * Lets the user create or edit custom action records, each with a name, type, purpose and DLL file
 * name. The action dropdown decides which record the form is bound to. Index 0 binds a fresh
 * object and enables only Add, while a later index binds the selected record and enables only
 * Save. Both buttons run the same validation and copy the DLL name, passed through RemoveFilePath,
 * into the record. They then write the record and reload the dropdown.
 */
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.Configuration.SettingsTabs
{
    public partial class CustomActions : Page
    {
        /// <summary>
        /// Read once from the main window the first time this page type is used; Modal relies on it
        /// being set first.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;

        private List<ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions> CustomActionsList { get; set; }
        /// <summary>
        /// This is the record currently set as DataContext, and the form edits this object.
        /// </summary>
        private ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions CustomActionItem { get; set; }

        public CustomActions()
        {
            InitializeComponent();

            CustomActionItem = new ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions() { };
            DataContext = CustomActionItem;

            // Fills the dropdown with stored custom actions, displayed by ActionName, with "Custom
            // Action" passed as the prompt text.
            ddlCustomAction.ItemsSource<ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions>("ActionName", "Custom Action");
        }

        /// <summary>
        /// Runs every check instead of stopping at the first failure, shows or clears each field's
        /// message, and returns true only when all checks pass.
        /// </summary>
        private bool ValidateForm()
        {
            var isFormValid = true;

            ValidationResult resActionName = new Required().Validate(ActionName.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!resActionName.IsValid)
            {
                FormValidation.ShowInvalidControlMessage(ActionName, resActionName.ErrorContent);
                isFormValid = false;
            }
            else if (!ActionName.Text.StartsWith("~"))
            {
                // The "~" prefix is enforced because AddEditXmlNode treats an XPath starting with
                // "~" as a custom action name and switches to its dropdown.
                var valid = new CustomError() { ErrorMessage = "Action Name must begin with ~ character" }.Validate(ActionName, System.Globalization.CultureInfo.CurrentCulture);
                FormValidation.ShowInvalidControlMessage(ActionName, valid.ErrorContent);

                isFormValid = false;
            }
            else
            {
                ELDALIA.CYTARIX.Batch.ValidationRules.FormValidation.ClearInvalidControlMessage(ActionName);
            }

            // The type is checked only when nothing is selected; any selection counts as valid.
            if (ddlCustomActionType.SelectedIndex == -1)
            {
                ValidationResult resddlCustomActionType = new Required().Validate(ddlCustomActionType.SelectedValue, System.Globalization.CultureInfo.CurrentCulture);
                if (!resddlCustomActionType.IsValid)
                {
                    isFormValid = false;
                    FormValidation.ShowInvalidControlMessage(ddlCustomActionType, resddlCustomActionType.ErrorContent);
                }
            }
            else
            {
                ELDALIA.CYTARIX.Batch.ValidationRules.FormValidation.ClearInvalidControlMessage(ddlCustomActionType);
            }

            ValidationResult resPurpose = new Required().Validate(Purpose.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!resPurpose.IsValid)
            {
                isFormValid = false;
                FormValidation.ShowInvalidControlMessage(Purpose, resPurpose.ErrorContent);
            }
            else
            {
                ELDALIA.CYTARIX.Batch.ValidationRules.FormValidation.ClearInvalidControlMessage(Purpose);
            }


            // Only the DLL control's IsValid result is used here; this method shows no message for
            // it.
            if (!DllName.IsValid())
            {
                isFormValid = false;
            }
            
            return isFormValid;
        }

        private void btnCustomActionsSave_Click(object sender, RoutedEventArgs e)
        {
            bool isFormValid = ValidateForm();

            if (isFormValid)
            {
                try
                {
                    // Update ViewModel from Form
                    CustomActionItem.DLLFileName = DllName.GetControlValue().RemoveFilePath();
                    // DLLFileName is copied from the DLL control just above rather than taken
                    // through DataContext, and then UpdateItem writes the bound record.
                    CustomActionItem.UpdateItem();
                    
                    // Refresh Combobox ItemSource
                    ddlCustomAction.ItemsSource = null;
                    // Clearing and then reassigning the source reloads the list so that the
                    // changed action appears.
                    ddlCustomAction.ItemsSource<ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions>("ActionName", "Custom Action");
                   
                    Modal.Show(Modals.SuccessToaster("Custom Action Updated Successfully"));
                }
                catch (Exception ex)
                {
                    Modal.Show(Modals.Error("Custom Action Update Failed " + ex.Message));
                }
            }
        }

        private void btnAddAction_Click(object sender, RoutedEventArgs e)
        {
            bool isFormValid = ValidateForm();

            if (isFormValid)
            {
                try
                {
                    // Update ViewModel from Form
                    CustomActionItem.DLLFileName = DllName.GetControlValue().RemoveFilePath();
                    // Same steps as Save, except that InsertItem adds a new record.
                    CustomActionItem.InsertItem();

                    // Refresh Combobox ItemSource
                    ddlCustomAction.ItemsSource = null;
                    ddlCustomAction.ItemsSource<ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions>("ActionName", "Custom Action");
                  
                    Modal.Show(Modals.SuccessToaster("Custom Action Created Successfully"));
                }
                catch (Exception ex)
                {
                    Modal.Show(Modals.Error("Custom Action Create Failed " + ex.Message));
                }
            }
        }
        
        private void ddlCustomAction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 starts a new action. An index of -1, as after the source is cleared on save,
            // matches neither branch and leaves the form unchanged.
            if (ddlCustomAction.SelectedIndex == 0)
            {
                CustomActionItem = new ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions();
                DataContext = CustomActionItem;

                if (DllName != null)
                {
                    DllName.SetControlValue(string.Empty, true);
                    // Only Add is enabled for a new record, so Save cannot call UpdateItem on a
                    // record that has not been stored.
                    btnAddAction.IsEnabled = true;
                    btnCustomActionsSave.IsEnabled = false;
                }
            }
            else if (ddlCustomAction.SelectedIndex > 0)
            {
                CustomActionItem = (ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions)ddlCustomAction.SelectedItem;
                DataContext = CustomActionItem;

                // The stored DLL name is pushed into the control explicitly, matching how Save and
                // Add read it back from the control.
                DllName.SetControlValue(CustomActionItem.DLLFileName, false);

                // Validating right away shows or clears the messages for the loaded record's
                // values.
                ValidateForm();

                btnAddAction.IsEnabled = false;
                btnCustomActionsSave.IsEnabled = true;
            }
        }
    }
}
