/*
 * A WPF view model for building a declaration package for a campaign year. It loads the
 * declarations available for that year, lets the user filter them by surname initial, and lets the
 * user select them. Changing Anno reloads the list and decides whether the campaign is a reminder
 * one. The create command runs in a fixed order: check the selection count, build a Package, fill
 * it with full records, clean default fields, serialize to XML, transform it with the year's XSLT,
 * then validate it against the XSD. A valid or warning-only result is then written to package
 * files. Otherwise the XML is shown in a dialog. Selection lives in each item's IsSelected flag,
 * and list changes are announced with a "REFRESHRESULT" messenger notification.
 */
using DichiarazioniOfflineWPF2017.BL;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Service;
using DichiarazioniOfflineWPF2017.Validation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Windows;
using DichiarazioniOfflineWPF2017.Base;
using System.Diagnostics;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Services;
using GalaSoft.MvvmLight.Messaging;
using ValidazioneDichRespInvCiv2017;

namespace DichiarazioniOfflineWPF2017.ViewModels
{
    /// <summary>
    /// Item, inherited from BaseDataScreen, is used here only to carry the campaign year in
    /// AnnoEmissione, which WritePackFile later reads to choose the file extension.
    /// </summary>
    public class CreatePackageViewModel : BaseDataScreen<RicercaDichiarazioneResult>, INotifyPropertyChanged, IDialogViewModel
    {
        #region Membri

        private int _Anno;
        private bool _IsSollecito;
        private bool _SelectAll;
        /// <summary>
        /// Typed as object, but SelectedDichiarazioni and OnSelectAllDich cast every element to
        /// RicercaDichiarazioneResult in their foreach loops, so any other element type would throw
        /// InvalidCastException there.
        /// </summary>
        ObservableCollection<object> _DichiarazioniResult = new ObservableCollection<object>();
        /// <summary>
        /// Button label for the select-all toggle, switched by the SelectAll setter between this
        /// text and "ANNULLA SELEZIONE".
        /// </summary>
        string _TestoSelezionaTutto = "SELEZIONA TUTTO";

        #endregion
        #region RelayCommands
        RelayCommand _CreatePackageCommand;
        RelayCommand _FilterLetterCommand;
        RelayCommand _SelectAllDichCommand;

        #endregion

        #region Costruttore
        /// <summary>
        /// Item must exist before Anno is assigned, because the Anno setter writes
        /// Item.AnnoEmissione; assigning Anno also performs the first load, so a loading exception
        /// makes construction fail.
        /// </summary>
        public CreatePackageViewModel()
            : base()
        {
            using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                this.BindCommands();
                Item = new RicercaDichiarazioneResult();
                Anno = Properties.Settings.Default.AnnoCampagna;
            }
        }
        #endregion

        #region Proprietà

        /// <summary>
        /// Every assignment, even of the same value, reloads the list from DichiarazioniBL.
        /// AnnoEmissione is updated before the load, and the change is notified only after it.
        /// </summary>
        public int Anno
        {
            get { return _Anno; }
            set
            {
                _Anno = value;
                Item.AnnoEmissione = _Anno;
                LoadDichiarazioniToPack();
                this.NotifyPropertyChanged("Anno");
            }
        }

        /// <summary>
        /// Replaces the whole collection rather than editing it. Both LoadDichiarazioniToPack and
        /// OnFilterLetter go through here, so each reload or filter also sends REFRESHRESULT to
        /// listeners.
        /// </summary>
        public ObservableCollection<object> DichiarazioniResult
        {
            get { return _DichiarazioniResult; }
            set
            {
                _DichiarazioniResult = value;
                NotifyPropertyChanged("DichiarazioniResult");
                Messenger.Default.Send(new NotificationMessage("REFRESHRESULT", ""));
            }
        }

        /// <summary>
        /// True when Anno differs from the configured campaign year; CreateNewPackageObj turns it
        /// into TipoCampagna "2".
        /// </summary>
        public bool IsSollecito
        {
            get { return _IsSollecito; }
            set
            {
                _IsSollecito = value;
                this.NotifyPropertyChanged("IsSollecito");
            }
        }

