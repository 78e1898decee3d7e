/*
 * Checks the two registry validators. The buyer's fiscal code is tested against the surname and
 * birth date it was entered with. The supplier's VAT number must be '01234567897'-like digits: a
 * missing number or one with a letter is rejected.
 */
using System;
using System.Linq;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Validation;
using DichiarazioniOfflineWPF2017.ViewModels;
using Xunit;

namespace DichiarazioniOfflineWPF2017.Tests
{
    public class AnagraficheTests
    {
        /// <summary>
        /// Builds a buyer around one fixed fiscal code and returns the names of the fields the
        /// validator rejects, so each case differs only in surname or birth date.
        /// </summary>
        private static string[] ErroriAcquisitore(string cognome, DateTime nascita)
        {
            AcquisitoreViewModel vm = new AcquisitoreViewModel { Item = new Acquisitore { CodiceFiscale = "RSSMRA80A01H501U", Cognome = cognome, Nome = "MARIO", DataNascita = nascita } };
            return new AcquisitoreValidator(vm).Validate(null).Select(e => e.FieldName).ToArray();
        }

        [Fact]
        public void AcquisitoreValidator_CodiceFiscaleControllatoSuNomeEDataDiNascita()
        {
            Assert.Empty(ErroriAcquisitore("ROSSI", new DateTime(1980, 1, 1)));
            // Only the birth year changes from the passing case, and the sole error is on the
            // fiscal code, so the code is checked against the birth date.
            Assert.Equal(new[] { "Codice Fiscale" }, ErroriAcquisitore("ROSSI", new DateTime(1981, 1, 1)));
            // Contains is used rather than Equal because an empty surname may raise more than one
            // error.
            Assert.Contains("Cognome", ErroriAcquisitore("", new DateTime(1980, 1, 1)));
        }

        /// <summary>
        /// Returns error messages rather than field names, for a company supplier whose other
        /// required fields are filled so only the VAT number can fail.
        /// </summary>
        private static string[] ErroriFornitore(string partitaIva)
        {
            AnagraficaFornitore fornitore = new AnagraficaFornitore { IdTipoFornitore = 2, IdTipoCFPIva = 2, Denominazione = "CAF ROMA" };
            fornitore.Indirizzo.Cap = "00100";
            fornitore.Contatto.Telefono = "061234567";
            fornitore.Contatto.Email = "caf@example.it";
            AnagraficaFornitoreViewModel vm = new AnagraficaFornitoreViewModel { Item = fornitore };
            fornitore.CodFiscPIva = partitaIva;
            return new AnagraficaFornitoreValidator(vm).Validate(null).Select(e => e.ErrorMessage).ToArray();
        }

        [Fact]
        public void AnagraficaFornitoreValidator_PartitaIvaDiUndiciCifre()
        {
            Assert.Empty(ErroriFornitore("01234567897"));
            // A null number yields exactly one error, whatever its message.
            Assert.Single(ErroriFornitore(null));
            Assert.Equal(new[] { "Inserire una partita iva valida." }, ErroriFornitore("0123456789A"));
        }
    }
}
