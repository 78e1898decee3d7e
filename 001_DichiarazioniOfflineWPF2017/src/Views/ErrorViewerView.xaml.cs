/*
 * Window that shows the error viewer model supplied by its mediator. The model is attached on
 * Loaded rather than in the constructor, and the grouped errors go to the list box separately. A
 * button toggles the window between a narrow pinned width and its first width, and Dispose removes
 * the messenger registration and disposes the mediator.
 */
using System;
using System.Windows;
using DichiarazioniOfflineWPF2017.Helpers;

using GalaSoft.MvvmLight.Messaging;

using DichiarazioniOfflineWPF2017.Mediators;

namespace DichiarazioniOfflineWPF2017.Views
{
    /// <summary>
    /// Interaction logic for ErrorViewerView.xaml
    /// </summary>
    public partial class ErrorViewerView : Window, IDisposable
    {
        private ErrorViewerDialogDirector _mediator;
        private double iWidth = 0;
        public ErrorViewerView(ErrorViewerDialogDirector mediator)
        {
            InitializeComponent();

            _mediator = mediator;
        }

        private void NotificationMessageReceived(NotificationMessage msg)
        {
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<NotificationMessage>(this, this.NotificationMessageReceived);
            this.DataContext = _mediator.ViewModel;

            // The grouping is read once here, so the list box shows the errors that were set
            // before the window loaded.
            this.TopLevelListBox.DataContext = _mediator.ViewModel.GroupedErrors;
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            Messenger.Default.Unregister(this);
            _mediator.Dispose();
            _mediator = null;
        }

        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The first click records the starting width so that later clicks can restore it. For
            // example, a width of 800 becomes 350 with IsPinned true; on the next click 350 is not
            // above 350, so the width returns to 800 and IsPinned is cleared.
            if (iWidth == 0) iWidth = wError.Width;
            if (wError.Width > 350)
            {
                wError.Width = 350;
                _mediator.ViewModel.IsPinned = true;
            }
            else
            {
                wError.Width = iWidth;
                _mediator.ViewModel.IsPinned = false;
            }
        }
    }
}
