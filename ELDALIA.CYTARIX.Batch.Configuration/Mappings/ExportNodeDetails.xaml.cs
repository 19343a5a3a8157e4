/*
 * Fills a page's text fields with one XML schema node's data type, description, display name, node
 * name, parent node name and XPath, copied once in the constructor so later changes to the
 * definition are not shown.
 */
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.Configuration.Mappings
{
    public partial class ExportNodeDetails : Page
    {
        public ExportNodeDetails(CytarixXmlSchemaDefinition schemaDefinition)
        {
            InitializeComponent();

            DataType.Text = schemaDefinition.DataType;
            Description.Text = schemaDefinition.Description;
            NodeDisplayName.Text = schemaDefinition.NodeDisplayName;
            NodeName.Text = schemaDefinition.NodeName;
            ParentNode.Text = schemaDefinition.ParentNodeName;
            Xpath.Text = schemaDefinition.XPath;
        }
    }
}
