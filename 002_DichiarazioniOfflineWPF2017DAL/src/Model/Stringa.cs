namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Stringa di 32 caratteri della dichiarazione e i campi che ne derivano.
    /// </summary>
    public class Stringa : BaseModel
    {
        public string StringaValue { get; set; }

        public string CodiceFiscale { get; set; }

        public int AnnoEmissione { get; set; }

        public int IdTipoPensione { get; set; }

        public int IdTipoModello { get; set; }

        public int IdTipoIndennita { get; set; }

        public int IdTipoAS { get; set; }

        public bool IsSollecito { get; set; }
    }

    /// <summary>
    /// Estremi della pensione (categoria, certificato, sede).
    /// </summary>
    public class EstremiPensione : BaseModel
    {
        public string Categoria { get; set; }

        public string Certificato { get; set; }

        public string IdSede { get; set; }

        public string CodiceSede { get; set; }
    }
}
