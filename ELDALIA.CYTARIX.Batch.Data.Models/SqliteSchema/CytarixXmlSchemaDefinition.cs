/*
 * Describes one XML schema node: its parent, display and node names, description, XPath, data
 * type, and required and hidden flags kept as text. Each string setter stores its field and then
 * raises PropertyChanged, named after the property through CallerMemberName. HiddenBool and
 * RequiredBool read and write the same text fields as booleans.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class CytarixXmlSchemaDefinition : INotifyPropertyChanged
    {
        /// <summary>
        /// ID and SchemaID are auto-properties and raise no change event when set.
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
        string hidden;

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


        public string Hidden
        {
            get { return hidden; }
            set
            {
                hidden = value;
                OnPropertyChanged();
            }
        }

        public bool HiddenBool
        {
            get
            {
                // A null flag counts as false rather than reaching ToUpper.
                if (this.hidden != null)
                {
                    // Upper-casing first makes the test ignore case: "true", "True" and "TRUE" all
                    // give true, while "yes" or "1" give false.
                    return this.hidden.ToUpper() == "TRUE";
                }
                return false;
            }
            set
            {
                // Writes the field directly, so setting HiddenBool raises no PropertyChanged for
                // Hidden or HiddenBool; the stored text is always "True" or "False".
                this.hidden = value ? "True" : "False";
            }
        }

        public bool RequiredBool
        {
            get
            {
                // Same rule as HiddenBool: null, or any text other than "true" in any case, reads
                // as false.
                if (this.required != null)
                {
                    return this.required.ToUpper() == "TRUE";
                }
                return false;
            }
            set
            {
                this.required = value ? "True" : "False";
            }
        }

        public override string ToString()
        {
            return this.NodeDisplayName;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// prop defaults to the calling member's name, e.g. "Description" when called from that
        /// setter.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string prop = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

    }
}
