/*
 * Starts the program on the UI thread. A borderless, centred splash window stays open while Avvio
 * prepares the working folder and the database and the ClickOnce update address is read. Then the
 * splash closes and the hub runs as a modal dialog, and the application shuts down once the hub is
 * closed. Exceptions that reach the dispatcher are logged and marked handled, so the program keeps
 * running after them.
 */
using System;
using System.Deployment.Application;
using System.Windows;
using System.Windows.Threading;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Mediators;
using DichiarazioniOfflineWPF2017.Utils;

namespace DichiarazioniOfflineWPF2017
{
    /// <summary>
    /// Shows the splash while the program starts (and keeps the ClickOnce address when deployed
    /// so), then the hub; the program ends when the hub closes.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Window splash = new Window
            {
                Content = new CustomSplashScreen(),
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            splash.Show();
            Avvio.Inizializza(AppDomain.CurrentDomain.BaseDirectory);
            // IsNetworkDeployed is false when the program runs outside ClickOnce, for example from
            // the build folder, and DeploymentURL is then not assigned here.
            if (ApplicationDeployment.IsNetworkDeployed)
                GlobalProperties.DeploymentURL = ApplicationDeployment.CurrentDeployment.UpdateLocation.ToString();
            splash.Close();

            using (HubPageDialogDirector hub = new HubPageDialogDirector())
            {
                hub.ShowDialog();
            }
            Shutdown();
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.LogError("Errore non gestito", e.Exception, true);
            e.Handled = true;
        }
    }
}
