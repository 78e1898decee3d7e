/*
 * Writes each declaration model through the DAL into a temporary database and reads it back,
 * checking that the shared parts and each model's own sections survive the round trip. Compila
 * fills what all models share and is reused by the other test classes. Further tests cover
 * deletion across the related tables, search filters, the package cycle and the cancellation flag.
 * Reads rely on UltimoId, which takes the highest Id among all stored declarations, so it must
 * follow the insert it is meant to find.
 */
using System;
using System.Data.SqlServerCe;
using System.Linq;
using Dapper;
using DichiarazioniOfflineWPF2017.Model;
using Xunit;

namespace DichiarazioniOfflineWPF2017.Tests
{
    public class DichiarazioniDalTests : DatabaseTemporaneo
    {
        /// <summary>
        /// Fixed so VerificaBase can compare the stored submission date exactly.
        /// </summary>
        private static readonly DateTime Presentazione = new DateTime(2017, 3, 1);

        /// <summary>
        /// Fills the parts every model shares: stringa, holder with residence, presenter, contact.
        /// </summary>
        public static T Compila<T>(T dich, string cf, int modello, int pensione, int indennita, int tipoAS) where T : BaseDichiarazione
        {
            // The input string is assembled from the arguments: cf, then 1, pensione, modello,
            // indennita and tipoAS, then a fixed tail. For example, Compila(x, cf, 2, 1, 0, 0)
            // gives cf + "11200" + "00000000A00", and the same codes are also set on the Stringa
            // fields.
            dich.Stringa = new Stringa { StringaValue = cf + "1" + pensione + modello + indennita + tipoAS + "00000000A00", CodiceFiscale = cf, AnnoEmissione = 2017, IdTipoPensione = pensione, IdTipoModello = modello, IdTipoIndennita = indennita, IdTipoAS = tipoAS };
            dich.EstremiPensione.Categoria = "INVCIV";
            dich.DataPresentazione = Presentazione;
            // The same buyer goes on every declaration; VerificaBase checks its surname.
            dich.Acquisitore = new Acquisitore { CodiceFiscale = "VRDLGU75B02F205X", Nome = "LUIGI", Cognome = "VERDI", DataNascita = new DateTime(1975, 2, 2) };
            // The holder and its residence are filled in place on the declaration's anagrafica
            // rather than replaced.
            Titolare titolare = dich.Anagrafica.Titolare;
            titolare.CodiceFiscale = cf;
            titolare.Cognome = "ROSSI";
            titolare.Nome = "MARIO";
            titolare.DataNascita = new DateTime(1980, 1, 1);
            titolare.Residenza.Via = "VIA ROMA 1";
            titolare.Residenza.Cap = "00100";
            titolare.Residenza.StatoPVComune.CodiceStato = "I";
            titolare.Residenza.StatoPVComune.Provincia = "RM";
            titolare.Residenza.StatoPVComune.Comune = "H501";
            // The presenter is given the holder's own fiscal code, which VerificaBase expects
            // back.
            dich.Presentatore.IdTipoSoggetto = 1;
            dich.Presentatore.CodiceFiscale = cf;
            dich.Contatto.Telefono = "061234567";
            return dich;
        }

        /// <summary>
        /// Days 1 to 20 of the given month in 2016; for example, Periodo(6) starts on 1 June 2016.
        /// </summary>
        private static Periodo Periodo(int mese) { return new Periodo { Dal = new DateTime(2016, mese, 1), Al = new DateTime(2016, mese, 20) }; }

        /// <summary>
        /// Asserts the values Compila sets, so it fits only declarations built by Compila with the
        /// same cf.
        /// </summary>
        private void VerificaBase(BaseDichiarazione letta, string cf)
        {
            Assert.Equal(cf, letta.Anagrafica.Titolare.CodiceFiscale);
            Assert.Equal(cf, letta.Stringa.CodiceFiscale);
            Assert.Equal("ROSSI", letta.Anagrafica.Titolare.Cognome);
            // With a legal representative the holder's residence is not stored.
            Assert.Equal(letta.FlagPresRappLeg ? null : "H501", letta.Anagrafica.Titolare.Residenza.StatoPVComune.Comune);
            Assert.Equal(Presentazione, letta.DataPresentazione);
            Assert.Equal("VERDI", letta.Acquisitore.Cognome);
            Assert.Equal("061234567", letta.Contatto.Telefono);
            Assert.Equal(cf, letta.Presentatore.CodiceFiscale);
        }

