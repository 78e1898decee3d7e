namespace DichiarazioniOfflineWPF2017.Validation
{
    /// <summary>
    /// One validation message, grouped by field in the error viewer.
    /// </summary>
    public class ValidationError
    {
        public string FieldName { get; set; }
        public string ErrorMessage { get; set; }
    }
}
