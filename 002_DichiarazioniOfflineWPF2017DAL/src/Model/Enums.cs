namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Tipo di identificativo del rappresentante legale (IdTipoCfPIva).
    /// </summary>
    public enum TipoCF
    {
        CodiceFiscaleStandard = 1,
        PartitaIva = 2
    }

    /// <summary>
    /// Caso di IdTipoCambioIstituto in cui l'istituto va indicato e validato.
    /// </summary>
    public enum TipoCambioIstituto
    {
        ModelloOriginario = 1
    }

    /// <summary>
    /// Qualità per cui il decreto di affidamento non è richiesto: 1 e 2 sono i genitori dichiaranti
    /// (il DAL salva il decreto solo sopra 2); gli altri due nomi non corrispondono a codici in uso.
    /// </summary>
    public enum IN_QUALITA_DI
    {
        Genitore_esercente_la_responsabilita = 1,
        Genitore_adottante_esercente_la_responsabilita = 2,
        Genitore_affidatario_esercente_la_responsabilita = -1,
        Parente_entro_terzo_grado_affidatario = -2
    }
}
