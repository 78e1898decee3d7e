/*
 * Code-behind for a control that lists RicoveroACCASPS records and lets the user delete the
 * selected one. Items, IsImportoRettaVisibile and IsPeriodoALVisibile raise NotifyPropertyChanged
 * on each set, so bindings refresh. Both visibility flags start true.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows;
using Common;
using System.Collections.ObjectModel;
using DichiarazioniOfflineWPF2017.Model;
using CommonUtils;
using DichiarazioniOfflineWPF2017.Helpers;

namespace DichiarazioniOfflineWPF2017.Controls
{
  public partial class RicoveriASPSCtl : BaseCtl
  {
    private ObservableCollection<RicoveroACCASPS> _items;
    private bool _IsImportoRettaVisibile = true;
    private bool _IsPeriodoALVisibile = true;

    public RicoveriASPSCtl()
    {
      InitializeComponent();
    }

    public bool IsImportoRettaVisibile 
    {
      get 
      {
        return _IsImportoRettaVisibile; 
      }
      set 
      {
        _IsImportoRettaVisibile = value;
        NotifyPropertyChanged("IsImportoRettaVisibile");
      }
    }

    public bool IsPeriodoALVisibile 
    {
      get
      {
        return _IsPeriodoALVisibile;
      }
      set
      {
        _IsPeriodoALVisibile = value;
        NotifyPropertyChanged("IsPeriodoALVisibile");
      }
    }

    public ObservableCollection<RicoveroACCASPS> Items
    {
      get
      {
        return _items;
      }
      set
      {
        // Assigning the same collection reference again returns early and raises no change
        // notification.
        if (value == _items)
        {
          return;
        }
        _items = value;
        NotifyPropertyChanged("Items");
      }
    }

    private void btnDelete_Click(object sender, RoutedEventArgs e)
    {
      // A SelectedIndex of -1 means no row is selected, so nothing is removed.
      if (dgRicoveriASPS.SelectedIndex >= 0)
      {
        // If the selected item is not a RicoveroACCASPS, the cast gives null and Remove finds
        // nothing to remove.
        RicoveroACCASPS rec = dgRicoveriASPS.SelectedItem as RicoveroACCASPS;
        Items.Remove(rec);
      }
    }
  }
}
