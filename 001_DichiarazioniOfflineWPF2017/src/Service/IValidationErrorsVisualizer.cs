/*
 * Contract for presenting a set of validation errors together with a context text.
 */
namespace DichiarazioniOfflineWPF2017.Service
{
    using System.Collections.Generic;

    using DichiarazioniOfflineWPF2017.Validation;

    public interface IValidationErrorsVisualizer
    {
        void Show(IEnumerable<ValidationError> errors, string context);
    }
}
