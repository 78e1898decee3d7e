namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Voce di una tabella di lookup (Id, Codice, Descrizione).
    /// </summary>
    public class BaseLookup : BaseModel
    {
        public int Id { get; set; }

        public string Codice { get; set; }

        public string Descrizione { get; set; }
    }

    /// <summary>
    /// Voce della tabella Stati.
    /// </summary>
    public class Stati : BaseLookup
    {
    }
}
