/*
 * Drives a multi-step wizard dialog for entering, editing, viewing, validating, saving, deleting
 * and printing a single ICRIC_Frequenza declaration. The Item setter turns the stored
 * IdInQualitaDi and IdTipoCambioIstituto codes into mutually exclusive boolean flags, and those
 * flag setters write the codes back into Item. Before saving, ValidaXML builds a package around a
 * separate ICRIC_Frequenza filled from Item, serializes it, transforms it and validates it.
 * OnConferma then chooses between insert and delete-then-insert according to DataScreenState.
 * Hospital-stay periods for the current and previous year are buffered in four date properties and
 * added to Item only after the validator returns no errors.
 */
namespace DichiarazioniOfflineWPF2017.ViewModels
{
    using DichiarazioniOfflineWPF2017.Base;
    using DichiarazioniOfflineWPF2017.Enums;
    using DichiarazioniOfflineWPF2017.Helpers;
    using DichiarazioniOfflineWPF2017.Mediators;
    using DichiarazioniOfflineWPF2017.Model;
    using DichiarazioniOfflineWPF2017.Properties;
    using DichiarazioniOfflineWPF2017.Service;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Windows;
    using DichiarazioniOfflineWPF2017.Services;
    using System.Collections.Generic;
    using System.Linq;
    using DichiarazioniOfflineWPF2017.Validation;
    using System.Reflection;
    using Model;

    /// <summary>
    /// Almost every member dereferences Item, so Item must be assigned after construction and
    /// before any binding reads these properties or a command runs.
    /// </summary>
    public class Frequenza_ViewModel : BaseWizard<ICRIC_Frequenza>, INotifyPropertyChanged, IDialogViewModel
    {
        #region Properties

        /// <summary>
        /// Backing field for Item; the Item setter does more than store it, so assign through the
        /// property.
        /// </summary>
        private ICRIC_Frequenza _item;
        /// <summary>
        /// Used only to derive the other parent's birth date from the fiscal code typed for that
        /// parent.
        /// </summary>
        private ControlloCF _ControlloCF = new ControlloCF();
        /// <summary>
        /// Dialog instance used only by the two period-delete commands; the other handlers go
        /// through DialogService instead.
        /// </summary>
        private IDialogService _dialogService = new DialogService();
        /// <summary>
        /// These four dates buffer the Dal/Al pair the user is typing for a new hospital period;
        /// the add commands read them but never reset them after adding.
        /// </summary>
        private DateTime _DataAlAnnoCorrente;
        private DateTime _DataAlAnnoPrecedente;
        private DateTime _DataDalAnnoCorrente;
        private DateTime _DataDalAnnoPrecedente;
        private bool _FlagAffidatario;
        private bool _FlagAmmSost;
        private bool _FlagCuratore;
        private bool _FlagGenitoreDichiarante;
        private bool _FlagGenitoreUnico;
        private bool _FlagNonComunicataVariazioneIstituto;
        private bool _FlagNoVariazioneIstituto;
        private bool _FlagTutore;
        private bool _FlagVariazioneIstituto;
        private bool _IsFlagAltroGenitoreEnabled;
        /// <summary>
        /// Default heading for the legal representative section; TitoloRL can replace it and
        /// notifies bindings when it does.
        /// </summary>
        private string _TitoloRL = "DATI ANAGRAFICI DEL RAPPRESENTANTE LEGALE";

        #endregion Properties

        #region Public Constructors

        /// <summary>
        /// Only the commands are wired here; Item is not set, so SetupFlags runs later, on the
        /// first Item assignment.
        /// </summary>
        public Frequenza_ViewModel()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                BindCommands();
            }
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// AC is the emission year of the declaration and AP is the year before it, e.g.
        /// AnnoEmissione 2017 gives AC 2017 and AP 2016.
        /// </summary>
        public int AC { get { return Item.Stringa.AnnoEmissione; } }
        public int AP { get { return Item.Stringa.AnnoEmissione - 1; } }

