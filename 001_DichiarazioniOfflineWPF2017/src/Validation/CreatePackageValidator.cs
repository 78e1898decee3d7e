using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.ViewModels;
using ValidazioneDichRespInvCiv2017;

namespace DichiarazioniOfflineWPF2017.Validation
{
    /// <summary>
    /// Checks of package creation: the selection, its size and the transformed XML against the
    /// package schema.
    /// </summary>
    public class CreatePackageValidator : ValidationHelper<CreatePackageViewModel>
    {
        /// <summary>
        /// Most declarations one package may hold.
        /// </summary>
        private const int MAX_DICHIARAZIONI_PACCHETTO = 1000;

        public CreatePackageValidator(CreatePackageViewModel target)
            : base(target)
        {
        }

        public override IEnumerable<ValidationError> Validate(List<string> pars)
        {
            using (TraceMonitor Trace = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                if (Model.SelectedDichiarazioni.Count == 0)
                    yield return new ValidationError { FieldName = "PACCHETTO", ErrorMessage = "Selezionare almeno una dichiarazione." };
                if (!Model.DichiarazioniBL.AnagraficaFornitoreExist())
                    yield return new ValidationError { FieldName = "FORNITORE", ErrorMessage = "Inserire i dati del fornitore." };
            }
        }

        public IEnumerable<ValidationError> IsBelowMaxSize(int count)
        {
            if (count > MAX_DICHIARAZIONI_PACCHETTO)
                yield return new ValidationError { FieldName = "PACCHETTO", ErrorMessage = string.Format("Un pacchetto può contenere al massimo {0} dichiarazioni.", MAX_DICHIARAZIONI_PACCHETTO) };
        }

        /// <summary>
        /// Validates the XML against the schema file. The first result lists the code of every
        /// result, each followed by '|'; each result after it is "ERRORE" or "WARNING" (schema
        /// codes with W) with its code and text, so the caller can tell a package with warnings
        /// only from an invalid one.
        /// </summary>
        public IEnumerable<ValidationError> IsValidXml(string xml, string xsdPath)
        {
            using (TraceMonitor Trace = new TraceMonitor(System.Reflection.MethodBase.GetCurrentMethod()))
            {
                List<ValidationError> risultati = new List<ValidationError>();
                List<string> codici = new List<string>();
                XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
                settings.Schemas.Add("", xsdPath);
                XmlReader reader = null;
                settings.ValidationEventHandler += (sender, args) =>
                {
                    string appInfo = args.Message.ToLower().Contains("pattern") ? SchemaDichiarazioniInfo.GetAppInfoErrore(reader) : null;
                    string codice = string.IsNullOrEmpty(appInfo) ? "X" : appInfo.Split('|')[0].Trim();
                    string testo = string.IsNullOrEmpty(appInfo) ? args.Message : appInfo.Trim() + " - " + args.Message;
                    codici.Add(codice);
                    risultati.Add(new ValidationError { FieldName = reader.LocalName, ErrorMessage = (codice.Contains("W") ? "WARNING " : "ERRORE ") + testo });
                };
                try
                {
                    using (reader = XmlReader.Create(new StringReader(xml), settings))
                    {
                        while (reader.Read()) { }
                    }
                }
                catch (XmlException ex)
                {
                    codici.Add("X");
                    risultati.Add(new ValidationError { FieldName = "XML", ErrorMessage = "ERRORE " + ex.Message });
                }
                if (risultati.Count == 0) return risultati;
                risultati.Insert(0, new ValidationError { FieldName = "ESITO VALIDAZIONE", ErrorMessage = "Segnalazioni: " + string.Concat(codici.Select(c => c + "|")) });
                return risultati;
            }
        }
    }
}
