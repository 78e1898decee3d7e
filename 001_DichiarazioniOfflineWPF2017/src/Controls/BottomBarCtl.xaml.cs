/*
 * A bottom-bar WPF user control that exposes two bindable flags and a ViewModel property, which
 * also becomes its DataContext. Its buttons do not act directly: their click handlers broadcast
 * MVVM Light notification messages on the default messenger for other components to handle.
 * Callers refresh the trace indicator on demand from a global flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using DichiarazioniOfflineWPF2017;
using DichiarazioniOfflineWPF2017.Utils;
using GalaSoft.MvvmLight.Messaging;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Interaction logic for BottomBarCtl.xaml
    /// </summary>
    public partial class BottomBarCtl :  BaseCtl
    {
        public BottomBarCtl()
        {
            this.InitializeComponent();
        }
        private bool _IsAcquisitoreVisible = true;
        public bool IsAcquisitoreVisible
        {
            get { return _IsAcquisitoreVisible; }
            set
            {
                _IsAcquisitoreVisible = value;
                // The literal name must match the property name exactly, or bindings to it will
                // not update.
                this.NotifyPropertyChanged("IsAcquisitoreVisible");
            }
        }
        private bool _IsToolsEnabled = true;
        public bool IsToolsEnabled
        {
            get { return _IsToolsEnabled; }
            set
            {
                _IsToolsEnabled = value;
                this.NotifyPropertyChanged("IsToolsEnabled");
            }
        }

        #region Parametri user control

        private object _ViewModel = null;
        public object ViewModel
        {
            get { return _ViewModel; }
            set
            {
                // Uses reference comparison on object, so assigning the same instance again skips
                // resetting DataContext, SetupControl and the notification.
                if (value != _ViewModel)
                {
                    this.DataContext = value;
                    _ViewModel = value;
                    this.SetupControl();
                    this.NotifyPropertyChanged("ViewModel");
                }
            }
        }
        #endregion

        
        public void RefreshTraceVisibility()
        {
            // Hidden, unlike Collapsed, keeps the indicator's layout space, so the bar does not
            // shift when tracing toggles.
            this.sbTrace.Visibility = GlobalProperties.TraceInProgress ? Visibility.Visible : Visibility.Hidden;
        }

        private void SetupControl()
        {
        }
        private void Acquisitore_Click(object sender, RoutedEventArgs e)
        {
            // Only recipients registered on Messenger.Default for this exact notification string
            // react.
            Messenger.Default.Send(new NotificationMessage("ShowAcquisitoreDialog", ""));
        }
         private void Tools_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new NotificationMessage("SHOWTOOLS", ""));
        }

    }
}
