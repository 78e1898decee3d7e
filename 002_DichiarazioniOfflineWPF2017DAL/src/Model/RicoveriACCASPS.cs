using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Ricoveri ACC/AS/PS di un anno, a carico SSN e a carico proprio.
    /// </summary>
    [XmlInclude(typeof(RicoveriACCASPSAnnoInCorso))]
    public class RicoveriACCASPS : BaseModel
    {
        public RicoveriACCASPS()
        {
            DatiRicoveriCaricoSSN = new ObservableCollection<RicoveroACCASPS>();
            DatiRicoveriCaricoProprio = new ObservableCollection<RicoveroACCASPS>();
        }

        public int Id { get; set; }

        public bool HasNotRicovero { get; set; }

        public bool HasRicoveroCaricoSSN { get; set; }

        public bool HasRicoveroCaricoProprio { get; set; }

        public ObservableCollection<RicoveroACCASPS> DatiRicoveriCaricoSSN { get; set; }

        public ObservableCollection<RicoveroACCASPS> DatiRicoveriCaricoProprio { get; set; }
    }

    /// <summary>
    /// Ricoveri ACC/AS/PS dell'anno in corso, compreso l'eventuale ricovero ancora in atto.
    /// </summary>
    public class RicoveriACCASPSAnnoInCorso : RicoveriACCASPS
    {
        public bool HasRicoveroCorrenteCaricoSSN { get; set; }

        public bool HasRicoveroCorrenteCaricoProrprio { get; set; }

        public RicoveroACCASPS DatiRicoveroCorrenteCaricoSSN { get; set; }

        public RicoveroACCASPS DatiRicoveroCorrenteCaricoProprio { get; set; }

        public bool IsAnnoSuccessivoCampagna { get; set; }
    }

    /// <summary>
    /// Singolo ricovero ACC/AS/PS; il tipo è uno solo, letto come int (DB) o come enum.
    /// </summary>
    public class RicoveroACCASPS : BaseModel
    {
        public RicoveroACCASPS()
        {
        }

        public RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS tipo)
        {
            TipologiaRicoveroASPS = tipo;
        }

        public RicoveroACCASPS(ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS tipo, int anno)
            : this(tipo)
        {
            Anno = anno;
        }

        [Required(ErrorMessage = "Inserire il nome dell'Istituto presso il quale è ricoverato.")]
        public string Istituto { get; set; }

        public DateTime? DataInizio { get; set; }

        public DateTime? DataFine { get; set; }

        public decimal Importo { get; set; }

        public int IdTipoRicovero_ACC_AS_PS { get; set; }

        [XmlIgnore]
        public ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS TipologiaRicoveroASPS
        {
            get { return (ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS)IdTipoRicovero_ACC_AS_PS; }
            set { IdTipoRicovero_ACC_AS_PS = (int)value; }
        }

        /// <summary>
        /// Anno di riferimento dei buffer di inserimento.
        /// </summary>
        [XmlIgnore]
        public int Anno { get; set; }
    }
}
