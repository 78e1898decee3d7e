/*
 * Drives a multi-step wizard dialog for an ACC_AS_PS declaration. It covers hospital stays (paid
 * by the person or by SSN) and stays abroad, for two years: the issue year (AC) and the year
 * before it (AP). Setting Item runs SetupModelObj, which resets the draft input objects and
 * prepares the current-stay records. The add commands validate a draft, then append a copy to Item
 * and reset the draft. OnConferma stamps the current stays' end dates, runs the base validation,
 * and runs a silent XML package validation. After the XML check, it inserts, or deletes and
 * reinserts, according to DataScreenState. Step changes recompute IsLastStep and IsForwardEnabled
 * from the IdTipoAS of the declaration.
 */
using DichiarazioniOfflineWPF2017.Base;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Service;
using DichiarazioniOfflineWPF2017.Services;
using DichiarazioniOfflineWPF2017.Validation;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DichiarazioniOfflineWPF2017.ViewModels
{
    /// <summary>
    /// The wizard's pages depend on Item.Stringa.IdTipoAS. Values 2 and 4 use every step of
    /// WIZARD_ACC_AS_PS_STEPS; values 1 and 3 stop one step earlier.
    /// </summary>
    public class ACC_AS_PS_ViewModel : BaseWizard<ACC_AS_PS>, IDialogViewModel
    {
        /// <summary>
        /// Backing store for the Item property declared with new below. The base class's own Item
        /// is separate from this field.
        /// </summary>
        private DichiarazioniOfflineWPF2017.Model.ACC_AS_PS _item;

        #region backing vars

        /// <summary>
        /// Draft address of a stay abroad in the issue year, bound to the input form.
        /// OnAddSoggiornoAC clones it into the list and then replaces it with an empty Indirizzo.
        /// </summary>
        private Indirizzo _IndSoggEsteroAC = new Indirizzo();
        /// <summary>
        /// Draft address of a stay abroad in the previous year. It is handled like
        /// _IndSoggEsteroAC, but by OnAddSoggiornoAP.
        /// </summary>
        private Indirizzo _IndSoggEsteroAP = new Indirizzo();
        /// <summary>
        /// Draft period of a stay abroad in the issue year. It is cloned on a successful add and
        /// then replaced with a new Periodo.
        /// </summary>
        private Periodo _PeriodoSoggEsteroAC = new Periodo();
        private Periodo _PeriodoSoggEsteroAP = new Periodo();
        /// <summary>
        /// Draft hospital stays, one per payer and year. SetupModelObj replaces all four when Item
        /// is set, using the *_INSERIMENTO types together with the matching year.
        /// </summary>
        private RicoveroACCASPS _RicoveroPROP_AC = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.PROPRIO_INSERIMENTO);
        private RicoveroACCASPS _RicoveroPROP_AP = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.PROPRIO);
        private RicoveroACCASPS _RicoveroSSN_AC = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.SSN_INSERIMENTO);
        private RicoveroACCASPS _RicoveroSSN_AP = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.SSN);
        #endregion backing vars

        #region constructors

        /// <summary>
        /// Only the commands are wired here. The model-dependent drafts are rebuilt later, when
        /// Item is assigned.
        /// </summary>
        public ACC_AS_PS_ViewModel()
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                BindCommands();
            }
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// decisamente hard coded
        /// </summary>
        public int AC
        {
            // The issue year read from the declaration's Stringa. Every AC-side validation and
            // draft uses this year.
            get
            {
                return Item.Stringa.AnnoEmissione;
            }
        }

        /// <summary>
        /// decisamente hard coded
        /// </summary>
        public int AP
        {
            // One less than the issue year. For example, AnnoEmissione 2017 gives AP 2016.
            get
            {
                return Item.Stringa.AnnoEmissione - 1;
            }
        }

        public Indirizzo IndSoggEsteroAC
        {
            get
            {
                return _IndSoggEsteroAC;
            }

            set
            {
                _IndSoggEsteroAC = value;
                NotifyPropertyChanged("IndSoggEsteroAC");
            }
        }

        public Indirizzo IndSoggEsteroAP
        {
            get
            {
                return _IndSoggEsteroAP;
            }

            set
            {
                _IndSoggEsteroAP = value;
                NotifyPropertyChanged("IndSoggEsteroAP");
            }
        }

        /// <summary>
        /// The getter has a side effect: whenever it returns false, it also sets HasNotRicovero on
        /// the current-year stay data. NextStep and PreviousStep raise a notification for this
        /// property, so the flag is written again each time the view re-reads it.
        /// </summary>
        public bool IsACVisible
        {
            get
            {
                // The issue-year section is hidden for a sollecito. It is also hidden when the
                // death date falls in the year before the issue year; for example, issue year 2017
                // with a death in 2016 returns false.
                bool ret = true;
                if (Item.Stringa.IsSollecito)
                    ret = false;
                /*autodicara persone morte nella campagna precedente*/
                if (Item.DataDecesso.HasValue && Item.DataDecesso.Value.Year == Item.Stringa.AnnoEmissione - 1)
                    ret = false;
                if (!ret)
                    Item.DatiRicoveroAnnoInCorso.HasNotRicovero = true;
                return ret;
            }
        }

        /// <summary>
        /// Il tasto salva viene visualizzato solo se IsLastStep = true e comunque non deve essere visualizzato in modalità visualizzazione: solo l'operatore consorzio potrà modificare la dichiarazione
        /// quindi dovrà poter salvare i dati.
        /// </summary>
        public bool IsSaveVisible
        {
            // IsLastStep is updated only by NextStep and PreviousStep. Both of them raise the
            // change notification for this property afterwards.
            get
            {
                return IsLastStep && DataScreenState != DialogState.VISUALIZZAZIONE;
            }
        }

        public bool IsTipoAS
        {
            get
            {
                // True for IdTipoAS 2 or 4, the same test that Titolo uses for "ASSEGNO SOCIALE"
                // and that the step methods use for the full step count.
                return Item.Stringa.IdTipoAS == 2 || Item.Stringa.IdTipoAS == 4;
            }
        }

        /// <summary>
        /// Hides the base Item. Assigning a different reference re-runs SetupModelObj before the
        /// notification is raised, so bound drafts are already rebuilt when listeners react.
        /// Assigning the same reference again does nothing.
        /// </summary>
        public new ACC_AS_PS Item
        {
            get
            {
                return _item;
            }

            set
            {
                // This is a reference comparison. Setting the same object again does not re-run
                // SetupModelObj.
                if (value != _item)
                {
                    _item = value;
                    SetupModelObj();
                    NotifyPropertyChanged("Item");
                }
            }
        }

        public Periodo PeriodoSoggEsteroAC
        {
            get
            {
                return _PeriodoSoggEsteroAC;
            }

            set
            {
                _PeriodoSoggEsteroAC = value;
                NotifyPropertyChanged("PeriodoSoggEsteroAC");
            }
        }

        public Periodo PeriodoSoggEsteroAP
        {
            get
            {
                return _PeriodoSoggEsteroAP;
            }

            set
            {
                _PeriodoSoggEsteroAP = value;
                NotifyPropertyChanged("PeriodoSoggEsteroAP");
            }
        }

        /// <summary>
        /// The getter also writes IsAnnoSuccessivoCampagna on the current-year stay data. The flag
        /// is false when the clock year equals AC and true otherwise, so the model flag tracks the
        /// last time the text was read.
        /// </summary>
        public string RicoveratoText
        {
            get
            {
                /*si tratta di campagna stragiudiziale, l'anno in corso non ha manco confine*/
                if (DateTime.Now.Year == AC)
                {
                    Item.DatiRicoveroAnnoInCorso.IsAnnoSuccessivoCampagna = false;
                    return "Non è ricoverato";
                }
                else
                {
                    Item.DatiRicoveroAnnoInCorso.IsAnnoSuccessivoCampagna = true;
                    return "Non è stato ricoverato";
                }
            }
        }

        public RicoveroACCASPS RicoveroPROP_AC
        {
            get
            {
                return _RicoveroPROP_AC;
            }

            set
            {
                _RicoveroPROP_AC = value;
                NotifyPropertyChanged("RicoveroPROP_AC");
            }
        }

        public RicoveroACCASPS RicoveroPROP_AP
        {
            get
            {
                return _RicoveroPROP_AP;
            }

            set
            {
                _RicoveroPROP_AP = value;
                NotifyPropertyChanged("RicoveroPROP_AP");
            }
        }

        public RicoveroACCASPS RicoveroSSN_AC
        {
            get
            {
                return _RicoveroSSN_AC;
            }

            set
            {
                _RicoveroSSN_AC = value;
                NotifyPropertyChanged("RicoveroSSN_AC");
            }
        }

        public RicoveroACCASPS RicoveroSSN_AP
        {
            get
            {
                return _RicoveroSSN_AP;
            }

            set
            {
                _RicoveroSSN_AP = value;
                NotifyPropertyChanged("RicoveroSSN_AP");
            }
        }

        /// <summary>
        /// The subtitle does not depend on the declaration type or state.
        /// </summary>
        public override string Sottotitolo
        {
            get
            {
                return "LEGGE 153/69 E ARTICOLO 3 COMMA 6 LEGGE 335/1995";
            }
        }

        /// <summary>
        /// The heading depends on IdTipoAS: 2 or 4 gives ASSEGNO SOCIALE, 1 or 3 gives PENSIONE
        /// SOCIALE, and any other value gives the combined label. In every case the current
        /// DataScreenState name is appended after a dash.
        /// </summary>
        public override string Titolo
        {
            get
            {
                if (Item.Stringa.IdTipoAS == 2 || Item.Stringa.IdTipoAS == 4)
                    return string.Format("ASSEGNO SOCIALE - {0}", DataScreenState.ToString());
                else if (Item.Stringa.IdTipoAS == 1 || Item.Stringa.IdTipoAS == 3)
                    return string.Format("PENSIONE SOCIALE - {0}", DataScreenState.ToString());
                else return string.Format("PENSIONE SOCIALE/ASSEGNO SOCIALE - {0}", DataScreenState.ToString());
            }
        }
        #endregion properties
        #region methods

        /// <summary>
        /// cancella fisicamente la pratica dal database
        /// </summary>
        private bool DichiarazioneDelete()
        {
            // Any exception from the business layer is logged and then rethrown to the caller,
            // which in OnConferma and OnDelete is itself inside a try block that rethrows.
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    // The boolean result decides what happens next for callers. In MODIFICA,
                    // OnConferma reinserts only when this returns true.
                    return DichiarazioniBL.DeleteDichiarazione(Item);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("DichiarazioneDelete", ex);
                throw;
            }
        }

        /// <summary>
        /// effettua la insert da form
        /// </summary>
        private void DichiarazioneInsert()
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    // When the insert returns false, an error is shown and the dialog stays open
                    // with its data.
                    if (DichiarazioniBL.ACC_AS_PS_Insert(Item))
                    {
                        // After a successful insert, the report dialog opens through OnStampa
                        // before IsEditComplete is set and the dialog closes, so printing happens
                        // while the wizard is still open.
                        using (VmEnabledService s = new VmEnabledService(this))
                        {
                            DialogService.ShowMessageBox("Salvataggio dichiarazione eseguito correttamente.", "SALVA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
                            OnStampa(null);
                            IsEditComplete = true;
                            OnCloseDialogCommand(null);
                        }
                    }
                    else
                        DialogService.ShowMessageBox("Non è stato possibile salvare la dichiarazione.", "SALVA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("DichiarazioneInsert", ex);
                throw;
            }
        }
        /// <summary>
        /// Called from the Item setter. It relies on Item, Item.Stringa and
        /// Item.DatiRicoveroAnnoInCorso being non-null. Any exception is logged rather than
        /// rethrown, so a partially prepared model can remain.
        /// </summary>
        private void SetupModelObj()
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    // Only the state codes of the existing address drafts are cleared; the
                    // Indirizzo objects themselves are kept. The ricovero drafts, in contrast, are
                    // replaced through their setters, which raise a notification for each.
                    _IndSoggEsteroAP.StatoPVComune.CodiceStato = string.Empty;
                    _IndSoggEsteroAC.StatoPVComune.CodiceStato = string.Empty;
                    // The AP drafts take AnnoEmissione - 1 and the AC drafts take AnnoEmissione.
                    // For example, issue year 2017 gives 2016 and 2017.
                    RicoveroSSN_AP = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.SSN_INSERIMENTO, Item.Stringa.AnnoEmissione - 1);
                    RicoveroPROP_AP = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.PROPRIO_INSERIMENTO, Item.Stringa.AnnoEmissione - 1);
                    RicoveroSSN_AC = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.SSN_INSERIMENTO, Item.Stringa.AnnoEmissione);
                    RicoveroPROP_AC = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.PROPRIO_INSERIMENTO, Item.Stringa.AnnoEmissione);
                    // Creates the current SSN stay record when missing, so the date assignments
                    // below never dereference null.
                    if (Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoSSN == null)
                        Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoSSN = new RicoveroACCASPS();
                    // The current stays first span the whole issue year, from 1 January to 31
                    // December. SetDataFineRicoveriAttuali later overwrites DataFine with
                    // DataPresentazione when the matching flag is set.
                    Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoSSN.DataInizio = new DateTime(Item.Stringa.AnnoEmissione, 1, 1);
                    Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoSSN.DataFine = new DateTime(Item.Stringa.AnnoEmissione, 12, 31);
                    if (Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoProprio == null)
                        Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoProprio = new RicoveroACCASPS();
                    Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoProprio.DataInizio = new DateTime(Item.Stringa.AnnoEmissione, 1, 1);
                    Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoProprio.DataFine = new DateTime(Item.Stringa.AnnoEmissione, 12, 31);
                    
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Si è verificato un errore in fase di configurazione dei dati.", ex, true);
            }
        }

        /// <summary>
        /// genera un package temporaneo e ne effettua la validazione prima del salvataggio
        /// </summary>
        /// <returns></returns>
        private VALIDATION_RESULT ValidaXML()
        {
            // The parameterless overload is the non-silent form: on a Valid result it shows the
            // success message box.
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                return ValidaXML(false);
            }
        }

        /// <summary>
        /// genera un package temporaneo e ne effettua la validazione prima del salvataggio
        /// </summary>
        /// <param name="silent"></param>
        /// <returns></returns>
        private VALIDATION_RESULT ValidaXML(bool silent)
        {
            // Stays Valid unless ValidateTrasformed changes it. Exceptions are logged and
            // rethrown, so no result is returned on failure.
            VALIDATION_RESULT ret = VALIDATION_RESULT.Valid;
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (VmEnabledService s = new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();
                        // The package is built around dich, a new ACC_AS_PS filled from Item by
                        // CopyComplexObject, so the insert-state and cleanup steps act on dich
                        // rather than on Item directly.
                        var dich = new Model.ACC_AS_PS();
                        DataUtils.CopyComplexObject(Item, dich);
                        // FlagNoDichResidDichiarante is assigned explicitly after the general
                        // copy, so dich carries the flag from Item whatever CopyComplexObject does
                        // with it.
                        dich.FlagNoDichResidDichiarante = Item.FlagNoDichResidDichiarante;
                        SetupInpuFieldsForInsertState(dich);
                        var vm = new CreatePackageViewModel();
                        vm.IsSollecito = dich.Stringa.IsSollecito;
                        // The package year comes from the AnnoCampagna setting: with AnnoCampagna
                        // N, a sollecito uses N-1 and any other declaration uses N.
                        if (vm.IsSollecito)
                            vm.Anno = Properties.Settings.Default.AnnoCampagna - 1;
                        else
                            vm.Anno = Properties.Settings.Default.AnnoCampagna;
                        /*ed un fake Package*/
                        var pack = vm.CreateNewPackageObj();
                        // The package gets the supplier record from the business layer and holds
                        // this single declaration in DichACC_AS_PS before cleanup, serialization
                        // and transformation.
                        pack.Fornitore = DichiarazioniBL.AnagraficaFornitoreGet();
                        pack.DichACC_AS_PS.Add(dich);
                        vm.CleanUpDichiarazioniDefaultField(pack);

                        // The chain is fixed: the object is serialized to XML, the XML is
                        // transformed by the package view model, and only the transformed text is
                        // validated.
                        string xml = XMLUtils.ObjToXml(pack);
                        string trasformed = vm.TransformXML(xml);

                        ret = vm.ValidateTrasformed(trasformed);
                        // Only a Valid result can show a message here, and only when silent is
                        // false. Warning and other results return to the caller without a message
                        // from this method.
                        if (ret == VALIDATION_RESULT.Valid)
                        {
                            if (!silent)
                            {
                                using (VmEnabledService svc = new VmEnabledService(this))
                                {
                                    DialogService.ShowMessageBox("La dichiarazione è stata validata con successo.", "VALIDA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in OnValidateDichiarazione", ex);
                throw;
            }
            return ret;
        }
        #endregion methods
        #region steps
        /// <summary>
        /// The step count is the highest integer value in WIZARD_ACC_AS_PS_STEPS, not the number of
        /// enum members.
        /// </summary>
        public override int StepNumber
        {
            get
            {
                return Enum.GetValues(typeof(WIZARD_ACC_AS_PS_STEPS)).Cast<int>().Max();
            }
        }

        protected override void NextStep()
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                // For IdTipoAS 2 or 4, the last step is the highest enum value. For 1 or 3, it is
                // one below that, and moving forward is disabled from there. If the highest value
                // is 5, type 1 reaches its last step at 4, with IsForwardEnabled false. Other
                // IdTipoAS values leave both flags unchanged.
                if (Item.Stringa.IdTipoAS == 2 || Item.Stringa.IdTipoAS == 4)
                    IsLastStep = CurrentStep == Enum.GetValues(typeof(WIZARD_ACC_AS_PS_STEPS)).Cast<int>().Max();
                else if (Item.Stringa.IdTipoAS == 1 || Item.Stringa.IdTipoAS == 3)
                {
                    IsLastStep = CurrentStep == Enum.GetValues(typeof(WIZARD_ACC_AS_PS_STEPS)).Cast<int>().Max() - 1;
                    IsForwardEnabled = (CurrentStep < Enum.GetValues(typeof(WIZARD_ACC_AS_PS_STEPS)).Cast<int>().Max() - 1);
                }
                // Both dependent properties are re-announced, so the save button follows
                // IsLastStep. IsACVisible is recomputed, which may also set HasNotRicovero.
                NotifyPropertyChanged("IsSaveVisible");
                NotifyPropertyChanged("IsACVisible");
            }
        }

        /// <summary>
        /// Uses the same rule as NextStep. Going back from the last step clears IsLastStep, and for
        /// types 1 and 3 it re-enables forward movement.
        /// </summary>
        protected override void PreviousStep()
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                if (Item.Stringa.IdTipoAS == 2 || Item.Stringa.IdTipoAS == 4)
                    IsLastStep = CurrentStep == Enum.GetValues(typeof(WIZARD_ACC_AS_PS_STEPS)).Cast<int>().Max();
                else if (Item.Stringa.IdTipoAS == 1 || Item.Stringa.IdTipoAS == 3)
                {
                    IsLastStep = CurrentStep == Enum.GetValues(typeof(WIZARD_ACC_AS_PS_STEPS)).Cast<int>().Max() - 1;
                    IsForwardEnabled = (CurrentStep < Enum.GetValues(typeof(WIZARD_ACC_AS_PS_STEPS)).Cast<int>().Max() - 1);
                }
                NotifyPropertyChanged("IsSaveVisible");
                NotifyPropertyChanged("IsACVisible");
            }
        }
        #endregion steps

        #region commands

        /// <summary>
        /// Each property below is assigned once, by BindCommands, from the constructor.
        /// </summary>
        public Helpers.RelayCommand AddRicPROP_ACCommand { get; set; }

        public Helpers.RelayCommand AddRicPROP_APCommand { get; set; }

        public Helpers.RelayCommand AddRicSSN_ACCommand { get; set; }

        public Helpers.RelayCommand AddRicSSN_APCommand { get; set; }

        public Helpers.RelayCommand AddSoggiornoACCommand { get; set; }

        public Helpers.RelayCommand AddSoggiornoAPCommand { get; set; }

        public Helpers.RelayCommand ConfermaCommand { get; set; }

        public Helpers.RelayCommand DeleteCommand { get; set; }

        public Helpers.RelayCommand SoggiorniEsteroACDeleteCommand { get; set; }

        public Helpers.RelayCommand SoggiorniEsteroAPDeleteCommand { get; set; }

        public Helpers.RelayCommand StampaCommand { get; set; }

        public Helpers.RelayCommand ValidaXMLCommand { get; set; }

        /// <summary>
        /// The base validation must pass before the XML package check runs. The check runs
        /// non-silently, so success is reported with a message box, and its result is not used
        /// further here.
        /// </summary>
        public void OnValidaXMLCommand(object obj)
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                if (PerformValidation(null))
                    ValidaXML();
            }
        }
        #endregion commands

        #region methodsCommands

        /// <summary>
        /// Wires each of the twelve command properties to its handler. It runs from the
        /// constructor, before any Item is set, and the handlers read Item only when invoked.
        /// </summary>
        private void BindCommands()
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                ConfermaCommand = new Helpers.RelayCommand(OnConferma);
                DeleteCommand = new Helpers.RelayCommand(OnDelete);
                AddSoggiornoAPCommand = new Helpers.RelayCommand(OnAddSoggiornoAP);
                AddSoggiornoACCommand = new Helpers.RelayCommand(OnAddSoggiornoAC);
                AddRicSSN_APCommand = new Helpers.RelayCommand(OnAddRicSSN_AP);
                AddRicPROP_APCommand = new Helpers.RelayCommand(OnAddRicPROP_AP);
                AddRicSSN_ACCommand = new Helpers.RelayCommand(OnAddRicSSN_AC);
                AddRicPROP_ACCommand = new Helpers.RelayCommand(OnAddRicPROP_AC);
                SoggiorniEsteroAPDeleteCommand = new Helpers.RelayCommand(OnSoggiorniEsteroAPDeleteCommand);
                SoggiorniEsteroACDeleteCommand = new Helpers.RelayCommand(OnSoggiorniEsteroACDeleteCommand);
                StampaCommand = new Helpers.RelayCommand(OnStampa);
                ValidaXMLCommand = new Helpers.RelayCommand(OnValidaXMLCommand);
            }
        }

        /// <summary>
        /// Adds the draft self-paid stay for the issue year. The validator receives the combined
        /// self-paid and SSN stays of the year sorted by start date, the year's stays abroad sorted
        /// by start, the flag true for the issue year, the sollecito state and the death date.
        /// </summary>
        private void OnAddRicPROP_AC(object obj)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (VmEnabledService s = new VmEnabledService(this))
                    {
                        // The cast depends on GetValidator returning ACC_AS_PS_Validator, which
                        // the override at the end of the class does, creating a new validator for
                        // each call.
                        var validator = (ACC_AS_PS_Validator)GetValidator();
                        var result = validator.ValidateRicoveroPROP(
                                    Item.DataPresentazione,
                                    Item.Stringa.AnnoEmissione,
                                    this.RicoveroPROP_AC,
                                    Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoProprio.Concat(Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoSSN).OrderBy(x => x.DataInizio).ToList(),
                                    Item.SoggiorniAnnoCorrente.SoggiorniEstero.OrderBy(x => x.Periodo.Dal).ToList(),
                                    true,
                                    Item.Stringa.IsSollecito,
                                    Item.DataDecesso);
                        // When any error is returned, it is shown and nothing is added; the draft
                        // stays filled so it can be corrected.
                        if (result != null && result.Count() > 0)
                        {
                            this.ValidationErrorVis = new Service.ValidationErrorsVisualizer();
                            this.ValidationErrorVis.Show(result, null);
                        }
                        else
                        {
                            // Only Istituto, the two dates and Importo are copied into a new
                            // PROPRIO record, so the list entry is separate from the draft object
                            // that the form keeps editing.
                            var newItem = new Model.RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.PROPRIO);
                            newItem.Istituto = RicoveroPROP_AC.Istituto;
                            newItem.DataInizio = RicoveroPROP_AC.DataInizio;
                            newItem.DataFine = RicoveroPROP_AC.DataFine;
                            newItem.Importo = RicoveroPROP_AC.Importo;
                            Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoProprio.Add(newItem);
                            // The draft is replaced with an empty one for the issue year, and
                            // listeners registered for "RefreshRicoveri" are notified after the
                            // list has changed.
                            RicoveroPROP_AC = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.PROPRIO, Item.Stringa.AnnoEmissione);
                            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("RefreshRicoveri", string.Empty));
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Adds a self-paid stay for the previous year. Unlike the issue-year version, it passes
        /// AnnoEmissione - 1 and false, and no death date, while checking against the previous
        /// year's stays.
        /// </summary>
        private void OnAddRicPROP_AP(object obj)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (VmEnabledService s = new VmEnabledService(this))
                    {
                        var validator = (ACC_AS_PS_Validator)GetValidator();
                        var result = validator.ValidateRicoveroPROP(
                                    Item.DataPresentazione,
                                    Item.Stringa.AnnoEmissione - 1,
                                    this.RicoveroPROP_AP,
                                    Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoProprio.Concat(Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoSSN).OrderBy(x => x.DataInizio).ToList(),
                                    Item.SoggiorniAnnoPrecedente.SoggiorniEstero.OrderBy(x => x.Periodo.Dal).ToList(),
                                    false,
                                    Item.Stringa.IsSollecito);
                        if (result != null && result.Count() > 0)
                        {
                            this.ValidationErrorVis = new Service.ValidationErrorsVisualizer();
                            this.ValidationErrorVis.Show(result, null);
                        }
                        else
                        {
                            // The record is built from the draft's four fields and appended to the
                            // previous year's self-paid list. The draft is then reset with
                            // AnnoEmissione - 1.
                            var newItem = new Model.RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.PROPRIO);
                            newItem.Istituto = RicoveroPROP_AP.Istituto;
                            newItem.DataInizio = RicoveroPROP_AP.DataInizio;
                            newItem.DataFine = RicoveroPROP_AP.DataFine;
                            newItem.Importo = RicoveroPROP_AP.Importo;
                            Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoProprio.Add(newItem);
                            RicoveroPROP_AP = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.PROPRIO, Item.Stringa.AnnoEmissione - 1);
                            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("RefreshRicoveri", string.Empty));
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Adds an SSN stay for the issue year. The list of existing stays starts with the SSN
        /// stays before the self-paid ones, then is sorted by DataInizio, so ties keep the SSN
        /// entries first.
        /// </summary>
        private void OnAddRicSSN_AC(object obj)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (VmEnabledService s = new VmEnabledService(this))
                    {
                        var validator = (ACC_AS_PS_Validator)GetValidator();
                        var result = validator.ValidateRicoveroSSN(
                                    Item.DataPresentazione,
                                    Item.Stringa.AnnoEmissione,
                                    this.RicoveroSSN_AC,
                                    Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoSSN.Concat(Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoProprio).OrderBy(x => x.DataInizio).ToList(),
                                    Item.SoggiorniAnnoCorrente.SoggiorniEstero.OrderBy(x => x.Periodo.Dal).ToList(),
                                    true,
                                    Item.Stringa.IsSollecito,
                                    Item.DataDecesso);
                        if (result != null && result.Count() > 0)
                        {
                            this.ValidationErrorVis = new Service.ValidationErrorsVisualizer();
                            this.ValidationErrorVis.Show(result, null);
                        }
                        else
                        {
                            // On success, a new SSN record gets the draft's four fields and goes
                            // into the issue year's SSN list. The draft is then reset for the same
                            // year, and the view is told to refresh.
                            var newItem = new Model.RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.SSN);
                            newItem.Istituto = RicoveroSSN_AC.Istituto;
                            newItem.DataInizio = RicoveroSSN_AC.DataInizio;
                            newItem.DataFine = RicoveroSSN_AC.DataFine;
                            newItem.Importo = RicoveroSSN_AC.Importo;
                            Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoSSN.Add(newItem);
                            RicoveroSSN_AC = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.SSN, Item.Stringa.AnnoEmissione);
                            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("RefreshRicoveri", string.Empty));
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Adds an SSN stay for the previous year. It uses the previous year's lists and
        /// AnnoEmissione - 1, with false in place of the issue-year flag and no death date.
        /// </summary>
        private void OnAddRicSSN_AP(object obj)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (VmEnabledService s = new VmEnabledService(this))
                    {
                        var validator = (ACC_AS_PS_Validator)GetValidator();
                        var result = validator.ValidateRicoveroSSN(
                                    Item.DataPresentazione,
                                    Item.Stringa.AnnoEmissione - 1,
                                    this.RicoveroSSN_AP,
                                    Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoSSN.Concat(Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoProprio).OrderBy(x => x.DataInizio).ToList(),
                                    Item.SoggiorniAnnoPrecedente.SoggiorniEstero.OrderBy(x => x.Periodo.Dal).ToList(),
                                    false,
                                    Item.Stringa.IsSollecito);
                        if (result != null && result.Count() > 0)
                        {
                            this.ValidationErrorVis = new Service.ValidationErrorsVisualizer();
                            this.ValidationErrorVis.Show(result, null);
                        }
                        else
                        {
                            // On success, a new SSN record built from the draft is appended to the
                            // previous year's SSN list, and the draft is reset for AnnoEmissione -
                            // 1.
                            var newItem = new Model.RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.SSN);
                            newItem.Istituto = RicoveroSSN_AP.Istituto;
                            newItem.DataInizio = RicoveroSSN_AP.DataInizio;
                            newItem.DataFine = RicoveroSSN_AP.DataFine;
                            newItem.Importo = RicoveroSSN_AP.Importo;
                            Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoSSN.Add(newItem);
                            RicoveroSSN_AP = new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.SSN, Item.Stringa.AnnoEmissione - 1);
                            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("RefreshRicoveri", string.Empty));
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Adds a stay abroad for the issue year. The validator compares the draft period with the
        /// periods already entered, and with that year's hospital stays sorted by start, for year
        /// AC.
        /// </summary>
        private void OnAddSoggiornoAC(object obj)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (VmEnabledService s = new VmEnabledService(this))
                    {
                        var validator = (ACC_AS_PS_Validator)GetValidator();
                        // Only the Periodo objects of the existing stays are gathered, because the
                        // overlap check needs periods rather than whole stays.
                        ObservableCollection<Periodo> currentPeriodi = new ObservableCollection<Periodo>();
                        foreach (var soggiorno in Item.SoggiorniAnnoCorrente.SoggiorniEstero)
                            currentPeriodi.Add(soggiorno.Periodo);
                        var result = validator.ValidateSoggiornoEstero(
                                     this.IndSoggEsteroAC,
                                     this.PeriodoSoggEsteroAC,
                                     currentPeriodi,
                                     Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoSSN.Concat(Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoProprio).OrderBy(x => x.DataInizio).ToList(),
                                     AC,
                                     true,
                                     Item.Stringa.IsSollecito,
                                     Item.DataDecesso);
                        if (result != null && result.Count() > 0)
                        {
                            this.ValidationErrorVis = new Service.ValidationErrorsVisualizer();
                            this.ValidationErrorVis.Show(result, null);
                        }
                        else
                        {
                            var se = new Model.SoggiornoEstero();
                            // Address and period are cloned, so the stored stay does not change
                            // when the form's drafts are later edited.
                            se.Indirizzo = DataUtils.CompareUtils.CloneObject<Indirizzo, Indirizzo>(this.IndSoggEsteroAC);
                            // The state name is taken from LookupStati by matching the code. This
                            // relies on the code having an entry there, because FirstOrDefault
                            // returns null when none matches and reading Descrizione then throws.
                            se.Indirizzo.StatoPVComune.DesStato = this.LookupStati.Where(x => x.Codice == se.Indirizzo.StatoPVComune.CodiceStato).FirstOrDefault().Descrizione;
                            se.Periodo = DataUtils.CompareUtils.CloneObject<Periodo, Periodo>(this.PeriodoSoggEsteroAC);
                            Item.SoggiorniAnnoCorrente.SoggiorniEstero.Add(se);
                            // New empty objects are assigned through the setters, so the bound
                            // form clears, and "RefreshSoggiornoEsteroAC" is sent once the list
                            // holds the new stay.
                            this.IndSoggEsteroAC = new Indirizzo();
                            this.PeriodoSoggEsteroAC = new Periodo();
                            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("RefreshSoggiornoEsteroAC", string.Empty));
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Adds a stay abroad for the previous year, using the same steps as OnAddSoggiornoAC,
        /// checked against year AP with false and no death date.
        /// </summary>
        private void OnAddSoggiornoAP(object obj)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (VmEnabledService s = new VmEnabledService(this))
                    {
                        var validator = (ACC_AS_PS_Validator)GetValidator();
                        ObservableCollection<Periodo> currentPeriodi = new ObservableCollection<Periodo>();
                        foreach (var soggiorno in Item.SoggiorniAnnoPrecedente.SoggiorniEstero)
                            currentPeriodi.Add(soggiorno.Periodo);
                        var result = validator.ValidateSoggiornoEstero(
                                     this.IndSoggEsteroAP,
                                     this.PeriodoSoggEsteroAP,
                                     currentPeriodi,
                                     Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoSSN.Concat(Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoProprio).OrderBy(x => x.DataInizio).ToList(),
                                     AP,
                                     false,
                                     Item.Stringa.IsSollecito);
                        if (result != null && result.Count() > 0)
                        {
                            this.ValidationErrorVis = new Service.ValidationErrorsVisualizer();
                            this.ValidationErrorVis.Show(result, null);
                        }
                        else
                        {
                            // Clones the previous-year drafts into a new stay, fills the state
                            // name from LookupStati, and needs a matching state code. It then
                            // clears the drafts and sends "RefreshSoggiornoEsteroAP".
                            var se = new Model.SoggiornoEstero();
                            se.Indirizzo = DataUtils.CompareUtils.CloneObject<Indirizzo, Indirizzo>(this.IndSoggEsteroAP);
                            se.Indirizzo.StatoPVComune.DesStato = this.LookupStati.Where(x => x.Codice == se.Indirizzo.StatoPVComune.CodiceStato).FirstOrDefault().Descrizione;
                            se.Periodo = DataUtils.CompareUtils.CloneObject<Periodo, Periodo>(this.PeriodoSoggEsteroAP);
                            Item.SoggiorniAnnoPrecedente.SoggiorniEstero.Add(se);
                            this.IndSoggEsteroAP = new Indirizzo();
                            this.PeriodoSoggEsteroAP = new Periodo();
                            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("RefreshSoggiornoEsteroAP", string.Empty));
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Saves the declaration. Checks run in a fixed order: current-stay end dates are stamped
        /// first, so every later check sees them, then the base validation runs, then the silent
        /// XML check. A failed step stops the save.
        /// </summary>
        private void OnConferma(object obj)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (VmEnabledService s = new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();
                        // This runs before any validation. The end dates it writes stay on Item
                        // even when validation fails afterwards.
                        SetDataFineRicoveriAttuali();
                        if (PerformValidation(null))
                        {
                            bool okContinue = false;
                            // The check is silent, so a Valid result shows no extra message before
                            // the save.
                            var ret = ValidaXML(true);
                            // Valid continues directly, and Warning continues only if the user
                            // answers Yes. Any other result leaves okContinue false, so nothing is
                            // saved.
                            if (ret == VALIDATION_RESULT.Valid || ret == VALIDATION_RESULT.Warning)
                            {
                                if (ret == VALIDATION_RESULT.Warning)
                                    /*se ci sono warning, chiede di confermare il salvataggio*/
                                    okContinue = (DialogService.ShowMessageBox("Procedere comunque con il salvataggio dei dati?", "SALVATAGGIO DICHIARAZIONE CON WARNINGS", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes);
                                else okContinue = true;
                            }
                            if (okContinue)
                            {
                                // INSERIMENTO inserts. MODIFICA first deletes the stored
                                // declaration and inserts again only if the delete returned true.
                                // VISUALIZZAZIONE saves nothing, which matches IsSaveVisible
                                // hiding the button in that state.
                                switch (this.DataScreenState)
                                {
                                    case DialogState.INSERIMENTO:
                                        DichiarazioneInsert();
                                        break;

                                    case DialogState.MODIFICA:
                                        if (DichiarazioneDelete())
                                            DichiarazioneInsert();
                                        break;

                                    case DialogState.VISUALIZZAZIONE:
                                        /*do nothing*/
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sets the end date of each current stay whose flag is set to the submission date,
        /// replacing the 31 December set by SetupModelObj. For example, a current SSN stay with
        /// DataPresentazione of 15 March ends on 15 March. The method assumes the matching objects
        /// exist, which SetupModelObj makes sure of.
        /// </summary>
        private void SetDataFineRicoveriAttuali()
        {
                if (Item.DatiRicoveroAnnoInCorso.HasRicoveroCorrenteCaricoProrprio)
                    Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoProprio.DataFine =
                        Item.DataPresentazione;
                if (Item.DatiRicoveroAnnoInCorso.HasRicoveroCorrenteCaricoSSN)
                    Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoSSN.DataFine =
                        Item.DataPresentazione;
        }

        /// <summary>
        /// Deleting only applies to a declaration that is already stored. In INSERIMENTO and
        /// VISUALIZZAZIONE, the command does nothing.
        /// </summary>
        private void OnDelete(object obj)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (VmEnabledService s = new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();
                        switch (this.DataScreenState)
                        {
                            case DialogState.INSERIMENTO:
                                break;

                            case DialogState.MODIFICA:
                                if (DialogService.ShowMessageBox("Confermi la cancellazione della dichiarazione?", "CANCELLA DICHIARAZIONE", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    // After a successful delete, the message is shown and
                                    // IsEditComplete is set before the dialog closes, so the
                                    // caller sees the edit as completed.
                                    if (!DichiarazioneDelete())
                                    {
                                        // When the delete fails, an error is shown and the switch
                                        // is left, so the dialog stays open and IsEditComplete is
                                        // not set.
                                        DialogService.ShowMessageBox("Non è stato possibile cancellare la dichiarazione.", "CANCELLA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Error);
                                        break;
                                    }
                                    DialogService.ShowMessageBox("Cancellazione dichiarazione eseguita.", "CANCELLA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
                                    IsEditComplete = true;
                                    OnCloseDialogCommand(null);
                                }
                                break;

                            case DialogState.VISUALIZZAZIONE:
                                /*do nothing*/
                                break;
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// The command parameter must be the SoggiornoEstero to remove from the issue year's list;
        /// the cast throws for any other type.
        /// </summary>
        private void OnSoggiorniEsteroACDeleteCommand(object obj)
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                Item.SoggiorniAnnoCorrente.SoggiorniEstero.Remove((SoggiornoEstero)obj);
            }
        }

        /// <summary>
        /// Removes the given SoggiornoEstero from the previous year's list and needs the same
        /// parameter type as the issue-year delete.
        /// </summary>
        private void OnSoggiorniEsteroAPDeleteCommand(object obj)
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                Item.SoggiorniAnnoPrecedente.SoggiorniEstero.Remove((SoggiornoEstero)obj);
            }
        }

        /// <summary>
        /// Opens the report dialog for the current Item with the ACC_AS_PS report definition. It is
        /// also called by DichiarazioneInsert after a successful save, with a null parameter.
        /// </summary>
        private void OnStampa(object obj)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (VmEnabledService s = new VmEnabledService(this))
                    {
                        var dd = new ReportDichiarazioneDialogDirector(REPORT_DEF.ACC_AS_PS, Item);
                        dd.ShowDialog();
                    }
                }
            }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Specific validation (must override)
        /// </summary>
        protected override IValidator GetValidator() { return new ACC_AS_PS_Validator(this); }

        /// <summary>
        /// The override is empty, so nothing extra happens here when validation succeeds.
        /// </summary>
        protected override void ValidationOk()
        {
        }
        #endregion methodsCommands
    }
}
