/*
 * Edits one address bound to the panel through Item; FlagStatoVisibile and FlagAllowSelectItalia
 * are announced so the view's bindings can react. Changing FlagAllowSelectItalia also announces
 * Stati, whose list is rebuilt on each read.
 */
using System.Collections.Generic;
using System.Linq;
using DichiarazioniOfflineWPF2017.BL;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// An address: country (from the Stati lookup, Italy left out when not allowed), street, CAP,
    /// province, comune and foreign city.
    /// </summary>
    public partial class IndirizzoCtl : BaseCtl
    {
        private Indirizzo _item;
        private bool _FlagStatoVisibile = true;
        private bool _FlagAllowSelectItalia = true;

        public IndirizzoCtl()
        {
            InitializeComponent();
        }

        public Indirizzo Item
        {
            get { return _item; }
            set
            {
                _item = value;
                // The panel's fields bind to the new address; with null they are left without a
                // source.
                pnlIndirizzo.DataContext = value;
                NotifyPropertyChanged("Item");
            }
        }

        public bool FlagStatoVisibile
        {
            get { return _FlagStatoVisibile; }
            set
            {
                _FlagStatoVisibile = value;
                NotifyPropertyChanged("FlagStatoVisibile");
            }
        }

        public bool FlagAllowSelectItalia
        {
            get { return _FlagAllowSelectItalia; }
            set
            {
                _FlagAllowSelectItalia = value;
                NotifyPropertyChanged("FlagAllowSelectItalia");
                // Stati has no backing field, so this notification makes bindings read it again
                // with the new filter.
                NotifyPropertyChanged("Stati");
            }
        }

        public IEnumerable<BaseLookup> Stati
        {
            // Each read queries the lookup layer again; when FlagAllowSelectItalia is false,
            // entries whose Codice is "I" are dropped.
            get { return new LookupBL().BaseLookupGet("Stati").Where(x => FlagAllowSelectItalia || x.Codice != "I"); }
        }
    }
}
