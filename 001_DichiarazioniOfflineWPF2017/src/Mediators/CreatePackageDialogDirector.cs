using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Views;
using System.Reflection;
namespace DichiarazioniOfflineWPF2017.Mediators
{
  /// <summary>
  /// Window that creates a transmission package from the declarations not yet packed.
  /// </summary>
  public class CreatePackageDialogDirector : BaseEditDialogDirector<CreatePackageViewModel>
  {
    public CreatePackageDialogDirector()
      : base()
    {
      using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        // The view model comes from the base director, which has already built it (and loaded
        // the declarations of the campaign year): the view reads it in its constructor.
        WinDialog = new CreatePackageView(this);
      }
    }
  }
}
