using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Views;
using System.Reflection;
namespace DichiarazioniOfflineWPF2017.Mediators
{
  /// <summary>
  /// Print preview of one declaration (ICLAV, ACC_AS_PS, ICRIC Accompagnamento or Frequenza).
  /// </summary>
  public class ReportDichiarazioneDialogDirector : BaseEditDialogDirector<ReportViewModel>
  {
    public ReportDichiarazioneDialogDirector(REPORT_DEF report, BaseDichiarazione item)
    {
      using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        // ReportView takes no director: it builds its own ReportViewModel, adjusts the data and
        // renders the report in its constructor. The director's view model is only the window's
        // DataContext.
        WinDialog = new ReportView(report, item);

        _vm.Item = item;
      }
    }
  }
}
