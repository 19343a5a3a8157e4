/*
 * Lets the user map import file columns or fixed values onto the nodes of a chosen XML request
 * schema and stores the result on the job. The constructor reads the file's column names with a
 * reader picked by file type and delimiter. Choosing a request type fills the tree with that
 * schema's node definitions, grouped by parent node. When a job is edited, the Loaded handlers
 * reselect the saved schema and copy the saved values into the tree. Saving checks required nodes,
 * rebuilds the job's mapped nodes and moves to ImportCompletedOptions; Back returns to
 * ImportPreview.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using System.Windows;
using System.Windows.Controls;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Data.Models.ResultGroupings;
using System.Collections.Generic;
using System.Linq;
using ELDALIA.CYTARIX.Batch.CustomControls;

namespace ELDALIA.CYTARIX.Batch.Configuration.NewJob
{
    /// <summary>
    /// Interaction logic for MapData.xaml
    /// </summary>
    public partial class MapData : Page
    {

        // properties either way
        public BatchJob batchJob;
        /// <summary>
        /// Column names are read once in the constructor and passed to every tree build, so each
        /// node can tell file columns from typed values; being get-only, they are not reread while
        /// the page is open.
        /// </summary>
        public List<ImportColumnNames> ImportDataColumns { get; }

        public MapData(BatchJob existingBatchJob)
        {
            InitializeComponent();

            //cbox data
            cboxRequestType.ItemsSourceIsRequest<CytarixXmlSchemas>(enabled: true);

            // get info
            batchJob = existingBatchJob;

            // context set
            DataContext = batchJob;

            // get column names
            if (batchJob.FileTypeID == new JobFileTypes().GetExcelType().ID)
            {
                // The reader is chosen in the same order as JobName.MoveNextStep: Excel first,
                // then fixed width by delimiter ID, and any other job is read as delimited.
                ImportDataColumns = new Library.FileProcessing.Excel(batchJob).GetColumnNames();
            }
            else if (batchJob.FileDelimitorID == new JobFileTypeDelimitors().GetFixedWidthDelimitor().ID) {

                ImportDataColumns = new Library.FileProcessing.FixedWidth(batchJob).GetColumnNames();
            }
            else
            {
                ImportDataColumns = new Library.FileProcessing.Delimited(batchJob).GetColumnNames();
            }
        }

        private void cboxRequestType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared; in that case the tree is left as
            // it was.
            if (cboxRequestType.SelectedIndex > -1)
            {
                // The call below selects definitions whose SchemaID equals this schema's ID,
                // orders them by (ParentNodeName, NodeName) and by RequiredBool descending, groups
                // them by ParentNodeName, and passes along the column names for mapping choices.
                var selectedSchema = (CytarixXmlSchemas)cboxRequestType.SelectedItem;

                // Select statement needs to return tupal of groupby then byordering
                tvMappedNodes.ItemsSource<CytarixXmlSchemaDefinition>(ID: selectedSchema.ID, FK: "SchemaID",
                        orderBy: x => (x.ParentNodeName, x.NodeName), orderByDesc: x => x.RequiredBool,
                        groupBy: x => x.ParentNodeName, importDataColumns: ImportDataColumns);

                VersionDefinedFrom.Content = "XML Schema last updated " + selectedSchema.GetLastUpdated();
            }
        }

        private void btnJobSave_Click(object sender, RoutedEventArgs e)
        {
            bool formIsValid = true;

            // Without a request type the tree holds no nodes to check or save.
            if (cboxRequestType.SelectedIndex < 0)
            {
                Modal.Show(Modals.Error("No Request Type has been selected."));
                return;
            }

            // A missing value on any required node fails the form; Modal.Show is called once for
            // each such node, not once overall.
            foreach (GroupedResult<XmlNodeDefinition> items in tvMappedNodes.ItemsSource)
            {
                foreach (var nodeItem in items.Items)
                {
                    if (nodeItem.RequiredBool)
                    {
                        if (!nodeItem.MappingValue.IsNotNullorEmpty())
                        {
                            formIsValid = false;

                            var msg = Modals.Error("Required Mappings are missing");
                            Modal.Show(msg);
                        }
                    }
                }
            }

            if (formIsValid)
            {
                var currentSchemaSelected = ((CytarixXmlSchemas)cboxRequestType.SelectedItem);
                // Only nodes with a value, or nodes whose XPath starts with "~", become pairs;
                // other unmapped nodes are dropped.
                List<MappedXmlNodes> pairs = new List<MappedXmlNodes>();
                foreach (GroupedResult<XmlNodeDefinition> group in tvMappedNodes.ItemsSource)
                {
                    foreach (var item in group.Items)
                    {
                        if (item.MappingValue.IsNotNullorEmpty())
                        {
                            // IsFileImportData is "True" when the value exactly matches one of the
                            // node's import column names, for example a column named AccountNo,
                            // and "False" for a typed value such as ABC.
                            ImportColumnNames importMatch = item.ImportColumnNames.Where(x => x.Name == item.MappingValue).FirstOrDefault();
                            pairs.Add(new MappedXmlNodes()
                            {
                                SchemaID = currentSchemaSelected.ID,
                                CytarixXmlNodeID = item.ID,
                                Value = item.MappingValue,
                                IsFileImportData = importMatch != null ? "True" : "False"
                            });
                        }
                        else if (item.XPath.StartsWith("~"))
                        {
                            // Nodes whose XPath starts with "~" are saved even without a value,
                            // keeping that empty value and IsFileImportData "False".
                            pairs.Add(new MappedXmlNodes()
                            {
                                SchemaID = currentSchemaSelected.ID,
                                CytarixXmlNodeID = item.ID,
                                Value = item.MappingValue,
                                IsFileImportData = "False"
                            });
                        }
                    }
                }
                // Replaces any previously saved mappings for the job in full.
                batchJob.MappedNodesWithValue = pairs;

                MoveNextStep();
            }
        }

        private void MoveNextStep()
        {
            new NavigateTo(Application.Current.MainWindow).Page(this, new ImportCompletedOptions(batchJob));
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Goes back without writing the tree's values to MappedNodesWithValue, so only
            // mappings from the last valid save remain on the job.
            new NavigateTo(Application.Current.MainWindow).Page(this, new ImportPreview(batchJob, false));
        }

        private void cboxRequestType_Loaded(object sender, RoutedEventArgs e)
        {
            // When editing, the schema is taken from the first saved mapping. All saved pairs are
            // assumed to share one SchemaID. An empty list selects no schema.
            if(batchJob.MappedNodesWithValue != null && batchJob.MappedNodesWithValue.Any())
            {
                List<MappedXmlNodes> pairs = batchJob.MappedNodesWithValue;
                // The schema is matched against the combo items by ID, not by the object returned.
                // Setting SelectedItem raises SelectionChanged, which fills the tree.
                var schema = new CytarixXmlSchemas().GetItemByID(pairs.FirstOrDefault().SchemaID);
                foreach (CytarixXmlSchemas node in cboxRequestType.Items)
                {
                    if(node.ID == schema.ID)
                    {
                        cboxRequestType.SelectedItem = node;
                    }
                }
            }
        }

        private void tvMappedNodes_Loaded(object sender, RoutedEventArgs e)
        {
            // Copies saved values onto tree nodes by node ID; if two pairs share a node ID, the
            // later one wins. This relies on the tree already having an ItemsSource when it loads.
            if (batchJob.MappedNodesWithValue != null && batchJob.MappedNodesWithValue.Any())
            {
                List<MappedXmlNodes> pairs = batchJob.MappedNodesWithValue;
                foreach (GroupedResult<XmlNodeDefinition> group in tvMappedNodes.ItemsSource)
                {
                    foreach (var item in group.Items)
                    {
                        foreach (var mappedItem in pairs)
                        {
                            if (item.ID == mappedItem.CytarixXmlNodeID)
                            {
                                item.MappingValue = mappedItem.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared across all instances and taken from the main window when the class is first used;
        /// Modal is the instance the save handler shows its errors through.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        private static MessagePassThrough MessagePass = mainWin.MsgPass;
    }
}
