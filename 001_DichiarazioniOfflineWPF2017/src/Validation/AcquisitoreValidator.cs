/*
 * Validates the acquirer data as a lazily run sequence of errors. The item's own data-annotation
 * results come first, then a check that the tax code matches the surname, name and birth date. A
 * missing birth date yields a required-field error instead, and the tax-code check is skipped in
 * that case. Nothing runs until the caller enumerates the result, and that includes tracing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DichiarazioniOfflineWPF2017.Helpers;
using Common.Utilities;
using System.ComponentModel.DataAnnotations;

namespace DichiarazioniOfflineWPF2017.Validation
{
    public class AcquisitoreValidator : ValidationHelper<ViewModels.AcquisitoreViewModel>
    {
        #region Constructors
        public AcquisitoreValidator(ViewModels.AcquisitoreViewModel target): base(target){ }
        #endregion

        #region overrides
        public override IEnumerable<ValidationError> Validate(List<string> pars)
        {
            using (var tm = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                bool isCfError = false;

                // Gestione dei controlli agggiuntivi sulla dialog
                IEnumerable<ValidationResult> validationResults = Model.Item.Validate(null);

                // Each annotation result becomes an error named after its first member; a result
                // with no member names gets a null field name.
                foreach (ValidationResult validationResult in validationResults)
                    yield return new ValidationError { FieldName = validationResult.MemberNames.FirstOrDefault(), ErrorMessage = validationResult.ErrorMessage };


                // controllo il codice fiscale
                if (Model.Item.DataNascita != null)
                {
                    try
                    {
                        // The cast cannot fail because this branch requires a birth date. A false
                        // result and a ValidationException both produce the same single error,
                        // while any other exception reaches the caller.
                        if (!ValidationUtils.CheckCodiceFiscale(Model.Item.CodiceFiscale, Model.Item.Cognome, Model.Item.Nome, (DateTime)Model.Item.DataNascita))
                            isCfError = true;
                    }
                    catch (ValidationException)
                    {
                        isCfError = true;
                    }

                    if (isCfError)
                    {
                        yield return new ValidationError
                        {
                            FieldName = "Codice Fiscale",
                            ErrorMessage = "Incongruenza tra il codice fiscale inserito ed i dati anagrafici (nome - cognome - data di nascita)."
                        };

                    }

                }
                else
                {
                    yield return new ValidationError
                    {
                        FieldName = "Data di nascita",
                        ErrorMessage = "Data di nascita obbligatorio."
                    };

                }
            }

        }
        #endregion

    }
}
