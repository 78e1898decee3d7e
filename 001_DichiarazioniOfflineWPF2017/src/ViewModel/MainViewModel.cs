/*
 * An empty MvvmLight view model with no state or commands of its own.
 */
using GalaSoft.MvvmLight;
namespace DichiarazioniOfflineWPF2017.ViewModel
{
  public class MainViewModel : ViewModelBase
  {
    public MainViewModel()
    {
    }
  }
}
