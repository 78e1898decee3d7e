using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Legal representative (or entitled person, or declaring parent): CF/P.IVA kind and P.IVA
    /// (shown with IsSelCfPIvaVisible), fiscal code, surname, name, birth date, birth place (shown
    /// with StatoPVComuneNascVisibile) and residence. The residence is shown when
    /// FlagPresDatiResidenza is ticked; FlagForceResidenza ticks it and hides the box.
    /// </summary>
    public partial class RappresentanteLegaleCtl : BaseCtl
    {
        private RappresentanteLegale _item;
        private ObservableCollection<BaseLookup> _TipoCfPIva;
        private bool _StatoPVComuneNascVisibile = true;
        private bool _IsSelCfPIvaVisible = true;
        private bool _FlagForceResidenza;
        private bool _FlagStatoVisibile = true;
        private string _TitoloResidenza = "RESIDENZA";

        public RappresentanteLegaleCtl()
        {
            InitializeComponent();
            ctlResidenza.Titolo = _TitoloResidenza;
        }

        public RappresentanteLegale Item
        {
            get { return _item; }
            set
            {
                _item = value;
                if (_item != null && _FlagForceResidenza)
                    _item.FlagPresDatiResidenza = true;
                pnlRappresentanteLegale.DataContext = value;
                ctlLuogoNascita.Item = value == null ? null : value.StatoPVComuneNascita;
                ctlResidenza.Item = value == null ? null : value.IndirizzoResidenza;
                NotifyPropertyChanged("Item");
            }
        }

        public ObservableCollection<BaseLookup> TipoCfPIva
        {
            get { return _TipoCfPIva; }
            set
            {
                _TipoCfPIva = value;
                NotifyPropertyChanged("TipoCfPIva");
            }
        }

        public bool StatoPVComuneNascVisibile
        {
            get { return _StatoPVComuneNascVisibile; }
            set
            {
                _StatoPVComuneNascVisibile = value;
                NotifyPropertyChanged("StatoPVComuneNascVisibile");
            }
        }

        public bool IsSelCfPIvaVisible
        {
            get { return _IsSelCfPIvaVisible; }
            set
            {
                _IsSelCfPIvaVisible = value;
                NotifyPropertyChanged("IsSelCfPIvaVisible");
            }
        }

        /// <summary>
        /// When true the residence is always declared: FlagPresDatiResidenza is set on Item (the
        /// DAL reads the residence back only with that flag) and the tick box is hidden.
        /// </summary>
        public bool FlagForceResidenza
        {
            get { return _FlagForceResidenza; }
            set
            {
                _FlagForceResidenza = value;
                if (_item != null && value)
                {
                    _item.FlagPresDatiResidenza = true;
                    BindingExpression binding = BindingOperations.GetBindingExpression(chkResidenza, ToggleButton.IsCheckedProperty);
                    if (binding != null)
                        binding.UpdateTarget();
                }
                NotifyPropertyChanged("FlagForceResidenza");
            }
        }

        /// <summary>
        /// Shows the country and foreign city of the residence.
        /// </summary>
        public bool FlagStatoVisibile
        {
            get { return _FlagStatoVisibile; }
            set
            {
                _FlagStatoVisibile = value;
                ctlResidenza.FlagStatoVisibile = value;
                NotifyPropertyChanged("FlagStatoVisibile");
            }
        }

        public string TitoloResidenza
        {
            get { return _TitoloResidenza; }
            set
            {
                _TitoloResidenza = value;
                ctlResidenza.Titolo = value;
                NotifyPropertyChanged("TitoloResidenza");
            }
        }
    }
}
