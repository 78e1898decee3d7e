using System.Collections.ObjectModel;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Who presents the declaration: kind of subject (TipiPresentatore lookup) with its free
    /// description, fiscal code, surname, name and birth date.
    /// </summary>
    public partial class PresentatoreCtl : BaseCtl
    {
        private Presentatore _item;
        private ObservableCollection<BaseLookup> _TipiPresentatore;

        public PresentatoreCtl()
        {
            InitializeComponent();
            Titolo = "DATI DEL PRESENTATORE";
        }

        public Presentatore Item
        {
            get { return _item; }
            set
            {
                _item = value;
                pnlPresentatore.DataContext = value;
                NotifyPropertyChanged("Item");
            }
        }

        public ObservableCollection<BaseLookup> TipiPresentatore
        {
            get { return _TipiPresentatore; }
            set
            {
                _TipiPresentatore = value;
                NotifyPropertyChanged("TipiPresentatore");
            }
        }
    }
}
