namespace DichiarazioniOfflineWPF2017.Enums
{
    /// <summary>
    /// Report definition of each declaration model.
    /// </summary>
    public enum REPORT_DEF
    {
        ACC_AS_PS,
        Accompagnamento,
        Frequenza,
        ICLAV
    }
}
