/*
 * Opens one Acquisitore in a modal edit dialog: the base director has already created the view
 * model, and this constructor builds the view before handing over the item.
 */
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Views;
using System.Reflection;
namespace DichiarazioniOfflineWPF2017.Mediators
{
  /// <summary>
  /// Dialog of the operator (acquisitore).
  /// </summary>
  public class AcquisitoreDialogDirector : BaseEditDialogDirector<AcquisitoreViewModel>
  {
    public AcquisitoreDialogDirector(Acquisitore item)
    {
      using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        WinDialog = new AcquisitoreView(this);

        // The item only has to be in place before ShowDialog, which sets the DataContext.
        _vm.Item = item;
      }
    }
  }
}
