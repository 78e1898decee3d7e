using System;

namespace DichiarazioniOfflineWPF2017.Helpers
{
    /// <summary>
    /// Reads the birth date written in an Italian codice fiscale.
    /// </summary>
    public class ControlloCF
    {
        /// <summary>
        /// The birth date as a short date of the current culture (the most recent of the two
        /// centuries that is not in the future), or an empty string when the code is not a valid
        /// codice fiscale.
        /// </summary>
        public string GetDataNascitaFromCodFisc(string cf)
        {
            DateTime[] date = null;
            string sesso = null;
            ValidationUtils.DataNascitaSessoDaCodiceFiscale(cf == null ? null : cf.Trim().ToUpperInvariant(), ref date, ref sesso);
            return date.Length > 0 ? date[date.Length - 1].ToShortDateString() : string.Empty;
        }
    }
}
