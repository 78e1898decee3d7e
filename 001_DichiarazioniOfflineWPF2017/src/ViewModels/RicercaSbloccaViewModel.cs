/*
 * Drives a declaration search screen: the user fills IdTipoModello, CodiceFiscale and
 * AnnoEmissione in Item, confirms, and gets a list that can be narrowed to surnames starting with
 * a chosen letter. Each search result is kept whole in _dichTemp, and filtering, the unlock and
 * the flag changes rebuild DichiarazioniResult from it, which raises a change notification and a
 * REFRESHRESULT message. Row commands open a declaration for viewing or editing through a dialog
 * director chosen by model type, or, after a confirmation box, unlock it or set or clear its
 * FlagAnnullamento, first through DichiarazioniBL and then on the row object itself.
 */
namespace DichiarazioniOfflineWPF2017.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;

    using DichiarazioniOfflineWPF2017.Base;
    using DichiarazioniOfflineWPF2017.Enums;
    using DichiarazioniOfflineWPF2017.Helpers;
    using DichiarazioniOfflineWPF2017.Mediators;
    using DichiarazioniOfflineWPF2017.Model;
    using DichiarazioniOfflineWPF2017.Model.ModelEnum;
    using DichiarazioniOfflineWPF2017.Service;
    using DichiarazioniOfflineWPF2017.Services;
    using DichiarazioniOfflineWPF2017.Validation;
    using GalaSoft.MvvmLight.Messaging;

    public class RicercaSbloccaViewModel : BaseDataScreen<RicercaDichiarazionePars>, IDialogViewModel
    {
        #region Private fields
        /// <summary>
        /// Full, unfiltered result of the last successful search; the letter filter and the row
        /// actions rebuild the visible list from it without querying again. It stays null until
        /// OnConferma or OnFilterLetterCommand has run a search.
        /// </summary>
        private ObservableCollection<RicercaDichiarazioneResult> _dichTemp;
        /// <summary>
        /// "#" and the empty string mean no filter; any other value is matched as a prefix of
        /// Cognome.
        /// </summary>
        private string _CurrentFilterLetter = "#";

        private string _DescrCurrentFilterLetter = "TUTTI";
        /// <summary>
        /// Starts as an empty collection so the view has a list to bind to before the first search.
        /// </summary>
        private ObservableCollection<object> _DichiarazioniResult = new ObservableCollection<object>();

        #endregion

        public RicercaSbloccaViewModel()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                this.BindCommands();
            }
        }

        #region Public properties

        public string CurrentFilterLetter
        {
            get
            {
                return this._CurrentFilterLetter;
            }

            set
            {
                this._CurrentFilterLetter = value;

                // Keeps the label in step with the filter: "#" shows as TUTTI, and any other
                // value, including the empty string, is shown as it is.
                if (this._CurrentFilterLetter == "#")
                    this.DescrCurrentFilterLetter = "TUTTI";
                else
                    this.DescrCurrentFilterLetter = this._CurrentFilterLetter;

                this.NotifyPropertyChanged("CurrentFilterLetter");
            }

        }

        public string DescrCurrentFilterLetter
        {
            get
            {
                return this._DescrCurrentFilterLetter;
            }

            set
            {
                this._DescrCurrentFilterLetter = value;
                this.NotifyPropertyChanged("DescrCurrentFilterLetter");
            }

        }

        public ObservableCollection<object> DichiarazioniResult
        {
            get
            {
                return this._DichiarazioniResult;
            }

            set
            {
                this._DichiarazioniResult = value;
                this.NotifyPropertyChanged("DichiarazioniResult");
                // Each assignment also broadcasts a REFRESHRESULT notification through the MVVM
                // Light default messenger; changes made inside the collection send nothing.
                Messenger.Default.Send(new NotificationMessage("REFRESHRESULT", ""));
            }
        }

        public override string Titolo
        {
            get
            {
                return "RICERCA DICHIARAZIONE";
            }
        }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Overwrites AnnoEmissione on each load, so the search form starts at the campaign year.
        /// </summary>
        public override void OnWindowLoaded()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // The search year defaults to the campaign year from settings.
                this.Item.AnnoEmissione = Properties.Settings.Default.AnnoCampagna;
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Always assigns a new collection, so the DichiarazioniResult setter fires its
        /// notifications. The rows are the same objects held in _dichTemp, so a row changed in
        /// place shows its new values after a rebuild.
        /// </summary>
        private void SetDichiarazioniResult()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                switch (this.CurrentFilterLetter)
                {
                    // Both the empty string and "#" copy every row.
                    case "":
                    case "#":
                        {
                            this.DichiarazioniResult = new ObservableCollection<object>(this._dichTemp.ToList());
                            break;
                        }
                    default:
                        {
                            // Uses the default StringComparison for StartsWith, which is
                            // culture-sensitive and case-sensitive: with filter "R", a surname
                            // starting with R stays, while one starting with r or B drops out.
                            this.DichiarazioniResult = new ObservableCollection<object>(this._dichTemp.Where(x => x.Cognome.StartsWith(this.CurrentFilterLetter)).AsParallel());
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Fills display fields and the reminder flag before a dialog is built. Failures are logged and not rethrown, so
        /// the dialog still opens with whatever fields were already set.
        /// </summary>
        private void SetUpBaseDichiarazione(BaseDichiarazione dich)
        {
            try
            {
                using (new TraceMonitor(MethodBase.GetCurrentMethod()))
                {
                    // Set first, so it stays on the declaration even when a lookup below throws.
                    dich.Acquisitore = this.Acquisitore;
                    // True only when the emission year is exactly one before the campaign year:
                    // with campaign year N, N-1 sets it, while N or N-2 clears it.
                    dich.Stringa.IsSollecito = dich.Stringa.AnnoEmissione == Properties.Settings.Default.AnnoCampagna - 1;

                    // The category comes from the TipoPensione lookup by id, and the description
                    // from the TipoModello lookup by code, with the numeric model id turned into
                    // text. If a lookup returns null, reading Descrizione throws and the catch
                    // below logs it.
                    dich.EstremiPensione.Categoria = LookupBL.BaseLookupItemGetById(MANAGED_LOOKUPS.TipoPensione.ToString(), dich.Stringa.IdTipoPensione).Descrizione;

                    dich.DescrizioneDichiarazione = LookupBL.BaseLookupItemGetByCodice(MANAGED_LOOKUPS.TipoModello.ToString(), dich.Stringa.IdTipoModello.ToString()).Descrizione;

                    // Only descriptions containing " AS/PS" with a leading space are rewritten.
                    // Example: "077 MOD AS/PS" with category "CAT" becomes "077 MOD ", then "077
                    // MOD CAT", then "MOD CAT"; "077 " and "078 " are removed wherever they occur.
                    if (dich.DescrizioneDichiarazione.Contains(" AS/PS"))
                    {
                        dich.DescrizioneDichiarazione = dich.DescrizioneDichiarazione.Replace("AS/PS", "");
                        dich.DescrizioneDichiarazione += dich.EstremiPensione.Categoria;
                        dich.DescrizioneDichiarazione = dich.DescrizioneDichiarazione.Replace("077 ", "");
                        dich.DescrizioneDichiarazione = dich.DescrizioneDichiarazione.Replace("078 ", "");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Si è verificato un errore in fase di impostazione dei dati della dichiarazione (metodo SetUpBaseDichiarazione).", ex, true);
            }
        }

        /// <summary>
        /// Loads the full declaration for a search row, prepares it with SetUpBaseDichiarazione and
        /// opens the matching modal dialog in the given state. ICRIC rows branch again on
        /// IdTipoIndennita, with 1 for Accompagnamento and 2 for Frequenza; any other value opens
        /// nothing. The dialog result is not returned, so callers cannot tell a confirmed dialog
        /// from a cancelled one.
        /// </summary>
        private void ShowDichiarazione(RicercaDichiarazioneResult res, DialogState state)
        {
            try
            {

                // If res is null, as when the command parameter is not a
                // RicercaDichiarazioneResult, the switch throws and the catch below logs the error
                // and rethrows it.
                using (new TraceMonitor(MethodBase.GetCurrentMethod()))
                using (new VmEnabledService(this))
                {
                    UiServices.SetBusyState();
                    switch ((TIPOLOGIA_MODELLI)res.IdTipoModello)
                    {
                        case TIPOLOGIA_MODELLI.ICRIC:
                            switch (res.IdTipoIndennita)
                            {
                                case 1:
                                    // Each declaration is loaded by the row's Id and
                                    // AnnoEmissione.
                                    var accompagnamento = DichiarazioniBL.ICRIC_AccompagnamentoGet(res.Id, res.AnnoEmissione);
                                    this.SetUpBaseDichiarazione(accompagnamento);
                                    // The director is disposed when its dialog closes, whatever
                                    // the result.
                                    using (var d = new Accompagnamento_DialogDirector(accompagnamento, state))
                                    {
                                            var r = d.ShowDialog();
                                            if ((r == null) || !r.Value)
                                                return;
                                    }
                                    break;
                                case 2:
                                    var frequenza = DichiarazioniBL.ICRIC_FrequenzaGet(res.Id, res.AnnoEmissione);
                                    this.SetUpBaseDichiarazione(frequenza);
                                    using (var d = new Frequenza_DialogDirector(frequenza, state))
                                    {
                                            var r = d.ShowDialog();
                                            if ((r == null) || !r.Value)
                                                return;
                                    }
                                    break;
                            }
                            break;
                        case TIPOLOGIA_MODELLI.ICLAV:
                            var iclav = DichiarazioniBL.ICLAV_Get(res.Id, res.AnnoEmissione);
                            this.SetUpBaseDichiarazione(iclav);
                            using (var d = new ICLAV_DialogDirector(iclav, state))
                            {
                                    var r = d.ShowDialog();
                                if ((r == null) || !r.Value)
                                    return;
                            }
                            break;
                        case TIPOLOGIA_MODELLI.ACC_AS_PS:
                            var accAsPs = DichiarazioniBL.ACC_AS_PS_Get(res.Id, res.AnnoEmissione);
                            this.SetUpBaseDichiarazione(accAsPs);
                            using (var d = new ACC_AS_PS_DialogDirector(accAsPs, state))
                            {
                                    var r = d.ShowDialog();
                                    if ((r == null) || !r.Value)
                                        return;
                            }
                            break;
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Rethrown, so the exception reaches the command handler and
                // OnModificaDichiarazione skips its reload.
                Logger.LogError("Errore in ShowDichiarazione", ex);
                throw;
            }


        }

        #endregion Private methods

        #region IDialogViewModel Members

        public RelayCommand ConfermaCommand { get; set; }

        public RelayCommand FilterLetterCommand { get; set; }

        public RelayCommand ModificaDichiarazione { get; set; }
        public RelayCommand RipristinaDichiarazione { get; set; }

        public RelayCommand SbloccaDichiarazione { get; set; }

        public RelayCommand SetFlagAnnullamento { get; set; }
        public RelayCommand VisualizzaDichiarazione { get; set; }

        /// <summary>
        /// Called from the constructor, so every command exists before any binding reads it.
        /// </summary>
        private void BindCommands()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                this.ConfermaCommand = new RelayCommand(this.OnConferma);
                this.FilterLetterCommand = new RelayCommand(this.OnFilterLetterCommand);
                this.SbloccaDichiarazione = new RelayCommand(this.OnSbloccaDichiarazione);
                this.SetFlagAnnullamento = new RelayCommand(this.OnSetFlagAnnullamento);
                this.RipristinaDichiarazione = new RelayCommand(this.OnRipristinaDichiarazione);
                this.ModificaDichiarazione = new RelayCommand(this.OnModificaDichiarazione);
                this.VisualizzaDichiarazione = new RelayCommand(this.OnVisualizzaDichiarazione);
            }
        }

        /// <summary>
        /// Runs the search only when PerformValidation passes: _dichTemp is replaced with the query
        /// for the current Item fields, and the current letter filter is applied to it. On failed
        /// validation the previous results stay on screen.
        /// </summary>
        private void OnConferma(object obj)
        {
            try
            {
                using (new TraceMonitor(MethodBase.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();

                        if (this.PerformValidation(null))
                        {
                            this._dichTemp = DichiarazioniBL.DichiarazioneRicerca(this.Item.IdTipoModello, this.Item.CodiceFiscale, this.Item.AnnoEmissione);
                            this.SetDichiarazioniResult();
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
        /// Queries again before filtering, so each letter click filters fresh data rather than the
        /// cached set. The parameter's text becomes the new filter, for example "#" for all or "B".
        /// </summary>
        private void OnFilterLetterCommand(object param)
        {
            try
            {
                using (new TraceMonitor(MethodBase.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();
                        // On failed validation the filter letter is left unchanged.
                        if (this.PerformValidation(null))
                        {
                            this._dichTemp = DichiarazioniBL.DichiarazioneRicerca(this.Item.IdTipoModello, this.Item.CodiceFiscale, this.Item.AnnoEmissione);
                            // Must be set before SetDichiarazioniResult, which reads it; a null
                            // parameter throws here.
                            this.CurrentFilterLetter = param.ToString();
                            this.SetDichiarazioniResult();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in OnFilterLetterCommand", ex);
                throw;
            }
        }

        /// <summary>
        /// Opens the row for editing, then reloads the search with the current filter so saved
        /// changes show up in the list. The reload runs even when the dialog was cancelled.
        /// </summary>
        private void OnModificaDichiarazione(object param)
        {

            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                this.ShowDichiarazione(param as RicercaDichiarazioneResult, DialogState.MODIFICA);
                this.OnFilterLetterCommand(this.CurrentFilterLetter);
            }
        }

        /// <summary>
        /// Sets FlagAnnullamento to false after an OK/Cancel confirmation. Only when
        /// UpdateDichFlagAnnullamento returns true is the row object changed in place and the list
        /// rebuilt from _dichTemp without a new query; on false nothing changes and no message
        /// appears.
        /// </summary>
        private void OnRipristinaDichiarazione(object param)
        {
            try
            {
                using (new TraceMonitor(MethodBase.GetCurrentMethod()))
                using (new VmEnabledService(this))
                {

                    if (this.DialogService.ShowMessageBox("Confermi il ripristino della dichiarazione?", "RIPRISTINA DICHIARAZIONE", MessageBoxButton.OKCancel, MessageBoxImage.Question)
                                             == MessageBoxResult.OK)
                    {
                        UiServices.SetBusyState();

                        // A parameter of another type gives null here, which throws on dich.Id and
                        // is logged and rethrown.
                        var dich = param as RicercaDichiarazioneResult;

                        if (DichiarazioniBL.UpdateDichFlagAnnullamento(dich.Id, false))
                        {
                            ((RicercaDichiarazioneResult)param).FlagAnnullamento = false;

                            this.SetDichiarazioniResult();

                            this.DialogService.ShowMessageBox("La dichiarazione è stata rispristinata correttamente.", "RIPRISTINA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in RipristinaDichiarazione", ex);
                throw;
            }
        }

        /// <summary>
        /// On confirmed and successful unlock, the row's NomePacchetto is emptied and
        /// DataCreazionePacchetto cleared, so the rebuilt list shows the row without package data
        /// and no new query is needed.
        /// </summary>
        private void OnSbloccaDichiarazione(object param)
        {
            try
            {
                using (new TraceMonitor(MethodBase.GetCurrentMethod()))
                using (new VmEnabledService(this))
                {

                    if (this.DialogService.ShowMessageBox("Confermi lo sblocco della dichiarazione?", "SBLOCCA DICHIARAZIONE", MessageBoxButton.OKCancel, MessageBoxImage.Question)
                                             == MessageBoxResult.OK)
                    {
                        UiServices.SetBusyState();

                        if (DichiarazioniBL.SbloccaDichiarazione(((RicercaDichiarazioneResult)param).Id))
                        {
                            ((RicercaDichiarazioneResult)param).NomePacchetto = string.Empty;
                            ((RicercaDichiarazioneResult)param).DataCreazionePacchetto = null;

                            this.SetDichiarazioniResult();

                            this.DialogService.ShowMessageBox("Sblocco della dichiarazione eseguita correttamente.", "SBLOCCA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in OnSbloccaDichiarazione", ex);
                throw;
            }
        }

        /// <summary>
        /// Works like OnRipristinaDichiarazione but sets FlagAnnullamento to true.
        /// </summary>
        private void OnSetFlagAnnullamento(object param)
        {
            try
            {
                using (new TraceMonitor(MethodBase.GetCurrentMethod()))
                using (new VmEnabledService(this))
                {
                    if (this.DialogService.ShowMessageBox("Confermi l'annullamento della dichiarazione?", "ANNULLA DICHIARAZIONE", MessageBoxButton.OKCancel, MessageBoxImage.Question)
                                             == MessageBoxResult.OK)
                    {
                        UiServices.SetBusyState();

                        var dich = param as RicercaDichiarazioneResult;

                        if (DichiarazioniBL.UpdateDichFlagAnnullamento(dich.Id, true))
                        {
                            ((RicercaDichiarazioneResult)param).FlagAnnullamento = true;

                            this.SetDichiarazioniResult();

                            this.DialogService.ShowMessageBox("La dichiarazione è stata annullata correttamente.", "ANNULLA DICHIARAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in SetFlagAnnullamento", ex);
                throw;
            }
        }

        /// <summary>
        /// Opens the row in VISUALIZZAZIONE state; unlike the edit path, no reload follows.
        /// </summary>
        private void OnVisualizzaDichiarazione(object param)
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                this.ShowDichiarazione(param as RicercaDichiarazioneResult, DialogState.VISUALIZZAZIONE);
            }
        }

        /// <summary>
        /// Returns a new RicercaSbloccaValidator built around this view model on every call.
        /// </summary>
        protected override IValidator GetValidator()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                return new RicercaSbloccaValidator(this);
            }
        }

        /// <summary>
        /// Nothing runs here on successful validation; the search handlers check
        /// PerformValidation's return value themselves.
        /// </summary>
        protected override void ValidationOk()
        {
        }

        #endregion IDialogViewModel Members
    }
}
