using System;
using System.Windows;

namespace DichiarazioniOfflineWPF2017.Mediators
{
    /// <summary>
    /// Hosts a view model in its window: the view model is created first, the window shows it as
    /// DataContext and closes, with the view model's IsEditComplete as result, when it asks to.
    /// </summary>
    public abstract class BaseEditDialogDirector<T> : IDisposable where T : class, IDialogViewModel, new()
    {
        protected T _vm;
        private Window _WinDialog;

        protected BaseEditDialogDirector()
        {
            _vm = new T();
            _vm.RequestClose += OnRequestClose;
        }

        public T ViewModel
        {
            get { return _vm; }
        }

        public Window WinDialog
        {
            get { return _WinDialog; }
            set { _WinDialog = value; }
        }

        /// <summary>
        /// The DataContext is set here, after the director has given the view model its Item.
        /// </summary>
        public bool? ShowDialog()
        {
            WinDialog.DataContext = _vm;
            return WinDialog.ShowDialog();
        }

        private void OnRequestClose(object sender, EventArgs e)
        {
            WinDialog.DialogResult = _vm.IsEditComplete;
        }

        public void Dispose()
        {
            _vm.RequestClose -= OnRequestClose;
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(_vm);
        }
    }
}
