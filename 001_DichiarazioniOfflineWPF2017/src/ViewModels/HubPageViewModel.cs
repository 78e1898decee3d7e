/*
 * Drives the application's start page: it loads the supplier record and the count of stored
 * declarations, and it opens the dialogs for the supplier, the purchaser, searching, packages and
 * new declarations. A new declaration goes through three steps in order. OnNewDicCommand makes
 * sure a supplier exists and collects a Stringa. StartWizardModello picks the declaration type and
 * editor from that Stringa. SetUpBaseDichiarazione fills the shared fields before the editor
 * opens. Messenger notifications from the view decide when the purchaser dialog runs, and
 * SetupControls refreshes the supplier and the count after actions that can change them.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Windows;

using DichiarazioniOfflineWPF2017.Base;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Service;
using DichiarazioniOfflineWPF2017.Services;
using DichiarazioniOfflineWPF2017.Utils;
using DichiarazioniOfflineWPF2017.Validation;

using Common.Utilities;

using GalaSoft.MvvmLight.Messaging;


namespace DichiarazioniOfflineWPF2017.ViewModels {
    public class HubPageViewModel: BaseDataScreen<AnagraficaFornitore>, INotifyPropertyChanged, IDialogViewModel {
        #region Private Fields
        /// <summary>
        /// Backing store for CountDichiarazioni; it stays 0 until SetupControls reads the stored
        /// count.
        /// </summary>
        private int _CountDichiarazioni = 0;
        #endregion

        #region Public Constructors
        /// <summary>
        /// Commands are bound first, then the messenger handler is registered, then data is loaded.
        /// SetupControls rethrows its errors, so a failed load makes construction itself fail.
        /// </summary>
        public HubPageViewModel() {
            using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                BindCommands();

                Messenger.Default.Register<NotificationMessage>(this, this.NotificationMessageReceived);

                SetupControls();
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged,
        /// so each SetupControls call refreshes the binding.
        /// </summary>
        public int CountDichiarazioni {
            get { return _CountDichiarazioni; }
            set {
                _CountDichiarazioni = value;
                NotifyPropertyChanged("CountDichiarazioni");
            }
        }

        public override string Titolo {
            get {
                return "DICHIARAZIONI DI RESPONSABILITA'";
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Mostra i Tools/Amministrazione dell'applicazione.
        /// </summary>
        public void ShowTools() {
            using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                using (ToolsDialogDirector dlg = new ToolsDialogDirector()) {
                    dlg.ShowDialog();
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true only when the purchaser dialog is confirmed, and then the out value is the
        /// dialog's item. Otherwise the out value is the starting object:
        /// GlobalProperties.Acquisitore if set, else a fresh instance. Errors are logged and
        /// rethrown.
        /// </summary>
        private bool AcquisitoreKeepOn(out Acquisitore acquisitore) {
            bool result = false;
            try {
                using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                    acquisitore = new Acquisitore();
                    if (GlobalProperties.Acquisitore != null) acquisitore = GlobalProperties.Acquisitore;

                    // The starting object is marked as new before it goes to the dialog, whether
                    // it is the fresh instance or the one read from GlobalProperties.
                    acquisitore.IsNew = true;
                    using (AcquisitoreDialogDirector dlgManager = new AcquisitoreDialogDirector(acquisitore)) {
                        // The ignore option is made visible so the user can leave the dialog
                        // without confirming, which gives the false result.
                        dlgManager.ViewModel.IsIgnoraVisible = true;
                        Nullable<bool> dialogResult = dlgManager.ShowDialog();
                        if (dialogResult == true) {
                            acquisitore = dlgManager.ViewModel.Item;
                            result = true;
                        }
                    }
                }
            } catch (Exception ex) {
                Logger.LogError("Errore in AcquisitoreKeepOn", ex);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Imposta i dati di base della dichiarazione.
        /// </summary>
        /// <param name="dich">La dichiarazione da preparare</param>
        /// <param name="fornitore">Il Fornitore</param>
        /// <param name="acquisitore">L'acquisitore in uso</param>
        /// <param name="stringa">I dati di stampa della dichiarazione</param>
        private void SetUpBaseDichiarazione(BaseDichiarazione dich, AnagraficaFornitore fornitore, Acquisitore acquisitore, Stringa stringa) {
            // Unlike the other methods here, failures are logged and swallowed, not rethrown. The
            // caller then opens the editor with whatever fields were set before the error.
            try {
                using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                    // Supplier, purchaser and Stringa are assigned first, because the lookups
                    // below read their ids from dich.Stringa.
                    dich.AnagraficaFornitore = fornitore;
                    dich.Acquisitore = acquisitore;
                    dich.Stringa = stringa;

                    // Both descriptions come from lookup tables: the pension category by the
                    // TipoPensione id, the declaration description by the TipoModello code turned
                    // into a string.
                    dich.EstremiPensione.Categoria = LookupBL.BaseLookupItemGetById(MANAGED_LOOKUPS.TipoPensione.ToString(), dich.Stringa.IdTipoPensione).Descrizione;
                    dich.DescrizioneDichiarazione = LookupBL.BaseLookupItemGetByCodice(MANAGED_LOOKUPS.TipoModello.ToString(), dich.Stringa.IdTipoModello.ToString()).Descrizione;

                    // The holder's tax code is filled from the Stringa only when it is empty, so
                    // an existing code and birth date are kept.
                    if (string.IsNullOrEmpty(dich.Anagrafica.Titolare.CodiceFiscale)) {
                        dich.Anagrafica.Titolare.CodiceFiscale = dich.Stringa.CodiceFiscale;
                        DateTime[] date = null;
                        string sesso = string.Empty;
                        // The helper fills a date array and a sex string from the tax code. Only
                        // the last date is used, and only when the array has at least one entry;
                        // the sex value is not used.
                        ValidationUtils.DataNascitaSessoDaCodiceFiscale(dich.Stringa.CodiceFiscale, ref date, ref sesso);
                        if (date.Length > 0) dich.Anagrafica.Titolare.DataNascita = date[date.Length -1];
                    }

                    // When the description contains " AS/PS", that token is removed and the
                    // pension category is appended. Then any "077 " or "078 " is stripped.
                    // Example: "ABC AS/PS" with category "077 XYZ" becomes "ABC " + "077 XYZ",
                    // then "ABC XYZ".
                    if (dich.DescrizioneDichiarazione.Contains(" AS/PS")) {
                        dich.DescrizioneDichiarazione = dich.DescrizioneDichiarazione.Replace("AS/PS", "");
                        dich.DescrizioneDichiarazione += dich.EstremiPensione.Categoria;
                        dich.DescrizioneDichiarazione = dich.DescrizioneDichiarazione.Replace("077 ", "");
                        dich.DescrizioneDichiarazione = dich.DescrizioneDichiarazione.Replace("078 ", "");
                    }
                }
            } catch (Exception ex) {
                Logger.LogError("Si è verificato un errore in fase di impostazione dei dati della dichiarazione (metodo SetUpBaseDichiarazione).", ex, true);
            }
        }

        /// <summary>
        /// Runs at construction and again after a new declaration or a search. Fornitore is
        /// replaced only when a supplier record exists; otherwise it keeps its current value. The
        /// count is always reloaded.
        /// </summary>
        private void SetupControls() {
            try {
                using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                    if (DichiarazioniBL.AnagraficaFornitoreExist()) Fornitore = DichiarazioniBL.AnagraficaFornitoreGet();                    
                    CountDichiarazioni = DichiarazioniBL.CountDichiarazioni();
                }
            } catch (Exception ex) {
                Logger.LogError("SetupCountDichiarazioni", ex);
                throw;
            }
        }

        /// <summary>
        /// Inizio il wizard per la creazione di una nuova dichiarazione.
        /// </summary>
        /// <param name="fornitore"></param>
        /// <param name="stringa"></param>
        /// <param name="acquisitore"></param>
        private void StartWizardModello(AnagraficaFornitore fornitore, Acquisitore acquisitore, Stringa stringa) {
            // The flag is set only when an editor dialog is actually opened, so any other case
            // ends in the "not yet available" message.
            try {
                using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                    bool loaded = false;
                    // Stringa.IdTipoModello is cast straight to the model enum. Values with no
                    // matching case fall through the switch and leave the flag false.
                    switch ((ModelEnum.TIPOLOGIA_MODELLI)stringa.IdTipoModello) {
                        case ModelEnum.TIPOLOGIA_MODELLI.INVALIDI_CIVILI:
                            // Disabled-civilian models split on IdTipoIndennita: 1 opens the
                            // accompaniment editor and 2 opens the attendance editor. Any other
                            // value opens nothing and shows the message.
                            if (stringa.IdTipoIndennita == 1) {
                                ICRIC_Accompagnamento dichICRIC_Accompagnamento = new ICRIC_Accompagnamento();
                                SetUpBaseDichiarazione(dichICRIC_Accompagnamento, fornitore, acquisitore, stringa);
                                using (var dlgManager = new Accompagnamento_DialogDirector(dichICRIC_Accompagnamento, DialogState.INSERIMENTO)) {
                                    loaded = true;
                                    Nullable<bool> dialogResult = dlgManager.ShowDialog();
                                    if (dialogResult == true) { }
                                }
                            }
                            else if (stringa.IdTipoIndennita == 2) {
                                ICRIC_Frequenza dichICRIC_Frequenza = new ICRIC_Frequenza();
                                SetUpBaseDichiarazione(dichICRIC_Frequenza, fornitore, acquisitore, stringa);
                                using (var dlgManager = new Frequenza_DialogDirector(dichICRIC_Frequenza, DialogState.INSERIMENTO)) {
                                    loaded = true;
                                    Nullable<bool> dialogResult = dlgManager.ShowDialog();
                                    if (dialogResult == true) { }
                                }
                            }
                            break;
                        // Each branch follows the same pattern: build the typed declaration, fill
                        // the common fields, then open its editor in insert mode.
                        case ModelEnum.TIPOLOGIA_MODELLI.HANDICAP:
                            ICLAV DichICLAV = new ICLAV();
                            SetUpBaseDichiarazione(DichICLAV, fornitore, acquisitore, stringa);                            
                            using (var dlgManager = new ICLAV_DialogDirector(DichICLAV, DialogState.INSERIMENTO)) {
                                loaded = true;
                                Nullable<bool> dialogResult = dlgManager.ShowDialog();
                                if (dialogResult == true) { }
                            }
                            break;
                        case ModelEnum.TIPOLOGIA_MODELLI.ASSEGNI_PENSIONI:
                            ACC_AS_PS DichACC_AS_PS = new ACC_AS_PS();
                            SetUpBaseDichiarazione(DichACC_AS_PS, fornitore, acquisitore, stringa);
                            using (var dlgManager = new ACC_AS_PS_DialogDirector(DichACC_AS_PS, DialogState.INSERIMENTO)) {
                                loaded = true;
                                Nullable<bool> dialogResult = dlgManager.ShowDialog();
                                if (dialogResult == true) { }
                            }
                            break;
                    }

                    if (!loaded) DialogService.ShowMessageBox("Il modello richiesto non è ancora disponibile.", "MODELLO MANCANTE", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            } catch (Exception ex) {
                Logger.LogError("Errore in OnNewDicCommand", ex);
                throw;
            }
        }
        #endregion

        #region Public Commands
        /// <summary>
        /// Each command is assigned in BindCommands and runs the matching On... handler, which
        /// receives the command parameter.
        /// </summary>
        public RelayCommand CancelDialogCommand { get; set; }

        public RelayCommand ConfermaCommand { get; set; }

        public RelayCommand CreatePackageCommand { get; set; }

        public RelayCommand FornitoreCommand { get; set; }

        public RelayCommand NewDicCommand { get; set; }

        public RelayCommand SearchDichCommand { get; set; }

        public RelayCommand UnlockPackageCommand { get; set; }

        public RelayCommand ValidatePackageCommand { get; set; }
        #endregion

        #region Command Methods
        /// <summary>
        /// Must run before the view binds, because the command properties stay null until it does.
        /// </summary>
        private void BindCommands() {
            this.CancelDialogCommand = new RelayCommand(this.OnCancelDialogCommand);            
            this.ConfermaCommand = new RelayCommand(this.OnConferma);
            this.NewDicCommand = new RelayCommand(this.OnNewDicCommand);
            this.FornitoreCommand = new RelayCommand(this.OnFornitoreCommand);
            this.SearchDichCommand = new RelayCommand(this.OnSearchDichCommand);
            this.CreatePackageCommand = new RelayCommand(this.OnCreatePackageCommand);
            this.UnlockPackageCommand = new RelayCommand(this.OnUnlockPackageCommand);
            this.ValidatePackageCommand = new RelayCommand(this.OnValidatePackageCommand);
        }

        /// <summary>
        /// Closing works through the RequestClose event, so the view decides what closing means.
        /// </summary>
        private void OnCancelDialogCommand(object obj) {
            using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                UiServices.SetBusyState();
                OnRequestClose();
            }
        }

        /// <summary>
        /// The base validation runs with a null argument; nothing else happens when it passes.
        /// </summary>
        private void OnConferma(object obj) {
            UiServices.SetBusyState();
            try {
                using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                    if (PerformValidation(null)) {
                        if (obj != null) { }
                    }
                }
            } catch (Exception ex) {
                Logger.LogError("Errore in OnConferma", ex);
                throw;
            }
        }

        private void OnCreatePackageCommand(object obj) {
            UiServices.SetBusyState();
            try {
                using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                    // The VmEnabledService scope wraps the dialog. The same pattern is used in
                    // every handler that opens a dialog.
                    using (var svc = new VmEnabledService(this)) {
                        using (CreatePackageDialogDirector dlg = new CreatePackageDialogDirector()) {
                            // The dialog result is read but not acted on, and the count is not
                            // refreshed afterwards.
                            bool dialogResult = dlg.ShowDialog().Value;
                        }
                    }
                }
            } catch (Exception ex) {
                Logger.LogError("Errore in OnCreatePackageCommand", ex);
                throw;
            }
        }

        private void OnFornitoreCommand(object obj) {
            UiServices.SetBusyState();
            try {
                using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                    using (var svc = new VmEnabledService(this)) {
                        // With no stored supplier, the dialog gets a blank record flagged as new.
                        // Otherwise the stored record is loaded, its state is cleared and it is
                        // flagged as modified, so the dialog edits the existing one.
                        AnagraficaFornitore anagrafica = new AnagraficaFornitore() { IsNew = true };
                        if (DichiarazioniBL.AnagraficaFornitoreExist()) {
                            anagrafica = DichiarazioniBL.AnagraficaFornitoreGet();
                            anagrafica.ClearState();
                            anagrafica.IsModified = true;
                        }

                        using (AnagraficaFornitoreDialogDirector dlg = new AnagraficaFornitoreDialogDirector(anagrafica)) {
                            var dialogResult = dlg.ShowDialog().Value;
                        }
                    }
                }
            } catch (Exception ex) {
                Logger.LogError("Errore in OnFornitoreCommand", ex);
                throw;
            }
        }

        /// <summary>
        /// A new declaration needs a supplier record. If none is stored, the supplier dialog is
        /// shown first, and only its confirmation lets the Stringa dialog follow.
        /// </summary>
        private void OnNewDicCommand(object obj) {
            UiServices.SetBusyState();
            try {
                using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) { 
                    using (var svc = new VmEnabledService(this)) {
                        Stringa stringa = new Stringa();

                        bool dialogResult = true;
                        if (!DichiarazioniBL.AnagraficaFornitoreExist()) {
                            DialogService.ShowMessageBox("Prima di procedere all'inserimento di una nuova dichiarazione è richiesto l'inserimento dei dati anagrafici del fornitore.", "DATI FRONITORE MANCANTI", MessageBoxButton.OK, MessageBoxImage.Warning);

                            using (AnagraficaFornitoreDialogDirector dlg = new AnagraficaFornitoreDialogDirector(new AnagraficaFornitore() { IsNew = true })) {
                                dialogResult = dlg.ShowDialog().Value;
                                // Fornitore takes the dialog's item whether or not the dialog was
                                // confirmed. If it was cancelled, dialogResult is false and the
                                // steps below are skipped.
                                Fornitore = dlg.ViewModel.Item;
                            }
                        }
                        else Fornitore = DichiarazioniBL.AnagraficaFornitoreGet();

                        // dialogResult stays true when a supplier already existed, so in that case
                        // the Stringa dialog opens at once.
                        if (dialogResult == true) {
                            using (StringaDialogDirector dlg = new StringaDialogDirector(stringa)) {
                                Nullable<bool> dialogRes = dlg.ShowDialog();
                                if (dialogRes == true) {
                                    stringa = dlg.ViewModel.Item;
                                    // The wizard gets the purchaser currently held by the view
                                    // model, which the notification handler sets. The count is
                                    // refreshed only after a confirmed Stringa.
                                    this.StartWizardModello(Fornitore, Acquisitore, stringa);
                                    this.SetupControls();
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                Logger.LogError("Errore in OnNewDicCommand", ex);
                throw;
            }
        }

        private void OnSearchDichCommand(object obj) {
            UiServices.SetBusyState();
            try {
                using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) { 
                    using (var svc = new VmEnabledService(this)) {
                        RicercaDichiarazionePars criterioRicerca = new RicercaDichiarazionePars();
                        // The search dialog starts from empty criteria. The count is refreshed
                        // whatever the dialog returns, because the dialog may unlock or change
                        // declarations.
                        using (RicercaSbloccaDialogDirector dlg = new RicercaSbloccaDialogDirector(criterioRicerca)) {
                            var dialogResult = dlg.ShowDialog().Value;
                            this.SetupControls();
                        }
                    }
                }
            } catch (Exception ex) {
                Logger.LogError("Errore in OnSearchDichCommand", ex);
                throw;
            }
        }

        private void OnUnlockPackageCommand(object obj) {
            UiServices.SetBusyState();
            try {
                using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                    using (var svc = new VmEnabledService(this)) {
                        // The stored packages are copied into a new ObservableCollection of
                        // objects before being handed to the dialog.
                        using (SbloccaPacchettoDialogDirector dlg = new SbloccaPacchettoDialogDirector(new System.Collections.ObjectModel.ObservableCollection<object>(DichiarazioniBL.PackagesGet()))) {
                            bool dialogResult = dlg.ShowDialog().Value;
                        }
                    }
                }
            } catch (Exception ex) {
                Logger.LogError("Errore in OnUnlockPackageCommand", ex);
                throw;
            }
        }

        private void OnValidatePackageCommand(object obj) {
            UiServices.SetBusyState();
            try {
                using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                    using (var svc = new VmEnabledService(this)) {
                        using (ValidaPacchettoDialogDirector dlg = new ValidaPacchettoDialogDirector(null)) {
                            bool dialogResult = dlg.ShowDialog().Value;
                        }
                    }
                }
            } catch (Exception ex) {
                Logger.LogError("Errore in OnValidatePackageCommand", ex);
                throw;
            }
        }
        #endregion
        #region Events
        public event EventHandler RequestClose;
        #endregion

        #region Private Events
        /// <summary>
        /// Messages are matched on the upper-cased text of the sender, so the match ignores case. A
        /// null sender turns into a null switch value and matches no case.
        /// </summary>
        private void NotificationMessageReceived(NotificationMessage msg) {
            using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                switch (msg.Sender?.ToString().ToUpper()) {
                    // When the page loads, the purchaser is set from the confirmed dialog or
                    // cleared to null if the dialog is not confirmed.
                    case "HUBPAGEVIEW_LOADED":
                        using (var svc = new VmEnabledService(this)) {
                            Acquisitore acquisitore;
                            if (this.AcquisitoreKeepOn(out acquisitore)) this.Acquisitore = acquisitore;
                            else this.Acquisitore = null;
                        }
                        break;                    
                    // When the dialog is requested later, a cancelled dialog keeps the current
                    // purchaser and does not clear it.
                    case "SHOWACQUISITOREDIALOG":
                        using (var svc = new VmEnabledService(this)) {
                            Acquisitore acquisitore;
                            if (this.AcquisitoreKeepOn(out acquisitore)) this.Acquisitore = acquisitore;
                        }
                        break;
                }
            }
        }
        #endregion

        #region Private_Method
        private void OnRequestClose() {
            using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                // The handler is copied to a local first, so a subscriber removed between the null
                // check and the call cannot cause a null invocation.
                var handler = RequestClose;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Override
        /// <summary>
        /// A new validator bound to this instance is created on each call.
        /// </summary>
        protected override IValidator GetValidator() {
            using (var mon = new TraceMonitor(MethodBase.GetCurrentMethod())) {
                return new HubPageValidator(this);
            }
        }

        /// <summary>
        /// Passing validation needs no extra action on this page.
        /// </summary>
        protected override void ValidationOk() { }
        #endregion
    }
}
