/*
 * View model for the Tools dialog. It shows assembly details, clears or opens the application log,
 * and starts or stops tracing. The constructor binds five RelayCommands, registers with the
 * MvvmLight messenger and builds the assembly text once. Selecting tab 4 or 5 broadcasts a
 * NotificationMessage that ToolsView handles by opening the release note or the user manual.
 * Tracing commands update TraceInProgress and broadcast REFRESH_TRACE_BAR. Log commands work on
 * log.txt in the application directory.
 */
using System;
using System.ComponentModel;
using System.Deployment.Application;
using System.Reflection;
using System.Text;
using System.Windows;
using DichiarazioniOfflineWPF2017.Base;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Services;
using DichiarazioniOfflineWPF2017.Validation;
using GalaSoft.MvvmLight.Messaging;

namespace DichiarazioniOfflineWPF2017.ViewModels
{
  public class ToolsViewModel : BaseDataScreen<BaseModel>, INotifyPropertyChanged, IDialogViewModel
  {
    private string _AssemblyInfo;
    /// <summary>
    /// Starts at the first tab. Indices 4 and 5 trigger document loading in the setter.
    /// </summary>
    private int _TabSelectedIndex = 0;

    /// <summary>
    /// Commands are bound before the view can bind to them, and AssemblyInfo is built only once
    /// here, not on each read.
    /// </summary>
    public ToolsViewModel() : base() 
    {
      BindCommands();
      // The registered handler is empty, so messages reaching this view model have no effect.
      Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);

      AssemblyInfo = LoadAssemblyInfo();
    }

    #region "PROPERTIES"
    public string AssemblyInfo
    {
      get
      {
        return _AssemblyInfo;
      }
      set
      {
        _AssemblyInfo = value;
        NotifyPropertyChanged("AssemblyInfo");
      }
    }

    public int TabSelectedIndex
    {
      get
      {
        return _TabSelectedIndex;
      }
      set
      {
        _TabSelectedIndex = value;

        // The message is sent on every assignment of 4, even when 4 is already selected, and it
        // goes out before PropertyChanged is raised.
        if (_TabSelectedIndex == 4)
          Messenger.Default.Send(new NotificationMessage("LOAD_RELEASE_NOTE", ""));

        if (_TabSelectedIndex == 5)
          Messenger.Default.Send(new NotificationMessage("LOAD_MANUALE_UTENTE", ""));

        NotifyPropertyChanged("TabSelectedIndex");
      }
    }

    public override string Titolo
    {
      get
      {
        return "STRUMENTI";
      }
    }
    #endregion


    #region "METODI PRIVATI"
    /// <summary>
    /// Produces one line each for the full name and the code base of this assembly, a header line,
    /// and then one indented line per referenced assembly in the form "     Name Versione x".
    /// </summary>
    private string LoadAssemblyInfo()
    {
      StringBuilder sbSuppAssembliesInfoLabel = new StringBuilder();

      Assembly thisAssembly = Assembly.GetExecutingAssembly();
      sbSuppAssembliesInfoLabel.AppendLine(string.Format("Assembly={0}", thisAssembly.FullName));
      sbSuppAssembliesInfoLabel.AppendLine(string.Format("Codebase={0}", thisAssembly.CodeBase));
      sbSuppAssembliesInfoLabel.AppendLine("Assemblies Referenziati:");

      // GetReferencedAssemblies reads references from this assembly's metadata; it does not depend
      // on which assemblies are currently loaded.
      foreach (AssemblyName refAss in thisAssembly.GetReferencedAssemblies())
        sbSuppAssembliesInfoLabel.AppendLine(string.Format("     {0} Versione {1}", refAss.Name, refAss.Version));

      return sbSuppAssembliesInfoLabel.ToString();
    }
    #endregion


    #region "IMPLEMENTAZIONE"
    public RelayCommand CancelChangesCommand
    {
      get;
      set;
    }

    public RelayCommand PulisciLogCommand
    {
      get;
      set;
    }

    public RelayCommand StopTraceCommand
    {
      get;
      set;
    }

