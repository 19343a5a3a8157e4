/*
 * Displays a batch job's export column mappings in a data grid. The constructor copies each
 * JobExportMappings entry's FromXML, ColumnData and ColumnName into a separate list of grid rows.
 * The grid's Loaded handler then binds that list and sets fixed column widths. The job is also the
 * page's DataContext for XAML bindings.
 */
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ELDALIA.CYTARIX.Batch.Configuration.Mappings
{
    public partial class ExportMappings : Page
    {
        public BatchJob batchJob;

        /// <summary>
        /// Filled in the constructor, before the grid loads; the rows are new objects, so edits to
        /// them do not reach batchJob.JobExportMappings.
        /// </summary>
        private List<JobExportMappingDG> jobExportMappingsDG = new List<JobExportMappingDG>();

        /// <summary>
        /// These static fields are set once, the first time the class is used, from whatever the
        /// main window is at that moment, and are shared by every instance.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        private static MessagePassThrough MessagePass = mainWin.MsgPass;

        public ExportMappings(BatchJob existingBatchJob)
        {
            
            InitializeComponent();
            
            batchJob = existingBatchJob;

            this.DataContext = batchJob;

            foreach (JobExportMappings jobExportMapping in batchJob.JobExportMappings)
            {
                    jobExportMappingsDG.Add(new JobExportMappingDG()
                    {
                        FromXML = jobExportMapping.FromXML,
                        ColumnData = jobExportMapping.ColumnData,
                        ColumnName = jobExportMapping.ColumnName
                    });
            }            
        }

        private void ExportColumnDefs_Loaded(object sender, RoutedEventArgs e)
        {
            ExportColumnDefs.ItemsSource = jobExportMappingsDG;

            // Widths are only set once columns exist; at that point indexes 1 and 2 need at least
            // three columns.
            if (ExportColumnDefs.Columns.Count > 0)
            {
                ExportColumnDefs.Columns[0].Width = new DataGridLength(100);
                ExportColumnDefs.Columns[1].Width = new DataGridLength(175);
                ExportColumnDefs.Columns[2].Width = new DataGridLength(175);
            }            
        }
    }
}
