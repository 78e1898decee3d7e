using System;
using System.Xml.Serialization;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Riga dei risultati di ricerca e dell'elenco delle dichiarazioni da impacchettare.
    /// </summary>
    public class RicercaDichiarazioneResult : BaseModel
    {
        public int Id { get; set; }

        public int IdTipoModello { get; set; }

        public int IdTipoIndennita { get; set; }

        public int AnnoEmissione { get; set; }

        public string CodiceFiscale { get; set; }

        public string Cognome { get; set; }

        public string Nome { get; set; }

        [XmlIgnore]
        public bool IsSelected { get; set; }

        public bool FlagAnnullamento { get; set; }

        public string NomePacchetto { get; set; }

        public DateTime? DataCreazionePacchetto { get; set; }
    }

    /// <summary>
    /// Criteri di ricerca delle dichiarazioni; un codice fiscale vuoto non filtra. Ogni criterio
    /// notifica le sue modifiche, così la finestra mostra quelli impostati dal view model.
    /// </summary>
    public class RicercaDichiarazionePars : BaseModel
    {
        private int? _idTipoModello;
        private string _codiceFiscale;
        private int? _annoEmissione;

        public RicercaDichiarazionePars()
        {
            CodiceFiscale = string.Empty;
        }

        public int? IdTipoModello
        {
            get { return _idTipoModello; }
            set
            {
                _idTipoModello = value;
                NotifyPropertyChanged("IdTipoModello");
            }
        }

        public string CodiceFiscale
        {
            get { return _codiceFiscale; }
            set
            {
                _codiceFiscale = value;
                NotifyPropertyChanged("CodiceFiscale");
            }
        }

        public int? AnnoEmissione
        {
            get { return _annoEmissione; }
            set
            {
                _annoEmissione = value;
                NotifyPropertyChanged("AnnoEmissione");
            }
        }
    }
}
