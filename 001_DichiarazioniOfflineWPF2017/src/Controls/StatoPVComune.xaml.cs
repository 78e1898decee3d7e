using System.Collections.Generic;
using DichiarazioniOfflineWPF2017.BL;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// A place without street: country (Stati lookup, shown with FlagStatoVisibile together with
    /// the foreign city), province and comune. Named like the model class, so the model is
    /// written Model.StatoPVComune here.
    /// </summary>
    public partial class StatoPVComune : BaseCtl
    {
        private Model.StatoPVComune _item;
        private bool _FlagStatoVisibile = true;

        public StatoPVComune()
        {
            InitializeComponent();
        }

        public Model.StatoPVComune Item
        {
            get { return _item; }
            set
            {
                _item = value;
                pnlStatoPVComune.DataContext = value;
                NotifyPropertyChanged("Item");
            }
        }

        public bool FlagStatoVisibile
        {
            get { return _FlagStatoVisibile; }
            set
            {
                _FlagStatoVisibile = value;
                NotifyPropertyChanged("FlagStatoVisibile");
            }
        }

        public IEnumerable<BaseLookup> Stati
        {
            get { return new LookupBL().BaseLookupGet("Stati"); }
        }
    }
}
