/*
 * Checks the data entered in an accompaniment wizard and yields a ValidationError for each problem
 * found in the step that the view model says is current. Validate reads CurrentStep and hands off
 * to one of two iterator methods. Step 1 runs the common declaration checks, then either the legal
 * representative or entitled person (field validation, tax code or VAT number, residence) or the
 * declarant's own residence, and finally the contact data. Step 2 checks the hospitalisation
 * periods for the previous and current year. Errors are produced with yield return, so no check
 * runs and no model value is read until the caller enumerates the result.
 */
using System;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.ViewModels;
using System.Collections.Generic;
using log4net;
using DichiarazioniOfflineWPF2017.Enums;
using System.Reflection;
using Common.Utilities;
using System.ComponentModel.DataAnnotations;

namespace DichiarazioniOfflineWPF2017.Validation
{
    /// <summary>
    /// Reads the wizard state through the inherited Model property, whose Item is the declaration
    /// being checked and whose CurrentStep picks which checks run.
    /// </summary>
    public class Accompagnamento_Validator : ValidationHelper<Accompagnamento_ViewModel>
    {
        /// <summary>
        /// Costruttore Base
        /// </summary>
        public Accompagnamento_Validator(Accompagnamento_ViewModel target)
            : base(target)
        {

        }


        /// <summary>
        /// Validazione dello step corrente del wizard
        /// </summary>
        /// <param name="pars">Lista parametri di validazione passati da interfaccia</param>
        public override IEnumerable<ValidationError> Validate(List<string> pars)
        {
            using (TraceMonitor tm = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                IEnumerable<ValidationError> errorList = null;
                // CurrentStep is converted to an int and cast to the step enum; any step other
                // than the two handled leaves errorList null, so callers get null rather than an
                // empty sequence.
                switch ((WIZARD_ICRIC_ACC_STEPS)Convert.ToInt32(this.Model.CurrentStep))
                {
                    case WIZARD_ICRIC_ACC_STEPS.Step1_Anag:
                        errorList = ValidateStep1();
                        break;
                    case WIZARD_ICRIC_ACC_STEPS.Step2_Ricoveri:
                        errorList = ValidateStep2();
                        break;
                    default:
                        break;
                }

                // The step methods are iterators, so this TraceMonitor only wraps building the
                // sequence; the checks themselves run later, under each step method's own
                // TraceMonitor, when the caller enumerates.
                return errorList;
            }
        }