        /// <summary>
        /// Reads and writes straight through to Item.AltroGenitoreRL, so it needs a non-null
        /// AltroGenitoreRL on Item.
        /// </summary>
        public string CodiceFiscaleAltroGenitore
        {
            get
            {
                return Item.AltroGenitoreRL.CodiceFiscale;
            }

            set
            {
                Item.AltroGenitoreRL.CodiceFiscale = value;
                DateTime dataNascita = DateTime.MinValue;
                // The birth date is filled in only when the string derived from the fiscal code
                // parses as a date; otherwise the previous DataNascita is kept unchanged.
                if (DateTime.TryParse(_ControlloCF.GetDataNascitaFromCodFisc(Item.AltroGenitoreRL.CodiceFiscale), out dataNascita))
                    Item.AltroGenitoreRL.DataNascita = dataNascita;
                NotifyPropertyChanged("CodiceFiscaleAltroGenitore");
            }
        }

        public DateTime DataAlAnnoCorrente
        {
            get
            {
                return _DataAlAnnoCorrente;
            }

            set
            {
                _DataAlAnnoCorrente = value;
                NotifyPropertyChanged("DataAlAnnoCorrente");
            }
        }

        public DateTime DataAlAnnoPrecedente
        {
            get
            {
                return _DataAlAnnoPrecedente;
            }

            set
            {
                _DataAlAnnoPrecedente = value;
                NotifyPropertyChanged("DataAlAnnoPrecedente");
            }
        }

        public DateTime DataDalAnnoCorrente
        {
            get
            {
                return _DataDalAnnoCorrente;
            }

            set
            {
                _DataDalAnnoCorrente = value;
                NotifyPropertyChanged("DataDalAnnoCorrente");
            }
        }

        public DateTime DataDalAnnoPrecedente
        {
            get
            {
                return _DataDalAnnoPrecedente;
            }

            set
            {
                _DataDalAnnoPrecedente = value;
                NotifyPropertyChanged("DataDalAnnoPrecedente");
            }
        }

        /// <summary>
        /// The six representative-role flags work as one exclusive group. Setting one to true
        /// writes its TIPOLOGIA_INQUALITADI code into Item and into InQualitaDi. Setting one to
        /// false leaves Item untouched and only notifies. Each setter also notifies
        /// IsFlagAltroGenitoreEnabled, because that value is derived from FlagGenitoreDichiarante.
        /// </summary>
        public bool FlagAffidatario
        {
            get
            {
                return _FlagAffidatario;
            }

            set
            {
                _FlagAffidatario = value;
                if (_FlagAffidatario)
                {
                    // Every role except GenitoreDichiarante clears FlagDatiAltroGenitore, so the
                    // other-parent data is no longer requested, and NextStep/PreviousStep then
                    // skip the other-parent step.
                    Item.FlagDatiAltroGenitore = false;
                    Item.Anagrafica.RappresentanteLegale.IdInQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreAffidatario;
                    InQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreAffidatario;                    
                }

                NotifyPropertyChanged("FlagAffidatario");
                NotifyPropertyChanged("IsFlagAltroGenitoreEnabled");
            }
        }

        public bool FlagAmmSost
        {
            get
            {
                return _FlagAmmSost;
            }

            set
            {
                _FlagAmmSost = value;
                if (_FlagAmmSost)
                {
                    Item.FlagDatiAltroGenitore = false;
                    Item.Anagrafica.RappresentanteLegale.IdInQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.AmministratoreDiSostegno;
                    InQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.AmministratoreDiSostegno;
                }
                NotifyPropertyChanged("FlagAmmSost");
                NotifyPropertyChanged("IsFlagAltroGenitoreEnabled");
            }
        }

        public bool FlagCuratore
        {
            get
            {
                return _FlagCuratore;
            }

            set
            {
                _FlagCuratore = value;
                if (_FlagCuratore)
                {
                    Item.FlagDatiAltroGenitore = false;
                    Item.Anagrafica.RappresentanteLegale.IdInQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.CuratoreSpeciale;
                    InQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.CuratoreSpeciale;
                }

                NotifyPropertyChanged("FlagCuratore");
                NotifyPropertyChanged("IsFlagAltroGenitoreEnabled");
            }
        }

        /// <summary>
        /// Unlike the other role flags, this one leaves Item.FlagDatiAltroGenitore as it is, so the
        /// other-parent step stays available for this role.
        /// </summary>
        public bool FlagGenitoreDichiarante
        {
            get
            {
                return _FlagGenitoreDichiarante;
            }

            set
            {
                _FlagGenitoreDichiarante = value;
                if (_FlagGenitoreDichiarante)
                {                    
                    Item.Anagrafica.RappresentanteLegale.IdInQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreEsercitanteUnicamente;
                    InQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreEsercitanteUnicamente;
                }
                NotifyPropertyChanged("FlagGenitoreDichiarante");
                NotifyPropertyChanged("IsFlagAltroGenitoreEnabled");
            }
        }

