/*
 * Sets up a validator's shared state: the constructor loads the document to check and the embedded
 * Comuni.xml resource, and any failure leaves both documents null, so later code must test for
 * null before using them.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ValidazioneDichRespInvCiv2017
{
    public partial class ValidatoreSemantico
    {
        private bool _IsSollecito;
        /// <summary>
        /// Two-digit year: the default 17 gives a GetAnnoPrecedente of 16.
        /// </summary>
        private int _GetAnnoCorrente = 17;
        private bool flagPresenzaErroriBloccanti = false;
        private bool flagPresenzaErroriNonBloccanti = false;

        public ValidatoreSemantico(string xmlPath)
        {
            this.xmlPath = xmlPath;
            try
            {
                try
                {
                    xmlDoc = XDocument.Load(xmlPath);
                }
                catch (Exception)
                {
                    // The same string is tried as XML text when loading it as a path or URI
                    // throws.
                    xmlDoc = XDocument.Parse(xmlPath);
                }
                assembly = Assembly.GetExecutingAssembly();
                

                readerComuni = XmlReader.Create(assembly.GetManifestResourceStream("ValidazioneDichRespInvCiv2017.Comuni.xml"));

                xmlComuni = XDocument.Load(readerComuni);
            }
            catch (Exception)
            {
                // This also covers a missing resource, since XmlReader.Create rejects a null
                // stream; xmlPath stays set.
                xmlDoc = null;
                xmlComuni = null;
            }
        }

        public int GetAnnoCorrente
        {
            get { return _GetAnnoCorrente; }
            set { _GetAnnoCorrente = value; }
        }

        public int GetAnnoPrecedente
        {
            // This is computed on each read, so it follows any later change to GetAnnoCorrente.
            get { return _GetAnnoCorrente - 1; }
        }
        public bool IsSollecito
        {
            get { return _IsSollecito; }
            set { _IsSollecito = value; }
        }


        private System.Reflection.Assembly assembly;
        private XmlReader readerComuni;
        private XDocument xmlComuni;
        private XDocument xmlDoc;
		private string xmlPath;
    }
}
