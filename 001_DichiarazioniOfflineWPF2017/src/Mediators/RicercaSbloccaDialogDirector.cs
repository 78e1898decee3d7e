using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Views;
using System.Reflection;
namespace DichiarazioniOfflineWPF2017.Mediators
{
  /// <summary>
  /// Window that searches the declarations and opens, restores, cancels or unlocks them.
  /// </summary>
  public class RicercaSbloccaDialogDirector : BaseEditDialogDirector<RicercaSbloccaViewModel>
  {
    public RicercaSbloccaDialogDirector(RicercaDichiarazionePars criterio)
    {
      using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        // The window gets the view model as DataContext from WinDialog. The criteria must be set
        // before the window loads, because OnWindowLoaded writes Item.AnnoEmissione.
        WinDialog = new RicercaSbloccaView(this);

        _vm.Item = criterio;
      }
    }
  }
}
