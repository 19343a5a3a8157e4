/*
 * Describes one XML schema by name, last-updated text, an enabled flag and a request flag. Only
 * SchemaName raises PropertyChanged; the other properties are plain. ToString returns the schema
 * name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class CytarixXmlSchemas : INotifyPropertyChanged
    {
        public int ID { get; set; }
        private string schemaName;
        public string SchemaName
        {
            get
            {
                return schemaName;
            }
            set
            {
                schemaName = value;
                OnPropertyChanged();
            }
        }

        public string LastUpdated { get; set; }
        private string  enabled;
        public string Enabled
        { 
            get 
            { 
                return this.enabled; 
            }
            set 
            { 
                // Stores the text without raising PropertyChanged, so listeners are not told when
                // Enabled, and with it EnabledBool, changes.
                this.enabled = value;        
            }
        }

        public bool EnabledBool
        {
            get
            {
                // Any exception, such as ToUpper on a null Enabled, is caught and read as false;
                // otherwise "true" in any case gives true.
                try
                {
                    return this.enabled.ToUpper() == "TRUE";
                }
                catch
                {
                   return false;
                }                
            }
        }

        public string IsRequest { get; set; }

        public override string ToString()
        {
            return this.schemaName;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// OnPropertyChanged is public here, so code outside the class can raise the event for any
        /// name it passes.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
