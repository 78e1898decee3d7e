using DichiarazioniOfflineWPF2017.Base;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace DichiarazioniOfflineWPF2017.ViewModels
{
    /// <summary>
    /// Prepares a declaration for its report: the descriptions the report prints next to the
    /// codes, and the one-line texts of the people named in it (holder, legal representative,
    /// legitimated person, other parent).
    /// </summary>
    public class ReportViewModel : BaseDataScreen<BaseDichiarazione>, IDialogViewModel
    {
        #region Constants

        private const string FORMATO_DATA = "dd/MM/yyyy";

        private const string SEPARATORE = " - ";

        #endregion

        #region Constructor

        public ReportViewModel() : base()
        {
        }

        #endregion

        #region Public Properties

        public override string Titolo
        {
            get { return "STAMPA DICHIARAZIONE"; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Fills, where still empty, the descriptions derived from codes that the database does
        /// not keep: the state names (DesStato) of every address and birthplace, the code of the
        /// pension office (CodiceSede from IdSede), the presenter type and the declaration
        /// description. Codes and entered data are never changed, so the object can still be
        /// saved afterwards.
        /// </summary>
        public void AdjustDataEncoded(object data)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    BaseDichiarazione dich = data as BaseDichiarazione;
                    if (dich == null)
                        return;

                    // Descrizione della dichiarazione dal tipo di modello della stringa.
                    if (string.IsNullOrEmpty(dich.DescrizioneDichiarazione) && dich.Stringa != null)
                    {
                        BaseLookup modello = LookupBL.BaseLookupItemGetByCodice(MANAGED_LOOKUPS.TipoModello.ToString(), dich.Stringa.IdTipoModello.ToString());
                        if (modello != null)
                            dich.DescrizioneDichiarazione = modello.Descrizione;
                    }

                    // Codice della sede dall'Id scelto (as SetupInpuFieldsForInsertState does).
                    if (dich.EstremiPensione != null
                        && string.IsNullOrEmpty(dich.EstremiPensione.CodiceSede)
                        && !string.IsNullOrEmpty(dich.EstremiPensione.IdSede))
                    {
                        ObservableCollection<BaseLookup> sedi = LookupBL.BaseLookupGet(MANAGED_LOOKUPS.TipoSedi.ToString());
                        BaseLookup sede = sedi == null ? null : sedi.FirstOrDefault(x => x.Id.ToString() == dich.EstremiPensione.IdSede);
                        if (sede != null)
                            dich.EstremiPensione.CodiceSede = sede.Codice;
                    }

                    // Tipo di presentatore.
                    if (dich.Presentatore != null
                        && string.IsNullOrEmpty(dich.Presentatore.DescrTipoSoggetto)
                        && dich.Presentatore.IdTipoSoggetto > 0)
                    {
                        BaseLookup tipo = LookupBL.BaseLookupItemGetById(MANAGED_LOOKUPS.TipoPresentatore.ToString(), dich.Presentatore.IdTipoSoggetto);
                        if (tipo != null)
                            dich.Presentatore.DescrTipoSoggetto = tipo.Descrizione;
                    }

                    // Descrizione degli stati.
                    IEnumerable<StatoPVComune> luoghi = LuoghiDichiarazione(dich).Where(x => x != null
                                                                                           && !string.IsNullOrEmpty(x.CodiceStato)
                                                                                           && string.IsNullOrEmpty(x.DesStato)).ToList();
                    if (luoghi.Any())
                    {
                        ObservableCollection<BaseLookup> stati = LookupBL.BaseLookupGet("Stati");
                        if (stati != null)
                        {
                            foreach (StatoPVComune luogo in luoghi)
                            {
                                BaseLookup stato = stati.FirstOrDefault(x => x.Codice == luogo.CodiceStato);
                                if (stato != null)
                                    luogo.DesStato = stato.Descrizione;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in AdjustDataEncoded", ex);
                throw;
            }
        }

        /// <summary>
        /// The legal representative, for example "ROSSI MARIO - C.F. RSSMRA70A01H501X - nato/a il
        /// 01/01/1970", or the name and VAT number of a company. Empty when the declaration has no
        /// legal representative, or when those data belong to the legitimated person. In ICRIC
        /// Frequenza the parent or representative who declares for the minor is always printed.
        /// </summary>
        public string FormatRL(object data)
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                BaseDichiarazione dich = data as BaseDichiarazione;
                if (dich == null || dich.Anagrafica == null)
                    return string.Empty;

                // The Frequenza report has no legitimated person: its representative is always
                // printed.
                if (!(dich is ICRIC_Frequenza) && (!dich.FlagPresRappLeg || dich.FlagLegittimato))
                    return string.Empty;

                return FormatRappresentante(dich.Anagrafica.RappresentanteLegale);
            }
        }

        /// <summary>
        /// The holder, for example "ROSSI MARIO - C.F. RSSMRA70A01H501X - nato/a il 01/01/1970",
        /// followed by " - deceduto/a il dd/MM/yyyy" when a date of death is given.
        /// </summary>
        public string FormatTitolare(object data)
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                BaseDichiarazione dich = data as BaseDichiarazione;
                if (dich == null || dich.Anagrafica == null)
                    return string.Empty;

                string testo = FormatPersona(dich.Anagrafica.Titolare);
                if (dich.DataDecesso.HasValue)
                    testo = Unisci(testo, "deceduto/a il " + FormatData(dich.DataDecesso.Value));

                return testo;
            }
        }

        /// <summary>
        /// The legitimated person who declares for a deceased holder (kept in the legal
        /// representative's data), followed by " - in qualità di ..." when a description is given.
        /// Empty when the declaration is not made by a legitimated person.
        /// </summary>
        public string FormatLegittimato(object data)
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                BaseDichiarazione dich = data as BaseDichiarazione;
                if (dich == null || dich.Anagrafica == null || !dich.FlagLegittimato)
                    return string.Empty;

                string testo = FormatRappresentante(dich.Anagrafica.RappresentanteLegale);
                if (!string.IsNullOrWhiteSpace(dich.DescrizioneLegittimato))
                    testo = Unisci(testo, "in qualità di " + dich.DescrizioneLegittimato.Trim());

                return testo;
            }
        }

        /// <summary>
        /// The other parent of the minor (ICRIC Frequenza), in the same form as the legal
        /// representative. Empty when the other parent's data are not given.
        /// </summary>
        public string FormatAltroGenitore(ICRIC_Frequenza d)
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                if (d == null || !d.FlagDatiAltroGenitore)
                    return string.Empty;

                return FormatRappresentante(d.AltroGenitoreRL);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A representative identified by VAT number is a company: its name (or, without one, the
        /// person's name) and the VAT number. Otherwise it is a person.
        /// </summary>
        private static string FormatRappresentante(RappresentanteLegale rl)
        {
            if (rl == null)
                return string.Empty;

            if (rl.IdTipoCfPIva == (int)TipoCF.PartitaIva)
            {
                string denominazione = string.IsNullOrWhiteSpace(rl.Denominazione)
                    ? Nominativo(rl)
                    : rl.Denominazione.Trim().ToUpper(CultureInfo.InvariantCulture);
                string partitaIva = string.IsNullOrWhiteSpace(rl.PartitaIva)
                    ? string.Empty
                    : "P.IVA " + rl.PartitaIva.Trim();
                return Unisci(denominazione, partitaIva);
            }

            return FormatPersona(rl);
        }

        /// <summary>
        /// "COGNOME NOME - C.F. XXXXXXXXXXXXXXXX - nato/a il dd/MM/yyyy", leaving out what is not
        /// given.
        /// </summary>
        private static string FormatPersona(Persona persona)
        {
            if (persona == null)
                return string.Empty;

            string testo = Nominativo(persona);
            if (!string.IsNullOrWhiteSpace(persona.CodiceFiscale))
                testo = Unisci(testo, "C.F. " + persona.CodiceFiscale.Trim().ToUpper(CultureInfo.InvariantCulture));
            if (persona.DataNascita.HasValue)
                testo = Unisci(testo, "nato/a il " + FormatData(persona.DataNascita.Value));

            return testo;
        }

        private static string Nominativo(Persona persona)
        {
            string cognome = (persona.Cognome ?? string.Empty).Trim();
            string nome = (persona.Nome ?? string.Empty).Trim();
            return (cognome + " " + nome).Trim().ToUpper(CultureInfo.InvariantCulture);
        }

        private static string FormatData(DateTime data)
        {
            return data.ToString(FORMATO_DATA, CultureInfo.InvariantCulture);
        }

        private static string Unisci(string testo, string parte)
        {
            if (string.IsNullOrEmpty(parte))
                return testo ?? string.Empty;
            if (string.IsNullOrEmpty(testo))
                return parte;
            return testo + SEPARATORE + parte;
        }

        /// <summary>
        /// Every state/province/town of the declaration: addresses, birthplaces, the stays of
        /// ACC_AS_PS and the other parent and school of ICRIC Frequenza.
        /// </summary>
        private static IEnumerable<StatoPVComune> LuoghiDichiarazione(BaseDichiarazione dich)
        {
            if (dich.Anagrafica != null)
            {
                if (dich.Anagrafica.Titolare != null)
                    yield return LuogoIndirizzo(dich.Anagrafica.Titolare.Residenza);

                foreach (StatoPVComune luogo in LuoghiRappresentante(dich.Anagrafica.RappresentanteLegale))
                    yield return luogo;
            }

            if (dich.Presentatore != null)
                yield return LuogoIndirizzo(dich.Presentatore.IndirizzoResidenza);

            ICRIC_Frequenza frequenza = dich as ICRIC_Frequenza;
            if (frequenza != null)
            {
                foreach (StatoPVComune luogo in LuoghiRappresentante(frequenza.AltroGenitoreRL))
                    yield return luogo;

                if (frequenza.Istituto != null)
                    yield return LuogoIndirizzo(frequenza.Istituto.Indirizzo);
            }

            ACC_AS_PS accasps = dich as ACC_AS_PS;
            if (accasps != null)
            {
                foreach (Soggiorni soggiorni in new[] { accasps.SoggiorniAnnoPrecedente, accasps.SoggiorniAnnoCorrente })
                {
                    if (soggiorni == null)
                        continue;

                    yield return LuogoIndirizzo(soggiorni.SoggiornoItalia);

                    if (soggiorni.SoggiorniEstero != null)
                        foreach (SoggiornoEstero soggiorno in soggiorni.SoggiorniEstero)
                            if (soggiorno != null)
                                yield return LuogoIndirizzo(soggiorno.Indirizzo);
                }
            }
        }

        private static IEnumerable<StatoPVComune> LuoghiRappresentante(RappresentanteLegale rl)
        {
            if (rl == null)
                yield break;

            yield return rl.StatoPVComuneNascita;
            yield return LuogoIndirizzo(rl.IndirizzoResidenza);
        }

        private static StatoPVComune LuogoIndirizzo(Indirizzo indirizzo)
        {
            return indirizzo == null ? null : indirizzo.StatoPVComune;
        }

        #endregion
    }
}
