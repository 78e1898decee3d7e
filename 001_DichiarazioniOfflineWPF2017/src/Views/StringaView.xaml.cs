/*
 * Dialog window whose bindings read the view model supplied by a StringaDialogDirector. Once
 * loaded it subscribes to NotificationMessage broadcasts. When disposed it unsubscribes and
 * disposes the director it was given.
 */
using System;
using System.Windows;
using DichiarazioniOfflineWPF2017.Mediators;
using GalaSoft.MvvmLight.Messaging;
using DichiarazioniOfflineWPF2017.Controls;
using System.Windows.Controls;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Helpers;

namespace DichiarazioniOfflineWPF2017.Views
{
    /// <summary>
    /// Interaction logic for StringaView.xaml
    /// </summary>
    public partial class StringaView : Window, IDisposable
    {

        #region Member variables

        StringaDialogDirector _mediator = null;

        #endregion


        public StringaView(StringaDialogDirector mediator)
        {

            using (TraceMonitor Trace = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {

                InitializeComponent();

                _mediator = mediator;

                // Set after InitializeComponent so that the XAML bindings resolve against the
                // director's view model.
                this.DataContext = _mediator.ViewModel;

            }
        }

        #region Messages receivers

        private void NotificationMessageReceived(NotificationMessage msg)
        {
        }

        #endregion


        #region UI events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
            using (TraceMonitor Trace = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {

                // Registration waits for Loaded; Dispose undoes it through Unregister(this).
                Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);

            }
        }

        #endregion

        #region IDisposable


        /// <summary>
        /// Explicit implementation, reachable only through an IDisposable reference; the window
        /// owns the director, disposing it and clearing the field.
        /// </summary>
        void IDisposable.Dispose()
        {
            Messenger.Default.Unregister(this);
            _mediator.Dispose();

            _mediator = null;
        }

        #endregion


    }
}