        /// <summary>
        /// Only updates the flag and the button label; OnSelectAllDich is what actually applies the
        /// flag to the items.
        /// </summary>
        public bool SelectAll
        {
            get { return _SelectAll; }
            set
            {
                _SelectAll = value;
                if (_SelectAll)
                    TestoSelezionaTutto = "ANNULLA SELEZIONE";
                else
                    TestoSelezionaTutto = "SELEZIONA TUTTO";


                this.NotifyPropertyChanged("SelectAll");
            }
        }

        #region Property Selected
        /// <summary>
        /// Recomputed on every get from a snapshot of DichiarazioniResult and never notified.
        /// CreatePackage reads it twice: once for the size check and once to fill the package.
        /// </summary>
        public ObservableCollection<RicercaDichiarazioneResult> SelectedDichiarazioni
        {
            get
            {
                ObservableCollection<RicercaDichiarazioneResult> SelectedDich = new ObservableCollection<RicercaDichiarazioneResult>();
                List<object> Dichiarazioni = DichiarazioniResult.ToList();
                foreach (RicercaDichiarazioneResult Dich in Dichiarazioni)
                {
                    if (Dich.IsSelected)
                        SelectedDich.Add(Dich);
                }
                return SelectedDich;
            }

        }

        public string TestoSelezionaTutto
        {
            get { return _TestoSelezionaTutto; }
            set
            {
                _TestoSelezionaTutto = value;
                NotifyPropertyChanged("TestoSelezionaTutto");
            }
        }
        #endregion

        #endregion

        #region Sovrascritture

