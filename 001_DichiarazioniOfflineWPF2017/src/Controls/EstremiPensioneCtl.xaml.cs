using System.Collections.ObjectModel;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Pension details: the INPS office (from the Sedi lookup, stored by Id in IdSede; BaseWizard
    /// fills CodiceSede from it on save), category and certificate number.
    /// </summary>
    public partial class EstremiPensioneCtl : BaseCtl
    {
        private EstremiPensione _item;
        private ObservableCollection<BaseLookup> _Sedi;

        public EstremiPensioneCtl()
        {
            InitializeComponent();
            Titolo = "ESTREMI DELLA PENSIONE";
        }

        public EstremiPensione Item
        {
            get { return _item; }
            set
            {
                _item = value;
                pnlEstremiPensione.DataContext = value;
                NotifyPropertyChanged("Item");
            }
        }

        public ObservableCollection<BaseLookup> Sedi
        {
            get { return _Sedi; }
            set
            {
                _Sedi = value;
                NotifyPropertyChanged("Sedi");
            }
        }
    }
}
