/*
 * Window for the Tools dialog. While it is loaded, it listens for messenger notifications that ask
 * it to open the release note or the user manual. On Loaded it registers for NotificationMessage
 * and binds to the director's view model. Disposing it unregisters the window and disposes the
 * director. Each document opens in an external program when its viewer has no Document and the
 * file exists; otherwise a warning box is shown.
 */
using System;
using GalaSoft.MvvmLight.Messaging;
using System.IO;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Service;
using System.Windows;

namespace DichiarazioniOfflineWPF2017.Views
{
  public partial class ToolsView : IDisposable
  {
    private ToolsDialogDirector _mediator;
    /// <summary>
    /// The dialog service is created here, not injected, and is used only for the missing-file
    /// warnings.
    /// </summary>
    private IDialogService _DialogService = new DialogService();

    public ToolsView(ToolsDialogDirector mediator)
    {
      InitializeComponent();
      _mediator = mediator;
    }

    private void LoadManualeUtenteFile()
    {
      try
      {
        UiServices.SetBusyState();

        // The file is opened only while the viewer control has no document loaded.
        if (dvManualeUtente.Document == null)
        {
          if (File.Exists(Properties.Settings.Default.ManualeUtente))
          {
            // The path comes from application settings and opens in its associated external
            // program.
            System.Diagnostics.Process.Start(Properties.Settings.Default.ManualeUtente);
          }
          else
            _DialogService.ShowMessageBox("File ManualeUtente.pdf non presente.", "VISUALIZZA MANUALE UTENTE", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    private void LoadReleaseNoteFile()
    {
      try
      {
        UiServices.SetBusyState();

        if (dvReleaseNote.Document == null)
        {
          // The relative file name is resolved against the process's current working directory,
          // which may differ from the application directory.
          if (File.Exists("ReleaseNote.doc"))
          {
            System.Diagnostics.Process.Start("ReleaseNote.doc");
          }
          else
            _DialogService.ShowMessageBox("File ReleaseNote.doc non presente.", "VISUALIZZA RELEASE NOTE", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    private void NotificationMessageReceived(NotificationMessage msg)
    {
      // Matching uses the upper-cased Sender, so the keys are case-insensitive; a null Sender
      // matches no case.
      switch (msg.Sender?.ToString().ToUpper())
      {
        case "LOAD_RELEASE_NOTE":
          LoadReleaseNoteFile();
          break;
        case "LOAD_MANUALE_UTENTE":
          LoadManualeUtenteFile();
          break;
      }
    }

    private void SetupControls()
    {

    }

    #region EVENTI FORM
    private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      // Registering on Loaded rather than in the constructor means messages sent before the window
      // loads are not handled.
      Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);

      // The DataContext is set only at load time, after the director's constructor has finished.
      DataContext = _mediator.ViewModel;
      
      SetupControls();
    }
    #endregion
    

    #region IDisposable Members

    /// <summary>
    /// This is an explicit implementation, so it is reachable only through an IDisposable
    /// reference. After it runs, _mediator is null and the view can no longer reach its director.
    /// </summary>
    void IDisposable.Dispose()
    {
      Messenger.Default.Unregister(this);
      _mediator.Dispose();
      _mediator = null;
    }

    #endregion
  }
}
