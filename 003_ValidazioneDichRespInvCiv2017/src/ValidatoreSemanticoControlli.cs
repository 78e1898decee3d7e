/*
 * Runs the semantic checks of a package already loaded into xmlDoc, using the list of
 * municipalities in xmlComuni: the campaign year against the current or previous year, then each
 * address's municipality code and province. Each finding goes through the private AggiungiErrore,
 * which sets the blocking or non-blocking flag and records the message in
 * Utility.ListaNotificheValidazione under the key of its declaration. StatoValidazione then turns
 * the two flags into the result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ValidazioneDichRespInvCiv2017
{
    public partial class ValidatoreSemantico
    {
        //validazione semantica: anno della campagna e codici dei comuni
        public Utility.StatoValidazione Valida()
        {
            if (xmlDoc == null || xmlComuni == null)
            {
                AggiungiErrore("File XML", "S00 | Impossibile leggere il file o l'elenco dei comuni", true);
                return StatoValidazione();
            }

            XElement pacchetto = xmlDoc.Root;
            IsSollecito = (string)pacchetto.Attribute("TipoCampagna") == "2";
            int anno = (int?)pacchetto.Attribute("AnnoCampagna") ?? 0;
            int annoAtteso = IsSollecito ? GetAnnoPrecedente : GetAnnoCorrente;
            // Only the last two digits are compared: if GetAnnoCorrente is 17, AnnoCampagna 2017
            // passes (2017 % 100 = 17); a missing attribute gives 0 and fails.
            if (anno % 100 != annoAtteso)
                AggiungiErrore("File XML", "S01 | Anno campagna " + anno + " non valido per " + (IsSollecito ? "il sollecito" : "la campagna"), true);

            // ToDictionary throws if two Comune elements share a Codice or one has none.
            Dictionary<string, string> comuni = xmlComuni.Root.Elements("Comune")
                .ToDictionary(c => (string)c.Attribute("Codice"), c => (string)c.Attribute("Provincia"));

            foreach (XElement elemento in pacchetto.Elements())
            {
                // Messages are grouped under the supplier element or under the trimmed Stringa
                // child of each declaration; a declaration without Stringa uses the empty key.
                string chiave = elemento.Name.LocalName == "Fornitore" ? "Fornitore" : ((string)elemento.Element("Stringa") ?? string.Empty).Trim();
                foreach (XElement indirizzo in elemento.Descendants().Where(x => x.Element("Comune") != null && !x.Ancestors("DatiDichiarazione").Any()))
                {
                    string codice = ((string)indirizzo.Element("Comune")).Trim().ToUpper();
                    string provincia = ((string)indirizzo.Element("Provincia") ?? string.Empty).Trim().ToUpper();
                    // The XML value is trimmed and upper-cased, so ' h501 ' finds an entry stored
                    // as H501; a wrong province only warns, and an empty province is not checked.
                    if (!comuni.ContainsKey(codice))
                        AggiungiErrore(chiave, "S02 | Codice comune '" + codice + "' non presente nell'elenco dei comuni", true);
                    else if (provincia != string.Empty && comuni[codice] != provincia)
                        AggiungiErrore(chiave, "S03W | Il comune '" + codice + "' non appartiene alla provincia '" + provincia + "'", false);
                }
            }
            return StatoValidazione();
        }

        private void AggiungiErrore(string chiave, string messaggio, bool bloccante)
        {
            if (bloccante) flagPresenzaErroriBloccanti = true;
            else flagPresenzaErroriNonBloccanti = true;
            Utility.AggiungiErrore(chiave, messaggio, '£', 0);
        }

        private Utility.StatoValidazione StatoValidazione()
        {
            if (flagPresenzaErroriBloccanti && flagPresenzaErroriNonBloccanti) return Utility.StatoValidazione.ErroriBloccantiENonBloccanti;
            if (flagPresenzaErroriBloccanti) return Utility.StatoValidazione.ErroriBloccanti;
            if (flagPresenzaErroriNonBloccanti) return Utility.StatoValidazione.ErroriNonBloccanti;
            return Utility.StatoValidazione.Valido;
        }
    }
}
