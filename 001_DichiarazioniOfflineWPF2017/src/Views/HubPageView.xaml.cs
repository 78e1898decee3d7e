/*
 * Hub window whose model comes from its mediator and is bound in the constructor. On load it
 * subscribes to the shared messenger and then announces itself with a HUBPAGEVIEW_LOADED
 * notification. Incoming notifications are dispatched by their sender text, either to show tools
 * or to refresh the bottom bar's trace display. Dispose unsubscribes and releases the mediator,
 * and each handler runs inside a TraceMonitor created for its own method.
 */
using System;
using System.Windows;

using DichiarazioniOfflineWPF2017.Helpers;
using GalaSoft.MvvmLight.Messaging;

using DichiarazioniOfflineWPF2017.Mediators;
using System.Reflection;

namespace DichiarazioniOfflineWPF2017.Views
{
    /// <summary>
    /// Interaction logic for HubPageView.xaml
    /// </summary>
    public partial class HubPageView : Window, IDisposable
    {
        private HubPageDialogDirector _mediator;

        #region constructor

        public HubPageView(HubPageDialogDirector mediator)
        {
            using (var tm = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                InitializeComponent();

                this._mediator = mediator;
                this.DataContext = _mediator.ViewModel;
            }
        }

        #endregion


        #region handlers Loaded/Close
        private void mnuBack_Click(object sender, RoutedEventArgs e)
        {
            using (var tm = new TraceMonitor(MethodBase.GetCurrentMethod()))
            { 
                this.Close();
            }
        }

        #endregion


        #region handler Messages
        private void NotificationMessageReceived(NotificationMessage msg)
        {
            using (var tm = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // The command is read from the message sender, upper-cased so case is ignored; a
                // null sender and unknown ones are ignored.
                switch (msg.Sender?.ToString().ToUpper())
                {
                    case "SHOWTOOLS":
                         _mediator.ViewModel.ShowTools();
                        
                         break;
                    case "REFRESH_TRACE_BAR":
                        ctlBottomBar.RefreshTraceVisibility();
                        break;
                }
            }
        }

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            using (var tm = new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // Registering before sending means this window also receives its own
                // HUBPAGEVIEW_LOADED message, which matches no case in the switch and is ignored.
                Messenger.Default.Register<NotificationMessage>(this, this.NotificationMessageReceived);


                // The first argument is the message sender, which is the value receivers such as
                // the switch above compare; the notification text is left empty.
                Messenger.Default.Send<NotificationMessage>(
                    new NotificationMessage("HUBPAGEVIEW_LOADED", ""));
            }

        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // Unregistering stops the static default messenger from delivering notifications to
            // this window after it has been disposed.
            Messenger.Default.Unregister(this);
            _mediator.Dispose();
            _mediator = null;
        }

        #endregion
    }
}
