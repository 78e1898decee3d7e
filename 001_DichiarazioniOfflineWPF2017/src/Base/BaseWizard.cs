/*
 * Provides the base for multi-step wizard screens. The Forward and Back relay commands move the
 * CurrentStep counter, recompute the back and forward enable flags, and then call the empty
 * overridable NextStep or PreviousStep hooks. Forward advances only when PerformValidation(null)
 * returns true, and it runs inside a VmEnabledService scope. SetupInpuFieldsForInsertState, used
 * only in insert state, stamps the acquisition time on a declaration and copies lookup code and
 * description values into it.
 */
using System;
using System.Linq;
using CommonUtils;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Services;

namespace DichiarazioniOfflineWPF2017.Base
{
    public abstract class BaseWizard<T> : BaseDataScreen<T>
    {
        #region constructor

        /// <summary>
        /// Binding happens in the constructor, so both commands exist before any caller reads them.
        /// </summary>
        public BaseWizard()
        {
            BindCommands();
        }

        #endregion

        #region public members



        /// <summary>
        /// Steps run from 0 to StepNumber. With StepNumber 3, moving forward from step 2 to step 3
        /// sets IsForwardEnabled to 3 &lt; 3, which is false.
        /// </summary>
        public abstract int StepNumber
        {
            get;
        }

        #endregion

        #region private variables

        /// <summary>
        /// Starts on step 0 with Back disabled and Forward enabled, matching the flags the commands
        /// compute at step 0. Nothing in this class sets IsLastStep.
        /// </summary>
        private int _CurrentStep = 0;
        private bool _IsBackEnabled = false;
        private bool _IsForwardEnabled = true;
        private bool _IsLastStep = false;

        #endregion


        #region commands

        public RelayCommand BackCommand { get; set; }
        public RelayCommand ForwardCommand { get; set; }

        private void OnBackCommand(object obj)
        {
            try
            {
                // The decrement has no lower bound of its own; the floor at zero comes only from
                // IsBackEnabled turning false at step 0.
                CurrentStep = CurrentStep - 1;
                IsBackEnabled = CurrentStep > 0;
                IsForwardEnabled = CurrentStep < StepNumber;
                // The hook runs after the counter and flags are updated, so overrides see the new
                // step.
                PreviousStep();
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void OnForwardCommand(object obj)
        {
            try
            {
                // The using block disposes the service when the block ends, even if validation or
                // NextStep throws.
                using (var vmenabled = new VmEnabledService(this))
                {
                    // If validation fails, the step, the flags and the hook are all left
                    // untouched.
                    if (PerformValidation(null))
                    {
                        CurrentStep = CurrentStep + 1;
                        IsBackEnabled = CurrentStep > 0;
                        IsForwardEnabled = CurrentStep < StepNumber;
                        NextStep();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        //Questo metodo viene valorizzato dalle viste wizard, 
        //fornendo implementazioni nel codice dipendenti dalla logica di business della finestra specifica
        protected virtual void NextStep()
        {

        }

        protected virtual void PreviousStep()
        {

        }
        

        #endregion


        #region public methods

        public void SetupInpuFieldsForInsertState(BaseDichiarazione item)
        {

            // In any other state the item is not changed.
            if (DataScreenState == DialogState.INSERIMENTO)
            {

                item.DataAcquisizione = DateTime.Now;

                //Per la tipologia di Sede inizializzo il campo CodiceSede con il codice della sede selezionata
                var listaSedi = this.LookupBL.BaseLookupGet("TipoSedi");
                if (listaSedi != null)
                {
                    // Matches the string form of the lookup Id against IdSede. If nothing matches,
                    // CodiceSede keeps its current value.
                    var sede = listaSedi.Where(x => x.Id.ToString() == item.EstremiPensione.IdSede).FirstOrDefault();
                    if (sede != null)
                        item.EstremiPensione.CodiceSede = sede.Codice;
                }

                //Per la tipologia di StatoPaeseNascita inizializzo il campo StatoPVComuneNascita.DesStato 
                var StatiComuneNascita = this.LookupBL.BaseLookupGet("Stati");
                if (StatiComuneNascita != null)
                {
                    // Matches the lookup Codice against the birth-country code. If nothing
                    // matches, DesStato is left unchanged.
                    var statoNascita = StatiComuneNascita.Where(x => x.Codice.ToString() == item.Anagrafica.RappresentanteLegale.StatoPVComuneNascita.CodiceStato).FirstOrDefault();
                    if (statoNascita != null)
                        item.Anagrafica.RappresentanteLegale.StatoPVComuneNascita.DesStato = statoNascita.Descrizione;
                }
            }
        }

        private void BindCommands()
        {
            ForwardCommand = new RelayCommand(OnForwardCommand);
            BackCommand = new RelayCommand(OnBackCommand);

        }

        public int CurrentStep
        {
            get { return _CurrentStep; }
            set
            {
                _CurrentStep = value;
                // Notifies on every assignment, even when the value is the same.
                NotifyPropertyChanged("CurrentStep");
            }
        }

        public bool IsBackEnabled
        {
            get { return _IsBackEnabled; }
            set
            {
                _IsBackEnabled = value;
                NotifyPropertyChanged("IsBackEnabled");
            }
        }

        public bool IsForwardEnabled
        {
            get { return _IsForwardEnabled; }
            set
            {
                _IsForwardEnabled = value;
                NotifyPropertyChanged("IsForwardEnabled");
            }
        }

        public bool IsLastStep
        {
            get { return _IsLastStep; }
            set
            {
                _IsLastStep = value;
                NotifyPropertyChanged("IsLastStep");
            }
        }

        #endregion
    }
}
