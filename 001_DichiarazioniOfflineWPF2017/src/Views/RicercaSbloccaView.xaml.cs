/*
 * Hosts a window around an injected director and, once loaded, subscribes to the default messenger
 * so a RefreshResult message rebinds the data pager to the view model's result collection.
 * Disposing unsubscribes, then disposes and drops the director.
 */
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using GalaSoft.MvvmLight.Messaging;
using System.Reflection;
using System.Windows;

namespace DichiarazioniOfflineWPF2017.Views
{
    public partial class RicercaSbloccaView : System.IDisposable
    {
        // Fields...
        private RicercaSbloccaDialogDirector _mediator;

        public RicercaSbloccaView(RicercaSbloccaDialogDirector mediator)
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                InitializeComponent();
                _mediator = mediator;
            }
        }

        private void NotificationMessageReceived(NotificationMessage msg)
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                switch (msg.Sender?.ToString().ToUpper())
                {
                    case "REFRESHRESULT":
                        dataPagerDetail.ItemsSource = _mediator.ViewModel.DichiarazioniResult;
                        break;
                }
            }
        }

        /// <summary>
        /// No ItemsSource is set here, so in this code the pager gets items only from a
        /// RefreshResult message. Because registration precedes OnWindowLoaded, a refresh sent from
        /// within that call is already received.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                // Register for the Notification Message
                Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
                dataPagerDetail.DataContext = _mediator.ViewModel.DichiarazioniResult;
                _mediator.ViewModel.OnWindowLoaded();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Unregistering before nulling the director keeps a late message from dereferencing a null
        /// field.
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
