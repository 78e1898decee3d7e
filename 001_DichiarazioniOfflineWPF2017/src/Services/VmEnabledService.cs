using System;
using DichiarazioniOfflineWPF2017.Mediators;

namespace DichiarazioniOfflineWPF2017.Services
{
    /// <summary>
    /// Disables the view model for the life of a using block. Dispose gives back the state found
    /// at creation, so a nested block does not enable the view model before the outer one ends.
    /// </summary>
    public class VmEnabledService : IDisposable
    {
        private readonly IDialogViewModel _ViewModel;
        private readonly bool _IsVmEnabledPrecedente;

        public VmEnabledService(IDialogViewModel viewModel)
        {
            _ViewModel = viewModel;
            _IsVmEnabledPrecedente = viewModel.IsVmEnabled;
            viewModel.IsVmEnabled = false;
        }

        public void Dispose()
        {
            _ViewModel.IsVmEnabled = _IsVmEnabledPrecedente;
        }
    }
}
