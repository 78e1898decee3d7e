/*
 * Shows the contact data of a Contatto, with flags for showing the fax and mobile fields.
 */
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Contacts (telephone, mobile, fax, email, PEC) of a Contatto.
    /// </summary>
    public partial class ContattiCtl : BaseCtl
    {
        private Contatto _item;
        private bool _FaxVisibile = true;
        private bool _CellulareVisibile = true;

        public ContattiCtl()
        {
            InitializeComponent();
        }

        public Contatto Item
        {
            get { return _item; }
            set
            {
                _item = value;
                // The panel binds to the contact itself, so setting Item rebinds every field, and
                // null clears them.
                pnlContatti.DataContext = value;
                NotifyPropertyChanged("Item");
            }
        }

        public bool FaxVisibile
        {
            get { return _FaxVisibile; }
            // Both flags start true. Setting one only raises PropertyChanged; nothing in this
            // class hides a field.
            set
            {
                _FaxVisibile = value;
                NotifyPropertyChanged("FaxVisibile");
            }
        }

        public bool CellulareVisibile
        {
            get { return _CellulareVisibile; }
            set
            {
                _CellulareVisibile = value;
                NotifyPropertyChanged("CellulareVisibile");
            }
        }
    }
}
