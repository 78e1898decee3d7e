using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Validation;

namespace DichiarazioniOfflineWPF2017
{
    /// <summary>
    /// Controlli comuni chiamati come ValidationUtils.X. Sta nel namespace radice perché i chiamanti
    /// importano sia Common.Utilities sia Helpers: il namespace che li racchiude vince sulle using.
    /// I controlli del codice fiscale rispetto ai dati anagrafici sono quelli di Common.Utilities.
    /// </summary>
    public static class ValidationUtils
    {
        // Lettere che sostituiscono le cifre nei codici fiscali omocodici (0-9).
        private const string Omocodia = "LMNPQRSTUV";
        private const string Mesi = "ABCDEHLMPRST";
        private static readonly int[] Dispari = { 1, 0, 5, 7, 9, 13, 15, 17, 19, 21, 2, 4, 18, 20, 11, 3, 6, 8, 12, 14, 16, 10, 22, 25, 24, 23 };
        private static readonly Regex FormatoCF = new Regex("^[A-Z]{6}[0-9LMNPQRSTUV]{2}[ABCDEHLMPRST][0-9LMNPQRSTUV]{2}[A-Z][0-9LMNPQRSTUV]{3}[A-Z]$");

        /// <summary>
        /// Controlli comuni a tutti i modelli: data di presentazione, dati del titolare, data di decesso.
        /// </summary>
        public static IEnumerable<ValidationError> BaseDichCommonValidate(BaseDichiarazione d)
        {
            if (d.DataPresentazione == default(DateTime))
                yield return new ValidationError { FieldName = "DATA PRESENTAZIONE", ErrorMessage = "Data di presentazione obbligatoria." };
            else if (d.DataPresentazione.Date > DateTime.Today)
                yield return new ValidationError { FieldName = "DATA PRESENTAZIONE", ErrorMessage = "La data di presentazione non può essere successiva alla data odierna." };

            Titolare t = d.Anagrafica.Titolare;
            if (t.DataNascita == null || string.IsNullOrEmpty(t.CodiceFiscale) || string.IsNullOrEmpty(t.Cognome) || string.IsNullOrEmpty(t.Nome))
                yield return new ValidationError { FieldName = "TITOLARE", ErrorMessage = "Dati anagrafici incompleti, inserire i campi (codice fiscale - nome - cognome - data di nascita)." };
            else
            {
                // yield return non può stare in un try con catch: l'esito passa da un flag.
                bool errCF = false;
                try { errCF = !CheckCodiceFiscale(t.CodiceFiscale, t.Cognome, t.Nome, t.DataNascita.Value); }
                catch (ValidationException) { errCF = true; }
                if (errCF)
                    yield return new ValidationError { FieldName = "TITOLARE", ErrorMessage = "Incongruenza tra il codice fiscale inserito ed i dati anagrafici (nome - cognome - data di nascita)." };
            }

            // La dichiarazione del legittimato riguarda un titolare deceduto.
            if (d.FlagLegittimato && d.DataDecesso == null)
                yield return new ValidationError { FieldName = "DATA DECESSO", ErrorMessage = "Data di decesso obbligatoria se la dichiarazione è presentata dal legittimato." };
            if (d.DataDecesso != null && d.DataPresentazione != default(DateTime) && d.DataDecesso.Value.Date > d.DataPresentazione.Date)
                yield return new ValidationError { FieldName = "DATA DECESSO", ErrorMessage = "La data di decesso non può essere successiva alla data di presentazione." };
            if (d.DataDecesso != null && t.DataNascita != null && d.DataDecesso.Value.Date < t.DataNascita.Value.Date)
                yield return new ValidationError { FieldName = "DATA DECESSO", ErrorMessage = "La data di decesso non può essere antecedente alla data di nascita." };
        }

        public static bool CheckCodiceFiscale(string cf, string cognome, string nome, DateTime dataNascita)
        {
            return global::Common.Utilities.ValidationUtils.CheckCodiceFiscale(cf, cognome, nome, dataNascita);
        }

        /// <summary>
        /// Formato del codice fiscale e corrispondenza dei primi sei caratteri con cognome e nome.
        /// Restituisce il messaggio d'errore, o stringa vuota se congruente.
        /// </summary>
        public static string CheckCongruitaCodiceFiscale(string cf, string cognome, string nome)
        {
            if (!IsValidCF(cf))
                return "Codice fiscale non valido.";
            if (cf.Substring(0, 3) != CodiceNominativo(cognome, false))
                return "Il codice fiscale non corrisponde al cognome inserito.";
            if (cf.Substring(3, 3) != CodiceNominativo(nome, true))
                return "Il codice fiscale non corrisponde al nome inserito.";
            return string.Empty;
        }

        /// <summary>
        /// Ricava sesso e date di nascita possibili dal codice fiscale (secolo 1900 e 2000, senza date future),
        /// in ordine crescente: l'ultima è la più recente. Codice non valido: array vuoto, sesso vuoto.
        /// </summary>
        public static bool DataNascitaSessoDaCodiceFiscale(string cf, ref DateTime[] date, ref string sesso)
        {
            date = new DateTime[0];
            sesso = string.Empty;
            if (!IsValidCF(cf))
                return false;
            int anno = Cifre(cf.Substring(6, 2)), mese = Mesi.IndexOf(cf[8]) + 1, giorno = Cifre(cf.Substring(9, 2));
            sesso = giorno > 40 ? "F" : "M";
            giorno = giorno > 40 ? giorno - 40 : giorno;
            date = new[] { 1900 + anno, 2000 + anno }
                .Where(a => giorno >= 1 && giorno <= DateTime.DaysInMonth(a, mese))
                .Select(a => new DateTime(a, mese, giorno))
                .Where(x => x <= DateTime.Today).ToArray();
            return date.Length > 0;
        }

