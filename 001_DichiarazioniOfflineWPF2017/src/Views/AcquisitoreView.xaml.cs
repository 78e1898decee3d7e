/*
 * Code-behind for the acquirer window. It keeps the dialog mediator it is given, and once the
 * window loads it registers for messenger notifications and hides the bottom bar's acquirer and
 * tools controls. On dispose it unregisters from the messenger and disposes the mediator.
 */
using System;
using System.Reflection;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Shapes;
using Path = System.IO.Path;
using MessageBox = System.Windows.Forms.MessageBox;
using DichiarazioniOfflineWPF2017.Model;
using System.Xml.Serialization;
using System.IO;


namespace DichiarazioniOfflineWPF2017.Views
{

    public partial class AcquisitoreView : IDisposable
    {
        #region Fields
        /// <summary>
        /// Mediator supplied by the creator; the view holds it from construction until Dispose.
        /// </summary>
        AcquisitoreDialogDirector _mediator;
        #endregion
        #region Constructors
        public AcquisitoreView(AcquisitoreDialogDirector mediator)
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                InitializeComponent();
                _mediator = mediator;
            }
        }
        #endregion

        #region Private Methods
        private void NotificationMessageReceived(NotificationMessage msg)
        {
        }
        #endregion


        #region EventHandler

        private void Window_Loaded(object sender, RoutedEventArgs e){
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // Registrazione al MessengerService per i messaggi veso la View
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<NotificationMessage>(this);
                // Unregistering first keeps repeated Loaded events from stacking duplicate
                // registrations; received messages are ignored by the empty handler.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<NotificationMessage>
                    (this, NotificationMessageReceived);

                ctlBottomBar.IsAcquisitoreVisible = false;
                ctlBottomBar.IsToolsEnabled = false;
            }
        }
        #endregion
                #region IDisposable members
        void IDisposable.Dispose()
        {
            Messenger.Default.Unregister(this);
            // The view disposes the mediator it was handed, so the mediator's lifetime ends with
            // the view.
            _mediator.Dispose();
            _mediator = null;
        }
        #endregion
    }
}
