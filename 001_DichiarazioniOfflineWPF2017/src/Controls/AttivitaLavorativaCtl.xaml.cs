/*
 * Edits the current-year work periods of one TipoAttivita for an AttivitaLavorativaAnnoCorrente
 * without changing the list itself. The buttons only build or pick a
 * PeriodoAttivitaLavorativaCorrente and pass it to the provider. The grid reads Periodi, a
 * filtered copy of Item.PeriodiAttivitaLavorativa. The hosting screen sets AttLavCorrProvider,
 * TipoAttivita, AnnoRiferimento and, when needed, DataPresentazioneDich; their setters drive the
 * date pickers, the end column and the title.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using DichiarazioniOfflineWPF2017.Interface;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Periods of one kind of work in the current year, listed from Item.PeriodiAttivitaLavorativa
    /// by TipoAttivita. Aggiungi hands a new period (TipoAttivita, Dal, Al, Importo) to
    /// AttLavCorrProvider, which validates and stores it; Elimina hands the row to it. The provider
    /// then sends REFRESHATTLAVCORR and the view calls RefreshList. With IsDataFineVisible false
    /// the end date is not asked for and the period ends on DataPresentazioneDich.
    /// </summary>
    public partial class AttivitaLavorativaCtl : BaseCtl
    {
        private IAttLavCorrProvider _AttLavCorrProvider;
        private ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE _TipoAttivita;
        private AttivitaLavorativaAnnoCorrente _item;
        private int _AnnoRiferimento;
        private DateTime _DataPresentazioneDich;
        private bool _IsDataFineVisible = true;

        public AttivitaLavorativaCtl()
        {
            InitializeComponent();
        }

        public IAttLavCorrProvider AttLavCorrProvider
        {
            get { return _AttLavCorrProvider; }
            set
            {
                _AttLavCorrProvider = value;
                NotifyPropertyChanged("AttLavCorrProvider");
            }
        }

        public ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE TipoAttivita
        {
            get { return _TipoAttivita; }
            set
            {
                _TipoAttivita = value;
                SetTitolo();
                NotifyPropertyChanged("TipoAttivita");
                // Periodi is announced too, because its filter depends on the kind.
                NotifyPropertyChanged("Periodi");
            }
        }

        public AttivitaLavorativaAnnoCorrente Item
        {
            get { return _item; }
            set
            {
                _item = value;
                NotifyPropertyChanged("Item");
                // A new Item changes the source of the filtered list, hence the second
                // notification.
                NotifyPropertyChanged("Periodi");
            }
        }

        /// <summary>
        /// The year of the periods; the start picker begins on 1 January of it.
        /// </summary>
        public int AnnoRiferimento
        {
            get { return _AnnoRiferimento; }
            set
            {
                _AnnoRiferimento = value;
                // Setting the year resets the start picker and discards any date already picked;
                // for example, 2017 gives 01/01/2017.
                dpDal.SelectedDate = new DateTime(value, 1, 1);
                // The title contains the year, so it is rebuilt here just as in the TipoAttivita
                // setter.
                SetTitolo();
                NotifyPropertyChanged("AnnoRiferimento");
            }
        }

        /// <summary>
        /// The declaration's presentation date: the end picker starts on it, and it is the end of
        /// every period when the end date is hidden.
        /// </summary>
        public DateTime DataPresentazioneDich
        {
            get { return _DataPresentazioneDich; }
            set
            {
                _DataPresentazioneDich = value;
                dpAl.SelectedDate = value;
                NotifyPropertyChanged("DataPresentazioneDich");
            }
        }

        public bool IsDataFineVisible
        {
            get { return _IsDataFineVisible; }
            set
            {
                _IsDataFineVisible = value;
                // Only the end column is hidden. dpAl keeps its value, but btnAggiungi ignores
                // that value while this flag is false.
                colAl.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                NotifyPropertyChanged("IsDataFineVisible");
            }
        }

        /// <summary>
        /// The periods of this kind, a new collection on every read.
        /// </summary>
        public ObservableCollection<PeriodoAttivitaLavorativaCorrente> Periodi
        {
            get
            {
                if (_item == null)
                    return null;
                // Only periods of this control's kind are kept, so each control over a shared Item
                // shows its own kind.
                return new ObservableCollection<PeriodoAttivitaLavorativaCorrente>(_item.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == _TipoAttivita));
            }
        }

        /// <summary>
        /// Periodi is rebuilt on every read, so announcing it is enough for the grid to fetch the
        /// latest periods.
        /// </summary>
        public void RefreshList()
        {
            NotifyPropertyChanged("Periodi");
        }

        private void SetTitolo()
        {
            string attivita;
            switch (_TipoAttivita)
            {
                case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVITA_LAV_AUTONOMA:
                    attivita = "HA PRESTATO ATTIVITÀ LAVORATIVA AUTONOMA";
                    break;
                case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVITA_LAV_DIPENDENTE:
                    attivita = "HA PRESTATO ATTIVITÀ LAVORATIVA DIPENDENTE";
                    break;
                case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVITA_LAV_LEGGE68:
                    attivita = "HA PRESTATO ATTIVITÀ LAVORATIVA AI SENSI DELLA LEGGE 68/99";
                    break;
                case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.PRESTAZIONE_OCCASIONALE_AUTONOMA:
                    attivita = "PRESTA ATTIVITÀ OCCASIONALE AUTONOMA";
                    break;
                case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.PRESTAZIONE_OCCASIONALE_VOUCHER:
                    attivita = "PRESTA ATTIVITÀ ACCESSORIA (VOUCHER)";
                    break;
                case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.DISOCCUPATO_ISCRITTO:
                    attivita = "DISOCCUPATO ISCRITTO";
                    break;
                default:
                    attivita = "ATTIVITÀ LAVORATIVA";
                    break;
            }
            // For example, ATTIVITA_LAV_DIPENDENTE with 2017 gives "HA PRESTATO ATTIVITÀ
            // LAVORATIVA DIPENDENTE NELL'ANNO 2017". Before AnnoRiferimento is set, the year reads
            // 0.
            Titolo = string.Format("{0} NELL'ANNO {1}", attivita, _AnnoRiferimento);
        }

        private void btnAggiungi_Click(object sender, RoutedEventArgs e)
        {
            // With the end hidden, the presentation date becomes the end. Being a plain DateTime,
            // it always gives al a value, the default date if DataPresentazioneDich was never set.
            DateTime? al = _IsDataFineVisible ? dpAl.SelectedDate : _DataPresentazioneDich;
            // With no provider or a missing date, the click does nothing and shows no message.
            if (_AttLavCorrProvider == null || !dpDal.SelectedDate.HasValue || !al.HasValue)
                return;

            decimal importo;
            // A text that does not parse in the current culture leaves importo at 0, as "abc"
            // does. With an Italian culture, "1.234,56" gives 1234.56.
            decimal.TryParse(txtImporto.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out importo);
            // The pickers and the amount are not cleared after the hand-off, so they can be reused
            // for the next period.
            _AttLavCorrProvider.AddAttLavCorrente(new PeriodoAttivitaLavorativaCorrente
            {
                TipoAttivita = _TipoAttivita,
                Dal = dpDal.SelectedDate,
                Al = al,
                Importo = importo
            });
        }

        private void btnElimina_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the row's period; any other context is ignored.
            PeriodoAttivitaLavorativaCorrente periodo = ((FrameworkElement)sender).DataContext as PeriodoAttivitaLavorativaCorrente;
            if (_AttLavCorrProvider != null && periodo != null)
                _AttLavCorrProvider.DeleteAttLavCorrente(periodo);
        }
    }
}
