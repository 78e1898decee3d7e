/*
 * A WPF window for editing one declaration. It keeps a mediator whose ViewModel.Item supplies
 * every value shown. When the window loads, it subscribes to MVVM Light notification messages,
 * hands each child control its slice of the item and lookup lists, and sizes the two scroll areas
 * to the screen's work area. Later notifications refresh the previous-year and current-year
 * work-period controls, push a new presentation date, or re-check from the holder's age whether
 * the current-work expander is enabled. Disposing the window drops all its messenger registrations
 * and disposes the mediator.
 */
namespace DichiarazioniOfflineWPF2017.Views
{
  using DichiarazioniOfflineWPF2017.Controls;
  using DichiarazioniOfflineWPF2017.Enums;
  using DichiarazioniOfflineWPF2017.Helpers;
  using DichiarazioniOfflineWPF2017.Mediators;
  using DichiarazioniOfflineWPF2017.Model;
  using GalaSoft.MvvmLight.Messaging;
  using System;
  using System.Linq;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for ICLAV_View.xaml
  /// </summary>
  public partial class ICLAV_View : Window, IDisposable
  {
    /// <summary>
    /// The window owns this mediator. It is disposed and set to null in Dispose, so any later
    /// handler that reads it would throw NullReferenceException.
    /// </summary>
    private ICLAV_DialogDirector _mediator;
    /// <summary>
    /// These fixed heights are the non-scrolling parts of the window that SizeAndPosizionWindow
    /// subtracts from the work area.
    /// </summary>
    private double _FooterHeight = 30.0d;
    private double _HeaderHeight = 60.0d;
    private double _ScreenHeight = SystemParameters.PrimaryScreenHeight;
    private double _TitleHeight = 44.0d;
    private double _ToolbarFooterHeight = 60.0d;
    /// <summary>
    /// Read once when the window is created, so a later change of taskbar or resolution is not
    /// picked up.
    /// </summary>
    private double _WorkareaHeight = SystemParameters.WorkArea.Height;
    /// <summary>
    /// Only stores the mediator. Controls are bound to the view model later, in Window_Loaded.
    /// </summary>
    public ICLAV_View(ICLAV_DialogDirector mediator)
    {
      using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        InitializeComponent();
        _mediator = mediator;
      }
    }
    /// <summary>
    /// Pushes view-model data and lookup lists into every child control. It dereferences Item,
    /// Anagrafica, Titolare, Stringa and AttivitaLavPrecedente without null checks, so all of them
    /// must exist before the window loads.
    /// </summary>
    private void SetupControls()
    {
      using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        // Previous-year controls get AnnoEmissione - 1 and current-year controls get AnnoEmissione
        // itself. For example, an emission year of 2017 gives 2016 and 2017.
        int annoCorrente = 0;
        int annoPrecedente = 0;

        ctlTitleBar.ViewModel = _mediator.ViewModel;
        // Lookup lists are fetched by the enum member's name as a string.
        ctlEstremiPensione.Sedi = _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoSedi.ToString());
        ctlEstremiPensione.Item = _mediator.ViewModel.Item.EstremiPensione;
        ctlPresentatore.BaseDichiarazione = _mediator.ViewModel.Item;
        ctlPresentatore.Item = _mediator.ViewModel.Item.Presentatore;
        ctlPresentatore.TipiPresentatore = _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoPresentatore.ToString());
        ctlTitolare.BaseDichiarazione = _mediator.ViewModel.Item;
        ctlTitolare.Item = _mediator.ViewModel.Item.Anagrafica.Titolare;
        ctlTitolare.TipoStatoCivile = _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoStatoCivile.ToString());
        ucRappresentanteLegale.TipoCfPIva = _mediator.ViewModel.LookupBaseGet(MANAGED_LOOKUPS.TipoCfPIva.ToString());
        ucRappresentanteLegale.IsSelCfPIvaVisible = true;
        ucRappresentanteLegale.StatoPVComuneNascVisibile = false;
        // Both this control and ucLegittimato are given the same RappresentanteLegale object, so
        // an edit made through either one changes the same data.
        ucRappresentanteLegale.Item = _mediator.ViewModel.Item.Anagrafica.RappresentanteLegale;

        ucLegittimato.StatoPVComuneNascVisibile = false;
        ucLegittimato.IsSelCfPIvaVisible = false;
        ucLegittimato.Item = _mediator.ViewModel.Item.Anagrafica.RappresentanteLegale;

        //Dichiarante
        ctlResidenzaDichiarante.FlagStatoVisibile = true;
        ControlsUtils.SetLabelMandatory(ctlResidenzaDichiarante, null);
        ctlResidenzaDichiarante.Item = _mediator.ViewModel.Item.Anagrafica.Titolare.Residenza;

        ctlContatti.Item = _mediator.ViewModel.Item.Contatto;
        ctlContatti.FaxVisibile = false;

        #region set controls for Attività Lavorativa Precedente
        //La dichiarazione è relativa all'anno di emissione-1
        annoPrecedente = _mediator.ViewModel.Item.Stringa.AnnoEmissione - 1;

        //Ha svolto attività autonoma ecc.
        ucAttLavPrecHaPrestatoAutonoma.AttLavPrecProvider = _mediator.ViewModel;
        ucAttLavPrecHaPrestatoAutonoma.TipoAttivita = ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.HA_SVOLTO_ATTIVITA_AUTONOMA;
        ucAttLavPrecHaPrestatoAutonoma.AnnoRiferimento = annoPrecedente;
        // Each previous-year control receives a new ObservableCollection holding only the periods
        // of its own TipoAttivita. Adding to or removing from that collection does not change the
        // model's PeriodiAttivitaLavorativa list, although the period objects themselves are
        // shared. The REFRESHATTLAVPREC message rebuilds these collections from the model.
        ucAttLavPrecHaPrestatoAutonoma.PeriodiAttLav = new System.Collections.ObjectModel.ObservableCollection<PeriodoAttivitaLavorativaPrecedente>(_mediator.ViewModel.Item.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.HA_SVOLTO_ATTIVITA_AUTONOMA).ToList());

        ucAttLavPrecHaPrestatoDipendente.AttLavPrecProvider = _mediator.ViewModel;
        ucAttLavPrecHaPrestatoDipendente.TipoAttivita = ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.HA_SVOLTO_ATTIVITA_DIPENDENTE;
        ucAttLavPrecHaPrestatoDipendente.PeriodiAttLav = new System.Collections.ObjectModel.ObservableCollection<PeriodoAttivitaLavorativaPrecedente>(_mediator.ViewModel.Item.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.HA_SVOLTO_ATTIVITA_DIPENDENTE).ToList());
        ucAttLavPrecHaPrestatoDipendente.AnnoRiferimento = annoPrecedente;

        //Legge 68
        ucAttLavPrecLegge68.AttLavPrecProvider = _mediator.ViewModel;
        ucAttLavPrecLegge68.TipoAttivita = ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.LEGGE68;
        ucAttLavPrecLegge68.PeriodiAttLav = new System.Collections.ObjectModel.ObservableCollection<PeriodoAttivitaLavorativaPrecedente>(_mediator.ViewModel.Item.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.LEGGE68).ToList());
        ucAttLavPrecLegge68.AnnoRiferimento = annoPrecedente;

        #endregion
    
        #region set controls for Attività Lavorativa
    
        annoCorrente = _mediator.ViewModel.Item.Stringa.AnnoEmissione;

        //HA PRESTATO ATTIVITA' AUTONOMA
        ucAttLavCorrHaPrestatoAutonoma.AttLavCorrProvider = _mediator.ViewModel;
        ucAttLavCorrHaPrestatoAutonoma.TipoAttivita = ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.HA_SVOLTO_ATTIVITA_AUTONOMA;
        // All six current-year controls share the same AttivitaLavCorrente object and differ only
        // by TipoAttivita. Their RefreshList takes no argument, unlike the previous-year controls,
        // which are handed pre-filtered lists.
        ucAttLavCorrHaPrestatoAutonoma.Item = _mediator.ViewModel.Item.AttivitaLavCorrente;
        ucAttLavCorrHaPrestatoAutonoma.AnnoRiferimento = annoCorrente;
        ucAttLavCorrHaPrestatoAutonoma.DataPresentazioneDich = _mediator.ViewModel.Item.DataPresentazione;

        //HA PRESTATO ATTIVITA' DIPENDENTE
        ucAttLavCorrHaPrestatoDipendente.AttLavCorrProvider = _mediator.ViewModel;
        ucAttLavCorrHaPrestatoDipendente.TipoAttivita = ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.HA_SVOLTO_ATTIVITA_DIPENDENTE;
        ucAttLavCorrHaPrestatoDipendente.Item = _mediator.ViewModel.Item.AttivitaLavCorrente;
        ucAttLavCorrHaPrestatoDipendente.AnnoRiferimento = annoCorrente;
        ucAttLavCorrHaPrestatoDipendente.DataPresentazioneDich = _mediator.ViewModel.Item.DataPresentazione;

        //LAVORATORI AI SENSI 68/99
        ucAttLavCorrLegge68.AttLavCorrProvider = _mediator.ViewModel;
        ucAttLavCorrLegge68.TipoAttivita = ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.LEGGE68;
        ucAttLavCorrLegge68.Item = _mediator.ViewModel.Item.AttivitaLavCorrente;
        ucAttLavCorrLegge68.AnnoRiferimento = annoCorrente;
        ucAttLavCorrLegge68.DataPresentazioneDich = _mediator.ViewModel.Item.DataPresentazione;

        //PRESTATORE DI ATTIVITA' AUTONOMA
        ucAttLavCorrPrestaAutonoma.AttLavCorrProvider = _mediator.ViewModel;
        ucAttLavCorrPrestaAutonoma.TipoAttivita = ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.PRESTAZIONE_OCCASIONALE_AUTONOMA;
        ucAttLavCorrPrestaAutonoma.AnnoRiferimento = annoCorrente;
        ucAttLavCorrPrestaAutonoma.DataPresentazioneDich = _mediator.ViewModel.Item.DataPresentazione;
        // The end date is hidden for the three occasional or unemployed controls. These are also
        // the only three that DATAPRESENTAZIONE_REFRESH updates later. The other three keep the
        // presentation date they were given here.
        ucAttLavCorrPrestaAutonoma.IsDataFineVisible = false;
        ucAttLavCorrPrestaAutonoma.Item = _mediator.ViewModel.Item.AttivitaLavCorrente;

        //PRESTATORE DI ATTIVITA' ACCCESSORIA VOUCHER
        ucAttLavCorrPrestaDipendente.AttLavCorrProvider = _mediator.ViewModel;
        ucAttLavCorrPrestaDipendente.TipoAttivita = ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.PRESTAZIONE_OCCASIONALE_VOUCHER;
        ucAttLavCorrPrestaDipendente.AnnoRiferimento = annoCorrente;
        ucAttLavCorrPrestaDipendente.DataPresentazioneDich = _mediator.ViewModel.Item.DataPresentazione;
        ucAttLavCorrPrestaDipendente.IsDataFineVisible = false;
        ucAttLavCorrPrestaDipendente.Item = _mediator.ViewModel.Item.AttivitaLavCorrente;

        //DISOCCUPATO ISCRITTO
        ucAttLavCorrOccupato.AttLavCorrProvider = _mediator.ViewModel;
        ucAttLavCorrOccupato.TipoAttivita = ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.DISOCCUPATO_ISCRITTO;
        ucAttLavCorrOccupato.AnnoRiferimento = annoCorrente;
        ucAttLavCorrOccupato.DataPresentazioneDich = _mediator.ViewModel.Item.DataPresentazione;
        ucAttLavCorrOccupato.IsDataFineVisible = false;
        ucAttLavCorrOccupato.Item = _mediator.ViewModel.Item.AttivitaLavCorrente;

        #endregion

        // A new declaration (INSERIMENTO) hides both delete and print. In any other state print is
        // shown, and the delete button keeps whatever visibility the XAML gives it.
        if (_mediator.ViewModel.DataScreenState == DialogState.INSERIMENTO)
        {
          btnElimina.Visibility = Visibility.Hidden;
          btnStampa.Visibility = Visibility.Hidden;
        }
        else
          btnStampa.Visibility = Visibility.Visible;
      }
    }

    private void SizeAndPosizionWindow()
    {
      using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        double svHeight = 0.0d;

        // Both scroll areas get the work area height (the primary screen less the taskbar) minus
        // the fixed chrome of 60 + 30 + 44 + 60 = 194. Example: a 1040 work area gives 846.
        svHeight = _WorkareaHeight - _HeaderHeight
                                 - _FooterHeight
                                 - _TitleHeight
                                 - _ToolbarFooterHeight;

        svAnagrafica.Height = svHeight;
        svAttLav.Height = svHeight;
      }
    }
    /// <summary>
    /// The handler unregisters itself on entry and re-registers in finally. As a result, a
    /// NotificationMessage sent while a case is running is not delivered to this window, and the
    /// subscription is restored even when an exception is rethrown.
    /// </summary>
    private void NotificationMessageReceived(NotificationMessage msg)
    {
      try
      {
        using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
        {
          Messenger.Default.Unregister<NotificationMessage>(this, NotificationMessageReceived);

          // The notification text is upper-cased before matching, so the literal cases match any
          // casing. The TitolareCtl constant is compared as it stands, so it matches only if it is
          // itself upper case. A null Notification would throw here.
          switch (msg.Notification.ToUpper())
          {
            case "DATAPRESENTAZIONE_REFRESH":
              ucAttLavCorrOccupato.DataPresentazioneDich = _mediator.ViewModel.Item.DataPresentazione;
              ucAttLavCorrPrestaAutonoma.DataPresentazioneDich = _mediator.ViewModel.Item.DataPresentazione;
              ucAttLavCorrPrestaDipendente.DataPresentazioneDich = _mediator.ViewModel.Item.DataPresentazione;
              break;

            case "REFRESHATTLAVPREC":
              // Each list is rebuilt from the model's current periods, filtered by that control's
              // type exactly as in SetupControls.
              ucAttLavPrecHaPrestatoAutonoma.RefreshList(_mediator.ViewModel.Item.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.HA_SVOLTO_ATTIVITA_AUTONOMA).ToList());
              ucAttLavPrecHaPrestatoDipendente.RefreshList(_mediator.ViewModel.Item.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.HA_SVOLTO_ATTIVITA_DIPENDENTE).ToList());
              ucAttLavPrecLegge68.RefreshList(_mediator.ViewModel.Item.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.LEGGE68).ToList());
              break;

            case "REFRESHATTLAVCORR":
              ucAttLavCorrHaPrestatoAutonoma.RefreshList();
              ucAttLavCorrHaPrestatoDipendente.RefreshList();
              ucAttLavCorrLegge68.RefreshList();
              ucAttLavCorrPrestaAutonoma.RefreshList();
              ucAttLavCorrPrestaDipendente.RefreshList();
              ucAttLavCorrOccupato.RefreshList();
              break;

            // Raised when the holder's birth date changes. The age check is skipped if there is no
            // holder or no birth date, and the expander then keeps its previous state.
            case TitolareCtl.TITOLARE_DATANASCITA_CHANGE:
              if (_mediator.ViewModel.Item.Anagrafica.Titolare != null && _mediator.ViewModel.Item.Anagrafica.Titolare.DataNascita.HasValue)
              {
                // Age in whole years: the time between birth and presentation is added to 1
                // January of year 1, and one is subtracted from the resulting year. For example,
                // 65 years and 10 days lands in year 66, giving anni = 65. A presentation date
                // earlier than the birth date makes the sum fall before year 1 and throws
                // ArgumentOutOfRangeException.
                DateTime Dt1 = new DateTime(1, 1, 1);
                TimeSpan diff = _mediator.ViewModel.Item.DataPresentazione - _mediator.ViewModel.Item.Anagrafica.Titolare.DataNascita.Value;
                int anni = (Dt1 + diff).Year - 1;

                // The current-work section stays usable up to age 65 inclusive, and only when the
                // declaration is not a reminder (IsSollecito). An age of 66 disables it.
                expAttLavAC.IsEnabled = anni <= 65 && !_mediator.ViewModel.Item.Stringa.IsSollecito;
              }
              break;
          }
        }
      }
      catch (Exception)
      {
        throw;
      }
      finally
      {
        // This runs on both success and exception, so the window stays subscribed after a failed
        // notification.
        Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
      }
    }
    /// <summary>
    /// Registration comes before SetupControls, and sizing comes last, after the controls have
    /// their data.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      using (TraceMonitor trace = new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        SetupControls();
        SizeAndPosizionWindow();
      }
    }

    /// <summary>
    /// Explicit interface implementation, reachable only through IDisposable. It removes every
    /// messenger registration of this window, then disposes and releases the mediator. A second
    /// call would throw, because _mediator is already null.
    /// </summary>
    void IDisposable.Dispose()
    {
      Messenger.Default.Unregister(this);
      _mediator.Dispose();
      _mediator = null;
    }
  }
}
