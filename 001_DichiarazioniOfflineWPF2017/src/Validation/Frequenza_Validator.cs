/*
 * Validates a Frequenza declaration wizard one page at a time. Validate reads the wizard's current
 * step from the model and hands off to the matching step method. Each step method walks the
 * declaration in Model.Item and yields ValidationError entries, using FieldName as a section
 * label. The step methods are lazy iterators, so their checks run only when the caller enumerates
 * the result, and they read the model as it is at that moment. The two public period methods are
 * not reached from Validate; callers invoke them directly to test one hospital stay range against
 * year bounds and against the stays already listed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.ViewModels;
using Common;
using Common.Utilities;

/// <summary>
/// La classe di validazione per il modello di dichiarazione Frequenza
/// </summary>
namespace DichiarazioniOfflineWPF2017.Validation
{
    /// <summary>
    /// Has no fields of its own. Every check reads the wizard view model through the inherited
    /// Model, and error messages are fixed Italian strings passed to the caller unchanged.
    /// </summary>
    public class Frequenza_Validator : ValidationHelper<Frequenza_ViewModel>
    {
        /// <summary>
        /// Passes the view model straight to the base class; nothing else is set up here.
        /// </summary>
        public Frequenza_Validator(Frequenza_ViewModel target) : base(target)
        {

        }

        /// <summary>
        /// Questo override permette di definire le regole di validazione per ogni stato di navigazione.
        /// E'attraverso gli stati di navigazione di un Wizard che ho definito il metodo più pratico valutare eventuali errori ogni volta 
        /// che si sta passando ad una nuova videata.
        /// </summary>
        /// <param name="pars">variabili a runtime: nella valutazione di questo oggetto non ve ne sono</param>
        /// <returns></returns>
        public override IEnumerable<ValidationError> Validate(List<string> pars)
        {
            // Validate is not an iterator: it runs eagerly, picks a sequence and returns it. The
            // trace monitor is therefore disposed before the step checks actually run, which
            // happens later when the caller enumerates the result.
            using (var methodMonitor = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                //inizializza in risultato da tornare
                IEnumerable<ValidationError> res = null;

                //per ogni stato (pagina) di navigazione del Wizard definita utilizzo delle regole specifiche
                switch ((WIZARD_ICRIC_FRQ_STEPS)Convert.ToInt32(Model.CurrentStep))
                {
                    // CurrentStep goes through Convert.ToInt32 before the enum cast, so it must
                    // hold something convertible to an integer. A value matching none of the four
                    // cases leaves res null, and the caller gets null rather than an empty
                    // sequence.
                    case WIZARD_ICRIC_FRQ_STEPS.Step1_Genitore_Rapp:
                        res = ValidateStep1();
                        break;

                    case WIZARD_ICRIC_FRQ_STEPS.Step2_AltroGenitore:
                        res = ValidateStep2();
                        break;

                    case WIZARD_ICRIC_FRQ_STEPS.Step3_Ricovero:
                        res = ValidateStep3();
                        break;

                    case WIZARD_ICRIC_FRQ_STEPS.Step4_Frequenza:
                        res = ValidateStep4();
                        break;
                } // switch (WIZARD_ICRIC_FRQ_STEPS)Convert.ToInt32(Model.CurrentStep))

                //restituisce la collection di errori
                return res;
            }
        }

        /// <summary>
        /// Validazioni periodi di ricovero anno corrente 2017
        /// </summary>
        /// <param name="DataPresentazioneDichiarazione"></param>
        /// <param name="annoDiRiferimento"></param>
        /// <param name="dal"></param>
        /// <param name="al"></param>
        /// <returns></returns>
        public IEnumerable<ValidationError> ValidatePeriodoRicoveroCorr(DateTime DataPresentazioneDichiarazione, int annoDiRiferimento, DateTime dal, DateTime al, bool IsAnnoCorrente, bool IsSollecito)
        {
            // Because the method yields, nothing here runs until the result is enumerated. That
            // includes the DateTime constructors below, which throw for a year outside 1 to 9999.
            using (var methodMonitor = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                var DataInizioAnnoAttivita = new DateTime(annoDiRiferimento, 1, 1);
                var DataFineAnnoAttivita = new DateTime(annoDiRiferimento, 12, 31);

                // The latest allowed date starts as 31 December of the reference year. For the
                // current year outside a sollecito it becomes the presentation date. Example: year
                // 2017, presentation 15/06/2017, not a sollecito: an end date of 20/06/2017 fails
                // the check further down, while with IsSollecito true it passes.
                var DataFianaleMassima = new DateTime(annoDiRiferimento, 12, 31);

                if (IsAnnoCorrente == true && IsSollecito == false)
                { DataFianaleMassima = DataPresentazioneDichiarazione; }


                // The range checks form one else-if chain, so at most one of them is reported and
                // the order decides which. The order is: year end for the start, latest allowed
                // date for the start, then for the end, start after end, and last the year start.
                // Example: dal 10/05/2017 and al 01/05/2017 pass the first three tests and stop at
                // the start-after-end rule.
                if (dal > DataFineAnnoAttivita.Date)
                {
                    // The message shows the year end in the current culture's short date pattern,
                    // e.g. 31/12/2017 for reference year 2017 under an Italian culture.
                    yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = string.Format("La data di inizio del periodo non può essere successiva alla data [{0}]", DataFineAnnoAttivita.ToShortDateString()) };
                }
                else if (dal > DataFianaleMassima.Date)
                {
                    // Can only fire for the current year outside a sollecito. Otherwise the latest
                    // allowed date equals the year end, which the previous test already covered.
                    yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = string.Format("La data di inizio del periodo non può essere successiva alla data [{0}]", DataFianaleMassima.ToShortDateString()) };
                }

                #region regola data fine

                else if (al > DataFianaleMassima.Date)
                {
                    yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = string.Format("La data di fine del periodo non può essere successiva alla data [{0}]", DataFianaleMassima.ToShortDateString()) };
                }

                #endregion



                #region regola su date di inizio e fine

                else if (dal > al)
                {
                    yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = "La data di fine del periodo non può essere antecedente alla data di inizio"};
                }
                else if (dal < DataInizioAnnoAttivita.Date)
                {
                    // Reached only when every earlier test passed, so a start before 1 January is
                    // reported only for a range whose end is within bounds and not before its
                    // start.
                    yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = string.Format("La data di inizio del periodo non può essere antecedente a {0}", DataInizioAnnoAttivita.ToShortDateString()) };
                }

                #endregion




                #region Controllo se le date inserite sono sovrapposte tra loro

                // The overlap check is outside the chain and runs even when a range error was
                // already yielded. A match is a new period sharing at least one day with an
                // existing period. Both bounds are inclusive: an existing period ending on day 10
                // and a new one starting on day 10 count as overlapping.
                foreach (Periodo item in Model.Item.RicoveroAnnoCorrente.Periodi)
                {
                    if (dal <= item.Al && al >= item.Dal)
                    {
                        yield return new ValidationError { FieldName = "PERIODO SOVRAPPOSTO", ErrorMessage = "Le date selezionate individuano periodi sovrapposti a quelli precedentemente inseriti." };
                        // The break stops at the first clash, so several overlapping periods still
                        // produce a single error.
                        break;
                    }
                }

                #endregion
            }

        }

        /// <summary>
        /// Validazioni periodi di ricovero anno precedente
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="al"></param>
        /// <returns></returns>
        public IEnumerable<ValidationError> ValidatePeriodoRicoveroPrec(DateTime dal, DateTime al)
        {
            // Unlike the current-year check, there are no year or presentation-date bounds here.
            // The two tests are independent, so a reversed range that also overlaps an existing
            // period returns both errors.
            using (var methodMonitor = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                #region regola su date di inizio e fine

                if (dal > al)
                {
                    yield return new ValidationError { FieldName = "PERIODO ERRATO", ErrorMessage = "La data di fine del periodo non può essere antecedente alla data di inizio." };
                }

                #endregion


                #region Controllo se le date inserite sono sovrapposte tra loro

                foreach (Periodo item in Model.Item.RicoveroAnnoPrecedente.Periodi)
                {
                    // Same inclusive test as for the current year, but against the previous year's
                    // list. Example: an existing 01/03–31/03 and a new 31/03–05/04 share 31/03 and
                    // are reported.
                    if (dal <= item.Al && al >= item.Dal)
                    {
                        yield return new ValidationError { FieldName = "PERIODO SOVRAPPOSTO", ErrorMessage = "Le date selezionate individuano periodi sovrapposti a quelli precedentemente inseriti." };
                        break;
                    }
                }

                #endregion
            }

        }

        /// <summary>
        /// Metodo di convalita' dei dati relativi allo Step 1 
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ValidationError> ValidateStep1()
        {
            // Checks run in a fixed order and failures are collected rather than stopping at the
            // first, so one page can yield many errors. Results from BaseDichCommonValidate keep
            // their own field names, while the nested objects' annotation results are relabelled
            // with a section name.
            using (var methodMonitor = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                #region Validazioni DataAnnotation

                foreach (var item in ValidationUtils.BaseDichCommonValidate(Model.Item))
                    yield return item;

                // ANAGRAFICA RAPPRESENTANTE LEGALE
                foreach (var item in Model.Item.Anagrafica.RappresentanteLegale.Validate(null))
                    yield return new ValidationError { FieldName = "GENITORE/RAPPRESENTANTE LEGALE", ErrorMessage = item.ErrorMessage };


                //controlli su codice fiscale generati dagli Annotations
                if (Model.Item.Anagrafica.RappresentanteLegale.IdTipoCfPIva == (int)TipoCF.CodiceFiscaleStandard)
                {
                    // Taken only when the representative uses a standard tax code. The identity
                    // cross-checks and the birth-place validation below belong to this branch.
                    bool errorCodiceFiscale = false;

                    // The tax code is compared with surname, name and birth date only when all
                    // four are present. If any one is missing, the else branch reports a single
                    // error about the birth date, and the presenter and titolare comparisons are
                    // skipped too.
                    if (Model.Item.Anagrafica.RappresentanteLegale.DataNascita != null && !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale) && !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.Cognome) && !string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.Nome))
                    {
                        // A false result and a ValidationException from CheckCodiceFiscale both
                        // set the flag, so either way one mismatch error is produced. Other
                        // exception types are not caught and end the enumeration.
                        try
                        {
                            if (!Common.Utilities.ValidationUtils.CheckCodiceFiscale(Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale,
                            Model.Item.Anagrafica.RappresentanteLegale.Cognome, Model.Item.Anagrafica.RappresentanteLegale.Nome, (DateTime)Model.Item.Anagrafica.RappresentanteLegale.DataNascita))
                            {
                                errorCodiceFiscale = true;
                            }
                        }
                        catch (ValidationException)
                        {
                            errorCodiceFiscale = true;
                        }


                        if (errorCodiceFiscale)
                        {
                            yield return new ValidationError { FieldName = "GENITORE/RAPPRESENTANTE LEGALE", ErrorMessage = "Incongruenza tra il codice fiscale inserito ed i dati anagrafici (nome - cognome - data di nascita)." };
                        }

                        // Uses plain string equality, which is exact and case-sensitive, so tax
                        // codes differing only in letter case do not match.
                        if (Model.Item.Presentatore.CodiceFiscale == Model.Item.Anagrafica.Titolare.CodiceFiscale)
                        {
                            yield return new ValidationError { FieldName = "PRESENTATORE", ErrorMessage = "Il Presentatore non può coincidere con il soggetto Titolare della dichiarazione." };
                        }


                        if (Model.Item.IsRL_or_Legitt_Selected)
                        {
                            // The field label depends on FlagLegittimato, and the message reuses
                            // it in lower case. With the flag set, the message reads "Il
                            // legittimato non può coincidere…".
                            if (Model.Item.Anagrafica.RappresentanteLegale.CodiceFiscale == Model.Item.Anagrafica.Titolare.CodiceFiscale)
                            {
                                string tipo = String.Empty;
                                if (Model.Item.FlagLegittimato)
                                {
                                    tipo = "LEGITTIMATO";
                                }
                                else
                                {
                                    tipo = "RAPPRESENTANTE LEGALE";
                                }
                                yield return new ValidationError { FieldName = tipo, ErrorMessage = string.Format("Il {0} non può coincidere con il soggetto Titolare della dichiarazione.", tipo.ToLower()) };
                            }
                        }

                    }
                    else
                    {
                        // Any of the four missing values leads here, not only the birth date.
                        yield return new ValidationError { FieldName = "GENITORE/RAPPRESENTANTE LEGALE", ErrorMessage = "Data di nascita obbligatoria" };
                    }

                    // RAPPRESENTANTE LEGALE LUOGO DI NASCITA
                    foreach (var item in Model.Item.Anagrafica.RappresentanteLegale.StatoPVComuneNascita.Validate(null))
                        yield return new ValidationError { FieldName = "INDIRIZZO NASCITA GENITORE/RAPPRESENTANTE LEGALE", ErrorMessage = item.ErrorMessage };
                }


                #region convalida partita iva con formula algoritmica


                // B.8 -> controlli che per il genitore va fatto solo se si è in presenza di partita iva
                else if (Model.Item.Anagrafica.RappresentanteLegale.IdTipoCfPIva == (int)TipoCF.PartitaIva)
                {
                    // Runs only for the PartitaIva type. Any IdTipoCfPIva value other than the two
                    // tested skips both this and the tax-code branch, so no identity-number check
                    // is made for it.
                    if (!Common.Utilities.ValidationUtils.ControllaPartitaIva(Model.Item.Anagrafica.RappresentanteLegale.PartitaIva))
                    {
                        yield return new ValidationError { FieldName = "GENITORE/RAPPRESENTANTE LEGALE", ErrorMessage = "Partita IVA errata, inserire 11 caratteri numerici." };
                    }
                }
                #endregion


                #region  //Controlli eventuali su dati di residenza

                // Residence annotation checks run whatever the identity type is.
                foreach (var item in Model.Item.Anagrafica.RappresentanteLegale.IndirizzoResidenza.Validate(null))
                    yield return new ValidationError { FieldName = "RESIDENZA GENITORE/RAPPRESENTANTE LEGALE", ErrorMessage = item.ErrorMessage };

                // The length rule applies only to Italian addresses (CodiceStato "I") with a
                // non-empty cap, so an empty cap is not reported by this rule. Only length is
                // tested here, so five non-digit characters pass.
                if (!string.IsNullOrEmpty(Model.Item.Anagrafica.RappresentanteLegale.IndirizzoResidenza.Cap) && Model.Item.Anagrafica.RappresentanteLegale.IndirizzoResidenza.StatoPVComune.CodiceStato == "I")
                {
                    if (Model.Item.Anagrafica.RappresentanteLegale.IndirizzoResidenza.Cap.Length != 5)
                    {
                        yield return new ValidationError { FieldName = "RESIDENZA GENITORE/RAPPRESENTANTE LEGALE", ErrorMessage = "Cap errato, inserire un valore di cinque cifre." };
                    }
                }


                #endregion


                #region Documento di riconoscimento

                // Document annotation checks are limited to the standard tax-code case, but the
                // date comparisons that follow run for every identity type.
                if (Model.Item.Anagrafica.RappresentanteLegale.IdTipoCfPIva == (int)TipoCF.CodiceFiscaleStandard)
                {
                    //inserimento dati documento di riconoscimento
                    foreach (var item in Model.Item.Anagrafica.RappresentanteLegale.DocumentoRiconoscimento.Validate(null))
                        yield return new ValidationError { FieldName = "DOCUMENTO DI RICONOSCIMENTO", ErrorMessage = item.ErrorMessage };

                } //fine controllo su flag attiva solo se per il genitore viene scelto codice di tipo "C.F."


                #region verifiche su validità data rilascio - data scadenza - PresentazioneDomanda


                // Equal issue and expiry dates are rejected because the test is >=. The two checks
                // against DataPresentazione are separate ifs, so one document can produce all
                // three errors at once, e.g. issued after presentation and expired before it.
                if (Model.Item.Anagrafica.RappresentanteLegale.DocumentoRiconoscimento.DataRilascio >= Model.Item.Anagrafica.RappresentanteLegale.DocumentoRiconoscimento.DataScadenza)
                {
                    yield return new ValidationError { FieldName = "DOCUMENTO DI RICONOSCIMENTO", ErrorMessage = "La data di rilascio non può essere uguale o maggiore della data scadenza." };
                }

                if (Model.Item.Anagrafica.RappresentanteLegale.DocumentoRiconoscimento.DataRilascio > Model.Item.DataPresentazione)
                {
                    yield return new ValidationError { FieldName = "DOCUMENTO DI RICONOSCIMENTO", ErrorMessage = "Il documento è stato rilasciato successivamente alla data di presentazione." };
                }


                if (Model.Item.Anagrafica.RappresentanteLegale.DocumentoRiconoscimento.DataScadenza < Model.Item.DataPresentazione)
                {
                    yield return new ValidationError { FieldName = "DOCUMENTO DI RICONOSCIMENTO", ErrorMessage = "Il documento risulta scaduto rispetto alla data di presentazione della domanda." };
                }

                #endregion

                #endregion



                #region contatti

                //verifiche su numero cellulare e/o telefono e/o indirizzo e-mail inseriti
                foreach (var item in Model.Item.Contatto.Validate(null))
                    yield return new ValidationError { FieldName = "CONTATTI", ErrorMessage = item.ErrorMessage };

                #endregion


                //Decreto di affidamento

                if (!(Model.Item.Anagrafica.RappresentanteLegale.IdInQualitaDi == (int)IN_QUALITA_DI.Genitore_adottante_esercente_la_responsabilita || Model.Item.Anagrafica.RappresentanteLegale.IdInQualitaDi == (int)IN_QUALITA_DI.Genitore_affidatario_esercente_la_responsabilita || Model.Item.Anagrafica.RappresentanteLegale.IdInQualitaDi == (int)IN_QUALITA_DI.Genitore_esercente_la_responsabilita || Model.Item.Anagrafica.RappresentanteLegale.IdInQualitaDi == (int)IN_QUALITA_DI.Parente_entro_terzo_grado_affidatario))
                {
                    // Runs when the representative's IdInQualitaDi is none of the four listed
                    // parental or relative roles, which includes any integer value outside those
                    // four.
                    foreach (var item in Model.Item.DecretoAffidamento.Validate(null))
                        yield return new ValidationError { FieldName = "DECRETO DI AFFIDAMENTO", ErrorMessage = item.ErrorMessage };

                    #region verifiche sugli estremi

                    // A missing start is reported here in addition to any annotation error. The
                    // later date checks each need both of their dates, so they stay silent when
                    // either is null.
                    if (Model.Item.DecretoAffidamento.Decorrenza.Dal == null)
                    {
                        yield return new ValidationError { FieldName = "DECRETO DI AFFIDAMENTO", ErrorMessage = "Data decorrenza [Dal] obbligatorio" };
                    }

                    if (Model.Item.DecretoAffidamento.DataDecreto != null && Model.Item.DecretoAffidamento.Decorrenza.Dal != null)
                    {
                        // The decree date must not be after the start of its effect; equal dates
                        // pass. Example: decree 10/03 with start 01/03 gives an error, while
                        // decree 10/03 with start 10/03 does not.
                        if (Model.Item.DecretoAffidamento.DataDecreto.Value > Model.Item.DecretoAffidamento.Decorrenza.Dal.Value)
                        {
                            yield return new ValidationError { FieldName = "DECRETO DI AFFIDAMENTO", ErrorMessage = "La data decorrenza [Dal] non può essere inferiore alla data del decreto." };
                        }

                        if (Model.Item.DecretoAffidamento.DataDecreto.Value > Model.Item.DataPresentazione)
                        {
                            yield return new ValidationError { FieldName = "DECRETO DI AFFIDAMENTO", ErrorMessage = "La data del decreto non può essere successiva alla data di presentazione della dichiarazione." };
                        }

                    }


                    if (Model.Item.DecretoAffidamento.Decorrenza.Al != null && Model.Item.DecretoAffidamento.Decorrenza.Dal != null)
                    {
                        // Dal equal to Al passes, since only a strictly later start is an error.
                        if (Model.Item.DecretoAffidamento.Decorrenza.Dal.Value > Model.Item.DecretoAffidamento.Decorrenza.Al.Value)
                        {
                            yield return new ValidationError { FieldName = "DECRETO DI AFFIDAMENTO", ErrorMessage = "La data decorrenza [Dal] deve essere inferiore alla data decorrenza [Al]." };
                        }
                    }
                    #endregion



                }// fine if per rapp legale che affida
            }
        }

        /// <summary>
        /// Metodo di convalid dei dati relativi allo Step 2 - Eventuali dati relativi a Altro genitore / rappresentante legale
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ValidationError> ValidateStep2()
        {
            // Runs without looking at the identity type, unlike step 1. Incomplete personal data
            // gets a message naming all four required fields, and the document dates follow the
            // same rules as for the first parent.
            using (var methodMonitor = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                #region ALTRO GENITORE/RAPPRESENTANTE LEGALE

                #region AltroGenitoreRL - Validazione Annotations


                foreach (var item in Model.Item.AltroGenitoreRL.Validate(null))
                    yield return new ValidationError { FieldName = "DATI ALTRO GENITORE", ErrorMessage = item.ErrorMessage };

                #region controllo su codice fiscale
                //controlli su codice fiscale

                bool errorCodiceFiscaleAltroGenitore = false;

                // Birth date, tax code, surname and name must all be present before the tax-code
                // comparison. A ValidationException or a false result gives the same single
                // mismatch error.
                if (Model.Item.AltroGenitoreRL.DataNascita != null && !string.IsNullOrEmpty(Model.Item.AltroGenitoreRL.CodiceFiscale) && !string.IsNullOrEmpty(Model.Item.AltroGenitoreRL.Cognome) && !string.IsNullOrEmpty(Model.Item.AltroGenitoreRL.Nome))
                {
                    try
                    {
                        if (!Common.Utilities.ValidationUtils.CheckCodiceFiscale(Model.Item.AltroGenitoreRL.CodiceFiscale,
                        Model.Item.AltroGenitoreRL.Cognome, Model.Item.AltroGenitoreRL.Nome, (DateTime)Model.Item.AltroGenitoreRL.DataNascita))
                        {
                            errorCodiceFiscaleAltroGenitore = true;
                        }
                    }
                    catch (ValidationException)
                    {
                        errorCodiceFiscaleAltroGenitore = true;
                    }

                    if (errorCodiceFiscaleAltroGenitore)
                    {
                        yield return new ValidationError { FieldName = "DATI ALTRO GENITORE", ErrorMessage = "Incongruenza tra il codice fiscale inserito ed i dati anagrafici (nome - cognome - data di nascita)." };
                    }
                }
                else
                {
                    // Reported whenever any of the four values is missing; the tax-code comparison
                    // is then not attempted.
                    yield return new ValidationError { FieldName = "DATI ALTRO GENITORE", ErrorMessage = "Dati anagrafici incompleti, inserire i campi (codice fiscale - nome - cognome - data di nascita)." };
                }
                #endregion


                // verifica statusPV up in nascita
                foreach (var item in Model.Item.AltroGenitoreRL.StatoPVComuneNascita.Validate(null))
                    yield return new ValidationError { FieldName = "LUOGO DI NASCITA - ALTRO GENITORE", ErrorMessage = item.ErrorMessage };


                //Controlli eventuali su dati di residenza
                if (!Model.Item.FlagStessaResidenza)
                {
                    // Reached only when FlagStessaResidenza is false. When it is set, neither the
                    // other parent's address nor its cap is checked.
                    foreach (var item in Model.Item.AltroGenitoreRL.IndirizzoResidenza.Validate(null))
                        yield return new ValidationError { FieldName = "INDIRIZZO DI RESIDENZA - ALTRO GENITORE", ErrorMessage = item.ErrorMessage };

                    //validazione del cap
                    if (Model.Item.AltroGenitoreRL.IndirizzoResidenza.StatoPVComune.CodiceStato == "I")
                    {
                        // For Italian addresses, a cap that is missing or not five characters long is
                        // flagged here.
                        if (string.IsNullOrEmpty(Model.Item.AltroGenitoreRL.IndirizzoResidenza.Cap) || Model.Item.AltroGenitoreRL.IndirizzoResidenza.Cap.Length != 5)
                        {
                            yield return new ValidationError { FieldName = "INDIRIZZO DI RESIDENZA - ALTRO GENITORE", ErrorMessage = "Inserire un cap di cinque cifre." };
                        }
                    }

                }//fine controlli con flag non sel per residenza



                //Controlli sulla validità dei contatti inseriti

                foreach (var item in Model.Item.AltroGenitoreRL.Contatto.Validate(null))
                    yield return new ValidationError { FieldName = "CONTATTI - ALTRO GENITORE", ErrorMessage = item.ErrorMessage };


                //inserimento dati documento di riconoscimento
                foreach (var item in Model.Item.AltroGenitoreRL.DocumentoRiconoscimento.Validate(null))
                    yield return new ValidationError { FieldName = "DOCUMENTO DI RICONOSCIMENTO - ALTRO GENITORE", ErrorMessage = item.ErrorMessage };


                #region verifiche su validità data rilascio - data scadenza - PresentazioneDomanda


                // The document's annotation checks above are not tied to the identity type, unlike
                // step 1. These date rules match step 1: equal issue and expiry dates fail, as
                // does an issue date after, or an expiry date before, the presentation date.
                if (Model.Item.AltroGenitoreRL.DocumentoRiconoscimento.DataRilascio >= Model.Item.AltroGenitoreRL.DocumentoRiconoscimento.DataScadenza)
                {
                    yield return new ValidationError { FieldName = "DOCUMENTO DI RICONOSCIMENTO - ALTRO GENITORE", ErrorMessage = "La data di rilascio non può essere uguale o maggiore della data scadenza." };
                }



                if (Model.Item.AltroGenitoreRL.DocumentoRiconoscimento.DataRilascio > Model.Item.DataPresentazione)
                {
                    yield return new ValidationError { FieldName = "DOCUMENTO DI RICONOSCIMENTO - ALTRO GENITORE", ErrorMessage = "Il documento è stato rilasciato successivamente alla data di presentazione." };
                }

                if (Model.Item.AltroGenitoreRL.DocumentoRiconoscimento.DataScadenza < Model.Item.DataPresentazione)
                {
                    yield return new ValidationError { FieldName = "DOCUMENTO DI RICONOSCIMENTO - ALTRO GENITORE", ErrorMessage = "Il documento risulta scaduto rispetto alla data di presentazione della domanda." };
                }

                #endregion



                #endregion





                #endregion
            }
        }

        /// <summary>
        /// Metodo di convalita' dei dati relativi allo Step 3
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ValidationError> ValidateStep3()
        {
            // Previous-year and current-year stays follow the same pattern, with Model.AP as the
            // year for the previous one and Model.AC for the current one. Listed periods are not
            // range-checked here; only their presence and their overlap with the ongoing stay are
            // tested.
            using (var methodMonitor = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                #region RICOVERI

                #region ricovero anno precedente

                // A yes on InPassatoGratuito with an empty period list is an error. Listed periods
                // with the flag off are not reported.
                if (Model.Item.RicoveroAnnoPrecedente.InPassatoGratuito && Model.Item.RicoveroAnnoPrecedente.Periodi.Count == 0)
                {
                    yield return new ValidationError { FieldName = "RICOVERI ANNO PRECEDENTE", ErrorMessage = "Inserire almeno un periodo [E' stato ricoverato]" };
                }

                #region regola se periodo di ricovero attuale selezionato

                if (Model.Item.RicoveroAnnoPrecedente.AttualmenteRicoverato)
                {
                    // The range check is an else branch, so a missing date gives one error and
                    // never also the range error. Example with Model.AP 2016: a start of
                    // 31/12/2016 passes, while 01/01/2017 is reported.
                    if (!Model.Item.RicoveroAnnoPrecedente.DataAttualRicovero.HasValue) //se non si è compilato il campo di inizio ricovero
                    {
                        yield return new ValidationError { FieldName = "RICOVERI ANNO PRECEDENTE", ErrorMessage = "Inserire una data di inizio ricovero." };
                    }
                    else if (Model.Item.RicoveroAnnoPrecedente.DataAttualRicovero < new DateTime(Model.AP, 1, 1) || Model.Item.RicoveroAnnoPrecedente.DataAttualRicovero > new DateTime(Model.AP, 12, 31))
                    {
                        yield return new ValidationError { FieldName = "RICOVERI ANNO PRECEDENTE", ErrorMessage = String.Format("Data di inizio ricovero {0} errata.", Model.Item.RicoveroAnnoPrecedente.DataAttualRicovero.Value.ToShortDateString()) };
                    }

                }



                #endregion

                #endregion



                #region ricovero anno corrente

                if (Model.Item.RicoveroAnnoCorrente.InPassatoGratuito && Model.Item.RicoveroAnnoCorrente.Periodi.Count == 0)
                {
                    yield return new ValidationError { FieldName = "RICOVERI ANNO CORRENTE", ErrorMessage = "Inserire almeno un periodo per la voce [E' stato ricoverato]" };
                }



                #region regola se periodo di ricovero attuale selezionato

                // For the current year the same two rules are separate ifs, but the second also
                // requires HasValue, so they still cannot both fire.
                if (Model.Item.RicoveroAnnoCorrente.AttualmenteRicoverato && !Model.Item.RicoveroAnnoCorrente.DataAttualRicovero.HasValue)
                {
                    yield return new ValidationError { FieldName = "RICOVERI ANNO CORRENTE", ErrorMessage = "Inserire data inizio ricovero per la voce [E' ricoverato dal]" };
                }


                if (Model.Item.RicoveroAnnoCorrente.AttualmenteRicoverato && Model.Item.RicoveroAnnoCorrente.DataAttualRicovero.HasValue && (Model.Item.RicoveroAnnoCorrente.DataAttualRicovero < new DateTime(Model.AC, 1, 1) || Model.Item.RicoveroAnnoCorrente.DataAttualRicovero > new DateTime(Model.AC, 12, 31)))
                {
                    yield return new ValidationError { FieldName = "RICOVERI ANNO CORRENTE", ErrorMessage = String.Format("Data di inizio ricovero {0} errata.", Model.Item.RicoveroAnnoCorrente.DataAttualRicovero.Value.ToShortDateString()) };
                }
                #endregion


                #region additional validation

                //verifica periodi inseriti
                if (Model.Item.RicoveroAnnoCorrente.AttualmenteRicoverato)
                {
                    #region Controllo se le date inserite sono sovrapposte tra loro

                    // The ongoing stay is treated as running from DataAttualRicovero to
                    // DataPresentazione, and an error is raised when it shares at least one day
                    // with a listed period. If DataAttualRicovero is null, only the presentation
                    // date is tested.
                    foreach (Periodo item in Model.Item.RicoveroAnnoCorrente.Periodi)
                    {
                        // Example: a listed period 01/03–31/03, an ongoing stay from 15/03 and
                        // presentation on 10/06. Since 15/03 <= 31/03 and 10/06 >= 01/03, the stay
                        // is reported. A listed period starting after the presentation date never
                        // matches.
                        if ((Model.Item.RicoveroAnnoCorrente.DataAttualRicovero ?? Model.Item.DataPresentazione) <= item.Al && Model.Item.DataPresentazione >= item.Dal)
                        {
                            yield return new ValidationError { FieldName = "PERIODO SOVRAPPOSTO", ErrorMessage = "Le date di attuale ricovero si sovrappongono ai periodi di ricovero inseriti." };
                            break;
                        }
                    }
                    #endregion
                }

                #endregion

                #endregion

                #endregion

                #endregion
            }
        }


        /// <summary>
        /// Metodo di convalita' dei dati relativi allo Step 4
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ValidationError> ValidateStep4()
        {
            // Each selected attendance type brings its own required date and year rules. The
            // blocks are independent, so several can report at once, and the year rules use
            // Stringa.AnnoEmissione and Stringa.IsSollecito rather than Model.AP or Model.AC.
            using (var methodMonitor = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                #region FREQUENZA CORSI / SCUOLE

                // With none of the three flags set, this is the only error of the step, since
                // every later block depends on one of them.
                if (!(Model.Item.FlagEtaCompresa5_6_15_16 || Model.Item.FlagFreqCorsiFormaz || Model.Item.FlagFreqScuoleNoObbligo))
                {
                    yield return new ValidationError { FieldName = "FREQUENZA", ErrorMessage = "E' obbligatorio compilare almeno una frequenza." };
                }

                //Caso in cui si selezione l'età 5-6 e 15-16 anni
                if (Model.Item.FlagEtaCompresa5_6_15_16)
                {
                    #region Se il modello è 14bis va fatta la validazione generica

                    // The institute is checked only for ModelloOriginario; other
                    // IdTipoCambioIstituto values skip it entirely.
                    if (Model.Item.IdTipoCambioIstituto == (int)TipoCambioIstituto.ModelloOriginario)
                    {
                        foreach (var item in Model.Item.Istituto.Validate(null))
                            yield return new ValidationError { FieldName = "ISTITUTO", ErrorMessage = item.ErrorMessage };


                        // A missing code fails the same test as a code of the wrong length;
                        // exactly 10 characters are required.
                        if (String.IsNullOrEmpty(Model.Item.Istituto.CodiceMeccanografico) || Model.Item.Istituto.CodiceMeccanografico.Length != 10)
                        {
                            yield return new ValidationError { FieldName = "ISTITUTO", ErrorMessage = "Codice meccanografico errato. Inserire 10 caratteri" };
                        }


                        // An empty institute cap is not reported by this rule; only a non-empty
                        // value of the wrong length is.
                        if (!String.IsNullOrEmpty(Model.Item.Istituto.Indirizzo.Cap) && Model.Item.Istituto.Indirizzo.Cap.Length != 5)
                        {
                            yield return new ValidationError { FieldName = "ISTITUTO", ErrorMessage = "Cap errato, inserire un valore numerico di cinque cifre." };
                        }

                    }
                    #endregion


                    //Caso in cui si selezione l'età > a 4 anni e < a 14
                    if (!Model.Item.FlagFreqScuolaObbligo)
                    {
                        // The interruption date is required only when FlagFreqScuolaObbligo is
                        // off, and its year must be the emission year or the one before. Example:
                        // AnnoEmissione 2017 accepts any date in 2016 or 2017 and rejects
                        // 31/12/2015.
                        if (Model.Item.DataInterruzioneScuolaObbl == null)
                        {
                            yield return new ValidationError { FieldName = "DATA INTERRUZIONE SCUOLA", ErrorMessage = "Indicare una data di interruzione/cessazione di frequenza ai corsi scolastici della scuola dell'obbligo" };
                        }
                        else if (Model.Item.DataInterruzioneScuolaObbl.Value.Year != Model.Item.Stringa.AnnoEmissione && Model.Item.DataInterruzioneScuolaObbl.Value.Year != (Model.Item.Stringa.AnnoEmissione - 1))
                        {
                            yield return new ValidationError { FieldName = "DATA INTERRUZIONE SCUOLA", ErrorMessage = "Indicare una data di interruzione/cessazione compresa nei due anni di validità del modello." };
                        }
                    }
                }


                //Caso in cui si selezione la check di frequenza corsi
                if (Model.Item.FlagFreqCorsiFormaz)
                {
                    #region Validazione per reddituali

                    if (Model.Item.DataInizioFreqCorsiFormaz != null)
                    {
                        // The two year rules split on IsSollecito, so only one of them can apply.
                        // Outside a sollecito the year may be AnnoEmissione or the one before; in
                        // a sollecito it must be the one before. Example: AnnoEmissione 2017 and a
                        // start of 01/02/2017 passes normally but fails in a sollecito, with the
                        // message naming 2016.
                        if (!(Model.Item.Stringa.IsSollecito) && !(Model.Item.DataInizioFreqCorsiFormaz.Value.Year == Model.Item.Stringa.AnnoEmissione || Model.Item.DataInizioFreqCorsiFormaz.Value.Year == (Model.Item.Stringa.AnnoEmissione - 1)))
                        {
                            yield return new ValidationError { FieldName = "DATA INIZIO FREQUENZA CORSI DI FORMAZIONE", ErrorMessage = "Indicare una data compresa nei due anni di validità del modello." };
                        }

                        if (Model.Item.Stringa.IsSollecito && Model.Item.DataInizioFreqCorsiFormaz.Value.Year != (Model.Item.Stringa.AnnoEmissione - 1))
                        {
                            yield return new ValidationError { FieldName = "DATA INIZIO FREQUENZA CORSI DI FORMAZIONE", ErrorMessage = string.Format("Per i solleciti si deve indicare una data nell'anno {0}.", (Model.Item.Stringa.AnnoEmissione - 1)) };
                        }

                        // Independent of the year rules, so one date can produce two errors.
                        // Example: a start in 2018 with AnnoEmissione 2017 and presentation in
                        // 2017 fails both.
                        if (Model.Item.DataInizioFreqCorsiFormaz.Value > Model.Item.DataPresentazione)
                        {
                            yield return new ValidationError { FieldName = "DATA INIZIO FREQUENZA CORSI DI FORMAZIONE", ErrorMessage = string.Format("Indicare una data inferiore o uguale alla data di presentazione del modello [{0}].", Model.Item.DataPresentazione.ToShortDateString()) };
                        }
                    }
                    else
                    {
                        // A selected training-course flag without a start date gives only this
                        // error; the year and presentation checks need the date.
                        yield return new ValidationError { FieldName = "DATA INIZIO FREQUENZA CORSI DI FORMAZIONE", ErrorMessage = "Indicare una data di inizio di frequenza corsi" };
                    }

                    #endregion
                }



                #region controllo frequenza scuole (con eventuale tutor per handicap)

                //Caso in cui si selezione la check di frequenza scuole
                if (Model.Item.FlagFreqScuoleNoObbligo)
                {
                    // Same rules as for training courses, applied to the school start date: the
                    // date is required, the year is checked according to IsSollecito, and it must
                    // not be after DataPresentazione.
                    if (Model.Item.DataInizioFreqScuoleNoObbligo != null)
                    {
                        //verifica che la data inserita sia nei due anni di validià
                        if (!Model.Item.Stringa.IsSollecito && !(Model.Item.DataInizioFreqScuoleNoObbligo.Value.Year == Model.Item.Stringa.AnnoEmissione || Model.Item.DataInizioFreqScuoleNoObbligo.Value.Year == (Model.Item.Stringa.AnnoEmissione - 1)))
                        {
                            yield return new ValidationError { FieldName = "DATA INIZIO FREQUENZA SCUOLE", ErrorMessage = "Indicare una data compresa nei due anni di validità del modello." };
                        }



                        if (Model.Item.Stringa.IsSollecito && Model.Item.DataInizioFreqScuoleNoObbligo.Value.Year != (Model.Item.Stringa.AnnoEmissione - 1))
                        {
                            yield return new ValidationError { FieldName = "DATA INIZIO FREQUENZA SCUOLE", ErrorMessage = string.Format("Per i solleciti si deve indicare una data nell'anno {0}.", (Model.Item.Stringa.AnnoEmissione - 1)) };
                        }

                        // Checked even when a year rule above already failed, so both errors can
                        // appear for the same date.
                        if (Model.Item.DataInizioFreqScuoleNoObbligo.Value > Model.Item.DataPresentazione)
                        {
                            yield return new ValidationError { FieldName = "DATA INIZIO FREQUENZA SCUOLE", ErrorMessage = string.Format("Indicare una data inferiore o uguale alla data di presentazione del modello [{0}].", Model.Item.DataPresentazione.ToShortDateString()) };
                        }

                    }
                    else
                    {
                        yield return new ValidationError { FieldName = "DATA INIZIO FREQUENZA SCUOLE", ErrorMessage = "Indicare una data di inizio di frequenza scuole" };
                    }

                } //fine controllo freq scuole
                #endregion
#endregion
            }
        }
    }
}
