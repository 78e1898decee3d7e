/*
 * Manages the hospitalisation periods of a Ricovero for one reference year. Setting
 * AnnoRiferimento resets Dal and Al to January of that year and picks the tense of the
 * no-hospitalisation text. The insert handler checks the Dal–Al range with ValidationUtils against
 * the existing periods and the declaration data. If it fails, an error window is shown between
 * BeforeShowError and AfterShowError. If it passes, the period is added and the list is re-sorted
 * by start date. Periodi gives the grid a fresh copy of Item.Periodi, which is refreshed through
 * change notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Validation;
using DichiarazioniOfflineWPF2017.Service;
using DichiarazioniOfflineWPF2017.Helpers;
using ValidationError = DichiarazioniOfflineWPF2017.Validation.ValidationError;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Logica di interazione per RicoveroCtl.xaml
    /// </summary>
    public partial class RicoveroCtl : BaseCtl
    {
        private bool _IsCurrentYearEqualAnnoCampagna = true;
        /// <summary>
        /// The default matches the past-tense text that AnnoRiferimento picks for any year other
        /// than the current one.
        /// </summary>
        private string _NoRicoveroGratuitoText = "Non è stato ricoverato a titolo gratuito";

        /// <summary>
        /// Raised only when insertion fails validation. BeforeShowError fires before the error
        /// window and AfterShowError after it, so a host can react around it.
        /// </summary>
        public event RoutedEventHandler AfterShowError;
        public event RoutedEventHandler BeforeShowError;

        private DateTime _Al;
        private int _AnnoRiferimento;
        private Ricovero _item;
        private ObservableCollection<Periodo> _Periodi = new ObservableCollection<Periodo>();
        private DateTime _Dal;
        private bool _IsAnnoCorrente;
        private bool _IsSollecito;
        public RicoveroCtl()
        {
            InitializeComponent();
            // The field is set directly and the setter is bypassed, so Dal, Al and the text only
            // get their values once AnnoRiferimento is assigned through the property.
            _AnnoRiferimento = DateTime.Now.Year;
        }

        public DateTime Al
        {
            get
            {
                return _Al;
            }
            set
            {
                _Al = value;
                NotifyPropertyChanged("Al");
            }
        }

        public int AnnoRiferimento
        {
            get
            {
                return _AnnoRiferimento;
            }
            set
            {
                _AnnoRiferimento = value;
                // For a year Y this gives Dal = 1 January Y and Al = 31 January Y.
                Dal = new DateTime(_AnnoRiferimento, 1, 1);
                Al = new DateTime(_AnnoRiferimento, 1, 31);
                // The text is in the present tense for the current year and in the past tense
                // for any other year.
                if (DateTime.Now.Year == _AnnoRiferimento)
                    NoRicoveroGratuitoText = "Non è ricoverato a titolo gratuito";
                else
                    NoRicoveroGratuitoText = "Non è stato ricoverato a titolo gratuito";

                NotifyPropertyChanged("AnnoRiferimento");
            }
        }

        public DateTime Dal
        {
            get
            {
                return _Dal;
            }
            set
            {
                _Dal = value;
                NotifyPropertyChanged("Dal");
            }
        }

        public bool IsAnnoCorrente
        {
            get
            {
                return _IsAnnoCorrente;
            }
            set
            {
                _IsAnnoCorrente = value;
                NotifyPropertyChanged("IsAnnoCorrente");
            }
        }

        public bool IsCurrentYearEqualAnnoCampagna
        {
            get { return _IsCurrentYearEqualAnnoCampagna; }
            set { _IsCurrentYearEqualAnnoCampagna = value; NotifyPropertyChanged("IsCurrentYearEqualAnnoCampagna"); }
        }

        public bool IsSollecito
        {
            get
            {
                return _IsSollecito;
            }
            set
            {
                _IsSollecito = value;
                NotifyPropertyChanged("IsSollecito");
            }
        }

        public Ricovero Item
        {
            get { return _item; }
            set
            {
                if (value != _item)
                {
                    _item = value;
                    this.DataContext = _item;

                    // Item.Periodi must be non-null, because it is copied with ToList.
                    Periodi = new ObservableCollection<Periodo>(Item.Periodi.ToList());

                    NotifyPropertyChanged("Item");
                    // Raised explicitly so that bindings read the Periodi getter again for the new
                    // Item.
                    NotifyPropertyChanged("Periodi");
                }
            }
        }

        public string NoRicoveroGratuitoText { get { return _NoRicoveroGratuitoText; } set { _NoRicoveroGratuitoText = value; NotifyPropertyChanged("NoRicoveroGratuitoText"); } }

        public ObservableCollection<Periodo> Periodi
        {
            get
            {
                // Each read builds a new copy, so edits to the returned collection do not reach
                // Item.Periodi. Bindings see changes only when Periodi is notified.
                if (Item != null)
                    return new ObservableCollection<Periodo>(Item.Periodi.ToList());
                else
                    return null;
            }
            set
            {
                _Periodi = value;
                NotifyPropertyChanged("Periodi");
            }
        }

        /// <summary>
        /// Yields errors lazily for the current Dal and Al. It gives one error if the range is
        /// inverted; otherwise it gives one error for each stored period that the range overlaps.
        /// </summary>
        public IEnumerable<ValidationError> ValidatePeriodo()
        {
            if (Dal > Al)
            {
                yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = "La data di fine del periodo non può essere antecedente alla data di inizio."};
            }
            else
            {
                // Sorting by start date only sets the order in which overlap errors are yielded.
                foreach (var periodo in Item.Periodi.OrderBy(x => x.Dal))
                {
                    // Three inclusive tests are used: Dal falls inside the stored period, Al falls
                    // inside it, or the new range encloses it. Example: a stored period from day
                    // 10 to day 20 and a new one from day 20 to day 25 overlap, because Dal equals
                    // the stored Al.
                    if ((Dal >= periodo.Dal && Dal <= periodo.Al) || (Al >= periodo.Dal && Al <= periodo.Al) || (Dal <= periodo.Dal && Al >= periodo.Al))
                    {
                        yield return new ValidationError
                        {
                            FieldName = "PERIODO SOVRAPPOSTO",
                            ErrorMessage = "Le date selezionate individuano periodi sovrapposti a quelli precedentemente inseriti."
                        };
                    }
                }
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no row is selected.
            if (dgPeriodi.SelectedIndex >= 0)
            {
                Periodo SelectedPeriodo = dgPeriodi.SelectedItem as Periodo;
                // Removal uses the equality of Periodo and changes Item.Periodi itself, not the
                // copy shown in the grid.
                Item.Periodi.Remove(SelectedPeriodo);

                // The assignment raises the Periodi notification, so the grid reads a fresh copy.
                Periodi = Item.Periodi;
            }
        }

        private void btnIsert_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The validator gets its own collection of the existing periods, sorted by start
                // date.
                ObservableCollection<Periodo> periodiPerValidazione = new ObservableCollection<Periodo>(Item.Periodi.OrderBy(x => x.Dal));
                // The presentation and death dates come from BaseDichiarazione, alongside this
                // control's year and flags.
                var validationResults = ValidationUtils.ValidaDatePeriodoRicovero(periodiPerValidazione, BaseDichiarazione.DataPresentazione, Dal, Al, AnnoRiferimento, IsAnnoCorrente, IsSollecito, BaseDichiarazione.DataDecesso);

                // A null or empty result counts as valid.
                if (validationResults != null && validationResults.Count() > 0)
                {
                    // Each event is raised only if it has subscribers.
                    if (BeforeShowError != null)
                        BeforeShowError(this, new RoutedEventArgs());

                    ValidationErrorsVisualizer errorVisualizer = new ValidationErrorsVisualizer();
                    errorVisualizer.Show(validationResults);

                    if (AfterShowError != null)
                        AfterShowError(this, new RoutedEventArgs());
                }
                else
                {
                    // The new period takes the current values of Dal and Al.
                    Item.Periodi.Add(
                                    new Periodo()
                                    {
                                        Dal = Dal,
                                        Al = Al
                                    }
                                 );
                    
                    //Order by criterion
                    var periodiOrdinati = new ObservableCollection<Periodo>(Item.Periodi.OrderBy(x => x.Dal));
                    // Item.Periodi is replaced by a new sorted collection, so any reference kept
                    // to the old collection stops tracking the item.
                    Item.Periodi = periodiOrdinati;
                    // The assignment raises the notification that refreshes the grid.
                    Periodi = periodiOrdinati;
                }

            }
            catch(Exception ex)
            {
                // Exceptions are logged and swallowed. If the failure happens before the add, the
                // period list stays unchanged.
                Logger.LogError("Errore in fase id inserimento di un periodo.", ex);
            }
        }
    }
}
