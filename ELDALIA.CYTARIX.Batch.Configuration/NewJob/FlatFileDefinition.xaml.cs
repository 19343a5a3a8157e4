/*
 * Builds the fixed-width column layout for a new job on a WPF page, as a list of name and width
 * definitions shown in the `ColumnDefs` grid. Add, update and delete change `ExistingColDefs` in
 * place and then rebind the grid. Selecting a row loads it into the text boxes, remembers it in
 * `colDefToModify` and swaps the Add button for the modify buttons; update, delete and cancel swap
 * them back. Save marks every row with a negative width and, when there is none, stores the list
 * on the job and opens `ImportPreview`; Back stores the list without checking and returns to
 * `JobName`.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ELDALIA.CYTARIX.Batch.CustomControls;
using System.Globalization;
using ELDALIA.CYTARIX.Batch.Library;

namespace ELDALIA.CYTARIX.Batch.Configuration.NewJob
{
    /// <summary>
    /// Interaction logic for FlatFileDefinition.xaml
    /// </summary>
    public partial class FlatFileDefinition : Page
    {
        /// <summary>
        /// These are static, set from the main window the first time the type is used, and shared
        /// by all instances.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;

        public BatchJob batchJob;

        /// <summary>
        /// When the job already has definitions, this is the job's own list instance, so edits here
        /// change the job directly even before it is assigned back.
        /// </summary>
        public List<FixedWidthColumnDefinition> ExistingColDefs { get; set; } = new List<FixedWidthColumnDefinition>();
        /// <summary>
        /// This is the row loaded into the editor; it is set on selection and cleared after an
        /// update or delete.
        /// </summary>
        private FixedWidthColumnDefinition colDefToModify;

        public FlatFileDefinition(BatchJob existingBatchJob)
        {
            InitializeComponent();
            batchJob = existingBatchJob;
            this.DataContext = batchJob;

            // With no existing definitions, the fresh empty list is kept and the grid stays
            // unbound until the first Add.
            if (existingBatchJob.FixedWidthColumnDefinitions != null)
            {
                ExistingColDefs = batchJob.FixedWidthColumnDefinitions;
                ColumnDefs.ItemsSource = ExistingColDefs;
            }
        }

        private void btnJobPreviewSave_Click(object sender, RoutedEventArgs e)
        {
            ColumnDefs.SelectedIndex = -1;
            var isValid = true;
            // Before the first column is added the grid has no ItemsSource yet.
            var columns = ColumnDefs.ItemsSource ?? ExistingColDefs;
            // `i` is the 1-based position of the item, so `i - 1` is its index in the grid.
            int i = 0;
            foreach (object item in columns)
            {
                i++;
                DataGridRow row = ColumnDefs.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;

                // Rows scrolled out of view can have no container yet. `UpdateLayout` and
                // `ScrollIntoView` create the row so it can be fetched by index; for example, the
                // 40th column is fetched with index 39.
                if (row == null)
                {
                    ColumnDefs.UpdateLayout();
                    ColumnDefs.ScrollIntoView(ColumnDefs.Items[i - 1]);
                    row = ColumnDefs.ItemContainerGenerator.ContainerFromIndex(i - 1) as DataGridRow;
                }

                // Only widths below zero are flagged and zero passes. Every row is repainted, so
                // highlights from an earlier Save are cleared once the row is fixed.
                if (((ELDALIA.CYTARIX.Batch.Data.Models.FixedWidthColumnDefinition)row.Item).Width < 0)
                {
                    row.Background = ELDALIA.CYTARIX.Batch.Library.PBDesign.AppColors.OtherColors.ErrorBackground;
                    isValid = false;
                }
                else
                {
                    row.Background = ELDALIA.CYTARIX.Batch.Library.PBDesign.AppColors.OtherColors.White;
                }
            }

            if (isValid)
            {
                batchJob.FixedWidthColumnDefinitions = ExistingColDefs;
                this.MoveNextStep();
            }
        }

        void MoveNextStep()
        {
            new NavigateTo(Application.Current.MainWindow).Page(this, new NewJob.ImportPreview(batchJob, true));
        }

        private void btnBackJobFile_Click(object sender, RoutedEventArgs e)
        {
            // The list is saved on the job without the width check, so rows with negative widths
            // are kept when going back.
            batchJob.FixedWidthColumnDefinitions = ExistingColDefs;
            new NavigateTo(Application.Current.MainWindow).Page(this, new NewJob.JobName(batchJob));
        }

        #region Column Definition Logic
        private void btnAddCol_Click(object sender, RoutedEventArgs e)
        {
            var isValid = true;

            var intVal = 0;
            // Blank text or "12.5" fails to parse, while "-3" parses and is caught only by the
            // check on Save.
            if (!int.TryParse(txtColumnWidth.Text, out intVal))
            {
                var validationRule = new RequiredTypeOfInteger();
                var result = validationRule.Validate(txtColumnWidth.Text, CultureInfo.CurrentCulture);
                txtColumnWidth.ShowInvalidControlMessage(result.ErrorContent);
                isValid = false;
            }
            else
            {
                txtColumnWidth.ClearInvalidControlMessage();
            }

            var colValid = true;
            // Names are compared with `==`, which is exact and case-sensitive, so "Amount" and
            // "amount" can both be added.
            foreach (var colDef in ExistingColDefs)
            {
                if (colDef.Name == txtColumnName.Text)
                {
                    var validationRule = new CustomError();
                    validationRule.ErrorMessage = "Column Name Already Exists";
                    var result = validationRule.Validate(txtColumnName.Text, CultureInfo.CurrentCulture);
                    txtColumnName.ShowInvalidControlMessage(result.ErrorContent);
                    isValid = false;
                    colValid = false;
                    break;
                }
            }

            if (colValid)
            {
                txtColumnName.ClearInvalidControlMessage();
            }

            if (isValid)
            {
                ExistingColDefs.Add(new FixedWidthColumnDefinition()
                {
                    Name = txtColumnName.Text,
                    Width = intVal
                });

                // A `List` raises no change notifications, and assigning the same instance again
                // would change nothing, so the source is set to null first to make the grid
                // rebuild its rows.
                ColumnDefs.ItemsSource = null;
                ColumnDefs.ItemsSource = ExistingColDefs;

                txtColumnName.Text = string.Empty;
                txtColumnWidth.Text = string.Empty;
            }

        }

        private void ColumnDefs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ColumnDefs.SelectedIndex > -1)
            {
                // `AddedItems[0]` is the row just selected; the guard above skips the event raised
                // when the selection is reset to -1.
                colDefToModify = (FixedWidthColumnDefinition)e.AddedItems[0];

                txtColumnName.Text = colDefToModify.Name;
                txtColumnWidth.Text = colDefToModify.Width.ToString();

                btnAddCol.Visibility = Visibility.Collapsed;
                ModBtns.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only the width is checked here; the name is taken as typed.
        /// </summary>
        private void btnUpdateCol_Click(object sender, RoutedEventArgs e)
        {
            var isGood = true;

            var intVal = 0;
            if (!int.TryParse(txtColumnWidth.Text, out intVal))
            {
                var validationRule = new RequiredTypeOfInteger();
                var result = validationRule.Validate(txtColumnWidth.Text, CultureInfo.CurrentCulture);
                txtColumnWidth.ShowInvalidControlMessage(result.ErrorContent);
                isGood = false;
            }
            else
            {
                txtColumnWidth.ClearInvalidControlMessage();
            }

            if (isGood)
            {
                // The object is edited in place, and the same instance sits in `ExistingColDefs`,
                // so the list already holds the change before the rebind.
                colDefToModify.Name = txtColumnName.Text;
                colDefToModify.Width = intVal;

                ColumnDefs.ItemsSource = null;
                ColumnDefs.ItemsSource = ExistingColDefs;

                txtColumnName.Text = string.Empty;
                txtColumnWidth.Text = string.Empty;

                ColumnDefs.SelectedIndex = -1;

                btnAddCol.Visibility = Visibility.Visible;
                ModBtns.Visibility = Visibility.Collapsed;

                colDefToModify = null;
            }            
        }

        private void btnDeleteCol_Click(object sender, RoutedEventArgs e)
        {
            // `List.Remove` removes the first match by reference and returns false without
            // throwing when nothing matches.
            ExistingColDefs.Remove(colDefToModify);

            ColumnDefs.ItemsSource = null;
            ColumnDefs.ItemsSource = ExistingColDefs;

            txtColumnName.Text = string.Empty;
            txtColumnWidth.Text = string.Empty;

            btnAddCol.Visibility = Visibility.Visible;
            ModBtns.Visibility = Visibility.Collapsed;

            ColumnDefs.SelectedIndex = -1;

            colDefToModify = null;
        }

        /// <summary>
        /// Cancel resets only the editor; the list and the grid's data are left unchanged.
        /// </summary>
        private void btnCancelCol_Click(object sender, RoutedEventArgs e)
        {
            txtColumnName.Text = string.Empty;
            txtColumnWidth.Text = string.Empty;

            btnAddCol.Visibility = Visibility.Visible;
            ModBtns.Visibility = Visibility.Collapsed;

            ColumnDefs.SelectedIndex = -1;
            
            txtColumnName.ClearInvalidControlMessage();
            txtColumnWidth.ClearInvalidControlMessage();
        }
        #endregion

    }
}
