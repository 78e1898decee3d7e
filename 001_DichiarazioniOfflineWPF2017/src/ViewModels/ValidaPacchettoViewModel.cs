/*
 * View model for a dialog that lists the top-level *.xml package files in a folder, lets the user
 * select some of them, and checks each one with ValidatoreDichiarazioni. PackagePath falls back to
 * the uppercased Importati package directory, and every assignment to it reloads Items from disk.
 * OnCheckPackagesCommand resets three counters, checks each selected file that still exists, and
 * maps the validator's result string to the package's state, outcome and error file. Every command
 * is created in the constructor, and most handlers log any exception and rethrow it.
 */
using DichiarazioniOfflineWPF2017.Base;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Service;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DialogResult = System.Windows.Forms.DialogResult;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using System.Windows;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Validation;
using DichiarazioniOfflineWPF2017.Services;
using System.IO;
using DichiarazioniOfflineWPF2017.Helpers;

namespace DichiarazioniOfflineWPF2017.ViewModels
{
    public class ValidaPacchettoViewModel : BaseDataScreen<Package>, IDialogViewModel
    {
        #region Fields

        /// <summary>
        /// Used in this class only for the two information boxes shown by OnCheckPackagesCommand.
        /// </summary>
        private IDialogService _dialogService = new DialogService();

        /// <summary>
        /// Null or empty makes the PackagePath getter recompute the default folder.
        /// </summary>
        private string _PackagePath;

        /// <summary>
        /// Starts false, so the first OnSelectAll selects every package.
        /// </summary>
        private bool _SelectAll;

        #endregion

        #region Constructor