    public RelayCommand TraceCommand
    {
      get;
      set;
    }

    public RelayCommand ViewLogCommand
    {
      get;
      set;
    }
    #endregion


    #region "METODI DI IMPLEMENTAZIONE"
    /// <summary>
    /// Each command wraps one private handler below.
    /// </summary>
    private void BindCommands()
    {
      CancelChangesCommand = new RelayCommand(OnCancelChangesCommand);
      ViewLogCommand = new RelayCommand(OnViewLogCommand);
      PulisciLogCommand = new RelayCommand(OnPulisciLogCommand);
      TraceCommand = new RelayCommand(OnTraceCommand);
      StopTraceCommand = new RelayCommand(OnStopTraceCommand);
    }

    private void OnCancelChangesCommand(object obj)
    {
      // Cancelling just closes the dialog through the base class's close handler, passing no
      // parameter.
      OnCloseDialogCommand(null);
    }

    private void OnPulisciLogCommand(object obj)
    {
      try
      {
        // The log is log.txt under the application directory returned by FileUtils.GetAppDir.
        string path = string.Format("{0}\\{1}", FileUtils.GetAppDir(), "log.txt");

        // When the log file does not exist, nothing happens and no message is shown.
        if (System.IO.File.Exists(path))
        {
          using (new VmEnabledService(this))
          {
            if (DialogService.ShowMessageBox("Confermi la pulizia del file di log?", "PULISCI LOG", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
              try
              {
                // The file is truncated to zero length, not deleted, so it keeps existing at the
                // same path.
                System.IO.File.WriteAllText(path, string.Empty);
              }
              catch (Exception)
              {
                // Only a failure while writing is reported to the user; other exceptions
                // propagate.
                DialogService.ShowMessageBox("Impossibile pulire il file di log.", "PULISCI LOG", MessageBoxButton.OK, MessageBoxImage.Error);
              }
            }
          }
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    private void OnStopTraceCommand(object obj)
    {
      try
      {
        // The VmEnabledService is disposed when the block ends, whether or not the calls inside
        // throw.
        using (new VmEnabledService(this))
        {
          Logger.StopTrace();
          // TraceInProgress is set only after Logger.StopTrace returns, so a throwing stop leaves
          // the flag unchanged.
          TraceInProgress = false;
          // REFRESH_TRACE_BAR is broadcast to every NotificationMessage recipient, with the key
          // carried as the Sender.
          Messenger.Default.Send(new NotificationMessage("REFRESH_TRACE_BAR", ""));
          
          WPFCustomMessageBox.CustomMessageBox.Show("Tracciatura applicazione disattivata.", "STOP TRACCIATURA APPLICAZIONE",MessageBoxButton.OK, MessageBoxImage.Information);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    private void OnTraceCommand(object obj)
    {
      try
      {
        using (new VmEnabledService(this))
        {
            Logger.StartTrace();
            // The flag is set only after Logger.StartTrace succeeds; the broadcast then lets
            // listeners refresh the trace bar.
            TraceInProgress = true;
            Messenger.Default.Send(new NotificationMessage("REFRESH_TRACE_BAR", ""));
            
            WPFCustomMessageBox.CustomMessageBox.Show("Tracciatura applicazione attivata.", "TRACCIATURA APPLICAZIONE", MessageBoxButton.OK, MessageBoxImage.Information);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    private void OnViewLogCommand(object obj)
    {
      try
      {
         string path = string.Format("{0}\\{1}", FileUtils.GetAppDir(), "log.txt");

        if (System.IO.File.Exists(path))
          System.Diagnostics.Process.Start(path);
      }
      catch (Exception)
      {
        throw;
      }
    }
    #endregion


    #region "EVENTI"

    private void NotificationMessageReceived(NotificationMessage msg)
    {
    }
    #endregion


    /// <summary>
    /// Gives the base class a ToolsValidator bound to this view model.
    /// </summary>
    protected override IValidator GetValidator()
    {
      return new ToolsValidator(this);
    }

    protected override void ValidationOk()
    {
    }
  }
}
