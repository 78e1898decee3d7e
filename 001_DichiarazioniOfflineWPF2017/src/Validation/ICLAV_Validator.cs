/*
 * Checks a declaration wizard's view model one step at a time. Validate reads the model's current
 * step, turns it into the wizard step enum and runs either the step-one check (common declaration
 * data, contacts, and then the legal representative or the holder's residence) or the step-two
 * check. Any other step gets null. The step-one check and the single-period check are iterators,
 * so their rules run only as the caller enumerates the results. Two public helpers cover work
 * periods: one passes the date rules on to the shared utilities, the other rejects a second period
 * of the same activity type.
 */
using Common.Utilities;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Model.ModelEnum;
using DichiarazioniOfflineWPF2017.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace DichiarazioniOfflineWPF2017.Validation
{
    public partial class ICLAV_Validator : ValidationHelper<ICLAV_ViewModel>
    {
        #region [Constructor]
        public ICLAV_Validator(ICLAV_ViewModel target) : base(target) { }
        #endregion [Constructor]

        #region [Validazione]

        /// <summary>
        /// Valida le date del periodo di attività lavorativa selezionato
        /// </summary>
        public IEnumerable<ValidationError> ValidaDatePeriodoAttivitaLavorativa(DateTime DataPresentazione, List<Periodo> periodi, decimal Importo, DateTime DataInizioPeriodo, DateTime DataFinePeriodo, int annoDiRiferimento, DateTime DataFinePeriodoPrec, bool Max6, bool IsAnnoCorrente, bool IsSollecito, DateTime? DataDecesso = null)
        {
            // This method is not an iterator, so the trace scope closes as soon as the sequence is
            // returned. Any deferred work inside that sequence runs after the scope has ended.
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // All the date rules are in the shared utility, and the arguments are passed
                // through unchanged, including the optional death date.
                return ValidationUtils.ValidaDatePeriodoAttivitaLavorativa(DataPresentazione, periodi, Importo, DataInizioPeriodo, DataFinePeriodo, annoDiRiferimento, DataFinePeriodoPrec, Max6, IsAnnoCorrente, IsSollecito, DataDecesso);
            }
        }

        /// <summary>
        /// Verifica che per la tipologia di attività lavorativa indicata non sia già stato inserito un periodo
        /// </summary>
        public IEnumerable<ValidationError> ValidaMaxUnaAttLav(System.Collections.ObjectModel.ObservableCollection<PeriodoAttivitaLavorativaCorrente> periodi, TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE tipoattivita, decimal importo)
        {
            // Because this is an iterator, the monitor is created only when enumeration starts and
            // disposed when it ends.
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // Any period already in the collection with the same activity type is enough to
                // fail. An empty collection, or one without that type, yields no error.
                PeriodoAttivitaLavorativaCorrente pal = periodi.Where(x => x.TipoAttivita == tipoattivita).LastOrDefault();

                if (pal != null)
                {
                    // Only one error comes out, however many periods of that type already exist.
                    yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = "Si può inserire un solo periodo lavorativo." };
                }
            }
        }


        public override IEnumerable<ValidationError> Validate(List<string> pars)
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // Stays null for any step other than the two handled below, so callers must be
                // ready for a null result rather than an empty one.
                IEnumerable<ValidationError> TheErrors = null;

                // CurrentStep is converted to an integer before the cast. Any integer that matches
                // neither case falls through with no error list.
                switch ((WIZARD_ICLAV_STEPS)Convert.ToInt32(Model.CurrentStep))
                {
                    case WIZARD_ICLAV_STEPS.Step1_Anag:
                        TheErrors = ValidateStep1();
                        break;
                    case WIZARD_ICLAV_STEPS.Step2_AttLav:
                        TheErrors = ValidateStep2();
                        break;
                }

                return TheErrors;
            }
        }

        private IEnumerable<ValidationError> ValidateStep1()
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // The shared declaration checks come first, so their errors are listed before the
                // contact and identity errors.
                foreach (ValidationError err in ValidationUtils.BaseDichCommonValidate(Model.Item))
                {
                    yield return err;
                }
                foreach (var ValidationResult in Model.Item.Contatto.Validate(null))
                {
                    // Each contact validation result is reported under the same "CONTATTI" field
                    // name, keeping only its message.
                    yield return new ValidationError { FieldName = "CONTATTI", ErrorMessage = ValidationResult.ErrorMessage };
                }
                // The legal representative's data is checked when either the
                // representative-presenting flag or the legitimated flag is set. Otherwise only
                // the holder's residence is checked.
                if (Model.Item.FlagPresRappLeg || Model.Item.FlagLegittimato)
                {
                    foreach (var ValidationResult in Model.Item.Anagrafica.RappresentanteLegale.Validate(null))
                    {
                        // The field label comes from RL_Legitt_Title, so the same rules report
                        // under whichever title the model gives for the current role.
                        yield return new ValidationError { FieldName = Model.Item.RL_Legitt_Title, ErrorMessage = ValidationResult.ErrorMessage };
                    }
                    // Only type 1 is checked as a natural person.
                    if (Model.Item.Anagrafica.RappresentanteLegale.IdTipoCfPIva == (int)TipoCF.CodiceFiscaleStandard)
                    {
                        // A false result and a ValidationException both end here, and each gives
                        // the same single mismatch message.
                        bool err = false;
                        // All four identity fields must be present before the tax code is compared
                        // with them. If any is missing, the incomplete-data error is raised
                        // instead and the identity comparisons below are skipped.
                        if (Model.Item.Anagrafica.RappresentanteLegale.DataNascita != null &&
                            !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale) &&
                            !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.Cognome) &&
                            !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.Nome))
                        {
                            try
                            {
                                if (!Common.Utilities.ValidationUtils.CheckCodiceFiscale(Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale, Model.Item.Anagrafica.RappresentanteLegale.Cognome, Model.Item.Anagrafica.RappresentanteLegale.Nome, Model.Item.Anagrafica.RappresentanteLegale.DataNascita.Value))
                                {
                                    err = true;
                                }
                            }
                            catch (ValidationException) { err = true; }
                            if (err)
                            {
                                yield return new ValidationError { FieldName = Model.Item.RL_Legitt_Title, ErrorMessage = "Incongruenza tra il codice fiscale inserito ed i dati anagrafici (nome - cognome - data di nascita)." };
                            }

                            // The presenter and the holder are compared only when a representative
                            // or legitimated role is selected. A matching tax code gives one error
                            // under "PRESENTATORE".
                            if (Model.Item.IsRL_or_Legitt_Selected)
                            {
                                //Presentatore ≠ Titolare
                                if (Model.Item.Presentatore.CodiceFiscale == Model.Item.Anagrafica.Titolare.CodiceFiscale)
                                {

                                    yield return new ValidationError { FieldName = "PRESENTATORE", ErrorMessage = "Il Presentatore non può coincidere con il soggetto Titolare della dichiarazione." };
                                }
                            }
                            // Runs apart from the presenter check, so both errors can come out for
                            // one declaration.
                            if (Model.Item.IsRL_or_Legitt_Selected)
                            {
                                //Rapp. Legale ≠ Titolare CF
                                if (Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale == Model.Item.Anagrafica.Titolare.CodiceFiscale)
                                {
                                    string CampoErrore = string.Empty;
                                    // The label follows the legitimated flag. With it set, the
                                    // message reads "Il legittimato non può coincidere...";
                                    // without it, it names the legal representative in lower case.
                                    if (Model.Item.FlagLegittimato)
                                    {
                                        CampoErrore = "LEGITTIMATO";
                                    }
                                    else
                                    {
                                        CampoErrore = "RAPPRESENTANTE LEGALE";
                                    }
                                    yield return new ValidationError { FieldName = CampoErrore, ErrorMessage = string.Format("Il {0} non può coincidere con il soggetto Titolare della dichiarazione.", CampoErrore.ToLower()) };
                                }
                            }
                        }
                        else
                        {
                            yield return new ValidationError { FieldName = Model.Item.RL_Legitt_Title, ErrorMessage = "Dati anagrafici incompleti, inserire i campi (codice fiscale - nome - cognome - data di nascita)." };
                        }
                    }

                    // This residence check depends only on the residence flag, not on the tax-code
                    // type checked above.
                    if (Model.Item.Anagrafica.RappresentanteLegale.FlagPresDatiResidenza)
                    {
                        foreach (var ValidationResult in Model.Item.Anagrafica.RappresentanteLegale.IndirizzoResidenza.Validate(null))
                        {
                            yield return new ValidationError { FieldName = string.Format("RESIDENZA {0}", Model.Item.RL_Legitt_Title), ErrorMessage = ValidationResult.ErrorMessage };
                        }
                    }
                }
                else
                {
                    // The holder's residence is skipped entirely when the no-residence flag is
                    // set.
                    if (!Model.Item.FlagNoDichResidDichiarante)
                    {
                        foreach (var ValidationResult in Model.Item.Anagrafica.Titolare.Residenza.Validate(null))
                        {
                            yield return new ValidationError { FieldName = "RESIDENZA DICHIARANTE", ErrorMessage = ValidationResult.ErrorMessage };
                        }
                        // For country code "I", an empty postal code or one not five characters
                        // long is rejected here. For example, "001234" and "001" fail.
                        if (Model.Item.Anagrafica.Titolare.Residenza.StatoPVComune.CodiceStato == "I" &&
                            (string.IsNullOrEmpty(Model.Item.Anagrafica.Titolare.Residenza.Cap) ||
                            Model.Item.Anagrafica.Titolare.Residenza.Cap.Length != 5))
                        {
                            // This can appear together with errors from the residence's own
                            // validation, since both use the "RESIDENZA DICHIARANTE" field.
                            yield return new ValidationError { FieldName = "RESIDENZA DICHIARANTE", ErrorMessage = "CAP errato, inserire un cap di cinque cifre." };
                        }
                    }
                }
            }
        }
        #endregion [Validazione]
    }
}
