namespace DichiarazioniOfflineWPF2017.Views
{
    using DichiarazioniOfflineWPF2017.Mediators;
    using DichiarazioniOfflineWPF2017.Helpers;
    using System;
    using System.Windows;
    /// <summary>
    /// Interaction logic for ViewXMLView.xaml
    /// </summary>
    public partial class ViewXMLView : Window, IDisposable
    {
        #region Data

        /// <summary>
        /// Mediator
        /// </summary>
        ViewXMLDialogDirector _mediator;

        #endregion // Data

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mediator">The mediator</param>
        public ViewXMLView(ViewXMLDialogDirector mediator)
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                this.InitializeComponent();
                // The director makes its view model the DataContext; the two texts are bound.
                this._mediator = mediator;
            }
        }

        #endregion // Constructor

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
                // The acquirer part of the bottom bar is not needed here.
                this.ctlBottomBar.IsAcquisitoreVisible = false;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Call once only: after this _mediator is null.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_mediator != null)
                _mediator.Dispose();
            _mediator = null;
        }
        #endregion
    }
}
