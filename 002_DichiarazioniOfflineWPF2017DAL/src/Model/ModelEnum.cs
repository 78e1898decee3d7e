namespace DichiarazioniOfflineWPF2017.Model.ModelEnum
{
    /// <summary>
    /// Modello di dichiarazione (carattere 18 della stringa).
    /// </summary>
    public enum TIPOLOGIA_MODELLI
    {
        ICRIC = 1,
        INVALIDI_CIVILI = 1,
        INV_CIV_INDENNITA_CIVILE = 1,
        ICLAV = 2,
        HANDICAP = 2,
        INV_CIV_INSERIMENTO_LAVORATIVO = 2,
        ACC_AS_PS = 4,
        ASSEGNI_PENSIONI = 4,
        INV_CIV_ACC_SERVIZI = 4
    }

    /// <summary>
    /// Tipo di periodo di attività lavorativa dell'anno corrente (codice salvato nel DB).
    /// </summary>
    public enum TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE
    {
        ATTIVITA_LAV_AUTONOMA = 1,
        HA_SVOLTO_ATTIVITA_AUTONOMA = 1,
        HA_PRESTATO_AUTONOMA = 1,
        ATTIVITA_LAV_DIPENDENTE = 2,
        HA_SVOLTO_ATTIVITA_DIPENDENTE = 2,
        HA_PRESTATO_DIPENDENTE = 2,
        ATTIVITA_LAV_LEGGE68 = 3,
        LEGGE68 = 3,
        HA_PRESTATO_LEGGE_68 = 3,
        ATTIVITA_LAV_NO_ATTIVITA = 4,
        ATTIVTA_LAV_PRESTA_ATTIVITA_LAV_AUTONOMA = 5,
        PRESTAZIONE_OCCASIONALE_AUTONOMA = 5,
        PRESTA_AUTONOMA = 5,
        PRESTAAUTONOMO = 5,
        ATTIVTA_LAV_PRESTA_ATTIVITA_LAV_DIPENDENTE = 6,
        PRESTAZIONE_OCCASIONALE_VOUCHER = 6,
        PRESTA_DIPENDENTE = 6,
        PRESTADIPENDENTE = 6,
        ATTIVTA_LAV_PRESTA_OCCUPATO = 7,
        DISOCCUPATO_ISCRITTO = 7,
        OCCUPATO = 7,
        NONOCCUPATO = 7
    }

    /// <summary>
    /// Tipo di periodo di attività lavorativa dell'anno precedente (stessi codici dell'anno corrente).
    /// </summary>
    public enum TIPOLOGIA_ATTIVITALAVORATIVA_PREC
    {
        ATTIVITA_LAV_AUTONOMA = 1,
        HA_SVOLTO_ATTIVITA_AUTONOMA = 1,
        HA_PRESTATO_AUTONOMA = 1,
        ATTIVITA_LAV_DIPENDENTE = 2,
        HA_SVOLTO_ATTIVITA_DIPENDENTE = 2,
        HA_PRESTATO_DIPENDENTE = 2,
        ATTIVITA_LAV_LEGGE68 = 3,
        LEGGE68 = 3,
        HA_PRESTATO_LEGGE_68 = 3,
        ATTIVITA_LAV_NO_ATTIVITA = 4
    }

    /// <summary>
    /// Tipo di ricovero ACC/AS/PS (codice salvato nel DB); i due *_INSERIMENTO marcano solo i buffer di inserimento.
    /// Il ricovero in corso a carico proprio vale 0 perché il DAL non gli assegna mai un tipo prima di salvarlo.
    /// </summary>
    public enum TIPOLOGIA_RICOVERO_ACC_AS_PS
    {
        RICOVERO_AC_CARICO_PROPRIO_CORRENTE = 0,
        RICOVERO_PS_AC_CARICO_SSN = 1,
        SSN = 1,
        RICOVERO_PS_AC_CARICO_PROPRIO = 2,
        PROPRIO = 2,
        RICOVERO_AC_CARICO_SSN_CORRENTE = 3,
        SSN_INSERIMENTO = 5,
        PROPRIO_INSERIMENTO = 6
    }

    /// <summary>
    /// Variazione dell'istituto frequentato (ICRIC Frequenza).
    /// </summary>
    public enum TIPOLOGIA_VARIAZIONE_ISTITUTO
    {
        NESSUNA_VARIAZIONE_ISTITUTO = 0,
        VARIAZIONE_ISTITUTO = 1,
        VARIAZIONE_NON_COMUNICATA = 2
    }

    /// <summary>
    /// Qualità del dichiarante (valori in memoria di RappresentanteLegale.IdInQualitaDi).
    /// </summary>
    public enum TIPOLOGIA_INQUALITADI
    {
        GenitoreEsercitanteUnicamente = 1,
        GenitoreTutoreMinore = 2,
        GenitoreUnico = 3,
        GenitoreAffidatario = 4,
        Tutore = 5,
        AmministratoreDiSostegno = 6,
        CuratoreSpeciale = 7
    }

    /// <summary>
    /// Esito della validazione di un file di pacchetto.
    /// </summary>
    public enum VALIDATION_STATE
    {
        NON_VERIFICATO = 0,
        VALIDO = 1,
        ERRORI_NON_BLOCCANTI = 2,
        ERRORI_BLOCCANTI = 3
    }
}
