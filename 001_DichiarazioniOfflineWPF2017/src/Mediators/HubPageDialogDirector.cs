/*
 * Dialog director for the hub page whose constructor, inside a trace scope, creates a HubPageView
 * linked to this director and stores it in WinDialog.
 */
namespace DichiarazioniOfflineWPF2017.Mediators
{
    using System.Reflection;

    using DichiarazioniOfflineWPF2017.Helpers;
    using DichiarazioniOfflineWPF2017.ViewModels;
    using DichiarazioniOfflineWPF2017.Views;

    public class HubPageDialogDirector : BaseEditDialogDirector<HubPageViewModel>
    {
        #region Constructor
        public HubPageDialogDirector()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                this.WinDialog = new HubPageView(this);
            }
        }

        #endregion
    }
}
