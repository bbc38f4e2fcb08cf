using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CymeZa.Funciones
{
    /// <summary>
    /// Serializa los modelos UBL y de nomina. El texto sale de un StringWriter, por eso su
    /// declaracion dice utf-16; quien lo guarda la cambia a utf-8.
    /// </summary>
    public static class XML
    {
        /// <param name="tipoDoc">Tipo del documento (TipDoc, "NOMINA", "AJUSTENOMINA")</param>
        /// <param name="prefijosDian">Declara tambien en la raiz los prefijos de extensiones y firma</param>
        public static XmlDocument Serializar<T>(T obj, string tipoDoc, bool prefijosDian)
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            ns.Add("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            ns.Add("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            if (prefijosDian)
            {
                ns.Add("sts", "dian:gov:co:facturaelectronica:Structures-2-1");
                ns.Add("ds", "http://www.w3.org/2000/09/xmldsig#");
                ns.Add("xades", "http://uri.etsi.org/01903/v1.3.2#");
                ns.Add("xades141", "http://uri.etsi.org/01903/v1.4.1#");
                ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            }
            using (var texto = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(texto, obj, ns);
                var documento = new XmlDocument();
                documento.LoadXml(texto.ToString());
                return documento;
            }
        }

        /// <summary>
        /// El contenedor AttachedDocument, con los prefijos UBL solamente
        /// </summary>
        public static XmlDocument SerializarAttach(object obj)
        {
            return Serializar(obj, null, false);
        }
    }
}
