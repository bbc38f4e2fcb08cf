/*
 * Exercises how XmlSoap_Utilidades reads DIAN SOAP replies and builds the signed AttachedDocument
 * container. The accepted-invoice fixture FacturaAceptada goes through both reply readers, then
 * into AttachedDocument, and the resulting text into FirmarAttachedDocument. Dian builds rejected
 * replies with a chosen status code. Errores adds two error messages, so the tests can compare how
 * the invoice reader and the event reader phrase a rejection.
 */
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using CymeZa.Utilities.XmlSoap;
using Xunit;

namespace EInvoice.Tests
{
    public class RespuestasTests
    {
        /// <summary>
        /// One shared reader serves every test in this class.
        /// </summary>
        private static readonly XmlSoap_Utilidades Soap = new XmlSoap_Utilidades();

        /// <summary>A DIAN reply: IsValid false, the code, a description, the document key and what else is given.</summary>
        private static string Dian(string codigo, string otros = "") =>
            "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"><s:Body><SendBillSyncResponse xmlns=\"http://wcf.dian.colombia\">" +
            "<SendBillSyncResult xmlns:b=\"http://schemas.datacontract.org/2004/07/DianResponse\" xmlns:c=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\">" +
            otros + "<b:IsValid>false</b:IsValid><b:StatusCode>" + codigo + "</b:StatusCode><b:StatusDescription>Descripción</b:StatusDescription>" +
            "<b:StatusMessage/><b:XmlDocumentKey>clave</b:XmlDocumentKey></SendBillSyncResult></SendBillSyncResponse></s:Body></s:Envelope>";

        // DIAN sends every rule message in one ErrorMessage, one c:string each.
        private const string Errores = "<b:ErrorMessage>Regla: FAD06, Rechazo: A</b:ErrorMessage><b:ErrorMessage>Regla: FAJ43b, Rechazo: B</b:ErrorMessage>";

