using System.ComponentModel.DataAnnotations;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Indirizzo (via, cap) con la sua localizzazione.
    /// </summary>
    public class Indirizzo : BaseModel
    {
        public Indirizzo()
        {
            StatoPVComune = new StatoPVComune();
        }

        [Required(ErrorMessage = "Inserire un indirizzo.")]
        public string Via { get; set; }

        public string Cap { get; set; }

        public StatoPVComune StatoPVComune { get; set; }
    }

    /// <summary>
    /// Stato, provincia e comune (o città estera) di un indirizzo o di un luogo di nascita.
    /// </summary>
    public class StatoPVComune : BaseModel
    {
        [Required(ErrorMessage = "Selezionare uno stato.")]
        public string CodiceStato { get; set; }

        public string Provincia { get; set; }

        public string Comune { get; set; }

        public string CittaEstero { get; set; }

        public string DesStato { get; set; }
    }
}
