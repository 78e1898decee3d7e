/*
 * Validates step 2 of the ICLAV declaration: the work activity of the previous year and, when it
 * applies, of the current year. For each year the activity flags go into an array that lines up,
 * index by index, with an array of activity types. ValidaScelte checks these flags against the
 * no-activity flag, and then each chosen type must have at least one period. The current-year
 * checks are skipped for a sollecito, or when the holder is older than 65 at the presentation
 * date. Errors are yielded lazily, so nothing runs until the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Validation
{
    public partial class ICLAV_Validator
    {
        /// <summary>
        /// Step2: attività lavorativa. For each year a choice is required, "no activity" excludes
        /// the others, and every activity chosen needs at least one period of its type.
        /// </summary>
        private IEnumerable<ValidationError> ValidateStep2()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                AttivitaLavorativaAnnoPrecedente ap = Model.Item.AttivitaLavPrecedente;
                // The order must match tipiPrec, because flag i is paired with type i in the loop
                // below.
                bool[] sceltePrec = { ap.FlagHaPrestatoAutonoma, ap.FlagHaPrestatoDipendente, ap.FlagLegge68 };
                foreach (ValidationError err in ValidaScelte("ATTIVITA' ANNO PRECEDENTE", sceltePrec, ap.FlagNoAttivita))
                    yield return err;
                var tipiPrec = new[] { ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.ATTIVITA_LAV_AUTONOMA, ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.ATTIVITA_LAV_DIPENDENTE, ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.ATTIVITA_LAV_LEGGE68 };
                for (int i = 0; i < tipiPrec.Length; i++)
                {
                    // There is one error for each chosen type that has no period, so two unmatched
                    // choices yield two identical messages.
                    if (sceltePrec[i] && !ap.PeriodiAttivitaLavorativa.Any(x => x.TipoAttivita == tipiPrec[i]))
                        yield return new ValidationError { FieldName = "ATTIVITA' ANNO PRECEDENTE", ErrorMessage = "Inserire almeno un periodo per ogni attività indicata." };
                }

                // The current year is asked only when the view lets the user fill it (ICLAV_View:
                // holder at most 65 at the presentation date, or no birth date, and no sollecito).
                DateTime? nascita = Model.Item.Anagrafica.Titolare.DataNascita;
                // The age is the span from birth to presentation, added to year 1, minus one. For
                // example, born 1950-06-01 and presented 2017-03-01 gives a date in year 67, so
                // the age is 66 and the step ends. With no birth date, the current year is always
                // checked.
                if (Model.Item.Stringa.IsSollecito || (nascita.HasValue && (new DateTime(1, 1, 1) + (Model.Item.DataPresentazione - nascita.Value)).Year - 1 > 65))
                    yield break;

                AttivitaLavorativaAnnoCorrente ac = Model.Item.AttivitaLavCorrente;
                // The order must match tipiCorr below, flag by flag.
                bool[] scelteCorr = { ac.FlagHaPrestatoAutonoma, ac.FlagHaPrestatoDipendente, ac.FlagLegge68, ac.FlagPrestaAutonoma, ac.FlagPrestaDipendente, ac.FlagOccupato };
                foreach (ValidationError err in ValidaScelte("ATTIVITA' ANNO CORRENTE", scelteCorr, ac.FlagNoAttivita))
                    yield return err;
                var tipiCorr = new[] { ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVITA_LAV_AUTONOMA, ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVITA_LAV_DIPENDENTE, ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVITA_LAV_LEGGE68, ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVTA_LAV_PRESTA_ATTIVITA_LAV_AUTONOMA, ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVTA_LAV_PRESTA_ATTIVITA_LAV_DIPENDENTE, ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVTA_LAV_PRESTA_OCCUPATO };
                for (int i = 0; i < tipiCorr.Length; i++)
                {
                    if (scelteCorr[i] && !ac.PeriodiAttivitaLavorativa.Any(x => x.TipoAttivita == tipiCorr[i]))
                        yield return new ValidationError { FieldName = "ATTIVITA' ANNO CORRENTE", ErrorMessage = "Inserire almeno un periodo per ogni attività indicata." };
                }
            }
        }

        /// <summary>
        /// Yields at most one error, since the two conditions exclude each other: either nothing at
        /// all was answered, or no-activity was ticked together with some activity.
        /// </summary>
        private static IEnumerable<ValidationError> ValidaScelte(string campo, bool[] scelte, bool nessunaAttivita)
        {
            if (!nessunaAttivita && !scelte.Any(x => x))
                yield return new ValidationError { FieldName = campo, ErrorMessage = "Indicare l'attività lavorativa svolta o che non è stata svolta alcuna attività." };
            if (nessunaAttivita && scelte.Any(x => x))
                yield return new ValidationError { FieldName = campo, ErrorMessage = "L'assenza di attività lavorativa esclude le altre attività indicate." };
        }
    }
}