        /// <summary>
        /// Step1: Anagrafica
        /// </summary>
        private IEnumerable<ValidationError> ValidateStep1()
        {
            using (TraceMonitor tm = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // Common declaration errors are streamed first, ahead of the errors specific to
                // this wizard.
                IEnumerable<ValidationError> commonErrors = ValidationUtils.BaseDichCommonValidate(this.Model.Item);

                foreach (var error in commonErrors)
                    yield return error;


                // Either flag means someone other than the holder acts on the declaration, so that
                // person's data is checked; otherwise only the holder's residence is checked.
                if (Model.Item.FlagPresRappLeg || Model.Item.FlagLegittimato)
                {
                    // Label used as FieldName for this person's errors; when both flags are set,
                    // FlagLegittimato wins, giving "LEGITTIMATO".
                    string postFix = "RAPPRESENTANTE LEGALE";
                    if (Model.Item.FlagLegittimato)
                        postFix = "LEGITTIMATO";

                    // Runs the model's own Validate with a null context and reports each message
                    // under the label, e.g. FieldName "RAPPRESENTANTE LEGALE".
                    IEnumerable<ValidationResult> validationResults = Model.Item.Anagrafica.RappresentanteLegale.Validate(null);

                    foreach (ValidationResult validationResult in validationResults)
                        yield return new ValidationError() { FieldName = postFix, ErrorMessage = validationResult.ErrorMessage };


                    // The identifier type picks the check: tax code for the standard type, VAT
                    // number for the other; any other type gets neither check.
                    if (Model.Item.Anagrafica.RappresentanteLegale.IdTipoCfPIva == (int)TipoCF.CodiceFiscaleStandard)
                    {
                        bool hasError = false;
                        // All four values are required because the tax code is compared against
                        // surname, name and birth date; if any is missing, only the "incomplete
                        // data" error is yielded and the two holder-match checks below are
                        // skipped.
                        if (
                            Model.Item.Anagrafica.RappresentanteLegale.DataNascita.HasValue &&
                            !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale) &&
                            !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.Cognome) &&
                            !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.Nome)
                        )
                        {
                            // A false result and a ValidationException both lead to the same
                            // single mismatch error, so the caller never sees the exception.
                            try
                            {
                                if (!Common.Utilities.ValidationUtils.CheckCodiceFiscale(Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale,
                                                                         Model.Item.Anagrafica.RappresentanteLegale.Cognome,
                                                                         Model.Item.Anagrafica.RappresentanteLegale.Nome,
                                                                         Model.Item.Anagrafica.RappresentanteLegale.DataNascita.Value))

                                    hasError = true;
                            }
                            catch (ValidationException)
                            {
                                hasError = true;
                            }

                            if (hasError)
                                yield return new ValidationError() { FieldName = postFix, ErrorMessage = "Incongruenza tra il codice fiscale inserito ed i dati anagrafici (nome - cognome - data di nascita)." };

                            //TITOLARE COINCIDE CON IL PRESENTATORE...? non si puà presentare se stessi...
                            if (Model.Item.IsRL_or_Legitt_Selected)
                            {
                                // Presenter and holder are compared by tax code with ordinal
                                // string equality, so codes differing only in letter case do not
                                // match.
                                if (Model.Item.Presentatore.CodiceFiscale == Model.Item.Anagrafica.Titolare.CodiceFiscale)
                                    yield return new ValidationError() { FieldName = "PRESENTATORE", ErrorMessage = "Il Presentatore non può coincidere con il soggetto Titolare della dichiarazione." };
                            }

                            if (Model.Item.IsRL_or_Legitt_Selected)
                            {
                                // Rappresentnate legale coincide con Titolare
                                if (Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale == Model.Item.Anagrafica.Titolare.CodiceFiscale)
                                {
                                    // Mirrors the label chosen above, since the message names the
                                    // role.
                                    string tipoSoggetto = string.Empty;
                                    if (Model.Item.FlagLegittimato)
                                        tipoSoggetto = "LEGITTIMATO";
                                    else
                                        tipoSoggetto = "RAPPRESENTANTE LEGALE";

                                    // The role is lowercased inside the message, e.g. "Il
                                    // legittimato non può coincidere con il soggetto Titolare
                                    // della dichiarazione."
                                    yield return new ValidationError() { FieldName = tipoSoggetto, ErrorMessage = string.Format("Il {0} non può coincidere con il soggetto Titolare della dichiarazione.", tipoSoggetto.ToLower()) };
                                }
                            }
                        }
                        else
                            yield return new ValidationError() { FieldName = postFix, ErrorMessage = "Dati anagrafici incompleti, inserire i campi (codice fiscale - nome - cognome - data di nascita)." };
                    }
                    else if (Model.Item.Anagrafica.RappresentanteLegale.IdTipoCfPIva == (int)TipoCF.PartitaIva)
                    {
                        // A failed VAT number check yields one error under the role label.
                        if (!Common.Utilities.ValidationUtils.ControllaPartitaIva(Model.Item.Anagrafica.RappresentanteLegale.PartitaIva))
                            yield return new ValidationError() { FieldName = postFix, ErrorMessage = "Partita IVA errata, inserire 11 caratteri numerici." };
                    }


