/*
 * Shows a window whose data context is the view model held by the injected director, and keeps a
 * data pager pointed at that view model's result collection. After loading, it listens on the
 * default messenger and re-points the pager when a RefreshResult message arrives. Disposing
 * unsubscribes, then disposes and drops the director.
 */
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using GalaSoft.MvvmLight.Messaging;
using System.Reflection;
using System.Windows;

namespace DichiarazioniOfflineWPF2017.Views
{
    public partial class CreatePackageView : System.IDisposable
    {
        // Fields...
        private CreatePackageDialogDirector _mediator;

        public CreatePackageView(CreatePackageDialogDirector mediator)
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                InitializeComponent();

                _mediator = mediator;
                this.DataContext = _mediator.ViewModel;
            }
        }

        /// <summary>
        /// Reassigning the property's current value makes the pager show whatever collection the
        /// view model holds now, even if that property was given a new object after load.
        /// </summary>
        private void NotificationMessageReceived(NotificationMessage msg)
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // Case-insensitive match on the sender's text, e.g. "RefreshResult"; other senders,
                // or no sender, are ignored.
                switch (msg.Sender?.ToString().ToUpper())
                {
                    case "REFRESHRESULT":
                        dataPagerDetail.ItemsSource = _mediator.ViewModel.DichiarazioniResult;
                        break;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // Register for the Notification Message
                Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
                dataPagerDetail.DataContext = _mediator.ViewModel.DichiarazioniResult;
                dataPagerDetail.ItemsSource = _mediator.ViewModel.DichiarazioniResult;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// This is an explicit implementation, so it runs only through an IDisposable reference.
        /// Unregistering comes first so no message reaches the handler after the director is
        /// nulled.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            Messenger.Default.Unregister(this);
            _mediator.Dispose();
            _mediator = null;
        }

        #endregion
    }
}
