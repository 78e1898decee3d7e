/*
 * Base for the form user controls: it holds a Titolo and the BaseDichiarazione being edited, and
 * raises PropertyChanged for them and for the properties of derived controls.
 */
using System.ComponentModel;
using System.Windows.Controls;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Base of the user controls: a title, the declaration being edited and property notification.
    /// </summary>
    public class BaseCtl : UserControl, INotifyPropertyChanged
    {
        private string _Titolo;
        private BaseDichiarazione _BaseDichiarazione;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Titolo
        {
            get { return _Titolo; }
            set
            {
                _Titolo = value;
                NotifyPropertyChanged("Titolo");
            }
        }

        public BaseDichiarazione BaseDichiarazione
        {
            get { return _BaseDichiarazione; }
            set
            {
                _BaseDichiarazione = value;
                NotifyPropertyChanged("BaseDichiarazione");
            }
        }

        /// <summary>
        /// Property names are plain strings and must match the property exactly, or bound views
        /// will not refresh.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
