/*
 * A window that connects one declaration's view model, reached through its dialog director, to a
 * set of user controls, and sizes its two scroll areas to the screen. The constructor only stores
 * the director. All wiring happens in Window_Loaded, which registers with the default Messenger,
 * fills the controls from ViewModel.Item and lookup lists, then sets the scroll heights. The two
 * ricovero controls share handlers that switch the view model off while an error is shown and back
 * on afterwards. Disposing unregisters from the Messenger and disposes the director.
 */
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Properties;

using GalaSoft.MvvmLight.Messaging;

using System;
using System.Windows;
using System.Windows.Controls;

namespace DichiarazioniOfflineWPF2017.Views {
    /// <summary>
    /// Interaction logic for Accompagnamento_View.xaml
    /// </summary>
    public partial class Accompagnamento_View : Window, IDisposable {
        /// <summary>
        /// Source of the view model and lookups for every control; the window disposes it and
        /// clears it in Dispose.
        /// </summary>
        private Accompagnamento_DialogDirector _mediator;

        /// <summary>
        /// Fixed heights in WPF device-independent units, subtracted from the work area height when
        /// sizing the scroll areas.
        /// </summary>
        private Double _FooterHeight = 30;
        private Double _HeaderHeight = 60;
        private Double _ScreenHeight = SystemParameters.PrimaryScreenHeight;
        private Double _TitleHeight = 44;
        private Double _ToolbarFooterHeight = 60;
        /// <summary>
        /// Read once when the window is constructed, so a later change to the work area does not
        /// change the computed panel heights.
        /// </summary>
        private Double _WorkareaHeight = SystemParameters.WorkArea.Height;

        #region Constructors and destructor

        /// <summary>
        /// Only stores the director; ViewModel is not read here, and controls are not filled until
        /// Window_Loaded.
        /// </summary>
        public Accompagnamento_View(Accompagnamento_DialogDirector mediator) {
            using (new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod())) {
                InitializeComponent();
                _mediator = mediator;
            }
        }

        #endregion Constructors and destructor

        #region Private methods

        /// <summary>
        /// Gives each control its context (declaration, lookup list, visibility flags) before its
        /// Item, reading everything from _mediator.ViewModel.Item, so the director and its view
        /// model must be set before Loaded fires.
        /// </summary>
        private void SetupControls() {
            using (new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod())) {
                this.ctlTitleBar.ViewModel = _mediator.ViewModel;

                this.ctlPresentatore.BaseDichiarazione = _mediator.ViewModel.Item;
                this.ctlPresentatore.Item = _mediator.ViewModel.Item.Presentatore;
                this.ctlPresentatore.TipiPresentatore = _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoPresentatore.ToString());

