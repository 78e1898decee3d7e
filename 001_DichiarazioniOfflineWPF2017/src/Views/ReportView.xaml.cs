/*
 * Shows one of four kinds of declaration as a printable report, with a WinForms ReportViewer
 * hosted inside a WPF window. The constructor that takes data builds a ReportViewModel and passes
 * the data to AdjustDataEncoded. It then calls DisplayReport, which picks one Print method from
 * the REPORT_DEF value. Each Print method registers named data sources on
 * ReportViewer.LocalReport, selects an embedded RDLC definition and sets text parameters that the
 * view model formats; RefreshReport then renders the result. When the window loads, it is
 * stretched to the screen height, and the Word and Excel export entries of the viewer toolbar are
 * hidden each time that menu opens.
 */
using CommonUtils;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.ViewModels;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DichiarazioniOfflineWPF2017.Views
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : Window
    {
        /// <summary>
        /// Assigned only by the constructor that takes data; the parameterless constructor leaves
        /// it null, and the Print methods, which are reached only through that other constructor,
        /// depend on it for every Format call.
        /// </summary>
        private ReportViewModel _vm = null;

        public ReportView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so ReportViewer exists before
        /// DisplayReport uses it. AdjustDataEncoded runs before any data source or parameter is
        /// built, so the report and the Format calls both see the data as it is after that call.
        /// The bare throw hands any exception to the caller with its original stack.
        /// </summary>
        public ReportView(REPORT_DEF report, object data) : this()
        {
            try
            {
                _vm = new ReportViewModel();
                _vm.AdjustDataEncoded(data);
                DisplayReport(report, data);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Looks the ToolStrip up through ControlsUtils.FindControl on every access; nothing is
        /// cached, so each use repeats the search inside ReportViewer.
        /// </summary>
        private System.Windows.Forms.ToolStrip ToolStripRV
        {
            get { return ControlsUtils.FindControl<System.Windows.Forms.ToolStrip>(ReportViewer); }
        }

        #region functions

        /// <summary>
        /// A REPORT_DEF value with no case here adds no data source and no report definition, yet
        /// RefreshReport still runs. Any failure reaches the caller as a plain Exception that
        /// carries only the original message, with no inner exception or original type.
        /// </summary>
        private void DisplayReport(REPORT_DEF report, object data)
        {
            try
            {
                switch (report)
                {
                    case REPORT_DEF.ACC_AS_PS: PrintACC_AS_PS(data); break;
                    case REPORT_DEF.Accompagnamento: PrintACCOMPAGNAMENTO(data); break;
                    case REPORT_DEF.Frequenza: PrintFREQUENZA(data); break;
                    case REPORT_DEF.ICLAV: PrintICLAV(data); break;
                }

                // Must come last, because rendering reads the data sources, the embedded
                // definition and the parameters that the chosen Print method has just set.
                ReportViewer.RefreshReport();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds the data for the rptACC_AS_PS definition. Each ReportDataSource name has to match
        /// a dataset name in the RDLC, and every dataset gets a source, empty when its section does
        /// not apply. The declaration object itself goes into a one-element list, so the report
        /// reads it as a single-row dataset.
        /// </summary>
        private void PrintACC_AS_PS(object data)
        {
            try
            {
                //Lista di appoggio per generare il datasource degli oggetti base
                var tempList = new List<object>();
                tempList.Add(data);

                // If data is not an ACC_AS_PS, the cast yields null and the first member access
                // below throws. The catch then rewraps that exception.
                ACC_AS_PS dicProtocollo = data as ACC_AS_PS;

                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsDichiarazione", tempList));

                //Datasource Soggiorni all'estero
                var tempSoggiorniAP = new ObservableCollection<SoggiornoEstero>();
                // A collection is created up front so that each of the two stay sources exists
                // even when its section is skipped. The ...AP source is filled from
                // SoggiorniAnnoPrecedente and the ...AC source from SoggiorniAnnoCorrente, but
                // only when IsSoggiornoItalia is false; otherwise the empty collection is bound.
                var tempSoggiorniAC = new ObservableCollection<SoggiornoEstero>();
                if (!dicProtocollo.SoggiorniAnnoPrecedente.IsSoggiornoItalia)
                    tempSoggiorniAP = dicProtocollo.SoggiorniAnnoPrecedente.SoggiorniEstero;
                if (!dicProtocollo.SoggiorniAnnoCorrente.IsSoggiornoItalia)
                    tempSoggiorniAC = dicProtocollo.SoggiorniAnnoCorrente.SoggiorniEstero;
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsSoggiorniEsteroAP", tempSoggiorniAP));
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsSoggiorniEsteroAC", tempSoggiorniAC));

                //Datasource Ricovero
                var tempRicoveroSSNAP = new ObservableCollection<RicoveroACCASPS>();
                var tempRicoveroPropAP = new ObservableCollection<RicoveroACCASPS>();
                // Same gating for hospital stays. Each of the four lists is bound only when its
                // Has... flag is set, so an entry list with its flag off still prints as empty.
                // The ...AP pair comes from DatiRicoveroAnnoPrecedente and the ...AC pair from
                // DatiRicoveroAnnoInCorso.
                if (dicProtocollo.DatiRicoveroAnnoPrecedente.HasRicoveroCaricoSSN)
                    tempRicoveroSSNAP = dicProtocollo.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoSSN;
                if (dicProtocollo.DatiRicoveroAnnoPrecedente.HasRicoveroCaricoProprio)
                    tempRicoveroPropAP = dicProtocollo.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoProprio;
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsRicoveroCaricoSSN_AP", tempRicoveroSSNAP));
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsRicoveroCaricoProprio_AP", tempRicoveroPropAP));

                var tempRicoveroSSNAC = new ObservableCollection<RicoveroACCASPS>();
                var tempRicoveroPropAC = new ObservableCollection<RicoveroACCASPS>();
                if (dicProtocollo.DatiRicoveroAnnoInCorso.HasRicoveroCaricoSSN)
                    tempRicoveroSSNAC = dicProtocollo.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoSSN;
                if (dicProtocollo.DatiRicoveroAnnoInCorso.HasRicoveroCaricoProprio)
                    tempRicoveroPropAC = dicProtocollo.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoProprio;
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsRicoveroCaricoSSN_AC", tempRicoveroSSNAC));
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsRicoveroCaricoProprio_AC", tempRicoveroPropAC));

                //Seleziono il report 
                ReportViewer.LocalReport.ReportEmbeddedResource = "DichiarazioniOfflineWPF2017.Report.RDLC.rptACC_AS_PS.rdlc";

                // ISACVISIBLE becomes false when IsSollecito is set, or when a death date exists
                // whose year is one less than AnnoEmissione. For example, with AnnoEmissione N, a
                // death in year N-1 hides the section, while a death in year N keeps it visible
                // unless IsSollecito is set.
                var isAC_visible = true;
                if ((dicProtocollo.DataDecesso.HasValue
                   && dicProtocollo.DataDecesso.Value.Year == dicProtocollo.Stringa.AnnoEmissione - 1)
                   || dicProtocollo.Stringa.IsSollecito)
                    isAC_visible = false;

                //Sezioni stampate
                var paramsReport = new List<ReportParameter>();
                var rlParam = new ReportParameter("RL", _vm.FormatRL(data));
                paramsReport.Add(rlParam);

                var titolareParam = new ReportParameter("TITOLARE", _vm.FormatTitolare(data));
                paramsReport.Add(titolareParam);

                var legittimatoParam = new ReportParameter("LEGITTIMATO", _vm.FormatLegittimato(data));
                paramsReport.Add(legittimatoParam);

                // The flag is sent as the text from bool.ToString, "True" or "False", because
                // ReportParameter values are strings.
                var isACVisibleParam = new ReportParameter("ISACVISIBLE", isAC_visible.ToString());
                paramsReport.Add(isACVisibleParam);

                // Runs after ReportEmbeddedResource is assigned, because the parameter names RL,
                // TITOLARE, LEGITTIMATO and ISACVISIBLE have to exist in the definition that is
                // loaded.
                ReportViewer.LocalReport.SetParameters(paramsReport);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as PrintACC_AS_PS for the rptICRICAccompagnamento definition, with hospital
        /// periods in place of stays and hospital lists. It sends the same four parameters under
        /// the same visibility rule.
        /// </summary>
        private void PrintACCOMPAGNAMENTO(object data)
        {
            try
            {
                #region Dichiarazione

                //Lista di appoggio per generare il datasource degli oggetti base
                var tempDichiarazioneList = new List<object>();
                tempDichiarazioneList.Add(data);

                ICRIC_Accompagnamento dicAccompagnamento = data as ICRIC_Accompagnamento;

                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsDichiarazione", tempDichiarazioneList));

                #endregion Dichiarazione

                #region Periodi di Ricovero

                //Datasource Periodi di Ricovero
                var tempPeriodiRicoveroAP = new ObservableCollection<Periodo>();
                var tempPeriodiRicoveroAC = new ObservableCollection<Periodo>();

                // A year's Periodi are bound only when InPassatoGratuito is true for that year;
                // otherwise the report gets an empty collection for dsPeriodiRicoveroAP or
                // dsPeriodiRicoveroAC.
                if (dicAccompagnamento.RicoveroAnnoPrecedente.InPassatoGratuito)
                    tempPeriodiRicoveroAP = dicAccompagnamento.RicoveroAnnoPrecedente.Periodi;
                if (dicAccompagnamento.RicoveroAnnoCorrente.InPassatoGratuito)
                    tempPeriodiRicoveroAC = dicAccompagnamento.RicoveroAnnoCorrente.Periodi;

                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsPeriodiRicoveroAP", tempPeriodiRicoveroAP));
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsPeriodiRicoveroAC", tempPeriodiRicoveroAC));

                #endregion Periodi di Ricovero

                //Seleziono il report
                ReportViewer.LocalReport.ReportEmbeddedResource = "DichiarazioniOfflineWPF2017.Report.RDLC.rptICRICAccompagnamento.rdlc";

                //Paramtetri da mandare al report
                var paramsReport = new List<ReportParameter>();

                // Same rule as in PrintACC_AS_PS: IsSollecito, or a death in the year before
                // AnnoEmissione, sets ISACVISIBLE to "False".
                var isAC_visible = true;
                if ((dicAccompagnamento.DataDecesso.HasValue
                  && dicAccompagnamento.DataDecesso.Value.Year == dicAccompagnamento.Stringa.AnnoEmissione - 1)
                  || dicAccompagnamento.Stringa.IsSollecito)
                    isAC_visible = false;

                var rlParam = new ReportParameter("RL", _vm.FormatRL(data));
                paramsReport.Add(rlParam);

                var titolareParam = new ReportParameter("TITOLARE", _vm.FormatTitolare(data));
                paramsReport.Add(titolareParam);

                var legittimatoParam = new ReportParameter("LEGITTIMATO", _vm.FormatLegittimato(data));
                paramsReport.Add(legittimatoParam);

                var isACVisibleParam = new ReportParameter("ISACVISIBLE", isAC_visible.ToString());
                paramsReport.Add(isACVisibleParam);

                ReportViewer.LocalReport.SetParameters(paramsReport);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same data sources as PrintACCOMPAGNAMENTO, but for rptICRICFrequenza. It sends no
        /// LEGITTIMATO or ISACVISIBLE parameter, so no visibility rule is computed here, and it
        /// adds ALTROGENITORE instead.
        /// </summary>
        private void PrintFREQUENZA(object data)
        {
            try
            {
                #region Dichiarazione

                //Lista di appoggio per generare il datasource degli oggetti base
                var tempDichiarazioneList = new List<object>();
                tempDichiarazioneList.Add(data);

                ICRIC_Frequenza dicFrequenza = data as ICRIC_Frequenza;

                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsDichiarazione", tempDichiarazioneList));

                #endregion Dichiarazione

                #region Periodi di Ricovero

                //Datasource Periodi di Ricovero
                var tempPeriodiRicoveroAP = new ObservableCollection<Periodo>();
                var tempPeriodiRicoveroAC = new ObservableCollection<Periodo>();

                // Period lists follow the same InPassatoGratuito gating as in
                // PrintACCOMPAGNAMENTO.
                if (dicFrequenza.RicoveroAnnoPrecedente.InPassatoGratuito)
                    tempPeriodiRicoveroAP = dicFrequenza.RicoveroAnnoPrecedente.Periodi;
                if (dicFrequenza.RicoveroAnnoCorrente.InPassatoGratuito)
                    tempPeriodiRicoveroAC = dicFrequenza.RicoveroAnnoCorrente.Periodi;

                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsPeriodiRicoveroAP", tempPeriodiRicoveroAP));
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsPeriodiRicoveroAC", tempPeriodiRicoveroAC));

                #endregion Periodi di Ricovero

                //Seleziono il report
                ReportViewer.LocalReport.ReportEmbeddedResource = "DichiarazioniOfflineWPF2017.Report.RDLC.rptICRICFrequenza.rdlc";

                //Paramtetri da mandare al report
                var paramsReport = new List<ReportParameter>();

                var rlParam = new ReportParameter("RL", _vm.FormatRL(data));
                paramsReport.Add(rlParam);

                var titolareParam = new ReportParameter("TITOLARE", _vm.FormatTitolare(data));
                paramsReport.Add(titolareParam);

                // FormatAltroGenitore receives the typed dicFrequenza, while the other Format
                // calls receive the untyped data. A failed cast therefore reaches this call as
                // null, unless the member accesses above have already thrown.
                var altroGenitoreParam = new ReportParameter("ALTROGENITORE", _vm.FormatAltroGenitore(dicFrequenza));
                paramsReport.Add(altroGenitoreParam);

                ReportViewer.LocalReport.SetParameters(paramsReport);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds the rptICLAV data from two work-activity records. Each one holds a single
        /// PeriodiAttivitaLavorativa list that is split by TipoAttivita into separate sources:
        /// three from AttivitaLavPrecedente and six from AttivitaLavCorrente, together with
        /// dsDichiarazione.
        /// </summary>
        private void PrintICLAV(object data)
        {
            try
            {
                #region Dichiarazione

                //Lista di appoggio per generare il datasource degli oggetti base
                var tempDichiarazioneList = new List<object>();
                tempDichiarazioneList.Add(data);

                ICLAV dicINDLAV = data as ICLAV;

                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsDichiarazione", tempDichiarazioneList));

                #endregion Dichiarazione

                #region AL

                //ATTIVITA SVOLTE IN PASSATO - ANNO PRECEDENTE
                //DATI AUTONOMA
                List<PeriodoAttivitaLavorativaPrecedente> dsHaPrestatoAutonomaAP = new List<PeriodoAttivitaLavorativaPrecedente>();
                // The filter runs only when its flag is set. With the flag off, the source stays
                // empty even if the list holds periods of that type. With the flag on, only the
                // matching TipoAttivita entries are kept; for example, a list with two
                // HA_PRESTATO_AUTONOMA entries and one HA_PRESTATO_DIPENDENTE entry gives this
                // source two rows.
                if (dicINDLAV.AttivitaLavPrecedente.FlagHaPrestatoAutonoma)
                    dsHaPrestatoAutonomaAP = dicINDLAV.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.HA_PRESTATO_AUTONOMA).ToList();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsHaPrestatoAutonomaAP", dsHaPrestatoAutonomaAP));

                //DATI DIPENDENTE
                List<PeriodoAttivitaLavorativaPrecedente> dsHaPrestatoDipendenteAP = new List<PeriodoAttivitaLavorativaPrecedente>();
                if (dicINDLAV.AttivitaLavPrecedente.FlagHaPrestatoDipendente)
                    dsHaPrestatoDipendenteAP = dicINDLAV.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.HA_PRESTATO_DIPENDENTE).ToList();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsHaPrestatoDipendenteAP", dsHaPrestatoDipendenteAP));

                //DATI LEGGE 68
                List<PeriodoAttivitaLavorativaPrecedente> dsHaPrestatoLegge68AP = new List<PeriodoAttivitaLavorativaPrecedente>();
                if (dicINDLAV.AttivitaLavPrecedente.FlagLegge68)
                    dsHaPrestatoLegge68AP = dicINDLAV.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.HA_PRESTATO_LEGGE_68).ToList();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsHaPrestatoLegge68AP", dsHaPrestatoLegge68AP));

                //ATTIVITA SVOLTE IN PASSATO - ANNO CORRENTE
                //DATI AUTONOMA
                List<PeriodoAttivitaLavorativaCorrente> dsHaPrestatoAutonomaAC = new List<PeriodoAttivitaLavorativaCorrente>();
                // Same flag-plus-filter pattern on AttivitaLavCorrente. It uses the
                // TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE values, so these sources hold
                // PeriodoAttivitaLavorativaCorrente items.
                if (dicINDLAV.AttivitaLavCorrente.FlagHaPrestatoAutonoma)
                    dsHaPrestatoAutonomaAC = dicINDLAV.AttivitaLavCorrente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.HA_PRESTATO_AUTONOMA).ToList();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsHaPrestatoAutonomaAC", dsHaPrestatoAutonomaAC));

                //DATI DIPENDENTE
                List<PeriodoAttivitaLavorativaCorrente> dsHaPrestatoDipendenteAC = new List<PeriodoAttivitaLavorativaCorrente>();
                if (dicINDLAV.AttivitaLavCorrente.FlagHaPrestatoDipendente)
                    dsHaPrestatoDipendenteAC = dicINDLAV.AttivitaLavCorrente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.HA_PRESTATO_DIPENDENTE).ToList();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsHaPrestatoDipendenteAC", dsHaPrestatoDipendenteAC));

                //DATI LEGGE 68
                List<PeriodoAttivitaLavorativaCorrente> dsHaPrestatoLegge68AC = new List<PeriodoAttivitaLavorativaCorrente>();
                if (dicINDLAV.AttivitaLavCorrente.FlagLegge68)
                    dsHaPrestatoLegge68AC = dicINDLAV.AttivitaLavCorrente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.HA_PRESTATO_LEGGE_68).ToList();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsHaPrestatoLegge68AC", dsHaPrestatoLegge68AC));

                //ATTIVITA SVOLTE AL MOMENTO ATTUALE E CHE TERMINERANNO

                //Presta autonoma
                List<PeriodoAttivitaLavorativaCorrente> dsPrestaAutAC = new List<PeriodoAttivitaLavorativaCorrente>();
                // The last three sources use the same current-year list, gated by
                // FlagPrestaAutonoma, FlagPrestaDipendente and FlagOccupato, and filtered by
                // PRESTA_AUTONOMA, PRESTA_DIPENDENTE and OCCUPATO.
                if (dicINDLAV.AttivitaLavCorrente.FlagPrestaAutonoma)
                    dsPrestaAutAC = dicINDLAV.AttivitaLavCorrente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.PRESTA_AUTONOMA).ToList();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsPrestaAutAC", dsPrestaAutAC));

                //Presta dipendente
                List<PeriodoAttivitaLavorativaCorrente> dsPrestaDipAC = new List<PeriodoAttivitaLavorativaCorrente>();
                if (dicINDLAV.AttivitaLavCorrente.FlagPrestaDipendente)
                    dsPrestaDipAC = dicINDLAV.AttivitaLavCorrente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.PRESTA_DIPENDENTE).ToList();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsPrestaDipAC", dsPrestaDipAC));

                //Presta occupato
                List<PeriodoAttivitaLavorativaCorrente> dsOccupatoAC = new List<PeriodoAttivitaLavorativaCorrente>();
                if (dicINDLAV.AttivitaLavCorrente.FlagOccupato)
                    dsOccupatoAC = dicINDLAV.AttivitaLavCorrente.PeriodiAttivitaLavorativa.Where(x => x.TipoAttivita == ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.OCCUPATO).ToList();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsOccupatoAC", dsOccupatoAC));

                #endregion AL

                //Seleziono il report
                ReportViewer.LocalReport.ReportEmbeddedResource = "DichiarazioniOfflineWPF2017.Report.RDLC.rptICLAV.rdlc";

                // Same visibility rule as the other declarations, evaluated on dicINDLAV's
                // DataDecesso and Stringa.
                var isAC_visible = true;
                if ((dicINDLAV.DataDecesso.HasValue
                    && dicINDLAV.DataDecesso.Value.Year == dicINDLAV.Stringa.AnnoEmissione - 1)
                    || dicINDLAV.Stringa.IsSollecito)
                    isAC_visible = false;

                //Paramtetri da mandare al report
                var paramsReport = new List<ReportParameter>();

                var rlParam = new ReportParameter("RL", _vm.FormatRL(data));
                paramsReport.Add(rlParam);

                var titolareParam = new ReportParameter("TITOLARE", _vm.FormatTitolare(data));
                paramsReport.Add(titolareParam);

                var legittimatoParam = new ReportParameter("LEGITTIMATO", _vm.FormatLegittimato(data));
                paramsReport.Add(legittimatoParam);

                var isACVisibleParam = new ReportParameter("ISACVISIBLE", isAC_visible.ToString());
                paramsReport.Add(isACVisibleParam);

                ReportViewer.LocalReport.SetParameters(paramsReport);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        #endregion functions
        /// <summary>
        /// Works only when a control named "ReportToolBar" is found anywhere in the viewer, since
        /// the second argument searches all child levels. It then takes the "export" item from the
        /// ToolStrip that ToolStripRV returns.
        /// </summary>
        private void SetupRVToolBar()
        {
            System.Windows.Forms.Control[] reportToolBar = ReportViewer.Controls.Find("ReportToolBar", true);
            if (reportToolBar != null && reportToolBar.Length > 0)
            {
                System.Windows.Forms.ToolStripDropDownButton exportButton = ToolStripRV.Items["export"] as System.Windows.Forms.ToolStripDropDownButton;

                // The handler runs on every opening of the export menu rather than once, so any
                // entries the viewer adds or rebuilds are hidden again each time the list is
                // shown.
                exportButton.DropDownOpened += (s, ev) =>
                {
                    System.Windows.Forms.ToolStripDropDownButton exportSplitButton =
                        s as System.Windows.Forms.ToolStripDropDownButton;

                    if (exportSplitButton == null)
                        return;

                    foreach (System.Windows.Forms.ToolStripItem item in exportSplitButton.DropDownItems)
                    {
                        // Each drop-down item's Tag is expected to hold the RenderingExtension it
                        // exports with; the direct cast throws if it does not.
                        RenderingExtension rendExt = (RenderingExtension)item.Tag;

                        // Matching uses the upper-cased LocalizedName, so "Word" and "Excel" in
                        // any letter case are hidden. PDF and any other format keep their current
                        // visibility.
                        switch (rendExt.LocalizedName.ToUpper())
                        {
                            case "WORD":
                                item.Visible = false;
                                break;

                            case "EXCEL":
                                item.Visible = false;
                                break;

                            case "PDF": // is visible

                                break;

                            default:
                                break;
                        }
                    }
                };
            }
        }

        /// <summary>
        /// The window itself takes the full primary-screen height and is pinned to the top edge,
        /// while the WinForms host is 90 units shorter. For example, a 1080-unit screen gives a
        /// host height of 990.
        /// </summary>
        private void SizeAndPosizionWindow()
        {
            double heightScreen = SystemParameters.PrimaryScreenHeight;

            // - 60 è il valore dell'altezza della barra in basso all'utente
            // - 30 è una valore aggiuntivo per non far vedere la barra precedente
            var margineInferioreFinestra = 60;
            var paddingYFinestra = 30;

            double heightWF = heightScreen - margineInferioreFinestra - paddingYFinestra;

            WinFormHost.Height = heightWF;
            this.Height = heightScreen;
            this.Top = 0;
        }

        /// <summary>
        /// Sizing and the toolbar hook run here, after the constructor has already set up the
        /// report, so the viewer's controls exist when SetupRVToolBar searches them. The bottom bar
        /// is also told to hide its acquisitore element.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SizeAndPosizionWindow();
            SetupRVToolBar();

            ctlBottomBar.IsAcquisitoreVisible = false;
        }
    }
}
