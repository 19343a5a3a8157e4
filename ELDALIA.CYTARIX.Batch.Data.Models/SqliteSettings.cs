/*
 * Holds two settings, a SingleInstance flag and a SharedDbPath string, and raises PropertyChanged
 * with the property's name whenever either is set, so a bound view stays in step.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ELDALIA.CYTARIX.Batch.Data.Models
{
    public class SqliteSettings : INotifyPropertyChanged
    {
        bool singleInstance;
        string sharedDBPath;

        /// <summary>
        /// The empty constructor leaves SingleInstance false and SharedDbPath null.
        /// </summary>
        public SqliteSettings()
        {
        }        

        public bool SingleInstance
        {
            get { return singleInstance; }
            set
            {
                singleInstance = value;
                OnPropertyChanged();
            }
        }

        public string SharedDbPath
        {
            get { return sharedDBPath; }
            // The event is raised on every set, even when the new value equals the old one.
            set
            {
                sharedDBPath = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string prop = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
