/*
 * Edits an institute record. Assigning Item makes it the DataContext, then passes its Indirizzo
 * and Contatto objects to the nested address and contact controls. For this context the address
 * control hides the state flag, and the contact control hides the fax and mobile fields and gets
 * its own heading.
 */
using DichiarazioniOfflineWPF2017.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Logica di interazione per IstitutoCtl.xaml
    /// </summary>
    public partial class IstitutoCtl : BaseCtl
    {
        private Istituto _item;

        public IstitutoCtl()
        {
            InitializeComponent();
        }

        public Istituto Item
        {
            get { return _item; }
            set
            {
                // Only a new instance triggers setup. SetupControl reads members of _item, so the
                // value assigned here must not be null.
                if (value != _item)
                {
                    _item = value;
                    this.DataContext = value;
                    // Setup runs before the Item notification, so listeners find the nested
                    // controls already filled in.
                    SetupControl();
                    NotifyPropertyChanged("Item");
                }
            }
        }

        private void SetupControl()
        {
            Titolo = "ISTITUTO";
            ctlIndirizzo.Item = _item.Indirizzo;
            ctlIndirizzo.FlagStatoVisibile = false;
            ctlContatti.Item = _item.Contatto;
            ctlContatti.Titolo = "CONTATTI ISTITUTO (almeno uno obbligatorio)";
            ctlContatti.FaxVisibile = false;
            ctlContatti.CellulareVisibile = false;
        }
    }
}
