using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Interface
{
    /// <summary>
    /// Adds and removes the periods of work of the previous year, for the control that lists them.
    /// </summary>
    public interface IAttLavPrecProvider
    {
        void AddAttLavPrecedente(PeriodoAttivitaLavorativaPrecedente periodo);

        void DeleteAttLavPrecedente(PeriodoAttivitaLavorativaPrecedente periodo);
    }
}