                this.ctlTitolare.BaseDichiarazione = _mediator.ViewModel.Item;
                this.ctlTitolare.Item = _mediator.ViewModel.Item.Anagrafica.Titolare;
                this.ctlTitolare.TipoStatoCivile = _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoStatoCivile.ToString());

                this.ucRappresentanteLegale.TipoCfPIva = _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoCfPIva.ToString());
                this.ucRappresentanteLegale.StatoPVComuneNascVisibile = false;
                this.ucRappresentanteLegale.IsSelCfPIvaVisible = true;
                this.ucRappresentanteLegale.Item = _mediator.ViewModel.Item.Anagrafica.RappresentanteLegale;

                this.ucLegittimato.StatoPVComuneNascVisibile = false;
                this.ucLegittimato.IsSelCfPIvaVisible = false;
                // Bound to the same RappresentanteLegale object as ucRappresentanteLegale, so both
                // controls edit one object; this one hides the CF/PIva selector that the other
                // shows.
                this.ucLegittimato.Item = _mediator.ViewModel.Item.Anagrafica.RappresentanteLegale;

                this.ctlContatti.FaxVisibile = false;
                this.ctlContatti.Item = _mediator.ViewModel.Item.Contatto;

                this.ctlEstremiPensione.Sedi = _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoSedi.ToString());
                this.ctlEstremiPensione.Item = _mediator.ViewModel.Item.EstremiPensione;

                this.ctlResidenzaDichiarante.FlagStatoVisibile = true;
                ControlsUtils.SetLabelMandatory(ctlResidenzaDichiarante, null);
                this.ctlResidenzaDichiarante.Item = _mediator.ViewModel.Item.Anagrafica.Titolare.Residenza;

                // Both ricovero controls hook the same pair of handlers, so an error shown by
                // either disables the view model until that control reports it is done.
                this.ctlRicoveroAnnoPrecedente.BeforeShowError += ctlRicovero_BeforeShowError;
                this.ctlRicoveroAnnoPrecedente.AfterShowError += ctlRicovero_AfterShowError;
                this.ctlRicoveroAnnoPrecedente.BaseDichiarazione = _mediator.ViewModel.Item;
                // The previous-year control refers to one year before AnnoEmissione and the
                // current-year control to AnnoEmissione itself: with AnnoEmissione N they get N -
                // 1 and N. Only the current-year control takes IsCurrentYearEqualAnnoCampagna from
                // the view model; this one is forced to false.
                this.ctlRicoveroAnnoPrecedente.AnnoRiferimento = _mediator.ViewModel.Item.Stringa.AnnoEmissione - 1;
                this.ctlRicoveroAnnoPrecedente.Item = _mediator.ViewModel.Item.RicoveroAnnoPrecedente;
                this.ctlRicoveroAnnoPrecedente.IsSollecito = _mediator.ViewModel.Item.Stringa.IsSollecito;
                this.ctlRicoveroAnnoPrecedente.IsAnnoCorrente = false;
                this.ctlRicoveroAnnoPrecedente.IsCurrentYearEqualAnnoCampagna = false;

                this.ctlRicoveroAnnoCorrente.BeforeShowError += ctlRicovero_BeforeShowError;
                this.ctlRicoveroAnnoCorrente.AfterShowError += ctlRicovero_AfterShowError;
                this.ctlRicoveroAnnoCorrente.BaseDichiarazione = _mediator.ViewModel.Item;
                this.ctlRicoveroAnnoCorrente.AnnoRiferimento = _mediator.ViewModel.Item.Stringa.AnnoEmissione;
                this.ctlRicoveroAnnoCorrente.Item = _mediator.ViewModel.Item.RicoveroAnnoCorrente;
                this.ctlRicoveroAnnoCorrente.IsSollecito = _mediator.ViewModel.Item.Stringa.IsSollecito;
                this.ctlRicoveroAnnoCorrente.IsAnnoCorrente = true;
                this.ctlRicoveroAnnoCorrente.IsCurrentYearEqualAnnoCampagna = _mediator.ViewModel.IsCurrentYearEqualAnnoCampagna;

                // In INSERIMENTO state both Elimina and Stampa are hidden; otherwise only Stampa
                // is made visible, and btnElimina keeps whatever visibility the XAML gives it.
                if (this._mediator.ViewModel.DataScreenState == DialogState.INSERIMENTO) {
                    this.btnElimina.Visibility = Visibility.Hidden;
                    this.btnStampa.Visibility = Visibility.Hidden;
                } else
                    this.btnStampa.Visibility = Visibility.Visible;
            }
        }

        private void SizeAndPosizionWindow() {
            using (new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod())) {
                // Both scroll areas get the same height: the work area height (the primary screen
                // less the taskbar) minus the fixed header, footer, title and toolbar-footer sizes.
                // For example, 1040 - 60 - 30 - 44 - 60 = 846. A taller work area gives taller panels.
                Double availableHeight = _WorkareaHeight - _HeaderHeight - _FooterHeight - _TitleHeight - _ToolbarFooterHeight;
                this.svAnagrafica.Height = availableHeight;
                this.svRicoveri.Height = availableHeight;
            }
        }

        /// <summary>
        /// Re-enables the view model once the control has finished showing its error, pairing with
        /// ctlRicovero_BeforeShowError.
        /// </summary>
        private void ctlRicovero_AfterShowError(object sender, System.Windows.RoutedEventArgs e) {
            _mediator.ViewModel.IsVmEnabled = true;
        }

        private void ctlRicovero_BeforeShowError(object sender, System.Windows.RoutedEventArgs e) {
            _mediator.ViewModel.IsVmEnabled = false;
        }

        /// <summary>
        /// Receives every NotificationMessage sent on the default Messenger while the window is
        /// registered; its body is empty, so such messages are taken and ignored.
        /// </summary>
        private void NotificationMessageReceived(NotificationMessage msg) {
        }

        #endregion Private methods

        #region Event handlers

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            using (new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod())) {
                // Unregistering first means a repeated Loaded event leaves a single registration
                // rather than two.
                Messenger.Default.Unregister<NotificationMessage>(this);
                Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);

                // Controls are filled before the scroll areas are sized; sizing reads only the
                // height fields set at construction.
                this.SetupControls();
                this.SizeAndPosizionWindow();
            }
        }

        #endregion Event handlers

        #region IDisposable Members

        /// <summary>
        /// Unregisters from the messenger before the mediator is disposed and set to null, so no
        /// later handler reads _mediator.
        /// </summary>
        void IDisposable.Dispose() {
            // Removes every Messenger registration for this window, not only the
            // NotificationMessage one.
            Messenger.Default.Unregister(this);
            _mediator.Dispose();
            _mediator = null;
        }

        #endregion IDisposable Members
    }
}
