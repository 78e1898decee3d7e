/*
 * Shows packages and unlocks them. The caller fills Items. Setting SelectedPackage reloads
 * Dichiarazioni through LoadDichiarazioni, which queries DichiarazioniBL by IdPackage. The unlock
 * command asks for confirmation and then calls DichiarazioniBL.UnlockPackage. Only after that
 * succeeds does it remove the package from Items, clear the selection if needed and call
 * MoveFiles, which moves the package files from the Creati folder to the Sbloccati folder.
 * IsEditComplete is set only after a successful unlock, so the dialog result tells the caller
 * whether anything changed.
 */
using DichiarazioniOfflineWPF2017.Base;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Service;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace DichiarazioniOfflineWPF2017.ViewModels
{
    /// <summary>
    /// Lists the packages created, shows the declarations of the selected one and unlocks a
    /// package: the package row is deleted, its declarations can be packed again, and its files
    /// are moved from Creati to Sbloccati.
    /// </summary>
    public class SbloccaPacchettoViewModel : BaseDataScreen<Package>, IDialogViewModel
    {
        #region Fields

        /// <summary>
        /// Starts as an empty collection, and the setter replaces null with a new one, so the grid
        /// binding and Items.Remove in the command never meet a null list.
        /// </summary>
        private ObservableCollection<object> _Items = new ObservableCollection<object>();

        /// <summary>
        /// Typed as object because it is bound to the grid's selection, so it may hold null or a
        /// non-Package value; every reader checks it with "is" or "as".
        /// </summary>
        private object _SelectedPackage;

        private ObservableCollection<object> _Dichiarazioni = new ObservableCollection<object>();

        #endregion

        #region Constructor

        public SbloccaPacchettoViewModel() : base()
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                // Runs in the constructor so SbloccaPacchettoCommand exists before the view binds
                // to it.
                this.BindCommands();
            }
        }

        #endregion // Constructor

        #region Public Properties

        public override string Titolo
        {
            get
            {
                return "SBLOCCA PACCHETTO";
            }
        }

        /// <summary>
        /// The packages (Package) handed over by the director; a null list is shown empty.
        /// </summary>
        public ObservableCollection<object> Items
        {
            get { return _Items; }
            set
            {
                _Items = value ?? new ObservableCollection<object>();
                NotifyPropertyChanged("Items");
                // A new list invalidates the old selection; going through the property setter also
                // empties Dichiarazioni.
                SelectedPackage = null;
            }
        }

        /// <summary>
        /// The package selected in the grid: selecting it loads its declarations.
        /// </summary>
        public object SelectedPackage
        {
            get { return _SelectedPackage; }
            set
            {
                _SelectedPackage = value;
                NotifyPropertyChanged("SelectedPackage");
                // IsPackageSelected is computed from the field, so its change has to be announced
                // here by hand.
                NotifyPropertyChanged("IsPackageSelected");
                LoadDichiarazioni();
            }
        }

        public bool IsPackageSelected
        {
            // False both for null and for any selected object that is not a Package.
            get { return _SelectedPackage is Package; }
        }

        /// <summary>
        /// The declarations of the selected package (RicercaDichiarazioneResult rows).
        /// </summary>
        public ObservableCollection<object> Dichiarazioni
        {
            get { return _Dichiarazioni; }
            set
            {
                // LoadDichiarazioni passes null to clear the grid, and it becomes an empty
                // collection here.
                _Dichiarazioni = value ?? new ObservableCollection<object>();
                NotifyPropertyChanged("Dichiarazioni");
            }
        }

        #endregion

        #region Public Methods

        public void LoadDichiarazioni()
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    Package package = _SelectedPackage as Package;
                    if (package == null)
                        Dichiarazioni = null;
                    else
                        Dichiarazioni = DichiarazioniBL.DichiarazioniPackageGet(package.IdPackage);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so it reaches whoever set SelectedPackage.
                Logger.LogError("LoadDichiarazioni", ex);
                throw;
            }
        }

        /// <summary>
        /// FileName is the package name without extension. Up to four files share it: .xml, .zip,
        /// .M5C and .M6C. Each one is moved only if it exists in Creati, so missing ones are
        /// skipped. For example, "P1" moves Creati\P1.xml to Sbloccati\P1.xml. If one move throws,
        /// the files already moved stay in Sbloccati and the rest stay in Creati.
        /// </summary>
        private void MoveFiles(string FileName)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    // The folder and name are joined with a literal backslash, so
                    // FormatPathPacchetti is expected to return a folder path without a trailing
                    // separator.
                    string packageToCheck = string.Format("{0}\\{1}", FileUtils.FormatPathPacchetti(FileUtils.PacchettiDirectory.Creati), FileName);
                    string unlockedPackage = string.Format("{0}.xml", packageToCheck);
                    string unlockedAttachment = string.Format("{0}.zip", packageToCheck);
                    string lockedAttachmentM5C = string.Format("{0}.M5C", packageToCheck);
                    string lockedAttachmentM6C = string.Format("{0}.M6C", packageToCheck);

                    if (File.Exists(unlockedPackage))
                    {
                        string dest = string.Format("{0}\\{1}.xml", FileUtils.FormatPathPacchetti(FileUtils.PacchettiDirectory.Sbloccati), FileName);
                        File.Move(unlockedPackage, dest);
                    }

                    if (File.Exists(unlockedAttachment))
                    {
                        string dest = string.Format("{0}\\{1}.zip", FileUtils.FormatPathPacchetti(FileUtils.PacchettiDirectory.Sbloccati), FileName);
                        File.Move(unlockedAttachment, dest);
                    }

                    if (File.Exists(lockedAttachmentM5C))
                    {
                        string dest = string.Format("{0}\\{1}.M5C", FileUtils.FormatPathPacchetti(FileUtils.PacchettiDirectory.Sbloccati), FileName);
                        File.Move(lockedAttachmentM5C, dest);
                    }

                    if (File.Exists(lockedAttachmentM6C))
                    {
                        string dest = string.Format("{0}\\{1}.M6C", FileUtils.FormatPathPacchetti(FileUtils.PacchettiDirectory.Sbloccati), FileName);
                        File.Move(lockedAttachmentM6C, dest);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown so OnSbloccaPacchettoCommand can tell the
                // operator that the files were not moved.
                Logger.LogError("MoveUnlockedFiles", ex);
                throw;
            }
        }

        #endregion

        #region Commands

        public RelayCommand SbloccaPacchettoCommand { get; set; }


        void BindCommands()
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                // The view may pass the grid row as the command parameter, and
                // OnSbloccaPacchettoCommand gives that row precedence over the selection.
                SbloccaPacchettoCommand = new RelayCommand(OnSbloccaPacchettoCommand);
            }
        }

        /// <summary>
        /// Unlocks the package passed as parameter (the grid row) or, without one, the selected
        /// package, after the operator confirms. The database is unlocked first; the files are
        /// then moved, and a failed move is reported without undoing the unlock.
        /// </summary>
        void OnSbloccaPacchettoCommand(object param)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    Package package = (param as Package) ?? (SelectedPackage as Package);
                    if (package == null)
                    {
                        DialogService.ShowMessageBox("Nessun pacchetto selezionato.", "SBLOCCA PACCHETTO", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    string testo = string.Format("Sbloccare il pacchetto {0} del {1:dd/MM/yyyy HH:mm}?\nLe sue dichiarazioni potranno essere inserite in un nuovo pacchetto e i file del pacchetto saranno spostati nella cartella dei pacchetti sbloccati.", package.NomeFile, package.DataCreazione);
                    // Any answer other than Yes, including closing the box, cancels the command
                    // with nothing changed.
                    if (DialogService.ShowMessageBox(testo, "SBLOCCA PACCHETTO", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;

                    UiServices.SetBusyState();
                    // On a false result, Items, the selection, the files and IsEditComplete are
                    // all left as they were.
                    if (!DichiarazioniBL.UnlockPackage(package.IdPackage))
                    {
                        DialogService.ShowMessageBox("Non è stato possibile sbloccare il pacchetto.", "SBLOCCA PACCHETTO", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Something changed: the dialog now closes with a true result.
                    IsEditComplete = true;
                    // The package is removed from the list shown here without reloading it from
                    // the database.
                    Items.Remove(package);
                    // The selection is cleared only when the unlocked package is the selected
                    // instance. Unlocking another row through the parameter keeps the current
                    // selection and its declarations.
                    if (ReferenceEquals(SelectedPackage, package))
                        SelectedPackage = null;

                    bool fileSpostati = true;
                    // A package without a file name has no files to move, and this counts as
                    // success.
                    if (!string.IsNullOrEmpty(package.NomeFile))
                    {
                        try
                        {
                            // Its exception is caught here rather than propagating, so the unlock
                            // that has already been saved is reported as a warning, not as a
                            // failure.
                            MoveFiles(package.NomeFile);
                        }
                        catch (Exception)
                        {
                            // MoveFiles has already logged the error.
                            fileSpostati = false;
                        }
                    }

                    if (fileSpostati)
                        DialogService.ShowMessageBox("Sblocco del pacchetto eseguito correttamente.", "SBLOCCA PACCHETTO", MessageBoxButton.OK, MessageBoxImage.Information);
                    else
                        DialogService.ShowMessageBox(string.Format("Il pacchetto è stato sbloccato, ma non è stato possibile spostare i suoi file da {0} a {1}.", FileUtils.FormatPathPacchetti(FileUtils.PacchettiDirectory.Creati), FileUtils.FormatPathPacchetti(FileUtils.PacchettiDirectory.Sbloccati)), "SBLOCCA PACCHETTO", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                // Exceptions outside the file move, for example from UnlockPackage or
                // LoadDichiarazioni, are logged and rethrown to the caller.
                Logger.LogError("Errore in OnSbloccaPacchettoCommand", ex);
                throw;
            }
        }


        #endregion

        #region Overrides

        /// <summary>
        /// There is nothing to apply after validation: this dialog edits no fields and acts only
        /// through the unlock command.
        /// </summary>
        protected override void ValidationOk()
        {
        }

        #endregion
    }
}
