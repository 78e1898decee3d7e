/*
 * Validates a fixed-width 32-character code string entered for a declaration, and separately
 * checks the tax code held on the item. Validate walks the string from left to right. It checks
 * that the string is present, is not already stored, has the exact length and falls in the
 * issue-year window. It then checks the tax code at 0-15, the year digit at 16, pension type at
 * 17, model type at 18, indemnity at 19, AS flag at 20 and finally a weighted check character at
 * 29. Every check reads Model.Item, the view model's lookups and application settings, and stops
 * at the first failure, so a caller gets at most one ValidationError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DichiarazioniOfflineWPF2017.Properties;
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Helpers;

namespace DichiarazioniOfflineWPF2017.Validation
{
    public class StringaValidator : ValidationHelper<StringaViewModel>
    {
        /// <summary>
        /// The target view model is handed to ValidationHelper, and every check below reads it
        /// through Model.
        /// </summary>
        public StringaValidator(StringaViewModel target)
            : base(target)
        {

        }

        /// <summary>
        /// Model-type codes compared with the single character at position 18; kept as strings
        /// because the slices are compared as text.
        /// </summary>
        private const string DICHIARAZIONE_ACCASPS = "4";
        private const string DICHIARAZIONE_ICLAV = "2";
        private const string DICHIARAZIONE_ICRIC = "1";

        /// <summary>
        /// Pension-type codes compared with the single character at position 17.
        /// </summary>
        private const string TIPOPENSIONE_AS = "3";
        private const string TIPOPENSIONE_INVICIV = "1";
        private const string TIPOPENSIONE_PS = "2";

        #region Variable

        /// <summary>
        /// Exact length required by Validate; the fixed-offset slices below reach up to index 31,
        /// so they stay in range only after that check has passed.
        /// </summary>
        private int LEN_STRINGA = 32;

        #endregion


        #region Public Method

        /// <summary>
        /// Checks only Model.Item.CodiceFiscale, yielding a single CODICE FISCALE error when
        /// IsValidCF rejects it and nothing otherwise; as an iterator it runs nothing until
        /// enumerated.
        /// </summary>
        public IEnumerable<ValidationError> ValidaGeneraStringaFields()
        {
            using (TraceMonitor Trace = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {

                if (!ValidationUtils.IsValidCF(Model.Item.CodiceFiscale))
                {
                    yield return new ValidationError()
                    {
                        FieldName = "CODICE FISCALE",
                        ErrorMessage = "Errato o mancante."
                    };

                    yield break;
                }
            }

        }


        /// <summary>
        /// Lazy iterator: no check runs until the result is enumerated, and the TraceMonitor scope
        /// closes when enumeration finishes or the enumerator is disposed. Every error is followed
        /// by yield break, so the caller sees at most one message, describing the first rule that
        /// failed in the order below.
        /// </summary>
        public override IEnumerable<ValidationError> Validate(List<string> pars)
        {
            using (TraceMonitor Trace = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {

                // Checked first so that the lookup and slicing steps below never receive an empty
                // value.
                if (string.IsNullOrEmpty(Model.Item.StringaValue))
                {
                    yield return new ValidationError()
                    {
                        FieldName = "STRINGA",
                        ErrorMessage = "Stringa mancante, valorizzare il campo stringa."
                    };

                    yield break; // un unico messaggio in caso di campo mancante
                }


                //Inserimento
                if (Model.DichiarazioniBL.ExistingStringa(Model.Item.StringaValue))
                {
                    yield return new ValidationError()
                    {
                        FieldName = "STRINGA",
                        ErrorMessage = "Stringa già presente in archivio."
                    };

                    yield break; // un unico messaggio in caso di stringa duplicata 
                }

                //VERIFICO SE SI TRATTA DI SOLLECITI 
                int posizione = 0;

                // A reminder is recognised when the declared issue year equals the view model's
                // previous year; this flag later moves the expected year digit back by one and
                // forbids model type 4.
                bool tipoSol = (Model.Item.AnnoEmissione == Model.AnnoPrecedente);

                // Guards all later Substring calls, which read fixed offsets up to index 31.
                if (string.IsNullOrEmpty(Model.Item.StringaValue) || Model.Item.StringaValue.Length != LEN_STRINGA)
                {
                    yield return new ValidationError()
                    {
                        FieldName = "STRINGA",
                        ErrorMessage = "La lunghezza della stringa non è valida, inserire " + LEN_STRINGA.ToString() + " caratteri."
                    };

                    yield break; // un unico messaggio in caso di stringa di lunghezza errata
                }


                //campo anno 
                if (!string.IsNullOrEmpty(Model.Item.StringaValue) && !(Model.Item.AnnoEmissione <= Settings.Default.AnnoValidita && Model.Item.AnnoEmissione >= Settings.Default.AnnoValidita - 1))
                {
                    //Verifica Flag Monitoraggio
                    int value = -1;
                    // Reached when AnnoEmissione falls outside AnnoValidita-1 to AnnoValidita
                    // (with AnnoValidita 2017, only 2016 and 2017 pass). Validation stops here
                    // either way: the two characters at 30-31 are read as a flag, and only the
                    // value 1 yields an error, while any other value or a non-numeric pair ends
                    // the sequence with no error.
                    if (int.TryParse(Model.Item.StringaValue.Substring(30, 2), out value))
                    {
                        if (value == 1)
                        {
                            yield return new ValidationError()
                            {
                                FieldName = "STRINGA",
                                ErrorMessage = "Soggetto non interessato alla campagna Dichiarazioni di responsabilità"
                            };
                        }
                    }


                    yield break; // errore in caso di stringa di pensionati non validi
                }

                #region DESCRIZIONE VALORI PER COLONNA STRINGA

                //----------------POSIZIONE 0-15 = CODICE FISCALE----------------
                string tempCF = Model.Item.StringaValue.Substring(posizione, 16);

                // Positions 0-15 must form a valid tax code; the letter at 15 is also an input to
                // the check character computed later.
                if (!ValidationUtils.IsValidCF(tempCF))
                {
                    yield return new ValidationError()
                    {
                        FieldName = "CODICE FISCALE",
                        ErrorMessage = "Errato o mancante."
                    };

                    yield break; // errore in caso di codice fiscale non valido
                }

                //----------------POSIZIONE 16 = ANNO EMISSIONE----------------
                posizione = posizione + 16;

                // The year is a single digit added to AnnoPartenza. Example: with AnnoPartenza
                // 2010 and AnnoValidita 2017, a normal string needs 7 here and a reminder needs 6,
                // since 2010 + 6 = 2016.
                string tempAnno = Model.Item.StringaValue.Substring(posizione, 1);

                int anno = Settings.Default.AnnoValidita;
                if (tipoSol)
                    anno = Settings.Default.AnnoValidita - 1;

                // The || short-circuits, so int.Parse only runs once IsNumeric has accepted the
                // character.
                if (!ValidationUtils.IsNumeric(tempAnno) || int.Parse(tempAnno) + Settings.Default.AnnoPartenza != anno)
                {
                    yield return new ValidationError()
                    {
                        FieldName = "ANNO",
                        ErrorMessage = "Anno dichiarazione non valido."
                    };

                    yield break; // errore in caso di anno dichiarazione non valido
                }

                //----------------POSIZIONE 17 = TIPO PENSIONE----------------
                posizione = posizione + 1;

                string tempTipoPensione = Model.Item.StringaValue.Substring(posizione, 1);

                // The digit must match an Id in LookupTipoPensione; Convert.ToInt32 only runs
                // after IsNumeric has passed.
                if (!ValidationUtils.IsNumeric(tempTipoPensione) || Model.LookupTipoPensione.Where(x => x.Id == Convert.ToInt32(tempTipoPensione)).Count() <= 0)
                {
                    yield return new ValidationError()
                    {
                        FieldName = "Tipo pensione",
                        ErrorMessage = "Valore errato."
                    };

                    yield break; // errore in caso di tipo pensione non valido
                }

                //----------------POSIZIONE 18 = TIPOLOGIA MODELLO----------------
                posizione = posizione + 1;

                string tempTipoModello = Model.Item.StringaValue.Substring(posizione, 1);

                // Same rule as the pension type, checked against LookupTipoModello.
                if (!ValidationUtils.IsNumeric(tempTipoModello) || Model.LookupTipoModello.Where(x => x.Id == Convert.ToInt32(tempTipoModello)).Count() <= 0)
                {
                    yield return new ValidationError()
                    {
                        FieldName = "Tipologia modello",
                        ErrorMessage = "Valore errato."
                    };

                    yield break; // errore in caso di tipologia modello non valida
                }

                // Pairing rule: model 1 or 2 is accepted only with pension type 1; model 4 accepts
                // any pension type except on a reminder; any other model fails here. Example:
                // model 2 with pension 3 enters this block, is not model 4, and reports the
                // pension/model mismatch.
                if (!((tempTipoModello == DICHIARAZIONE_ICRIC || tempTipoModello == DICHIARAZIONE_ICLAV) && tempTipoPensione == TIPOPENSIONE_INVICIV))
                {
                    if (tempTipoModello == DICHIARAZIONE_ACCASPS)
                    {
                        if (tipoSol == true)
                        {
                            yield return new ValidationError()
                            {
                                FieldName = "Tipo modello",
                                ErrorMessage = "Tipologia modello ACC AS/PS non ammessa per i solleciti."
                            };
                            yield break; // errore in caso di tipologia sollecito non valida
                        }
                    }
                    else
                    {
                        yield return new ValidationError()
                        {
                            FieldName = "Tipo pensione",
                            ErrorMessage = "La tipologia di pensione non è valida rispetto al tipo di modello."
                        };

                        yield break; // errore in caso di tipologia pensione non valida

                    }

                }

                //----------------POSIZIONE 19 = TIPOLOGIA INDENNITA' ----------------
                posizione = posizione + 1;

                string tempTipoInd = Model.Item.StringaValue.Substring(posizione, 1);

                // Any non-digit stops here, before the per-model ranges below are tested.
                if (!ValidationUtils.IsNumeric(tempTipoInd))
                {
                    yield return new ValidationError()
                    {
                        FieldName = "Tipologia indennità",
                        ErrorMessage = "Valore errato."
                    };

                    yield break; // errore in caso di tipologia indennità non valida
                }

                // Model 1 needs indemnity 1 or 2, and every other model needs 0. Example: model 4
                // with indemnity 1 is rejected.
                if (tempTipoModello == DICHIARAZIONE_ICRIC)
                {
                    if (ValidationUtils.IsNumeric(tempTipoInd) && int.Parse(tempTipoInd) >= 1 && int.Parse(tempTipoInd) <= 2)
                    {
                    }
                    else
                    {
                        yield return new ValidationError()
                        {
                            FieldName = "Tipologia indennità",
                            ErrorMessage = "Indennità non valido per il tipo di modello."
                        };

                        yield break; // errore in caso di indennità non valida per il tipo di modello
                    }
                }
                else
                {
                    if (ValidationUtils.IsNumeric(tempTipoInd) && int.Parse(tempTipoInd) == 0)
                    {
                    }
                    else
                    {
                        yield return new ValidationError()
                        {
                            FieldName = "Tipologia indennità",
                            ErrorMessage = "Indennità non valido per il tipo di modello."
                        };

                        yield break; // errore in caso di indennità non valida per il tipo di modello
                    }
                }

                //----------------POSIZIONE 20 = TIPO AS----------------
                posizione = posizione + 1;

                string tempTipoSottoPensione = Model.Item.StringaValue.Substring(posizione, 1);

                // The AS flag must be a single digit from 0 to 4.
                if (!ValidationUtils.IsNumeric(tempTipoSottoPensione) || int.Parse(tempTipoSottoPensione) < 0 || int.Parse(tempTipoSottoPensione) > 4)
                {
                    yield return new ValidationError()
                    {
                        FieldName = "Tipo AS",
                        ErrorMessage = "Flag tipologia AS errato."
                    };

                    yield break; // errore in caso di tipologia AS non valida
                }


                // Models other than 4 must carry 0. Model 4 needs flag 1 or 3 with pension 2 or 1,
                // or flag 2 or 4 with pension 3 or 1, so 0 is rejected there. Example: model 4
                // with pension 3 fails with flag 1 and passes with flag 2.
                if (tempTipoModello != DICHIARAZIONE_ACCASPS)
                {
                    if (tempTipoSottoPensione != "0")
                    {
                        yield return new ValidationError()
                        {
                            FieldName = "Tipo AS",
                            ErrorMessage = " Flag tipologia AS non valido rispetto al tipo di pensione."
                        };

                        yield break; // errore in caso di tipologia AS non valida

                    }

                }
                else
                {
                    //AS 
                    if (!(((tempTipoSottoPensione == "1" || tempTipoSottoPensione == "3") && (tempTipoPensione == TIPOPENSIONE_PS || tempTipoPensione == TIPOPENSIONE_INVICIV)) ||
                        ((tempTipoSottoPensione == "2" || tempTipoSottoPensione == "4") && (tempTipoPensione == TIPOPENSIONE_AS || tempTipoPensione == TIPOPENSIONE_INVICIV))))
                    {
                        yield return new ValidationError()
                        {
                            FieldName = "Tipo AS",
                            ErrorMessage = " Flag tipologia AS non valido rispetto al tipo di pensione."
                        };

                        yield break; // errore in caso di tipologia AS non valida
                    }
                }


                // The check character is compared with the character at index 29.
                posizione = 29;
                if (!VerificaControCodiceAfter2015(posizione))
                {
                    yield return new ValidationError()
                    {
                        FieldName = "CONTROCODICE",
                        ErrorMessage = "Il valore controcodice (29° carattere della stringa) è errato."
                    };

                    yield break; // errore in caso di controcodice errato
                }




                #endregion
            }
        }

        /// <summary>
        /// Computes the expected check character from the letter at index 15 and the eight digits
        /// at 16-23. The letter is decoded through LookupDecodeCharToInt and weighted 16, and the
        /// digits get weights 17 to 24. The sum is taken modulo 26 and mapped back through
        /// LookupDecodeIntToChar. If the letter or any digit fails its test, no comparison is made
        /// and true is returned.
        /// </summary>
        private bool VerificaControCodiceAfter2015(int posizione)
        {
            using (TraceMonitor Trace = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {

                bool esito = true;
                // Char.IsLetter(string, 0) tests the single character taken at index 15.
                if (Char.IsLetter(Model.Item.StringaValue.Substring(15, 1), 0)
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(16, 1))
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(17, 1))
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(18, 1))
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(19, 1))
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(20, 1))
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(21, 1))
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(22, 1))
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(23, 1)))
                {
                    // ToUpper makes a lowercase letter look up the same key as its uppercase form.
                    int valCF = LookupUtils.LookupDecodeCharToInt[Model.Item.StringaValue.Substring(15, 1).ToUpper()];
                    int val1 = int.Parse(Model.Item.StringaValue.Substring(16, 1));
                    int val2 = int.Parse(Model.Item.StringaValue.Substring(17, 1));
                    int val3 = int.Parse(Model.Item.StringaValue.Substring(18, 1));
                    int val4 = int.Parse(Model.Item.StringaValue.Substring(19, 1));
                    int val5 = int.Parse(Model.Item.StringaValue.Substring(20, 1));
                    int val6 = int.Parse(Model.Item.StringaValue.Substring(21, 1));
                    int val7 = int.Parse(Model.Item.StringaValue.Substring(22, 1));
                    int val8 = int.Parse(Model.Item.StringaValue.Substring(23, 1));
                    valCF = valCF * 16;
                    val1 = val1 * 17;
                    val2 = val2 * 18;
                    val3 = val3 * 19;
                    val4 = val4 * 20;
                    val5 = val5 * 21;
                    val6 = val6 * 22;
                    val7 = val7 * 23;
                    val8 = val8 * 24;

                    // The modulo keeps the index in 0-25. Example: if the letter decodes to 0 and
                    // the digits are 7,1,4,0,2,0,0,0, the sum is 119 + 18 + 76 + 0 + 42 = 255, and
                    // 255 % 26 = 21, so index 29 must equal LookupDecodeIntToChar[21].
                    int somma = (valCF + val1 + val2 + val3 + val4 + val5 + val6 + val7 + val8) % 26;

                    string lettera = LookupUtils.LookupDecodeIntToChar[somma].ToString();

                    string c = Model.Item.StringaValue.Substring(posizione, 1);

                    // Plain string equality, so the comparison is case-sensitive.
                    esito = (c == lettera);



                }
                return esito;
            }
        }


        private bool VerificaControCodiceBefore2015(int posizione)
        {
            using (TraceMonitor Trace = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {

                bool esito = true;
                if (Char.IsLetter(Model.Item.StringaValue.Substring(15, 1), 0)
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(16, 1))
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(17, 1))
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(18, 1))
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(19, 1))
                    && ValidationUtils.IsNumeric(Model.Item.StringaValue.Substring(20, 1)))
                {
                    int valCF = LookupUtils.LookupDecodeCharToInt[Model.Item.StringaValue.Substring(15, 1).ToUpper()];
                    int val1 = int.Parse(Model.Item.StringaValue.Substring(16, 1));
                    int val2 = int.Parse(Model.Item.StringaValue.Substring(17, 1));
                    int val3 = int.Parse(Model.Item.StringaValue.Substring(18, 1));
                    int val4 = int.Parse(Model.Item.StringaValue.Substring(19, 1));
                    int val5 = int.Parse(Model.Item.StringaValue.Substring(20, 1));
                    valCF = valCF * 16;
                    val1 = val1 * 17;
                    val2 = val2 * 18;
                    val3 = val3 * 19;
                    val4 = val4 * 20;
                    val5 = val5 * 21;
                    int somma = (valCF + val1 + val2 + val3 + val4 + val5) % 26;
                    esito = ((Model.Item.StringaValue.Substring(posizione, 1) == LookupUtils.LookupDecodeIntToChar[somma].ToString()));

                }
                return esito;
            }
        }

        #endregion

    }
}
