using System.Windows;

namespace DichiarazioniOfflineWPF2017.Service
{
    /// <summary>
    /// Message boxes of the view models, shown modally with the standard WPF MessageBox.
    /// </summary>
    public class DialogService : IDialogService
    {
        public MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(text, caption, button, image);
        }
    }
}
