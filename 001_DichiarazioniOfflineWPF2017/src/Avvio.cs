using System;
using System.Deployment.Application;
using DichiarazioniOfflineWPF2017.BL;
using DichiarazioniOfflineWPF2017.Utils;

namespace DichiarazioniOfflineWPF2017
{
    /// <summary>
    /// The start of the program before its windows: the app folder becomes the working directory
    /// (the database, the XSLT and XSD folders and the release notes are read from it), the
    /// database is opened, created when missing and upgraded, and the ClickOnce address is kept.
    /// </summary>
    public static class Avvio
    {
        public static void Inizializza(string cartellaApplicazione)
        {
            Environment.CurrentDirectory = cartellaApplicazione;
            DichiarazioniBL.ApriDatabase();
            if (ApplicationDeployment.IsNetworkDeployed)
                GlobalProperties.DeploymentURL = ApplicationDeployment.CurrentDeployment.UpdateLocation.ToString();
        }
    }
}
