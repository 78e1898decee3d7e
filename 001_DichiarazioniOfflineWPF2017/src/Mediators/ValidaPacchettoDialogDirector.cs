/*
 * Wires the package-check dialog. The director creates the ValidaPacchettoView window with itself
 * as mediator, then gives the same package collection to _vm.Items.
 */
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.ViewModels;
using System.Collections.ObjectModel;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Views;

namespace DichiarazioniOfflineWPF2017.Mediators
{
    public class ValidaPacchettoDialogDirector : BaseEditDialogDirector<ValidaPacchettoViewModel>
    {
        public ValidaPacchettoDialogDirector(ObservableCollection<PackageToValidate> items)
            : base()
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                // The window only keeps the mediator; it ignores the items argument.
                WinDialog = new ValidaPacchettoView(this, items);
                // On Window_Loaded, LoadPackages replaces this collection with one read from
                // PackagePath.
                _vm.Items = items;
            }
        }
    }
}
