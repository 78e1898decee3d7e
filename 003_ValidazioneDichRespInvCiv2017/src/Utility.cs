using System.Collections;
using System.Collections.Generic;

namespace ValidazioneDichRespInvCiv2017
{
    /// <summary>
    /// Stato e notifiche della validazione in corso, condivisi tra il validatore posizionale e
    /// quello semantico.
    /// </summary>
    public static class Utility
    {
        public enum StatoValidazione
        {
            Valido,
            ErroriBloccanti,
            ErroriNonBloccanti,
            ErroriBloccantiENonBloccanti
        }

        public static Hashtable ListaNotifichePerPacchetto { get; set; }

        /// <summary>
        /// Chiave: la stringa della dichiarazione (o "Fornitore", "File XML"...); valore: List&lt;string&gt;.
        /// </summary>
        public static Hashtable ListaNotificheValidazione { get; set; }

        public static string NomePacchettoInElaborazione { get; set; }

        public static void AggiungiErrore(string chiave, string messaggio, char separatore, int n)
        {
            if (ListaNotificheValidazione == null) ListaNotificheValidazione = new Hashtable();
            if (chiave == null) chiave = string.Empty;
            List<string> lista = ListaNotificheValidazione[chiave] as List<string>;
            if (lista == null)
            {
                lista = new List<string>();
                ListaNotificheValidazione[chiave] = lista;
            }
            lista.Add(messaggio);
        }
    }
}
