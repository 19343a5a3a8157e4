/*
 * Shows an XML schema's nodes as a tree next to the column names of a job's input file, along with
 * any values the job already maps to those nodes. The constructor reads the column names with a
 * reader chosen by file type and delimiter, then fills the tree for the given schema ID. The
 * tree's Loaded handler copies each saved mapping value onto the node with the matching ID.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.ResultGroupings;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.FileProcessing;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ELDALIA.CYTARIX.Batch.Configuration.Mappings
{
    public partial class ImportMappings : Page
    {
        public BatchJob batchJob;
        public List<ImportColumnNames> ImportDataColumns { get; }

        public ImportMappings(BatchJob existingBatchJob, int schemaID)
        {
            InitializeComponent();      

            batchJob = existingBatchJob;

            // Excel is tested first, so an Excel job uses the Excel reader whatever its delimiter
            // ID; every other job that is not fixed-width uses the delimited reader.
            if (batchJob.FileTypeID == new JobFileTypes().GetExcelType().ID)
            {
                ImportDataColumns = new Excel(batchJob).GetColumnNames();
            }
            else if (batchJob.FileDelimitorID == new JobFileTypeDelimitors().GetFixedWidthDelimitor().ID)
            {
                ImportDataColumns = new FixedWidth(batchJob).GetColumnNames();
            }
            else
            {
                ImportDataColumns = new Delimited(batchJob).GetColumnNames();
            }

            tvMappedNodes.ItemsSource<CytarixXmlSchemaDefinition>(schemaID, "SchemaID"
                , x => (x.ParentNodeName , x.NodeName)
                , x => x.RequiredBool
                , x => x.ParentNodeName
                , ImportDataColumns);

            }

        private void tvMappedNodes_Loaded(object sender, RoutedEventArgs e)
        {
            // With no saved mappings, the nodes keep whatever MappingValue the tree gave them.
            if (batchJob.MappedNodesWithValue != null)
            {
                var matchedMappings = batchJob.MappedNodesWithValue;

                foreach (GroupedResult<XmlNodeDefinition> group in tvMappedNodes.ItemsSource)
                {
                    foreach (XmlNodeDefinition node in group.Items)
                    {
                        // Each node is compared with every saved mapping, so if two mappings share
                        // a node ID, the later one in the list wins.
                        foreach (MappedXmlNodes mapping in matchedMappings)
                        {
                            if (node.ID == mapping.CytarixXmlNodeID)
                            {
                                node.MappingValue = mapping.Value;
                            }
                        }
                    }
                }
            }


        }
    }
}
