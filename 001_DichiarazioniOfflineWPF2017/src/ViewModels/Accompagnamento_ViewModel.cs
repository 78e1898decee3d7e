/*
 * Runs a multi-step wizard dialog in which an attendance allowance declaration, held in the base
 * class's Item, is entered, edited, viewed, printed or deleted. Commands built in the constructor
 * carry each user action. Confirming first runs rule validation through PerformValidation, then a
 * silent XSD check of a copy of Item wrapped in a package. Only after both does it insert, or
 * delete and re-insert when editing. Step navigation recomputes IsLastStep and raises
 * notifications so the save button and the current-year section are re-evaluated.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Service;
using DichiarazioniOfflineWPF2017.Services;
using DichiarazioniOfflineWPF2017.Mediators;
using System.Data.SqlClient;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Properties;
using DichiarazioniOfflineWPF2017.Model;
using System.Windows;
using System.Xml;
using System.Windows.Controls;
using System.Reflection;
using DichiarazioniOfflineWPF2017.Base;
using DichiarazioniOfflineWPF2017.Validation;

namespace DichiarazioniOfflineWPF2017.ViewModels
{
    /// <summary>
    /// The dialog reports a completed save or delete by setting IsEditComplete before
    /// OnCloseDialogCommand closes it.
    /// </summary>
    public class Accompagnamento_ViewModel : BaseWizard<ICRIC_Accompagnamento>, INotifyPropertyChanged, IDialogViewModel
    {

        #region Costruttor(i)

        /// <summary>
        /// CTor.
        /// </summary>

        public Accompagnamento_ViewModel()
        {
            // The command properties raise no change notification, so the commands have to exist
            // before the view binds to them, which is why they are created here.
            using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                BindCommands();
            }

        }

        #endregion

        /// <summary>
        /// Both year properties read Item.Stringa, so it must be non-null whenever the view
        /// evaluates them. When AnnoEmissione is N, AC is N and AP is N - 1.
        /// </summary>
        public int AC
        {
            get
            {
                return Item.Stringa.AnnoEmissione;
                
            }
        }

        public int AP
        {
            get
            {
                return Item.Stringa.AnnoEmissione - 1;
            }
        }

        /// <summary>
        /// The current-year section is hidden for a reminder, or when the death date falls in the
        /// year before AnnoEmissione. With AnnoEmissione N, a death in N - 1 hides it, while a
        /// death in N leaves it visible.
        /// </summary>
        public bool IsACVisible
        {
            get
            {

                bool Isvisible = true;

                if (Item.Stringa.IsSollecito)
                    Isvisible = false;

                if (Item.DataDecesso.HasValue &&
                    Item.DataDecesso.Value.Year == Item.Stringa.AnnoEmissione - 1)
                    Isvisible = false;

                // Hiding the section also writes fixed values into RicoveroAnnoCorrente, so save
                // and validation receive Gratuito true and the other two flags false. Each read of
                // the getter while hidden writes them again.
                if (!Isvisible)
                {
                    Item.RicoveroAnnoCorrente.Gratuito = true;
                    Item.RicoveroAnnoCorrente.InPassatoGratuito = false;
                    Item.RicoveroAnnoCorrente.AttualmenteRicoverato = false;
                }

                return Isvisible;
            }
        }

        /// <summary>
        /// Determina la visibilità del bottone di SALVA (da nascondere in caso di visualizzazione di dichiarazione in sola lettura.
        /// </summary>
        public bool IsSaveVisible
        {
            get
            {
                // The save button shows only on the final step, and never in read-only view mode.
                return (IsLastStep && DataScreenState != DialogState.VISUALIZZAZIONE);
            }
        }

        /// <summary>
        /// Titolo della finestra.
        /// </summary>
        public override string Titolo
        {
            // The enum is formatted by name, so in edit mode the title ends in "- MODIFICA".
            get { return string.Format("INDENNITA' DI ACCOMPAGNAMENTO - {0}", DataScreenState); }
        }

        /// <summary>
        /// Processo di validazine della dichiarazione corrente.
        /// </summary>
        /// <returns></returns>
        private VALIDATION_RESULT ValidaXML()
        {
            using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // This overload is not silent: a Valid result produces the success message box.
                return ValidaXML(false);
            }
        }
        /// <summary>
        /// The silent flag suppresses only the success message. The result, including Warning, is
        /// returned for the caller to act on.
        /// </summary>
        private VALIDATION_RESULT ValidaXML(bool silent)
        {
            using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                VALIDATION_RESULT vrValidation = VALIDATION_RESULT.Valid;

                try
                {
                    using (VmEnabledService svc = new VmEnabledService(this))
                    {
                        //imposto cursore in attessa
                        UiServices.SetBusyState();

                        // Validation is built from dichiarazione, a new instance filled from Item,
                        // and that instance goes into the package. Item itself is not placed in
                        // it.
                        ICRIC_Accompagnamento dichiarazione = new ICRIC_Accompagnamento();
                        DataUtils.CopyComplexObject<ICRIC_Accompagnamento, ICRIC_Accompagnamento>(
                            Item, dichiarazione);

                        //Per effetto di problematiche con il binding è stato possibile
                        //copiare la proprietà seguente globalmente per la classe base.
                        //Purtroppo però in questo caso (problemi di binding sugli elementi della lista e non sulla proprietà classe)
                        //è necessario ricopiarla esplicitamente.
                        dichiarazione.FlagNoDichResidDichiarante = Item.FlagNoDichResidDichiarante;

                        SetupInpuFieldsForInsertState(dichiarazione);

                        CreatePackageViewModel cpvm = new CreatePackageViewModel();

                        cpvm.IsSollecito = Item.Stringa.IsSollecito;
                        // A reminder belongs to the previous campaign, so its package year is
                        // AnnoCampagna minus 1.
                        if (cpvm.IsSollecito) cpvm.Anno = Settings.Default.AnnoCampagna - 1;
                        else cpvm.Anno = Settings.Default.AnnoCampagna;

                        // The package holds the supplier data and this one declaration. Defaults
                        // are cleaned before serialization so the XML reflects the cleaned
                        // package, and it is the transformed XML that gets validated.
                        var package = cpvm.CreateNewPackageObj();
                        package.Fornitore = DichiarazioniBL.AnagraficaFornitoreGet();
                        package.DichICRICAccompagnamento.Add(dichiarazione);

                        cpvm.CleanUpDichiarazioniDefaultField(package);

                        //invoco la validazione XSD

                        //Creo Xml Package
                        string stringaPackage = XMLUtils.ObjToXml<Package>(package);

                        //eseguo conversione ("for view") XML
                        string stringaTransformed = cpvm.TransformXML(stringaPackage);

                        //eseguo conversione ("for validation") XML
                        vrValidation = cpvm.ValidateTrasformed(stringaTransformed);
                        // Only a Valid result shows a message here. Warning and other results
                        // return without one from this method.
                        if (vrValidation == VALIDATION_RESULT.Valid)
                        {
                            if (!silent)
                                DialogService.ShowMessageBox("La dichiarazione è stata validata con successo.", "VALIDA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
                        }

                    }//using svc

                }
                catch (Exception ex)
                {
                    // The error is logged and rethrown to the caller, and the using blocks still
                    // dispose the service and the trace monitor.
                    Logger.LogError("Errore in OnValidateDichiarazione", ex);
                    throw;
                }

                return vrValidation;

            }//using trace
        }

        #region Gestione Navigazione

        /// <summary>
        /// Determina il numero degli step del wizard.
        /// WIZARD_ICRIC_ACC_STEPS.
        /// </summary>
        public override int StepNumber
        {
            // This is the highest underlying value of WIZARD_ICRIC_ACC_STEPS, not its member
            // count. Values 1 to 4 give 4, and values 0 to 3 give 3.
            get { return Enum.GetValues(typeof(WIZARD_ICRIC_ACC_STEPS)).Cast<int>().Max(); }
        }

        /// <summary>
        /// Incremento di step nel wizard.
        /// Incluse specifiche operazioni.
        /// </summary>
        protected override void NextStep()
        {
            using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // The last-step flag uses the same maximum as StepNumber. The notifications make
                // the view re-read IsSaveVisible and IsACVisible, and the latter reapplies its
                // fixed values if hidden.
                IsLastStep = (CurrentStep == Enum.GetValues(typeof(WIZARD_ICRIC_ACC_STEPS)).Cast<int>().Max());
                NotifyPropertyChanged("IsSaveVisible");
                NotifyPropertyChanged("IsACVisible");

            }
        }
        /// <summary>
        /// Decremento di step nel Wizard.
        /// </summary>
        protected override void PreviousStep()
        {
            using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // Going back re-evaluates the same flag, so the save button disappears when
                // leaving the final step.
                IsLastStep = (CurrentStep == Enum.GetValues(typeof(WIZARD_ICRIC_ACC_STEPS)).Cast<int>().Max());
                NotifyPropertyChanged("IsSaveVisible");
                NotifyPropertyChanged("IsACVisible");

            }
        }


        #endregion


        #region Comandi

        /// <summary>
        /// The command backing fields are set once, in BindCommands.
        /// </summary>
        private RelayCommand confermaCommand;

        public RelayCommand ConfermaCommand
        {
            get { return confermaCommand; }
            set { confermaCommand = value; }
        }

        private RelayCommand deleteCommand;

        public RelayCommand DeleteCommand
        {
            get { return deleteCommand; }
            set { deleteCommand = value; }
        }

        private RelayCommand stampaCommand;

        public RelayCommand StampaCommand
        {
            get { return stampaCommand; }
            set { stampaCommand = value; }
        }

        private RelayCommand validaXMLCommand;

        public RelayCommand ValidaXMLCommand
        {
            get { return validaXMLCommand; }
            set { validaXMLCommand = value; }
        }

        /// <summary>
        /// The XSD check runs only if rule validation passes, and in non-silent mode. Its return
        /// value is not used here.
        /// </summary>
        public void OnValidaXMLCommand(object obj)
        {
            using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                if (PerformValidation(null))
                    ValidaXML();
            }

        }

        /// <summary>
        /// Each command maps to one handler. StampaCommand's handler is also called directly after
        /// a successful insert.
        /// </summary>
        private void BindCommands()
        {
            using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                ConfermaCommand = new RelayCommand(OnConferma);
                DeleteCommand = new RelayCommand(OnDelete);
                StampaCommand = new RelayCommand(OnStampa);
                ValidaXMLCommand = new RelayCommand(OnValidaXMLCommand);
            }
        }

        #endregion

        #region Salvataggio Dichiarazioni

        private bool DichiarazioneDelete()
        {
            try
            {
                using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    // The business layer's boolean is passed through unchanged. Exceptions are
                    // logged and rethrown.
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
        /// Inserimento dichiarazione.
        /// </summary>
        private void DichiarazioneInsert()
        {
            try
            {
                using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    // A false result from the insert shows an error and leaves the dialog open.
                    // On success the saved declaration is printed before the dialog closes.
                    if (DichiarazioniBL.ICRIC_AccompagnamentoInsert(Item))
                    {
                        DialogService.ShowMessageBox("Salvataggio dichiarazione eseguito correttamente.",
                            "SALVA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
                        
                        // The saved Item is printed before IsEditComplete is set and the dialog
                        // closes.
                        OnStampa(null);

                        // The flag is set before OnCloseDialogCommand, so it is already true when
                        // the close happens.
                        IsEditComplete = true;
                        OnCloseDialogCommand(null);
                    }
                    else
                        DialogService.ShowMessageBox("Non è stato possibile salvare la dichiarazione.",
                            "SALVA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("DichiarazioneInsert", ex);
                throw;
            }
        }

        #endregion


        #region Comandi

        private void OnConferma(object obj)
        {

            try
            {
                using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (VmEnabledService svc = new VmEnabledService(this))
                    {

                        //imposto cursore in attessa
                        UiServices.SetBusyState();

                        // Rule validation must pass before anything else runs. The XSD check is
                        // silent so no success box appears ahead of the save message.
                        if (PerformValidation(null))
                        {
                            bool performAction = false;

                            VALIDATION_RESULT vrValidation = ValidaXML(true);

                            // Valid proceeds directly and Warning asks for a Yes/No confirmation.
                            // Any other result leaves performAction false, so nothing is saved and
                            // no message is shown at this point.
                            if (vrValidation == VALIDATION_RESULT.Valid ||
                                vrValidation == VALIDATION_RESULT.Warning)
                            {
                                //si richiede conferma aggiuntiva
                                if(vrValidation == VALIDATION_RESULT.Warning)
                                    performAction =
                                        DialogService.ShowMessageBox("Procedere comunque con il salvataggio dei dati?",
                                        "SALVATAGGIO DICHIARAZIONE CON WARNINGS", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
                                else
                                    performAction = true;
                            }

                            if (performAction)
                            {
                                //verifico lo stato di input
                                switch (DataScreenState)
                                {
                                    // In insert mode a single insert is done. On success
                                    // DichiarazioneInsert prints, closes and sets IsEditComplete.
                                    case DialogState.INSERIMENTO:
                                        DichiarazioneInsert();
                                        break;

                                    // An edit is carried out as a delete of the stored declaration
                                    // followed by a fresh insert of Item. If the delete returns
                                    // false, nothing is inserted and no message is shown here.
                                    case DialogState.MODIFICA:
                                        if (DichiarazioneDelete())
                                        {
                                            DichiarazioneInsert();
                                        }
                                        break;

                                    // View mode saves nothing, and the save button is hidden in
                                    // this state anyway.
                                    case DialogState.VISUALIZZAZIONE:
                                        //mydialystate senza effetto
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Deletion acts only in edit mode and only after a Yes answer. Insert and view modes leave
        /// the dialog unchanged.
        /// </summary>
        private void OnDelete(object obj)
        {
            try
            {
                using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (VmEnabledService svc = new VmEnabledService(this))
                    {
                        //imposto cursore in attessa
                        UiServices.SetBusyState();

                        switch (DataScreenState)
                        {
                            case DialogState.INSERIMENTO:
                                break;

                            case DialogState.MODIFICA:
                                if (DialogService.ShowMessageBox("Confermi la cancellazione della dichiarazione?",
                                    "CANCELLA DICHIARAZIONE", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    // A failed delete shows an error and leaves the dialog open,
                                    // with IsEditComplete unchanged.
                                    if (!DichiarazioneDelete())
                                    {
                                        DialogService.ShowMessageBox("Non è stato possibile cancellare la dichiarazione.",
                                            "CANCELLA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Error);
                                        break;
                                    }
                                    DialogService.ShowMessageBox("Cancellazione dichiarazione eseguita.",
                                        "CANCELLA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);

                                    // A successful delete marks the edit complete before closing,
                                    // the same way a successful insert does.
                                    IsEditComplete = true;
                                    OnCloseDialogCommand(null);
                                }
                                break;

                            case DialogState.VISUALIZZAZIONE:
                                //mydialystate senza effetto
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The report is built from the Accompagnamento definition and the current Item. When it is
        /// reached from DichiarazioneInsert, it runs inside the VmEnabledService scope already
        /// opened by OnConferma.
        /// </summary>
        private void OnStampa(object obj)
        {
            try
            {
                using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (VmEnabledService svc = new VmEnabledService(this))
                    {
                        ReportDichiarazioneDialogDirector report =
                            new ReportDichiarazioneDialogDirector(REPORT_DEF.Accompagnamento, Item);
                        report.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion

        /// <summary>
        /// A new validator bound to this view model is returned on each call.
        /// </summary>
        protected override IValidator GetValidator()
        {
            return new Accompagnamento_Validator(this);
        }

        /// <summary>
        /// Successful rule validation triggers no extra step here. Callers act on the boolean from
        /// PerformValidation instead.
        /// </summary>
        protected override void ValidationOk()
        {
            //overriding dummy method
        }

    }
}
