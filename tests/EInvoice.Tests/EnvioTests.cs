/*
 * Tests Envelope against the SOAP endpoint configured in Cliente. The cases are EnviarV2 in
 * production and habilitation, EnviarNomina, the legacy Enviar, a zip altered after signing, and
 * how the AttachedDocument container derives its ID and UUID scheme. Each test builds a fresh
 * document through Comun, signs and zips it with GenerarZip, and wraps it in an Envelope with a
 * ClienteSOAP. It then parses NodoRespuesta or inspects the client's last request. The static
 * constructor calls Comun.IniciarServicios once, before any test of the class runs.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CymeZa.Clases.SOAP_XML;
using CymeZa.Clases.Ubl_XML;
using CymeZa.Funciones;
using Xunit;

namespace EInvoice.Tests
{
    public class EnvioTests
    {
        static EnvioTests() => Comun.IniciarServicios();

        // A blank test-set id selects production; any other value, habilitation.
        private static ClienteSOAP Cliente(string setPruebas = "") =>
            new ClienteSOAP("https://vpfe.dian.gov.co/WcfDianCustomerServices.svc", "", "Post", "sw-1", "12345", "clave", setPruebas, "", "", false, "");

        /// <summary>
        /// The XML name defaults to the document's NameArchivo plus ".xml". Passing another name
        /// changes what the container derives from it, as the last test shows.
        /// </summary>
        private static Envelope Sobre(Factura f, string zip, ClienteSOAP c, string nombreXml = null) =>
            new Envelope(f.Consecutivo, zip, f.FechaCargue, f.Proveedor, f.XmlEnviado, nombreXml ?? f.NameArchivo + ".xml", false, c, f.Cliente);

        /// <summary>
        /// Returns the path of the signed zip, written into a new folder from Comun.Carpeta; the
        /// certificate path is given without an extension.
        /// </summary>
        private static string Zip(Factura f) => f.GenerarZip(Comun.Carpeta(), Comun.Certificado);

        /// <summary>
        /// Matches on local name only, ignoring namespaces, and throws if there is no such element.
        /// </summary>
        private static XElement Uno(XContainer x, string nombre) => x.Descendants().First(e => e.Name.LocalName == nombre);

        // The AttachedDocument's two CDATA sections: the sent document and the ApplicationResponse.
        private static (string enviado, XElement respuesta) Cdatas(XDocument ad)
        {
            // Single throws unless every Description holds exactly one CDATA node; the count check
            // then requires exactly two. The first is returned as text and the second is parsed as
            // XML.
            var textos = ad.Descendants().Where(e => e.Name.LocalName == "Description").Select(d => d.Nodes().OfType<XCData>().Single().Value).ToList();
            Assert.Equal(2, textos.Count);
            return (textos[0], XElement.Parse(textos[1]));
        }

        [Fact]
        public void EnviarV2_Produccion_ContenedorConRespuestaYFactura()
        {
            var f = Comun.NuevaFactura();

            // Cliente() leaves the test-set id blank, so this goes the production way.
            var r = Sobre(f, Zip(f), Cliente()).EnviarV2();

            Assert.True(r.IsValid, r.Comentario);
            Assert.Equal("00", r.Codigo);
            var ad = XDocument.Parse(r.NodoRespuesta);
            Assert.Equal("AttachedDocument", ad.Root.Name.LocalName);
            // In production the profile is "1" and the parent document is the invoice number.
            Assert.Equal(new[] { "1", "SETP990000001" }, new[] { "ProfileExecutionID", "ParentDocumentID" }.Select(n => Uno(ad, n).Value));
            Assert.Equal(f.UUID, Uno(ad, "UUID").Value);
            var (enviado, respuesta) = Cdatas(ad);
            // The first CDATA must equal XmlEnviado decoded from base64 as UTF-8, character for
            // character.
            Assert.Equal(Encoding.UTF8.GetString(Convert.FromBase64String(f.XmlEnviado)), enviado);
            Assert.Equal("ApplicationResponse", respuesta.Name.LocalName);
            // The ApplicationResponse refers back to the invoice through its own DocumentReference
            // UUID.
            Assert.Equal(f.UUID, Uno(Uno(respuesta, "DocumentReference"), "UUID").Value);
        }

        [Fact]
        public void EnviarV2_Habilitacion_SetDePruebasYConsultaDelZip()
        {
            var f = Comun.NuevaFactura();
            var cliente = Cliente("set-pruebas-1");

            var r = Sobre(f, Zip(f), cliente).EnviarV2();

            Assert.True(r.IsValid, r.Comentario);
            Assert.Equal("00", r.Codigo);
            // The last request is the GetStatusZip poll, only made for the ZipKey of SendTestSetAsync.
            Assert.Contains("<wcf:GetStatusZip><wcf:trackId>", cliente.NodoPeticion);
            var ad = XDocument.Parse(r.NodoRespuesta);
            // Habilitation gives "2" for both the profile and the UUID schemeID, where production
            // gives "1".
            Assert.Equal("2", Uno(ad, "ProfileExecutionID").Value);
            Assert.Equal("2", (string)Uno(ad, "UUID").Attribute("schemeID"));
        }

        [Fact]
        public void EnviarNomina_Produccion_ContenedorDeNomina()
        {
            var n = Comun.NuevaNomina();
            // Payroll signing is given the ".p12" path explicitly, while invoices pass
            // Comun.Certificado bare.
            var zip = n.GenerarZip(Comun.Carpeta(), Comun.Certificado + ".p12");
            var cliente = Cliente();

            // Empleador and Comun.Adquiriente() fill the places that Sobre fills with Proveedor
            // and Cliente.
            var r = new Envelope(n.Consecutivo, zip, n.FechaCargue, n.Empleador, n.XmlEnviado, n.NameArchivo + ".xml", false, cliente, Comun.Adquiriente()).EnviarNomina();

            Assert.True(r.IsValid, r.Comentario);
            Assert.Equal("00", r.Codigo);
            Assert.Contains("<wcf:SendNominaSync>", cliente.NodoPeticion);
            var ad = XDocument.Parse(r.NodoRespuesta);
            Assert.Equal("Contenedor de Nómina Electrónica", Uno(ad, "DocumentType").Value);
            Assert.Equal("NOM1", Uno(ad, "ParentDocumentID").Value);
            var uuid = Uno(ad, "UUID");
            // The container's UUID holds the CUNE under the scheme name "CUNE-SHA384".
            Assert.Equal(new[] { n.CUNE, "CUNE-SHA384" }, new[] { uuid.Value, (string)uuid.Attribute("schemeName") });
            Assert.Equal(Encoding.UTF8.GetString(Convert.FromBase64String(n.XmlEnviado)), Cdatas(ad).enviado);
        }

        [Fact]
        public void Enviar_Legado_ReportarFactura()
        {
            var f = Comun.NuevaFactura();

            var r = Sobre(f, Zip(f), Cliente()).Enviar();

            // The legacy path reports "200" instead of "00". Its request carries the NIT and
            // invoice number, and it stamps a response date.
            Assert.Equal("200", r.Codigo);
            Assert.StartsWith("Ejemplar recibido", r.Comentario);
            Assert.Contains("<rep:NIT>900373115</rep:NIT><rep:InvoiceNumber>SETP990000001</rep:InvoiceNumber>", r.NodoPeticion);
            Assert.NotEqual(default(DateTime), r.fechaRespuesta);
        }

        [Fact]
        public void EnviarV2_XmlAlteradoTrasFirmar_99ConErroresYCufe()
        {
            var f = Comun.NuevaFactura();
            var zip = Zip(f);
            // Remove the invoice number from the signed XML: no number, and the signature breaks.
            using (var z = ZipFile.Open(zip, ZipArchiveMode.Update))
            {
                // The zip holds exactly one entry. It is read whole, deleted and recreated under
                // the same name, so the new entry holds only the edited text.
                var e = z.Entries.Single();
                string xml;
                using (var s = new StreamReader(e.Open())) xml = s.ReadToEnd();
                e.Delete();
                using (var s = new StreamWriter(z.CreateEntry(e.Name).Open()))
                    s.Write(xml.Replace("<cbc:ID>SETP990000001</cbc:ID>", ""));
            }

            var r = Sobre(f, zip, Cliente()).EnviarV2();

            Assert.False(r.IsValid);
            Assert.Equal("99", r.Codigo);
            // Both errors are joined by "//-//", and the invoice UUID is appended after the last
            // one as the CUFE.
            Assert.Equal("El documento no tiene número (cbc:ID o NumeroSecuenciaXML/@Numero).//-//La firma electrónica del documento no es válida. CUFE: " + f.UUID, r.Comentario);
        }

        [Fact]
        public void Contenedor_IdDelZipYEsquemaDelUuidSegunElXmlEnviado()
        {
            var f = Comun.NuevaFactura();
            var zip = Zip(f);
            // The same zip is sent twice under XML names starting "fv" and "nc", and the UUID
            // scheme name follows that prefix.
            foreach (var (prefijo, esquema) in new[] { ("fv", "CUFE-SHA384"), ("nc", "CUDE-SHA384") })
            {
                // Substring(2) drops the first two characters of NameArchivo so the loop's prefix
                // takes their place.
                var ad = XDocument.Parse(Sobre(f, zip, Cliente(), prefijo + f.NameArchivo.Substring(2) + ".xml").EnviarV2().NodoRespuesta);
                // The container ID is "ad" plus the zip file name without its first character and
                // extension; a zip "z123.zip" would give "ad123".
                Assert.Equal("ad" + Path.GetFileNameWithoutExtension(zip).Substring(1), Uno(ad, "ID").Value);
                Assert.Equal(esquema, (string)Uno(ad, "UUID").Attribute("schemeName"));
            }
        }
    }
}