        public bool FlagGenitoreUnico
        {
            get
            {
                return _FlagGenitoreUnico;
            }

            set
            {
                _FlagGenitoreUnico = value;
                if (_FlagGenitoreUnico)
                {
                    Item.FlagDatiAltroGenitore = false;
                    Item.Anagrafica.RappresentanteLegale.IdInQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreUnico;
                    InQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreUnico;
                }
                NotifyPropertyChanged("FlagGenitoreUnico");
                NotifyPropertyChanged("IsFlagAltroGenitoreEnabled");
            }
        }

        /// <summary>
        /// The three institute-change flags work as a second exclusive group. Setting one to true
        /// stores the matching TIPOLOGIA_VARIAZIONE_ISTITUTO code in Item.IdTipoCambioIstituto, and
        /// setting it to false leaves the stored code as it was.
        /// </summary>
        public bool FlagNonComunicataVariazioneIstituto
        {
            get
            {
                return _FlagNonComunicataVariazioneIstituto;
            }

            set
            {
                _FlagNonComunicataVariazioneIstituto = value;
                if (_FlagNonComunicataVariazioneIstituto)
                    Item.IdTipoCambioIstituto = (int)ModelEnum.TIPOLOGIA_VARIAZIONE_ISTITUTO.VARIAZIONE_NON_COMUNICATA;
                NotifyPropertyChanged("FlagNonComunicataVariazioneIstituto");
            }
        }

        public bool FlagNoVariazioneIstituto
        {
            get
            {
                return _FlagNoVariazioneIstituto;
            }

            set
            {
                _FlagNoVariazioneIstituto = value;
                if (_FlagNoVariazioneIstituto)
                    Item.IdTipoCambioIstituto = (int)ModelEnum.TIPOLOGIA_VARIAZIONE_ISTITUTO.NESSUNA_VARIAZIONE_ISTITUTO;
                NotifyPropertyChanged("FlagNoVariazioneIstituto");
            }
        }

        public bool FlagTutore
        {
            get
            {
                return _FlagTutore;
            }

            set
            {
                _FlagTutore = value;
                if (_FlagTutore)
                {
                    Item.FlagDatiAltroGenitore = false;
                    Item.Anagrafica.RappresentanteLegale.IdInQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.Tutore;
                    InQualitaDi = (int)ModelEnum.TIPOLOGIA_INQUALITADI.Tutore;
                }
                NotifyPropertyChanged("FlagTutore");
                NotifyPropertyChanged("IsFlagAltroGenitoreEnabled");
            }
        }

        public bool FlagVariazioneIstituto
        {
            get
            {
                return _FlagVariazioneIstituto;
            }

            set
            {
                _FlagVariazioneIstituto = value;
                if (_FlagVariazioneIstituto)
                    Item.IdTipoCambioIstituto = (int)ModelEnum.TIPOLOGIA_VARIAZIONE_ISTITUTO.VARIAZIONE_ISTITUTO;
                NotifyPropertyChanged("FlagVariazioneIstituto");
            }
        }

        /// <summary>
        /// InQualitaDi is the single place where the role code changes together with a broadcast.
        /// The flag setters and SetupFlags all reach it, so each role change sends one
        /// RefreshTitoliRL message.
        /// </summary>
        public int InQualitaDi
        {
            get
            {
                return Item.Anagrafica.RappresentanteLegale.IdInQualitaDi;                
            }

            set
            {
                Item.Anagrafica.RappresentanteLegale.IdInQualitaDi = value;
                // Sent through the MvvmLight default messenger, so any recipient registered for
                // NotificationMessage can react, for example by refreshing the representative
                // headings.
                Messenger.Default.Send(new NotificationMessage("RefreshTitoliRL", ""));
                NotifyPropertyChanged("InQualitaDi");
            }
        }

        /// <summary>
        /// Enabled only while the declaring-parent role is selected; the getter never reads the
        /// value the setter stores.
        /// </summary>
        public bool IsFlagAltroGenitoreEnabled
        {
            get => FlagGenitoreDichiarante;
            set => _IsFlagAltroGenitoreEnabled = value;
        }

