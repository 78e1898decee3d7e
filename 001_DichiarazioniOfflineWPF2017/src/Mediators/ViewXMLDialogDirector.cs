using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.ViewModels;
using DichiarazioniOfflineWPF2017.Views;
using System.Reflection;
namespace DichiarazioniOfflineWPF2017.Mediators
{
  /// <summary>
  /// Window showing the XML of a package: as serialized and as transformed by the XSLT.
  /// </summary>
  public class ViewXMLDialogDirector : BaseEditDialogDirector<ViewXMLViewModel>
  {
    public ViewXMLDialogDirector(string xml, string xmlTransformed)
    {
      using (new TraceMonitor(MethodInfo.GetCurrentMethod()))
      {
        WinDialog = new ViewXMLView(this);

        _vm.XmlSerializzato = xml;
        _vm.XmlTrasformato = xmlTransformed;
      }
    }
  }
}
