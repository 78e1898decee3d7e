using System;
using System.Collections.ObjectModel;
using DichiarazioniOfflineWPF2017.Model;
using GalaSoft.MvvmLight.Messaging;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Holder of the benefit: fiscal code, surname, name, birth date, marital status (TipoStatoCivile
    /// lookup) and the declaration's death date. A new birth date is written to Item first and then
    /// announced with TITOLARE_DATANASCITA_CHANGE, in both the Sender and the Notification slot,
    /// because ICLAV_View reads the Notification and the other views read the Sender.
    /// </summary>
    public partial class TitolareCtl : BaseCtl
    {
        public const string TITOLARE_DATANASCITA_CHANGE = "TITOLARE_DATANASCITA_CHANGE";

        private Titolare _item;
        private ObservableCollection<BaseLookup> _TipoStatoCivile;

        public TitolareCtl()
        {
            InitializeComponent();
            Titolo = "DATI DEL TITOLARE";
        }

        public Titolare Item
        {
            get { return _item; }
            set
            {
                _item = value;
                pnlTitolare.DataContext = value;
                NotifyPropertyChanged("Item");
                // Only refreshes the picker: a binding pushing the value to its target does not
                // call the setter below, so loading an Item sends no message.
                NotifyPropertyChanged("DataNascita");
            }
        }

        public ObservableCollection<BaseLookup> TipoStatoCivile
        {
            get { return _TipoStatoCivile; }
            set
            {
                _TipoStatoCivile = value;
                NotifyPropertyChanged("TipoStatoCivile");
            }
        }

        /// <summary>
        /// The holder's birth date, edited through the control so that the model is already
        /// updated when the message is read.
        /// </summary>
        public DateTime? DataNascita
        {
            get { return _item == null ? null : _item.DataNascita; }
            set
            {
                if (_item == null || _item.DataNascita == value)
                    return;
                _item.DataNascita = value;
                NotifyPropertyChanged("DataNascita");
                Messenger.Default.Send(new NotificationMessage(TITOLARE_DATANASCITA_CHANGE, TITOLARE_DATANASCITA_CHANGE));
            }
        }
    }
}
