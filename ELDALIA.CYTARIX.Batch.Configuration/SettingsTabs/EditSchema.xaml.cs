/*
 * Hosts the tree of XML node definitions for one schema and lets the user add or edit nodes
 * through modal pages. The constructor and the add-success callback load the tree the same way, so
 * a newly added node appears without reopening the page. Shared UI services (spinner, modal host,
 * message pass-through) come from the main window through static fields. Adding opens the editor
 * with Show and success and failure callbacks, while editing swaps the modal content with
 * ChangePage and passes no callbacks.
 */
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.Configuration.SettingsTabs
{
    /// <summary>
    /// Interaction logic for EditSchema.xaml
    /// </summary>
    public partial class EditSchema : Page
    {
        /// <summary>
        /// Static initialisers run once per type, so Application.Current.MainWindow must already be
        /// a MainWindow when this class is first touched, or the cast throws.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        private static MessagePassThrough MessagePass = mainWin.MsgPass;
        private CytarixXmlSchemas Schema { get; }
        public EditSchema(CytarixXmlSchemas schema)
        {
            InitializeComponent();
            this.Height = 500;
            this.Width = 600;
            Schema = schema;
            // Clearing ItemsSource first resets the control before the extension assigns new
            // items.
            CytarixSchemaDetails.ItemsSource = null;
            // Binds the tree to CytarixXmlSchemaDefinition rows for this schema's ID under the
            // "SchemaID" key, passing NodeName and ParentNodeName as selectors and "*" as the last
            // argument.
            TreeviewExtensions.ItemsSource<CytarixXmlSchemaDefinition>(CytarixSchemaDetails
                                        , Schema.ID
                                        , "SchemaID"
                                        , x => x.NodeName
                                        , x => x.ParentNodeName
                                        , "*");
        }

        // Button Calls
        #region btnAddNode Events
        private void btnAddNode_Click(object sender, RoutedEventArgs e)
        {
            // A null node tells AddEditXmlNode to create rather than edit; the first callback
            // refreshes the tree and the last one reports the failure.
            Modal.Show(Modals.PageCustomButtons(new AddEditXmlNode(Schema, null)
                                        , $"Add New XML Node"
                                        , () => { XmlNodeAdded(); }
                                        , null
                                        , () => { XmlNodeAddFailed(); }
                                        ));
        }

        private void XmlNodeAdded()
        {
            CytarixSchemaDetails.ItemsSource = null;
            TreeviewExtensions.ItemsSource<CytarixXmlSchemaDefinition>(CytarixSchemaDetails
                                        , Schema.ID
                                        , "SchemaID"
                                        , x => x.NodeName
                                        , x => x.ParentNodeName
                                        , "*");
        }

        private void XmlNodeAddFailed()
        {
            // The error text is whatever MessagePass holds when the failure callback fires.
            Modal.Show(Modals.Error(MessagePass.GetMessage()));
        }
        #endregion

        #region editNode Events
        private void editNode_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the node ID as text; int.Parse throws if it is null-derived
            // or not numeric, and a null Tag throws on ToString.
            string result = ((Button)sender).Tag.ToString();
            CytarixXmlSchemaDefinition nodeToEdit = new CytarixXmlSchemaDefinition().GetItemByID(int.Parse(result));
            // Replaces the current modal page instead of opening a new one; no refresh callback is
            // attached here.
            Modal.ChangePage(Modals.Page(new AddEditXmlNode(Schema, nodeToEdit), $"Edit " + nodeToEdit.NodeDisplayName + " XML Node"));
        }
        #endregion
    }
}