        /// <summary>
        /// Null model, empty code and null year act as no filter here; Max throws if no declaration
        /// is stored.
        /// </summary>
        private int UltimoId() { return Dal.DichiarazioneRicerca(null, string.Empty, null).Max(r => r.Id); }

        /// <summary>
        /// Builds an ICRIC_Frequenza with codes 1, 1, 2, 0 and a legal representative in role 4
        /// with residence and ID document. It also adds a custody decree, the other parent, a
        /// school and one stay the year before. These are the rows the delete test then expects
        /// gone.
        /// </summary>
        private ICRIC_Frequenza Frequenza(string cf)
        {
            ICRIC_Frequenza dich = Compila(new ICRIC_Frequenza(), cf, 1, 1, 2, 0);
            dich.FlagPresRappLeg = true;
            RappresentanteLegale rl = dich.Anagrafica.RappresentanteLegale;
            rl.IdTipoCfPIva = 1;
            rl.CodiceFiscale = "BNCGNN70A01H501Z";
            rl.Cognome = "BIANCHI";
            rl.IdInQualitaDi = 4;
            rl.FlagPresDatiResidenza = true;
            rl.IndirizzoResidenza.Via = "VIA MILANO 2";
            rl.IndirizzoResidenza.StatoPVComune.CodiceStato = "I";
            rl.DocumentoRiconoscimento.Numero = "AB123";
            dich.DecretoAffidamento.Numero = "D1";
            dich.DecretoAffidamento.Decorrenza = Periodo(1);
            dich.FlagDatiAltroGenitore = true;
            dich.AltroGenitoreRL.CodiceFiscale = "NRIPLA72A01H501Q";
            dich.AltroGenitoreRL.IndirizzoResidenza.Via = "VIA NAPOLI 3";
            dich.AltroGenitoreRL.Contatto.Email = "altro@example.it";
            dich.AltroGenitoreRL.DocumentoRiconoscimento.Numero = "CD456";
            dich.FlagEtaCompresa5_6_15_16 = true;
            dich.IdTipoCambioIstituto = 1;
            dich.Istituto.Denominazione = "ISTITUTO COMPRENSIVO";
            dich.Istituto.Contatto.Telefono = "069876543";
            dich.RicoveroAnnoPrecedente.InPassatoGratuito = true;
            dich.RicoveroAnnoPrecedente.Periodi.Add(Periodo(2));
            return dich;
        }

        [Fact]
        public void ICLAV_InseritaELetta_ConAttivitaDeiDueAnni()
        {
            // A supplier is stored first because the ICLAV read back carries it, checked below by
            // its address.
            AnagraficaFornitore fornitore = new AnagraficaFornitore { IdTipoFornitore = 2, IdTipoDomiciliazione = 1, IdTipoCFPIva = 2 };
            fornitore.Indirizzo.Via = "VIA ROMA 1";
            fornitore.Indirizzo.Cap = "00100";
            Assert.True(Dal.AnagraficaFornitoreInsert(fornitore));
            ICLAV dich = Compila(new ICLAV(), "RSSMRA80A01H501U", 2, 1, 0, 0);
            dich.AttivitaLavCorrente.FlagHaPrestatoDipendente = true;
            dich.AttivitaLavCorrente.PeriodiAttivitaLavorativa.Add(new PeriodoAttivitaLavorativaCorrente { TipoAttivita = ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.HA_SVOLTO_ATTIVITA_DIPENDENTE, Importo = 1234.5m, Dal = new DateTime(2017, 1, 1), Al = new DateTime(2017, 2, 1) });
            dich.AttivitaLavPrecedente.FlagLegge68 = true;
            // A previous-year period needs only a start date here.
            dich.AttivitaLavPrecedente.PeriodiAttivitaLavorativa.Add(new PeriodoAttivitaLavorativaPrecedente { TipoAttivita = ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.LEGGE68, Importo = 10m, Dal = new DateTime(2016, 1, 1) });
            Assert.True(Dal.ICLAVInsert(dich));

            // Read back with the newest Id and the year 2017 used in Compila.
            ICLAV letta = Dal.ICLAV_Get(UltimoId(), 2017);
            VerificaBase(letta, "RSSMRA80A01H501U");
            Assert.Equal("VIA ROMA 1", letta.AnagraficaFornitore.Indirizzo.Via);
            Assert.Equal("00100", letta.AnagraficaFornitore.Indirizzo.Cap);
            PeriodoAttivitaLavorativaCorrente corrente = Assert.Single(letta.AttivitaLavCorrente.PeriodiAttivitaLavorativa);
            // Written as HA_SVOLTO_ATTIVITA_DIPENDENTE, the period is expected back as
            // ATTIVITA_LAV_DIPENDENTE; the previous-year LEGGE68 period likewise comes back as
            // ATTIVITA_LAV_LEGGE68.
            Assert.Equal(ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVITA_LAV_DIPENDENTE, corrente.TipoAttivita);
            Assert.Equal(1234.5m, corrente.Importo);
            Assert.True(letta.AttivitaLavPrecedente.FlagLegge68);
            Assert.Equal(ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.ATTIVITA_LAV_LEGGE68, Assert.Single(letta.AttivitaLavPrecedente.PeriodiAttivitaLavorativa).TipoAttivita);
        }

