using System.Collections.Generic;
using System.Reflection;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Properties;
using DichiarazioniOfflineWPF2017.Validation;

namespace DichiarazioniOfflineWPF2017.ViewModels
{
    /// <summary>
    /// Dialog of the 32-character declaration string. On confirmation the string is validated by
    /// StringaValidator and then decoded into the Item: fiscal code (0-15), pension type (17),
    /// model (18), indemnity (19), AS type (20); the year is the campaign chosen, a reminder when
    /// it is the year before.
    /// </summary>
    public class StringaViewModel : Base.BaseDataScreen<Stringa>, IDialogViewModel
    {
        public StringaViewModel()
        {
            ConfermaCommand = new RelayCommand(OnConferma);
        }

        public override string Titolo
        {
            get { return "NUOVA DICHIARAZIONE"; }
        }

        public int AnnoPrecedente
        {
            get { return Settings.Default.AnnoCampagna - 1; }
        }

        /// <summary>
        /// The years offered: the campaign and, for the reminders, the year before.
        /// </summary>
        public IEnumerable<int> Anni
        {
            get { return new[] { Settings.Default.AnnoCampagna, AnnoPrecedente }; }
        }

        public IEnumerable<BaseLookup> LookupTipoPensione
        {
            get { return LookupBaseGet(MANAGED_LOOKUPS.TipoPensione.ToString()); }
        }

        public IEnumerable<BaseLookup> LookupTipoModello
        {
            get { return LookupBaseGet(MANAGED_LOOKUPS.TipoModello.ToString()); }
        }

        public RelayCommand ConfermaCommand { get; set; }

        private void OnConferma(object obj)
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                if (PerformValidation(null))
                {
                    IsEditComplete = true;
                    OnCloseDialogCommand(null);
                }
            }
        }

        protected override IValidator GetValidator()
        {
            return new StringaValidator(this);
        }

        protected override void ValidationOk()
        {
            string stringa = Item.StringaValue;
            Item.CodiceFiscale = stringa.Substring(0, 16);
            Item.IdTipoPensione = int.Parse(stringa.Substring(17, 1));
            Item.IdTipoModello = int.Parse(stringa.Substring(18, 1));
            Item.IdTipoIndennita = int.Parse(stringa.Substring(19, 1));
            Item.IdTipoAS = int.Parse(stringa.Substring(20, 1));
            Item.IsSollecito = Item.AnnoEmissione == AnnoPrecedente;
        }
    }
}
