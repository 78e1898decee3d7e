/*
 * Checks printing and tool support. The report view model formats the names of a declaration
 * written to and read back from the temporary database that the base class provides through Dal.
 * Each embedded RDLC report must declare exactly a given set of datasets. The logger must write
 * trace lines only while tracing is started, and keep writing to its file after the file has been
 * emptied.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Utils;
using DichiarazioniOfflineWPF2017.ViewModels;
using Xunit;

namespace DichiarazioniOfflineWPF2017.Tests
{
    public class StampaEStrumentiTests : DatabaseTemporaneo
    {
        [Fact]
        public void ReportViewModel_RappresentanteETitolareDaDichiarazioneRegistrata()
        {
            // Compila fills the holder data; the holder line expected below comes from it, not
            // from this test.
            ICRIC_Frequenza dich = DichiarazioniDalTests.Compila(new ICRIC_Frequenza(), "NRIPLA72A01H501L", 1, 1, 2, 0);
            dich.FlagPresRappLeg = true;
            dich.Anagrafica.RappresentanteLegale.IdTipoCfPIva = 1;
            dich.Anagrafica.RappresentanteLegale.CodiceFiscale = "BNCGNN70A01H501R";
            dich.Anagrafica.RappresentanteLegale.Cognome = "Bianchi";
            dich.Anagrafica.RappresentanteLegale.Nome = "Giovanni";
            dich.Anagrafica.RappresentanteLegale.DataNascita = new DateTime(1970, 1, 1);
            Dal.ICRIC_FrequenzaInsert(dich);
            // Single() holds only while the temporary database contains this one declaration; the
            // search uses empty criteria.
            ICRIC_Frequenza letta = Dal.ICRIC_FrequenzaGet(Dal.DichiarazioneRicerca(null, string.Empty, null).Single().Id, 2017);

            ReportViewModel vm = new ReportViewModel();
            // Expected format: surname and name upper-cased, then fiscal code, then birth date as
            // dd/MM/yyyy.
            Assert.Equal("BIANCHI GIOVANNI - C.F. BNCGNN70A01H501R - nato/a il 01/01/1970", vm.FormatRL(letta));
            Assert.Equal("ROSSI MARIO - C.F. NRIPLA72A01H501L - nato/a il 01/01/1980", vm.FormatTitolare(letta));
        }

        [Theory]
        [InlineData("rptACC_AS_PS", "dsDichiarazione dsSoggiorniEsteroAP dsSoggiorniEsteroAC dsRicoveroCaricoSSN_AP dsRicoveroCaricoProprio_AP dsRicoveroCaricoSSN_AC dsRicoveroCaricoProprio_AC")]
        [InlineData("rptICRICAccompagnamento", "dsDichiarazione dsPeriodiRicoveroAP dsPeriodiRicoveroAC")]
        [InlineData("rptICRICFrequenza", "dsDichiarazione dsPeriodiRicoveroAP dsPeriodiRicoveroAC")]
        [InlineData("rptICLAV", "dsDichiarazione dsHaPrestatoAutonomaAP dsHaPrestatoDipendenteAP dsHaPrestatoLegge68AP dsHaPrestatoAutonomaAC dsHaPrestatoDipendenteAC dsHaPrestatoLegge68AC dsPrestaAutAC dsPrestaDipAC dsOccupatoAC")]
        public void DefinizioneReport_DataSetDiReportView(string report, string dataSets)
        {
            // The resource name is the namespace prefix plus the report name and ".rdlc". An
            // unknown name gives a null stream, and XDocument.Load then throws.
            using (Stream stream = typeof(ReportViewModel).Assembly.GetManifestResourceStream("DichiarazioniOfflineWPF2017.Report.RDLC." + report + ".rdlc"))
            {
                XDocument rdlc = XDocument.Load(stream);
                // RDLC elements sit in the root's default namespace, so DataSets is looked up with
                // that namespace; each child contributes its Name attribute.
                string[] nomi = rdlc.Root.Elements(rdlc.Root.Name.Namespace + "DataSets").Elements().Select(d => (string)d.Attribute("Name")).ToArray();
                // Both lists are sorted, so dataset order in the file does not matter, while
                // duplicates or a missing name fail.
                Assert.Equal(dataSets.Split(' ').OrderBy(x => x), nomi.OrderBy(x => x));
            }
        }

        [Fact]
        public void Logger_TracciaturaAttivaEDisattiva_PoiPuliziaDelLog()
        {
            string log = Path.Combine(FileUtils.GetAppDir(), "log.txt");
            // The trace flag is cleared again before any assertion runs.
            GlobalProperties.TraceInProgress = true;
            Logger.StartTrace();
            using (new TraceMonitor(MethodBase.GetCurrentMethod())) { }
            Logger.StopTrace();
            // This monitor runs after StopTrace.
            using (new TraceMonitor(MethodBase.GetCurrentMethod())) { }
            GlobalProperties.TraceInProgress = false;

            // Lines are filtered by this method's name, so entries left by other tests are
            // ignored.
            string[] righe = File.ReadAllLines(log).Where(r => r.Contains("Logger_TracciaturaAttivaEDisattiva")).ToArray();
            // Exactly two lines must name this method after both monitors have run.
            Assert.Equal(2, righe.Length);

            // Empties the log from outside the logger; the next entry must still reach the file.
            File.WriteAllText(log, string.Empty);
            Assert.Equal(0, new FileInfo(log).Length);
            Logger.LogError("dopo la pulizia", null);
            Assert.Contains("dopo la pulizia", File.ReadAllText(log));
        }
    }
}
