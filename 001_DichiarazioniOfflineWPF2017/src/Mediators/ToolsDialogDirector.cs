/*
 * Opens the Tools dialog by creating ToolsView with this director; no record or DialogState is
 * passed.
 */
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Views;
namespace DichiarazioniOfflineWPF2017.Mediators
{
  public class ToolsDialogDirector : BaseEditDialogDirector<ToolsViewModel>
  {
    public ToolsDialogDirector()
    {
      WinDialog = new ToolsView(this);
    }
  }
}
