/*
 * Declares the data-access operations the application needs for declarations, the acquirer, the
 * supplier record and packages. Lists come back as ObservableCollection, which WPF bindings follow
 * when items are added or removed. Most writes report their outcome as a bool.
 */
using System.Collections.ObjectModel;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.DAL
{
    /// <summary>
    /// Accesso ai dati delle dichiarazioni, dell'acquisitore, del fornitore e dei pacchetti.
    /// </summary>
    public interface IDichiarazioneDAL
    {
        /// <summary>
        /// The acquirer and the supplier each have an Exist check and a Get; the supplier can also
        /// be updated, while the acquirer can only be inserted.
        /// </summary>
        bool AcquisitoreExist();
        Acquisitore AcquisitoreGet();
        bool AcquisitoreInsert(Acquisitore item);
        bool AnagraficaFornitoreExist();
        AnagraficaFornitore AnagraficaFornitoreGet();
        bool AnagraficaFornitoreInsert(AnagraficaFornitore item);
        bool AnagraficaFornitoreUpdate(AnagraficaFornitore item);
        int CountDichiarazioni();
        void DbUpgrade();
        ObservableCollection<RicercaDichiarazioneResult> DichiarazioneRicerca(int? IdTipoModello, string CodiceFiscale, int? AnnoEmissione);
        ObservableCollection<object> DichiarazioniPackageGet(int IdPackage);
        bool ExistingStringa(string stringa);
        ObservableCollection<RicercaDichiarazioneResult> LoadDichToPack(int Anno);
        ObservableCollection<Package> PackagesGet();
        bool UnlockPackage(int IdPackage);
        bool UpdateDichAfterPackage(Package package);
        bool UpdateDichFlagAnnullamento(int IdDichiarazione, bool annullamento);
        /// <summary>
        /// Each of the four declaration models (ACC_AS_PS, ICLAV, ICRIC_Accompagnamento,
        /// ICRIC_Frequenza) has a Get taking the declaration Id and the current year, and an Insert
        /// returning bool.
        /// </summary>
        ACC_AS_PS ACC_AS_PS_Get(int IdDichiarazione, int AnnoCorrente);
        bool ACC_AS_PS_Insert(ACC_AS_PS item);
        /// <summary>
        /// Takes the BaseDichiarazione, so any of the four models can be passed.
        /// </summary>
        bool DeleteDichiarazione(BaseDichiarazione Dichiarazione);
        ICLAV ICLAV_Get(int IdDichiarazione, int AnnoCorrente);
        bool ICLAVInsert(ICLAV item);
        ICRIC_Accompagnamento ICRIC_AccompagnamentoGet(int IdDichiarazione, int AnnoCorrente);
        bool ICRIC_AccompagnamentoInsert(ICRIC_Accompagnamento item);
        ICRIC_Frequenza ICRIC_FrequenzaGet(int IdDichiarazione, int AnnoCorrente);
        bool ICRIC_FrequenzaInsert(ICRIC_Frequenza item);
        bool SbloccaDichiarazione(int IdDichiarazione);
    }
}