        /// <summary>
        /// True only on the last wizard step and never in VISUALIZZAZIONE mode. NextStep and
        /// PreviousStep notify it because the step can change there.
        /// </summary>
        public bool IsSaveVisible { get { return IsLastStep && DataScreenState != DialogState.VISUALIZZAZIONE; } }

        /// <summary>
        /// Assigning the same reference does nothing. A new item has its flags rebuilt first, then
        /// the RefreshTitoliRL message is sent, then Item is notified. The item must carry
        /// Anagrafica.RappresentanteLegale, or SetupFlags fails.
        /// </summary>
        public ICRIC_Frequenza Item
        {
            get { return _item; }
            set
            {
                if (value != _item)
                {                    
                    _item = value;                    
                    // SetupFlags goes through the flag setters, which can write back into the new
                    // item. For example, loading a Tutore item clears its FlagDatiAltroGenitore.
                    SetupFlags();
                    Messenger.Default.Send(new NotificationMessage("RefreshTitoliRL", ""));
                    NotifyPropertyChanged("Item");
                }
            }
        }

        /// <summary>
        /// The mode name comes from the DialogState enum, e.g. MODIFICA gives "INDENNITA' DI
        /// FREQUENZA - MODIFICA".
        /// </summary>
        public override string Titolo
        {
            get
            {
                return string.Format("INDENNITA' DI FREQUENZA - {0}", DataScreenState.ToString());
            }
        }

        public string TitoloRL
        {
            get
            {
                return _TitoloRL;
            }

            set
            {
                _TitoloRL = value;
                NotifyPropertyChanged("TitoloRL");
            }

        }


        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Clears both flag groups, then sets the one flag matching each stored code. The resets do
        /// not touch Item because the setters act only on true, so each switch still reads the
        /// originally loaded code. Codes outside the listed cases leave every flag in the group
        /// false.
        /// </summary>
        private void SetupFlags()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                //setup flag GenitoreDichiarante, GenitoreUnico, Affidatario, Tutore, AmmSost, Curatore

                //default
                FlagGenitoreDichiarante = false;
                FlagGenitoreUnico = false;
                FlagAffidatario = false;
                FlagTutore = false;
                FlagAmmSost = false;
                FlagCuratore = false;

                // Setting the matching flag to true rewrites IdInQualitaDi through its setter and
                // also sends RefreshTitoliRL.
                switch ((ModelEnum.TIPOLOGIA_INQUALITADI)Item.Anagrafica.RappresentanteLegale.IdInQualitaDi)
                {
                    case ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreEsercitanteUnicamente://GENITORE DICHIARANTE
                    // Both codes select FlagGenitoreDichiarante, whose setter stores
                    // GenitoreEsercitanteUnicamente. An item loaded with GenitoreTutoreMinore
                    // therefore ends up holding GenitoreEsercitanteUnicamente.
                    case ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreTutoreMinore:
                        FlagGenitoreDichiarante = true;
                        break;
                    case ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreUnico:
                        FlagGenitoreUnico = true;
                        break;
                    case ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreAffidatario://AFFIDATARIO
                        FlagAffidatario = true;
                        break;
                    case ModelEnum.TIPOLOGIA_INQUALITADI.Tutore://TUTORE
                        FlagTutore = true;
                        break;
                    case ModelEnum.TIPOLOGIA_INQUALITADI.AmministratoreDiSostegno://AMM. SOST.
                        FlagAmmSost = true;
                        break;
                    case ModelEnum.TIPOLOGIA_INQUALITADI.CuratoreSpeciale:
                        FlagCuratore = true;
                        break;
                    default:
                        break;
                }
                //setup flag VariazioneIstituto, NoVariazioneIstituto, NonComunicataVariazioneIstituto

                //default
                FlagVariazioneIstituto = false;
                FlagNoVariazioneIstituto = false;
                FlagNonComunicataVariazioneIstituto = false;

