/*
 * Tests EventsDIAN_Xml and XmlSoap_Utilidades against a local endpoint on port 7777. The cases are
 * sending events built from AuthEventsDIAN, the tacit acceptance flow, queries by CUFE, technical
 * key ranges, and signing and assembling SOAP envelopes. FacturaAceptada's static constructor
 * sends one invoice through EnviarFactura the first time any of its members is used, and every
 * test reuses that invoice's CUFE, zip name and XML. Events registered by one test stay attached
 * to the shared invoice, which is why event listings are only checked with Contains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using CymeZa.Clases.SOAP_XML;
using CymeZa.EventosDIAN;
using CymeZa.Utilities.XmlSoap;
using eFacturacionColombia_V2.Firma;
using Xunit;

namespace EInvoice.Tests
{
    /// <summary>
    /// An invoice the stand-in accepted, sent once per run with EnviarFactura, as the events and
    /// queries need one the tax authority already holds.
    /// </summary>
    internal static class FacturaAceptada
    {
        /// <summary>
        /// The two addresses always go together: Url is the service address, and Xamp is a second
        /// path on the same host that each call also takes.
        /// </summary>
        public const string Url = "http://localhost:7777/WcfDianCustomerServices.svc", Xamp = "http://localhost:7777/DIAN_WSAUTOF";
        /// <summary>
        /// Assigned only by the static constructor; Cufe is read from the XmlDocumentKey of the
        /// send response.
        /// </summary>
        public static string Cufe, Respuesta, Zip, NombreXml, Xml;

        static FacturaAceptada()
        {
            Comun.IniciarServicios();
            var f = Comun.NuevaFactura();
            // This fixed number matches the "SETP" prefix and "990000777" number that Evento puts
            // on every event.
            f.Consecutivo = "SETP990000777";
            var zip = f.GenerarZip(Comun.Carpeta(), Comun.Certificado);
            Zip = Path.GetFileName(zip);
            NombreXml = f.NameArchivo + ".xml";
            Xml = Encoding.UTF8.GetString(Convert.FromBase64String(f.XmlEnviado));
            // The zip goes out as base64 of its file bytes under its bare file name. Xml keeps the
            // decoded text so Consultas can compare the stored copy.
            Respuesta = new EventsDIAN_Xml().EnviarFactura(Zip, Convert.ToBase64String(File.ReadAllBytes(zip)), Url, Comun.Certificado, Comun.Clave, Xamp);
            // If the response has no XmlDocumentKey, Cufe stays null and every event and query
            // test inherits that.
            Cufe = V(Respuesta, "XmlDocumentKey");
        }

        /// <summary>First element with that local name, any namespace.</summary>
        public static string V(string xml, string nombre) =>
            XDocument.Parse(xml).Descendants().FirstOrDefault(e => e.Name.LocalName == nombre)?.Value;

        /// <summary>
        /// Throws if the element is missing, since V then returns null and Convert.FromBase64String
        /// rejects null.
        /// </summary>
        public static string Decodificar(string xml, string nombre) => Encoding.UTF8.GetString(Convert.FromBase64String(V(xml, nombre)));

        /// <summary>
        /// Returns a fresh object on each call, so a test can change ClaveCertificada or CUDE
        /// without touching the others. Only the event code varies. The rejection description and
        /// code reappear in the event's ResponseCode.
        /// </summary>
        public static AuthEventsDIAN Evento(string codigo) => new AuthEventsDIAN
        {
            Evento = codigo, PrefijoDocumento = "SETP", ConsecutivoFactura = "990000777", Cufe = Cufe, IdSofware = "sw-1", PinSoftware = "12345",
            PathP12 = Comun.Certificado, ClaveCertificada = Comun.Clave, DescripcionRechazo = "Mercancía no entregada", CodigoRechazo = "03",
            Facturador = new ParteEvento { NumeroDocumento = "900373115", DV = "4", RazonSocial = "Facturador SAS", TipoDocumento = "31", TipoPersona = "1" },
            Cliente = new ParteEvento { NumeroDocumento = "800197268", DV = "4", RazonSocial = "Cliente SA", TipoDocumento = "31", TipoPersona = "1", DescripcionTipoDoc = "NIT" },
            Aceptante = new PersonaEvento { TipoDocumento = "13", NumeroDocumento = "1020304050", Nombres = "Luis", Apellidos = "Rojas", Cargo = "Almacenista", OrganizationDepartment = "Compras" }
        };
    }

    public class EventosTests
    {
        /// <summary>
        /// Aceptado is the text the send methods return when the event is accepted.
        /// </summary>
        private const string Url = FacturaAceptada.Url, Xamp = FacturaAceptada.Xamp, Aceptado = "Procesado Correctamente.";
        private static string V(string xml, string nombre) => FacturaAceptada.V(xml, nombre);

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test, in addition
        /// to the call in FacturaAceptada.
        /// </summary>
        public EventosTests() => Comun.IniciarServicios();

        [Fact]
        public void EventosDian_AcuseYAceptacionExpresa()
        {
            var dir = Comun.Carpeta();
            var acuse = FacturaAceptada.Evento("030");
            var aceptacion = FacturaAceptada.Evento("033");

            Assert.Equal(Aceptado, new EventsDIAN_Xml().EventosDian(acuse, dir));
            Assert.Equal(Aceptado, new EventsDIAN_Xml().EventosDian(aceptacion, dir));

            // EventosDian writes the CUDE back onto the object it was given, as 96 lowercase hex
            // characters.
            Assert.Matches("^[0-9a-f]{96}$", acuse.CUDE);
            // Sending leaves the working folder empty.
            Assert.Empty(Directory.GetFiles(dir));
            // DIAN lists both events on the invoice under the CUDEs the caller got back.
            var eventos = FacturaAceptada.Decodificar(new EventsDIAN_Xml().GetStatusEventDian(FacturaAceptada.Cufe, Url, Comun.Certificado, Comun.Clave, Xamp), "XmlBase64Bytes");
            Assert.Contains(">" + acuse.CUDE + "<", eventos);
            Assert.Contains(">" + aceptacion.CUDE + "<", eventos);
        }

        [Fact]
        public void EventosDian_NetCore_FirmadoYEnviadoPorElLlamador()
        {
            var dir = Comun.Carpeta();
            var reclamo = FacturaAceptada.Evento("031");

            // With the third argument true, the unsigned event XML comes back as base64 and
            // nothing is sent; signing and sending fall to the caller.
            var xml = Convert.FromBase64String(new EventsDIAN_Xml().EventosDian(reclamo, dir, true));

            Assert.Empty(Directory.GetFiles(dir));
            // The byte order mark is stripped so the text parses and compares cleanly.
            var texto = Encoding.UTF8.GetString(xml).TrimStart('\uFEFF');
            Assert.Null(V(texto, "Signature"));
            // The ID joins the invoice prefix and number with the issuer's NumeroDocumento, in the
            // form the expected string shows.
            Assert.Equal("RFESETP990000777N900373115N", V(texto, "ID"));
            Assert.Equal(reclamo.CUDE, V(texto, "UUID"));
            var codigo = XDocument.Parse(texto).Descendants().First(e => e.Name.LocalName == "ResponseCode");
            // The event code is the value, DescripcionRechazo becomes the name attribute, and
            // CodigoRechazo becomes listID.
            Assert.Equal(new[] { "031", "Mercancía no entregada", "03" }, new[] { codigo.Value, (string)codigo.Attribute("name"), (string)codigo.Attribute("listID") });

            // The file is written only after the empty-folder check, because FirmarEvento reads
            // its input from a FileInfo.
            File.WriteAllBytes(dir + "ar.xml", xml);
            var firmado = new FirmaElectronica { RolFirmante = RolFirmante.Emisor, RutaCertificado = Comun.Certificado + ".p12", ClaveCertificado = Comun.Clave }
                .FirmarEvento(new FileInfo(dir + "ar.xml"), DateTime.Now, 2);
            using (var ms = new MemoryStream())
            {
                // leaveOpen keeps ms usable after the archive is disposed. The archive must be
                // disposed before ToArray so the zip is complete.
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (var s = zip.CreateEntry("ar.xml").Open()) s.Write(firmado, 0, firmado.Length);
                Assert.Equal(Aceptado, new EventsDIAN_Xml().EnviarEventosDIAN(Convert.ToBase64String(ms.ToArray()), Comun.Certificado, Comun.Clave, Xamp, Url));
            }
        }

        [Fact]
        public void EventoDianAceptacionTacita_Aceptada()
        {
            // The receipt event is sent first to obtain the CUDE that the tacit event refers to.
            var recibo = FacturaAceptada.Evento("032");
            Assert.Equal(Aceptado, new EventsDIAN_Xml().EventosDian(recibo, Comun.Carpeta()));
            var tacita = FacturaAceptada.Evento("034");
            // Before the call, CUDE holds the receipt's CUDE; afterwards tacita.CUDE is read
            // again, compared with the response CUFE and used to fetch the sent XML.
            tacita.CUDE = recibo.CUDE;

            var rp = new EventsDIAN_Xml().EventoDianAceptacionTacita(tacita, Comun.Carpeta());

            Assert.True(rp.IsValid);
            Assert.Equal(new[] { "00", Aceptado, tacita.CUDE }, new[] { rp.Codigo, rp.Comentario, rp.CUFE });
            // The decoded response lists "ACT990000777" as an element value.
            Assert.Contains(">ACT990000777<", FacturaAceptada.Decodificar(rp.NodoRespuesta, "XmlBase64Bytes"));
            // The sworn note quotes the goods receipt the caller passed in, not the tacit event itself.
            var enviado = FacturaAceptada.Decodificar(new EventsDIAN_Xml().GetXmlByCufeDian(tacita.CUDE, Url, Comun.Certificado, Comun.Clave, Xamp), "XmlBytesBase64");
            Assert.Contains("Recibo de bienes y servicios SETP990000777 con CUDE " + recibo.CUDE + ", el adquirente Cliente SA", enviado);
        }

        [Fact]
        public void EventosDian_CodigoFueraDeRango_RechazoConCude()
        {
            // No ID and no DocumentResponse are written, so DIAN rejects the event.
            var d = FacturaAceptada.Evento("035");

            // The rejection text is returned rather than thrown, and ends with the CUDE that was
            // set on the object.
            var comentario = new EventsDIAN_Xml().EventosDian(d, Comun.Carpeta());

            Assert.Contains("no tiene número", comentario);
            Assert.EndsWith(" CUDE: " + d.CUDE, comentario);
        }

        [Fact]
        public void Consultas_FacturaAceptada()
        {
            var e = new EventsDIAN_Xml();
            var cufe = FacturaAceptada.Cufe;
            // Status of the setup send, which every other check here depends on.
            Assert.Equal("00", V(FacturaAceptada.Respuesta, "StatusCode"));

            var estado = e.GetStatus(cufe, Url, Comun.Certificado, Comun.Clave, Xamp);
            Assert.Equal(new[] { "true", "00", cufe }, new[] { V(estado, "IsValid"), V(estado, "StatusCode"), V(estado, "XmlDocumentKey") });
            var eventos = e.GetStatusEventDian(cufe, Url, Comun.Certificado, Comun.Clave, Xamp);
            Assert.Equal(new[] { "00", cufe }, new[] { V(eventos, "StatusCode"), V(eventos, "XmlDocumentKey") });
            var xml = e.GetXmlByCufeDian(cufe, Url, Comun.Certificado, Comun.Clave, Xamp);
            // The stored XML matches the text sent at setup exactly.
            Assert.Equal(FacturaAceptada.Xml, FacturaAceptada.Decodificar(xml, "XmlBytesBase64"));
            // Each NumberRangeResponse is flattened to its child values joined by "|"; the
            // trailing "|" in the expected string comes from an empty last child.
            var rangos = XDocument.Parse(e.GetClavesTecnicas("900373115", "sw-1", Url, Comun.Certificado, Comun.Clave, Xamp)).Descendants()
                .Where(r => r.Name.LocalName == "NumberRangeResponse").Select(r => string.Join("|", r.Elements().Select(c => c.Value)));
            Assert.Contains("18760000001|2026-01-01|SETP|990000000|995000000|2026-01-01|2027-12-31|", rangos);
        }

        [Fact]
        public void XmlSoap_SobreFirmadoYSinFirmar()
        {
            var s = new XmlSoap_Utilidades();
            // The second tag has no content and renders as the empty element "<wcf:fileName />".
            var tags = new List<SetTagsSoap>
            {
                new SetTagsSoap { prefix = "wcf", nameTagName = "trackId", urlextension = "http://wcf.dian.colombia", ContentTag = "clave" },
                new SetTagsSoap { prefix = "wcf", nameTagName = "fileName", urlextension = "http://wcf.dian.colombia" },
            };
            const string accion = "http://wcf.dian.colombia/IWcfDianCustomerServices/GetStatus";

            var firmado = s.GetXmlSoap("GetStatus", tags, accion, Url, Comun.Certificado, Comun.Clave, Xamp);

            Assert.Equal(new[] { accion, Url }, new[] { V(firmado, "Action"), V(firmado, "To") });
            var seguridad = XDocument.Parse(firmado).Descendants().Single(e => e.Name.LocalName == "Security");
            // The Security header must hold exactly these three children, in this order.
            Assert.Equal(new[] { "Timestamp", "BinarySecurityToken", "Signature" }, seguridad.Elements().Select(e => e.Name.LocalName));
            Assert.Contains("<wcf:GetStatus><wcf:trackId>clave</wcf:trackId><wcf:fileName /></wcf:GetStatus>", firmado);
            // A password with a double quote and a backslash reaches the signer intact.
            const string clave = "cla\"ve\\1";
            var certificado = Path.Combine(Comun.Carpeta(), "certificado");
            // The certificate is re-exported with the awkward password into a new folder; its path
            // is passed without ".p12", the same way Comun.Certificado is.
            File.WriteAllBytes(certificado + ".p12", new X509Certificate2(Comun.Certificado + ".p12", Comun.Clave, X509KeyStorageFlags.Exportable).Export(X509ContentType.Pkcs12, clave));
            Assert.Equal(Url, V(s.GetXmlSoap("GetStatus", tags, accion, Url, certificado, clave, Xamp), "To"));
            // CrearXMLSoapAjusteNomina builds an unsigned SOAP 1.2 envelope with an empty header
            // and the operation name as the body element.
            Assert.Equal("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:wcf=\"http://wcf.dian.colombia\"><soap:Header />" +
                "<soap:Body><wcf:SendNominaSync><wcf:trackId>clave</wcf:trackId><wcf:fileName /></wcf:SendNominaSync></soap:Body></soap:Envelope>",
                s.CrearXMLSoapAjusteNomina("SendNominaSync", tags));
        }

        [Fact]
        public void FirmaSoap_ClaveErrada()
        {
            var s = new XmlSoap_Utilidades();
            var tags = new List<SetTagsSoap> { new SetTagsSoap { prefix = "wcf", nameTagName = "trackId", urlextension = "http://wcf.dian.colombia", ContentTag = FacturaAceptada.Cufe } };
            const string accion = "http://wcf.dian.colombia/IWcfDianCustomerServices/GetStatus";

            // The signer's failure comes back as text; DIAN answers it with a fault and SendDian gives null.
            var sobre = s.GetXmlSoap("GetStatus", tags, accion, Url, Comun.Certificado, "mala", Xamp);
            // With the wrong password the returned text is not an envelope at all.
            Assert.DoesNotContain("Envelope", sobre);
            Assert.Null(s.SendDian(sobre));
            // A query built from the same bad password also ends in null.
            Assert.Null(new EventsDIAN_Xml().GetStatus(FacturaAceptada.Cufe, Url, Comun.Certificado, "mala", Xamp));

            // An event gets the no-reply message and leaves no files behind.
            var dir = Comun.Carpeta();
            var d = FacturaAceptada.Evento("030");
            d.ClaveCertificada = "mala";
            // This fixed message is returned instead of an exception.
            Assert.Equal("NO hay respuesta de la DIAN intente nuevamente, o contacte con el administrador!!!", new EventsDIAN_Xml().EventosDian(d, dir));
            Assert.Empty(Directory.GetFiles(dir));
        }
    }
}
