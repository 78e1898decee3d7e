/*
 * Edits the previous-year work periods of one TipoAttivita. Unlike the current-year control it
 * keeps no model: the list it shows is a copy handed in through RefreshList, and Aggiungi and
 * Elimina only pass a period to the provider. The hosting screen sets AttLavPrecProvider,
 * TipoAttivita and AnnoRiferimento. The last two rebuild the title, and the year also resets both
 * pickers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using DichiarazioniOfflineWPF2017.Interface;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Periods of one kind of work in the previous year. Aggiungi hands a new period (TipoAttivita,
    /// Dal, Al, Importo) to AttLavPrecProvider, which validates and stores it; Elimina hands the row
    /// to it. The provider then sends REFRESHATTLAVPREC and the view calls RefreshList.
    /// </summary>
    public partial class AttivitaLavorativaPrecedenteCtl : BaseCtl
    {
        private IAttLavPrecProvider _AttLavPrecProvider;
        private ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC _TipoAttivita;
        private int _AnnoRiferimento;
        private ObservableCollection<PeriodoAttivitaLavorativaPrecedente> _PeriodiAttLav;

        public AttivitaLavorativaPrecedenteCtl()
        {
            InitializeComponent();
        }

        public IAttLavPrecProvider AttLavPrecProvider
        {
            get { return _AttLavPrecProvider; }
            set
            {
                _AttLavPrecProvider = value;
                NotifyPropertyChanged("AttLavPrecProvider");
            }
        }

        public ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC TipoAttivita
        {
            get { return _TipoAttivita; }
            set
            {
                _TipoAttivita = value;
                SetTitolo();
                NotifyPropertyChanged("TipoAttivita");
            }
        }

        /// <summary>
        /// The year of the periods; the pickers start on 1 January and 31 December of it.
        /// </summary>
        public int AnnoRiferimento
        {
            get { return _AnnoRiferimento; }
            set
            {
                _AnnoRiferimento = value;
                // For example, 2016 sets 01/01/2016 and 31/12/2016 and replaces any dates already
                // picked, so a whole-year period needs no editing.
                dpDal.SelectedDate = new DateTime(value, 1, 1);
                dpAl.SelectedDate = new DateTime(value, 12, 31);
                SetTitolo();
                NotifyPropertyChanged("AnnoRiferimento");
            }
        }

        public ObservableCollection<PeriodoAttivitaLavorativaPrecedente> PeriodiAttLav
        {
            get { return _PeriodiAttLav; }
            set
            {
                _PeriodiAttLav = value;
                // The list is replaced as a whole, so this notification is what makes the grid
                // show the new one.
                NotifyPropertyChanged("PeriodiAttLav");
            }
        }

        public void RefreshList(List<PeriodoAttivitaLavorativaPrecedente> periodi)
        {
            // The list is copied, so later changes to it are not shown until the next RefreshList.
            // A null list makes the ObservableCollection constructor throw.
            PeriodiAttLav = new ObservableCollection<PeriodoAttivitaLavorativaPrecedente>(periodi);
        }

        private void SetTitolo()
        {
            string attivita;
            switch (_TipoAttivita)
            {
                case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.ATTIVITA_LAV_AUTONOMA:
                    attivita = "HA SVOLTO ATTIVITÀ LAVORATIVA AUTONOMA";
                    break;
                case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.ATTIVITA_LAV_DIPENDENTE:
                    attivita = "HA SVOLTO ATTIVITÀ LAVORATIVA DIPENDENTE";
                    break;
                case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.ATTIVITA_LAV_LEGGE68:
                    attivita = "HA SVOLTO ATTIVITÀ LAVORATIVA AI SENSI DELLA LEGGE 68/99";
                    break;
                default:
                    attivita = "ATTIVITÀ LAVORATIVA";
                    break;
            }
            // For example, ATTIVITA_LAV_AUTONOMA with 2016 gives "HA SVOLTO ATTIVITÀ LAVORATIVA
            // AUTONOMA NELL'ANNO 2016". A kind not listed gets the generic text.
            Titolo = string.Format("{0} NELL'ANNO {1}", attivita, _AnnoRiferimento);
        }

        private void btnAggiungi_Click(object sender, RoutedEventArgs e)
        {
            // Both dates are required, since this control has no hidden end date. A missing date,
            // or no provider, ends the click with no message.
            if (_AttLavPrecProvider == null || !dpDal.SelectedDate.HasValue || !dpAl.SelectedDate.HasValue)
                return;

            decimal importo;
            // An amount that does not parse leaves importo at 0. The current culture decides the
            // decimal and group separators.
            decimal.TryParse(txtImporto.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out importo);
            _AttLavPrecProvider.AddAttLavPrecedente(new PeriodoAttivitaLavorativaPrecedente
            {
                TipoAttivita = _TipoAttivita,
                Dal = dpDal.SelectedDate,
                Al = dpAl.SelectedDate,
                Importo = importo
            });
        }

        private void btnElimina_Click(object sender, RoutedEventArgs e)
        {
            // The row's DataContext is the period to delete; any other context is ignored.
            PeriodoAttivitaLavorativaPrecedente periodo = ((FrameworkElement)sender).DataContext as PeriodoAttivitaLavorativaPrecedente;
            if (_AttLavPrecProvider != null && periodo != null)
                _AttLavPrecProvider.DeleteAttLavPrecedente(periodo);
        }
    }
}
