/*
 * Backs a settings page for managing stored XML schemas: choose one from a combo box, toggle its
 * Enabled and IsRequest flags, and add, edit, update or delete it. Selection changes and
 * GetSavedData_Schemas share one rule: index 0 counts as no selection, which locks the edit
 * controls and unlocks Add. Add and Edit open modal pages, and Add passes callbacks that reload
 * the list or show the error text held by MessagePass. Delete asks for confirmation, then removes
 * the schema's dependent job data before the schema itself. Checkbox clicks mark the settings form
 * dirty, and Update marks it clean again.
 */
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.Configuration.SettingsTabs
{
    /// <summary>
    /// Interaction logic for XmlRequestSchema.xaml
    /// </summary>
    public partial class XmlRequestSchema : Page
    {
        /// <summary>
        /// These static fields are read from the main window once, when the class is first used, so
        /// that window must already exist and is shared by every instance of this page.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        private static MessagePassThrough MessagePass = mainWin.MsgPass;
        /// <summary>
        /// A single results object is reused, and each Update overwrites both its type and its
        /// result list before it is shown.
        /// </summary>
        private FormSubmissionResults FormResults = new FormSubmissionResults();
        public XmlRequestSchema()
        {
            InitializeComponent();
            // The "XML Schema" entry takes index 0, so the handlers below treat index 0 as no
            // selection.
            cboxRequestType.ItemsSource<CytarixXmlSchemas>("SchemaName", "XML Schema");
        }

        private void cboxRequestType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 or -1 (the list was just reloaded) falls through to the else branch, which
            // clears and locks the schema controls.
            if (cboxRequestType.SelectedIndex > 0)
            {
                CytarixXmlSchemas schema = (CytarixXmlSchemas)cboxRequestType.SelectedItem;
                // Reads the saved flag for this schema's ID from the "Enabled" column rather than
                // from the selected object, so stored values win over unsaved edits.
                SchemaEnabled.IsChecked<CytarixXmlSchemas>(schema.ID, "Enabled");
                IsRequestSchema.IsChecked<CytarixXmlSchemas>(schema.ID, "IsRequest");
                SchemaEnabled.IsEnabled = true;
                IsRequestSchema.IsEnabled = true;
                btnUpdateSchema.IsEnabled = true;
                btnDeleteSchema.IsEnabled = true;
                btnEditSchema.IsEnabled = true;
                btnAddSchema.IsEnabled = false;
            }
            else
            {
                SchemaEnabled.IsChecked = false;
                IsRequestSchema.IsChecked = false;
                SchemaEnabled.IsEnabled = false;
                IsRequestSchema.IsEnabled = false;
                btnUpdateSchema.IsEnabled = false;
                btnDeleteSchema.IsEnabled = false;
                btnEditSchema.IsEnabled = false;
                btnAddSchema.IsEnabled = true;
            }
        }

        private void btnAddSchema_Click(object sender, RoutedEventArgs e)
        {

            AddSchema addSchema = new AddSchema();
            // The first callback runs when the page succeeds and the last when it fails; the
            // middle slot is passed as null.
            Modal.Show(Modals.PageCustomButtons(addSchema, () => SchemaAdded(), null, () => SchemaAddedFailed()));
        }

        private void SchemaAdded()
        {
            // Clearing the source first lets the list be rebuilt, so a schema added in the modal
            // appears.
            cboxRequestType.ItemsSource = null;
            cboxRequestType.ItemsSource<CytarixXmlSchemas>("SchemaName", "XML Schema");
            SchemaEnabled.IsChecked = false;
            Modal.Show(Modals.SuccessToaster("XML Schema Added Successfully"));
        }

        private void SchemaAddedFailed()
        {
            // Shows whatever message was last passed through the shared MessagePass.
            Modal.Show(Modals.Error(MessagePass.GetMessage()));
        }

        private void btnDeleteSchema_Click(object sender, RoutedEventArgs e)
        {
            CytarixXmlSchemas schema = (CytarixXmlSchemas)cboxRequestType.SelectedItem;
            string msg = "Are you sure you want to delete the XML Schema of '" + schema.SchemaName + "' and all related XML Nodes, Mappings, and Saved Jobs?";
            Modal.Show(Modals.Warning(msg, "Delete", () => DeleteConfirmed(), "Cancel", null, () => DeleteFailed()));
        }

        private void DeleteFailed()
        {
            Modal.Show(Modals.Error(MessagePass.GetMessage()));
        }

        private void DeleteConfirmed()
        {
            CytarixXmlSchemas schema = (CytarixXmlSchemas)cboxRequestType.SelectedItem;
            // Closes the confirmation modal before the deletions run.
            Modal.ModalClose();
            // Loads the schema's definitions and job mappings before any deletes, because the job
            // IDs come from the mappings.
            List<CytarixXmlSchemaDefinition> schemaDefs = new CytarixXmlSchemaDefinition().GetListToBeDeleted<CytarixXmlSchemaDefinition>("SchemaID", schema.ID.ToString());
            List<JobMappings> jobMaps = new JobMappings().GetListToBeDeleted<JobMappings>("SchemaID", schema.ID.ToString());
            // Grouping by JobID clears each job once even when several mappings share it: mappings
            // with JobIDs 4, 4 and 7 give two groups, so jobs 4 and 7 are each processed once.
            var jobGroups = jobMaps.GroupBy(x => x.JobID).ToList();
            foreach(var jobGroup in jobGroups)
            {
                // Each group holds at least one mapping, so FirstOrDefault always returns a row
                // here.
                int jobId = jobGroup.FirstOrDefault().JobID;
                new JobFixedWidthColumns().GetListToBeDeleted<JobFixedWidthColumns>("JobID", jobId.ToString()).DeleteByID<JobFixedWidthColumns>();
                var jobFile = new JobFiles().GetListToBeDeleted<JobFiles>("JobID", jobId.ToString());
                jobFile.DeleteByID<JobFiles>();
                var jobExport = new JobExports().GetListToBeDeleted<JobExports>("JobID", jobId.ToString());
                // Export mappings are keyed by export ID, so they are removed for each export
                // before the exports themselves are removed.
                foreach(var export in jobExport)
                {
                    new JobExportMappings().GetListToBeDeleted<JobExportMappings>("JobExportID", export.ID.ToString()).DeleteByID<JobExportMappings>();
                }
                jobExport.DeleteByID<JobExports>();
                new Jobs().GetListToBeDeleted<Jobs>("ID", jobId.ToString()).DeleteByID<Jobs>();
                jobFile.DeleteByID<JobFiles>();
            }
            // Mappings and definitions go only after every job is cleared, and the schema row goes
            // last, so no remaining row points to it.
            jobMaps.DeleteByID<JobMappings>();
            schemaDefs.DeleteByID<CytarixXmlSchemaDefinition>();            
            new CytarixXmlSchemas().GetListToBeDeleted<CytarixXmlSchemas>("ID", schema.ID.ToString()).DeleteByID<CytarixXmlSchemas>();

            // Once the list is reloaded the selection is gone, so the controls are reset to the
            // no-selection state by hand.
            cboxRequestType.ItemsSource = null;
            cboxRequestType.ItemsSource<CytarixXmlSchemas>("SchemaName", "XML Schema");
            SchemaEnabled.IsChecked = false;
            SchemaEnabled.IsEnabled = false;
            IsRequestSchema.IsEnabled = false;
            btnUpdateSchema.IsEnabled = false;
            btnDeleteSchema.IsEnabled = false;
            btnEditSchema.IsEnabled = false;
            btnAddSchema.IsEnabled = true;
            Modal.Show(Modals.SuccessToaster("XML Schema Deleted Successfully"));
        }

        private void btnEditSchema_Click(object sender, RoutedEventArgs e)
        {
            Modal.Show(Modals.Page(new EditSchema((CytarixXmlSchemas)cboxRequestType.SelectedItem), "Edit XML Schema"));
        }

        private void btnUpdateSchema_Click(object sender, RoutedEventArgs e)
        {
            if (cboxRequestType.SelectedIndex > 0)
            {                
                try
                {
                    CytarixXmlSchemas schema = (CytarixXmlSchemas)cboxRequestType.SelectedItem;
                    // IsChecked is a nullable bool; the flags are stored as the strings "True" and
                    // "False".
                    schema.IsRequest = IsRequestSchema.IsChecked.Value ? "True" : "False";
                    schema.Enabled = SchemaEnabled.IsChecked.Value ? "True" : "False";
                    // Writes the changed selected object back; any exception becomes an error
                    // toaster instead of escaping.
                    schema.UpdateItem<CytarixXmlSchemas>();
                    FormSubmissionResult result = new FormSubmissionResult()
                    {
                        Message = "Schema Successfully Updated"
                    };
                    FormResults.ResultsType = StaticTypes.ModalType.Success;
                    FormResults.Results = new List<FormSubmissionResult>() { result };
                }
                catch (Exception ex)
                {
                    FormSubmissionResult result = new FormSubmissionResult()
                    {
                        Message = ex.Message
                    };
                    FormResults.ResultsType = StaticTypes.ModalType.Error;
                    FormResults.Results = new List<FormSubmissionResult>() { result };
                }
                Modal.ToasterResults(FormResults);
                // The form is marked clean whether the update succeeded or failed.
                Settings.SetFormClean(); 
            }
        }

        /// <summary>
        /// Same logic as the selection handler, and public so it can serve as the dirty-form
        /// callback below.
        /// </summary>
        public void GetSavedData_Schemas()
        {
            // With a real schema selected, the checkboxes are reset to the saved values,
            // discarding unsaved clicks.
            if (cboxRequestType.SelectedIndex > 0)
            {
                CytarixXmlSchemas schema = (CytarixXmlSchemas)cboxRequestType.SelectedItem;
                SchemaEnabled.IsChecked<CytarixXmlSchemas>(schema.ID, "Enabled");
                IsRequestSchema.IsChecked<CytarixXmlSchemas>(schema.ID, "IsRequest");
                SchemaEnabled.IsEnabled = true;
                IsRequestSchema.IsEnabled = true;
                btnUpdateSchema.IsEnabled = true;
                btnDeleteSchema.IsEnabled = true;
                btnEditSchema.IsEnabled = true;
                btnAddSchema.IsEnabled = false;
            }
            else
            {
                SchemaEnabled.IsChecked = false;
                IsRequestSchema.IsChecked = false;
                SchemaEnabled.IsEnabled = false;
                IsRequestSchema.IsEnabled = false;
                btnUpdateSchema.IsEnabled = false;
                btnDeleteSchema.IsEnabled = false;
                btnEditSchema.IsEnabled = false;
                btnAddSchema.IsEnabled = true;
            }
        }

        private void SchemaEnabled_Click(object sender, RoutedEventArgs e)
        {
            // Marks the form as having unsaved changes and passes a callback that reloads the
            // saved flags for the selected schema.
            Settings.SetFormDirty(() => GetSavedData_Schemas());
        }

        private void IsRequestSchema_Click(object sender, RoutedEventArgs e)
        {
            // Same dirty-form handling as the Enabled checkbox, using the same reload callback.
            Settings.SetFormDirty(() => GetSavedData_Schemas());
        }
    }
}
