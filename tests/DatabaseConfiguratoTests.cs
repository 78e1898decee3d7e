/*
 * Runs view model, validator, start-up and BL tests against a real database file opened the way
 * the app opens it. Each test class instance gets a fresh temp folder as working directory, the
 * database opened there and the app's stylesheet and schema files copied in; Dispose restores the
 * previous working directory. The tests decode a sample input string into a model and reject it
 * when its trailing part is altered. They also create and reopen a database in a new subfolder,
 * and save then update the single supplier record.
 */
using System;
using System.IO;
using System.Linq;
using DichiarazioniOfflineWPF2017.BL;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Validation;
using DichiarazioniOfflineWPF2017.ViewModels;
using Xunit;

namespace DichiarazioniOfflineWPF2017.Tests
{
    /// <summary>
    /// The app folder of the tests that reach the database the way the app does: through the BL,
    /// on the database of the config, in the working directory (a new temp folder here). They share
    /// the working directory and the BL, so they run one at a time.
    /// </summary>
    public abstract class CartellaApplicazione : IDisposable
    {
        /// <summary>
        /// A unique folder name per instance, so each instance starts without a database file.
        /// </summary>
        protected readonly string cartella = Path.Combine(Path.GetTempPath(), "app" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured at construction, before the working directory is switched, so Dispose can
        /// restore it.
        /// </summary>
        private readonly string corrente = Environment.CurrentDirectory;

        protected CartellaApplicazione()
        {
            Directory.CreateDirectory(cartella);
            Environment.CurrentDirectory = cartella;
            // Called after the switch so the database the BL opens lies in the new folder; the
            // last test checks that DichiarazioniOffline.sdf appears there.
            DichiarazioniBL.ApriDatabase();
            // The stylesheets and the schema, as they stand in the app folder.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.xs*", SearchOption.AllDirectories))
            {
                // Keeps the part of the path below the app base directory and appends it to the
                // temp folder, so subfolders keep their layout; the schema is later read from XSD
                // under the working directory.
                string destinazione = cartella + file.Substring(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/').Length);
                Directory.CreateDirectory(Path.GetDirectoryName(destinazione));
                File.Copy(file, destinazione);
            }
        }

        public void Dispose()
        {
            // Puts the working directory back so later test classes do not run inside this temp
            // folder.
            Environment.CurrentDirectory = corrente;
        }
    }

    /// <summary>
    /// Shares its collection with PacchettoTests, so xUnit runs these classes one after another and
    /// they never switch the process-wide working directory at the same time.
    /// </summary>
    [Collection("Cartella applicazione")]
    public class DatabaseConfiguratoTests : CartellaApplicazione
    {
        /// <summary>
        /// Sample input string used whole in one test and with its trailing part altered in the
        /// next.
        /// </summary>
        private const string StringaICLAV = "RSSMRA80A01H501U7120000000000B00";

        [Fact]
        public void StringaViewModel_StringaValida_DecodificataNellItem()
        {
            StringaViewModel vm = new StringaViewModel { Item = new Stringa { StringaValue = StringaICLAV, AnnoEmissione = 2017 } };
            // Executing the confirm command decodes the string into the item's code fields and
            // marks the edit complete.
            vm.ConfermaCommand.Execute(null);

            Assert.True(vm.IsEditComplete);
            Assert.Equal("RSSMRA80A01H501U", vm.Item.CodiceFiscale);
            Assert.Equal(2017, vm.Item.AnnoEmissione);
            Assert.Equal(1, vm.Item.IdTipoPensione);
            Assert.Equal((int)ModelEnum.TIPOLOGIA_MODELLI.ICLAV, vm.Item.IdTipoModello);
            Assert.Equal(0, vm.Item.IdTipoIndennita);
            Assert.False(vm.Item.IsSollecito);
        }

        [Fact]
        public void StringaValidator_ControcodiceErrato_Rifiutata()
        {
            // Replacing the trailing B00 with C00 must leave exactly one error, on the
            // CONTROCODICE field.
            StringaViewModel vm = new StringaViewModel { Item = new Stringa { StringaValue = StringaICLAV.Replace("B00", "C00"), AnnoEmissione = 2017 } };
            Assert.Equal("CONTROCODICE", Assert.Single(new StringaValidator(vm).Validate(null)).FieldName);
        }

        [Fact]
        public void Avvio_CartellaNuova_DatabaseCreatoEAggiornato_RiavvioConIDati()
        {
            string nuova = Path.Combine(cartella, "nuova");
            Directory.CreateDirectory(nuova);
            // Initializes a folder that has no database yet. Afterwards it holds no declarations,
            // but the lookups already include the MV state, so the upgrade has run.
            Avvio.Inizializza(nuova);
            DichiarazioniBL bl = new DichiarazioniBL();
            Assert.Equal(0, bl.CountDichiarazioni());
            Assert.Contains(new LookupBL().BaseLookupGet("Stati"), s => s.Codice == "MV");
            bl.ICLAVInsert(DichiarazioniDalTests.Compila(new ICLAV(), "RSSMRA80A01H501U", 2, 1, 0, 0));

            // A second initialization on the same folder keeps the stored declaration instead of
            // starting over.
            Avvio.Inizializza(nuova);
            Assert.Equal(1, new DichiarazioniBL().CountDichiarazioni());
            Assert.True(File.Exists(Path.Combine(nuova, "DichiarazioniOffline.sdf")));
        }

        [Fact]
        public void DichiarazioniBL_FornitoreSalvatoERiletto()
        {
            DichiarazioniBL bl = new DichiarazioniBL();
            // IsNew is set for the first save; the second save reuses the record read back with
            // only the surname changed.
            AnagraficaFornitore fornitore = new AnagraficaFornitore { IsNew = true, IdTipoFornitore = 1, IdTipoCFPIva = 1, CodFiscPIva = "RSSMRA80A01H501U", UtentePeriferico = "000", Cognome = "ROSSI" };
            Assert.True(bl.AnagraficaFornitoreSave(fornitore));
            AnagraficaFornitore letto = bl.AnagraficaFornitoreGet();
            Assert.Equal("RSSMRA80A01H501U", letto.CodFiscPIva);

            letto.Cognome = "BIANCHI";
            Assert.True(bl.AnagraficaFornitoreSave(letto));
            Assert.Equal("BIANCHI", bl.AnagraficaFornitoreGet().Cognome);
            Assert.True(File.Exists(Path.Combine(cartella, "DichiarazioniOffline.sdf")));
        }
    }
}
