using System;
using System.Text.RegularExpressions;

namespace DichiarazioniOfflineWPF2017.Helpers
{
    /// <summary>
    /// Reads the birth date written in an Italian codice fiscale.
    /// </summary>
    public class ControlloCF
    {
        private const string LettereMese = "ABCDEHLMPRST";
        private const string LettereOmocodia = "LMNPQRSTUV";

        private static readonly Regex FormatoCF = new Regex("^[A-Z]{6}[0-9LMNPQRSTUV]{2}[ABCDEHLMPRST][0-9LMNPQRSTUV]{2}[A-Z][0-9LMNPQRSTUV]{3}[A-Z]$");

        /// <summary>
        /// The birth date as a short date of the current culture, or an empty string when the
        /// code is not a well-formed codice fiscale. Days above 40 (women) are brought back by 40,
        /// omocodia letters are read as the digits they replace, and the century is the one that
        /// keeps the date from being in the future.
        /// </summary>
        public string GetDataNascitaFromCodFisc(string cf)
        {
            if (string.IsNullOrEmpty(cf))
                return string.Empty;

            string codice = cf.Trim().ToUpperInvariant();
            if (!FormatoCF.IsMatch(codice))
                return string.Empty;

            int anno = int.Parse(DecodificaOmocodia(codice.Substring(6, 2)));
            int mese = LettereMese.IndexOf(codice[8]) + 1;
            int giorno = int.Parse(DecodificaOmocodia(codice.Substring(9, 2)));
            if (giorno > 40)
                giorno -= 40;

            DateTime data;
            if (!CreaData(2000 + anno, mese, giorno, out data) || data > DateTime.Today)
            {
                if (!CreaData(1900 + anno, mese, giorno, out data))
                    return string.Empty;
            }

            return data.ToShortDateString();
        }

        private static bool CreaData(int anno, int mese, int giorno, out DateTime data)
        {
            data = DateTime.MinValue;
            if (giorno < 1 || giorno > DateTime.DaysInMonth(anno, mese))
                return false;

            data = new DateTime(anno, mese, giorno);
            return true;
        }

        private static string DecodificaOmocodia(string cifre)
        {
            char[] risultato = cifre.ToCharArray();
            for (int i = 0; i < risultato.Length; i++)
            {
                int posizione = LettereOmocodia.IndexOf(risultato[i]);
                if (posizione >= 0)
                    risultato[i] = (char)('0' + posizione);
            }
            return new string(risultato);
        }
    }
}
