/*
 * Shows validation errors in a modal error-viewer dialog, whose director is disposed once
 * ShowDialog returns, even if it throws.
 */
namespace DichiarazioniOfflineWPF2017.Service
{
    using System.Collections.Generic;

    using DichiarazioniOfflineWPF2017.Mediators;
    using DichiarazioniOfflineWPF2017.Validation;

    public class ValidationErrorsVisualizer : IValidationErrorsVisualizer
    {
        public void Show(IEnumerable<ValidationError> errors, string context = null)
        {
            using (ErrorViewerDialogDirector ev = new ErrorViewerDialogDirector(errors))
            {
                ev.ShowDialog();
            }
        }
    }
}
