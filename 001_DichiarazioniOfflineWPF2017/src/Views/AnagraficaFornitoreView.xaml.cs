/*
 * Window for editing supplier data. It keeps the dialog director it is given, and on load it
 * registers for MVVM Light notification messages and passes the view model's contact and address
 * objects to the child controls. Disposing unregisters the window from the messenger and disposes
 * the director.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Effects;

using GalaSoft.MvvmLight.Messaging;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Base;
using DichiarazioniOfflineWPF2017.Services;

using DichiarazioniOfflineWPF2017.Mediators;

using DichiarazioniOfflineWPF2017.ViewModels;


namespace DichiarazioniOfflineWPF2017.Views
{
	/// <summary>
    /// Interaction logic for AnagraficaFornitoreView.xaml
	/// </summary>
	public partial class AnagraficaFornitoreView : Window, IDisposable
	{
		private AnagraficaFornitoreDialogDirector _mediator;

		public AnagraficaFornitoreView(AnagraficaFornitoreDialogDirector mediator)
		{
			using (new TraceMonitor(MethodBase.GetCurrentMethod()))
			{
				InitializeComponent();

				//set mediator
				_mediator = mediator;

			}
		}

		private void NotificationMessageReceived(NotificationMessage msg)
		{
			using (new TraceMonitor(MethodBase.GetCurrentMethod()))
			{
			}
		}

		/// <summary>
		///     register handlers and set up the controls
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			using (new TraceMonitor(MethodBase.GetCurrentMethod()))
			{
				// The window registers itself as the recipient, which matches the Unregister(this)
				// call in Dispose.
				Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);

				SetupControls();
			}
		}



		private void SetupControls()
		{
			using (new TraceMonitor(MethodBase.GetCurrentMethod()))
			{
                // Requires the director's ViewModel.Item to be set by load time, since both child
                // controls read members of it.
                ctlContatto.Item = _mediator.ViewModel.Item.Contatto;
                ctlContatto.Titolo = "CONTATTI";

                // Hides the Stato field of the headquarters address control before its item is
                // assigned.
                ctlIndirizzoSede.FlagStatoVisibile = false;
				ctlIndirizzoSede.Item = _mediator.ViewModel.Item.Indirizzo;

			}
		}


		void IDisposable.Dispose()
		{
			Messenger.Default.Unregister(this);
			// The window owns the director, so it disposes it and clears the reference; after
			// this, SetupControls could no longer run.
			_mediator.Dispose();
			_mediator = null;
		}
	}

}
