// Stand-in for the outside library ContratoComponentes (not served by any package registry): the
// two helpers its callers use. The namespace ContratoComponentes must hold no type named XML, Log or
// Cadena, which would make the callers' names ambiguous.
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ContratoComponentes
{
    public static class Funciones
    {
        /// <summary>The program's base folder, ending with a separator (callers append names to it).</summary>
        public static string getMainDirectory()
        {
            var d = AppDomain.CurrentDomain.BaseDirectory;
            return d.EndsWith("/") || d.EndsWith("\\") ? d : d + Path.DirectorySeparatorChar;
        }
    }
}

namespace ContratoComponentes.Clases.Funciones
{
    public static class XML
    {
        /// <summary>
        /// Serializes obj with XmlSerializer through a StringWriter (so the declaration says utf-16,
        /// which callers rewrite), declaring the UBL prefixes cbc, cac and ext, and loads it. The
        /// result has no insignificant whitespace. The flag is accepted and not used (the only caller,
        /// the AttachedDocument, passes false).
        /// </summary>
        public static XmlDocument Serializar(object obj, bool flag)
        {
            var prefijos = new XmlSerializerNamespaces();
            prefijos.Add("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            prefijos.Add("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            prefijos.Add("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            using (var texto = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(texto, obj, prefijos);
                var doc = new XmlDocument();
                doc.LoadXml(texto.ToString());
                return doc;
            }
        }
    }
}
