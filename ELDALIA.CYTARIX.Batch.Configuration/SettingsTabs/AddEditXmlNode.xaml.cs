/*
 * Edits one XML node definition that belongs to a schema, shown inside the main window's modal.
 * The constructor binds the schema and node objects to two grids. It also fills the mapping-code
 * dropdown with custom actions whose type matches the schema's direction. The XPath box and that
 * dropdown swap visibility: an XPath starting with "~" shows the dropdown, and picking index 1 in
 * the dropdown returns to free text. Saving validates the form, inserts or updates the node, and
 * goes back to the schema editor.
 */
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.Configuration.SettingsTabs
{

    public partial class AddEditXmlNode : Page
    {
      
        /// <summary>
        /// Static fields are initialized once, in textual order, the first time this page type is
        /// used, so the main window must already exist by then. Spinner, Modal and MessagePass read
        /// from mainWin, so they rely on it being assigned first.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        
        private static MessagePassThrough MessagePass = mainWin.MsgPass;


        public CytarixXmlSchemaDefinition xmlNodeDef { get; set; }
        public CytarixXmlSchemas xmlSchemas { get; set; }


        public AddEditXmlNode(CytarixXmlSchemas cytarixXmlSchemas = null, CytarixXmlSchemaDefinition cytarixXmlSchemaDefinition = null)
        {
            InitializeComponent();
            xmlSchemas = cytarixXmlSchemas;
            gridSchema.DataContext = xmlSchemas;

            // A null definition means a new node is being added. The save handler tells adding
            // from editing by whether ID is 0.
            xmlNodeDef = cytarixXmlSchemaDefinition == null ? new CytarixXmlSchemaDefinition() : cytarixXmlSchemaDefinition;
            gridSchemaNode.DataContext = xmlNodeDef;

          List<ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions> customActions;

            // IsRequest is a string, so only the exact text "True" selects Import actions; any
            // other value, including "true", falls to Export. The schema argument must be non-null
            // here because this property is read from it.
            if(xmlSchemas.IsRequest == "True")
            {
                customActions = new ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions().GetList().Where(x => x.ActionType == "Import").ToList();
            }
            else
            {
                customActions = new ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions().GetList().Where(x => x.ActionType == "Export").ToList();
            }

            foreach(ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema.CustomActions customAction in customActions)
            {
                // Tag holds the action name so that the dropdown handlers can match it against the
                // node's XPath and copy it into XPath.
                ddlMappingCode.Items.Add(new System.Windows.Controls.ComboBoxItem
                {
                    Content = customAction.ActionName,
                    Tag = customAction.ActionName
                });
            }

    }

        private void btnXmlNodeDefSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool formValid = true;
            Required reqRule = new Required();

            // Validate Parent Node Name
            ValidationResult resParentName = reqRule.Validate(txtParentNodeName.Text, System.Globalization.CultureInfo.CurrentCulture);
            // Each field is checked on its own without stopping at the first failure, so every
            // empty field gets its message in one click.
            if (!resParentName.IsValid)
            {
                formValid = false;
                FormValidation.ShowInvalidControlMessage(txtParentNodeName, resParentName.ErrorContent);
            }

            ValidationResult resNodeName = reqRule.Validate(txtNodeName.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!resNodeName.IsValid)
            {
                formValid = false;
                FormValidation.ShowInvalidControlMessage(txtNodeName, resNodeName.ErrorContent);
            }

            ValidationResult resNodeDisplayName = reqRule.Validate(txtNodeDisplayName.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!resNodeDisplayName.IsValid)
            {
                formValid = false;
                FormValidation.ShowInvalidControlMessage(txtNodeDisplayName, resNodeDisplayName.ErrorContent);
            }

            ValidationResult resDescription = reqRule.Validate(txtDescription.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!resDescription.IsValid)
            {
                formValid = false;
                FormValidation.ShowInvalidControlMessage(txtDescription, resDescription.ErrorContent);
            }

            ValidationResult resXPath = reqRule.Validate(txtXPath.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!resXPath.IsValid)
            {
                formValid = false;
                FormValidation.ShowInvalidControlMessage(txtXPath, resXPath.ErrorContent);
            }

            ValidationResult resDataType = reqRule.Validate(txtDataType.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!resDataType.IsValid)
            {
                formValid = false;
                FormValidation.ShowInvalidControlMessage(txtDataType, resDataType.ErrorContent);
            }


            // Save the data if the form is valid..
            if (formValid)
            {
                // Required is kept both as text and as a bool, and both are set together so they
                // stay in step.
                if (ckbRequired.IsChecked.Value)
                {
                    xmlNodeDef.Required = "True";
                    xmlNodeDef.RequiredBool = true;
                }
                else
                {
                    xmlNodeDef.Required = "False";
                    xmlNodeDef.RequiredBool = false;
                }
                
                // Ties the node to its parent schema before it is written.
                xmlNodeDef.SchemaID = xmlSchemas.ID;
                
                // An ID of 0 marks a node not yet stored, so it is inserted; any other ID updates
                // the existing row. On an exception the error is shown in a message box and the
                // page stays open with the entered values.
                if (xmlNodeDef.ID == 0)
                {
                    try
                    {
                        xmlNodeDef.InsertItem();
                        Modal.ChangePage(Modals.Page(new EditSchema(xmlSchemas), "Edit XML Schema"));
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        xmlNodeDef.UpdateItem();
                        Modal.ChangePage(Modals.Page(new EditSchema(xmlSchemas), "Edit XML Schema"));
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        private void btnXmlNodeDefCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Returns to the schema editor without inserting or updating the node.
            Modal.ChangePage(Modals.Page(new EditSchema(xmlSchemas), "Edit XML Schema"));
        }

        private void txtXPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This handler only switches to the dropdown; the way back is through
            // ddlMappingCode_SelectionChanged. Custom action names must start with "~", so this
            // prefix marks an XPath that holds an action name.
            if (txtXPath.Text.StartsWith("~"))
            {
                ddlMappingCode.Visibility = Visibility.Visible;
                txtXPath.Visibility = Visibility.Hidden;
            }
        }

        private void ddlMappingCode_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           // Runs on every visibility change, both to visible and to hidden. It selects the item
           // whose Tag equals the stored XPath; if several match, the last one wins, and if none
           // match, the selection is left unchanged.
           foreach(System.Windows.Controls.ComboBoxItem item in ddlMappingCode.Items)
            {
                if(item.Tag.ToString() == this.xmlNodeDef.XPath)
                {
                    ddlMappingCode.SelectedItem = item;
                }
            }
        }

        private void ddlMappingCode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Index 1 switches back to free-text entry and clears the XPath box. Because the empty
            // text does not start with "~", TextChanged leaves the text box visible.
            if (ddlMappingCode.SelectedIndex == 1)
            {
                ddlMappingCode.Visibility = Visibility.Hidden;
                txtXPath.Visibility = Visibility.Visible;
                txtXPath.Text = string.Empty;
            }
            else
            {
                // Any other selection copies the chosen action name into the node's XPath, which
                // is then written when the node is saved.
                System.Windows.Controls.ComboBoxItem item =  (System.Windows.Controls.ComboBoxItem)ddlMappingCode.SelectedItem;
                if(this.xmlNodeDef != null)
                {
                    this.xmlNodeDef.XPath = item.Tag.ToString();
                }
            }
        }
    }
}
