/*
 * Runs the package validator over XML files in a private temporary folder: the constructor creates
 * it and Dispose deletes it with its contents. Pacchetto builds a minimal package with one
 * ACC_AS_PS declaration. Its string, phone, comune code and campaign year can be varied. The tests
 * check the outcome string the validator returns, the response report it writes, and the
 * subfolders of Controllo where input files and transmission files end up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValidazioneDichRespInvCiv2017;
using Xunit;

namespace DichiarazioniOfflineWPF2017.Tests
{
    public class ValidatoreDichiarazioniTests : IDisposable
    {
        /// <summary>
        /// "N" formatting gives the GUID as 32 hex digits without hyphens, so each instance gets
        /// its own folder name.
        /// </summary>
        private readonly string cartella = Path.Combine(Path.GetTempPath(), "val" + Guid.NewGuid().ToString("N"));

        public ValidatoreDichiarazioniTests() { Directory.CreateDirectory(cartella); }

        public void Dispose() { Directory.Delete(cartella, true); }

        /// <summary>
        /// With its defaults the package passes validation, as the OK.xml case shows; each
        /// parameter breaks one part.
        /// </summary>
        public static string Pacchetto(string stringa = "RSSMRA80A01H501U1114000000000A00", string telefono = "06 1234567", string comune = "H501", int anno = 2017)
        {
            return "<Pacchetto AnnoCampagna=\"" + anno + "\" TipoCampagna=\"1\" Procedura=\"Dichiarazioni2.0\" Versione=\"1.0\">" +
                "<Fornitore><CodFiscPIva>01234567890</CodFiscPIva><Denominazione>CAF</Denominazione></Fornitore>" +
                "<Dichiarazione Modello=\"ACC_AS_PS\"><Stringa>" + stringa + "</Stringa><CodiceFiscale>RSSMRA80A01H501U</CodiceFiscale>" +
                "<Cognome>ROSSI</Cognome><Nome>MARIO</Nome><DataPresentazione>2017-03-01</DataPresentazione>" +
                "<Residenza><Via>VIA ROMA 1</Via><Cap>00100</Cap><Provincia>RM</Provincia><Comune>" + comune + "</Comune></Residenza>" +
                "<Telefono>" + telefono + "</Telefono></Dichiarazione></Pacchetto>";
        }

        /// <summary>
        /// Every call writes P1.xml, overwriting the last one, and returns the text of the response
        /// file the validator names.
        /// </summary>
        private string Valida(string xml, out string esito)
        {
            File.WriteAllText(Path.Combine(cartella, "P1.xml"), xml);
            ValidatoreDichiarazioni validatore = new ValidatoreDichiarazioni(cartella);
            esito = validatore.ValidaSingoloFile(Path.Combine(cartella, "P1.xml"));
            return File.ReadAllText(validatore.ResponseFileName);
        }

        [Fact]
        public void ValidaSingoloFile_PacchettoValido_GeneraIlFileDiTrasmissione()
        {
            // A comune outside the main cities (Pavia) is in the list of comuni.
            string report = Valida(Pacchetto().Replace("<Provincia>RM</Provincia><Comune>H501", "<Provincia>PV</Provincia><Comune>G388"), out string esito);
            Assert.Equal("Valido", esito);
            Assert.Contains("Esito Corretto", report);
            // The transmission file takes the input's name with the M6C extension.
            Assert.True(File.Exists(Path.Combine(cartella, "Controllo", "Trasm", "P1.M6C")));
        }

        [Fact]
        public void ValidaSingoloFile_PatternViolato_ErroriBloccantiConCodice()
        {
            // A pattern error followed by a missing element: both reach the report's error list.
            string report = Valida(Pacchetto(stringa: "corta").Replace("<CodiceFiscale>RSSMRA80A01H501U</CodiceFiscale>", ""), out string esito);
            Assert.Equal("ErroriBloccanti", esito);
            Assert.Contains("NON E' FORMALMENTE CORRETTO", report);
            // The notifications are read from static Utility state; each value is cast to
            // List<string> and flattened into one text.
            string notifiche = string.Join("\n", Utility.ListaNotificheValidazione.Values.Cast<List<string>>().SelectMany(l => l));
            Assert.Contains("E03 | Stringa non valida", notifiche);
            Assert.Contains("CodiceFiscale", notifiche);
        }

        [Fact]
        public void ValidaSingoloFile_FacetConCodiceW_ErroriNonBloccanti()
        {
            // A phone of "abc" breaks only a facet that yields a non-blocking outcome.
            Valida(Pacchetto(telefono: "abc"), out string esito);
            Assert.Equal("ErroriNonBloccanti", esito);
        }

        [Fact]
        public void ValidaSingoloFile_ComuneSconosciuto_ErroreSemantico()
        {
            // Z999 is a comune code not in the list, reported with code S02.
            string report = Valida(Pacchetto(comune: "Z999"), out string esito);
            Assert.Equal("ErroriBloccanti", esito);
            Assert.Contains("S02 |", report);
        }

        [Fact]
        public void Valida_Cartella_SpostaOgniFileNellaSuaCartella()
        {
            File.WriteAllText(Path.Combine(cartella, "OK.xml"), Pacchetto());
            // Campaign year 2015 makes KO.xml fail with code S01.
            File.WriteAllText(Path.Combine(cartella, "KO.xml"), Pacchetto(anno: 2015));
            // KW.xml also uses 2015 and swaps province RM for MI.
            File.WriteAllText(Path.Combine(cartella, "KW.xml"), Pacchetto(anno: 2015).Replace("<Provincia>RM", "<Provincia>MI"));
            new ValidatoreDichiarazioni(cartella).Valida();
            // A failing file is moved into ElabConErrori and is gone from the input folder; a
            // passing one goes to Elab with its M6C in Trasm.
            Assert.True(File.Exists(Path.Combine(cartella, "Controllo", "ElabConErrori", "KW.xml")));
            Assert.False(File.Exists(Path.Combine(cartella, "KW.xml")));
            Assert.True(File.Exists(Path.Combine(cartella, "Controllo", "Elab", "OK.xml")));
            Assert.True(File.Exists(Path.Combine(cartella, "Controllo", "Trasm", "OK.M6C")));
            Assert.True(File.Exists(Path.Combine(cartella, "Controllo", "ElabConErrori", "KO.xml")));
            Assert.Contains("S01 |", File.ReadAllText(Path.Combine(cartella, "Controllo", "Esito", "KO.txt")));
        }

        [Fact]
        public void FileBloccati_NessunaEccezioneENessunEsitoCorretto()
        {
            string xml = Path.Combine(cartella, "P1.xml");
            File.WriteAllText(xml, Pacchetto());
            // FileShare.None keeps the input locked while Valida runs; the test requires no
            // exception and the file left in place.
            using (File.Open(xml, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                new ValidatoreDichiarazioni(cartella).Valida();
            Assert.True(File.Exists(xml));

            // A package of the same name still open elsewhere: no package, no success.
            Directory.CreateDirectory(Path.Combine(cartella, "Controllo", "Trasm"));
            string esito;
            // Locking P1.M6C stops the transmission file from being written, so the outcome
            // becomes ErroriBloccanti instead of a success.
            using (File.Open(Path.Combine(cartella, "Controllo", "Trasm", "P1.M6C"), FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                Assert.DoesNotContain("Esito Corretto", Valida(Pacchetto(), out esito));
            Assert.Equal("ErroriBloccanti", esito);
        }

        [Fact]
        public void ValidaXMLStream_ErroreDiAttributo_PoiPacchettoValido()
        {
            // The parameterless constructor checks XML from a string. The same instance rejects
            // TipoCampagna 3 and then accepts the unchanged package.
            ValidatoreDichiarazioni validatore = new ValidatoreDichiarazioni();
            Assert.False(validatore.ValidaXMLStream(Pacchetto().Replace("TipoCampagna=\"1\"", "TipoCampagna=\"3\"")));
            Assert.True(validatore.ValidaXMLStream(Pacchetto()));
        }
    }
}