        public ValidaPacchettoViewModel() : base()
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                // Creates every RelayCommand here, so the command properties are set before the
                // view binds to them.
                this.BindCommands();
            }
        }

        #endregion // Constructor

        #region Public Properties

        private ObservableCollection<PackageToValidate> _Items = new ObservableCollection<PackageToValidate>();
        /// <summary>
        /// The setter swaps the whole collection and raises the change, so bound lists pick up the
        /// collection that LoadPackages builds.
        /// </summary>
        public ObservableCollection<PackageToValidate> Items
        {
            get { return _Items; }
            set
            {
                _Items = value;
                NotifyPropertyChanged("Items");
            }
        }

        public string PackagePath
        {
            get
            {
                // Lazy default. Because of it, assigning null or "" to PackagePath also leads
                // LoadPackages to read the default folder.
                if (string.IsNullOrEmpty(_PackagePath))
                    _PackagePath = FileUtils.FormatPathPacchetti(FileUtils.PacchettiDirectory.Importati).ToUpper();
                return _PackagePath;
            }
            set
            {
                _PackagePath = value;
                // The reload runs before the notification. If GetFiles throws, _PackagePath has
                // already changed, the exception propagates, and no PackagePath change is raised.
                LoadPackages();
                NotifyPropertyChanged("PackagePath");
            }
        }

        private int _CheckedPackages = 0;
        /// <summary>
        /// Counts only files actually passed to the validator in the latest check; selected files
        /// that no longer exist are not counted.
        /// </summary>
        public int CheckedPackages
        {
            get { return _CheckedPackages; }
            set
            {
                _CheckedPackages = value;
                NotifyPropertyChanged("CheckedPackages");
            }

        }

        private int _PackagesWithErrors = 0;
        /// <summary>
        /// Counts results that contain blocking errors, including the mixed blocking and
        /// non-blocking result.
        /// </summary>
        public int PackagesWithErrors
        {
            get { return _PackagesWithErrors; }
            set
            {
                _PackagesWithErrors = value;
                NotifyPropertyChanged("PackagesWithErrors");
            }

        }

        /// <summary>
        /// The setter only swaps the button caption; OnSelectAll applies the flag to the packages.
        /// </summary>
        public bool SelectAll
        {
            get { return _SelectAll; }
            set
            {
                _SelectAll = value;
                if (_SelectAll) TestoSelezionaTutto = "ANNULLA SELEZIONE";
                else TestoSelezionaTutto = "SELEZIONA TUTTO";

                NotifyPropertyChanged("SelectAll");
            }
        }

        private string _TestoSelezionaTutto = "SELEZIONA TUTTO";
        public string TestoSelezionaTutto
        {
            get { return _TestoSelezionaTutto; }
            set
            {
                _TestoSelezionaTutto = value;
                NotifyPropertyChanged("TestoSelezionaTutto");
            }
        }

        public override string Titolo
        {
            get
            {
                return "CONTROLLA PACCHETTI";
            }
        }

        private int _ValidPackages = 0;
        /// <summary>
        /// Counts both VALIDO and ERRORINONBLOCCANTI results.
        /// </summary>
        public int ValidPackages
        {
            get { return _ValidPackages; }
            set
            {
                _ValidPackages = value;
                NotifyPropertyChanged("ValidPackages");
            }


        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Builds a fresh collection on each call, so earlier selections and validation states are
        /// discarded. It is called by the PackagePath setter, OnRefreshCommand and the view's
        /// Window_Loaded.
        /// </summary>
        public void LoadPackages()
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    ObservableCollection<PackageToValidate> items = new ObservableCollection<PackageToValidate>();
                    // Reads through the getter, so the default folder applies. A folder with no
                    // xml files yields an empty list, and a missing folder makes GetFiles throw.
                    string[] files = System.IO.Directory.GetFiles(PackagePath, "*.xml", System.IO.SearchOption.TopDirectoryOnly);

                    foreach (var file in files)
                        items.Add(new PackageToValidate(System.IO.Path.GetFileName(file), PackagePath, false));

                    Items = items;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("LoadPackages", ex);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        #endregion

        #region Commands

        public RelayCommand ChangePathCommand { get; set; }

        public RelayCommand CheckPackagesCommand { get; set; }

        public RelayCommand OpenErrorFileCommand { get; set; }

        public RelayCommand RefreshCommand { get; set; }

        public RelayCommand RestorePathCommand { get; set; }

        public RelayCommand SelectAllCommand { get; set; }

        void BindCommands()
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                RefreshCommand = new RelayCommand(OnRefreshCommand);
                CheckPackagesCommand = new RelayCommand(OnCheckPackagesCommand);
                SelectAllCommand = new RelayCommand(OnSelectAll);
                ChangePathCommand = new RelayCommand(OnChangePathCommand);
                RestorePathCommand = new RelayCommand(OnRestorePathCommand);
                OpenErrorFileCommand = new RelayCommand(OnOpenErrorFileCommand);
            }
        }

        /// <summary>
        /// The browser opens on the current folder. Only OK assigns the new folder, which reloads
        /// Items through the setter; cancelling leaves everything unchanged.
        /// </summary>
        void OnChangePathCommand(object param)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    UiServices.SetBusyState();
                    FolderBrowserDialog dialog = new FolderBrowserDialog();
                    dialog.SelectedPath = PackagePath;
                    if (dialog.ShowDialog() == DialogResult.OK)
                        PackagePath = dialog.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in OnChangePathCommand", ex);
                throw;
            }
        }

        /// <summary>
        /// Validates the selected packages one by one and updates the three counters and each
        /// package's fields.
        /// </summary>
        void OnCheckPackagesCommand(object obj)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (var busyService = new VmEnabledService(this))
                    {
                        // ToList never returns null, so the Count test alone decides between
                        // validating and the "Nessun file selezionato." message.
                        var selectedPackages = this.Items.Where(x => x.IsSelected).ToList();
                        if (selectedPackages != null && selectedPackages.Count() > 0)
                        {
                            // Counters reset only when something is selected. Packages that are
                            // unselected, or whose file is missing, keep their previous state.
                            CheckedPackages = 0;
                            PackagesWithErrors = 0;
                            ValidPackages = 0;

                            // One validator serves the whole run. Its ErroreValidazione and
                            // ResponseFileName are read right after each ValidaSingoloFile, so
                            // they describe the file just checked.
                            var validatore = new ValidazioneDichRespInvCiv2017.ValidatoreDichiarazioni(PackagePath);

                            foreach (PackageToValidate package in selectedPackages)
                            {
                                // Uses the folder stored in the package when it was loaded, not
                                // the current PackagePath.
                                var filepath = package.PackagePath + "\\" + package.PackageName;
                                // A file removed since loading is skipped silently and not
                                // counted.
                                if (File.Exists(filepath))
                                {
                                    string result = validatore.ValidaSingoloFile(filepath);
                                    CheckedPackages++;
                                    // Uppercasing makes the match case-insensitive, e.g. "Valido"
                                    // becomes "VALIDO": ValidPackages goes up by one and State
                                    // becomes VALIDO, while outcome and error file keep their
                                    // earlier values.
                                    switch (result.ToUpper())
                                    {
                                        #region ERRORIBLOCCANTI
                                        case "ERRORIBLOCCANTI":
                                            PackagesWithErrors++;
                                            package.State = ModelEnum.VALIDATION_STATE.ERRORI_BLOCCANTI;
                                            package.PackageOutcome = validatore.ErroreValidazione;
                                            package.PackageErrorFile = validatore.ResponseFileName;
                                            continue;
                                        #endregion

                                        #region ERRORINONBLOCCANTI
                                        case "ERRORINONBLOCCANTI":
                                            ValidPackages++;
                                            package.State = ModelEnum.VALIDATION_STATE.ERRORI_NON_BLOCCANTI;
                                            package.PackageOutcome = validatore.ErroreValidazione;
                                            package.PackageErrorFile = validatore.ResponseFileName;
                                            continue;
                                        #endregion

                                        #region ERRORIBLOCCANTIENONBLOCCANTI
                                        // The mixed case is treated exactly like a blocking
                                        // result.
                                        case "ERRORIBLOCCANTIENONBLOCCANTI":
                                            PackagesWithErrors++;
                                            package.State = ModelEnum.VALIDATION_STATE.ERRORI_BLOCCANTI;
                                            package.PackageOutcome = validatore.ErroreValidazione;
                                            package.PackageErrorFile = validatore.ResponseFileName;
                                            continue;
                                        #endregion

                                        #region VALIDO
                                        case "VALIDO":
                                            ValidPackages++;
                                            package.State = ModelEnum.VALIDATION_STATE.VALIDO;
                                            continue;
                                        #endregion

                                        // An unrecognised result is counted in CheckedPackages
                                        // only. For example, 3 checked with 1 blocking, 1 valid
                                        // and 1 unknown gives 3 against 1 + 1.
                                        default:
                                            continue;
                                    }
                                }
                            }

                            // Zero here means every selected file was missing on disk.
                            if (CheckedPackages == 0)
                                _dialogService.ShowMessageBox("Nessun pacchetto da controllare.", "VERIFICA PACCHETTI", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        }
                        else
                            _dialogService.ShowMessageBox("Nessun file selezionato.", "VERIFICA PACCHETTI", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.LogError("Si è verificato un errore nel metodo OnCheckPackagesCommand", ex);
                throw;
            }
        }

        /// <summary>
        /// Expects the bound PackageToValidate as the parameter and starts a process on its
        /// PackageErrorFile path. Unlike the other handlers, it has no catch block.
        /// </summary>
        void OnOpenErrorFileCommand(object param)
        {
            using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                System.Diagnostics.Process.Start(((PackageToValidate)param).PackageErrorFile);
            }
        }

        /// <summary>
        /// Reloads the list inside a VmEnabledService scope, which is disposed even when
        /// LoadPackages throws.
        /// </summary>
        void OnRefreshCommand(object obj)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    using (var busyService = new VmEnabledService(this))
                    {
                        LoadPackages();
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.LogError("Si è verificato un errore nel metodo OnConferma", ex);
                throw;
            }
        }

        /// <summary>
        /// Puts back the same default the getter computes; assigning it reloads Items.
        /// </summary>
        void OnRestorePathCommand(object param)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    UiServices.SetBusyState();
                    PackagePath = FileUtils.FormatPathPacchetti(FileUtils.PacchettiDirectory.Importati).ToUpper();
                }


            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in OnRestorePathCommand", ex);
                throw;
            }
        }

        /// <summary>
        /// Toggles one flag for the whole list, ignoring any individual selections. For example,
        /// false becomes true, every package gets IsSelected true, and the caption becomes "ANNULLA
        /// SELEZIONE".
        /// </summary>
        void OnSelectAll(object param)
        {
            try
            {
                using (TraceMonitor t = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    UiServices.SetBusyState();
                    // Loops over a list copy of the items.
                    List<PackageToValidate> items = this.Items.ToList();
                    SelectAll = !SelectAll;
                    foreach (var package in items)
                        package.IsSelected = SelectAll;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in OnSelectAll", ex);
                throw;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Connects ValidaPacchettoValidator to the base screen's validation flow.
        /// </summary>
        protected override IValidator GetValidator()
        {
            //Collega il validatore
            return new ValidaPacchettoValidator(this);
        }

        /// <summary>
        /// Does nothing when validation passes.
        /// </summary>
        protected override void ValidationOk()
        {
        }

        #endregion
    }
}
