namespace DichiarazioniOfflineWPF2017.Enums
{
    /// <summary>
    /// State of a data screen; the name is shown in the window titles.
    /// </summary>
    public enum DialogState
    {
        INSERIMENTO,
        MODIFICA,
        VISUALIZZAZIONE
    }
}
