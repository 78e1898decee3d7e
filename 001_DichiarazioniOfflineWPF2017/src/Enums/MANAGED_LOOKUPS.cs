namespace DichiarazioniOfflineWPF2017.Enums
{
    /// <summary>
    /// Lookup tables read by name: ToString() is the name the lookup layer takes.
    /// </summary>
    public enum MANAGED_LOOKUPS
    {
        TipoPensione,
        TipoModello,
        TipoSedi,
        TipoPresentatore,
        TipoStatoCivile,
        TipoCfPIva,
        TipoDocumento
    }
}
