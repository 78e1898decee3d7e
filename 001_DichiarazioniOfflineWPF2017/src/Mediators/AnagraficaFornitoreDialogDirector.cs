/*
 * Opens one AnagraficaFornitore in a modal edit dialog: the base director has already created the
 * view model, and this constructor builds the view and then passes the item on.
 */
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Views;
using System.Reflection;
namespace DichiarazioniOfflineWPF2017.Mediators
{
  /// <summary>
  /// Dialog of the supplier (anagrafica fornitore).
  /// </summary>
  public class AnagraficaFornitoreDialogDirector : BaseEditDialogDirector<AnagraficaFornitoreViewModel>
  {
    public AnagraficaFornitoreDialogDirector(AnagraficaFornitore item)
    {
      using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        WinDialog = new AnagraficaFornitoreView(this);

        // The item only has to be in place before ShowDialog binds the view model.
        _vm.Item = item;
      }
    }
  }
}
