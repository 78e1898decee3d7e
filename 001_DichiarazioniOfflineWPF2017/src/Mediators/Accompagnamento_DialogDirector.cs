using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Views;
using System.Reflection;
namespace DichiarazioniOfflineWPF2017.Mediators
{
  /// <summary>
  /// Edit window for one ICRIC Accompagnamento item.
  /// </summary>
  public class Accompagnamento_DialogDirector : BaseEditDialogDirector<Accompagnamento_ViewModel>
  {
    public Accompagnamento_DialogDirector(ICRIC_Accompagnamento item, DialogState state)
    {
      using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        // The view is built first; only then do the item and dialog state go to the view model.
        // The view reads them on Loaded.
        WinDialog = new Accompagnamento_View(this);

        _vm.Item = item;
        _vm.DataScreenState = state;
      }
    }
  }
}
