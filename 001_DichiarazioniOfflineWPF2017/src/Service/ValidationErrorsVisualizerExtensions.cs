namespace DichiarazioniOfflineWPF2017.Service
{
    using System.Collections.Generic;

    using DichiarazioniOfflineWPF2017.Validation;

    public static class ValidationErrorsVisualizerExtensions
    {
        /// <summary>
        /// Shows the errors without a context.
        /// </summary>
        public static void Show(this IValidationErrorsVisualizer visualizer, IEnumerable<ValidationError> errors)
        {
            visualizer.Show(errors, null);
        }
    }
}