        public override string Titolo
        {
            get
            {
                return "CREAZIONE PACCHETTI";
            }
        }
        #endregion
        #region Carica dati
        /// <summary>
        /// Exceptions are logged and rethrown, so a failure here surfaces to whoever set Anno,
        /// including the constructor.
        /// </summary>
        private void LoadDichiarazioniToPack()
        {
            using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                try
                {
                    DichiarazioniResult = new ObservableCollection<object>(DichiarazioniBL.LoadDichToPack(Anno).ToList());
                    // Example: with AnnoCampagna set to 2017 in settings, loading year 2016 sets
                    // IsSollecito to true, while loading 2017 sets it to false.
                    IsSollecito = Anno != Properties.Settings.Default.AnnoCampagna;
                }
                catch (Exception ex)
                {
                    Logger.LogError("Errore in fase di caricamento delle dichiarazioni", ex);
                    throw;
                }

            }
        }
        #endregion
        #region Proprietà RelayCommands
        public RelayCommand CreatePackageCommand
        {
            get
            {
                return this._CreatePackageCommand;
            }

            set
            {
                this._CreatePackageCommand = value;
            }
        }

        public RelayCommand FilterLetterCommand
        {
            get
            {
                return this._FilterLetterCommand;
            }

            set
            {
                this._FilterLetterCommand = value;
            }
        }

        public RelayCommand SelectAllDichCommand
        {
            get
            {
                return this._SelectAllDichCommand;
            }

            set
            {
                this._SelectAllDichCommand = value;
            }
        }

        #endregion

        #region Pubbliche
        /// <summary>
        /// CreatePackage calls this after AddDichiarazioniToPack and before serialization, so
        /// DichiarazioniBL.CleanupDefaultFields affects the declarations as they appear in the XML.
        /// </summary>
        public void CleanUpDichiarazioniDefaultField(Package newPack)
        {
            try
            {
                using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    ObservableCollection<BaseDichiarazione> DichList = new ObservableCollection<BaseDichiarazione>(newPack.DichACC_AS_PS
                                                                                              .Concat(newPack.DichICLAV)
                                                                                              .Concat(newPack.DichICRICAccompagnamento)
                                                                                              .Concat(newPack.DichICRICFrequenza)
                                                                                              .Concat(newPack.DichACC_AS_PS).ToList());
                    foreach (var Dich in DichList)
                        DichiarazioniBL.CleanupDefaultFields(Dich);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in CleanUpDichiarazioniDefaultField", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns a package header only. CreatePackage adds the supplier and the declarations
        /// afterwards. TipoCampagna is "1" for the current campaign and "2" when IsSollecito is
        /// set.
        /// </summary>
        public Package CreateNewPackageObj()
        {
            using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                Package newPack = new Package();
                newPack.Procedura = "Dichiarazioni2.0";
                newPack.AnnoCampagna = Anno;
                newPack.TipoCampagna = "1";
                if (IsSollecito)
                    newPack.TipoCampagna = "2";
                newPack.Versione = Properties.Settings.Default.VersioneXSD;
                return newPack;
            }
        }

        /// <summary>
        /// Applies the stylesheet chosen by year to the serialized package and returns the result
        /// as a string. Malformed XML or a missing stylesheet throws, and the exception is logged
        /// and rethrown.
        /// </summary>
        public string TransformXML(string xml)
        {
            try
            {

                using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xml);
                    XslCompiledTransform myXslTrans = new XslCompiledTransform();
                    // Relative path resolved against the process working directory; for example,
                    // Anno 2017 loads XSLT\2017\Package_Root.xslt.
                    myXslTrans.Load(string.Format(@"XSLT\{0}\Package_Root.xslt", Anno));
                    StringBuilder builder = new StringBuilder();

                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = Encoding.UTF8;
                    settings.Indent = true;
                    settings.OmitXmlDeclaration = true;

                    // The transform reads from a fresh reader over the original string, and the
                    // output is indented with no XML declaration.
                    myXslTrans.Transform(XmlReader.Create(new StringReader(xml)), XmlWriter.Create(builder, settings));
                    return builder.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in fase di trasformazione, funzione TransformXML", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns Valid when the validator reports nothing. Otherwise it shows the errors and
        /// returns Invlaid, downgraded to Warning when the count of WARNING messages equals the
        /// count derived from the first message.
        /// </summary>
        public VALIDATION_RESULT ValidateTrasformed(string xmlTrasformed)
        {
            try
            {
                using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    var result = VALIDATION_RESULT.Valid;
                    var validator = (CreatePackageValidator)GetValidator();
                    // The schema file name comes from the InvCivCurrentSchema setting, under the
                    // relative XSD folder.
                    var validationResult = validator.IsValidXml(xmlTrasformed, string.Format(@"XSD\{0}", Properties.Settings.Default.InvCivCurrentSchema));
                    if (validationResult != null && validationResult.Count() > 0)
                    {
                        ValidationErrorVis = new ValidationErrorsVisualizer();
                        ValidationErrorVis.Show(validationResult, null);
                        result = VALIDATION_RESULT.Invlaid;
                        // Example: if the first message is "a|b|c", splitting gives 3 parts, so
                        // totalResult is 2. The outcome is then Warning only if exactly 2 messages
                        // contain "WARNING" in any letter case. FirstOrDefault cannot be null here
                        // because Count() is above zero.
                        var totalResult = validationResult.FirstOrDefault().ErrorMessage.Split('|').Count() - 1;
                        var warningResult = validationResult.Where(x => x.ErrorMessage.ToUpper().Contains("WARNING")).Count();
                        if (warningResult == totalResult)
                            result = VALIDATION_RESULT.Warning;
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in fase di validazione XML", ex);
                throw;
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Loads the full record for each selected row by Id and Anno and adds it to the package
        /// list matching its model type. For INV_CIV_INDENNITA_CIVILE, an IdTipoIndennita of 1
        /// means accompaniment and 2 means attendance. Any other value, and any other model type,
        /// is skipped without notice.
        /// </summary>
        private void AddDichiarazioniToPack(Package newPack)
        {
            try
            {
                using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    foreach (var dich in SelectedDichiarazioni)
                    {
                        switch ((ModelEnum.TIPOLOGIA_MODELLI)dich.IdTipoModello)
                        {
                            case ModelEnum.TIPOLOGIA_MODELLI.INV_CIV_INDENNITA_CIVILE:
                                if (dich.IdTipoIndennita == 1)
                                    newPack.DichICRICAccompagnamento.Add(DichiarazioniBL.ICRIC_AccompagnamentoGet(dich.Id, Anno));
                                else if (dich.IdTipoIndennita == 2)
                                    newPack.DichICRICFrequenza.Add(DichiarazioniBL.ICRIC_FrequenzaGet(dich.Id, Anno));
                                break;
                            case ModelEnum.TIPOLOGIA_MODELLI.INV_CIV_INSERIMENTO_LAVORATIVO:
                                newPack.DichICLAV.Add(DichiarazioniBL.ICLAV_Get(dich.Id, Anno));
                                break;
                            case ModelEnum.TIPOLOGIA_MODELLI.INV_CIV_ACC_SERVIZI:
                                newPack.DichACC_AS_PS.Add(DichiarazioniBL.ACC_AS_PS_Get(dich.Id, Anno));
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("AddDichiarazioniToPack", ex);
                throw;
            }
        }

        /// <summary>
        /// Called once from the constructor; the command properties are not reassigned anywhere
        /// else in this class.
        /// </summary>
        private void BindCommands()
        {
            using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                this.CreatePackageCommand = new RelayCommand(OnCreatePackage);
                this.FilterLetterCommand = new RelayCommand(OnFilterLetter);
                this.SelectAllDichCommand = new RelayCommand(OnSelectAllDich);

            }
        }

        /// <summary>
        /// When createpackage is false this is a preview: the package is built and validated, and
        /// then the dialog shows the raw and transformed XML. That same dialog also appears when
        /// the result is invalid on a real run. If the size check fails, nothing is built.
        /// </summary>
        private void CreatePackage(bool createpackage)
        {
            try
            {
                using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    if (ValidateMaxSize())
                    {
                        var newPack = CreateNewPackageObj();
                        newPack.Fornitore = DichiarazioniBL.AnagraficaFornitoreGet();
                        AddDichiarazioniToPack(newPack);
                        CleanUpDichiarazioniDefaultField(newPack);

                        string xml = XMLUtils.ObjToXml<Package>(newPack);
                        string xmlTrasformed = TransformXML(xml);

                        var validationResult = ValidateTrasformed(xmlTrasformed);
                        if (createpackage && (validationResult == VALIDATION_RESULT.Valid || validationResult == VALIDATION_RESULT.Warning))
                        {
                            // NomeFile and DataCreazione are set before UpdateDichAfterPackage so
                            // the business layer receives them with the package.
                            newPack.NomeFile = WritePackFile(xmlTrasformed);
                            newPack.DataCreazione = DateTime.Now;

                            if (DichiarazioniBL.UpdateDichAfterPackage(newPack))
                            {
                                // The reload and the success message happen only when
                                // UpdateDichAfterPackage returns true. Process.Start then receives
                                // the created-packages folder as the file to open and a freshly
                                // formatted file name as its argument.
                                LoadDichiarazioniToPack();
                                this.DialogService.ShowMessageBox("Creazione pacchetto eseguito correttamente.", "CREA PACCHETTO", MessageBoxButton.OK, MessageBoxImage.Information);
                                Process.Start(FileUtils.FormatPathPacchetti(FileUtils.PacchettiDirectory.Creati), FileUtils.FormatFileNamePacchetti());
                            }
                        }
                        else
                        {
                            using (var xmlDialog = new ViewXMLDialogDirector(xml, xmlTrasformed))
                            {
                                xmlDialog.ShowDialog();
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in fase di creazine package, funzione CreatePackage", ex);
                throw;
            }
        }



        #endregion

        #region Privati: Command Methods
        /// <summary>
        /// Convert.ToBoolean accepts a bool or a string such as "True". A null parameter yields
        /// false, which means preview mode. The base PerformValidation must pass before anything is
        /// built.
        /// </summary>
        private void OnCreatePackage(object createpackage)
        {
            using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                try
                {
                    using (var busyClosure = new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();
                        if (PerformValidation(null))
                            CreatePackage(Convert.ToBoolean(createpackage));
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError("Errore in OnConferma", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Re-queries DichiarazioniBL on every call instead of filtering the current list. "ALL"
        /// shows everything; any other parameter is used as a case-sensitive surname prefix. A null
        /// parameter or a null Cognome throws, and the exception is logged and rethrown.
        /// </summary>
        private void OnFilterLetter(object param)
        {
            using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                try
                {
                    using (var busyClosure = new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();
                       var ListDichiarazioni= DichiarazioniBL.LoadDichToPack(Anno);
                        switch (param.ToString())
                        {
                            case "ALL":
                                DichiarazioniResult = new ObservableCollection<object>(ListDichiarazioni.ToList());
                                break;
                            default:
                                DichiarazioniResult = new ObservableCollection<object>(ListDichiarazioni.Where(x => x.Cognome.StartsWith(param.ToString())).AsParallel());
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError("Errore in OnConferma", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Flips SelectAll and applies the new value to every item currently shown, so with a
        /// filter active only the filtered rows change. REFRESHRESULT is sent because the
        /// collection itself is not replaced. Example: when the flag is false, one call selects all
        /// rows and the label becomes "ANNULLA SELEZIONE".
        /// </summary>
        private void OnSelectAllDich(object param)
        {
            using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                try
                {
                    UiServices.SetBusyState();

                    var Dichiarazioni = DichiarazioniResult.ToList();
                    SelectAll = !SelectAll;

                    foreach (RicercaDichiarazioneResult Dich in Dichiarazioni)
                        Dich.IsSelected = SelectAll;

                    Messenger.Default.Send(new NotificationMessage("REFRESHRESULT", ""));
                }
                catch (Exception ex)
                {
                    Logger.LogError("Errore in OnSelectAllDich", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Passes only the count of selected rows to the validator. Any returned messages are
        /// displayed, and false stops CreatePackage before a package is built.
        /// </summary>
        private bool ValidateMaxSize()
        {
            try
            {
                using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    var result = true;
                    var validator = (CreatePackageValidator)GetValidator();
                    var validationResult = validator.IsBelowMaxSize(this.SelectedDichiarazioni.Count());
                    if (validationResult != null && validationResult.Count() > 0)
                    {
                        result = false;
                        ValidationErrorVis = new ValidationErrorsVisualizer();
                        ValidationErrorVis.Show(validationResult, null);
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Errore in fase di validazione XML", ex);
                throw;
            }
        }

        #region Scrittura su file
        /// <summary>
        /// Writes three files sharing one base path in the created-packages folder. Given a name N,
        /// it writes N.xml with the transformed XML, then N.zip compressed from it, then the final
        /// N.M6C or N.M5C file. It returns only N, which CreatePackage stores in NomeFile.
        /// </summary>
        private string WritePackFile(string xmlTrasformed)
        {
            try
            {
                using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
                {
                    string nomefile = FileUtils.FormatFileNamePacchetti();
                    string pacchettoPath = string.Format("{0}\\{1}", FileUtils.FormatPathPacchetti(FileUtils.PacchettiDirectory.Creati), nomefile);
                    var xmlPacchetto = string.Format("{0}.xml", pacchettoPath);
                    FileUtils.WriteTextFile(xmlPacchetto, xmlTrasformed);
                    var zipPath = string.Format("{0}.zip", pacchettoPath);
                    GZipCompressor.Compress(xmlPacchetto, zipPath);
                    // The extension is the one the validator and the unlock use: ".M6C", and
                    // ".M5C" for 2016. AnnoEmissione is kept equal to Anno by the Anno setter.
                    var anno = Item.AnnoEmissione == 2016 ? "5" : "6";
                    var cnPath = string.Format("{0}.M{1}C", pacchettoPath, anno);
                    // The zip is the source and cnPath the destination; "<###>" and "<#+#>" are
                    // the header and tail markers passed to AddHeaderTailFileStream.
                    HeadAndTailMaker.AddHeaderTailFileStream(zipPath, cnPath, "<###>", "<#+#>");
                    return nomefile;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("WritePackFile", ex);
                throw;
            }
        }
        #endregion
        #endregion

        #region Validazione, abstratti
        /// <summary>
        /// Builds a new validator bound to this view model on each call; ValidateTrasformed and
        /// ValidateMaxSize cast the result to CreatePackageValidator to reach its package-specific
        /// checks.
        /// </summary>
        protected override IValidator GetValidator()
        {
            using (var tracer = new TraceMonitor(MethodInfo.GetCurrentMethod()))
            {
                return new CreatePackageValidator(this);
            }
        }
        /// <summary>
        /// Left empty: OnCreatePackage acts directly on the return value of PerformValidation
        /// instead of relying on this callback.
        /// </summary>
        protected override void ValidationOk()
        {
        }
        #endregion


    }
}
