/*
 * Holds the ICLAV declaration: work activity for the current year and for the previous year. Each
 * year is an object with yes/no flags and a list of periods; each period extends Periodo with an
 * activity type and an amount. The constructors create both year objects and their empty period
 * lists, so a new declaration has no null collections.
 */
using System.Collections.ObjectModel;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Dichiarazione ICLAV: attività lavorativa dell'anno corrente e del precedente.
    /// </summary>
    public class ICLAV : BaseDichiarazione
    {
        public ICLAV()
        {
            AttivitaLavCorrente = new AttivitaLavorativaAnnoCorrente();
            AttivitaLavPrecedente = new AttivitaLavorativaAnnoPrecedente();
        }

        public AttivitaLavorativaAnnoCorrente AttivitaLavCorrente { get; set; }

        public AttivitaLavorativaAnnoPrecedente AttivitaLavPrecedente { get; set; }

        /// <summary>
        /// The same certificate flag appears on ICRIC_Accompagnamento.
        /// </summary>
        public bool IsConsegnatoCert { get; set; }
    }

    /// <summary>
    /// Attività lavorativa dell'anno corrente.
    /// </summary>
    public class AttivitaLavorativaAnnoCorrente : BaseModel
    {
        public AttivitaLavorativaAnnoCorrente()
        {
            PeriodiAttivitaLavorativa = new ObservableCollection<PeriodoAttivitaLavorativaCorrente>();
        }

        public int Id { get; set; }

        /// <summary>
        /// The current year has seven flags; the previous year has only the first three of them
        /// plus FlagNoAttivita.
        /// </summary>
        public bool FlagLegge68 { get; set; }

        public bool FlagHaPrestatoAutonoma { get; set; }

        public bool FlagHaPrestatoDipendente { get; set; }

        public bool FlagPrestaAutonoma { get; set; }

        public bool FlagPrestaDipendente { get; set; }

        public bool FlagOccupato { get; set; }

        public bool FlagNoAttivita { get; set; }

        public ObservableCollection<PeriodoAttivitaLavorativaCorrente> PeriodiAttivitaLavorativa { get; set; }
    }

    /// <summary>
    /// Attività lavorativa dell'anno precedente.
    /// </summary>
    public class AttivitaLavorativaAnnoPrecedente : BaseModel
    {
        public AttivitaLavorativaAnnoPrecedente()
        {
            PeriodiAttivitaLavorativa = new ObservableCollection<PeriodoAttivitaLavorativaPrecedente>();
        }

        public int Id { get; set; }

        public bool FlagLegge68 { get; set; }

        public bool FlagHaPrestatoAutonoma { get; set; }

        public bool FlagHaPrestatoDipendente { get; set; }

        public bool FlagNoAttivita { get; set; }

        public ObservableCollection<PeriodoAttivitaLavorativaPrecedente> PeriodiAttivitaLavorativa { get; set; }
    }

    /// <summary>
    /// Periodo di attività lavorativa dell'anno corrente.
    /// </summary>
    public class PeriodoAttivitaLavorativaCorrente : Periodo
    {
        /// <summary>
        /// Several names share each code; for example ATTIVITA_LAV_AUTONOMA and
        /// HA_PRESTATO_AUTONOMA are both 1. The number identifies the type, and ToString may return
        /// any of the names that share a value.
        /// </summary>
        public ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE TipoAttivita { get; set; }

        /// <summary>
        /// Decimal, so amounts keep exact base-10 digits.
        /// </summary>
        public decimal Importo { get; set; }
    }

    /// <summary>
    /// Periodo di attività lavorativa dell'anno precedente.
    /// </summary>
    public class PeriodoAttivitaLavorativaPrecedente : Periodo
    {
        /// <summary>
        /// This enum names only codes 1 to 4; casting 5, 6 or 7 still gives that number, but with
        /// no name.
        /// </summary>
        public ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC TipoAttivita { get; set; }

        public decimal Importo { get; set; }
    }
}
