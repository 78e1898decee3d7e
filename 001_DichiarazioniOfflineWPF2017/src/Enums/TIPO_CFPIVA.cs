namespace DichiarazioniOfflineWPF2017.Enums
{
    /// <summary>
    /// Kind of identifier of the legal representative, as stored in IdTipoCfPIva.
    /// </summary>
    public enum TIPO_CFPIVA
    {
        CodFis = 1
    }
}
