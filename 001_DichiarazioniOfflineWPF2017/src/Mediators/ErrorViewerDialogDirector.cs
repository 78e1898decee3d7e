/*
 * Shows validation errors in a modal window. The base director has already created the view model,
 * and this constructor builds the view and then passes the errors to the view model before the
 * window is shown.
 */
using System.Collections.Generic;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Validation;
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Views;
using System.Reflection;
namespace DichiarazioniOfflineWPF2017.Mediators
{
  /// <summary>
  /// Window listing validation errors grouped by field.
  /// </summary>
  public class ErrorViewerDialogDirector : BaseEditDialogDirector<ErrorViewerViewModel>
  {
    public ErrorViewerDialogDirector(IEnumerable<ValidationError> errors)
    {
      using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        WinDialog = new ErrorViewerView(this);

        _vm.Errors = errors;
      }
    }
  }
}
