/*
 * Backs the acquirer dialog by exposing the tax code and birth date of the current item. Whenever
 * the code is set, the birth date is filled in from it. Two commands are offered: one loads the
 * last stored acquirer, and one saves after validation. Validation is handed to an
 * AcquisitoreValidator built on this view model, and a successful save marks the edit complete and
 * closes the dialog.
 */
using System;
using System.Data.OleDb;
using System.Reflection;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Service;
using Common;
using Common.Utilities;
using DichiarazioniOfflineWPF2017.Validation;
using System.Windows;
using DichiarazioniOfflineWPF2017.Services;

namespace DichiarazioniOfflineWPF2017.ViewModels
{
    public class AcquisitoreViewModel : Base.BaseDataScreen<Acquisitore>, IDialogViewModel
    {

        #region Fields
        private string _CodiceFiscale;
        private bool _IsIgnoraVisible;
        /// <summary>
        /// Used by the tax-code setter to extract a birth date from the code.
        /// </summary>
        private ControlloCF ContrCF = new ControlloCF();
        #endregion
        #region Constructors
        public AcquisitoreViewModel()
        {
            BindCommands();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Reads through to the current item and yields an empty string while no item is loaded.
        /// </summary>
        public string CodiceFiscale{
            get { 
                if(base.Item != null)
                {
                    return base.Item.CodiceFiscale;
                }
                else
                {
                    return string.Empty;
                }
            }

            set
            {
                // The setter needs a loaded item. The code is stored before the birth date is
                // derived, so a code whose date cannot be parsed is still kept and the previous
                // birth date stays.
                base.Item.CodiceFiscale = value;
                DateTime date;
                // The extracted date is parsed with DateTime.TryParse under the current culture;
                // the item and bindings are updated only if parsing succeeds.
                if (DateTime.TryParse(ContrCF.GetDataNascitaFromCodFisc(value), out date))
                {
                    this.Item.DataNascita = date;
                    // Assigning through the property raises a DataNascita notification of its own,
                    // so bindings are notified twice for the same change.
                    this.DataNascita = date;
                    NotifyPropertyChanged("DataNascita");
                }

                NotifyPropertyChanged("CodiceFiscale");
            }

        }
        public DateTime? DataNascita{
            get
            {
                if ((this.Item != null) && (this.Item.DataNascita != null))
                {
                    return this.Item.DataNascita;
                }
                else
                    return null;
            }

            set
            {
                this.Item.DataNascita = value;
                NotifyPropertyChanged("DataNascita");
            }
        }
        public bool IsIgnoraVisible
        {
            get { return _IsIgnoraVisible; }
            // Raises a change notification on every assignment, even when the value is unchanged.
            set
            {
                _IsIgnoraVisible = value;
                NotifyPropertyChanged("IsIgnoraVisible");
            }
        }

        public override string Titolo
        {
            get { return "SOGGETTO ACQUISITORE"; }
        }

        RelayCommand _LoadLastAcq;
        public RelayCommand LoadLastAcq
        {
            get { return _LoadLastAcq; }
            set { _LoadLastAcq = value; }
        }

        RelayCommand _SaveChangesCommand;
        public RelayCommand SaveChangesCommand
        {
            get { return _SaveChangesCommand; }
            set { _SaveChangesCommand = value; }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Called once from the constructor, so both commands exist before the view binds to them.
        /// </summary>
        private void BindCommands()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                this.SaveChangesCommand = 
                    new RelayCommand(OnSaveChanges);
                this.LoadLastAcq =
                    new RelayCommand(OnLoadLastAcq);
            }
        }
        /// <summary>
        /// Carico l'ultimo acquisitore se presente in archivio
        /// </summary>
        /// <param name="param"></param>
        private void OnLoadLastAcq(object param)
        {
            try
            {
                using (new TraceMonitor(MethodBase.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();

                        if (DichiarazioniBL.AcquisitoreExist())
                        {
                            base.Item = DichiarazioniBL.AcquisitoreGet();
                            // Reassigning the loaded code through the property setter rederives
                            // the birth date and raises the code and date notifications.
                            this.CodiceFiscale = base.Item.CodiceFiscale;
                        
                        }
                        else
                        {
                            this.DialogService.ShowMessageBox(
                                "Acquisitore non presente in archivio.",
                                "Carica dati ultimo acquisitore",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning
                                );
                        
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged under the handler name and rethrown, so the caller still sees
                // them.
                Logger.LogError("OnLoadLastAcq", e);
                throw;
            }
        }
        private void OnSaveChanges(object obj)
        {
            try
            {
                using (new TraceMonitor(MethodBase.GetCurrentMethod()))
                {
                    using (new VmEnabledService(this))
                    {
                        UiServices.SetBusyState();

                        // Only a passing validation saves the item, marks the edit complete and
                        // closes the dialog. On failure the dialog stays open and nothing is
                        // stored.
                        if (base.PerformValidation(null))
                        {
                            DichiarazioniBL.AcquisitoreSave(base.Item);

                            // la modifica è comunque valida
                            this.IsEditComplete = true;
                            this.OnCloseDialogCommand(null);
                        }
                    }
                }
            }
            catch (Exception){
                throw;
            }

        }
        #endregion
        #region overrides
        protected override Validation.IValidator GetValidator()
        {
            using (new TraceMonitor(MethodBase.GetCurrentMethod()))
            {
                // A fresh validator is built on each call, bound to this view model.
                return new AcquisitoreValidator(this);
            }

        }
        /// <summary>
        /// Nothing extra happens after a successful validation; OnSaveChanges does the follow-up
        /// itself.
        /// </summary>
        protected override void ValidationOk()
        {

        }

        #endregion
    }
}
