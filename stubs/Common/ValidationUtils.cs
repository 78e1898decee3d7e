// Stand-in for Common.Utilities.ValidationUtils of the Common library, which no registry serves:
// the two checks the app calls, on the official rules of the Italian codice fiscale (DM 23/12/1976)
// and partita IVA (DPR 633/1972).
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Common.Utilities
{
    public static class ValidationUtils
    {
        private const string Vocali = "AEIOU";
        private const string LettereMese = "ABCDEHLMPRST";
        private const string LettereOmocodia = "LMNPQRSTUV";

        // Value of a character (0-9 or A-Z) in an odd position (1st, 3rd, ... 15th) of the code.
        private static readonly int[] ValoriDispari = { 1, 0, 5, 7, 9, 13, 15, 17, 19, 21, 2, 4, 18, 20, 11, 3, 6, 8, 12, 14, 16, 10, 22, 25, 24, 23 };

        private static readonly Regex FormatoCF = new Regex("^[A-Z]{6}[0-9LMNPQRSTUV]{2}[ABCDEHLMPRST][0-9LMNPQRSTUV]{2}[A-Z][0-9LMNPQRSTUV]{3}[A-Z]$");

        /// <summary>
        /// True when the codice fiscale is consistent with surname, name and birth date: check
        /// character, surname and name letters, year, month letter and day (the day of either
        /// sex). Omocodia letters are accepted in place of the digits. The place of birth is not
        /// checked. A code, surname or name that is missing or not well formed throws
        /// ValidationException.
        /// </summary>
        public static bool CheckCodiceFiscale(string cf, string cognome, string nome, DateTime dataNascita)
        {
            if (string.IsNullOrWhiteSpace(cf))
                throw new ValidationException("Codice fiscale non indicato.");

            string codice = cf.Trim().ToUpperInvariant();
            if (!FormatoCF.IsMatch(codice))
                throw new ValidationException(string.Format("Il codice fiscale '{0}' non è formalmente corretto.", cf));

            string lettereCognome = SoloLettere(cognome);
            string lettereNome = SoloLettere(nome);
            if (lettereCognome.Length == 0 || lettereNome.Length == 0)
                throw new ValidationException("Cognome e nome sono necessari per il controllo del codice fiscale.");

            if (CarattereControllo(codice.Substring(0, 15)) != codice[15])
                return false;

            if (codice.Substring(0, 3) != CodiceCognome(lettereCognome))
                return false;

            if (codice.Substring(3, 3) != CodiceNome(lettereNome))
                return false;

            if (int.Parse(DecodificaOmocodia(codice.Substring(6, 2))) != dataNascita.Year % 100)
                return false;

            if (codice[8] != LettereMese[dataNascita.Month - 1])
                return false;

            int giorno = int.Parse(DecodificaOmocodia(codice.Substring(9, 2)));
            return giorno == dataNascita.Day || giorno == dataNascita.Day + 40;
        }

        /// <summary>
        /// True when the partita IVA is 11 digits and the last one is its check digit.
        /// </summary>
        public static bool ControllaPartitaIva(string piva)
        {
            if (piva == null)
                return false;

            string codice = piva.Trim();
            if (codice.Length != 11 || !codice.All(c => c >= '0' && c <= '9'))
                return false;

            int somma = 0;
            for (int i = 0; i < 10; i++)
            {
                int cifra = codice[i] - '0';
                if (i % 2 == 1)
                {
                    cifra *= 2;
                    if (cifra > 9)
                        cifra -= 9;
                }
                somma += cifra;
            }

            return (10 - somma % 10) % 10 == codice[10] - '0';
        }

        private static char CarattereControllo(string primi15)
        {
            int somma = 0;
            for (int i = 0; i < primi15.Length; i++)
            {
                char c = primi15[i];
                int indice = char.IsDigit(c) ? c - '0' : c - 'A';
                // Positions are counted from 1: index 0 is the first, an odd position.
                somma += i % 2 == 0 ? ValoriDispari[indice] : indice;
            }
            return (char)('A' + somma % 26);
        }

        private static string CodiceCognome(string lettere)
        {
            string consonanti = new string(lettere.Where(c => Vocali.IndexOf(c) < 0).ToArray());
            string vocali = new string(lettere.Where(c => Vocali.IndexOf(c) >= 0).ToArray());
            return (consonanti + vocali + "XXX").Substring(0, 3);
        }

        private static string CodiceNome(string lettere)
        {
            string consonanti = new string(lettere.Where(c => Vocali.IndexOf(c) < 0).ToArray());
            if (consonanti.Length >= 4)
                return string.Concat(consonanti[0], consonanti[2], consonanti[3]);

            return CodiceCognome(lettere);
        }

        /// <summary>
        /// Upper-case letters A-Z only: accents are dropped from the letters, and spaces,
        /// apostrophes and any other sign are removed.
        /// </summary>
        private static string SoloLettere(string testo)
        {
            if (testo == null)
                return string.Empty;

            StringBuilder lettere = new StringBuilder();
            foreach (char c in testo.Normalize(NormalizationForm.FormD).ToUpperInvariant())
            {
                if (c >= 'A' && c <= 'Z')
                    lettere.Append(c);
            }
            return lettere.ToString();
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