        public static bool IsBetween(DateTime d, DateTime from, DateTime to)
        {
            return d >= from && d <= to;
        }

        public static bool IsNumeric(string s)
        {
            return !string.IsNullOrEmpty(s) && s.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// Codice fiscale di 16 caratteri maiuscoli (omocodia ammessa) con carattere di controllo corretto.
        /// </summary>
        public static bool IsValidCF(string cf)
        {
            if (cf == null || !FormatoCF.IsMatch(cf))
                return false;
            int somma = 0;
            for (int i = 0; i < 15; i++)
            {
                int v = char.IsDigit(cf[i]) ? cf[i] - '0' : cf[i] - 'A';
                somma += i % 2 == 0 ? Dispari[v] : v;
            }
            return cf[15] == (char)('A' + somma % 26);
        }

        /// <summary>
        /// Periodo di attività lavorativa: i controlli del periodo generico, importo non negativo
        /// e, con max6, al più sei periodi per tipologia di attività.
        /// </summary>
        public static IEnumerable<ValidationError> ValidaDatePeriodoAttivitaLavorativa(DateTime dataPres, List<Periodo> periodi, decimal importo, DateTime dal, DateTime al, int anno, DateTime fineprec, bool max6, bool isAnnoCorrente, bool isSollecito, DateTime? dataDecesso)
        {
            if (max6 && periodi.Count >= 6)
                yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = "Si possono inserire al massimo sei periodi lavorativi." };
            if (importo < 0)
                yield return new ValidationError { FieldName = "IMPORTO", ErrorMessage = "L'importo non può essere negativo." };
            foreach (ValidationError err in ValidaDatePeriodoGenerico(periodi, dataPres, dal, al, anno, fineprec, isAnnoCorrente, isSollecito, dataDecesso))
                yield return err;
        }

        /// <summary>
        /// Il periodo deve: avere dal &lt;= al, cadere nell'anno di riferimento, iniziare dopo la fine del periodo
        /// precedente, non superare la data di presentazione (anno corrente, non sollecito) né la data di decesso,
        /// non sovrapporsi ai periodi già inseriti.
        /// </summary>
        public static IEnumerable<ValidationError> ValidaDatePeriodoGenerico(IEnumerable<Periodo> periodi, DateTime dataPres, DateTime dal, DateTime al, int anno, DateTime fineprec, bool isAnnoCorrente, bool isSollecito, DateTime? dataDecesso)
        {
            DateTime inizioAnno = new DateTime(anno, 1, 1);
            DateTime limite = new DateTime(anno, 12, 31);
            if (isAnnoCorrente && !isSollecito && dataPres.Date < limite)
                limite = dataPres.Date;

            // Al più un errore di intervallo per periodo, come negli altri validatori.
            if (dal.Date > al.Date)
                yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = "La data di fine del periodo non può essere antecedente alla data di inizio." };
            else if (dal.Date < inizioAnno)
                yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = string.Format("La data di inizio del periodo non può essere antecedente a [{0}]", inizioAnno.ToShortDateString()) };
            else if (dal.Date <= fineprec.Date)
                yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = string.Format("La data di inizio del periodo deve essere successiva alla fine del periodo precedente [{0}]", fineprec.ToShortDateString()) };
            else if (al.Date > limite)
                yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = string.Format("La data di fine del periodo non può essere successiva alla data [{0}]", limite.ToShortDateString()) };

            if (dataDecesso != null && al.Date > dataDecesso.Value.Date)
                yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = string.Format("La data di fine del periodo non può essere successiva alla data di decesso [{0}]", dataDecesso.Value.ToShortDateString()) };

            if (periodi.Any(p => p.Dal != null && p.Al != null && dal.Date <= p.Al.Value.Date && al.Date >= p.Dal.Value.Date))
                yield return new ValidationError { FieldName = "PERIODO SOVRAPPOSTO", ErrorMessage = "Le date selezionate individuano periodi sovrapposti a quelli precedentemente inseriti." };
        }

        /// <summary>
        /// Periodo di ricovero: come il periodo generico, ma i ricoveri non devono seguire un ordine.
        /// </summary>
        public static IEnumerable<ValidationError> ValidaDatePeriodoRicovero(IEnumerable<Periodo> periodi, DateTime dataPres, DateTime dal, DateTime al, int anno, bool isAnnoCorrente, bool isSollecito, DateTime? dataDecesso)
        {
            return ValidaDatePeriodoGenerico(periodi, dataPres, dal, al, anno, new DateTime(anno - 1, 12, 31), isAnnoCorrente, isSollecito, dataDecesso);
        }

        // Codice di tre lettere del cognome (consonanti, vocali, X) o del nome (con quattro o più
        // consonanti: prima, terza e quarta).
        private static string CodiceNominativo(string s, bool isNome)
        {
            string lettere = new string((s ?? string.Empty).ToUpperInvariant().Normalize(NormalizationForm.FormD).Where(c => c >= 'A' && c <= 'Z').ToArray());
            string consonanti = new string(lettere.Where(c => "AEIOU".IndexOf(c) < 0).ToArray());
            if (isNome && consonanti.Length >= 4)
                return new string(new[] { consonanti[0], consonanti[2], consonanti[3] });
            return (consonanti + new string(lettere.Where(c => "AEIOU".IndexOf(c) >= 0).ToArray()) + "XXX").Substring(0, 3);
        }

        // Valore numerico di cifre che possono essere sostituite dalle lettere dell'omocodia.
        private static int Cifre(string s)
        {
            return int.Parse(new string(s.Select(c => char.IsDigit(c) ? c : (char)('0' + Omocodia.IndexOf(c))).ToArray()));
        }
    }
}
