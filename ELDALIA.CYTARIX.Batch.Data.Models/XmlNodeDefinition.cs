/*
 * Defines the types used to describe and map XML nodes. XmlNodeDefinition has the same node fields
 * as a schema node definition, and adds a mapping value, a hidden string and a list of import
 * column names; its string setters raise PropertyChanged. Two grouping classes pair a lookup of
 * CytarixXmlSchemaDefinition objects with a node list, one listing schema definitions and the
 * other XmlNodeDefinition objects. The remaining classes carry a fixed-width column, an import
 * column name and a mapped node value.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;

namespace ELDALIA.CYTARIX.Batch.Data.Models
{
    public class XmlNodeDefinition : INotifyPropertyChanged
    {
        /// <summary>
        /// ID and SchemaID raise no change event when set.
        /// </summary>
        public int ID { get; set; }
        public int SchemaID { get; set; }
        string parentNodeName;
        string nodeDisplayName;
        string nodeName;
        string description;
        string xPath;
        string dataType;
        string required;
        public string ParentNodeName
        {
            get { return parentNodeName; }
            set
            {
                parentNodeName = value;
                OnPropertyChanged();
            }
        }

        public string NodeDisplayName
        {
            get { return nodeDisplayName; }
            set
            {
                nodeDisplayName = value;
                OnPropertyChanged();
            }
        }

        public string NodeName
        {
            get { return nodeName; }
            set
            {
                nodeName = value;
                OnPropertyChanged();
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged();
            }
        }

        public string XPath
        {
            get { return xPath; }
            set
            {
                xPath = value;
                OnPropertyChanged();
            }
        }

        public string DataType
        {
            get { return dataType; }
            set
            {
                dataType = value;
                OnPropertyChanged();
            }
        }

        public string Required
        {
            get { return required; }
            set
            {
                required = value;
                OnPropertyChanged();
            }
        }

        public bool RequiredBool
        {
            get
            {
                 // Upper-casing first makes "true", "True" and "TRUE" all read as true, while any
                 // other text reads as false. There is no setter, so change Required instead.
                 return this.required.ToUpper() == "TRUE";
            }
        }

        /// <summary>
        /// MappingValue and Hidden are auto-properties, so setting them raises no PropertyChanged,
        /// and Hidden here has no boolean counterpart.
        /// </summary>
        public string MappingValue { get; set; }        
        public string Hidden { get; set; }

        public List<ImportColumnNames> ImportColumnNames { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string prop = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }

    public class XmlRequestNodesGrouped
    {

        /// <summary>
        /// Keyed by object, so group keys of any type fit.
        /// </summary>
        public System.Linq.Lookup<object, CytarixXmlSchemaDefinition> GroupName { get; set; }
        public List<CytarixXmlSchemaDefinition> NodeDefs { get; set; }
    }

    public class XmlMappedNodesGrouped
    {

        public System.Linq.Lookup<object, CytarixXmlSchemaDefinition> GroupName { get; set; }
        public List<XmlNodeDefinition> NodeDefs { get; set; }
    }

    public class FixedWidthColumnDefinition
    {
        public string Name { get; set; }
        public int Width { get; set; }
    }

    public class ImportColumnNames
    {
        public string Name { get; set; }
        /// <summary>
        /// Returns Name, so formatting or listing the object shows the column name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }

    public class MappedXmlNodes
    {
        public string Value { get; set; }
        public int CytarixXmlNodeID { get; set; }
        public int SchemaID { get; set; }
        /// <summary>
        /// Backing field shared by IsFileImportData and IsFileImportDataBool, so both always read
        /// the same text.
        /// </summary>
        string isFileImportData;

        public bool IsFileImportDataBool
        {
            get
            {
                // Compares ignoring case: "TRUE" or "true" give true, and anything else gives
                // false.
                return this.isFileImportData.ToUpper() == "TRUE";
            }
        }

        public string IsFileImportData
        {
            get { return this.isFileImportData; }
            set { this.isFileImportData = value; }
        }
    }
}