        /// <summary>
        /// Covers the accepted path end to end: read the reply, build the container, sign it, and
        /// check the signature.
        /// </summary>
        [Fact]
        public void Respuestas_FacturaAceptada_ContenedorFirmado()
        {
            var reply = FacturaAceptada.Respuesta;
            var cufe = FacturaAceptada.Cufe;

            // The invoice reader keeps the full status message, trailing newlines included. The
            // event reader below keeps only the first line and exposes the whole reply as
            // NodoRespuesta.
            var factura = Soap.ValidarResDianFactura(reply);
            Assert.True(factura.IsValid);
            Assert.Equal(new[] { "00", "Procesado Correctamente.\nLa Factura electrónica SETP990000777, ha sido autorizada.\n" }, new[] { factura.Codigo, factura.Comentario });
            // The invoice result's NodoRespuesta holds a document whose UUID equals the CUFE.
            Assert.Equal(cufe, FacturaAceptada.V(factura.NodoRespuesta, "UUID"));
            var evento = Soap.ValidarResDianEventos(reply);
            Assert.True(evento.IsValid);
            Assert.Equal(new[] { "00", "Procesado Correctamente.", cufe, reply }, new[] { evento.Codigo, evento.Comentario, evento.CUFE, evento.NodoRespuesta });

            // Drops the first character and the last four, e.g. a 10-character name keeps
            // positions 1–5.
            var nombre = FacturaAceptada.Zip.Substring(1, FacturaAceptada.Zip.Length - 5);
            var contenedor = Soap.AttachedDocument(reply, FacturaAceptada.NombreXml, FacturaAceptada.Xml, nombre, false, Comun.Adquiriente(), Comun.Facturador());

            var d = XDocument.Parse(contenedor);
            // Matches by local name only, so namespace prefixes don't matter; ElementAt throws if
            // there are fewer than i+1 matches.
            string V(string n, int i = 0) => d.Descendants().Where(e => e.Name.LocalName == n).ElementAt(i).Value;
            // IDs: the container's, then the two TaxScheme IDs, then the DocumentReference's.
            Assert.Equal(new[] { "ad" + nombre, "SETP990000777", "SETP990000777", cufe, "02" },
                new[] { V("ID"), V("ParentDocumentID"), V("ID", 3), V("UUID"), V("ValidationResultCode") });
            // Single also proves the container has exactly one UUID element.
            Assert.Equal("CUFE-SHA384", (string)d.Descendants().Single(e => e.Name.LocalName == "UUID").Attribute("schemeName"));
            Assert.Equal(new[] { "900373115", "800197268" }, new[] { V("CompanyID"), V("CompanyID", 1) });
            // The first Description carries the original invoice XML as text, and the second
            // carries the DIAN response node.
            Assert.Equal(new[] { FacturaAceptada.Xml, factura.NodoRespuesta }, new[] { V("Description"), V("Description", 1) });

            // The check runs over the UTF-8 bytes of the signed text, so any re-encoding after
            // signing would break it.
            var texto = Soap.FirmarAttachedDocument(contenedor, Comun.Certificado, Comun.Clave);
            Assert.True(Comun.FirmaValida(Encoding.UTF8.GetBytes(texto)));
            var firmado = new XmlDocument();
            firmado.LoadXml(texto);
            // The signed output must contain no element named "u".
            Assert.Empty(firmado.GetElementsByTagName("u"));
            var contenido = firmado.GetElementsByTagName("ExtensionContent", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2").Cast<XmlNode>().Single();
            // ExtensionContent must hold exactly one child, the XML-DSig Signature element.
            Assert.Equal(new[] { SignedXml.XmlDsigNamespaceUrl + "Signature" }, contenido.ChildNodes.Cast<XmlNode>().Select(n => n.NamespaceURI + n.LocalName));
        }

        [Fact]
        public void ValidarResDianEventos_89YListaDeErrores()
        {
            // Without an error list, the comment is the StatusDescription and the CUFE is the
            // XmlDocumentKey.
            var r = Soap.ValidarResDianEventos(Dian("89"));
            Assert.False(r.IsValid);
            Assert.Equal(new[] { "89", "Descripción", "clave" }, new[] { r.Codigo, r.Comentario, r.CUFE });

            r = Soap.ValidarResDianEventos(Dian("99", Errores));
            // With errors, messages are joined by "//-//" and followed by " CUDE: " plus the key;
            // the invoice reader uses "CUFE" instead.
            Assert.Equal(new[] { "99", "Regla: FAD06, Rechazo: A//-//Regla: FAJ43b, Rechazo: B CUDE: clave", "clave" }, new[] { r.Codigo, r.Comentario, r.CUFE });
        }

        [Fact]
        public void ValidarResDianFactura_RechazosYSinRespuesta()
        {
            // Codes 90, 99 and 2 ignore the error list, keeping only the description and no
            // response node.
            foreach (var codigo in new[] { "90", "99", "2" })
            {
                var r = Soap.ValidarResDianFactura(Dian(codigo, Errores));
                Assert.Equal(new[] { codigo, "Descripción" }, new[] { r.Codigo, r.Comentario });
                Assert.Null(r.NodoRespuesta);
            }

            // Other codes: the error list and the CUFE, cut to 2999 characters past 3000.
            Assert.Equal("Regla: FAD06, Rechazo: A//-//Regla: FAJ43b, Rechazo: B CUFE: clave", Soap.ValidarResDianFactura(Dian("66", Errores)).Comentario);
            var largo = Soap.ValidarResDianFactura(Dian("66", "<b:ErrorMessage>" + new string('x', 3100) + "</b:ErrorMessage>"));
            // The 3100-character message comes back as 2999 x's, with no key suffix.
            Assert.Equal(new string('x', 2999), largo.Comentario);

            // No reply, or a SOAP fault without the DianResponse fields.
            foreach (var reply in new[] { null, "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"><s:Body><s:Fault/></s:Body></s:Envelope>" })
            {
                var r = Soap.ValidarResDianFactura(reply);
                Assert.False(r.IsValid);
                // A missing reply and a bare Fault both produce the same "-1" result.
                Assert.Equal(new[] { "-1", "Revisar log, no hay respuesta de la DIAN" }, new[] { r.Codigo, r.Comentario });
            }
        }
    }
}
