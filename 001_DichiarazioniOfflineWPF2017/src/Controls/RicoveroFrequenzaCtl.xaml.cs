using System;
using System.Linq;
using System.Windows;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Service;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Hospital stays of one year for ICRIC Frequenza: not hospitalised (Gratuito, text
    /// NoRicoveroText), hospitalised in listed periods (InPassatoGratuito, Periodi) or hospitalised
    /// since a date (AttualmenteRicoverato, DataAttualRicovero). A period is checked as in
    /// RicoveroCtl with ValidationUtils.ValidaDatePeriodoRicovero; its errors are shown between
    /// BeforeShowError and AfterShowError, otherwise it is inserted in Item.Periodi in Dal order.
    /// </summary>
    public partial class RicoveroFrequenzaCtl : BaseCtl
    {
        private Ricovero _item;
        private int _AnnoRiferimento;
        private bool _IsSollecito;
        private bool _IsAnnoCorrente;
        private bool _IsCurrentYearEqualAnnoCampagna = true;
        private string _NoRicoveroText = "Non è stato ricoverato";

        public event RoutedEventHandler AfterShowError;
        public event RoutedEventHandler BeforeShowError;

        public RicoveroFrequenzaCtl()
        {
            InitializeComponent();
        }

        public Ricovero Item
        {
            get { return _item; }
            set
            {
                _item = value;
                pnlRicovero.DataContext = value;
                NotifyPropertyChanged("Item");
            }
        }

        /// <summary>
        /// The year of the stays: it sets the title and presets the pickers to January of that
        /// year, as RicoveroCtl does.
        /// </summary>
        public int AnnoRiferimento
        {
            get { return _AnnoRiferimento; }
            set
            {
                _AnnoRiferimento = value;
                Titolo = string.Format("RICOVERI ANNO {0}", value);
                dpDal.SelectedDate = new DateTime(value, 1, 1);
                dpAl.SelectedDate = new DateTime(value, 1, 31);
                NotifyPropertyChanged("AnnoRiferimento");
            }
        }

        public bool IsSollecito
        {
            get { return _IsSollecito; }
            set
            {
                _IsSollecito = value;
                NotifyPropertyChanged("IsSollecito");
            }
        }

        public bool IsAnnoCorrente
        {
            get { return _IsAnnoCorrente; }
            set
            {
                _IsAnnoCorrente = value;
                NotifyPropertyChanged("IsAnnoCorrente");
            }
        }

        /// <summary>
        /// Kept as RicoveroCtl keeps it: set by the views, not used by the checks.
        /// </summary>
        public bool IsCurrentYearEqualAnnoCampagna
        {
            get { return _IsCurrentYearEqualAnnoCampagna; }
            set
            {
                _IsCurrentYearEqualAnnoCampagna = value;
                NotifyPropertyChanged("IsCurrentYearEqualAnnoCampagna");
            }
        }

        public string NoRicoveroText
        {
            get { return _NoRicoveroText; }
            set
            {
                _NoRicoveroText = value;
                NotifyPropertyChanged("NoRicoveroText");
            }
        }

        private void btnInserisci_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_item == null || !dpDal.SelectedDate.HasValue || !dpAl.SelectedDate.HasValue)
                    return;

                DateTime dal = dpDal.SelectedDate.Value;
                DateTime al = dpAl.SelectedDate.Value;
                var errors = ValidationUtils.ValidaDatePeriodoRicovero(_item.Periodi.OrderBy(x => x.Dal).ToList(), BaseDichiarazione.DataPresentazione, dal, al, AnnoRiferimento, IsAnnoCorrente, IsSollecito, BaseDichiarazione.DataDecesso).ToList();

                if (errors.Count > 0)
                {
                    if (BeforeShowError != null)
                        BeforeShowError(this, new RoutedEventArgs());

                    new ValidationErrorsVisualizer().Show(errors);

                    if (AfterShowError != null)
                        AfterShowError(this, new RoutedEventArgs());
                }
                else
                {
                    _item.Periodi.Insert(_item.Periodi.Count(x => x.Dal <= dal), new Periodo { Dal = dal, Al = al });
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in fase di inserimento di un periodo di ricovero.", ex);
            }
        }

        private void btnElimina_Click(object sender, RoutedEventArgs e)
        {
            Periodo periodo = ((FrameworkElement)sender).DataContext as Periodo;
            if (_item != null && periodo != null)
                _item.Periodi.Remove(periodo);
        }
    }
}
