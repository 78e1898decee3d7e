/*
 * Backs the supplier-registry dialog: it exposes the AnagraficaFornitore being edited, decides
 * which fields are editable from its supplier type and tax-code type, and saves it through
 * DichiarazioniBL. Setting Item, CF_PIVA or TipoFornitore runs SetFields, which can overwrite
 * UtentePeriferico and IdTipoDomiciliazione on Item and toggles the enabled flags the view binds
 * to. The save command validates first, and only then persists the item, records the result and
 * closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Reflection;

using DichiarazioniOfflineWPF2017.Base;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Services;
using DichiarazioniOfflineWPF2017.Service;
using System.Windows;
using DichiarazioniOfflineWPF2017.Validation;

namespace DichiarazioniOfflineWPF2017.ViewModels
{
    public class AnagraficaFornitoreViewModel : BaseDataScreen<AnagraficaFornitore>,
        INotifyPropertyChanged, IDialogViewModel
    {
        /// <summary>
        /// Backing field for Item, null until assigned. CF_PIVA, TipoFornitore, IsPiva and
        /// SetFields all dereference Item, so it must be set before the view reads any of them.
        /// </summary>
        AnagraficaFornitore _item = null;
        #region Constructors
        public AnagraficaFornitoreViewModel()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                BindCommands();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Changing the tax-code type clears CodFiscPIva, reapplies SetFields and refreshes IsPiva.
        /// Assigning the current value again does nothing.
        /// </summary>
        public int CF_PIVA
        {
            get
            {
                return Item.IdTipoCFPIva;
            }
            set
            {
                if (Item.IdTipoCFPIva != value)
                {
                    this.Item.IdTipoCFPIva = value;
                    Item.CodFiscPIva = String.Empty;
                    SetFields();
                    // This only raises the IsPiva notification; IsPiva's setter never stores the
                    // boolean it is given.
                    IsPiva = Item.IdTipoCFPIva == 2;
                    NotifyPropertyChanged("CF_PIVA");
                }
            }
        }


        bool _IsDomiciliazioneEnabled = true;
        public bool IsDomiciliazioneEnabled
        {
            get
            {
                return _IsDomiciliazioneEnabled;
            }
            set
            {
                if (_IsDomiciliazioneEnabled != value)
                {
                    _IsDomiciliazioneEnabled = value;
                    NotifyPropertyChanged("IsDomiciliazioneEnabled");
                }
            }
        }
        /// <summary>
        /// Computed from Item.IdTipoCFPIva == 2 with no field of its own, so the setter exists only
        /// to raise PropertyChanged.
        /// </summary>
        public bool IsPiva
        {
            get
            {
                return Item.IdTipoCFPIva == 2;
            }
            set
            {
                NotifyPropertyChanged("IsPiva");
            }
        }

        bool _IsUtentePerifEnabled = true;
        public bool IsUtentePerifEnabled
        {
            get
            {
                return _IsUtentePerifEnabled;
            }
            set
            {
                if (_IsUtentePerifEnabled != value)
                {
                    _IsUtentePerifEnabled = value;
                    NotifyPropertyChanged("IsUtentePerifEnabled");
                }
            }
        }


        public AnagraficaFornitore Item
        {
            get
            {
                return _item;
            }
            set
            {
                // This is a reference comparison, so assigning the same instance again skips
                // SetFields and does not re-evaluate the rules.
                if (_item != value)
                {
                    _item = value;
                    // Runs before the Item notification, so the enabled flags and any forced
                    // values are already updated when bindings re-read Item.
                    SetFields();
                    NotifyPropertyChanged("Item");
                }
            }
        }

        public int TipoFornitore
        {
            get
            {
                return Item.IdTipoFornitore;
            }
            set
            {
                if (Item.IdTipoFornitore != value)
                {
                    Item.IdTipoFornitore = value;
                    SetFields();
                    NotifyPropertyChanged("TipoFornitore");
                }
            }
        }

        /// <summary>
        /// Applies the field rules for the current supplier type and tax-code type, writes forced
        /// values into Item and sets both enabled flags. Supplier type 1 with code type 1 forces
        /// UtentePeriferico to "000" and domiciliazione to 1, and locks both fields. Supplier type
        /// 1 with any other code type unlocks both. Any other supplier type forces domiciliazione
        /// to 1, sets UtentePeriferico to the type minus one (type 3 gives "2") and locks both.
        /// </summary>
        void SetFields()
        {
            try
            {
                using (new TraceMonitor(MethodBase.GetCurrentMethod()))
                {
                    IsUtentePerifEnabled = true;
                    if (Item.IdTipoFornitore == 1)
                    {

                        if (Item.IdTipoCFPIva == 1)
                        {

                            Item.UtentePeriferico = "000";
                            IsUtentePerifEnabled = false;
                            IsDomiciliazioneEnabled = false;
                            Item.IdTipoDomiciliazione = 1;       //conto corrente
                        }
                        else
                        {
                            IsUtentePerifEnabled = true;
                            IsDomiciliazioneEnabled = true;
                        }
                    }
                    else
                    {
                        Item.IdTipoDomiciliazione = 1;   //conto corrente
                        Item.UtentePeriferico = (Item.IdTipoFornitore - 1).ToString();
                        IsUtentePerifEnabled = false;
                        IsDomiciliazioneEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in CheckIsUtentePerifEnabled", ex);
                // The exception is logged and rethrown unchanged, so the property setter that
                // triggered SetFields fails with the original error.
                throw;
            }
        }
        #endregion

        #region message bindings
        public RelayCommand SaveChangesCommand
        {
            get; set;
        }

        #region bind commands
        private void BindCommands()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // Called once from the constructor, so the command exists before any view binds to
                // it.
                SaveChangesCommand = new RelayCommand(OnSaveChanges);
            }
        }
        #endregion
        #endregion

        #region bind commands
        /// <summary>
        /// save changed fornitore with relevant main model data
        /// </summary>
        private void OnSaveChanges(Object obj)
        {
            try
            {
                using (new TraceMonitor(MethodBase.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();
                        // If validation fails, nothing is saved, no flags change and the dialog
                        // stays open.
                        if (PerformValidation(null))
                        {
                            // The item is persisted before the Fornitore reference and
                            // IsEditComplete are updated, so an exception during the save leaves
                            // both untouched and propagates through the rethrow below.
                            DichiarazioniBL.AnagraficaFornitoreSave(Item);

                            //aggiorna il riferimento al fornitore selezionato in calce alle dichiarazioni tab iniziale
                            Fornitore = Item;
                            IsEditComplete = true;
                            // The dialog closes only after IsEditComplete is set, so code reading
                            // it after the close sees the successful outcome.
                            OnCloseDialogCommand(null);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override IValidator GetValidator()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {

                // A new validator is built on each call, bound to this view model so it checks the
                // current state of Item.
                return new AnagraficaFornitoreValidator(this);
            }

        }

        /// <summary>
        /// Successful validation triggers no extra action here; OnSaveChanges performs the save
        /// itself after PerformValidation returns true.
        /// </summary>
        protected override void ValidationOk()
        {
        }

        #endregion


        public override string Titolo
        {
            get
            {
                return "CONFIGURAZIONE DATI UTENTE";
            }
        }
    }


}
