/*
 * Holds one export mapping: its ID, the ID of the export it belongs to, the FromXML text, a column
 * name, column data and an optional schema definition ID. Every property, ID included, stores its
 * field and then raises PropertyChanged with its own name, so a bound view follows edits to any of
 * them.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class JobExportMappings : INotifyPropertyChanged
    {
        int id;
        int jobExportID;
        string fromXML;
        string columnName;
        string columnData;
        /// <summary>
        /// Unlike the other IDs, this one is nullable, so it can stay unset while the int IDs
        /// default to 0.
        /// </summary>
        int? xmlSchemaDefinitionID;

        public int ID
        {
            get => id;
            set 
            { 
                id = value;
                OnPropertyChanged();
            }
        }

        public int JobExportID 
        { 
            get => jobExportID;
            set
            {
                jobExportID = value;
                OnPropertyChanged();
            }
        
        }

        public string FromXML 
        { 
            get => fromXML; 
            set
            {
                fromXML = value;
                OnPropertyChanged();
            }
        }

        public string ColumnName 
        { 
            get => columnName;
            set
            {
                columnName = value;
                OnPropertyChanged();
            }
        }

        public string ColumnData 
        { 
            get => columnData; 
            set
            {
                columnData = value;
                OnPropertyChanged();
            }
        }

        public int? XmlSchemaDefinitionID 
        { 
            get => xmlSchemaDefinitionID; 
            set
            {
                xmlSchemaDefinitionID = value;
                OnPropertyChanged();
            }
        
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills prop with the calling property's name, e.g. setting ColumnName
        /// raises the event with "ColumnName"; with no handler attached nothing happens.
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