                // Turning the matching flag on writes the same IdTipoCambioIstituto value back, so
                // this switch leaves the stored code as it was.
                switch ((ModelEnum.TIPOLOGIA_VARIAZIONE_ISTITUTO)Item.IdTipoCambioIstituto)
                {
                    case ModelEnum.TIPOLOGIA_VARIAZIONE_ISTITUTO.NESSUNA_VARIAZIONE_ISTITUTO:
                        FlagNoVariazioneIstituto = true;
                        break;
                    case ModelEnum.TIPOLOGIA_VARIAZIONE_ISTITUTO.VARIAZIONE_ISTITUTO:
                        FlagVariazioneIstituto = true;
                        break;
                    case ModelEnum.TIPOLOGIA_VARIAZIONE_ISTITUTO.VARIAZIONE_NON_COMUNICATA:
                        FlagNonComunicataVariazioneIstituto = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Non-silent form, used by the explicit validate command so that a successful validation
        /// is reported to the user.
        /// </summary>
        private VALIDATION_RESULT ValidaXML()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                return ValidaXML(false);
            }
        }

        /// <summary>
        /// Builds a one-declaration package, serializes it to XML, transforms it and returns the
        /// validator's verdict. With silent true the success box is suppressed, which lets
        /// OnConferma decide what to show. Exceptions are logged and rethrown to the caller.
        /// </summary>
        private VALIDATION_RESULT ValidaXML(bool silent)
        {
            VALIDATION_RESULT result = VALIDATION_RESULT.Valid;
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();

                        // Preparation below is applied to this separate object rather than to
                        // Item: insert-state input setup, the foreign-state description and the
                        // package default-field cleanup.
                        var frq = new ICRIC_Frequenza();
                        DataUtils.CopyComplexObject(Item, frq);
                        // FlagNoDichResidDichiarante is copied explicitly after CopyComplexObject,
                        // so this value in the package always matches Item's current value.
                        frq.FlagNoDichResidDichiarante = Item.FlagNoDichResidDichiarante;

                        // Validation always prepares the object as if it were being inserted,
                        // whatever DataScreenState currently is.
                        SetupInpuFieldsForInsertState(frq);                        
                        //informazioni su comune extracee e stato del genitore che non ospita il minore
                        if (frq.FlagDatiAltroGenitore)
                        {
                            // The state description is only needed when other-parent data is
                            // present. If the lookup returns null, DesStato is left as copied.
                            var Stati = LookupBL.BaseLookupGet("Stati");                            
                            if(Stati != null)
                            {
                                // The state is matched by comparing Codice as a string with Item's
                                // CodiceStato, and only the first match is used. With no match,
                                // the description stays as copied.
                                var dtStato = Stati.Where(x => x.Codice.ToString() == Item.AltroGenitoreRL.StatoPVComuneNascita.CodiceStato).FirstOrDefault();
                                if(dtStato != null)
                                    frq.AltroGenitoreRL.StatoPVComuneNascita.DesStato = dtStato.Descrizione;
                            }                            
                        }
                        
                        //setup fornitore
                        var objCPvm = new CreatePackageViewModel();
                        objCPvm.IsSollecito = Item.Stringa.IsSollecito;
                        // A reminder declaration is packaged under the previous campaign year:
                        // with AnnoCampagna N, Anno is N - 1.
                        if (objCPvm.IsSollecito)
                            objCPvm.Anno = Settings.Default.AnnoCampagna - 1;
                        else
                            objCPvm.Anno = Settings.Default.AnnoCampagna;

                        // The package carries the supplier data and this single declaration.
                        // Default-field cleanup runs on the whole package before it is serialized
                        // to XML.
                        var p = objCPvm.CreateNewPackageObj();
                        p.Fornitore = DichiarazioniBL.AnagraficaFornitoreGet();
                        p.DichICRICFrequenza.Add(frq);
                        objCPvm.CleanUpDichiarazioniDefaultField(p);

                        //convert to xml
                        var pXML = XMLUtils.ObjToXml(p);

                        //transform
                        var transf = objCPvm.TransformXML(pXML);
                        // The success message and early return apply only to Valid. Warning and
                        // any other result fall through and are returned with no message from this
                        // method.
                        result = objCPvm.ValidateTrasformed(transf);
                        if (result == VALIDATION_RESULT.Valid)
                        {
                            if(!silent)
                                DialogService.ShowMessageBox("La dichiarazione è stata validata con successo.", "VALIDA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
                            return result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in OnValidateDichiarazione", ex);
                throw;
            }

            // Reached for every non-Valid result, and also when Valid is returned by the try block
            // in a way that bypasses the early return.
            return result;
        }

        #endregion Private Methods

        #region Command Handlres

        /// <summary>
        /// The step count is the largest numeric value in WIZARD_ICRIC_FRQ_STEPS, so adding a step
        /// to the enum with a higher value extends the wizard automatically.
        /// </summary>
        public override int StepNumber
        {
            get
            {
                return Enum.GetValues(typeof(WIZARD_ICRIC_FRQ_STEPS)).Cast<int>().Max();
            }
        }

        /// <summary>
        /// Uses CurrentStep as already set when this override runs. IsLastStep is computed before
        /// any skip is applied.
        /// </summary>
        protected override void NextStep()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                IsLastStep = CurrentStep == Enum.GetValues(typeof(WIZARD_ICRIC_FRQ_STEPS)).Cast<int>().Max();

                // When other-parent data is not requested, landing on the other-parent step moves
                // one step further, and Back/Forward are recomputed for the new position.
                if (CurrentStep == (int)WIZARD_ICRIC_FRQ_STEPS.Step2_AltroGenitore && !Item.FlagDatiAltroGenitore)
                {
                    CurrentStep += 1;
                    IsBackEnabled = CurrentStep > 0;
                    IsForwardEnabled = CurrentStep < StepNumber;

                }
                NotifyPropertyChanged("IsSaveVisible");
            }
        }

        /// <summary>
        /// Mirror of NextStep: landing on the other-parent step with FlagDatiAltroGenitore false
        /// moves one step further back.
        /// </summary>
        protected override void PreviousStep()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                IsLastStep = CurrentStep == Enum.GetValues(typeof(WIZARD_ICRIC_FRQ_STEPS)).Cast<int>().Max();

                // Back stays enabled only while CurrentStep is above zero, and Forward only while
                // it is below StepNumber.
                if (CurrentStep == (int)WIZARD_ICRIC_FRQ_STEPS.Step2_AltroGenitore && !Item.FlagDatiAltroGenitore)
                {
                    CurrentStep -= 1;
                    IsBackEnabled = CurrentStep > 0;
                    IsForwardEnabled = CurrentStep < StepNumber;
                }
                NotifyPropertyChanged("IsSaveVisible");
            }
        }
        #endregion Command Handlres

        #region Commands

        public RelayCommand AddRicoveroCorrCommand { get; set; }

        public RelayCommand AddRicoveroPrecCommand { get; set; }

        public RelayCommand ConfermaCommand { get; set; }

        public RelayCommand DeleteCommand { get; set; }

        public RelayCommand RicoveroCorrenteDeleteCommand { get; set; }

        public RelayCommand RicoveroPrecedenteDeleteCommand { get; set; }

        public RelayCommand StampaCommand { get; set; }

        public RelayCommand ValidaXMLCommand { get; set; }

        #endregion Commands

        #region Methods

        /// <summary>
        /// Field-level validation runs first. The XML validation shows its outcome only through the
        /// success box, and its returned result is discarded.
        /// </summary>
        public void OnValidaXMLCommand(object obj)
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                if (PerformValidation(null))
                {
                    ValidaXML();
                }
            }
        }

        /// <summary>
        /// Each command wraps a private handler, and all command parameters arrive as the object
        /// argument.
        /// </summary>
        private void BindCommands()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                ConfermaCommand = new RelayCommand(OnConferma);
                DeleteCommand = new RelayCommand(OnDelete);

                AddRicoveroPrecCommand = new RelayCommand(OnAddRicoveroPrecCommand);
                AddRicoveroCorrCommand = new RelayCommand(OnAddRicoveroCorrCommand);
                RicoveroCorrenteDeleteCommand = new RelayCommand(OnRicoveroCorrenteDeleteCommand);
                RicoveroPrecedenteDeleteCommand = new RelayCommand(OnRicoveroPrecedenteDeleteCommand);

                StampaCommand = new RelayCommand(OnStampa);
                ValidaXMLCommand = new RelayCommand(OnValidaXMLCommand);
            }
        }

        /// <summary>
        /// Returns the business layer's success flag; exceptions are logged and rethrown.
        /// </summary>
        private bool DichiarazioneDelete()
        {
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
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
        /// Shows its own success or failure message, so callers do not report the outcome again.
        /// </summary>
        private void DichiarazioneInsert()
        {
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        // Item itself is inserted here, not the package copy that ValidaXML
                        // prepared.
                        if (DichiarazioniBL.ICRIC_FrequenzaInsert(Item))
                        {
                            DialogService.ShowMessageBox("Salvataggio dichiarazione eseguito correttamente.", "SALVA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
                            // Printing happens before IsEditComplete is set and the dialog is
                            // closed. If the insert returns false, an error is shown and the dialog
                            // stays open.
                            OnStampa(null);
                            // IsEditComplete is set before the dialog is closed, so whatever
                            // handles the close already sees the edit as complete.
                            IsEditComplete = true;
                            OnCloseDialogCommand(null);
                        }
                        else
                            DialogService.ShowMessageBox("Non è stato possibile salvare la dichiarazione.", "SALVA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Error);
                    }                    
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("DichiarazioneInsert", ex);
                throw;
            }
        }

        /// <summary>
        /// Validates the buffered current-year period and adds it to Item only when the validator
        /// returns no errors; otherwise the errors are shown in a new visualizer.
        /// </summary>
        private void OnAddRicoveroCorrCommand(object obj)
        {
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();
                        var validator = (Frequenza_Validator)GetValidator();
                        // The validator receives the presentation date, the year before emission,
                        // the buffered dates, a true flag and the reminder flag.
                        var results = validator.ValidatePeriodoRicoveroCorr(Item.DataPresentazione, Item.Stringa.AnnoEmissione - 1, DataDalAnnoCorrente, DataAlAnnoCorrente, true, Item.Stringa.IsSollecito);
                        // A null result set counts as no errors, so the period is added in that
                        // case too.
                        if (results != null && results.Count() > 0)
                        {
                            ValidationErrorVis = new ValidationErrorsVisualizer();
                            ValidationErrorVis.Show(results, null);
                        }
                        else
                            Item.RicoveroAnnoCorrente.Periodi.Add(new Periodo { Dal = DataDalAnnoCorrente, Al = DataAlAnnoCorrente });
                    }
                                                           
                }
            }
            catch (Exception ex)
            {
                // Here the exception is logged and not rethrown, so a failure only reports the
                // problem and leaves the period list unchanged.
                Logger.LogError("Si è verificato un problema in fase di aggiunta di un periodo di ricovero.", ex, true);
            }
        }

        /// <summary>
        /// Same flow for the previous year. Only the two buffered dates are passed, so that check
        /// does not depend on the presentation date or the reminder flag.
        /// </summary>
        private void OnAddRicoveroPrecCommand(object obj)
        {
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();
                        var validator = (Frequenza_Validator)GetValidator();
                        var results = validator.ValidatePeriodoRicoveroPrec(DataDalAnnoPrecedente, DataAlAnnoPrecedente);
                        if (results != null && results.Count() > 0)
                        {
                            ValidationErrorVis = new ValidationErrorsVisualizer();
                            ValidationErrorVis.Show(results, null);
                        }
                        else
                            Item.RicoveroAnnoPrecedente.Periodi.Add(new Periodo { Dal = DataDalAnnoPrecedente, Al = DataAlAnnoPrecedente });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Si è verificato un problema in fase di aggiunta di un periodo di ricovero.", ex, true);
            }
        }

        /// <summary>
        /// Saving needs field validation, then a silent XML validation. Valid saves directly,
        /// Warning saves only after a Yes, and any other result saves nothing and shows no message
        /// here.
        /// </summary>
        private void OnConferma(object obj)
        {
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();
                        if (PerformValidation(null))
                        {
                            bool save = false;
                            var result = ValidaXML(true);

                            // A Warning is not rejected outright; the user decides whether to save
                            // anyway.
                            if (result == VALIDATION_RESULT.Valid || result == VALIDATION_RESULT.Warning)
                            {
                                if (result == VALIDATION_RESULT.Warning)
                                    save = DialogService.ShowMessageBox("Procedere comunque con il salvataggio dei dati?", "SALVATAGGIO DICHIARAZIONE CON WARNINGS", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
                                else
                                    save = true;
                            }

                            if (save)
                            {
                                // An insert saves a new record. An edit deletes the stored record
                                // and then inserts Item again. Viewing saves nothing.
                                switch (DataScreenState)
                                {
                                    case DialogState.INSERIMENTO:
                                        DichiarazioneInsert();
                                        break;
                                    case DialogState.MODIFICA:
                                        // If the delete returns false, the insert is skipped and
                                        // this method shows no message.
                                        if (DichiarazioneDelete())
                                            DichiarazioneInsert();
                                        break;
                                    case DialogState.VISUALIZZAZIONE:
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in OnConferma", ex);
                throw;
            }
        }

        /// <summary>
        /// Acts only in MODIFICA mode and only after a Yes. On success it reports, marks the edit
        /// complete and closes the dialog; a failed delete shows an error and leaves the dialog
        /// open.
        /// </summary>
        private void OnDelete(object obj)
        {
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();
                        // In INSERIMENTO mode nothing is stored yet, so there is nothing to
                        // delete.
                        switch (DataScreenState)
                        {
                            case DialogState.INSERIMENTO:
                                break;
                            case DialogState.MODIFICA:
                                if (DialogService.ShowMessageBox("Confermi la cancellazione della dichiarazione?", "CANCELLA DICHIARAZIONE", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    if (!DichiarazioneDelete())
                                    {
                                        DialogService.ShowMessageBox("Non è stato possibile cancellare la dichiarazione.", "CANCELLA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Error);
                                        break;
                                    }
                                    DialogService.ShowMessageBox("Cancellazione dichiarazione eseguita.", "CANCELLA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
                                    IsEditComplete = true;
                                    OnCloseDialogCommand(null);
                                }
                                break;
                            case DialogState.VISUALIZZAZIONE:
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The command parameter must be a Periodo from the current-year list. Both its Dal and Al
        /// need values, because the description reads them through .Value.
        /// </summary>
        private void OnRicoveroCorrenteDeleteCommand(object obj)
        {
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        Periodo p = (Periodo)obj;
                        string description = string.Format("Periodo dal {0} al {1}.", p.Dal.Value.ToShortDateString(), p.Al.Value.ToShortDateString());
                        // The period is removed only after the user confirms the delete.
                        if (_dialogService.ShowMessageBox(description + Environment.NewLine + "Confermi la cancellazione del periodo?", "CANCELLAZIONE DATI PERIODO", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            Item.RicoveroAnnoCorrente.Periodi.Remove((Periodo)obj);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in OnRicoveroCorrenteDeleteCommand", ex);
                throw;
            }
        }

        /// <summary>
        /// Same as the current-year delete, but applied to the previous-year period list.
        /// </summary>
        private void OnRicoveroPrecedenteDeleteCommand(object obj)
        {
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        Periodo p = (Periodo)obj;
                        string description = string.Format("Periodo dal {0} al {1}.", p.Dal.Value.ToShortDateString(), p.Al.Value.ToShortDateString());
                        if (_dialogService.ShowMessageBox(description + Environment.NewLine + "Confermi la cancellazione del periodo?", "CANCELLAZIONE DATI PERIODO", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            Item.RicoveroAnnoPrecedente.Periodi.Remove((Periodo)obj);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in OnRicoveroPrecedenteDeleteCommand", ex);
                throw;
            }
        }

        /// <summary>
        /// Shows the report for a copy of Item. The obj argument tells a call from the print
        /// command, which passes a non-null parameter, from the internal call after insert, which
        /// passes null.
        /// </summary>
        private void OnStampa(object obj)
        {
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        //copy ICRIC_Frequenza
                        var frq = new ICRIC_Frequenza();
                        DataUtils.CopyComplexObject(Item, frq);

                        // Only in the command call, a role code above 1 is lowered by one on the
                        // copy, e.g. 3 becomes 2 while 1 stays 1. Item itself is not changed.
                        if (obj != null)
                        {
                            if (frq.Anagrafica.RappresentanteLegale.IdInQualitaDi > 1)
                                frq.Anagrafica.RappresentanteLegale.IdInQualitaDi = frq.Anagrafica.RappresentanteLegale.IdInQualitaDi - 1;
                        }

                        // The report dialog is opened through ShowDialog with the copied
                        // declaration and the Frequenza report definition.
                        var dialog = new ReportDichiarazioneDialogDirector(REPORT_DEF.Frequenza, frq);
                        dialog.ShowDialog();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Methods

        /// <summary>
        /// Each call returns a new Frequenza_Validator bound to this view model. The add-period
        /// commands cast the result back to that type.
        /// </summary>
        protected override IValidator GetValidator()
        {
            return new Frequenza_Validator(this);
        }

        protected override void ValidationOk()
        {
        }
    }
}
