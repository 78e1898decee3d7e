/*
 * Exercises the buyer and supplier records, the database upgrade and the declaration count
 * directly on the DAL. Each test runs on the temporary database inherited from DatabaseTemporaneo.
 */
using System;
using System.Linq;
using DichiarazioniOfflineWPF2017.Model;
using Xunit;

namespace DichiarazioniOfflineWPF2017.Tests
{
    public class DatiAnagraficiTests : DatabaseTemporaneo
    {
        [Fact]
        public void AcquisitoreInsert_DueVolte_RestaUnSoloAcquisitore()
        {
            // The first insert is not checked; the second must succeed, and reading back returns
            // the second buyer with its birth date.
            Dal.AcquisitoreInsert(new Acquisitore { CodiceFiscale = "RSSMRA80A01H501U", Nome = "MARIO", Cognome = "ROSSI", DataNascita = new DateTime(1980, 1, 1) });
            Assert.True(Dal.AcquisitoreInsert(new Acquisitore { CodiceFiscale = "VRDLGU75B02F205X", Nome = "LUIGI", Cognome = "VERDI", DataNascita = new DateTime(1975, 2, 2) }));
            Assert.True(Dal.AcquisitoreExist());
            Acquisitore letto = Dal.AcquisitoreGet();
            Assert.Equal("VRDLGU75B02F205X", letto.CodiceFiscale);
            Assert.Equal(new DateTime(1975, 2, 2), letto.DataNascita);
        }

        [Fact]
        public void AnagraficaFornitore_InseritoLettoAggiornato()
        {
            // A company supplier with nested address and contact filled, so the insert and
            // read-back cover the joined parts.
            AnagraficaFornitore fornitore = new AnagraficaFornitore { IdTipoFornitore = 2, IdTipoDomiciliazione = 1, IdTipoCFPIva = 2, CodFiscPIva = "01234567897", UtentePeriferico = "1", Denominazione = "CAF ROMA" };
            fornitore.Indirizzo.Via = "VIA ROMA 1";
            fornitore.Indirizzo.Cap = "00100";
            fornitore.Indirizzo.StatoPVComune.Provincia = "RM";
            fornitore.Indirizzo.StatoPVComune.Comune = "H501";
            fornitore.Contatto.Telefono = "061234567";
            fornitore.Contatto.Email = "caf@example.it";
            // A fresh database holds no supplier.
            Assert.False(Dal.AnagraficaFornitoreExist());
            Assert.True(Dal.AnagraficaFornitoreInsert(fornitore));

            AnagraficaFornitore letto = Dal.AnagraficaFornitoreGet();
            Assert.Equal("CAF ROMA", letto.Denominazione);
            Assert.Equal("VIA ROMA 1", letto.Indirizzo.Via);
            Assert.Equal("H501", letto.Indirizzo.StatoPVComune.Comune);
            Assert.Equal("caf@example.it", letto.Contatto.Email);

            letto.Denominazione = "CAF LAZIO";
            letto.Indirizzo.Cap = "00118";
            // The update writes the changed name and postal code; the phone, left unchanged, must
            // survive it.
            Assert.True(Dal.AnagraficaFornitoreUpdate(letto));
            AnagraficaFornitore aggiornato = Dal.AnagraficaFornitoreGet();
            Assert.Equal("CAF LAZIO", aggiornato.Denominazione);
            Assert.Equal("00118", aggiornato.Indirizzo.Cap);
            Assert.Equal("061234567", aggiornato.Contatto.Telefono);
        }

        [Fact]
        public void DbUpgrade_DueVolte_MaldiveUnaVoltaEQualifiche4a7()
        {
            // Running the upgrade twice must not add the MV state a second time.
            Dal.DbUpgrade();
            Dal.DbUpgrade();
            Assert.Single(Lookup.BaseLookupGet("Stati"), s => s.Codice == "MV");
            var qualifiche = Lookup.BaseLookupGet("TipoInQualitaDi");
            // Maps each description to its code, in order: Genitore affidatario 4, Tutore 5,
            // Amministratore di sostegno 6, Curatore 7.
            Assert.Equal(new[] { "4", "5", "6", "7" }, new[] { "Genitore affidatario", "Tutore", "Amministratore di sostegno", "Curatore" }
                .Select(d => qualifiche.Single(q => q.Descrizione == d).Codice));
        }

        [Fact]
        public void CountDichiarazioni_DatabaseVuoto_Zero()
        {
            // An empty database counts zero declarations rather than failing.
            Assert.Equal(0, Dal.CountDichiarazioni());
        }
    }
}
