/*
 * The code-behind for a WPF window that edits one "Frequenza" declaration held by a mediator's
 * ViewModel. The constructor binds the window's DataContext to that ViewModel. On Loaded, the
 * window subscribes to MvvmLight NotificationMessages, hands each child control its slice of
 * ViewModel.Item and its lookup lists, and sizes the scroll areas. Incoming messages later refresh
 * the legal-representative titles or re-check whether the current-year hospitalization expander is
 * enabled. Disposal unsubscribes from the messenger, disposes the mediator and clears it, so the
 * window cannot be reused after that.
 */
using DichiarazioniOfflineWPF2017.Controls;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Model;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Reflection;
using System.Windows;

namespace DichiarazioniOfflineWPF2017.Views
{
    /// <summary>
    /// Interaction logic for Frequenza_View.xaml
    /// </summary>
    public partial class Frequenza_View : Window, IDisposable
    {
        #region Costruttore

        /// <summary>
        /// Stores the mediator and binds the window to its ViewModel; controls are not wired until
        /// Window_Loaded runs. A null mediator fails on the DataContext line.
        /// </summary>
        public Frequenza_View(Frequenza_DialogDirector mediator)
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                InitializeComponent();

                _mediator = mediator;

                this.DataContext = _mediator.ViewModel;
            }
        }

        #endregion Costruttore

        #region Methods

        /// <summary>
        /// Decides whether the current-year hospitalization expander can be used. It runs once
        /// during setup and again whenever the holder's birth date changes.
        /// </summary>
        private void SetRicoveriACEnabled()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // If there is no holder, no birth date, or the declaration is a reminder
                // (IsSollecito), the expander keeps whatever IsEnabled value it already had. These
                // checks also guard the .Value access on the next line.
                if (_mediator.ViewModel.Item.Anagrafica.Titolare != null
                    && _mediator.ViewModel.Item.Anagrafica.Titolare.DataNascita.HasValue
                    && !_mediator.ViewModel.Item.Stringa.IsSollecito)
                {
                    int annoNascita = _mediator.ViewModel.Item.Anagrafica.Titolare.DataNascita.Value.Year;

                    // Only years are compared, not full dates. For example, if AP is Y and the
                    // birth year is Y-18, the difference is 18 and the expander is disabled. With
                    // a birth year of Y-19 the difference is 19, and the expander is enabled.
                    expRicAC.IsEnabled = _mediator.ViewModel.AP - annoNascita != 18;
                }
            }
        }

        /// <summary>
        /// Sets four section titles from the legal representative's role (IdInQualitaDi cast to the
        /// enum). TitoloRL goes through the ViewModel; the other three are written straight to the
        /// controls. Any role without a case leaves the previous titles in place. In this window it
        /// runs only when a REFRESHTITOLIRL message arrives, because SetupControls does not call
        /// it. RappresentanteLegale must be non-null.
        /// </summary>
        private void SetTitoli()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                switch (
                    (ModelEnum.TIPOLOGIA_INQUALITADI)
                        _mediator.ViewModel.Item.Anagrafica.RappresentanteLegale.IdInQualitaDi)
                {
                    // Both parent roles share the "genitore dichiarante" wording.
                    case ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreEsercitanteUnicamente:
                    case ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreTutoreMinore:
                        _mediator.ViewModel.TitoloRL = "DATI ANAGRAFICI DEL GENITORE DICHIARANTE";

                        ctlRappresentanteLegale.TitoloResidenza = "RESIDENZA DEL GENITORE DICHIARANTE";

                        ctlContattiRL.Titolo = "CONTATTI DEL GENITORE DICHIARANTE";

                        ctlDocRicGenRapp.Titolo = "ESTREMI DEL DOCUMENTO DI RICONOSCIMENTO DEL GENITORE DICHIARANTE";

                        break;
                    case ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreUnico:
                        _mediator.ViewModel.TitoloRL = "DATI ANAGRAFICI DEL GENITORE UNICO";

                        ctlRappresentanteLegale.TitoloResidenza = "RESIDENZA DEL GENITORE UNICO";

                        ctlContattiRL.Titolo = "CONTATTI DEL GENITORE UNICO";

                        ctlDocRicGenRapp.Titolo = "ESTREMI DEL DOCUMENTO DI RICONOSCIMENTO DEL GENITORE UNICO";

                        break;
                    case ModelEnum.TIPOLOGIA_INQUALITADI.GenitoreAffidatario:
                        _mediator.ViewModel.TitoloRL = "DATI ANAGRAFICI DEL GENITORE AFFIDATARIO";

                        ctlRappresentanteLegale.TitoloResidenza = "RESIDENZA DEL GENITORE AFFIDATARIO";

                        ctlContattiRL.Titolo = "CONTATTI DEL GENITORE AFFIDATARIO";

                        ctlDocRicGenRapp.Titolo =
                            "ESTREMI DEL DOCUMENTO DI RICONOSCIMENTO DEL GENITORE AFFIDATARIO";

                        break;
                    case ModelEnum.TIPOLOGIA_INQUALITADI.Tutore:
                        _mediator.ViewModel.TitoloRL = "DATI ANAGRAFICI DEL TUTORE";

                        ctlRappresentanteLegale.TitoloResidenza = "RESIDENZA DEL TUTORE";

                        ctlContattiRL.Titolo = "CONTATTI DEL TUTORE";

                        ctlDocRicGenRapp.Titolo = "ESTREMI DEL DOCUMENTO DI RICONOSCIMENTO DEL TUTORE";

                        break;
                    case ModelEnum.TIPOLOGIA_INQUALITADI.AmministratoreDiSostegno:
                        _mediator.ViewModel.TitoloRL = "DATI ANAGRAFICI DELL'AMMINISTRATORE DI SOSTEGNO";

                        ctlRappresentanteLegale.TitoloResidenza = "RESIDENZA DELL'AMMINISTRATORE DI SOSTEGNO";

                        ctlContattiRL.Titolo = "CONTATTI DELL'AMMINISTRATORE DI SOSTEGNO";

                        ctlDocRicGenRapp.Titolo =
                            "ESTREMI DEL DOCUMENTO DI RICONOSCIMENTO DELL'AMMINISTRATORE DI SOSTEGNO";

                        break;
                    case ModelEnum.TIPOLOGIA_INQUALITADI.CuratoreSpeciale:
                        _mediator.ViewModel.TitoloRL = "DATI ANAGRAFICI DEL CURATORE";

                        ctlRappresentanteLegale.TitoloResidenza = "RESIDENZA DEL CURATORE";

                        ctlContattiRL.Titolo = "CONTATTI DEL CURATORE";

                        ctlDocRicGenRapp.Titolo = "ESTREMI DEL DOCUMENTO DI RICONOSCIMENTO DEL CURATORE";

                        break;
                }
            }
        }

        /// <summary>
        /// Gives every child control its lookup lists, from LookupBaseGet keyed by the
        /// MANAGED_LOOKUPS name, and its part of ViewModel.Item. It runs from Window_Loaded after
        /// InitializeComponent has created the named controls. Anagrafica, AltroGenitoreRL and
        /// their nested objects must be non-null, or this method throws.
        /// </summary>
        private void SetupControls()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // Controlli alto pagina
                this.ctlTitleBar.ViewModel = this._mediator.ViewModel;

                // Sezione 1
                this.ctlEstremiPensione.Sedi = _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoSedi.ToString());
                this.ctlEstremiPensione.Item = _mediator.ViewModel.Item.EstremiPensione;

                this.ctlPresentatore.BaseDichiarazione = _mediator.ViewModel.Item;
                this.ctlPresentatore.Item = _mediator.ViewModel.Item.Presentatore;
                this.ctlPresentatore.TipiPresentatore =
                    _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoPresentatore.ToString());

                // Sezione 2
                this.ctlTitolare.BaseDichiarazione = _mediator.ViewModel.Item;
                this.ctlTitolare.Item = _mediator.ViewModel.Item.Anagrafica.Titolare;
                this.ctlTitolare.TipoStatoCivile =
                    _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoStatoCivile.ToString());

                // Sezione 3
                this.ctlRappresentanteLegale.TipoCfPIva =
                    _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoCfPIva.ToString());
                // Flags that show the tax-code/VAT selector and the birth-place fields, and enable
                // the "force residence" option, on the legal representative control.
                this.ctlRappresentanteLegale.IsSelCfPIvaVisible = true;
                this.ctlRappresentanteLegale.Item = _mediator.ViewModel.Item.Anagrafica.RappresentanteLegale;
                this.ctlRappresentanteLegale.FlagForceResidenza = true;
                this.ctlRappresentanteLegale.StatoPVComuneNascVisibile = true;
                this.ctlRappresentanteLegale.FlagStatoVisibile = true;

                this.ctlContattiRL.Item = _mediator.ViewModel.Item.Contatto;
                this.ctlContattiRL.FaxVisibile = false;

                // The other parent's birth place, residence, contacts and ID document each go to a
                // separate control.
                this.ctlStatoPVComuneAltroGen.Item = _mediator.ViewModel.Item.AltroGenitoreRL.StatoPVComuneNascita;
                this.ctlStatoPVComuneAltroGen.FlagStatoVisibile = true;

                this.ctlStatoPVComuneResAltroGen.Item =
                    _mediator.ViewModel.Item.AltroGenitoreRL.IndirizzoResidenza.StatoPVComune;
                this.ctlStatoPVComuneResAltroGen.FlagStatoVisibile = true;

                this.ctlContattiAltroGen.Item = _mediator.ViewModel.Item.AltroGenitoreRL.Contatto;
                this.ctlContattiAltroGen.FaxVisibile = false;

                this.ctlDocRicGenRapp.TipiDocumento =
                    _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoDocumento.ToString());
                this.ctlDocRicGenRapp.Item = _mediator.ViewModel.Item.Anagrafica.RappresentanteLegale.DocumentoRiconoscimento;

                this.ctlDocRicAltroGen.TipiDocumento =
                    _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoDocumento.ToString());
                this.ctlDocRicAltroGen.Item = _mediator.ViewModel.Item.AltroGenitoreRL.DocumentoRiconoscimento;

                // Sezione 5
                this.ctlIstituto.Item = _mediator.ViewModel.Item.Istituto;

                // Sezione 6
                this.ctlRicoveroAnnoPrecedente.BeforeShowError +=
                    new RoutedEventHandler(this.ctlRicovero_BeforeShowError);
                // Both hospitalization controls share the same before and after error handlers,
                // which switch the ViewModel off and back on.
                this.ctlRicoveroAnnoPrecedente.AfterShowError +=
                    new RoutedEventHandler(this.ctlRicovero_AfterShowError);
                this.ctlRicoveroAnnoPrecedente.BaseDichiarazione = _mediator.ViewModel.Item;
                // The previous-year control refers to the year before emission: an AnnoEmissione
                // of N gives N-1. The current-year control gets N itself.
                this.ctlRicoveroAnnoPrecedente.AnnoRiferimento =
                    _mediator.ViewModel.Item.Stringa.AnnoEmissione - 1;
                this.ctlRicoveroAnnoPrecedente.Item = _mediator.ViewModel.Item.RicoveroAnnoPrecedente;
                this.ctlRicoveroAnnoPrecedente.IsSollecito =
                    _mediator.ViewModel.Item.Stringa.IsSollecito;
                this.ctlRicoveroAnnoPrecedente.IsAnnoCorrente = false;
                // Only the current-year control takes its campaign-year flag from the ViewModel;
                // the previous-year one always gets false.
                this.ctlRicoveroAnnoPrecedente.IsCurrentYearEqualAnnoCampagna = false;

                this.ctlRicoveroAnnoCorrente.BeforeShowError +=
                    new RoutedEventHandler(this.ctlRicovero_BeforeShowError);
                this.ctlRicoveroAnnoCorrente.AfterShowError += new RoutedEventHandler(this.ctlRicovero_AfterShowError);
                this.ctlRicoveroAnnoCorrente.BaseDichiarazione = _mediator.ViewModel.Item;
                this.ctlRicoveroAnnoCorrente.AnnoRiferimento =
                    _mediator.ViewModel.Item.Stringa.AnnoEmissione;
                this.ctlRicoveroAnnoCorrente.Item = _mediator.ViewModel.Item.RicoveroAnnoCorrente;
                this.ctlRicoveroAnnoCorrente.NoRicoveroText = "Non è ricoverato";
                this.ctlRicoveroAnnoCorrente.IsSollecito =
                    _mediator.ViewModel.Item.Stringa.IsSollecito;
                this.ctlRicoveroAnnoCorrente.IsAnnoCorrente = true;
                this.ctlRicoveroAnnoCorrente.IsCurrentYearEqualAnnoCampagna = _mediator.ViewModel.IsCurrentYearEqualAnnoCampagna;
                // Called here, after the current-year control is set up, so the expander's initial
                // enabled state reflects the loaded holder.
                this.SetRicoveriACEnabled();

                // Reminders start with the current-year section collapsed. SetRicoveriACEnabled
                // also skips its check for them.
                this.expRicAC.IsExpanded =
                    !_mediator.ViewModel.Item.Stringa.IsSollecito;

                // Buttons
                switch (_mediator.ViewModel.DataScreenState)
                {
                    // New entries hide both delete and print. Every other state shows print and
                    // leaves btnElimina at its XAML visibility.
                    case DialogState.INSERIMENTO:
                        this.btnElimina.Visibility = System.Windows.Visibility.Hidden;
                        this.btnStampa.Visibility = System.Windows.Visibility.Hidden;
                        break;
                    default:
                        this.btnStampa.Visibility = System.Windows.Visibility.Visible;
                        break;
                }
            }
        }

        private void SizeAndPosizionWindow()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // The scroll areas share whatever height remains of the work area (the primary
                // screen less the taskbar) after the fixed bars. For example,
                // 1040 - 60 - 30 - 44 - 60 = 846.
                double availableHeight = _WorkareaHeight - _HeaderHeight - _FooterHeight - _TitleHeight - _ToolbarFooterHeight;

                // Only the four scroll viewers' heights are set; the window's position is not
                // changed here.
                this.svAnagrafica.Height = availableHeight;
                this.svAltroGenitore.Height = availableHeight;
                this.svFrequenza.Height = availableHeight;
                this.svRicovero.Height = availableHeight;
            }
        }

        #endregion Methods

        #region Eventi

        /// <summary>
        /// Re-enables the ViewModel once a hospitalization control has finished showing its error.
        /// </summary>
        private void ctlRicovero_AfterShowError(object sender, RoutedEventArgs e)
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                this._mediator.ViewModel.IsVmEnabled = true;
            }
        }

        /// <summary>
        /// Disables the ViewModel while a hospitalization control shows an error, so the rest of
        /// the form can't be edited meanwhile.
        /// </summary>
        private void ctlRicovero_BeforeShowError(object sender, RoutedEventArgs e)
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                this._mediator.ViewModel.IsVmEnabled = false;
            }
        }

        private void NotificationMessageReceived(NotificationMessage msg)
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // The key is taken from the message Sender upper-cased, so the match ignores case.
                // Senders with other keys, or no sender, are ignored.
                switch (msg.Sender?.ToString().ToUpper())
                {
                    case "REFRESHTITOLIRL":
                        SetTitoli();
                        break;
                    // A holder birth-date change re-runs the year check for the current-year
                    // expander.
                    case TitolareCtl.TITOLARE_DATANASCITA_CHANGE:
                        this.SetRicoveriACEnabled();
                        break;
                }

            }
        }

        /// <summary>
        /// Subscribes before wiring the controls, then sizes the scroll areas; sizing depends only
        /// on the height fields.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // Registering with this window as the recipient is what lets Dispose remove the
                // subscription with Unregister(this).
                Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);

                this.SetupControls();
                this.SizeAndPosizionWindow();
            }
        }

        /// <summary>
        /// Unregisters from the messenger, so no handler runs afterwards, then disposes the
        /// mediator and drops the reference.
        /// </summary>
        void IDisposable.Dispose()
        {
            Messenger.Default.Unregister(this);
            this._mediator.Dispose();

            // After this, every method here that reads _mediator would throw.
            this._mediator = null;
        }

        #endregion Eventi

        #region Dichiarazioni

        /// <summary>
        /// The single source of the ViewModel for every method; set in the constructor and cleared
        /// in Dispose.
        /// </summary>
        private Frequenza_DialogDirector _mediator;

        /// <summary>
        /// Fixed heights of the window's bars, subtracted from the work area in
        /// SizeAndPosizionWindow.
        /// </summary>
        private double _FooterHeight = 30;
        private double _HeaderHeight = 60;
        private double _ScreenHeight = SystemParameters.PrimaryScreenHeight;
        private double _TitleHeight = 44;
        private double _ToolbarFooterHeight = 60;
        /// <summary>
        /// Read once, when the window object is created, so later changes to the taskbar or the
        /// screen are not picked up.
        /// </summary>
        private double _WorkareaHeight = SystemParameters.WorkArea.Height;

        #endregion Dichiarazioni
    }
}
