/*
 * Shared base for the dialog view models, generic in the type of the edited Item. Each instance
 * owns a DichiarazioniBL and a LookupBL, which reach the database through their static DALs.
 * Operator, supplier and trace flag live in GlobalProperties, so every view model reads the same
 * values. A derived screen supplies its validator through GetValidator and reacts to success in
 * ValidationOk, and PerformValidation drives both. OnCloseDialogCommand raises RequestClose for
 * whatever is showing the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DichiarazioniOfflineWPF2017.BL;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Properties;
using DichiarazioniOfflineWPF2017.Service;
using DichiarazioniOfflineWPF2017.Utils;
using DichiarazioniOfflineWPF2017.Validation;

namespace DichiarazioniOfflineWPF2017.Base
{
    /// <summary>
    /// Base of the view models: the edited Item and its dialog state, validation through the
    /// validator of the screen, the close request to the director, the business layers and the
    /// values shared by all windows (operator, supplier, trace).
    /// </summary>
    public abstract class BaseDataScreen<T> : INotifyPropertyChanged, IDialogViewModel
    {
        private T _Item;
        private DialogState _DataScreenState;
        private bool _IsVmEnabled = true;
        private IDialogService _DialogService;
        private readonly DichiarazioniBL _DichiarazioniBL = new DichiarazioniBL();
        private readonly LookupBL _LookupBL = new LookupBL();

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;

        public virtual T Item
        {
            get { return _Item; }
            set
            {
                _Item = value;
                NotifyPropertyChanged("Item");
            }
        }

        public DialogState DataScreenState
        {
            get { return _DataScreenState; }
            set
            {
                _DataScreenState = value;
                NotifyPropertyChanged("DataScreenState");
                // Titolo is announced as well, so a derived title that depends on the state is
                // read again when the state changes.
                NotifyPropertyChanged("Titolo");
            }
        }

        public virtual string Titolo
        {
            get { return string.Empty; }
        }

        public virtual string Sottotitolo
        {
            get { return string.Empty; }
        }

        public bool IsEditComplete { get; set; }

        public bool IsVmEnabled
        {
            get { return _IsVmEnabled; }
            set
            {
                _IsVmEnabled = value;
                NotifyPropertyChanged("IsVmEnabled");
            }
        }

        /// <summary>
        /// Made when first used, so a view model without message boxes never creates one.
        /// </summary>
        public IDialogService DialogService
        {
            get { return _DialogService ?? (_DialogService = new DialogService()); }
        }

        public IValidationErrorsVisualizer ValidationErrorVis { get; set; }

        public DichiarazioniBL DichiarazioniBL
        {
            get { return _DichiarazioniBL; }
        }

        public LookupBL LookupBL
        {
            get { return _LookupBL; }
        }

        public ObservableCollection<BaseLookup> LookupBaseGet(string lookupName)
        {
            return LookupBL.BaseLookupGet(lookupName);
        }

        public IEnumerable<BaseLookup> LookupStati
        {
            // Read through LookupBL on every access, so each binding read goes to the lookup table
            // again.
            get { return LookupBaseGet("Stati"); }
        }

        /// <summary>
        /// Acquisitore, Fornitore and TraceInProgress are stored in the static GlobalProperties, so
        /// every view model sees a new value. Only the view model that sets it raises
        /// PropertyChanged, so other open screens show the value when they next read the property.
        /// </summary>
        public Acquisitore Acquisitore
        {
            get { return GlobalProperties.Acquisitore; }
            set
            {
                GlobalProperties.Acquisitore = value;
                NotifyPropertyChanged("Acquisitore");
            }
        }

        public AnagraficaFornitore Fornitore
        {
            get { return GlobalProperties.Fornitore; }
            set
            {
                GlobalProperties.Fornitore = value;
                NotifyPropertyChanged("Fornitore");
            }
        }

        public bool TraceInProgress
        {
            get { return GlobalProperties.TraceInProgress; }
            set
            {
                GlobalProperties.TraceInProgress = value;
                NotifyPropertyChanged("TraceInProgress");
            }
        }

        public bool IsCurrentYearEqualAnnoCampagna
        {
            // Compares the local clock's year with the AnnoCampagna setting: with a setting of
            // 2017 it is true on any day of 2017. Nothing announces a change, so bindings see a
            // new result only when they read it again.
            get { return DateTime.Now.Year == Settings.Default.AnnoCampagna; }
        }

        public virtual void OnWindowLoaded()
        {
        }

        /// <summary>
        /// Runs the screen's validator: with errors it shows them and returns false, otherwise it
        /// calls ValidationOk. A screen without a validator, or a validator without result, is
        /// valid.
        /// </summary>
        public bool PerformValidation(List<string> pars)
        {
            IValidator validator = GetValidator();
            // ToList further down enumerates the validator's sequence once, so an error list built
            // lazily is evaluated a single time.
            IEnumerable<ValidationError> errori = validator == null ? null : validator.Validate(pars);
            List<ValidationError> lista = errori == null ? new List<ValidationError>() : errori.ToList();
            if (lista.Count > 0)
            {
                (ValidationErrorVis ?? new ValidationErrorsVisualizer()).Show(lista, null);
                return false;
            }
            // ValidationOk runs before true is returned, so the caller finds the derived screen's
            // success work already done.
            ValidationOk();
            return true;
        }

        /// <summary>
        /// The base returns null, so a screen that does not override this always passes validation
        /// and goes straight to ValidationOk.
        /// </summary>
        protected virtual IValidator GetValidator()
        {
            return null;
        }

        protected virtual void ValidationOk()
        {
        }

        public void OnCloseDialogCommand(object o)
        {
            // With no subscriber the request is simply dropped. The parameter o is not used.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
