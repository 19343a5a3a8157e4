/*
 * Collects a name and a request flag for a new XML schema and stores it as a disabled record
 * stamped with the current local time. Saving reports the outcome to the modal through
 * PerformCallBackAction: true on success, or false after the exception text is placed in
 * MessagePass. The hover handlers open and close help popups only while tooltips are enabled in
 * the main window.
 */
using System;
using System.Windows.Controls;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;

using ELDALIA.CYTARIX.Batch.ValidationRules;
using ELDALIA.CYTARIX.Batch.CustomControls;


namespace ELDALIA.CYTARIX.Batch.Configuration.SettingsTabs
{
    public partial class AddSchema : Page
    {
        /// <summary>
        /// Read once from the running application's main window; the static fields below read from
        /// it, so their order matters.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;

        private static MessagePassThrough MessagePass = mainWin.MsgPass;

        /// <summary>
        /// The form is bound to this new record, so typed values go into it before InsertItem runs.
        /// </summary>
        CytarixXmlSchemas cytarixXmlSchemas = new CytarixXmlSchemas();

        public AddSchema()
        {
            InitializeComponent();
            DataContext = cytarixXmlSchemas;
        }

        private void btnXmlSchemaSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool formValid = true;
            Required reqRule = new Required();

            // Validate Xml Schema Name
            ValidationResult resName = reqRule.Validate(txtSchemaName.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!resName.IsValid)
            {
                formValid = false;
                FormValidation.ShowInvalidControlMessage(txtSchemaName, resName.ErrorContent);
            }
        

            // Save the data if the form is valid..
            if (formValid)
            {
                try
                {
                    // LastUpdated is stored as text in the current culture's date format, and
                    // every new schema starts disabled.
                    cytarixXmlSchemas.LastUpdated = System.DateTime.Now.ToString();
                    cytarixXmlSchemas.Enabled = "False";

                    // IsRequest is stored as text; AddEditXmlNode compares it to exactly "True" to
                    // choose Import rather than Export actions.
                    if(ckbIsRequestSchema.IsChecked.Value)
                    {
                        cytarixXmlSchemas.IsRequest = "True";
                    }else
                    {
                        cytarixXmlSchemas.IsRequest = "False";
                    }

                    cytarixXmlSchemas.InsertItem();

                    // Success or failure is handed back through the modal callback rather than
                    // shown on this page.
                    Modal.PerformCallBackAction(true, false);
                }
                catch (Exception ex)
                {
                    MessagePass.SetMessage(ex.Message);
                    Modal.PerformCallBackAction(false, false);
                }
            }
        }

        private void btnXmlSchemaCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closes the modal without inserting the record.
            Modal.ModalClose();
        }

        private void txtSchemaName_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (mainWin.IsTooltipsEnabled())
            {
                txtSchemaNamePopup.IsOpen = false;
            }
        }

        private void txtSchemaName_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (mainWin.IsTooltipsEnabled())
            {
                txtSchemaNamePopup.IsOpen = true;
            }
        }

        private void IsRequestSchema_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (mainWin.IsTooltipsEnabled())
            {
                ckbIsRequestSchemaPopup.IsOpen = true;
            }
        }

        private void IsRequestSchema_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (mainWin.IsTooltipsEnabled())
            {
                ckbIsRequestSchemaPopup.IsOpen = false;
            }
        }
    }
 }
