/*
 * Passes declaration requests through to one DAL held in a static field, so every instance of the
 * class shares it. ApriDatabase builds that DAL and the lookup DAL together and runs the upgrade,
 * and Dal opens them on first use if start-up has not. Most methods forward unchanged. The
 * supplier save chooses between insert and update, the search turns a null fiscal code into an
 * empty one, and CleanupDefaultFields walks a declaration by reflection to normalize its texts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using DichiarazioniOfflineWPF2017.DAL;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.BL
{
    /// <summary>
    /// Business layer of the declarations over the DAL: one DAL per process, on the database of
    /// the app's config, opened (created when missing and upgraded) at start by ApriDatabase.
    /// </summary>
    public class DichiarazioniBL
    {
        /// <summary>
        /// Static, so each new DichiarazioniBL (every BaseDataScreen makes one) reuses the DAL
        /// built by ApriDatabase instead of opening its own.
        /// </summary>
        private static DichiarazioniSqlDAL<DichiarazioniBL> dal;

        private static IDichiarazioneDAL Dal
        {
            get
            {
                // Lazy open: a request made before start-up has run still finds a DAL, because the
                // database is opened here.
                if (dal == null) ApriDatabase();
                return dal;
            }
        }

        public static void ApriDatabase()
        {
            // Both DALs are replaced on every call, so calling ApriDatabase again drops the
            // previous instances and runs DbUpgrade once more.
            dal = new DichiarazioniSqlDAL<DichiarazioniBL>();
            // The lookup DAL is assigned here as well, which is why LookupBL opens the database
            // through this class.
            LookupBL.dal = new LookupSqlDAL<DichiarazioniBL>();
            dal.DbUpgrade();
        }

        public bool AcquisitoreExist() { return Dal.AcquisitoreExist(); }
        public Acquisitore AcquisitoreGet() { return Dal.AcquisitoreGet(); }
        public bool AcquisitoreSave(Acquisitore item) { return Dal.AcquisitoreInsert(item); }

        public bool AnagraficaFornitoreExist() { return Dal.AnagraficaFornitoreExist(); }
        public AnagraficaFornitore AnagraficaFornitoreGet() { return Dal.AnagraficaFornitoreGet(); }

        /// <summary>
        /// A new supplier is inserted, the stored one updated.
        /// </summary>
        public bool AnagraficaFornitoreSave(AnagraficaFornitore item)
        {
            return item.IsNew ? Dal.AnagraficaFornitoreInsert(item) : Dal.AnagraficaFornitoreUpdate(item);
        }

        public int CountDichiarazioni() { return Dal.CountDichiarazioni(); }
        public ObservableCollection<Package> PackagesGet() { return Dal.PackagesGet(); }
        public ObservableCollection<object> DichiarazioniPackageGet(int IdPackage) { return Dal.DichiarazioniPackageGet(IdPackage); }
        public bool UnlockPackage(int IdPackage) { return Dal.UnlockPackage(IdPackage); }
        public bool DeleteDichiarazione(BaseDichiarazione dichiarazione) { return Dal.DeleteDichiarazione(dichiarazione); }
        public bool ICLAVInsert(ICLAV item) { return Dal.ICLAVInsert(item); }
        public bool ICRIC_AccompagnamentoInsert(ICRIC_Accompagnamento item) { return Dal.ICRIC_AccompagnamentoInsert(item); }
        public bool ICRIC_FrequenzaInsert(ICRIC_Frequenza item) { return Dal.ICRIC_FrequenzaInsert(item); }
        public bool ACC_AS_PS_Insert(ACC_AS_PS item) { return Dal.ACC_AS_PS_Insert(item); }
        public ICRIC_Accompagnamento ICRIC_AccompagnamentoGet(int id, int anno) { return Dal.ICRIC_AccompagnamentoGet(id, anno); }
        public ICRIC_Frequenza ICRIC_FrequenzaGet(int id, int anno) { return Dal.ICRIC_FrequenzaGet(id, anno); }
        public ICLAV ICLAV_Get(int id, int anno) { return Dal.ICLAV_Get(id, anno); }
        public ACC_AS_PS ACC_AS_PS_Get(int id, int anno) { return Dal.ACC_AS_PS_Get(id, anno); }

        /// <summary>
        /// A null fiscal code means no filter, as an empty one does for the DAL.
        /// </summary>
        public ObservableCollection<RicercaDichiarazioneResult> DichiarazioneRicerca(int? IdTipoModello, string CodiceFiscale, int? AnnoEmissione)
        {
            return Dal.DichiarazioneRicerca(IdTipoModello, CodiceFiscale ?? string.Empty, AnnoEmissione);
        }

        public bool UpdateDichFlagAnnullamento(int IdDichiarazione, bool annullamento) { return Dal.UpdateDichFlagAnnullamento(IdDichiarazione, annullamento); }
        public bool SbloccaDichiarazione(int IdDichiarazione) { return Dal.SbloccaDichiarazione(IdDichiarazione); }
        public IEnumerable<RicercaDichiarazioneResult> LoadDichToPack(int anno) { return Dal.LoadDichToPack(anno); }
        public bool UpdateDichAfterPackage(Package package) { return Dal.UpdateDichAfterPackage(package); }
        public bool ExistingStringa(string stringa) { return Dal.ExistingStringa(stringa); }

        /// <summary>
        /// Before serialization: every text of the declaration is trimmed, and an empty text or the
        /// "#" placeholder becomes null, so no empty element reaches the package.
        /// </summary>
        public void CleanupDefaultFields(BaseDichiarazione dich)
        {
            Pulisci(dich);
        }

        /// <summary>
        /// Recursive walk over public properties. Strings are normalized in place, each element of
        /// a collection is visited, and nested BaseModel values are visited in turn. Any other
        /// property type is left as it is.
        /// </summary>
        private static void Pulisci(object oggetto)
        {
            if (oggetto == null) return;
            foreach (PropertyInfo proprieta in oggetto.GetType().GetProperties())
            {
                // Only readable, writable, non-indexed properties are touched. GetValue without
                // index arguments throws on an indexer, and a cleaned string must be written back.
                if (!proprieta.CanRead || !proprieta.CanWrite || proprieta.GetIndexParameters().Length > 0) continue;
                object valore = proprieta.GetValue(oggetto);
                // The string test must come before the IEnumerable one, because a string is itself
                // an IEnumerable of chars. A null value matches no branch and stays null.
                if (valore is string testo)
                {
                    testo = testo.Trim();
                    // For example "  ABC " becomes "ABC", while "   " and " # " both become null.
                    proprieta.SetValue(oggetto, testo.Length == 0 || testo == "#" ? null : testo);
                }
                else if (valore is IEnumerable elenco)
                {
                    // Each element is visited as an object, so strings held directly in a list are
                    // not changed: a string's only properties are the read-only Length and the
                    // Chars indexer.
                    foreach (object elemento in elenco) Pulisci(elemento);
                }
                else if (valore is BaseModel)
                {
                    Pulisci(valore);
                }
            }
        }
    }
}
