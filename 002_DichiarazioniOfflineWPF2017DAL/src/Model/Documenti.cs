/*
 * Holds an identity document and a custody decree for ICRIC Frequenza. Their Required attributes
 * are checked by BaseModel.Validate.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Documento di riconoscimento.
    /// </summary>
    public class Documento : BaseModel
    {
        public int Id { get; set; }

        public int IdTipoDocumento { get; set; }

        [Required(ErrorMessage = "Numero del documento obbligatorio.")]
        public string Numero { get; set; }

        [Required(ErrorMessage = "Indicare chi ha rilasciato il documento.")]
        public string RilasciatoDa { get; set; }

        /// <summary>
        /// On a nullable DateTime, Required fails only while the value is null; any date that is
        /// set passes.
        /// </summary>
        [Required(ErrorMessage = "Data di rilascio del documento obbligatoria.")]
        public DateTime? DataRilascio { get; set; }

        [Required(ErrorMessage = "Data di scadenza del documento obbligatoria.")]
        public DateTime? DataScadenza { get; set; }
    }

    /// <summary>
    /// Decreto di affidamento (ICRIC Frequenza).
    /// </summary>
    public class DecretoAffidamento : BaseModel
    {
        public DecretoAffidamento()
        {
            // Created so that Decorrenza is never null on a new decree, though this object's
            // Validate does not check the Periodo inside it.
            Decorrenza = new Periodo();
        }

        [Required(ErrorMessage = "Luogo del decreto obbligatorio.")]
        public string Luogo { get; set; }

        /// <summary>
        /// The only optional text field of the decree.
        /// </summary>
        public string Sezione { get; set; }

        [Required(ErrorMessage = "Numero del decreto obbligatorio.")]
        public string Numero { get; set; }

        [Required(ErrorMessage = "Data del decreto obbligatoria.")]
        public DateTime? DataDecreto { get; set; }

        public Periodo Decorrenza { get; set; }
    }
}