        [Fact]
        public void ACC_AS_PS_InseritaELetta_ConSoggiorniERicoveriDeiDueAnni()
        {
            // Codes modello 4, pensione 3, indennita 0, tipoAS 2 give the input string cf +
            // "13402" + the fixed tail.
            ACC_AS_PS dich = Compila(new ACC_AS_PS(), "RSSMRA80A01H501U", 4, 3, 0, 2);
            // The previous year has a stay abroad in FR. The current year gets an Italian address,
            // but its IsSoggiornoItalia is left as constructed and is expected true on reading.
            dich.SoggiorniAnnoPrecedente.IsSoggiornoItalia = false;
            dich.SoggiorniAnnoCorrente.SoggiornoItalia = new Indirizzo { Via = "VIA TORINO 4" };
            dich.SoggiorniAnnoPrecedente.SoggiorniEstero.Add(new SoggiornoEstero { Indirizzo = new Indirizzo { Via = "RUE DE PARIS" }, Periodo = Periodo(5) });
            dich.SoggiorniAnnoPrecedente.SoggiorniEstero[0].Indirizzo.StatoPVComune.CodiceStato = "FR";
            RicoveriACCASPSAnnoInCorso inCorso = dich.DatiRicoveroAnnoInCorso;
            inCorso.HasRicoveroCaricoSSN = true;
            // The constructor argument sets the stay's type: SSN here, PROPRIO for the
            // previous-year stay.
            inCorso.DatiRicoveriCaricoSSN.Add(new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.SSN) { Istituto = "OSPEDALE A", DataInizio = new DateTime(2017, 1, 5), DataFine = new DateTime(2017, 1, 9) });
            inCorso.HasRicoveroCorrenteCaricoProrprio = true;
            // The current own-charge stay is a single object, not a list, and has no end date.
            inCorso.DatiRicoveroCorrenteCaricoProprio = new RicoveroACCASPS { Istituto = "CLINICA B", DataInizio = new DateTime(2017, 2, 1), Importo = 50m };
            dich.DatiRicoveroAnnoPrecedente.HasRicoveroCaricoProprio = true;
            dich.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoProprio.Add(new RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.PROPRIO) { Istituto = "CLINICA C", Importo = 70m });
            Assert.True(Dal.ACC_AS_PS_Insert(dich));

