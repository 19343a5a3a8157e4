/*
 * Lets a user build the list of export columns for a batch job, where each column takes either a
 * node picked from the export schema or a fixed text value. Two parallel lists are kept: mapping
 * models handed to the job on save, and lighter rows shown in the grid; every add, update and
 * delete changes both, matched by column name without regard to case. Selecting a grid row loads
 * it into the form and swaps the add buttons for the update, delete and cancel buttons. Save needs
 * at least one mapping and copies the list onto the job, while Back leaves the job's mappings as
 * they were.
 */
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.Configuration.NewJob {
  /// <summary>
  /// Interaction logic for ExportMapping.xaml
  /// </summary>
  public partial class ExportMapping : Page {
    public BatchJob batchJob;
    /// <summary>
    /// Grid rows carry no schema definition ID, so a row is tied to its mapping only through
    /// ColumnName.
    /// </summary>
    List<JobExportMappingDG> jobExportMappingsDG = new List<JobExportMappingDG>();
    /// <summary>
    /// Working copy of the job's mappings; it is written to batchJob only by Save.
    /// </summary>
    List<JobExportMappings> jobExportMappings = new List<JobExportMappings>();
    /// <summary>
    /// The grid row loaded for editing; update and delete rely on a row selection having set it.
    /// </summary>
    JobExportMappingDG colDefToModify;

    /// <summary>
    /// Read in the type initializer, so the main window must already be set when this page is first
    /// used.
    /// </summary>
    static MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
    private static ucSpinner Spinner = mainWin.Spinner;
    private static Modal Modal = mainWin.Modal;
    private static MessagePassThrough MessagePass = mainWin.MsgPass;
    List<CytarixXmlSchemaDefinition> cytarixResponseXmlSchemaDefinitions = new List<CytarixXmlSchemaDefinition>();
    public ExportMapping(BatchJob existingBatchJob) {
      InitializeComponent();
      batchJob = existingBatchJob;
      DataContext = batchJob;
      ResetDg();
      // Fills the schema node choices through the ItemsSource extension, keyed on the SchemaID of
      // the job's export settings.
      cboxMappedValue.ItemsSource<CytarixXmlSchemaDefinition>("SchemaID", batchJob.JobExports.SchemaID);
    }

    private void btnBack_Click(object sender, RoutedEventArgs e) {
      new NavigateTo(Application.Current.MainWindow).Page(this, new ExportSettings(batchJob));
    }

    private void btnSave_Click(object sender, RoutedEventArgs e) {
      if (jobExportMappings.Count == 0) {
        Modal.Show(Modals.Error("No Export Mapping has been configured."));
        return;
      }
      batchJob.JobExportMappings = jobExportMappings;
      new NavigateTo(Application.Current.MainWindow).Page(this, new Confirm(batchJob, true));
    }

    private void btnUpdateExportCol_Click(object sender, RoutedEventArgs e) {
      if (formValid()) {
        // A new name that another mapping already has is refused before the old entry is removed.
        if (txtColumnName.Text.ToUpper() != colDefToModify.ColumnName.ToUpper() && jobExportMappings.Any(x => x.ColumnName.ToUpper() == txtColumnName.Text.ToUpper())) {
          Modal.Show(Modals.ErrorToaster("Column Name already exists within the mapping"));
          return;
        }
        // Removing the old entry first lets the add handler's duplicate check pass when only the
        // case changes, e.g. "amount" to "Amount". The re-added entry lands at the end of both
        // lists, so an edited column moves to the last position.
        jobExportMappings.Remove(jobExportMappings.Where(x => x.ColumnName.ToUpper() == colDefToModify.ColumnName.ToUpper()).FirstOrDefault());
        this.jobExportMappingsDG.Remove(colDefToModify);
        // Re-runs validation, builds the new entry from the form and clears the form; the add
        // handler never reads its arguments, so null is fine.
        this.btnAddExportCol_Click(null, null);
        ModExportColBtns.Visibility = Visibility.Hidden;
        AddExportColBtns.Visibility = Visibility.Visible;
      }
    }

    private void btnCancelExportCol_Click(object sender, RoutedEventArgs e) {
      txtStaticValue.Text = string.Empty;
      cboxMappedValue.SelectedIndex = -1;
      txtColumnName.Text = string.Empty;
      ckbFromXml.IsChecked = true;
      cboxMappedValue.Visibility = Visibility.Visible;
      txtStaticValue.Visibility = Visibility.Collapsed;
      ExportColumnDefs.SelectedIndex = -1;
      FormValidation.ClearInvalidControlMessage(txtStaticValue);
      FormValidation.ClearInvalidControlMessage(txtColumnName);
      colDefToModify = null;
      ModExportColBtns.Visibility = Visibility.Hidden;
      AddExportColBtns.Visibility = Visibility.Visible;
    }

    private void btnDeleteExportCol_Click(object sender, RoutedEventArgs e) {
      // Uses colDefToModify, which is set only while a grid row is selected; the reset below
      // matches cancel but also rebinds the grid.
      jobExportMappings.Remove(jobExportMappings.Where(x => x.ColumnName.ToUpper() == colDefToModify.ColumnName.ToUpper()).FirstOrDefault());
      this.jobExportMappingsDG.Remove(colDefToModify);
      txtStaticValue.Text = string.Empty;
      cboxMappedValue.SelectedIndex = -1;
      txtColumnName.Text = string.Empty;
      ckbFromXml.IsChecked = true;
      cboxMappedValue.Visibility = Visibility.Visible;
      txtStaticValue.Visibility = Visibility.Collapsed;
      ExportColumnDefs.SelectedIndex = -1;
      FormValidation.ClearInvalidControlMessage(txtStaticValue);
      FormValidation.ClearInvalidControlMessage(txtColumnName);
      colDefToModify = null;
      ResetDg();
      ModExportColBtns.Visibility = Visibility.Hidden;
      AddExportColBtns.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Checks every field rather than stopping at the first failure, so all messages show at once.
    /// A ticked box requires a chosen schema node, otherwise the static text is required.
    /// </summary>
    private bool formValid() {
      bool IsValid = true;
      var reqMapping = new Required() { ErrorMessage = "Required" };
      var validMapping = reqMapping.Validate(txtColumnName.Text, System.Globalization.CultureInfo.CurrentCulture);
      if (!validMapping.IsValid) {
        IsValid = false;
        FormValidation.ShowInvalidControlMessage(txtColumnName, validMapping.ErrorContent);
      } else {
        FormValidation.ClearInvalidControlMessage(txtColumnName);
      }

      if (ckbFromXml.IsChecked.Value) {
        if (cboxMappedValue.SelectedIndex < 0) {
          // The combo box error comes from the CustomError rule's result, which is run against the
          // column name text.
          var reqCbox = new CustomError() { ErrorMessage = "Required" };
          var validMappedValue = reqCbox.Validate(txtColumnName.Text, System.Globalization.CultureInfo.CurrentCulture);
          if (!validMappedValue.IsValid) {
            IsValid = false;
            FormValidation.ShowInvalidControlMessage(cboxMappedValue, validMappedValue.ErrorContent);
          }
        } else {
          FormValidation.ClearInvalidControlMessage(cboxMappedValue);
        }
      } else {
        reqMapping.ErrorMessage = "Required";
        var validStatic = reqMapping.Validate(txtStaticValue.Text, System.Globalization.CultureInfo.CurrentCulture);
        if (!validStatic.IsValid) {
          IsValid = false;
          FormValidation.ShowInvalidControlMessage(txtStaticValue, validStatic.ErrorContent);
        } else {
          FormValidation.ClearInvalidControlMessage(txtStaticValue);
        }
      }
      return IsValid;
    }

    private void btnAddExportCol_Click(object sender, RoutedEventArgs e) {

      if (formValid()) {
        // The match ignores case, so "Total" is refused when "TOTAL" exists.
        if (jobExportMappings.Where(x => x.ColumnName.ToUpper() == txtColumnName.Text.ToUpper()).FirstOrDefault() == null) {
          // Null when a static value is used; it is dereferenced only where the check box is
          // ticked.
          CytarixXmlSchemaDefinition selectedXmlMapping = (CytarixXmlSchemaDefinition)cboxMappedValue.SelectedItem;
          // FromXML is stored as the text "True" or "False", and static values get
          // XmlSchemaDefinitionID 0.
          jobExportMappings.Add(new JobExportMappings() {
            FromXML = ckbFromXml.IsChecked == true ? "True" : "False",
            ColumnName = txtColumnName.Text,
            ColumnData = ckbFromXml.IsChecked == true ? selectedXmlMapping.NodeDisplayName : txtStaticValue.Text,
            XmlSchemaDefinitionID = ckbFromXml.IsChecked == true ? selectedXmlMapping.ID : 0
          });

          jobExportMappingsDG.Add(new JobExportMappingDG() {
            FromXML = ckbFromXml.IsChecked == true ? "True" : "False",
            ColumnName = txtColumnName.Text,
            ColumnData = ckbFromXml.IsChecked == true ? selectedXmlMapping.NodeDisplayName : txtStaticValue.Text,
          });
          // Rebinding is needed because a plain List raises no change notifications.
          ResetDg();

          txtStaticValue.Text = string.Empty;
          cboxMappedValue.SelectedIndex = -1;
          txtColumnName.Text = string.Empty;
          // If the box was unticked, ticking it fires the Checked handler, which also resets the
          // combo and the static field.
          ckbFromXml.IsChecked = true;
          cboxMappedValue.Visibility = Visibility.Visible;
          txtStaticValue.Visibility = Visibility.Collapsed;
        } else {
          Modal.Show(Modals.ErrorToaster("Column Name already exists within the mapping"));
        }
      }
    }

    private void ExportColumnDefs_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      if (ExportColumnDefs.SelectedIndex > -1) {
        ModExportColBtns.Visibility = Visibility.Visible;
        AddExportColBtns.Visibility = Visibility.Hidden;
        var itemSelected = (JobExportMappingDG)ExportColumnDefs.SelectedItem;
        colDefToModify = itemSelected;
        // The check box is set before the values because its Checked and Unchecked handlers clear
        // the combo selection and static text; setting it afterwards would wipe what was loaded.
        ckbFromXml.IsChecked = itemSelected.FromXML == "True";
        txtColumnName.Text = itemSelected.ColumnName;
        if (ckbFromXml.IsChecked.Value) {
          cboxMappedValue.Visibility = Visibility.Visible;
          txtStaticValue.Visibility = Visibility.Hidden;
          // Grid rows hold only the display name, so the item is found by NodeDisplayName; the
          // loop does not stop, so with repeated names the last match is selected.
          foreach (var cboxItemToSelect in cboxMappedValue.Items) {
            CytarixXmlSchemaDefinition xmlItem = (CytarixXmlSchemaDefinition)cboxItemToSelect;
            if (xmlItem.NodeDisplayName == itemSelected.ColumnData) {
              cboxMappedValue.SelectedItem = cboxItemToSelect;
            }
          }
        } else {
          cboxMappedValue.Visibility = Visibility.Hidden;
          txtStaticValue.Visibility = Visibility.Visible;
          txtStaticValue.Text = itemSelected.ColumnData;
        }
      }
    }

    private void ResetDg() {
      // Clearing ItemsSource first makes the grid rebuild even though the same list instance is
      // assigned again.
      ExportColumnDefs.ItemsSource = null;
      ExportColumnDefs.ItemsSource = jobExportMappingsDG;
      // Widths of 75, 125 and 125 go to the first three columns only once the grid has generated
      // columns.
      if (ExportColumnDefs.Columns.Count > 0) {
        ExportColumnDefs.Columns[0].Width = new System.Windows.Controls.DataGridLength(75);
        ExportColumnDefs.Columns[1].Width = new System.Windows.Controls.DataGridLength(125);
        ExportColumnDefs.Columns[2].Width = new System.Windows.Controls.DataGridLength(125);
      }
    }

    private void ckbFromXml_Checked(object sender, RoutedEventArgs e) {
      // The null checks let this handler run before these control fields are assigned, as can
      // happen while the page's XAML is still loading.
      if (cboxMappedValue != null) {
        cboxMappedValue.Visibility = Visibility.Visible;
        cboxMappedValue.SelectedIndex = -1;
      }

      if (txtStaticValue != null) {
        txtStaticValue.Visibility = Visibility.Hidden;
        txtStaticValue.Text = string.Empty;
      }
    }

    private void ckbFromXml_Unchecked(object sender, RoutedEventArgs e) {
      cboxMappedValue.Visibility = Visibility.Hidden;
      txtStaticValue.Visibility = Visibility.Visible;
      txtStaticValue.Text = string.Empty;
      cboxMappedValue.SelectedIndex = -1;
    }


    /// <summary>
    /// Each existing mapping is copied into new objects for both lists, so edits stay local until
    /// Save.
    /// </summary>
    private void ExportColumnDefs_Loaded(object sender, RoutedEventArgs e) {
      if (batchJob.JobExportMappings != null) {
        foreach (var colMap in batchJob.JobExportMappings) {
          this.jobExportMappings.Add(new JobExportMappings {
            FromXML = colMap.FromXML,
            ColumnName = colMap.ColumnName,
            ColumnData = colMap.ColumnData,
            XmlSchemaDefinitionID = colMap.XmlSchemaDefinitionID
          });
          this.jobExportMappingsDG.Add(new JobExportMappingDG {
            FromXML = colMap.FromXML,
            ColumnName = colMap.ColumnName,
            ColumnData = colMap.ColumnData
          });

          ResetDg();
        }
      }
    }

    private void btnViewDetails_Click(object sender, RoutedEventArgs e) {
      var selectedSchema = (CytarixXmlSchemaDefinition)cboxMappedValue.SelectedItem;
      // The button is enabled only while a schema node is selected, so selectedSchema is set here.
      Modal.Show(Modals.Page(new Mappings.ExportNodeDetails(selectedSchema), "View Export Node Details"));
    }

    private void cboxMappedValue_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      btnViewDetails.IsEnabled = cboxMappedValue.SelectedIndex > -1;
    }
  }
}
