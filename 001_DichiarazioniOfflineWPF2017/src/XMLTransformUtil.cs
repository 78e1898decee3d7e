/*
 * Applies an XSLT stylesheet, given as a string, to an XML string and returns the output as a
 * string. The stylesheet is compiled again on every call.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.IO;


namespace DichiarazioniOfflineWPF2017
{
    public static class XMLTransformUtil
    {
        /// <summary>
        /// Trasforma l xml con l xsl passato come parametro
        /// </summary>
        public static string XmlTransorm(string xmlInput, string xslInput)
        {
            // Any failure, including a malformed XML or XSL string, is rethrown as a generic
            // Exception with an Italian message and the original exception as InnerException.
            try
            {
                var stringWriter = new StringWriter();
                var xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Encoding = System.Text.Encoding.UTF8;

                using (var xslReader = XmlReader.Create(new StringReader(xslInput)))
                {
                    using (var xmlReader = XmlReader.Create(new StringReader(xmlInput)))
                    {
                        using (var xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                        {

                            var xslCompiled = new XslCompiledTransform();
                            // Load receives no XsltSettings or resolver, so the default XSLT
                            // settings apply.
                            xslCompiled.Load(xslReader);
                            xslCompiled.Transform(xmlReader, xmlWriter);
                        }
                    }
                }

                // The writer has already been disposed here, so its output is flushed into
                // stringWriter before the string is read.
                return stringWriter.ToString();
            }
            catch (Exception Ex)
            {
                throw new Exception("Si è verificato un erore in fase di trasformazione dell'xml.", Ex);
            }
        }
    }
}
