/*
 * Binds an identity document to this control. Assigning Item makes the Documento the DataContext,
 * so the XAML bindings read and write it directly. TipiDocumento holds a lookup list that the view
 * can bind to. Both properties report changes through NotifyPropertyChanged.
 */
using DichiarazioniOfflineWPF2017.Model;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Logica di interazione per DocumentoCtl.xaml
    /// </summary>
    public partial class DocumentoCtl : BaseCtl
    {
        private Documento _item;
        private ObservableCollection<BaseLookup> _TipiDocumento;

        public DocumentoCtl()
        {
            InitializeComponent();
            // The heading is set once, after the XAML has been loaded.
            Titolo = "DOCUMENTO DI RICONOSCIMENTO";
        }

        public Documento Item
        {
            get { return _item; }
            set
            {
                // Assigning the same instance again does nothing, so the bindings are not reset
                // and no notification fires.
                if (value != _item)
                {
                    _item = value;
                    this.DataContext = value;
                    NotifyPropertyChanged("Item");
                }
            }
        }

        public ObservableCollection<BaseLookup> TipiDocumento
        {
            get { return _TipiDocumento; }
            set
            {
                // Unlike Item, this setter notifies even when the same collection is assigned
                // again.
                _TipiDocumento = value;
                NotifyPropertyChanged("TipiDocumento");
            }
        }
    }
}
