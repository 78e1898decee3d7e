using System;

namespace DichiarazioniOfflineWPF2017.Mediators
{
    /// <summary>
    /// What a dialog director needs from the view model it hosts.
    /// </summary>
    public interface IDialogViewModel
    {
        string Titolo { get; }
        bool IsEditComplete { get; set; }
        bool IsVmEnabled { get; set; }
        event EventHandler RequestClose;
    }
}
