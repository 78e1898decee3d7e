/*
 * Collects the problems in a supplier's registry record as a lazily enumerated list of errors, so
 * several can be reported together. Data-annotation results are relabelled under the registry
 * heading. Required fields and contact rules are checked next, then rules keyed on the code type,
 * supplier type and domicile type, and finally the postal code. A failing check does not stop the
 * later ones, and duplicate errors are not removed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DichiarazioniOfflineWPF2017.Helpers;
using Common.Utilities;
using System.ComponentModel.DataAnnotations;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Validation
{
    public class AnagraficaFornitoreValidator : ValidationHelper<ViewModels.AnagraficaFornitoreViewModel>
    {
        #region Constructors
        public AnagraficaFornitoreValidator(ViewModels.AnagraficaFornitoreViewModel target)
            : base(target)
        {
            // The constructor only traces its call; all checking happens in Validate.
            using (var tm = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {

            }
        }
        #endregion
        #region overrides
        public override IEnumerable<ValidationError> Validate(List<string> pars)
        {
            using (var tm = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // Gestione dei controlli agggiuntivi sulla dialog
                IEnumerable<ValidationResult> validationResults = Model.Item.Validate(null);

                // Every annotation result is filed under ANAGRAFICA whatever member it names, so
                // its own field name is lost.
                foreach (ValidationResult validationResult in validationResults)
                    yield return new ValidationError { FieldName = "ANAGRAFICA", ErrorMessage = validationResult.ErrorMessage };

                // A missing or empty Denominazione yields one error; whitespace-only text passes
                // this test.
                if (string.IsNullOrEmpty(Model.Item.Denominazione))
                {
                    yield return new ValidationError
                    {
                        FieldName = "ANAGRAFICA",
                        ErrorMessage = "Il campo 'Denominazione' è obbligatorio."
                    };
                }

                // At least one of Email and Pec is needed, and either alone passes. Contatto
                // itself must be non-null, since its members are read without a check.
                if (string.IsNullOrEmpty(Model.Item.Contatto.Email) && string.IsNullOrEmpty(Model.Item.Contatto.Pec))
                    yield return new ValidationError
                    {
                        FieldName = "CONTATTO",
                        ErrorMessage = "Inserire Email o Pec."
                    };

                // Likewise, at least one of the landline and mobile numbers must be filled in.
                if (string.IsNullOrEmpty(Model.Item.Contatto.Telefono) && string.IsNullOrEmpty(Model.Item.Contatto.Cellulare))
                    yield return new ValidationError
                    {
                        FieldName = "CONTATTO",
                        ErrorMessage = "Inserire almeno un contatto telefonico."
                    };

                // Everything below, including the postal code, runs only when CodFiscPIva is
                // filled in. A null or empty value skips all of these checks.
                if (!string.IsNullOrEmpty(Model.Item.CodFiscPIva))
                {
                    // controllo partita iva
                    if (Model.Item.IdTipoCFPIva == 2)
                    {
                        // Code type 2 requires exactly 11 characters after trimming and a numeric
                        // value, so a 10-digit value such as 1234567890 fails on length. Any type
                        // other than 1 or 2 gets no code check.
                        if (Model.Item.CodFiscPIva.Trim().Length != 11 || !ValidationUtils.IsNumeric(Model.Item.CodFiscPIva))
                        {
                            yield return new ValidationError
                            {
                                FieldName = "ANAGRAFICA",
                                ErrorMessage = "Inserire una partita iva valida."
                            };
                        }
                    }
                    else if (Model.Item.IdTipoCFPIva == 1)
                    {
                        // controllo congruità codice fiscale
                        if (!string.IsNullOrEmpty(Model.Item.CodFiscPIva) && !string.IsNullOrEmpty(Model.Item.Cognome) && !string.IsNullOrEmpty(Model.Item.Nome))
                        {
                            // Code type 1 is checked only when the surname and name are both
                            // present. An empty or null result counts as a pass, and any other
                            // text is reported as it is.
                            string result = ValidationUtils.CheckCongruitaCodiceFiscale(Model.Item.CodFiscPIva, Model.Item.Cognome, Model.Item.Nome);
                            if (!string.IsNullOrEmpty(result))
                            {
                                yield return new ValidationError
                                {
                                    FieldName = "ANAGRAFICA",
                                    ErrorMessage = result
                                };
                            }
                        }
                    }

                    // Supplier type 1 with domicile type 1 needs the peripheral office to be
                    // exactly "000"; a null value also fails this comparison.
                    if ((Model.Item.IdTipoFornitore == 1) && (Model.Item.IdTipoDomiciliazione == 1))
                    {
                        // il campo ufficio periferico deve essere impostato con il valore “000”
                        if (Model.Item.UtentePeriferico != "000")
                        {
                            yield return new ValidationError
                            {
                                FieldName = "ANAGRAFICA",
                                ErrorMessage = "Il campo Ufficio Periferico deve essere impostato con il valore “000”."
                            };
                        }

                    }

                    // Domicile type 2 with code type 2 needs the opposite, any value but "000".
                    // This rule and the one above cannot both apply, since they require different
                    // domicile types.
                    if (Model.Item.IdTipoDomiciliazione == 2 && Model.Item.IdTipoCFPIva == 2)
                    {
                        if (Model.Item.UtentePeriferico == "000")
                        {
                            yield return new ValidationError
                            {
                                FieldName = "ANAGRAFICA",
                                ErrorMessage = "Il campo Ufficio Periferico deve essere impostato con un valore diverso da “000”."
                            };
                        }
                    }

                    // cap
                    if (!string.IsNullOrEmpty(Model.Item.Indirizzo.Cap))
                        if (Model.Item.Indirizzo.Cap.Length != 5 || !ValidationUtils.IsNumeric(Model.Item.Indirizzo.Cap))
                        {
                            // An empty postal code passes; otherwise it must be five digits.
                            yield return new ValidationError
                            {
                                FieldName = "ANAGRAFICA",
                                ErrorMessage = "Cap errato, inserire un valore numerico ci cinque cifre."
                            };
                        }
                }


            }
        }
        #endregion

    }
}
