namespace DichiarazioniOfflineWPF2017.Enums
{
    /// <summary>
    /// Outcome of the validation of a declaration or package against the schema.
    /// </summary>
    public enum VALIDATION_RESULT
    {
        Valid,
        Warning,
        Invlaid
    }
}
