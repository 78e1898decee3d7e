/*
 * Checks the criteria held in the view model's Item and yields a single RICERCA error only when
 * none of them is filled. The result is lazy, so the trace and the check run only when the caller
 * enumerates it.
 */
using System.Collections.Generic;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.ViewModels;

namespace DichiarazioniOfflineWPF2017.Validation
{
    /// <summary>
    /// Checks the search criteria before the search runs: at least one must be given.
    /// </summary>
    public class RicercaSbloccaValidator : ValidationHelper<RicercaSbloccaViewModel>
    {
        public RicercaSbloccaValidator(RicercaSbloccaViewModel target)
            : base(target)
        {
        }

        public override IEnumerable<ValidationError> Validate(List<string> pars)
        {
            using (TraceMonitor Trace = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                // A blank tax code counts as missing, like null. For example, IdTipoModello null,
                // CodiceFiscale "" and AnnoEmissione null give the error, while any one of them
                // set gives none.
                if (Model.Item.IdTipoModello == null && string.IsNullOrEmpty(Model.Item.CodiceFiscale) && Model.Item.AnnoEmissione == null)
                {
                    yield return new ValidationError
                    {
                        FieldName = "RICERCA",
                        ErrorMessage = "Indicare almeno un criterio di ricerca (modello, codice fiscale o anno)."
                    };
                }
            }
        }
    }
}