            ACC_AS_PS letta = Dal.ACC_AS_PS_Get(UltimoId(), 2017);
            VerificaBase(letta, "RSSMRA80A01H501U");
            Assert.True(letta.SoggiorniAnnoCorrente.IsSoggiornoItalia);
            Assert.False(letta.SoggiorniAnnoPrecedente.IsSoggiornoItalia);
            Assert.Equal("VIA TORINO 4", letta.SoggiorniAnnoCorrente.SoggiornoItalia.Via);
            Assert.Equal("FR", Assert.Single(letta.SoggiorniAnnoPrecedente.SoggiorniEstero).Indirizzo.StatoPVComune.CodiceStato);
            Assert.Equal("OSPEDALE A", Assert.Single(letta.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoSSN).Istituto);
            Assert.Equal("CLINICA B", letta.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoProprio.Istituto);
            Assert.Equal(70m, Assert.Single(letta.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoProprio).Importo);
        }

        [Fact]
        public void ICRIC_Accompagnamento_InseritaELetta_ConRicoveri()
        {
            // Codes modello 1, indennita 1 select the accompaniment model.
            ICRIC_Accompagnamento dich = Compila(new ICRIC_Accompagnamento(), "RSSMRA80A01H501U", 1, 1, 1, 0);
            dich.RicoveroAnnoCorrente.InPassatoGratuito = true;
            dich.RicoveroAnnoCorrente.Periodi.Add(Periodo(3));
            // Two current-year periods, March then June; reading them back by index checks their
            // order is kept.
            dich.RicoveroAnnoCorrente.Periodi.Add(Periodo(6));
            Assert.True(Dal.ICRIC_AccompagnamentoInsert(dich));

            ICRIC_Accompagnamento letta = Dal.ICRIC_AccompagnamentoGet(UltimoId(), 2017);
            VerificaBase(letta, "RSSMRA80A01H501U");
            Assert.True(letta.RicoveroAnnoCorrente.InPassatoGratuito);
            Assert.Equal(new DateTime(2016, 6, 1), letta.RicoveroAnnoCorrente.Periodi[1].Dal);
            // The untouched previous-year stays must come back as an empty list, since
            // Assert.Empty fails on null.
            Assert.Empty(letta.RicoveroAnnoPrecedente.Periodi);

            // With the certificate handed in no stays are stored, and reading still works.
            ICRIC_Accompagnamento certificato = Compila(new ICRIC_Accompagnamento { IsConsegnatoCert = true }, "VRDLGU75B02F205X", 1, 1, 1, 0);
            Assert.True(Dal.ICRIC_AccompagnamentoInsert(certificato));
            // UltimoId now finds this second declaration, as it was inserted last.
            Assert.True(Dal.ICRIC_AccompagnamentoGet(UltimoId(), 2017).IsConsegnatoCert);
        }

        [Fact]
        public void ICRIC_Frequenza_InseritaELetta_ConAltroGenitoreDocumentiDecretoIstituto()
        {
            // UltimoId picks this declaration because it is the only one stored.
            Assert.True(Dal.ICRIC_FrequenzaInsert(Frequenza("RSSMRA80A01H501U")));

            ICRIC_Frequenza letta = Dal.ICRIC_FrequenzaGet(UltimoId(), 2017);
            VerificaBase(letta, "RSSMRA80A01H501U");
            RappresentanteLegale rl = letta.Anagrafica.RappresentanteLegale;
            Assert.Equal("BIANCHI", rl.Cognome);
            // The role code and the representative's nested address and document must all come
            // back.
            Assert.Equal(4, rl.IdInQualitaDi);
            Assert.Equal("VIA MILANO 2", rl.IndirizzoResidenza.Via);
            Assert.Equal("AB123", rl.DocumentoRiconoscimento.Numero);
            Assert.Equal("NRIPLA72A01H501Q", letta.AltroGenitoreRL.CodiceFiscale);
            Assert.Equal("VIA NAPOLI 3", letta.AltroGenitoreRL.IndirizzoResidenza.Via);
            Assert.Equal("altro@example.it", letta.AltroGenitoreRL.Contatto.Email);
            Assert.Equal("CD456", letta.AltroGenitoreRL.DocumentoRiconoscimento.Numero);
            Assert.Equal("D1", letta.DecretoAffidamento.Numero);
            Assert.Equal(new DateTime(2016, 1, 1), letta.DecretoAffidamento.Decorrenza.Dal);
            Assert.Equal("ISTITUTO COMPRENSIVO", letta.Istituto.Denominazione);
            Assert.Equal("069876543", letta.Istituto.Contatto.Telefono);
            Assert.Single(letta.RicoveroAnnoPrecedente.Periodi);

            // A guardian (role 3) also has the custody decree stored.
            ICRIC_Frequenza tutore = Frequenza("VRDLGU75B02F205X");
            // Same data but role 3; the decree number must still be stored and read back.
            tutore.Anagrafica.RappresentanteLegale.IdInQualitaDi = 3;
            Assert.True(Dal.ICRIC_FrequenzaInsert(tutore));
            Assert.Equal("D1", Dal.ICRIC_FrequenzaGet(UltimoId(), 2017).DecretoAffidamento.Numero);
        }

        [Fact]
        public void DeleteDichiarazione_NonLasciaRighe()
        {
            // The insert result is not checked; deleting the declaration read back must succeed.
            Dal.ICRIC_FrequenzaInsert(Frequenza("RSSMRA80A01H501U"));
            Assert.True(Dal.DeleteDichiarazione(Dal.ICRIC_FrequenzaGet(UltimoId(), 2017)));

            // A separate connection counts rows table by table with Dapper, outside the DAL.
            using (SqlCeConnection connection = new SqlCeConnection(ConnectionString))
            {
                connection.Open();
                foreach (string tabella in new[] { "Dichiarazione", "ICRIC_Frequenza", "Titolare", "Presentatore", "RappresentanteLegale", "Contatto", "AltroGenitore", "DocumentoRiconoscimento", "Istituto", "DecretoAffidamento", "Ricovero", "PeriodoRicovero" })
                    Assert.True(connection.Query<int>("SELECT COUNT(*) FROM [" + tabella + "]").Single() == 0, tabella);
            }
        }

        [Fact]
        public void DichiarazioneRicerca_PerModelloCodiceFiscaleEAnno_TrovaSoloLaSua()
        {
            // Two ICLAV declarations for different fiscal codes, plus one accompaniment sharing
            // the first code.
            Dal.ICLAVInsert(Compila(new ICLAV(), "RSSMRA80A01H501U", 2, 1, 0, 0));
            Dal.ICLAVInsert(Compila(new ICLAV(), "VRDLGU75B02F205X", 2, 1, 0, 0));
            Dal.ICRIC_AccompagnamentoInsert(Compila(new ICRIC_Accompagnamento(), "RSSMRA80A01H501U", 1, 1, 1, 0));

            // Model 2, code and year 2017 narrow the three declarations to one, the ICLAV of
            // ROSSI.
            RicercaDichiarazioneResult trovata = Assert.Single(Dal.DichiarazioneRicerca(2, "RSSMRA80A01H501U", 2017));
            Assert.Equal(2, trovata.IdTipoModello);
            Assert.Equal("ROSSI", trovata.Cognome);
            Assert.Empty(Dal.DichiarazioneRicerca(2, "RSSMRA80A01H501U", 2016));
            // With model and year null only the code filter remains, matching the ICLAV and the
            // accompaniment of that code.
            Assert.Equal(2, Dal.DichiarazioneRicerca(null, "RSSMRA80A01H501U", null).Count);
            // Null code with year 2017 matches all three, so a null code behaves like the empty
            // string UltimoId passes.
            Assert.Equal(3, Dal.DichiarazioneRicerca(null, null, 2017).Count);
        }

        [Fact]
        public void Pacchetto_MarcaLeDichiarazioni_ESbloccoLeLibera()
        {
            Dal.ICLAVInsert(Compila(new ICLAV(), "RSSMRA80A01H501U", 2, 1, 0, 0));
            Dal.ICRIC_AccompagnamentoInsert(Compila(new ICRIC_Accompagnamento(), "VRDLGU75B02F205X", 1, 1, 1, 0));
            // Name and creation date are set before recording, since search rows later show the
            // name.
            Package pacchetto = new Package { NomeFile = "PACCHETTO1", DataCreazione = DateTime.Now };
            // LoadDichToPack lists the declarations still free for packing. Each is loaded in full
            // by model: 2 for ICLAV, otherwise the accompaniment, the only other model inserted.
            foreach (RicercaDichiarazioneResult r in Dal.LoadDichToPack(2017))
            {
                if (r.IdTipoModello == 2) pacchetto.DichICLAV.Add(Dal.ICLAV_Get(r.Id, 2017));
                else pacchetto.DichICRICAccompagnamento.Add(Dal.ICRIC_AccompagnamentoGet(r.Id, 2017));
            }
            // Recording the package marks its declarations: none is left to pack and each search
            // row carries the package name.
            Assert.True(Dal.UpdateDichAfterPackage(pacchetto));

            Assert.Empty(Dal.LoadDichToPack(2017));
            Assert.All(Dal.DichiarazioneRicerca(null, string.Empty, 2017), r => Assert.Equal("PACCHETTO1", r.NomePacchetto));
            Package registrato = Assert.Single(Dal.PackagesGet());
            // The recorded package lists both declarations.
            Assert.Equal(2, Dal.DichiarazioniPackageGet(registrato.IdPackage).Count);

            // Unlocking frees both declarations for packing again and removes the package record.
            Assert.True(Dal.UnlockPackage(registrato.IdPackage));
            Assert.Equal(2, Dal.LoadDichToPack(2017).Count);
            Assert.Empty(Dal.PackagesGet());
        }

        [Fact]
        public void UpdateDichFlagAnnullamento_LaRicercaMostraIlFlag()
        {
            Dal.ICLAVInsert(Compila(new ICLAV(), "RSSMRA80A01H501U", 2, 1, 0, 0));
            int id = UltimoId();
            // Sets the cancellation flag on the only declaration and checks that its search row
            // reports it.
            Assert.True(Dal.UpdateDichFlagAnnullamento(id, true));
            Assert.True(Assert.Single(Dal.DichiarazioneRicerca(null, string.Empty, null)).FlagAnnullamento);
            // Unlocking that single declaration must also succeed.
            Assert.True(Dal.SbloccaDichiarazione(id));
        }
    }
}
