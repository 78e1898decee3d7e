/*
 * Validates a wizard about stays abroad and hospital stays, one step at a time, and also checks
 * single stays and foreign sojourns. Validate reads the current step from the view model and
 * returns the lazy sequence of the matching step method. The step methods and the item checks read
 * the declaration through Model and report each problem as a ValidationError with a field label
 * and an Italian message. The item checks are chained: the own-cost stay check runs the SSN stay
 * check, which runs the private period check, and each passes on the inner errors before adding
 * its own. Every method that yields is an iterator, so none of its checks runs until the result is
 * enumerated.
 */
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace DichiarazioniOfflineWPF2017.Validation
{
    /// <summary>
    /// Reads the view model's Item, CurrentStep and IsACVisible through Model and declares no
    /// fields of its own, so each call works only on the current model state.
    /// </summary>
    public class ACC_AS_PS_Validator : ValidationHelper<ACC_AS_PS_ViewModel>
    {
        public ACC_AS_PS_Validator(ACC_AS_PS_ViewModel target)
            : base(target)
        {
        }

        /// <summary>
        /// Turns Model.CurrentStep into an int with Convert.ToInt32 and casts it to the step enum.
        /// For a step outside the three cases, ret stays null, so callers get null and not an empty
        /// sequence.
        /// </summary>
        public override IEnumerable<ValidationError> Validate(List<string> pars)
        {
            // This method has no yield, so its trace scope covers only choosing the step. The
            // step's own checks run later, inside their own trace scopes, when the caller
            // enumerates ret.
            using (TraceMonitor traceUtility = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                IEnumerable<ValidationError> ret = null;
                switch ((WIZARD_ACC_AS_PS_STEPS)Convert.ToInt32(Model.CurrentStep))
                {
                    case WIZARD_ACC_AS_PS_STEPS.Step1_Anag:
                        ret = ValidateStep1();
                        break;

                    case WIZARD_ACC_AS_PS_STEPS.Step2_Soggiorni:
                        ret = ValidateStep2();
                        break;

                    case WIZARD_ACC_AS_PS_STEPS.Step3_Ricoveri:
                        ret = ValidateStep3();
                        break;    
                }
    
                return ret;
            }  
        }

        /// <summary>
        /// Valida un periodo di ricovero a carico proprio
        /// </summary>
        /// <param name="ricovero"></param>
        /// <param name="ricoveri"></param>
        /// <param name="soggiorni"></param>
        /// <param name="IsAnnoCorrente"></param>
        /// <param name="DataDecesso"></param>
        /// <returns></returns>
        public IEnumerable<ValidationError> ValidateRicoveroPROP(DateTime DataPresentazione, int annoDiRiferimento, RicoveroACCASPS ricovero, List<RicoveroACCASPS> ricoveri, List<SoggiornoEstero> soggiorni, bool IsAnnoCorrente, bool IsSollecito, DateTime? DataDecesso = null)
        {
            // Because this is an iterator, the trace scope opens on the first MoveNext, not when
            // the method is called. It closes when enumeration ends or the enumerator is disposed.
            using (TraceMonitor traceUtility = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // The period, institute and overlap errors from the SSN check come first, so the
                // amount error, if any, is always the last one yielded.
                IEnumerable<ValidationError> errColl = ValidateRicoveroSSN(DataPresentazione, annoDiRiferimento, ricovero, ricoveri, soggiorni, IsAnnoCorrente, IsSollecito, DataDecesso);
                // Inner errors are passed on unchanged and keep their own field names.
                foreach (ValidationError err in errColl)
                    yield return err;

                #region -- Importo retta --
                // Zero counts as missing: an amount of 0 and any negative amount give the same
                // error.
                if (ricovero.Importo <= 0)
                    yield return new ValidationError()
                    {
                        FieldName = "IMPORTO RETTA",
                        ErrorMessage = "Inserire l'importo pagato."
                    };

                #endregion
            }
        }

        /// <summary>
        /// Valida il periodo di ricovero e la parte anagrafica del ricovero a carico SSN
        /// </summary>
        /// <param name="ricovero"></param>
        /// <param name="ricoveri"></param>
        /// <param name="soggiorni"></param>
        /// <param name="IsAnnoCorrente"></param>
        /// <param name="DataDecesso"></param>
        /// <returns></returns>
        public IEnumerable<ValidationError> ValidateRicoveroSSN(DateTime DataPresentazioneDichiarazione, int annoDiRiferimento, RicoveroACCASPS ricovero, List<RicoveroACCASPS> ricoveri, List<SoggiornoEstero> soggiorni, bool IsAnnoCorrente, bool IsSollecito, DateTime? DataDecesso = null)
        {
            using (TraceMonitor traceUtility = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                #region -- Validazione periodo.

                // Period errors come before the institute and overlap errors. The period check
                // reports at most one range error, plus a separate death-date error when that
                // applies.
                IEnumerable<ValidationError> errColl = ValidatePeriodoRicovero(DataPresentazioneDichiarazione, annoDiRiferimento, ricovero, IsAnnoCorrente, IsSollecito, DataDecesso);
                foreach (ValidationError err in errColl)
                    yield return err;
                #endregion  

                #region -- Istituto --

                // A null name and an empty name both count as a missing institute.
                if (string.IsNullOrEmpty(ricovero.Istituto))
                    yield return new ValidationError()
                    {
                        FieldName = "ISTITUTO",
                        ErrorMessage = "Inserire il nome dell'Istituto presso il quale è stato ricoverato."
                    };

                #endregion

                #region -- Lookup Colisione Date--
                foreach (RicoveroACCASPS r in ricoveri)
                {
                    // The null test sits inside the loop, so a stay with a missing start or end
                    // gets no collision error here. The period check above has already reported
                    // the missing dates.
                    if (ricovero.DataInizio != null && ricovero.DataFine != null)
                    {
                        // A collision is reported when the new stay and an existing stay share at
                        // least one day, both bounds included.
                        if (ricovero.DataInizio.Value <= r.DataFine.Value &&
                            ricovero.DataFine.Value >= r.DataInizio.Value)
                        {
                            // Worked case: an existing stay on days 10 to 20 and a new stay on
                            // days 20 to 25 collide, because 20 <= 20 and 25 >= 10. A new stay
                            // starting on day 21 would pass.
                            yield return new ValidationError()
                            {
                                FieldName = "PERIODO ERRATO",
                                ErrorMessage = "Le date selezionate individuano periodi sovrapposti a quelli dei ricoveri precedentemente inseriti."
                            };
                            // Stopping at the first clash gives at most one overlap error for this
                            // list, however many stays collide.
                            break;
                        }
                    }
                }
                #endregion

                #region -- Lookup Colisione Date Soggiorni
                // Applies the same inclusive test to the foreign sojourns, using each sojourn's
                // Periodo.Dal and Periodo.Al as its bounds. One stay can therefore get one error
                // from each list.
                foreach (SoggiornoEstero r in soggiorni)
                {
                    if (ricovero.DataInizio != null && ricovero.DataFine != null)
                    {
                        if (ricovero.DataInizio.Value <= r.Periodo.Al.Value &&
                            ricovero.DataFine.Value >= r.Periodo.Dal.Value)
                        {
                            // The message differs from the one for a clash between stays, so the
                            // user can tell which list overlaps.
                            yield return new ValidationError()
                            {
                                FieldName = "PERIODO ERRATO",
                                ErrorMessage = "Le date selezionate individuano periodi sovrapposti rispetto ai soggiorni inseriti."
                            };
                            break;
                        }
                    }
                }
                #endregion

            }	
        }

        /// <summary>
        /// Checks one foreign sojourn in three parts, in this order: its period against the
        /// sojourns already entered, then against the hospital stays, then four address fields.
        /// Unlike the stay checks, it takes the submission date from Model.Item.DataPresentazione
        /// rather than from a parameter, so Model must hold the declaration when the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<ValidationError> ValidateSoggiornoEstero(Indirizzo indirizzo, Periodo periodo, ObservableCollection<Periodo> periodi, List<RicoveroACCASPS> ricoveri, int annoRiferimento, bool IsAnnoCorrente, bool IsSollecito, DateTime? DataDecesso = null)
        {
            using (TraceMonitor traceUtility = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // Holds the end of the previous sojourn, which is passed to
                // ValidaDatePeriodoGenerico together with the new period.
                DateTime dataFinePeriodoPrecedente;

                // If sojourns already exist, the last one in collection order supplies the bound
                // through its Al value. If there are none, the day before the reference year
                // starts is used: for annoRiferimento Y that is 31 December of Y-1.
                if (periodi.Count > 0)
                    dataFinePeriodoPrecedente = periodi.LastOrDefault().Al.Value;
                else
                    dataFinePeriodoPrecedente = new DateTime(annoRiferimento - 1, 12, 31);


                // The generic check needs both bounds. If either is missing, a single
                // required-dates error takes its place.
                if (periodo.Dal != null && periodo.Al != null)
                {
                    #region --Validazione periodo--
                    // Each error from the shared helper is relabelled with FieldName PERIODO and
                    // keeps only its message, so every period problem appears under one field.
                    foreach (ValidationError err in ValidationUtils.ValidaDatePeriodoGenerico(periodi, Model.Item.DataPresentazione, periodo.Dal.Value, periodo.Al.Value, annoRiferimento, dataFinePeriodoPrecedente, IsAnnoCorrente, IsSollecito, DataDecesso))
                    {
                        yield return new ValidationError()
                        {
                            FieldName = "PERIODO",
                            ErrorMessage = err.ErrorMessage
                        };
                    }
                    #endregion
                }
                else
                    yield return new ValidationError()
                    {
                        FieldName = "PERIODO",
                        ErrorMessage = "Data di inizio e fine periodo di soggiorno estero obbligatorie"
                    };

                #region -- Sovrapposizione ricoveri --

                // Uses the same inclusive overlap test as ValidateRicoveroSSN, seen from the
                // sojourn side, and stops after the first clash.
                foreach (RicoveroACCASPS r in ricoveri)
                {
                    // If the bounds are missing, the loop exits at once, so the missing dates
                    // produce only the required-dates error above.
                    if (periodo.Dal == null || periodo.Al == null)
                        break;

                    if (periodo.Dal.Value <= r.DataFine.Value &&
                        periodo.Al.Value >= r.DataInizio.Value)
                    {
                        yield return new ValidationError()
                        {
                            FieldName = "PERIODO ERRATO",
                            ErrorMessage = "Le date selezionate individuano periodi sovrapposti rispetto ai ricoveri inseriti."
                        };
                        break;
                    }

                }

                #endregion

                #region -- Check Indirizzo
                // The four address checks are independent: each missing value yields its own
                // error, and both Via and Cap report under INDIRIZZO. StatoPVComune is read
                // without a null test, so it has to be present on the address passed in.
                if (string.IsNullOrEmpty(indirizzo.StatoPVComune.CodiceStato))
                    yield return new ValidationError()
                    {
                        FieldName = "STATO",
                        ErrorMessage = "Selezionare uno stato estero."
                    };

                if (string.IsNullOrEmpty(indirizzo.StatoPVComune.CittaEstero))
                    yield return new ValidationError()
                    {
                        FieldName = "CITTA'",
                        ErrorMessage = "Inseire una città estera."
                    };

                if (string.IsNullOrEmpty(indirizzo.Via))
                    yield return new ValidationError()
                    {
                        FieldName = "INDIRIZZO",
                        ErrorMessage = "Inserire un indirizzo."
                    };

                if (string.IsNullOrEmpty(indirizzo.Cap))
                    yield return new ValidationError()
                    {
                        FieldName = "INDIRIZZO",
                        ErrorMessage = "Inserire un cap."
                    };
                #endregion
            }	
        }

        /// <summary>
        /// Valida il periodo di ricovero
        /// </summary>
        /// <param name="ricovero"></param>
        /// <param name="IsAnnoCorrente"></param>
        /// <param name="DataDecesso"></param>
        /// <returns></returns>
        private IEnumerable<ValidationError> ValidatePeriodoRicovero(DateTime DataPresentazioneDichiarazione, int annoDiRiferimento, RicoveroACCASPS ricovero, bool IsAnnoCorrente, bool IsSollecito, DateTime? DataDecesso)
        {
            // Builds the allowed window from the reference year. It runs from 1 January to 31
            // December, and the latest allowed date is 31 December unless the declaration is for
            // the current year and is not a reminder.
            using (TraceMonitor traceUtility = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                DateTime DataInizioPeriodo = new DateTime(annoDiRiferimento, 1, 1);
                DateTime DataFinePeriodo = new DateTime(annoDiRiferimento, 12, 31);
                DateTime DataPresentazione = new DateTime(annoDiRiferimento, 12, 31);

                // Example: a current-year, non-reminder declaration submitted mid-year caps the
                // stay at the submission date, so a stay ending after that date is rejected. With
                // IsSollecito set, or for a past year, the cap stays at 31 December.
                if (IsAnnoCorrente && !IsSollecito)
                    DataPresentazione = DataPresentazioneDichiarazione;
                
                // Only a stay with both dates gets the range checks; otherwise the required-dates
                // error is the only result.
                if (ricovero.DataInizio != null && ricovero.DataFine != null)
                {
                    #region -- Check data decesso compresa nel periodo del ricovero--

                    // Compares dates without their time part. A death on the stay's last day
                    // passes, while a death one day earlier fails. This check is separate from the
                    // chain below, so it can add a second error.
                    if (DataDecesso != null && DataDecesso.Value.Date < ricovero.DataFine.Value.Date)
                        yield return new ValidationError()
                        {
                            FieldName = "PERIODO ERRATO",
                            ErrorMessage = string.Format("La data di decesso {0} è antecedente alla fine del periodo.", DataDecesso.Value.ToShortDateString())
                        };
                    #endregion

                    #region -- Check Date Range --

                    // The chain uses else-if, so only the first broken rule is reported, in this
                    // order: start after year end, start after the cap, end after the cap, end
                    // before start, then start before the year. The comparisons are on nullable
                    // dates, but both dates are known to be set here, so they behave as plain date
                    // comparisons.
                    if (ricovero.DataInizio > (DataFinePeriodo.Date))
                        yield return new ValidationError()
                        {
                            FieldName = "PERIODO ERRATO",
                            ErrorMessage = string.Format("La data di inizio del periodo non può essere successiva alla data [{0}]", DataFinePeriodo.ToShortDateString())
                        };
                    else if (ricovero.DataInizio > (DataPresentazione.Date))
                        yield return new ValidationError()
                        {
                            FieldName = "PERIODO ERRATO",
                            ErrorMessage = string.Format("La data di inizio del periodo non può essere successiva alla data [{0}]", DataPresentazione.ToShortDateString())
                        };
                    else if (ricovero.DataFine > (DataPresentazione.Date))
                        yield return new ValidationError()
                        {
                            FieldName = "PERIODO ERRATO",
                            ErrorMessage = string.Format("La data di fine del periodo non può essere successiva alla data [{0}]", DataPresentazione.ToShortDateString())
                        };
                    else if (ricovero.DataInizio > ricovero.DataFine)
                        yield return new ValidationError()
                        {
                            FieldName = "PERIODO ERRATO",
                            ErrorMessage = "La data di fine del periodo non può essere antecedente alla data di inizio"
                        };
                    else if (ricovero.DataInizio < DataInizioPeriodo.Date)
                        yield return new ValidationError()
                        {
                            FieldName = "PERIODO ERRATO",
                            ErrorMessage = string.Format("La data di inizio del periodo non può essere antecedente a {0}", DataInizioPeriodo.ToShortDateString())
                        };

                    #endregion
                }
                else
                    yield return new ValidationError()
                    {
                        FieldName = "PERIODO ERRATO",
                        ErrorMessage = "Data inizio e fine ricovero obbligatorie"
                    };
                }
        }

        #region - Steps
        /// <summary>
        /// Checks the declarant step in this order: common checks on the declaration; then, when a
        /// legal representative or authorised person is present, that person's data, tax code and
        /// residence; then the holder's residence; and last the contacts. Errors are yielded in
        /// that same order.
        /// </summary>
        private IEnumerable<ValidationError> ValidateStep1()
        {
            using (TraceMonitor traceUtility = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                /***************************************************************************
                * ANAGRAFICA DICHIARANTE 
                ***************************************************************************/
                //Controlli aggiuntivi per titolari e legittimati
                IEnumerable<ValidationError> errColl = ValidationUtils.BaseDichCommonValidate(Model.Item);
                foreach (ValidationError err in errColl)
                {
                    yield return err;
                }
                //Validazione anche del legittimatore, se necessario.
                if (Model.Item.FlagPresRappLeg || Model.Item.FlagLegittimato)
                {
                    // Validate(null) passes no context. Each ValidationResult becomes a
                    // ValidationError labelled with RL_Legitt_Title, so the label follows
                    // whichever role the declaration uses.
                    IEnumerable<ValidationResult> errors = Model.Item.Anagrafica.RappresentanteLegale.Validate(null);
                    foreach (ValidationResult err in errors)
                    {
                        yield return new ValidationError()
                        {
                            FieldName = Model.Item.RL_Legitt_Title,
                            ErrorMessage = err.ErrorMessage
                        };
                    }

                    //Controllo codici fiscali con dati anagrafici
                    if (Model.Item.Anagrafica.RappresentanteLegale.IdTipoCfPIva == (int)DichiarazioniOfflineWPF2017.Enums.TIPO_CFPIVA.CodFis)
                    {
                        // Set when CheckCodiceFiscale returns false or throws a
                        // ValidationException, so both cases give the same single mismatch
                        // message.
                        bool erroreDatiAnagrafici = false;
                        // Tax code, surname, name and birth date must all be present. If any is
                        // missing, only the incomplete-data error in the else branch is yielded,
                        // and the tax-code and same-person checks are skipped.
                        if (Model.Item.Anagrafica.RappresentanteLegale.DataNascita != null &&
                            !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale) &&
                            !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.Cognome) &&
                            !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.Nome))
                        {
                            try
                            {
                                if (!Common.Utilities.ValidationUtils.CheckCodiceFiscale(Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale,
                                                                             Model.Item.Anagrafica.RappresentanteLegale.Cognome,
                                                                             Model.Item.Anagrafica.RappresentanteLegale.Nome,
                                                                              Model.Item.Anagrafica.RappresentanteLegale.DataNascita.Value))
                                {
                                    erroreDatiAnagrafici = true;
                                }
                            }
                            catch (ValidationException)
                            {
                                erroreDatiAnagrafici = true;
                            }
                            if (erroreDatiAnagrafici)
                            {
                                yield return new ValidationError()
                                {
                                    FieldName = Model.Item.RL_Legitt_Title,
                                    ErrorMessage = @"Incongruenza tra il codice fiscale inserito ed i dati anagrafici (nome - cognome - data di nascita)."
                                };
                            }

                            //Il presentatore non deve coincidere con il Titolare
                            if (Model.Item.IsRL_or_Legitt_Selected)
                                if (Model.Item.Presentatore.CodiceFiscale == Model.Item.Anagrafica.Titolare.CodiceFiscale)
                                {
                                    // The codes are compared with ==, an ordinal string
                                    // comparison, so they match only when identical character for
                                    // character, letter case included.
                                    yield return new ValidationError()
                                    {
                                        FieldName = "PRESENTATORE",
                                        ErrorMessage = "Il Presentatore non può coincidere con il soggetto Titolare della dichiarazione."
                                    };
                                }
                            // Applies the same identity test to the representative. It runs only
                            // inside the complete-data branch, so it never runs when personal data
                            // is missing.
                            if (Model.Item.IsRL_or_Legitt_Selected)
                                if (Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale == Model.Item.Anagrafica.Titolare.CodiceFiscale)
                                {
                                    string suffisso = string.Empty;
                                    // When both flags are set, FlagLegittimato wins and the
                                    // LEGITTIMATO label is chosen. The message reuses the label in
                                    // lower case.
                                    if (Model.Item.FlagLegittimato)
                                    {
                                        suffisso = "LEGITTIMATO";
                                    }
                                    else
                                    {
                                        suffisso = "RAPPRESENTANTE LEGALE";
                                    }

                                    yield return new ValidationError()
                                    {
                                        FieldName = suffisso,
                                        ErrorMessage = string.Format("Il {0} non può coincidere con il soggetto Titolare della dichiarazione.", suffisso.ToLower())
                                    };
                                }
                        }
                        else
                        {
                            yield return new ValidationError()
                            {
                                FieldName = Model.Item.RL_Legitt_Title,
                                ErrorMessage = "Dati anagrafici incompleti, inserire i campi (codice fiscale - nome - cognome - data di nascita)."
                            };
                        }
                    }
                    else
                    {
                        //Se Persona Giuridica la partita iva deve essere di 11 caratteri
                        if (Model.Item.Anagrafica.RappresentanteLegale.PartitaIva.Length > 0)
                        {
                            // Applies when the type is not a tax code. An empty VAT number passes
                            // this check; a non-empty one is rejected unless it has exactly 11
                            // characters.
                            if (Model.Item.Anagrafica.RappresentanteLegale.PartitaIva.Length != 11)
                            {
                                yield return new ValidationError()
                                {
                                    FieldName = Model.Item.RL_Legitt_Title,
                                    ErrorMessage = "Partita IVA errata, inserire 11 caratteri numerici."
                                };
                            }
                        }
                    }

                    // residenza rappresentante legale
                    if (Model.Item.Anagrafica.RappresentanteLegale.FlagPresDatiResidenza)
                    {
                        // Reuses the errors variable for the residence results, labelled RESIDENZA
                        // followed by the role title.
                        errors = Model.Item.Anagrafica.RappresentanteLegale.IndirizzoResidenza.Validate(null);
                        foreach (ValidationResult err in errors)
                        {
                            yield return new ValidationError()
                            {
                                FieldName = string.Format("RESIDENZA {0}", Model.Item.RL_Legitt_Title),
                                ErrorMessage = err.ErrorMessage
                            };
                        }
                        // Any state code other than "I", null included, also requires a foreign
                        // city, in addition to the address's own validation.
                        if (Model.Item.Anagrafica.RappresentanteLegale.IndirizzoResidenza.StatoPVComune.CodiceStato != "I" &&
                            string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.IndirizzoResidenza.StatoPVComune.CittaEstero))
                        {
                            yield return new ValidationError()
                            {
                                FieldName = string.Format("RESIDENZA {0}", Model.Item.RL_Legitt_Title),
                                ErrorMessage = "Città estero obbligatoria"
                            };
                        }
                    }
                }

                // The holder's residence is validated unless FlagNoDichResidDichiarante is set.
                if (!Model.Item.FlagNoDichResidDichiarante)
                {
                    // Results are relabelled under RESIDENZA DICHIARANTE, whatever the role flags
                    // above were.
                    IEnumerable<ValidationResult> residenzaErrors = Model.Item.Anagrafica.Titolare.Residenza.Validate(null);
                    foreach (ValidationResult err in residenzaErrors)
                    {
                        yield return new ValidationError()
                        {
                            FieldName = "RESIDENZA DICHIARANTE",
                            ErrorMessage = err.ErrorMessage
                        };
                    }
                }
                // Contacts are checked in every case and come last in the sequence.
                IEnumerable<ValidationResult> ContattiErrors = Model.Item.Contatto.Validate(null);
                foreach (ValidationResult err in ContattiErrors)
                {
                    yield return new ValidationError()
                    {
                        FieldName = "CONTATTI",
                        ErrorMessage = err.ErrorMessage
                    };
                }
            }
        }

        /// <summary>
        /// Checks the sojourn step: the previous year always, and the current year only when
        /// Model.IsACVisible is true. For each year, IsSoggiornoItalia decides whether the Italian
        /// sojourn is validated or at least one foreign sojourn is required.
        /// </summary>
        private IEnumerable<ValidationError> ValidateStep2()
        {
            using (TraceMonitor traceUtility = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // Shared by both years; each branch assigns it before reading it.
                IEnumerable<ValidationResult> errCollItalia;

                if (Model.Item.SoggiorniAnnoPrecedente.IsSoggiornoItalia)
                {
                    #region Validazione Soggiorni Anno Precedente
                    #region -- Validazioni Soggiorno Italia --

                    errCollItalia = Model.Item.SoggiorniAnnoPrecedente.SoggiornoItalia.Validate(null);
                    foreach (ValidationResult err in errCollItalia)
                    {
                        yield return new ValidationError()
                        {
                            FieldName = "SOGGIORNI ANNO PRECEDENTE - ITALIA",
                            ErrorMessage = err.ErrorMessage
                        };
                    }

                    // The CAP must have exactly 5 characters: null fails, and so do four or six
                    // characters. This error is added after the model's own results.
                    if (Model.Item.SoggiorniAnnoPrecedente.SoggiornoItalia.Cap == null || Model.Item.SoggiorniAnnoPrecedente.SoggiornoItalia.Cap.Length != 5)
                        yield return new ValidationError()
                           {
                               FieldName = "SOGGIORNI ANNO PRECEDENTE - ITALIA",
                               ErrorMessage = "Cap errato, inserire 5 caratteri"
                           };
                    #endregion
                }
                else
                {
                    #region -- Validazioni Soggiorno Estero --

                    // A null list counts the same as an empty one. The individual foreign sojourns
                    // are not checked again here.
                    if (Model.Item.SoggiorniAnnoPrecedente.SoggiorniEstero == null || Model.Item.SoggiorniAnnoPrecedente.SoggiorniEstero.Count <= 0)
                        yield return new ValidationError()
                        {
                            FieldName = "SOGGIORNI ANNO PRECEDENTE - ESTERO",
                            ErrorMessage = "Inserire almeno un soggiorno estero."
                        };
                    #endregion
                }
                #endregion

                // When IsACVisible is false, the current-year data is ignored, whatever it
                // contains.
                if (Model.IsACVisible)
                {
                    #region Validazione Soggiorni Anno Corrente
                    #region -- Validazioni Soggiorno Italia --
                    if (Model.Item.SoggiorniAnnoCorrente.IsSoggiornoItalia)
                    {
                        errCollItalia = Model.Item.SoggiorniAnnoCorrente.SoggiornoItalia.Validate(null);
                        foreach (ValidationResult err in errCollItalia)
                        {
                            yield return new ValidationError()
                            {
                                FieldName = "SOGGIORNI ANNO CORRENTE - ITALIA",
                                ErrorMessage = err.ErrorMessage
                            };
                        }

                        // Applies the same 5-character CAP rule as the previous year, under the
                        // current-year label.
                        if (Model.Item.SoggiorniAnnoCorrente.SoggiornoItalia.Cap == null || Model.Item.SoggiorniAnnoCorrente.SoggiornoItalia.Cap.Length != 5)
                            yield return new ValidationError()
                                {
                                    FieldName = "SOGGIORNI ANNO CORRENTE - ITALIA",
                                    ErrorMessage = "Cap errato, inserire 5 caratteri"
                                };
                    }
                    #endregion
                    else
                    {
                        #region -- Validazioni Soggiorno Estero --
                        // Applies the same at-least-one rule as the previous year; a null list
                        // fails as well.
                        if (Model.Item.SoggiorniAnnoCorrente.SoggiorniEstero == null || Model.Item.SoggiorniAnnoCorrente.SoggiorniEstero.Count <= 0)
                            yield return new ValidationError()
                            {
                                FieldName = "SOGGIORNI ANNO CORRENTE - ESTERO",
                                ErrorMessage = "Inserire almeno un soggiorno estero."
                            };
                        #endregion
                    }
                #endregion
                }
            }
        }

        /// <summary>
        /// Checks the hospital-stay step. Each flag whose list is empty yields an "insert at least
        /// one" error. An ongoing stay is validated through its own Validate, and it is refused for
        /// a deceased person when FlagLegittimato is set.
        /// </summary>
        private IEnumerable<ValidationError> ValidateStep3()
        {
            using (TraceMonitor traceUtility = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // The previous-year SSN and own-cost flags are checked separately, so both errors
                // can appear together.
                if (Model.Item.DatiRicoveroAnnoPrecedente.HasRicoveroCaricoSSN && Model.Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoSSN.Count <= 0)
                    yield return new ValidationError()
                    {
                        FieldName = "RICOVERI ANNO PRECEDENTE",
                        ErrorMessage = "Inserire almeno un ricovero a carico SSN."
                    };

                if (Model.Item.DatiRicoveroAnnoPrecedente.HasRicoveroCaricoProprio && Model.Item.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoProprio.Count <= 0)
                    yield return new ValidationError()
                    {
                        FieldName = "RICOVERI ANNO PRECEDENTE",
                        ErrorMessage = "Inserire almeno un ricovero a carico proprio."
                    };

                // The ongoing SSN stay takes precedence: when its flag is set, the ongoing
                // own-cost stay is not validated, even if its flag is also set.
                if (Model.Item.DatiRicoveroAnnoInCorso.HasRicoveroCorrenteCaricoSSN)
                {
                    IEnumerable<ValidationResult> ricoveroErrors = Model.Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoSSN.Validate(null);
                    foreach (ValidationResult err in ricoveroErrors)
                    {
                        yield return new ValidationError()
                        {
                            FieldName = "E' RICOVERATO (ANNO IN CORSO) A CARICO SSN",
                            ErrorMessage = err.ErrorMessage
                        };
                    }

                    // The deceased check needs both FlagLegittimato and a death date. A death date
                    // without FlagLegittimato passes.
                    if ( Model.Item.FlagLegittimato && (Model.Item.DataDecesso != null))
                        yield return new ValidationError()
                        {
                            FieldName = "E' RICOVERATO (ANNO IN CORSO) A CARICO SSN",
                            ErrorMessage = "Impossibile indicare un ricovero in corso per un soggetto deceduto."
                        };
                }
                else if (Model.Item.DatiRicoveroAnnoInCorso.HasRicoveroCorrenteCaricoProrprio)
                {
                    // Handled the same way as the SSN branch, but with the own-cost label for each
                    // relabelled result.
                    IEnumerable<ValidationResult> ricoveroErrors = Model.Item.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoProprio.Validate(null);
                    foreach (ValidationResult err in ricoveroErrors)
                    {
                        yield return new ValidationError()
                        {
                            FieldName = "E' RICOVERATO (ANNO IN CORSO) A CARICO PROPRIO",
                            ErrorMessage = err.ErrorMessage
                        };
                    }

                    // Uses the same deceased rule as the SSN branch and yields at most one error.
                    if (Model.Item.FlagLegittimato && (Model.Item.DataDecesso != null))
                        yield return new ValidationError()
                        {
                            FieldName = "E' RICOVERATO (ANNO IN CORSO) A CARICO PROPRIO",
                            ErrorMessage = "Impossibile indicare un ricovero in corso per un soggetto deceduto."
                        };
                }
                // Verifico il paramentri di AE Ricoveri
                if (Model.Item.DatiRicoveroAnnoInCorso.HasRicoveroCaricoSSN && Model.Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoSSN.Count <= 0)
                    yield return new ValidationError()
                    {
                        FieldName = "E' STATO RICOVERATO (ANNO IN CORSO) A CARICO SSN",
                        ErrorMessage = "Inserire almeno un ricovero a carico SSN."
                    };

                // As in the previous-year block, each flag with an empty list yields its own
                // error. These checks run regardless of which ongoing-stay branch was taken above.
                if (Model.Item.DatiRicoveroAnnoInCorso.HasRicoveroCaricoProprio && Model.Item.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoProprio.Count <= 0)
                    yield return new ValidationError()
                    {
                        FieldName = "E' STATO RICOVERATO (ANNO IN CORSO) A CARICO PROPRIO",
                        ErrorMessage = "Inserire almeno un ricovero a carico proprio."
                    };
            }
        }
        #endregion
    }
}
