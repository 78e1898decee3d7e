/*
 * Holds the supplier record that transmits packages. The constructor creates the address and the
 * contact, so a new record never has them null.
 */
using System.ComponentModel.DataAnnotations;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Anagrafica del fornitore che trasmette i pacchetti.
    /// </summary>
    public class AnagraficaFornitore : BaseModel
    {
        public AnagraficaFornitore()
        {
            Indirizzo = new Indirizzo();
            Contatto = new Contatto();
        }

        public int Id { get; set; }

        public int IdTipoFornitore { get; set; }

        public int IdTipoDomiciliazione { get; set; }

        public int IdTipoCFPIva { get; set; }

        /// <summary>
        /// The only required field. TryValidateObject does not descend into Indirizzo or Contatto,
        /// so their own Required fields are not checked here.
        /// </summary>
        [Required(ErrorMessage = "Il campo 'Codice fiscale / Partita IVA' è obbligatorio.")]
        public string CodFiscPIva { get; set; }

        public string UtentePeriferico { get; set; }

        public string Denominazione { get; set; }

        public string Cognome { get; set; }

        public string Nome { get; set; }

        public Indirizzo Indirizzo { get; set; }

        public Contatto Contatto { get; set; }
    }
}
