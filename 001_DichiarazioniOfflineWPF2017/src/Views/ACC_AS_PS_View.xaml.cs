/*
 * A WPF window that shows and edits one declaration held by the view model of the
 * ACC_AS_PS_DialogDirector passed to its constructor. The constructor only stores the mediator; on
 * Loaded the window subscribes to MVVM Light notification messages, binds each user control to a
 * part of ViewModel.Item or to a lookup list, and then sizes the scroll viewers. Later
 * notification messages rebind the foreign-stay controls or the whole Ricoveri group, using the
 * same setup steps. Disposing unsubscribes from the messenger and disposes the mediator, so the
 * mediator's lifetime is tied to this window.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Views;
using GalaSoft.MvvmLight.Messaging;


namespace DichiarazioniOfflineWPF2017.Views
{
    public partial class ACC_AS_PS_View : Window, IDisposable
    {
        /// <summary>
        /// Fixed chrome heights in WPF device-independent units; SizeAndPosizionWindow subtracts
        /// them from the work area to size the scrollable tabs.
        /// </summary>
        private double _FooterHeight = 30;
        private double _HeaderHeight = 60;
        private double _ScreenHeight = SystemParameters.PrimaryScreenHeight;
        private double _TitleHeight = 44;
        private double _ToolbarFooterHeight = 60;
        /// <summary>
        /// Read once, when the window instance is created, so later changes to the work area are
        /// not reflected in the sizing.
        /// </summary>
        private double _WorkareaHeight = SystemParameters.WorkArea.Height;

        /// <summary>
        /// nel constructor istanzio la window a partire dal mediator passato in input
        /// </summary>
        public ACC_AS_PS_View(ACC_AS_PS_DialogDirector mediator)
        {
            // The TraceMonitor is created for the current method and disposed when the block ends,
            // even if InitializeComponent throws.
            using (new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                InitializeComponent();
                // Nothing is bound here; the controls read the mediator's view model only in
                // Window_Loaded, so the view model must be ready by then.
                this._mediator = mediator;
            }
        }


        /// <summary>
        /// Binds every control to the view model in a fixed order; any exception is logged and
        /// swallowed, so a failure leaves the remaining controls unbound while the window stays
        /// open.
        /// </summary>
        private void SetupControls()
        {
            try
            {
                using (new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    ctlTitleBar.ViewModel = this._mediator.ViewModel;

                    // The control receives both the whole declaration and its Presentatore
                    // sub-object; lookup lists are fetched by the enum member's name as a string.
                    ctlPresentatore.BaseDichiarazione = this._mediator.ViewModel.Item;
                    ctlPresentatore.Item = this._mediator.ViewModel.Item.Presentatore;
                    ctlPresentatore.TipiPresentatore = this._mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoPresentatore.ToString());

                    ctlTitolare.BaseDichiarazione = this._mediator.ViewModel.Item;
                    ctlTitolare.Item = this._mediator.ViewModel.Item.Anagrafica.Titolare;
                    ctlTitolare.TipoStatoCivile = this._mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoStatoCivile.ToString());

                    // ucRappresentanteLegale and ucLegittimato are bound to the same
                    // RappresentanteLegale object; only the first shows the CF/PIva selector and
                    // receives the TipoCfPIva lookup.
                    this.ucRappresentanteLegale.TipoCfPIva = this._mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoCfPIva.ToString());
                    this.ucRappresentanteLegale.StatoPVComuneNascVisibile = false;
                    this.ucRappresentanteLegale.IsSelCfPIvaVisible = true;
                    this.ucRappresentanteLegale.Item = this._mediator.ViewModel.Item.Anagrafica.RappresentanteLegale;

                    this.ucLegittimato.StatoPVComuneNascVisibile = false;
                    this.ucLegittimato.IsSelCfPIvaVisible = false;
                    this.ucLegittimato.Item = this._mediator.ViewModel.Item.Anagrafica.RappresentanteLegale;

                    this.ctlResidenzaDichiarante.FlagStatoVisibile = true;
                    ControlsUtils.SetLabelMandatory(this.ctlResidenzaDichiarante, null);
                    this.ctlResidenzaDichiarante.Item = this._mediator.ViewModel.Item.Anagrafica.Titolare.Residenza;
                    this.ctlContatti.Item = this._mediator.ViewModel.Item.Contatto;
                    this.ctlContatti.FaxVisibile = false;

                    this.ctlEstremiPensione.Sedi = this._mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoSedi.ToString());
                    this.ctlEstremiPensione.Item = this._mediator.ViewModel.Item.EstremiPensione;

                    // The Italian stay controls bind directly to sub-objects of Item, while the
                    // foreign stay controls bind to the view model's IndSoggEsteroAP and
                    // IndSoggEsteroAC properties, which a notification message can later replace.
                    this.ctlSoggItaPrecedente.Item = this._mediator.ViewModel.Item.SoggiorniAnnoPrecedente.SoggiornoItalia;
                    this.ctlIndSoggEsteroAP.Item = this._mediator.ViewModel.IndSoggEsteroAP;
                    // These two flags are set again in NotificationMessageReceived after
                    // rebinding, so both places must be kept in step.
                    this.ctlIndSoggEsteroAP.FlagStatoVisibile = true;
                    this.ctlIndSoggEsteroAP.FlagAllowSelectItalia = false;
                    ControlsUtils.SetLabelMandatory(this.ctlSoggItaPrecedente, null);
                    ControlsUtils.SetLabelMandatory(this.ctlIndSoggEsteroAP, null);

                    this.ctlSoggItaCorrente.Item = this._mediator.ViewModel.Item.SoggiorniAnnoCorrente.SoggiornoItalia;
                    this.ctlIndSoggEsteroAC.Item = this._mediator.ViewModel.IndSoggEsteroAC;
                    this.ctlIndSoggEsteroAC.FlagStatoVisibile = true;
                    this.ctlIndSoggEsteroAC.FlagAllowSelectItalia = false;
                    ControlsUtils.SetLabelMandatory(this.ctlSoggItaCorrente, null);
                    ControlsUtils.SetLabelMandatory(this.ctlIndSoggEsteroAC, null);

                    // Shared with the REFRESHRICOVERI message, so all hospitalization bindings are
                    // built in one place.
                    SetupRicoveriControls();

                    // In INSERIMENTO state both delete and print are hidden; in any other state
                    // only print is made visible, and btnElimina keeps whatever visibility the
                    // XAML gave it.
                    if (this._mediator.ViewModel.DataScreenState == DialogState.INSERIMENTO)
                    {
                        this.btnElimina.Visibility = Visibility.Hidden;
                        this.btnStampa.Visibility = Visibility.Hidden;
                    }
                    else
                        this.btnStampa.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in SetupControls", ex, true);
            }
        }

        /// <summary>
        /// Runs on load and again on each REFRESHRICOVERI message, so it must stay repeatable;
        /// every run overwrites DataFine of both current-record objects with DataPresentazione.
        /// </summary>
        private void SetupRicoveriControls()
        {
            using (new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                // When the declaration is a sollecito, the Ricoveri expander is both disabled and
                // collapsed; otherwise it is enabled and opened.
                this.expRicAC.IsEnabled = !this._mediator.ViewModel.Item.Stringa.IsSollecito;
                this.expRicAC.IsExpanded = !this._mediator.ViewModel.Item.Stringa.IsSollecito;

                // Throughout this method the SSN controls hide the retta amount and the PROP
                // controls show it.
                this.ctlRicoveroSSN_AP.IsImportoRettaVisibile = false;
                this.ctlRicoveroSSN_AP.Item = this._mediator.ViewModel.RicoveroSSN_AP;
                this.ctlDatiRicoveriSSN_AP.IsImportoRettaVisibile = false;
                this.ctlDatiRicoveriSSN_AP.Items = this._mediator.ViewModel.Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoSSN;

                this.ctlRicoveroPROP_AP.IsImportoRettaVisibile = true;
                this.ctlRicoveroPROP_AP.Item = this._mediator.ViewModel.RicoveroPROP_AP;
                this.ctlDatiRicoveriPROP_AP.IsImportoRettaVisibile = true;
                this.ctlDatiRicoveriPROP_AP.Items = this._mediator.ViewModel.Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoProprio;

                this.ctlRicoveroCorrenteSSN_AC.IsImportoRettaVisibile = false;
                this.ctlRicoveroCorrenteSSN_AC.IsPeriodoALVisibile = false;
                // DataFine is set before the Item is assigned, so the control shows the forced
                // date; its PeriodoAL part is hidden just above.
                this._mediator.ViewModel.Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoSSN.DataFine = this._mediator.ViewModel.Item.DataPresentazione;
                this.ctlRicoveroCorrenteSSN_AC.Item = this._mediator.ViewModel.Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoSSN;

                this.ctlRicoveroCorrentePROP_AC.IsImportoRettaVisibile = true;
                this.ctlRicoveroCorrentePROP_AC.IsPeriodoALVisibile = false;
                this._mediator.ViewModel.Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoProprio.DataFine = this._mediator.ViewModel.Item.DataPresentazione;
                this.ctlRicoveroCorrentePROP_AC.Item = this._mediator.ViewModel.Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoProprio;

                this.ctlRicoveroSSN_AC.IsImportoRettaVisibile = false;
                this.ctlRicoveroSSN_AC.Item = this._mediator.ViewModel.RicoveroSSN_AC;
                this.ctlDatiRicoveriSSN_AC.IsImportoRettaVisibile = false;
                this.ctlDatiRicoveriSSN_AC.Items = this._mediator.ViewModel.Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoSSN;

                this.ctlRicoveroPROP_AC.IsImportoRettaVisibile = true;
                this.ctlRicoveroPROP_AC.Item = this._mediator.ViewModel.RicoveroPROP_AC;
                this.ctlDatiRicoveriPROP_AC.IsImportoRettaVisibile = true;
                this.ctlDatiRicoveriPROP_AC.Items = this._mediator.ViewModel.Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoProprio;
            }
        }

        private void SizeAndPosizionWindow()
        {
            using (new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                // The scroll viewers get a fixed height taken from the work area height (the primary
                // screen less the taskbar) minus the fixed chrome heights above. For example, on a
                // 1040-unit-high work area it is 1040 - 60 - 30 - 44 - 60 = 846. All three tabs get
                // the same value, so changing any chrome height changes every tab.
                double availableHeight = _WorkareaHeight - _HeaderHeight - _FooterHeight - _TitleHeight - _ToolbarFooterHeight;
                this.svAnagrafica.Height = availableHeight;
                this.svRicoveri.Height = availableHeight;
                this.svSoggiorni.Height = availableHeight;
            }
        }

        /// <summary>
        /// Receives every NotificationMessage sent on the default messenger and dispatches on the
        /// Sender's string, upper-cased so the match ignores case; for example a sender
        /// "RefreshRicoveri" becomes "REFRESHRICOVERI" and rebuilds the Ricoveri bindings. The
        /// Notification text itself is not checked.
        /// </summary>
        private void NotificationMessageReceived(GalaSoft.MvvmLight.Messaging.NotificationMessage msg)
        {
            using (new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                // A message with a null Sender matches no case and is ignored.
                switch (msg.Sender?.ToString().ToUpper())
                {
                    case "REFRESHSOGGIORNOESTEROAP":
                        // A new IndSoggEsteroAP object is bound and the same flags as in
                        // SetupControls are applied again.
                        this.ctlIndSoggEsteroAP.Item = this._mediator.ViewModel.IndSoggEsteroAP;
                        this.ctlIndSoggEsteroAP.FlagStatoVisibile = true;
                        this.ctlIndSoggEsteroAP.FlagAllowSelectItalia = false;
                        break;
                    case "REFRESHSOGGIORNOESTEROAC":
                        // Same rebinding as the AP case, for IndSoggEsteroAC.
                        this.ctlIndSoggEsteroAC.Item = this._mediator.ViewModel.IndSoggEsteroAC;
                        this.ctlIndSoggEsteroAC.FlagStatoVisibile = true;
                        this.ctlIndSoggEsteroAC.FlagAllowSelectItalia = false;
                        break;
                    case "REFRESHRICOVERI":
                        SetupRicoveriControls();
                        break;
                    default:
                        // do nothing
                        break;
                }
            }
        }


        #region eventHandlers

        /// <summary>
        /// Subscribing before SetupControls means a message sent during setup is already handled;
        /// sizing runs last, after the controls are bound.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            using (new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                // The window itself is the recipient, which is what lets Dispose remove this
                // subscription with Unregister(this).
                Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage>(this, NotificationMessageReceived);
                SetupControls();
                SizeAndPosizionWindow();
            }
        }

        #endregion eventHandlers

        #region private members

        /// <summary>
        /// Source of the view model for every binding; set once in the constructor and set to null
        /// in Dispose.
        /// </summary>
        ACC_AS_PS_DialogDirector _mediator;

        #endregion private members

        #region IDisposable

        /// <summary>
        /// Explicit interface implementation: callers reach it only through an IDisposable
        /// reference or a using statement.
        /// </summary>
        void IDisposable.Dispose()
        {
            // This unregisters from the messenger, so no handler runs afterwards, then disposes the
            // mediator and drops the reference.
            Messenger.Default.Unregister(this);
            _mediator.Dispose();
            _mediator = null;
        }

        #endregion IDisposable
    }
}
