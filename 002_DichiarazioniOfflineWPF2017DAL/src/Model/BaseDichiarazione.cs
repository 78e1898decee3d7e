/*
 * Holds the part shared by ACC_AS_PS, ICLAV, ICRIC_Accompagnamento and ICRIC_Frequenza. The
 * constructor creates six child objects; Stringa, Acquisitore and AnagraficaFornitore are left
 * null. Two computed properties turn the legal-representative and legitimated flags into a field
 * label and a selection test.
 */
using System;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Parte comune dei quattro modelli di dichiarazione.
    /// </summary>
    public abstract class BaseDichiarazione : BaseModel
    {
        /// <summary>
        /// Runs before the derived constructors, so a subclass can override a flag it sets here;
        /// ICRIC_Frequenza does this with FlagPresRappLeg.
        /// </summary>
        protected BaseDichiarazione()
        {
            EstremiPensione = new EstremiPensione();
            Anagrafica = new Anagrafica();
            Contatto = new Contatto();
            Presentatore = new Presentatore();
            RicoveroAnnoCorrente = new Ricovero();
            RicoveroAnnoPrecedente = new Ricovero();
        }

        public int Id { get; set; }

        /// <summary>
        /// Not created by the constructor, so it is null on a new declaration until assigned, as
        /// are Acquisitore and AnagraficaFornitore.
        /// </summary>
        public Stringa Stringa { get; set; }

        public EstremiPensione EstremiPensione { get; set; }

        public Acquisitore Acquisitore { get; set; }

        public AnagraficaFornitore AnagraficaFornitore { get; set; }

        public Anagrafica Anagrafica { get; set; }

        public Contatto Contatto { get; set; }

        public Presentatore Presentatore { get; set; }

        public Ricovero RicoveroAnnoCorrente { get; set; }

        public Ricovero RicoveroAnnoPrecedente { get; set; }

        /// <summary>
        /// Non-nullable, so an unset date is DateTime.MinValue; DataTrasmissione and DataDecesso
        /// are nullable instead.
        /// </summary>
        public DateTime DataPresentazione { get; set; }

        public DateTime? DataTrasmissione { get; set; }

        public DateTime DataAcquisizione { get; set; }

        public DateTime? DataDecesso { get; set; }

        public int? Progressivo { get; set; }

        public string DescrizioneDichiarazione { get; set; }

        public bool FlagPresRappLeg { get; set; }

        public bool FlagLegittimato { get; set; }

        public bool FlagNoDichResidDichiarante { get; set; }

        public int? IdTipoSoggLegittimato { get; set; }

        public string DescrizioneLegittimato { get; set; }

        public int? IdContatto { get; set; }

        /// <summary>
        /// Unlike IdContatto and IdRappresentanteLegale, these two ids are non-nullable and are 0
        /// until set.
        /// </summary>
        public int IdPresentatore { get; set; }

        public int IdTitolare { get; set; }

        public int? IdRappresentanteLegale { get; set; }

        /// <summary>
        /// Etichetta del soggetto che affianca il titolare, usata come nome del campo negli errori.
        /// </summary>
        public string RL_Legitt_Title
        {
            // FlagLegittimato wins: with both flags true the label is "LEGITTIMATO", and with both
            // false it is still "RAPPRESENTANTE LEGALE".
            get { return FlagLegittimato ? "LEGITTIMATO" : "RAPPRESENTANTE LEGALE"; }
        }

        public bool IsRL_or_Legitt_Selected
        {
            // True if either flag is set, so it is false only when both are false.
            get { return FlagPresRappLeg || FlagLegittimato; }
        }
    }
}