                    // Residence is validated only when the person has residence data flagged as
                    // present; errors are labelled "RESIDENZA " plus the role.
                    if (Model.Item.Anagrafica.RappresentanteLegale.FlagPresDatiResidenza)
                    {
                        IEnumerable<ValidationResult> residenzaValidationResults = Model.Item.Anagrafica.RappresentanteLegale.IndirizzoResidenza.Validate(null);

                        foreach (ValidationResult validationResult in residenzaValidationResults)
                            yield return new ValidationError() { FieldName = "RESIDENZA " + postFix, ErrorMessage = validationResult.ErrorMessage };

                        // Any CodiceStato other than "I" is handled as a foreign address and then
                        // needs CittaEstero; this error can come alongside those from the
                        // residence's own Validate.
                        if (Model.Item.Anagrafica.RappresentanteLegale.IndirizzoResidenza.StatoPVComune.CodiceStato != "I" && string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.IndirizzoResidenza.StatoPVComune.CittaEstero))
                            yield return new ValidationError() { FieldName = "RESIDENZA " + postFix, ErrorMessage = "Città estero obbligatoria" };
                    }
                }
                else
                {
                    //Dichiarante è uno dei richiedenti
                    if (!Model.Item.FlagNoDichResidDichiarante)
                    {
                        // In this branch the declarant is the holder, and the holder's residence
                        // is validated unless FlagNoDichResidDichiarante is set.
                        IEnumerable<ValidationResult> validationResults = Model.Item.Anagrafica.Titolare.Residenza.Validate(null);

                        foreach (ValidationResult validationResult in validationResults)
                            yield return new ValidationError() { FieldName = "RESIDENZA DICHIARANTE", ErrorMessage = validationResult.ErrorMessage };
                    }
                }


                // Contact data is validated in both branches and its errors always come last.
                IEnumerable<ValidationResult> contattoValidationResults = Model.Item.Contatto.Validate(null);
                foreach (ValidationResult validationResult in contattoValidationResults)
                    yield return new ValidationError() { FieldName = "CONTATTO", ErrorMessage = validationResult.ErrorMessage };
            }
        }

        /// <summary>
        /// Step2: Ricoveri
        /// </summary>
        private IEnumerable<ValidationError> ValidateStep2()
        {
            // The checks below are independent, so a single pass can yield several errors, e.g.
            // missing periods for both years plus a missing current start date.
            using (TraceMonitor tm = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                //Anno precedente:
                //Se è stato ricoverato..inserire almeno un periodo
                if (Model.Item.RicoveroAnnoPrecedente.InPassatoGratuito && Model.Item.RicoveroAnnoPrecedente.Periodi.Count == 0)
                    yield return new ValidationError() { FieldName = "RICOVERI ANNO PRECEDENTE", ErrorMessage = "Inserire almeno un periodo [E' stato ricoverato a titolo gratuito]" };

                //Anno corrente:
                //Se è stato ricoverato..inserire almeno un periodo
                if (Model.Item.RicoveroAnnoCorrente.InPassatoGratuito && Model.Item.RicoveroAnnoCorrente.Periodi.Count == 0)
                    yield return new ValidationError() { FieldName = "RICOVERI ANNO CORRENTE", ErrorMessage = "Inserire almeno un periodo per la voce [E' stato ricoverato a titolo gratuito]" };

                //Impossibile inserire un ricovero in corso se è presente un soggetto deceduto (FL_LEGITTIMATO = 1)
                if (Model.Item.RicoveroAnnoCorrente.AttualmenteRicoverato && Model.Item.FlagLegittimato)
                    yield return new ValidationError() { FieldName = "RICOVERI ANNO CORRENTE", ErrorMessage = "Impossibile inserire un ricovero in corso in presenza di un soggetto deceduto." };

                // Being currently hospitalised needs a start date; with no date the overlap check
                // below is skipped.
                if (Model.Item.RicoveroAnnoCorrente.AttualmenteRicoverato && Model.Item.RicoveroAnnoCorrente.DataAttualRicovero == null)
                    yield return new ValidationError() { FieldName = "RICOVERI ANNO CORRENTE", ErrorMessage = "Inserire data inizio ricovero per la voce [E' ricoverato a titolo gratuito dal]" };


                //Controlla che la data di ricovero non sia compresa tra le date di un periodo
                if (Model.Item.RicoveroAnnoCorrente.AttualmenteRicoverato && Model.Item.RicoveroAnnoCorrente.DataAttualRicovero != null)
                {
                    // Each current-year period is checked for whether it contains the current
                    // start date.
                    foreach (Periodo item in Model.Item.RicoveroAnnoCorrente.Periodi)
                    {
                        // Dal.Value and Al.Value need both dates set on every period reached; a
                        // period missing either one throws instead of yielding an error.
                        if (ValidationUtils.IsBetween(Model.Item.RicoveroAnnoCorrente.DataAttualRicovero.Value, item.Dal.Value, item.Al.Value))
                        {
                            yield return new ValidationError() { FieldName = "PERIODO ERRATO", ErrorMessage = "La data di attuale ricovero è sovrapposta ai periodi di ricovero." };
                            // Stops after the first overlap, so a start date inside two periods
                            // still gives a single "PERIODO ERRATO" error.
                            break;
                        }
                    }
                }
            }
        }

    }

}
