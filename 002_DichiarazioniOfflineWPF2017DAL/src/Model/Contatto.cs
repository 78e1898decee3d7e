/*
 * Holds phone, mobile, fax, email and PEC contacts. No property carries a validation attribute, so
 * Validate returns no errors for a Contatto.
 */
namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Recapiti telefonici e di posta elettronica.
    /// </summary>
    public class Contatto : BaseModel
    {
        public int Id { get; set; }

        public string Telefono { get; set; }

        public string Cellulare { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string Pec { get; set; }

        public string EmailConferma { get; set; }

        public string PecConferma { get; set; }
    }
}
