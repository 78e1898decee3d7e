/*
 * Sets up the Stringa edit dialog: creates the StringaView for this director, stamps the item with
 * the campaign year from settings and passes it to the view model.
 */
namespace DichiarazioniOfflineWPF2017.Mediators
{
    using System.Reflection;

    using DichiarazioniOfflineWPF2017.Helpers;
    using DichiarazioniOfflineWPF2017.Model;
    using DichiarazioniOfflineWPF2017.ViewModels;
    using DichiarazioniOfflineWPF2017.Views;

    public class StringaDialogDirector : BaseEditDialogDirector<StringaViewModel>
    {
        #region Constructor
        public StringaDialogDirector(Stringa item)
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                this.WinDialog = new StringaView(this);
                // Changes the caller's object in place, overwriting any year it already held.
                item.AnnoEmissione = Properties.Settings.Default.AnnoCampagna;
                this._vm.Item = item;
            }
        }

        #endregion
    }
}
