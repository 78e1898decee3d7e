using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace DichiarazioniOfflineWPF2017.Service
{
    /// <summary>
    /// Hourglass cursor during long operations on the UI thread.
    /// </summary>
    public static class UiServices
    {
        private static bool _IsBusy;

        /// <summary>
        /// Shows the wait cursor until the dispatcher is idle again, that is until the current
        /// operation has finished and the UI has caught up.
        /// </summary>
        public static void SetBusyState()
        {
            SetBusyState(true);
        }

        private static void SetBusyState(bool busy)
        {
            if (busy == _IsBusy)
                return;

            _IsBusy = busy;
            Mouse.OverrideCursor = busy ? Cursors.Wait : null;

            if (_IsBusy)
                new DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, DispatcherTimer_Tick, Dispatcher.CurrentDispatcher);
        }

        private static void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer != null)
            {
                SetBusyState(false);
                timer.Stop();
            }
        }
    }
}
