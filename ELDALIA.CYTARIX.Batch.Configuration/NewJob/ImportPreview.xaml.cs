/*
 * Shows a preview of the job's source file in PreviewGrid, and lets the user continue to data
 * mapping only after ticking that the file is properly formatted. The constructor picks the
 * reader: Excel when FileTypeID matches the Excel type, otherwise fixed-width or delimited, chosen
 * by FileDelimitorID. The Save button starts disabled and is enabled only while the checkbox is
 * ticked. Back returns to the flat-file definition page or the job-name page, depending on the
 * flag passed in.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ELDALIA.CYTARIX.Batch.Configuration.Properties;
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Library.PBDesign;
using ELDALIA.CYTARIX.Batch.Library.FileProcessing;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using SqliteSchema = ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using System.Windows.Markup;

namespace ELDALIA.CYTARIX.Batch.Configuration.NewJob
{
    public partial class ImportPreview : Page
    {
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static CustomControls.ucSpinner Spinner = mainWin.Spinner;
        private static CustomControls.Modal Modal = mainWin.Modal;
        private static CustomControls.MessagePassThrough MessagePass = mainWin.MsgPass;

        public BatchJob batchJob;
        /// <summary>
        /// Set once from the constructor, and used only to choose where Back leads.
        /// </summary>
        private bool IsFixedWidthDef { get;  }

        public ImportPreview(BatchJob existingBatchJob, bool isFixedWidthDef = false) {
            InitializeComponent();
            IsFixedWidthDef = isFixedWidthDef;
            batchJob = existingBatchJob;
            this.DataContext = batchJob;

            // If the Excel preview throws, the message is shown in an error modal and the checkbox
            // is disabled. The button can then never be enabled, and the wizard cannot move
            // forward from this page.
            if (batchJob.FileTypeID == new SqliteSchema.JobFileTypes().GetExcelType().ID) {
                try {
                    new Excel(batchJob).PreviewData(PreviewGrid);
                    ckbProperlyFormatted.IsEnabled = true;
                    btnJobPreviewSave.IsEnabled = false;
                } catch (System.Exception e) {
                    ckbProperlyFormatted.IsEnabled = false;
                    btnJobPreviewSave.IsEnabled = false;
                    Modal.Show(ELDALIA.CYTARIX.Batch.CustomControls.Modals.Error(e.Message));
                }
            } else {
                if (batchJob.FileDelimitorID == new SqliteSchema.JobFileTypeDelimitors().GetFixedWidthDelimitor().ID) {
                    new FixedWidth(batchJob).PreviewImport(PreviewGrid);
                } else {
                    new Delimited(batchJob).PreviewImport(PreviewGrid);
                }
                btnJobPreviewSave.IsEnabled = false;
            }
        }

        /// <summary>
        /// An unticked checkbox turns the checkbox and its label red and blocks moving on; a ticked
        /// one restores the normal colours and goes to MapData.
        /// </summary>
        private void btnJobPreviewSave_Click(object sender, RoutedEventArgs e) {
            bool allResult = true;

            if (!(ckbProperlyFormatted.IsChecked == true)) {
                ckbProperlyFormatted.Background = AppColors.OtherColors.ErrorBackgroundLight;
                ckbProperlyFormatted.BorderBrush = AppColors.OtherColors.ErrorBackground;
                lblProperlyFormatted.Foreground = AppColors.OtherColors.ErrorBackground;
                allResult = false;
            } else {
                ckbProperlyFormatted.Background = AppColors.OtherColors.White;
                ckbProperlyFormatted.BorderBrush = AppColors.NeutralColors.Gray700;
                lblProperlyFormatted.Foreground = AppColors.NeutralColors.Gray700;
                allResult = true;
            }

            if (allResult) MoveNextStep();
        }

        private void MoveNextStep() {
            new NavigateTo(Application.Current.MainWindow).Page(this, new MapData(batchJob));
        }

        /// <summary>
        /// A fixed-width definition goes back to FlatFileDefinition so the column layout can be
        /// changed; every other job goes back to JobName.
        /// </summary>
        private void btnBackJobFile_Click(object sender, RoutedEventArgs e) {
            if (IsFixedWidthDef) {
                new NavigateTo(Application.Current.MainWindow).Page(this, new FlatFileDefinition(batchJob));
            } else {
                new NavigateTo(Application.Current.MainWindow).Page(this, new JobName(batchJob));
            }
        }

        private void ckbProperlyFormatted_Checked(object sender, RoutedEventArgs e) {
            btnJobPreviewSave.IsEnabled = true;
        }

        private void ckbProperlyFormatted_Unchecked(object sender, RoutedEventArgs e) {
            btnJobPreviewSave.IsEnabled = false;
        }
    }
}
