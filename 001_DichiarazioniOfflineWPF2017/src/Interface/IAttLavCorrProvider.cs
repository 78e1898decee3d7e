using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Interface
{
    /// <summary>
    /// Adds and removes the periods of work of the current year, for the control that lists them.
    /// </summary>
    public interface IAttLavCorrProvider
    {
        void AddAttLavCorrente(PeriodoAttivitaLavorativaCorrente periodo);

        void DeleteAttLavCorrente(PeriodoAttivitaLavorativaCorrente periodo);
    }
}
