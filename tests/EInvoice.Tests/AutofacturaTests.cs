/*
 * Runs autofactura generation against the simulated local services: the signer on port 50437 and
 * the PDF generator on port 7777. Each test gets a fresh temporary folder, generates and signs the
 * XML, then checks the result. The checks cover the zip name and contents, XmlEnviado, both PDF
 * methods, and how signer and PDF errors reach the caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CymeZa.Clases.Ubl_XML;
using Xunit;

namespace EInvoice.Tests
{
    public class AutofacturaTests
    {
        private const string UrlPdf = "http://localhost:7777/wcfAutoFactura/Service1.svc/rest/GenerarPdf";

        /// <summary>
        /// Starts the listener once before any test in the class; Servidor.Iniciar returns early
        /// when it is already listening, so other test classes can call it too.
        /// </summary>
        static AutofacturaTests() => Comun.IniciarServicios();

        // GenerarXMLAutofactura lists <dir>FactInvoice\<nit> before creating it, so a caller creates it first.
        private static (Factura f, string dir) Preparada()
        {
            var dir = Comun.Carpeta();
            Directory.CreateDirectory(Path.Combine(dir, "FactInvoice", "900373115"));
            return (Comun.NuevaFactura(), dir);
        }

        [Fact]
        public void GenerarXMLAutofactura_FirmadaPorElServicioYZip()
        {
            var (f, dir) = Preparada();

            var xml = f.GenerarXMLAutofactura(dir, Comun.Certificado);
            var zip = f.GenerarZipAutofactura(dir, Comun.Certificado, xml);

            Comun.XmlFirmadoDelZip(zip, f.NameArchivo + ".xml");
            // The zip name is "z" plus NameArchivo without its first two characters; for example,
            // "ab123" would give "z123.zip".
            Assert.Equal("z" + f.NameArchivo.Substring(2) + ".zip", Path.GetFileName(zip));
            // The signer writes the signed bytes back over the XML file and returns those same
            // bytes in base64, so XmlEnviado must match the file exactly.
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(xml)), f.XmlEnviado);
        }

        [Fact]
        public void GenerarXMLAutofactura_SinCertificado_FirmaConElDeLaCarpeta()
        {
            var dir = Comun.CarpetaConCertificado();
            Directory.CreateDirectory(dir + "FactInvoice");

            // No certificate path is passed, so the check relies on the document signing with
            // Library\Certificado.p12, which CarpetaConCertificado copies from the test
            // certificate.
            Assert.True(Comun.FirmaValida(File.ReadAllBytes(Comun.NuevaFactura().GenerarXMLAutofactura(dir))));
        }

        [Fact]
        public void GenerarPdf_YAntiguo_DevuelvenUnPdf()
        {
            var (f, dir) = Preparada();
            var xml = f.GenerarXMLAutofactura(dir, Comun.Certificado);

            var pdfs = new[]
            {
                f.GenerarPdf("SETP990000001", xml, "true", out var error1, UrlPdf),
                f.GenerarPdfAntiguo("31", "800197268", "31", "900373115", "01", "SETP990000001", xml, "true", out var error2, UrlPdf),
            };

            Assert.Equal(new string[] { null, null }, new[] { error1, error2 });
            foreach (var pdf in pdfs.Select(p => Encoding.ASCII.GetString(Convert.FromBase64String(p))))
            {
                Assert.StartsWith("%PDF-", pdf);
                // The PDF stub draws the XML root's local name followed by the document's ID in
                // parentheses, so both methods must have sent the same signed Invoice.
                Assert.Contains("(Invoice SETP990000001) Tj", pdf);
            }
        }

        [Fact]
        public void Errores_ClaveErradaEnElFirmadorYPdfDeRutaInexistente()
        {
            var (f, dir) = Preparada();
            f.CertificadoClave = "clave-errada";
            f.XmlEnviado = "previo";

            // The wrong key makes the signer fail to open the certificate and answer with an
            // Error, which must surface as a plain Exception.
            var fallo = Assert.Throws<Exception>(() => f.GenerarXMLAutofactura(dir, Comun.Certificado));

            // The signer's error is logged and reaches the caller; the file stays unsigned and
            // XmlEnviado unchanged.
            var xml = Path.Combine(dir, "FactInvoice", "900373115", f.NameArchivo + ".xml");
            Assert.Equal("previo", f.XmlEnviado);
            Assert.DoesNotContain("Signature", File.ReadAllText(xml));
            var log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt"));
            // Asks the signer again with the same wrong key to get its exact message, because the
            // text comes from the certificate library and is not fixed here.
            var errorFirma = (string)Newtonsoft.Json.Linq.JObject.Parse(f.ConsumirWSFirmarFactura("clave-errada", xml, Comun.Certificado))["Error"];
            Assert.Equal(errorFirma, fallo.Message);
            Assert.Contains("System.Exception: " + errorFirma, log);

            // For a missing file the PDF stub answers with an error and no pdfBase64; GenerarPdf
            // is expected to return that error text as its result.
            var pdf = f.GenerarPdf("SETP990000001", dir + "no-existe.xml", "true", out var error, UrlPdf);
            Assert.StartsWith("No existe el documento", error);
            Assert.Equal(error, pdf);
        }
    }
}
