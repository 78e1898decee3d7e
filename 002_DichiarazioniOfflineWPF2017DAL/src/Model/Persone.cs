/*
 * Defines the person data of a declaration. The abstract Persona holds the tax code, name, surname
 * and optional birth date that Titolare, RappresentanteLegale and Presentatore share, and each of
 * those adds its own Id, type codes and address data. Anagrafica pairs one Titolare with one
 * RappresentanteLegale. Each constructor creates its nested objects, so a freshly built instance
 * has no null address, document, contact or birthplace to bind to.
 */
using System;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Dati anagrafici comuni a titolare, rappresentante legale e presentatore.
    /// </summary>
    public abstract class Persona : BaseModel
    {
        public string CodiceFiscale { get; set; }

        public string Nome { get; set; }

        public string Cognome { get; set; }

        /// <summary>
        /// Nullable, so an unknown birth date stays empty instead of DateTime.MinValue.
        /// </summary>
        public DateTime? DataNascita { get; set; }
    }

    /// <summary>
    /// Titolare della prestazione.
    /// </summary>
    public class Titolare : Persona
    {
        public Titolare()
        {
            Residenza = new Indirizzo();
        }

        public int Id { get; set; }

        public Indirizzo Residenza { get; set; }

        public int IdTipoStatoCivile { get; set; }
    }

    /// <summary>
    /// Rappresentante legale, legittimato o genitore dichiarante (anche l'altro genitore di ICRIC Frequenza).
    /// </summary>
    public class RappresentanteLegale : Persona
    {
        public RappresentanteLegale()
        {
            StatoPVComuneNascita = new StatoPVComune();
            IndirizzoResidenza = new Indirizzo();
            DocumentoRiconoscimento = new Documento();
            Contatto = new Contatto();
        }

        public int Id { get; set; }

        public int IdTipoCfPIva { get; set; }

        public string PartitaIva { get; set; }

        public StatoPVComune StatoPVComuneNascita { get; set; }

        public int IdInQualitaDi { get; set; }

        public bool FlagPresDatiResidenza { get; set; }

        public Indirizzo IndirizzoResidenza { get; set; }

        public string Denominazione { get; set; }

        public Documento DocumentoRiconoscimento { get; set; }

        public Contatto Contatto { get; set; }
    }

    /// <summary>
    /// Soggetto che presenta la dichiarazione.
    /// </summary>
    public class Presentatore : Persona
    {
        public Presentatore()
        {
            IndirizzoResidenza = new Indirizzo();
        }

        public int Id { get; set; }

        public int IdTipoSoggetto { get; set; }

        public Indirizzo IndirizzoResidenza { get; set; }

        public string DescrTipoSoggetto { get; set; }
    }

    /// <summary>
    /// Titolare e rappresentante legale di una dichiarazione.
    /// </summary>
    public class Anagrafica : BaseModel
    {
        public Anagrafica()
        {
            // Both parts are created here, and each builds its own nested objects in turn, so new
            // Anagrafica().RappresentanteLegale.Contatto is already an instance.
            Titolare = new Titolare();
            RappresentanteLegale = new RappresentanteLegale();
        }

        public Titolare Titolare { get; set; }

        public RappresentanteLegale RappresentanteLegale { get; set; }
    }
}
