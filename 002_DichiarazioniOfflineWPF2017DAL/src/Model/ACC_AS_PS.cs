using System.Collections.ObjectModel;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Dichiarazione ACC/AS/PS: soggiorni e ricoveri dell'anno corrente e del precedente.
    /// </summary>
    public class ACC_AS_PS : BaseDichiarazione
    {
        public ACC_AS_PS()
        {
            SoggiorniAnnoCorrente = new Soggiorni();
            SoggiorniAnnoPrecedente = new Soggiorni();
            DatiRicoveroAnnoInCorso = new RicoveriACCASPSAnnoInCorso();
            DatiRicoveroAnnoPrecedente = new RicoveriACCASPS();
        }

        public Soggiorni SoggiorniAnnoCorrente { get; set; }

        public Soggiorni SoggiorniAnnoPrecedente { get; set; }

        public RicoveriACCASPSAnnoInCorso DatiRicoveroAnnoInCorso { get; set; }

        public RicoveriACCASPS DatiRicoveroAnnoPrecedente { get; set; }
    }

    /// <summary>
    /// Soggiorni di un anno: in Italia (un indirizzo) oppure all'estero (elenco).
    /// </summary>
    public class Soggiorni : BaseModel
    {
        public Soggiorni()
        {
            // In Italy unless the user says otherwise: ACC_AS_PS_Get clears it only when no Italy address is stored.
            IsSoggiornoItalia = true;
            SoggiornoItalia = new Indirizzo();
            SoggiorniEstero = new ObservableCollection<SoggiornoEstero>();
        }

        public bool IsSoggiornoItalia { get; set; }

        public Indirizzo SoggiornoItalia { get; set; }

        public ObservableCollection<SoggiornoEstero> SoggiorniEstero { get; set; }
    }

    /// <summary>
    /// Soggiorno all'estero: indirizzo e periodo.
    /// </summary>
    public class SoggiornoEstero : BaseModel
    {
        public Indirizzo Indirizzo { get; set; }

        public Periodo Periodo { get; set; }
    }
}
