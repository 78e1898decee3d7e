/*
 * Drives a multi-step dialog for one ICLAV declaration held in Item. It exposes the declaration's
 * years and visibility flags to the view, and saves, deletes or prints the declaration. It also
 * accepts add and delete requests from the view's previous-year and current-year work-activity
 * tables. Saving first runs form validation (PerformValidation), then builds a one-declaration
 * package from a copy of Item, serializes, transforms and validates it as XML, and writes only on
 * a Valid result or a confirmed Warning. Adding a table row checks it through ICLAV_Validator
 * against existing rows of the same activity type, then either shows the errors or appends the row
 * and broadcasts a refresh message on Messenger.Default.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DichiarazioniOfflineWPF2017.Base;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Interface;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Model.ModelEnum;
using DichiarazioniOfflineWPF2017.Properties;
using DichiarazioniOfflineWPF2017.Service;
using DichiarazioniOfflineWPF2017.Services;
using DichiarazioniOfflineWPF2017.Validation;
using System.Reflection;
using GalaSoft.MvvmLight.Messaging;

#endregion

namespace DichiarazioniOfflineWPF2017.ViewModels
{
    /// <summary>
    /// Implements both table-provider interfaces so the view's activity tables can route their add
    /// and delete requests back into Item through the explicit implementations below.
    /// </summary>
    public class ICLAV_ViewModel : BaseWizard<ICLAV>, IDialogViewModel, IAttLavPrecProvider, IAttLavCorrProvider
    {
        private IDialogService _dialogService = new DialogService();

        /// <summary>
        /// Only wires the four commands; every property below reads Item, so the view must not
        /// query them before Item is set.
        /// </summary>
        public ICLAV_ViewModel()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                BindCommands();
            }
        }

        /// <summary>
        /// Current declaration year, taken straight from the emission year of Item.Stringa; e.g. an
        /// emission year of 2017 gives AC = 2017 and AP = 2016.
        /// </summary>
        public int AC
        {
            get { return Item.Stringa.AnnoEmissione; }
        }

        public int AP
        {
            get { return Item.Stringa.AnnoEmissione - 1; }
        }

        /// <summary>
        /// Besides updating Item and raising the change, each set broadcasts
        /// DATAPRESENTAZIONE_REFRESH so other listeners on the default messenger can re-read the
        /// date; the broadcast happens even when the value is unchanged.
        /// </summary>
        public DateTime DataPresentazione
        {
            get { return Item.DataPresentazione; }
            set
            {
                Item.DataPresentazione = value;
                NotifyPropertyChanged("DataPresentazione");
                Messenger.Default.Send(new NotificationMessage(this, null, "DATAPRESENTAZIONE_REFRESH"));
            }
        }

        /// <summary>
        /// Hides the current-year section for a reminder (IsSollecito) or when death fell in the
        /// year before emission; e.g. emission year 2017 and DataDecesso 10 May 2016 gives false.
        /// </summary>
        public bool IsACVisible
        {
            get
            {
                var retValue = true;
                if (Item.Stringa.IsSollecito)
                    retValue = false;
                if (Item.DataDecesso.HasValue && Item.DataDecesso.Value.Year == Item.Stringa.AnnoEmissione - 1)
                    retValue = false;

                // Reading the property while it is false also resets the current-year flags,
                // leaving only FlagNoAttivita set, so every evaluation (including the
                // notifications in NextStep and PreviousStep) rewrites those values in Item.
                if (!retValue)
                {
                    Item.AttivitaLavCorrente.FlagHaPrestatoAutonoma = false;
                    Item.AttivitaLavCorrente.FlagHaPrestatoDipendente = false;
                    Item.AttivitaLavCorrente.FlagLegge68 = false;
                    Item.AttivitaLavCorrente.FlagPrestaAutonoma = false;
                    Item.AttivitaLavCorrente.FlagPrestaDipendente = false;
                    Item.AttivitaLavCorrente.FlagOccupato = false;
                    Item.AttivitaLavCorrente.FlagNoAttivita = true;
                }

                return retValue;
            }
        }

        public bool IsSaveVisible
        {
            // The save button appears only on the final step and never in the view-only
            // (VISUALIZZAZIONE) state.
            get { return IsLastStep && DataScreenState != DialogState.VISUALIZZAZIONE; }
        }

        public string NoAttLavText
        {
            // Picks past or present tense from the system clock: with AC = 2017, running in 2018
            // gives "Non ha prestato...", running in 2017 gives "Non presta...".
            get { return (DateTime.Now.Year > AC) ? "Non ha prestato alcuna attività lavorativa" : "Non presta alcuna attività lavorativa"; }
        }

        public override string Titolo
        {
            get { return string.Format("MODELLO ICLAV - {0}", DataScreenState.ToString()); }
        }

        public override int StepNumber
        {
            // The step count is the largest numeric value in WIZARD_ICLAV_STEPS, so the steps are
            // expected to be numbered up to that value.
            get { return Enum.GetValues(typeof (WIZARD_ICLAV_STEPS)).Cast<int>().Max(); }
        }

        /// <summary>
        /// Runs after the step has moved; IsLastStep is recomputed from the new CurrentStep against
        /// the highest enum value before the save button and the current-year section are
        /// refreshed.
        /// </summary>
        protected override void NextStep()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                IsLastStep = CurrentStep == Enum.GetValues(typeof (WIZARD_ICLAV_STEPS)).Cast<int>().Max();
                NotifyPropertyChanged("IsSaveVisible");
                NotifyPropertyChanged("IsACVisible");
            }
        }

        /// <summary>
        /// Same recomputation as NextStep, so IsLastStep turns false again when stepping back from
        /// the last step.
        /// </summary>
        protected override void PreviousStep()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                IsLastStep = CurrentStep == Enum.GetValues(typeof (WIZARD_ICLAV_STEPS)).Cast<int>().Max();
                NotifyPropertyChanged("IsSaveVisible");
                NotifyPropertyChanged("IsACVisible");
            }
        }

        public void AddAttLavCorrente(PeriodoAttivitaLavorativaCorrente periodo)
        {
            
        }

        #region Private Methods

        /// <summary>
        /// Returns the business layer's success flag for removing Item; exceptions are logged and
        /// rethrown with their original stack by the bare throw.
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
        /// Inserts Item through the business layer; on exception it logs and rethrows, so
        /// OnConferma's own handler sees the error too.
        /// </summary>
        private void DichiarazioneInsert()
        {
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        if (DichiarazioniBL.ICLAVInsert(Item))
                        {
                            // The success message, the print dialog and the close happen only when
                            // the insert returns true. Otherwise the dialog stays open with an
                            // error message.
                            DialogService.ShowMessageBox("Salvataggio dichiarazione eseguito correttamente.", "SALVA DICHIARAZIONE", MessageBoxButton.OK,
                                MessageBoxImage.Information);

                            // Stampa dichiarazione
                            OnStampa(null);

                            // IsEditComplete is set before the close command runs, so it is
                            // already true by the time the dialog closes.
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
        /// Non-silent form used by the ValidaXML command, which shows the success box on a Valid
        /// result.
        /// </summary>
        private VALIDATION_RESULT ValidaXML()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                return ValidaXML(false);
            }
        }

        /// <summary>
        /// Builds the same package that export would produce, for this declaration alone, and
        /// returns the XML validation result; silent suppresses only the success message.
        /// </summary>
        private VALIDATION_RESULT ValidaXML(bool silent)
        {
            VALIDATION_RESULT validationResult = VALIDATION_RESULT.Valid;
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();

                        // The package is built from pckItem, a new ICLAV filled from Item by
                        // CopyComplexObject, and the setup and cleanup steps below act on pckItem
                        // rather than on Item.
                        var pckItem = new ICLAV();
                        DataUtils.CopyComplexObject(Item, pckItem);

                        // Assigned explicitly after the general copy so this flag in the package
                        // matches Item whatever the copy did with it.
                        pckItem.FlagNoDichResidDichiarante = Item.FlagNoDichResidDichiarante;

                        // Setup di tutti i campi di Input dell'oggetto
                        SetupInpuFieldsForInsertState(pckItem);

                        var cpvm = new CreatePackageViewModel();
                        cpvm.IsSollecito = Item.Stringa.IsSollecito;
                        // A reminder is packaged under the campaign year minus one.
                        if (cpvm.IsSollecito)
                            cpvm.Anno = Settings.Default.AnnoCampagna - 1;
                        else
                            cpvm.Anno = Settings.Default.AnnoCampagna;

                        // The package receives the supplier registry data and exactly one
                        // declaration, pckItem.
                        var packageObj = cpvm.CreateNewPackageObj();
                        packageObj.Fornitore = DichiarazioniBL.AnagraficaFornitoreGet();
                        packageObj.DichICLAV.Add(pckItem);

                        // Setta le informazioni obbligatorie per la dichiarazione (Null, Empty, #)
                        cpvm.CleanUpDichiarazioniDefaultField(packageObj);

                        // Package to XML
                        var dataXML = XMLUtils.ObjToXml<Package>(packageObj);
                        // XML Trasformation
                        var xmlTrasformed = cpvm.TransformXML(dataXML);

                        // Validation
                        validationResult = cpvm.ValidateTrasformed(xmlTrasformed);
                        // Valid plus non-silent is the only case that shows a message here;
                        // Warning and other results are just returned to the caller.
                        if (validationResult == VALIDATION_RESULT.Valid && !silent)
                            DialogService.ShowMessageBox("La dichiarazione è stata validata con successo.", "VALIDA DICHIARAZIONE", MessageBoxButton.OK,
                                MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in OnValidateDichiarazione", ex);
                throw;
            }
            // Starts as Valid, so the returned value is the one computed by ValidateTrasformed
            // when the try block completes.
            return validationResult;
        }

        #endregion

        #region Commands

        public RelayCommand ConfermaCommand { get; set; }
        public RelayCommand DeleteCommand { get; set; }
        public RelayCommand StampaCommand { get; set; }
        public RelayCommand ValidaXMLCommand { get; set; }

        /// <summary>
        /// Form validation must pass before the XML check runs; a failed PerformValidation skips
        /// the XML step entirely.
        /// </summary>
        public void OnValidaXMLCommand(object obj)
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                if (PerformValidation(null))
                    ValidaXML();
            }
        }

        /// <summary>
        /// Each command simply forwards to its handler, with no can-execute condition.
        /// </summary>
        private void BindCommands()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                ConfermaCommand = new RelayCommand(OnConferma);
                DeleteCommand = new RelayCommand(OnDelete);
                StampaCommand = new RelayCommand(OnStampa);
                ValidaXMLCommand = new RelayCommand(OnValidaXMLCommand);
            }
        }

        /// <summary>
        /// Save flow: form validation, silent XML validation, an optional confirmation on warnings,
        /// then a write chosen by the dialog state.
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
                            bool saveData = false;
                            var res = ValidaXML(true);
                            // Valid saves directly, Warning saves only if the user answers Yes,
                            // and any other result leaves saveData false, so nothing is written.
                            if (res == VALIDATION_RESULT.Valid || res == VALIDATION_RESULT.Warning)
                            {
                                if (res == VALIDATION_RESULT.Warning)
                                    saveData = (DialogService.ShowMessageBox("Procedere comunque con il salvataggio dei dati?", "SALVATAGGIO DICHIARAZIONE CON WARNINGS",
                                        MessageBoxButton.YesNo, MessageBoxImage.Warning) ==
                                                MessageBoxResult.Yes);
                                else
                                    saveData = true;
                            }
                            if (saveData)
                            {
                                switch (DataScreenState)
                                {
                                    case DialogState.INSERIMENTO:
                                        DichiarazioneInsert();
                                        break;
                                    // An edit is stored as delete followed by insert; if the
                                    // delete returns false the insert is skipped and nothing
                                    // further is shown here.
                                    case DialogState.MODIFICA:
                                        if (DichiarazioneDelete())
                                            DichiarazioneInsert();
                                        break;
                                    // View-only state never writes, even if validation passed.
                                    case DialogState.VISUALIZZAZIONE:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Si è verificato un errore nel metodo OnConferma", ex);
                throw;
            }
        }

        /// <summary>
        /// Deletion acts only in the MODIFICA state; in the insert and view states the command does
        /// nothing.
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

                        switch (DataScreenState)
                        {
                            case DialogState.INSERIMENTO:
                                break;
                            case DialogState.MODIFICA:
                                if (DialogService.ShowMessageBox("Confermi la cancellazione della dichiarazione?", "CANCELLA DICHIARAZIONE", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                                    MessageBoxResult.Yes)
                                {
                                    // On a failed delete the error is shown and the switch is
                                    // left, keeping the dialog open with IsEditComplete unchanged.
                                    if (!DichiarazioneDelete())
                                    {
                                        DialogService.ShowMessageBox("Non è stato possibile cancellare la dichiarazione.", "CANCELLA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Error);
                                        break;
                                    }
                                    DialogService.ShowMessageBox("Cancellazione dichiarazione eseguita.", "CANCELLA DICHIARAZIONE", MessageBoxButton.OK,
                                        MessageBoxImage.Information);

                                    // After a successful delete the dialog is marked complete and
                                    // closed, as after an insert.
                                    IsEditComplete = true;
                                    OnCloseDialogCommand(null);
                                }
                                break;
                            case DialogState.VISUALIZZAZIONE:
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
        /// Opens the ICLAV report dialog for the current Item; it is also called right after a
        /// successful insert with a null argument.
        /// </summary>
        private void OnStampa(object obj)
        {
            try
            {
                using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        var content = new ReportDichiarazioneDialogDirector(REPORT_DEF.ICLAV, Item);
                        content.ShowDialog();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        /// <summary>
        /// Returns a new validator bound to this view model on each call; the add-row handlers cast
        /// the result to ICLAV_Validator to reach its period checks.
        /// </summary>
        protected override IValidator GetValidator()
        {
            return new ICLAV_Validator(this);
        }

        protected override void ValidationOk()
        {
        }


        /// <summary>
        /// Questo metodo viene chiamato dal Design per aggiungere una riga per la tabella attività lavorativa dell'anno precedente
        /// </summary>
        /// <param name="periodo"></param>
        void IAttLavPrecProvider.AddAttLavPrecedente(PeriodoAttivitaLavorativaPrecedente periodo)
        {
            // Validates a new previous-year period against the existing periods of the same
            // activity type and adds it only when no error comes back.
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                using (new VmEnabledService(this))
                {
                    try
                    {
                        var validator = (ICLAV_Validator) GetValidator();
                        // Previous-year rows belong to the year before emission; e.g. emission
                        // year 2017 gives anno = 2016.
                        var anno = Item.Stringa.AnnoEmissione - 1;
                        // Lower bound for the new period: the Al date of the last existing row of
                        // the same type, or 31 December of the year before anno when there is
                        // none. With anno 2016 that is 31 Dec 2015, or e.g. 31 Mar 2016 if the
                        // last row ends then. A null Al here, or a null Dal or Al on periodo,
                        // throws and is caught and logged below.
                        var dal = Item.AttivitaLavPrecedente.PeriodiAttivitaLavorativa
                            .Where(x => x.TipoAttivita == periodo.TipoAttivita).LastOrDefault() != null
                            ? Item.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == periodo.TipoAttivita).ToList().LastOrDefault().Al.Value
                            : new DateTime(anno, 1, 1).AddDays(-1);

                        // Checks the new period against the same-type rows (passed as Periodo),
                        // the presentation date, the amount, the year and the lower bound; the
                        // current-year handler passes true, true and DataDecesso instead of true,
                        // false.
                        var checks = validator.ValidaDatePeriodoAttivitaLavorativa(Item.DataPresentazione, Item.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == periodo.TipoAttivita).ToList<Periodo>(),
                                                        periodo.Importo, periodo.Dal.Value, periodo.Al.Value, anno, dal, true, false, Item.Stringa.IsSollecito);
                        
                        // Any returned error blocks the add and is shown in the error viewer;
                        // otherwise the row is appended and REFRESHATTLAVPREC tells the table to
                        // reload.
                        if (checks != null && checks.Count()>0)
                        {
                            var errorVisualizer = new ValidationErrorsVisualizer();
                            errorVisualizer.Show(checks);
                        }
                        else
                        {
                            Item.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Add(periodo);
                            Messenger.Default.Send(new NotificationMessage(this, null, "REFRESHATTLAVPREC"));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("Si è verificato un errore in fase di aggiunta di una attività lavorativa dell'anno precedente", ex, true);
                    }
                }
            }
        }

        /// <summary>
        /// Questo metodo viene chiamato dal Design per eliminare una riga nella tabella attività lavorativa dell'anno precedente
        /// </summary>
        /// <param name="periodo"></param>
        void IAttLavPrecProvider.DeleteAttLavPrecedente(PeriodoAttivitaLavorativaPrecedente periodo)
        {
            // Removal needs no validation; the refresh message is sent whether or not the row was
            // present.
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                Item.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Remove(periodo);
                Messenger.Default.Send(new NotificationMessage(this, null, "REFRESHATTLAVPREC"));
            }
        }

        /// <summary>
        /// Questo metodo viene chiamato dal Design per aggiungere una riga per la tabella attività lavorativa dell'anno corrente
        /// </summary>
        /// <param name="periodo"></param>
        void IAttLavCorrProvider.AddAttLavCorrente(PeriodoAttivitaLavorativaCorrente periodo)
        {
            // Same flow as the previous-year handler, but for the emission year itself and with an
            // extra single-activity check for some types.
            using (new VmEnabledService(this))
            {
                try
                {
                    using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
                    {
                        var validator = (ICLAV_Validator) GetValidator();
                        // Current-year rows use the emission year itself, so the default lower
                        // bound is 31 December of the prior year; e.g. 2017 gives 31 Dec 2016.
                        var anno = Item.Stringa.AnnoEmissione;
                        var tmpItem = Item.AttivitaLavCorrente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == periodo.TipoAttivita).LastOrDefault();
                        DateTime? dataMinima;
                        if (tmpItem != null)
                            dataMinima = tmpItem.Al.Value;
                        else
                            dataMinima = new DateTime(anno, 1, 1).AddDays(-1);

                        // Both lists start empty so Concat below works even when only the date
                        // check runs.
                        IEnumerable<ValidationError> checks1 = new List<ValidationError>();
                        IEnumerable<ValidationError> checks2 = new List<ValidationError>();

                        checks1 = validator.ValidaDatePeriodoAttivitaLavorativa(Item.DataPresentazione, Item.AttivitaLavCorrente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == periodo.TipoAttivita).ToList<Periodo>(),
                            periodo.Importo, periodo.Dal.Value, periodo.Al.Value, anno, dataMinima.Value, true, true, Item.Stringa.IsSollecito, Item.DataDecesso);

                        // Only the employee, self-employed and not-employed types get the second
                        // check, which receives every current-year row, not just those of the new
                        // period's type.
                        if (periodo.TipoAttivita == TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.PRESTAAUTONOMO 
                            || periodo.TipoAttivita == TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.PRESTADIPENDENTE
                            || periodo.TipoAttivita == TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.NONOCCUPATO)
                        {
                            checks2 = validator.ValidaMaxUnaAttLav(Item.AttivitaLavCorrente.PeriodiAttivitaLavorativa, periodo.TipoAttivita, periodo.Importo);
                        }

                        // Errors from both checks are shown together; a single error from either
                        // one is enough to stop the add.
                        if (checks1.Concat(checks2).Count() > 0)
                        {
                            var errorVisualizer = new ValidationErrorsVisualizer();
                            errorVisualizer.Show(checks1.Concat(checks2).ToList());
                        }
                        else
                        {
                            // The row is appended only after both checks pass, and
                            // REFRESHATTLAVCORR tells the current-year table to reload.
                            Item.AttivitaLavCorrente.PeriodiAttivitaLavorativa.Add(periodo);
                            Messenger.Default.Send(new NotificationMessage(this, null, "REFRESHATTLAVCORR"));
                        }
                    }
                }

                catch (Exception ex)
                {
                    Logger.LogError("Si è verificato un errore in fase di aggiunta di una attività lavorativa dell'anno corrente", ex, true);
                }
            }
        }

        /// <summary>
        /// Questo metodo viene chiamato dal Design per eliminare una riga nella tabella attività lavorativa dell'anno corrente
        /// </summary>
        /// <param name="periodo"></param>
        void IAttLavCorrProvider.DeleteAttLavCorrente(PeriodoAttivitaLavorativaCorrente periodo)
        {
            // Removes the row without validation and always sends the current-year refresh
            // message.
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                Item.AttivitaLavCorrente.PeriodiAttivitaLavorativa.Remove(periodo);
                Messenger.Default.Send(new NotificationMessage(this, null, "REFRESHATTLAVCORR"));
            }
        }
    }
}
