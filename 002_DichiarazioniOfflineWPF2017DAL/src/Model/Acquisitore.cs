/*
 * Holds the operator who acquires declarations. BaseModel.Validate reports each of the three
 * Required fields that is null or empty, with its message.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Operatore che acquisisce le dichiarazioni.
    /// </summary>
    public class Acquisitore : BaseModel
    {
        [Required(ErrorMessage = "Codice fiscale obbligatorio.")]
        public string CodiceFiscale { get; set; }

        [Required(ErrorMessage = "Nome obbligatorio.")]
        public string Nome { get; set; }

        [Required(ErrorMessage = "Cognome obbligatorio.")]
        public string Cognome { get; set; }

        /// <summary>
        /// Optional, with no validation attribute.
        /// </summary>
        public DateTime? DataNascita { get; set; }
    }
}
