/*
 * Window for the package-check dialog, created by ValidaPacchettoDialogDirector with itself as
 * mediator. Loading is deferred to Window_Loaded, which subscribes to NotificationMessage, sets
 * the DataContext to the mediator's view model and reads the package folder. Dispose undoes this:
 * it unsubscribes, disposes the mediator and clears the reference.
 */
namespace DichiarazioniOfflineWPF2017.Views
{
    using DichiarazioniOfflineWPF2017.Mediators;
    using DichiarazioniOfflineWPF2017.Helpers;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using DichiarazioniOfflineWPF2017.Controls;
    using DichiarazioniOfflineWPF2017.Model;
    /// <summary>
    /// Interaction logic for ValidaPacchettoView.xaml
    /// </summary>
    public partial class ValidaPacchettoView : Window, IDisposable
    {
        #region Data

        /// <summary>
        /// Mediator
        /// </summary>
        ValidaPacchettoDialogDirector _mediator;

        #endregion // Data

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mediator">The mediator</param>
        public ValidaPacchettoView(ValidaPacchettoDialogDirector mediator, ObservableCollection<PackageToValidate> items)
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                this.InitializeComponent();
                // Only the mediator is kept here; the DataContext is not set until the window
                // loads.
                this._mediator = mediator;
            }
        }

        #endregion // Constructor

        #region Messenger handling

        /// <summary>
        /// Receive subscribed-to messages
        /// </summary>
        /// <param name="msg">The message to process</param>
        void NotificationMessageReceived(NotificationMessage msg)
        {
        }

        #endregion // Messenger handling

        #region EH Window_Loaded
        /// <summary>
        /// Initialize data on window load
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                // Registering with this as recipient lets Unregister(this) in Dispose remove the
                // subscription. Received messages reach an empty handler.
                Messenger.Default.Register<NotificationMessage>(
                    this,
                    this.NotificationMessageReceived);

                this.DataContext = this._mediator.ViewModel;
                // Replaces Items with the folder contents, so the collection given to the director
                // is superseded once the window loads.
                this._mediator.ViewModel.LoadPackages();
            }
        }

        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // Unsubscribes before disposing the mediator. After this, _mediator is null, so
            // Dispose is meant to run once.
            Messenger.Default.Unregister(this);
            _mediator.Dispose();
            _mediator = null;
        }
        #endregion
    }
}
