/*
 * Holds a date range whose two ends are each optional, and the per-year ICRIC record that groups
 * such ranges in an ObservableCollection next to its flags.
 */
using System;
using System.Collections.ObjectModel;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Intervallo di date (dal - al).
    /// </summary>
    public class Periodo : BaseModel
    {
        public DateTime? Dal { get; set; }

        public DateTime? Al { get; set; }
    }

    /// <summary>
    /// Ricoveri ICRIC di un anno.
    /// </summary>
    public class Ricovero : BaseModel
    {
        public Ricovero()
        {
            // Periodi starts empty rather than null, so callers and bindings can add ranges at
            // once.
            Periodi = new ObservableCollection<Periodo>();
        }

        public int Id { get; set; }

        public bool IsAnnoCorrente { get; set; }

        public bool Gratuito { get; set; }

        public bool AttualmenteRicoverato { get; set; }

        public DateTime? DataAttualRicovero { get; set; }

        public bool InPassatoGratuito { get; set; }

        public ObservableCollection<Periodo> Periodi { get; set; }
    }
}
