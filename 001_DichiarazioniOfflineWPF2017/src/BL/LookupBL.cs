/*
 * Reads lookup tables by name through the lookup DAL that DichiarazioniBL.ApriDatabase stores in
 * the static field, and finds single items in them by Id or by Codice.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DichiarazioniOfflineWPF2017.DAL;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.BL
{
    /// <summary>
    /// Lookup tables (Id, Codice, Descrizione) by name.
    /// </summary>
    public class LookupBL
    {
        internal static LookupSqlDAL<DichiarazioniBL> dal;

        public ObservableCollection<BaseLookup> BaseLookupGet(string lookupName)
        {
            if (dal == null) DichiarazioniBL.ApriDatabase();
            return dal.BaseLookupGet(lookupName);
        }

        public BaseLookup BaseLookupItemGetById(string lookupName, int id)
        {
            // Each single-item search reads the whole table again. No match, or a null table,
            // gives null, and with duplicates the first item wins.
            return BaseLookupGet(lookupName)?.FirstOrDefault(x => x.Id == id);
        }

        public BaseLookup BaseLookupItemGetByCodice(string lookupName, string codice)
        {
            // Codice is compared with ==, so the match is exact and case-sensitive.
            return BaseLookupGet(lookupName)?.FirstOrDefault(x => x.Codice == codice);
        }
    }
}
