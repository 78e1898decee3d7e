/*
 * Contract for showing a modal message box and returning the user's choice.
 */
using System.Windows;

namespace DichiarazioniOfflineWPF2017.Service
{
    public interface IDialogService
    {
        MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage image);
    }
}
