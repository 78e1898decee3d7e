/*
 * Opens the edit dialog for an ACC_AS_PS record. It builds ACC_AS_PS_View with this director, then
 * passes the record and the DialogState to the view model held by the base class.
 */
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Views;
using System.Reflection;
namespace DichiarazioniOfflineWPF2017.Mediators
{
  public class ACC_AS_PS_DialogDirector : BaseEditDialogDirector<ACC_AS_PS_ViewModel>
  {
    public ACC_AS_PS_DialogDirector(ACC_AS_PS item, DialogState state)
    {
      // The TraceMonitor receives the current method and is disposed when the block ends, even on
      // an exception.
      using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        WinDialog = new ACC_AS_PS_View(this);

        _vm.Item = item;
        _vm.DataScreenState = state;
      }
    }
  }
}
