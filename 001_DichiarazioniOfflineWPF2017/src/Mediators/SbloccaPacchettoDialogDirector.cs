using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Views;
using System.Collections.ObjectModel;
using System.Reflection;
namespace DichiarazioniOfflineWPF2017.Mediators
{
  /// <summary>
  /// Window that unlocks a whole package: its declarations can be packed again.
  /// </summary>
  public class SbloccaPacchettoDialogDirector : BaseEditDialogDirector<SbloccaPacchettoViewModel>
  {
    public SbloccaPacchettoDialogDirector(ObservableCollection<object> packages)
      : base()
    {
      using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        // The view touches the view model only on Loaded, so the packages can be set after the
        // view is built.
        WinDialog = new SbloccaPacchettoView(this);
        _vm.Items = packages;
      }
    }
  }
}
