/*
 * Holds the two ICRIC models. Accompagnamento adds only a certificate flag to BaseDichiarazione.
 * Frequenza adds the other parent, school attendance, the institute and the custody decree, and
 * its constructor creates those child objects. Because FlagPresRappLeg starts true,
 * IsRL_or_Legitt_Selected is true on a new object, and the label stays "RAPPRESENTANTE LEGALE"
 * unless FlagLegittimato is set.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Dichiarazione ICRIC, indennità di accompagnamento.
    /// </summary>
    public class ICRIC_Accompagnamento : BaseDichiarazione
    {
        public bool IsConsegnatoCert { get; set; }
    }

    /// <summary>
    /// Dichiarazione ICRIC, indennità di frequenza.
    /// </summary>
    public class ICRIC_Frequenza : BaseDichiarazione
    {
        public ICRIC_Frequenza()
        {
            // The minor's declaration is always made by a parent or legal representative.
            FlagPresRappLeg = true;
            // Created whether or not FlagDatiAltroGenitore is set.
            AltroGenitoreRL = new RappresentanteLegale();
            Istituto = new Istituto();
            DecretoAffidamento = new DecretoAffidamento();
        }

        public bool FlagDatiAltroGenitore { get; set; }

        public RappresentanteLegale AltroGenitoreRL { get; set; }

        public int? IdAltroGenitore { get; set; }

        public bool FlagStessaResidenza { get; set; }

        public bool FlagComunicazioniAltroGen { get; set; }

        public bool FlagEtaCompresa5_6_15_16 { get; set; }

        public bool FlagFreqScuolaObbligo { get; set; }

        /// <summary>
        /// Each attendance flag is paired with a nullable date, which stays null when unset.
        /// </summary>
        public DateTime? DataInterruzioneScuolaObbl { get; set; }

        public bool FlagFreqScuoleNoObbligo { get; set; }

        public DateTime? DataInizioFreqScuoleNoObbligo { get; set; }

        public bool FlagFreqCorsiFormaz { get; set; }

        public DateTime? DataInizioFreqCorsiFormaz { get; set; }

        /// <summary>
        /// A plain int that defaults to 0; TipoCambioIstituto names only code 1.
        /// </summary>
        public int IdTipoCambioIstituto { get; set; }

        public Istituto Istituto { get; set; }

        /// <summary>
        /// The nullable ids sit beside the Istituto and DecretoAffidamento objects, which the
        /// constructor creates anyway.
        /// </summary>
        public int? IdIstituto { get; set; }

        public int? IdDecretoAffidamento { get; set; }

        public DecretoAffidamento DecretoAffidamento { get; set; }
    }

    /// <summary>
    /// Istituto scolastico frequentato.
    /// </summary>
    public class Istituto : BaseModel
    {
        public Istituto()
        {
            Indirizzo = new Indirizzo();
            Contatto = new Contatto();
        }

        public int Id { get; set; }

        /// <summary>
        /// The institute's only required field; its Indirizzo and Contatto are not checked by its
        /// own Validate.
        /// </summary>
        [Required(ErrorMessage = "Denominazione dell'istituto obbligatoria.")]
        public string Denominazione { get; set; }

        public string CodiceMeccanografico { get; set; }

        public string CodiceFiscale { get; set; }

        public Indirizzo Indirizzo { get; set; }

        public Contatto Contatto { get; set; }
    }
}
