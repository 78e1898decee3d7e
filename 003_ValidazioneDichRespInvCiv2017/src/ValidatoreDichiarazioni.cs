/*
 * Validates declaration XML files first against an embedded XSD and then with a semantic checker.
 * For each file it writes a text report under Controllo\Esito, moves the input into a processed or
 * error folder, and for accepted files builds a compressed transmission package under
 * Controllo\Trasm. Valida handles every .xml in the input folder, ValidaSingoloFile handles one
 * file and returns the outcome name, and ValidaXMLStream validates an in-memory string. While the
 * schema pass reads a file, the XmlReader raises settings_ValidationEventHandler. The handler
 * works through the shared fields reader, appInfoErrore, chiaveDichiarazione and statoValidazione,
 * which the read loop keeps updating, so each notification carries the most recent key seen. The
 * folder-based methods need the path constructor, because only it sets pathInput.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace ValidazioneDichRespInvCiv2017
{
    /// <summary>
    /// Holds per-run state in instance fields and records notifications through Utility's static
    /// members, so one instance runs one validation at a time.
    /// </summary>
    public class ValidatoreDichiarazioni
    {
        /// <summary>
        /// Path of the current report file, also exposed through ResponseFileName; the handler
        /// compares it with the empty string before recording a coded error, and a null value, as
        /// before any file run, passes that check.
        /// </summary>
        public string responseFileName;
        /// <summary>
        /// Error code taken from the schema's appinfo annotation through
        /// SchemaDichiarazioniInfo.GetAppInfoErrore; the read loop and the handler both set it, and
        /// each file run resets it to empty.
        /// </summary>
        string appInfoErrore;
        /// <summary>
        /// Marker passed with tail to HeadAndTailMaker.AddHeaderTailFileStream to wrap the
        /// compressed package.
        /// </summary>
        string head = "<###>";
        /// <summary>
        /// Label that notifications are grouped under: the literal "Fornitore" when that element is
        /// read, or the trimmed inner XML of a Stringa element; the handler replaces a blank value
        /// with "File XML".
        /// </summary>
        string chiaveDichiarazione;
        /// <summary>
        /// The handler overwrites this with the latest schema message, so it holds only the last
        /// one; ValidaSingoloFile then replaces it with a summary phrase or appends exception text.
        /// </summary>
        string erroreValidazione;

        /// <summary>
        /// Outcome of the current file; within the schema pass the handler never lowers it once it
        /// is ErroriBloccanti, and the semantic pass runs only while it is still Valido.
        /// </summary>
        Utility.StatoValidazione statoValidazione = Utility.StatoValidazione.Valido;
        /// <summary>
        /// Set by generaPacchetto and read right after it for the path shown in the report.
        /// </summary>
        string pacchettoFullName;
        /// <summary>
        /// Base folder, always ending in a backslash, under which the Controllo subfolders are
        /// built.
        /// </summary>
        string pathInput;
        /// <summary>
        /// Kept as a field so the handler can inspect the node being validated when an event fires.
        /// </summary>
        XmlReader reader;

        string tail = "<#+#>";
        /// <summary>
        /// Shared by every reader this instance creates, so all files are validated against the
        /// same schema set and handler.
        /// </summary>
        XmlReaderSettings settings;

        /// <summary>
        /// Builds settings for use without an input folder; pathInput stays null and
        /// GeneraPacchetti stays false.
        /// </summary>
        public ValidatoreDichiarazioni()
        {
            try
            {
                System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();

                this.settings = new XmlReaderSettings();
                this.settings.ValidationType = ValidationType.Schema;
                // Lets schemas declared inside the document be used alongside the embedded one.
                this.settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
                // The parameterless constructor loads the V2 schema resource, while the path
                // constructor loads V1; both names hold the same schema file (InvCiv_2017_V1.xsd).
                // Any failure here is swallowed, which leaves settings incomplete.
                this.settings.Schemas.Add("", XmlReader.Create(assem.GetManifestResourceStream("ValidazioneDichRespInvCiv2017.InvCiv_2017_V2.xsd")));
                // With a handler attached, schema errors and warnings do not throw; each one
                // reaches settings_ValidationEventHandler, which sets the outcome. Malformed XML
                // still raises XmlException.
                this.settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(settings_ValidationEventHandler);
            }
            catch (Exception ex)
            { }


        }

        /// <summary>
        /// pathInput must be non-empty, because the last-character check indexes Length - 1.
        /// </summary>
        public ValidatoreDichiarazioni(string pathInput)
        {
            // Guarantees the trailing separator that the later string concatenations rely on, e.g.
            // "C:\in" becomes "C:\in\", so the report folder is "C:\in\Controllo\Esito\".
            if (pathInput[pathInput.Length - 1] != '\\') pathInput += "\\";
            this.pathInput = pathInput;

            System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();

            this.settings = new XmlReaderSettings();
            this.settings.ValidationType = ValidationType.Schema;
            this.settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
            this.settings.Schemas.Add("", XmlReader.Create(assem.GetManifestResourceStream("ValidazioneDichRespInvCiv2017.InvCiv_2017_V1.xsd")));
            // Same handler wiring as the parameterless constructor, so both instances classify
            // events identically.
            this.settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(settings_ValidationEventHandler);

            this.GeneraPacchetti = true;
        }

        public Type Dichiarazioni2015 { get; set; }

        /// <summary>
        /// Holds the last schema message or, after ValidaSingoloFile, its summary phrase or
        /// exception text.
        /// </summary>
        public string ErroreValidazione
        {
            get { return this.erroreValidazione; }
        }

        public bool GeneraPacchetti { get; set; }

        public string ResponseFileName
        {
            get { return this.responseFileName; }
        }

        //validazione multipla XML
        public void Valida()
        {
            // Processes each .xml file directly inside pathInput in turn, catching per-file
            // failures inside the try so the loop continues. createFile and the
            // ValidatoreSemantico constructor run before that try, so a failure there ends the
            // whole run.
            erroreValidazione = string.Empty;
            // Reset once for the whole batch, while ListaNotificheValidazione is reset for each
            // file.
            Utility.ListaNotifichePerPacchetto = new System.Collections.Hashtable();
            // The file list is taken before any file is moved, so moving files does not disturb
            // the loop; subfolders are not searched, and "A.XML" matches because the extension is
            // lower-cased.
            string[] xmlFiles = System.IO.Directory.GetFiles(pathInput)
                .Where(f => System.IO.Path.GetExtension(f).Trim().ToLower() == ".xml").ToArray();

            chiaveDichiarazione = string.Empty;
            // All three output folders hang under pathInput\Controllo; they are created below if
            // absent.
            string responsePath = pathInput + @"Controllo\Esito\";
            string elabPath = pathInput + @"Controllo\Elab\";
            string errorPath = pathInput + @"Controllo\ElabConErrori\";
            ValidatoreSemantico validatoreSemantico;
            string responseFileData = string.Empty;

            if (!Directory.Exists(responsePath)) System.IO.Directory.CreateDirectory(responsePath);
            if (!Directory.Exists(elabPath)) System.IO.Directory.CreateDirectory(elabPath);
            if (!Directory.Exists(errorPath)) System.IO.Directory.CreateDirectory(errorPath);

            foreach (var xmlf in xmlFiles)
            {
                // Tells the general catch whether the failure came while reading, so it can add
                // the element and node to the report.
                bool readerOpened = false;
                // Year from the first Pacchetto element's AnnoCampagna attribute; it stays 0 if
                // none is found, and it selects the package extension in generaPacchetto.
                int anno = 0;
                responseFileData = string.Empty;

                // Per-file reset, so one file's outcome and notifications do not carry into the
                // next.
                statoValidazione = Utility.StatoValidazione.Valido;
                Utility.NomePacchettoInElaborazione = Path.GetFileNameWithoutExtension(xmlf);
                Utility.ListaNotificheValidazione = new System.Collections.Hashtable();
                
                // For an input "D1.xml" the report is Controllo\Esito\D1.txt.
                responseFileName = responsePath + Path.GetFileNameWithoutExtension(xmlf) + ".txt";
                // Creates or empties the report first, so an empty report exists even when later
                // steps fail before writing.
                createFile(responseFileName);
                // Built before reading, but used only if the schema pass leaves the outcome
                // Valido.
                validatoreSemantico = new ValidatoreSemantico(xmlf);

                appInfoErrore = string.Empty;
                try
                {
                    //VALIDAZIONE POSIZIONALE
                    reader = XmlReader.Create(xmlf, settings);
                    // Set only after the reader is created, so a failure in XmlReader.Create is
                    // reported without the node hint.
                    readerOpened = true;
                    // Validation events fire inside Read, so the handler sees the fields as they
                    // stand at that node.
                    while (reader.Read())
                    {
                        
                        // At an end element without an appinfo code the captured code is cleared, so
                        // a pattern error on a start element is reported with its own message and not
                        // with an earlier element's code.
                        if (string.IsNullOrEmpty(SchemaDichiarazioniInfo.GetAppInfoErrore(reader)) && reader.NodeType == XmlNodeType.EndElement)
                        {
                            appInfoErrore = SchemaDichiarazioniInfo.GetAppInfoErrore(reader);
                            if (!string.IsNullOrEmpty(appInfoErrore)) appInfoErrore = appInfoErrore.Trim();
                        }

                        // The anno == 0 guard keeps only the first Pacchetto; a missing attribute
                        // gives null, which Convert.ToInt32 turns into 0, while a non-numeric
                        // value throws and reaches the general catch.
                        if (reader.LocalName == "Pacchetto" && anno==0)
                            anno = Convert.ToInt32(reader.GetAttribute("AnnoCampagna"));
                        else if (reader.LocalName == ("Fornitore"))
                            chiaveDichiarazione = reader.LocalName;
                        else if (reader.LocalName == ("Stringa"))
                        {
                            // ReadInnerXml moves the reader past the whole Stringa element, so the
                            // loop does not revisit that element's content.
                            chiaveDichiarazione = reader.ReadInnerXml();
                            if (!string.IsNullOrEmpty(chiaveDichiarazione)) chiaveDichiarazione = chiaveDichiarazione.Trim();
                        }
                    }
                    // The reader is closed before the file is copied and deleted, so its handle is
                    // released before Delete.
                    readerOpened = false;
                    reader.Close();

                    //VALIDAZIONE SEMANTICA
                    if (statoValidazione == Utility.StatoValidazione.Valido)
                        statoValidazione = validatoreSemantico.Valida();

                    // Schema-valid and semantically valid: package, success report, and the input
                    // moves to Elab. If the schema pass raised only warnings, the semantic pass
                    // was skipped and the ErroriNonBloccanti branch below is taken.
                    if (statoValidazione == Utility.StatoValidazione.Valido)
                    {
                        //Il pacchetto non genera warning e non genera errori parimenti
                        generaPacchetto(xmlf, anno);
                        responseFileData += "00 | Esito Corretto\r\n";
                        responseFileData += "Nessun Errore e Nessun Warning\r\n\r\n";
                        responseFileData += "Il file è stato salvato correttamente nel percorso: " + Path.GetFullPath(pacchettoFullName) + "\r\n\r\n";
                        // Copy with overwrite then delete acts as a move that replaces any
                        // same-named file in Elab.
                        System.IO.File.Copy(xmlf, elabPath + System.IO.Path.GetFileName(xmlf), true);
                        System.IO.File.Delete(xmlf);
                    }
                    else if (statoValidazione == Utility.StatoValidazione.ErroriBloccanti)
                    {
                        //Il pacchetto non genera pacchetto cifrato per la trasmissione

                        responseFileData += "Sono stati riscontrati Errori Bloccanti:\r\n\r\n";
                        // Each non-empty key starts a section whose items follow on lines indented
                        // by three spaces; items under the empty key, such as the handler's
                        // generic lines, are appended without indent. Hashtable enumeration order
                        // is unspecified, so sections need not follow document order.
                        foreach (string chiave in Utility.ListaNotificheValidazione.Keys)
                        {
                            responseFileData += chiave;
                            if (chiave != string.Empty)
                            {
                                foreach (string item in (List<string>)Utility.ListaNotificheValidazione[chiave])
                                {
                                    responseFileData += "\r\n   " + item;
                                }
                                responseFileData += "\r\n";
                            }
                            else
                            {
                                foreach (string item in (List<string>)Utility.ListaNotificheValidazione[chiave])
                                {
                                    // The heading is already in the report here, so every item is
                                    // appended after a line break.
                                    if (responseFileData.Trim().Length > 0) responseFileData += "\r\n" + item;
                                    else responseFileData = item;
                                }
                            }
                        }
                        // Files with blocking errors go to ElabConErrori and get no transmission
                        // package, with or without warnings.
                        System.IO.File.Copy(xmlf, errorPath + System.IO.Path.GetFileName(xmlf), true);
                        System.IO.File.Delete(xmlf);
                    }
                    else if (statoValidazione == Utility.StatoValidazione.ErroriNonBloccanti)
                    {
                        //Il pacchetto GENERA pacchetto cifrato per la trasmissione
                        string s = string.Empty;
                        // The warnings text is built before packaging and is appended only after
                        // the success lines.
                        foreach (string chiave in Utility.ListaNotificheValidazione.Keys)
                        {
                            s += chiave;
                            foreach (string item in (List<string>)Utility.ListaNotificheValidazione[chiave])
                            {
                                s += "\r\n   " + item;
                            }
                            s += "\r\n";
                        }

                        // This outcome still produces the transmission package, and the input
                        // moves to Elab as in the clean case.
                        generaPacchetto(xmlf, anno);
                        responseFileData = responseFileData + "00 | Esito Corretto\r\n" +
                            "Nessun Errore Bloccante\r\n\r\n" +
                            "Il file è stato salvato correttamente nel percorso: " + Path.GetFullPath(pacchettoFullName) + "\r\n\r\n" +
                            "Di seguito vengono riportati i Warning riscontrati:\r\n\r\n" + s;
                        System.IO.File.Copy(xmlf, elabPath + System.IO.Path.GetFileName(xmlf), true);
                        System.IO.File.Delete(xmlf);
                    }
                    else if (statoValidazione == Utility.StatoValidazione.ErroriBloccantiENonBloccanti)
                    {
                        //Il pacchetto non genera pacchetto cifrato per la trasmissione

                        responseFileData += "Sono stati riscontrati Errori Bloccanti e Warning:\r\n\r\n";
                        // Same layout as the blocking-only branch, under a heading that mentions
                        // warnings too.
                        foreach (string chiave in Utility.ListaNotificheValidazione.Keys)
                        {
                            responseFileData += chiave;
                            if (chiave != string.Empty)
                            {
                                foreach (string item in (List<string>)Utility.ListaNotificheValidazione[chiave])
                                {
                                    responseFileData += "\r\n   " + item;
                                }
                                responseFileData += "\r\n";
                            }
                            else
                            {
                                foreach (string item in (List<string>)Utility.ListaNotificheValidazione[chiave])
                                {
                                    if (responseFileData.Trim().Length > 0) responseFileData += "\r\n" + item;
                                    else responseFileData = item;
                                }
                            }
                        }
                        System.IO.File.Copy(xmlf, errorPath + System.IO.Path.GetFileName(xmlf), true);
                        System.IO.File.Delete(xmlf);
                    }

                    // Overwrites the empty report created earlier with the assembled text.
                    StreamWriter w = new StreamWriter(responseFileName);
                    w.Write(responseFileData);
                    w.Close();
                    w.Dispose();
                }
                catch (XmlException xmlex)
                {
                    // Malformed XML: the report gets the file path and parser message, an X30
                    // notification is recorded, and the file moves to ElabConErrori.
                    responseFileData = "Il file '" + Path.GetFullPath(xmlf) + "' presenta errori nella struttura Xml.";
                    StreamWriter w = new StreamWriter(responseFileName);
                    w.Write(responseFileData + "\r\n" + xmlex.Message);
                    w.Close();
                    w.Dispose();
                    Utility.AggiungiErrore("XML-File", "X30 | " + responseFileData, '£', 0);
                    System.IO.File.Copy(xmlf, errorPath + System.IO.Path.GetFileName(xmlf), true);
                    System.IO.File.Delete(xmlf);
                }
                catch (IOException ioex)
                {
                    // The report holds only the I/O message, and the input file is not moved.
                    StreamWriter w = new StreamWriter(responseFileName);
                    w.Write(ioex.Message);
                    w.Close();
                    w.Dispose();
                }
                catch (Exception eex)
                {
                    // Any other failure, including one thrown by generaPacchetto, overwrites the
                    // report with a generic message that includes the last key seen.
                    responseFileData = "Si sono verificati dei problemi imprevisti durante la validazione del file. Chiave: " + chiaveDichiarazione;
                    StreamWriter w = new StreamWriter(responseFileName);
                    w.Write(responseFileData + "\r\n" + eex.Message);
                    // Added only if the failure came while reading, naming the current key and, if
                    // available, the reader's node.
                    if (readerOpened)
                    {
                        if (!string.IsNullOrEmpty(chiaveDichiarazione))
                        {
                            w.Write("\r\n" + "L'elemento " + chiaveDichiarazione + " presenta delle anomalie ");
                            if (reader != null)
                            {
                                w.Write("nel nodo " + reader.LocalName + ". ");
                            }
                        }
                        w.Write("\r\n");
                    }
                    w.Close();
                    w.Dispose();
                }
                finally
                {
                    // Also reached after the normal close in the try; closing an already closed
                    // XmlReader has no further effect.
                    if (reader != null) reader.Close();
                }
            }
        }


        //validazione singolo XML
        public string ValidaSingoloFile(string fullFileName)
        {
            // Validates one file with the same schema and semantic steps as Valida, but it writes
            // a version header, sets ErroreValidazione to a summary, rethrows XmlException and
            // returns the outcome name. It returns an empty string if the semantic validator
            // cannot be built.
            erroreValidazione = string.Empty;
            Utility.ListaNotifichePerPacchetto = new System.Collections.Hashtable();
            chiaveDichiarazione = string.Empty;
            string responsePath = pathInput + @"Controllo\Esito\";
            string elabPath = pathInput + @"Controllo\Elab\";
            string errorPath = pathInput + @"Controllo\ElabConErrori\";
            // Created here as well as in generaPacchetto, so all four output folders exist after
            // any call.
            string trasmPath = pathInput + @"Controllo\Trasm\";

            int anno = 0;
            ValidatoreSemantico validatoreSemantico;
            string responseFileData = string.Empty;
            // Header from the calling assembly's and this assembly's version parts, e.g. Major 1,
            // Revision 3, Build 2 gives "vers. 1 - rev. 3 - build 2".
            string header = "Dichiarazioni di responsabilità (2017) - vers. " + Assembly.GetCallingAssembly().GetName().Version.Major.ToString() + " - rev. " + Assembly.GetCallingAssembly().GetName().Version.Revision.ToString() + " - build " + Assembly.GetCallingAssembly().GetName().Version.Build.ToString() + " (Validatore - vers. " + Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + " - rev. " + Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString() + " - build " + Assembly.GetExecutingAssembly().GetName().Version.Build.ToString() + ")" + "\r\n\r\n";

            // Same role as in Valida: selects the node hint in the general catch.
            bool readerOpened = false;
            
            if (!Directory.Exists(responsePath)) System.IO.Directory.CreateDirectory(responsePath);
            if (!Directory.Exists(elabPath)) System.IO.Directory.CreateDirectory(elabPath);
            if (!Directory.Exists(errorPath)) System.IO.Directory.CreateDirectory(errorPath);
            if (!Directory.Exists(trasmPath)) System.IO.Directory.CreateDirectory(trasmPath);
            
            {
                //validazione singola
                statoValidazione = Utility.StatoValidazione.Valido;
                Utility.NomePacchettoInElaborazione = Path.GetFileNameWithoutExtension(fullFileName);
                Utility.ListaNotificheValidazione = new System.Collections.Hashtable();
                responseFileName = responsePath + Path.GetFileNameWithoutExtension(fullFileName) + ".txt";
                createFile(responseFileName);
                //validazione semantica
                try
                {
                    // On failure the method returns an empty string, leaving the report empty and
                    // the file in place.
                    validatoreSemantico = new ValidatoreSemantico(fullFileName);
                }
                catch (Exception ex)
                {
                    return string.Empty;
                }

                appInfoErrore = string.Empty;
                try
                {
                    //validazione posizionale
                    reader = XmlReader.Create(fullFileName, settings);

                    readerOpened = true;
                    while (reader.Read())
                    {
                        
                        // Same capture and clearing of the appinfo code as in Valida, so the
                        // handler sees identical state.
                        if (string.IsNullOrEmpty(SchemaDichiarazioniInfo.GetAppInfoErrore(reader)) && reader.NodeType == XmlNodeType.EndElement)
                        {
                            appInfoErrore = SchemaDichiarazioniInfo.GetAppInfoErrore(reader);
                            if (!string.IsNullOrEmpty(appInfoErrore)) appInfoErrore = appInfoErrore.Trim();
                        }

                        // Same year and key tracking as in Valida.
                        if (reader.LocalName == "Pacchetto" && anno == 0)
                            anno = Convert.ToInt32(reader.GetAttribute("AnnoCampagna"));
                        else if (reader.LocalName == ("Fornitore"))
                            chiaveDichiarazione = reader.LocalName;
                        else if (reader.LocalName == ("Stringa"))
                        {
                            chiaveDichiarazione = reader.ReadInnerXml();
                            if (!string.IsNullOrEmpty(chiaveDichiarazione)) chiaveDichiarazione = chiaveDichiarazione.Trim();
                        }
                    }
                    readerOpened = false;
                    // Released before the file is moved at the end of the try.
                    reader.Close();
                    //in caso di assenza errori, processa semanticamente il file XML
                    if (statoValidazione == Utility.StatoValidazione.Valido)
                    {
                        // The semantic pass runs only if the schema pass left the outcome Valido;
                        // its result picks the report layout.
                        statoValidazione = validatoreSemantico.Valida();
                        switch (statoValidazione)
                        {
                            case Utility.StatoValidazione.Valido:
                                generaPacchetto(fullFileName, anno);
                                responseFileData += "00 | Esito Corretto\r\n";
                                responseFileData += "Nessun Errore e Nessun Warning\r\n\r\n";
                                responseFileData += "Il file è stato salvato correttamente nel percorso: " + Path.GetFullPath(pacchettoFullName) + "\r\n\r\n";
                                break;

                            case Utility.StatoValidazione.ErroriBloccanti:
                                //Il pacchetto non genera pacchetto cifrato per la trasmissione
                                responseFileData += "Sono stati riscontrati Errori Bloccanti:\r\n\r\n";
                                foreach (string chiave in Utility.ListaNotificheValidazione.Keys)
                                {
                                    responseFileData += chiave;

                                    if (chiave != string.Empty)
                                    {
                                        foreach (string item in (List<string>)Utility.ListaNotificheValidazione[chiave])
                                        {
                                            // Unlike Valida, each item ends with its own line
                                            // break.
                                            responseFileData += "\r\n   " + item + "\r\n";
                                        }
                                    }
                                    else
                                    {
                                        foreach (string item in (List<string>)Utility.ListaNotificheValidazione[chiave])
                                        {
                                            if (responseFileData.Trim().Length > 0) responseFileData += "\r\n" + item;
                                            else responseFileData = item;
                                        }
                                    }
                                }
                                // Replaces the last schema message with a summary that the caller
                                // can read through ErroreValidazione.
                                erroreValidazione = "SONO STATI RISCONTRATI ERRORI BLOCCANTI";
                                break;

                            case Utility.StatoValidazione.ErroriNonBloccanti:
                                //Il pacchetto GENERA pacchetto cifrato per la trasmissione
                                string s1 = string.Empty;
                                // Every key, including the empty one, gets the same indented
                                // layout in this warnings text.
                                foreach (string chiave in Utility.ListaNotificheValidazione.Keys)
                                {
                                    s1 += chiave;

                                    foreach (string item in (List<string>)Utility.ListaNotificheValidazione[chiave])
                                    {
                                        s1 += "\r\n   " + item + "\r\n";
                                    }
                                }
                                // Warnings alone still produce the package.
                                generaPacchetto(fullFileName, anno);
                                responseFileData = responseFileData + "00 | Esito Corretto\r\n" +
                                    "Nessun Errore Bloccante\r\n\r\n" +
                                    "Il file è stato salvato correttamente nel percorso: " + Path.GetFullPath(pacchettoFullName) + "\r\n\r\n" +
                                    "Di seguito vengono riportati i Warning riscontrati:\r\n\r\n" + s1;
                                erroreValidazione = "SONO STATI RISCONTRATI WARNINGS - NON BLOCCANTI";
                                break;
                            case Utility.StatoValidazione.ErroriBloccantiENonBloccanti:
                                //Il pacchetto non genera pacchetto cifrato per la trasmissione

                                responseFileData += "Sono stati riscontrati Errori Bloccanti e Warning:\r\n\r\n";
                                foreach (string chiave in Utility.ListaNotificheValidazione.Keys)
                                {
                                    responseFileData += chiave;

                                    if (chiave != string.Empty)
                                    {
                                        foreach (string item in (List<string>)Utility.ListaNotificheValidazione[chiave])
                                        {
                                            responseFileData += "\r\n   " + item + "\r\n";
                                        }
                                    }
                                    else
                                    {
                                        foreach (string item in (List<string>)Utility.ListaNotificheValidazione[chiave])
                                        {
                                            if (responseFileData.Trim().Length > 0) responseFileData += "\r\n" + item;
                                            else responseFileData = item;
                                        }
                                    }
                                }
                                erroreValidazione = "SONO STATI RISCONTRATI ERRORI BLOCCANTI E WARNINGS";
                                break;
                        }
                    }
                    else
                    {
                        // A schema pass that ended in any state other than Valido, warnings-only
                        // included, lands here. The report shows ErroreValidazione, which holds
                        // only the last schema message, and no package is made.
                        responseFileData += "IL FILE NON E' FORMALMENTE CORRETTO RISPETTO ALLO SCHEMA XSD:\r\n\r\n";
                        responseFileData += this.ErroreValidazione;
                    }
                    //in ogni caso si copiano e si incollano i file per evitare misunderstanding.
                    System.IO.File.Copy(fullFileName, errorPath + System.IO.Path.GetFileName(fullFileName), true);
                    System.IO.File.Delete(fullFileName);

                    // Only this normal path puts the header before the report; the catch paths
                    // write without it.
                    StreamWriter w = new StreamWriter(responseFileName);
                    w.Write(header + responseFileData);
                    w.Close();
                    w.Dispose();

                }
                catch (XmlException xmlex)
                {
                    // The report and ErroreValidazione both get the parser message, an X30
                    // notification is recorded, and the exception goes to the caller with the file
                    // left unmoved.
                    responseFileData = "Il file '" + Path.GetFullPath(fullFileName) + "' presenta errori nella struttura Xml.";
                    StreamWriter w = new StreamWriter(responseFileName);
                    w.Write(responseFileData + "\r\n" + xmlex.Message);
                    w.Close();
                    w.Dispose();

                    erroreValidazione = erroreValidazione + responseFileData + "\r\n" + xmlex.Message;
                    Utility.AggiungiErrore("XML-File", "X30 | " + responseFileData, '£', 0);
                    throw xmlex;
                }
                catch (IOException ioex)
                {
                    // The I/O message goes to both the report and ErroreValidazione, and the
                    // method returns "ErroriBloccanti".
                    StreamWriter w = new StreamWriter(responseFileName);
                    w.Write(ioex.Message);
                    w.Close();
                    w.Dispose();
                    erroreValidazione = erroreValidazione + ioex.Message;
                    statoValidazione = Utility.StatoValidazione.ErroriBloccanti;
                }
                catch (Exception eex)
                {
                    // Like Valida's general catch, and it also sets a blocking outcome so the
                    // return value reports failure.
                    responseFileData = "Si sono verificati dei problemi imprevisti durante la validazione del file. Chiave: " + chiaveDichiarazione;

                    StreamWriter w = new StreamWriter(responseFileName);
                    w.Write(responseFileData + "\r\n" + eex.Message);
                    if (readerOpened)
                    {
                        if (!string.IsNullOrEmpty(chiaveDichiarazione))
                        {
                            w.Write("\r\n" + "L'elemento " + chiaveDichiarazione + " presenta delle anomalie ");
                            if (reader != null)
                            {
                                w.Write("nel nodo " + reader.LocalName + ". ");
                            }
                        }
                        w.Write("\r\n");
                    }
                    w.Close();
                    w.Dispose();

                    erroreValidazione = erroreValidazione + responseFileData + "\r\n";
                    statoValidazione = Utility.StatoValidazione.ErroriBloccanti;
                }
                finally
                {
                    if (reader != null) reader.Close();
                }
            }

            // Returns the enum member's name, e.g. "ErroriNonBloccanti".
            return Convert.ToString(statoValidazione);
        }

        /// <summary>
        /// Runs only the schema pass on an in-memory string: no report, no files, no semantic
        /// check. It returns true only if the outcome stays Valido, and exceptions reach the
        /// caller. The Utility collections are not reset here, so notifications join whatever
        /// collections are current.
        /// </summary>
        public bool ValidaXMLStream(string xml)
        {
            try
            {
                erroreValidazione = string.Empty;
                statoValidazione = Utility.StatoValidazione.Valido;
                chiaveDichiarazione = string.Empty;
                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                Byte[] encodedBytes = ascii.GetBytes(xml);
                // Encoding to ASCII replaces each non-ASCII character with '?', so "è" reaches the
                // reader as "?".
                xml = System.Text.Encoding.UTF8.GetString(encodedBytes);
                reader = XmlReader.Create(new StringReader(xml), this.settings);
                // The empty body exists only to drive Read until the end, so every validation
                // event fires.
                do
                {
                } while (reader.Read());
                return statoValidazione == Utility.StatoValidazione.Valido;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// File.Create empties an existing file, and closing at once lets a StreamWriter open the
        /// path later.
        /// </summary>
        private void createFile(string fileName)
        {
            FileStream FS = File.Create(fileName);
            FS.Close();
        }

        /// <summary>
        /// Compresses the input to a temporary .cmp file, wraps it with head and tail into the
        /// package, then deletes the temporary file.
        /// </summary>
        private void generaPacchetto(string filePath, int anno)
        {
            //prepara un pacchetto M6C 2017 e lo distingue da uno M5C
            string trasmPath = pathInput + @"Controllo\Trasm\";
            // "hh" is the 12-hour clock, so afternoon hours appear as 01 to 12 in the temporary
            // name.
            string dtm = DateTime.Now.ToString("ddMMyyyy_hhmmss");
            string gzipFile = trasmPath + dtm + ".cmp";
            // Anno 2016 gives .M5C, and any other value, including 0, gives .M6C; e.g. D1.xml for
            // 2017 becomes Controllo\Trasm\D1.M6C.
            pacchettoFullName = trasmPath + Path.GetFileNameWithoutExtension(filePath) + @".M6C";
            if (anno == 2016) pacchettoFullName = trasmPath + Path.GetFileNameWithoutExtension(filePath) + @".M5C";
            if (!Directory.Exists(trasmPath)) System.IO.Directory.CreateDirectory(trasmPath);
            try
            {
                GZipCompressor.Compress(filePath, gzipFile);
                HeadAndTailMaker.AddHeaderTailFileStream(gzipFile, pacchettoFullName, head, tail);
                // Reached only on success, so a failure leaves the .cmp file in Trasm.
                System.IO.File.Delete(gzipFile);
            }
            catch (Exception ex)
            {
                // On failure the report holds the exception message, and the caller reports the
                // error in place of the package.
                StreamWriter w = new StreamWriter(responseFileName);
                w.Write(ex.Message);
                w.Close();
                w.Dispose();
                // In both callers the package call comes before the file move, so after this
                // rethrow the input file stays where it was.
                throw;
            }
        }

        /// <summary>
        /// Severity is not consulted; whether the message contains "pattern" in any letter case
        /// decides the path.
        /// </summary>
        private void settings_ValidationEventHandler(object sender, ValidationEventArgs args)
        {
            erroreValidazione = args.Message;
            if (args.Message.ToLower().Contains("pattern"))
            {
                // The appinfo code is read off the node being validated; on a start element (an
                // attribute error) the code captured earlier in the read loop is reused.
                if (reader.NodeType != XmlNodeType.Element)
                {
                    appInfoErrore = SchemaDichiarazioniInfo.GetAppInfoErrore(reader);
                }
                // A code containing "W" marks a warning unless the outcome is already blocking;
                // e.g. a W code first gives ErroriNonBloccanti, a later code without W gives
                // ErroriBloccanti, and a W after that leaves it blocking.
                if (!string.IsNullOrEmpty(appInfoErrore))
                {
                    if (responseFileName != string.Empty && appInfoErrore != null)
                    {
                        if (appInfoErrore.Contains("W") && statoValidazione != Utility.StatoValidazione.ErroriBloccanti)
                        {
                            statoValidazione = Utility.StatoValidazione.ErroriNonBloccanti;
                        }
                        else
                        {
                            statoValidazione = Utility.StatoValidazione.ErroriBloccanti;
                        }
                        Utility.AggiungiErrore(chiaveDichiarazione, appInfoErrore, '£', 0);
                    }
                }
                else
                {
                    // With no key captured yet, the notification is filed under "File XML".
                    if (chiaveDichiarazione.Trim() == "")
                    {
                        chiaveDichiarazione = "File XML";
                    }
                    // With no appinfo code, the raw schema message is recorded and the outcome
                    // becomes blocking.
                    appInfoErrore = args.Message;
                    statoValidazione = Utility.StatoValidazione.ErroriBloccanti;
                    Utility.AggiungiErrore(chiaveDichiarazione, appInfoErrore, '£', 0);
                }
              
            }
            else
            {
                // The generic heading lines are added only while the outcome is not yet blocking,
                // so they normally appear once per file under the empty key.
                if (statoValidazione != Utility.StatoValidazione.ErroriBloccanti)
                {
                    Utility.AggiungiErrore(string.Empty, "Documento XML non conforme allo schema ", '£', 0);
                    Utility.AggiungiErrore(string.Empty, "\r\n", '£', 0);
                }
                statoValidazione = Utility.StatoValidazione.ErroriBloccanti;
                // Here the code is read off the current node whatever its type, and it prefixes
                // the message as "code - message".
                string tAppInfoErrore = SchemaDichiarazioniInfo.GetAppInfoErrore(reader);

                if (!string.IsNullOrEmpty(tAppInfoErrore))
                {
                    Utility.AggiungiErrore(chiaveDichiarazione, tAppInfoErrore.Trim() + " - " + args.Message, '£', 0);
                    Utility.AggiungiErrore(string.Empty, "\r\n", '£', 0);
                }
                else
                {
                    Utility.AggiungiErrore(chiaveDichiarazione, args.Message, '£', 0);
                    Utility.AggiungiErrore(string.Empty, "\r\n", '£', 0);
                }
            }
        }
    }
}
