using System;
using DichiarazioniOfflineWPF2017.BL;

namespace DichiarazioniOfflineWPF2017
{
    /// <summary>
    /// The start of the program before its windows: the app folder becomes the working directory
    /// (the database, the XSLT and XSD folders and the release notes are read from it), the
    /// database is opened, created when missing and upgraded.
    /// </summary>
    public static class Avvio
    {
        public static void Inizializza(string cartellaApplicazione)
        {
            Environment.CurrentDirectory = cartellaApplicazione;
            DichiarazioniBL.ApriDatabase();
        }
    }
}
