/*
 * Finds the error text kept in the schema for the node the reader is on. It takes the attribute's
 * type, else the reader's schema type, else the element's type, then walks that simple type and
 * its simple base types. It gives null when the reader has no schema info or no annotated pattern
 * facet is found.
 */
using System.Xml;
using System.Xml.Schema;

namespace ValidazioneDichRespInvCiv2017
{
    /// <summary>
    /// Legge dallo schema il codice d'errore ("codice | testo") annotato nell'xs:appinfo del
    /// facet pattern del nodo che il reader sta validando.
    /// </summary>
    public static class SchemaDichiarazioniInfo
    {
        public static string GetAppInfoErrore(XmlReader reader)
        {
            IXmlSchemaInfo info = reader.SchemaInfo;
            if (info == null) return null;
            XmlSchemaType tipo = info.SchemaAttribute != null ? info.SchemaAttribute.AttributeSchemaType : info.SchemaType;
            if (tipo == null && info.SchemaElement != null) tipo = info.SchemaElement.ElementSchemaType;
            for (XmlSchemaSimpleType semplice = tipo as XmlSchemaSimpleType; semplice != null; semplice = semplice.BaseXmlSchemaType as XmlSchemaSimpleType)
            {
                XmlSchemaSimpleTypeRestriction restrizione = semplice.Content as XmlSchemaSimpleTypeRestriction;
                // Lists and unions have no restriction content; continue still runs the loop step,
                // so the search moves on to the base type.
                if (restrizione == null) continue;
                foreach (XmlSchemaObject facet in restrizione.Facets)
                {
                    XmlSchemaPatternFacet pattern = facet as XmlSchemaPatternFacet;
                    if (pattern == null || pattern.Annotation == null) continue;
                    foreach (XmlSchemaObject item in pattern.Annotation.Items)
                    {
                        XmlSchemaAppInfo appInfo = item as XmlSchemaAppInfo;
                        if (appInfo == null || appInfo.Markup == null) continue;
                        // Returns the first markup node, whether element or text; an appinfo with
                        // empty markup is skipped.
                        foreach (XmlNode nodo in appInfo.Markup) return nodo.InnerText;
                    }
                }
            }
            return null;
        }
    }
}
