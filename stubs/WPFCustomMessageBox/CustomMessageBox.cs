// Stand-in for WPFCustomMessageBox, which no registry serves: the one Show the Tools window calls,
// handed on to the standard WPF MessageBox.
using System.Windows;

namespace WPFCustomMessageBox
{
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
