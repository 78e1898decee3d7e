using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// One ACC/AS/PS hospital stay being entered: institute, start date, end date (shown with
    /// IsPeriodoALVisibile) and fee (shown with IsImportoRettaVisibile). The view model adds it to
    /// its list.
    /// </summary>
    public partial class RicoveroASPSCtl : BaseCtl
    {
        private RicoveroACCASPS _item;
        private bool _IsImportoRettaVisibile = true;
        private bool _IsPeriodoALVisibile = true;

        public RicoveroASPSCtl()
        {
            InitializeComponent();
        }

        public RicoveroACCASPS Item
        {
            get { return _item; }
            set
            {
                _item = value;
                pnlRicoveroASPS.DataContext = value;
                NotifyPropertyChanged("Item");
            }
        }

        public bool IsImportoRettaVisibile
        {
            get { return _IsImportoRettaVisibile; }
            set
            {
                _IsImportoRettaVisibile = value;
                NotifyPropertyChanged("IsImportoRettaVisibile");
            }
        }

        public bool IsPeriodoALVisibile
        {
            get { return _IsPeriodoALVisibile; }
            set
            {
                _IsPeriodoALVisibile = value;
                NotifyPropertyChanged("IsPeriodoALVisibile");
            }
        }
    }
}
