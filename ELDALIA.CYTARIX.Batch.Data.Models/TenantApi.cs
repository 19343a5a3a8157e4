/*
 * Holds API connection details, a Url as a Uri plus a user name and key as strings, and raises
 * PropertyChanged with the property's name each time one is set.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ELDALIA.CYTARIX.Batch.Data.Models
{
    public class TenantApi : INotifyPropertyChanged
    {
        Uri url;
        string username;
        string apiKey;

        /// <summary>
        /// The constructor sets nothing, so all three properties start null.
        /// </summary>
        public TenantApi()
        {
        }

        /// <summary>
        /// This is a Uri, while CytarixApiSettings.URL keeps the same kind of setting as a string.
        /// </summary>
        public Uri Url
        {
            get { return url; }
            // Nothing is checked or converted here; a string URL has to be turned into a Uri
            // before it can be assigned.
            set
            {
                url = value;
                OnPropertyChanged();
            }
        }

        public string Username
        {
            get { return username; }
            set
            {
                username = value;
                OnPropertyChanged();
            }
        }

        public string ApiKey
        {
            get { return apiKey; }
            set
            {
                apiKey = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string prop = null)
        {
            // Raising is skipped when no handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
