/*
 * Exercises Generales_Utilidades (check digit, CUDE/CUNE hashes, zipping and deleting files,
 * appending log lines) and Xml_Utilidades, which builds a document and reads nodes and attributes
 * back. File tests work on real files in the folder from Comun.Carpeta. The last test only
 * requires that both error reporters run without throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CymeZa.Funciones;
using CymeZa.Utilities;
using Xunit;

namespace EInvoice.Tests
{
    public class UtilidadesTests
    {
        /// <summary>
        /// xUnit creates a class instance per test, so each test gets a fresh helper.
        /// </summary>
        private readonly Generales_Utilidades generales = new Generales_Utilidades();

        [Fact]
        public void CalcDigVerifica_NitConocido_YEntradaInvalida()
        {
            // A known NIT gives "4". Non-digits, null and a 16-digit string all return "0" instead
            // of throwing.
            Assert.Equal("4", generales.CalcDigVerifica("800197268"));
            Assert.Equal("0", generales.CalcDigVerifica("80019A268"));
            Assert.Equal("0", generales.CalcDigVerifica(null));
            Assert.Equal("0", generales.CalcDigVerifica("1234567890123456"));
        }

        [Fact]
        public void CalcularCudeYCune_OrdenDeLosCampos()
        {
            // The argument order differs from the hash order: date and time are passed last but
            // hashed second and third, and PIN is passed seventh but hashed last. The type code
            // defaults to "01" and the result is lower-case hex.
            Assert.Equal(Cifrado.toSHA384("ID1" + "2026-01-02" + "10:00:00-05:00" + "GEN" + "REC" + "030" + "SETP" + "99" + "01" + "PIN").ToLower(),
                generales.CalcularCude("ID1", "GEN", "REC", "030", "SETP", "99", "PIN", "2026-01-02", "10:00:00-05:00"));
            Assert.Equal(Cifrado.toSHA384("ID1" + "2026-01-02" + "10:00:00-05:00" + "GEN" + "REC" + "030" + "SETP" + "99" + "91" + "PIN").ToLower(),
                generales.CalcularCude("ID1", "GEN", "REC", "030", "SETP", "99", "PIN", "2026-01-02", "10:00:00-05:00", "91"));
            // CUNE inserts fixed strings after the time and after the third argument, and appends
            // the last argument after PIN.
            Assert.Equal(Cifrado.toSHA384("NA1" + "2026-01-02" + "10:00:00" + "0.000.000.00" + "900" + "0103" + "PIN" + "2").ToLower(),
                generales.CalcularCune("NA1", "2026-01-02", "10:00:00", "900", "PIN", "2"));
        }

        [Fact]
        public void GenerarZipYRemoverFiles_SobreArchivosReales()
        {
            var dir = Comun.Carpeta();
            File.WriteAllText(dir + "a.xml", "<a/>");
            File.WriteAllText(dir + "b.pdf", "pdf");
            // Entries are stored by bare file name, in list order, in a zip named after the third
            // argument.
            var zip = generales.GenerarZip(new List<string> { dir + "a.xml", dir + "b.pdf" }, dir, "z1");
            Assert.Equal(dir + "z1.zip", zip);
            using (var archivo = ZipFile.OpenRead(zip))
                Assert.Equal(new[] { "a.xml", "b.pdf" }, archivo.Entries.Select(e => e.FullName));
            // A missing input makes GenerarZip return null and leave no zip file behind.
            Assert.Null(generales.GenerarZip(new List<string> { dir + "falta.xml" }, dir, "z2"));
            Assert.False(File.Exists(dir + "z2.zip"));

            // Removing with a file list deletes those files but keeps the zip; the call with a
            // null list then deletes the zip.
            generales.RemoverFiles(new List<string> { dir + "a.xml", dir + "b.pdf" }, zip);
            Assert.False(File.Exists(dir + "a.xml") || File.Exists(dir + "b.pdf"));
            Assert.True(File.Exists(zip));
            generales.RemoverFiles(null, zip);
            Assert.False(File.Exists(zip));
        }

        [Fact]
        public void Observador_AgregaLineas()
        {
            var ruta = Comun.Carpeta() + "obs.txt";
            // Each call appends one line, and the message follows a prefix and ": ".
            generales.Observador("uno", ruta);
            generales.Observador("dos", ruta);
            var lineas = File.ReadAllLines(ruta);
            Assert.Equal(2, lineas.Length);
            Assert.EndsWith(": dos", lineas[1]);
        }

        /// <summary>
        /// Builds Doc with a cbc namespace, ID (schemeID 4, text A1), Nota holding Texto (text
        /// "a;amp;b", languageID es), and an empty Vacio.
        /// </summary>
        private static Xml_Utilidades Documento()
        {
            var xml = new Xml_Utilidades();
            xml.CreateBodyXml("Doc", new List<SetAtributeModel> { new SetAtributeModel { name = "xmlns:cbc", value = "urn:cbc" } });
            xml.CreateElementForBody("cbc", "ID", "xmlns:cbc", 0, new List<SetAtributeModel> { new SetAtributeModel { name = "schemeID", value = "4" } }, "A1");
            xml.CreateElementForBody("cbc", "Nota", "xmlns:cbc");
            xml.CreateElementForChild("cbc:Nota", 0, "cbc", "Texto", "xmlns:cbc", null, "a;amp;b");
            xml.SetAtributeXmlNode("", "languageID", "", "es", "cbc:Texto");
            xml.CreateElementForBody("cbc", "Vacio", "xmlns:cbc");
            return xml;
        }

        [Fact]
        public void XmlUtilidades_ConstruyeYLee()
        {
            var xml = Documento();
            Assert.Equal("urn:cbc", xml.GetnamespaceURI("xmlns:cbc"));
            // GetXml prepends a UTF-8, standalone="no" declaration before the root.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?><Doc xmlns:cbc=\"urn:cbc\"><cbc:ID schemeID=\"4\">A1</cbc:ID>", xml.GetXml());
            Assert.Contains("a;amp;b", xml.GetXml());
            // GetXml keeps "a;amp;b" as written, while Xml_Base holds "a;b".
            Assert.Contains("a;b", xml.Xml_Base);

            var texto = xml.GetXml();
            Assert.Equal("A1", xml.GetValueNodeXml(texto, "cbc:ID"));
            // Missing and empty elements both give null, an index past the matches gives "", and
            // unparsable text gives "".
            Assert.Null(xml.GetValueNodeXml(texto, "cbc:Falta"));
            Assert.Null(xml.GetValueNodeXml(texto, "cbc:Vacio"));
            Assert.Equal("", xml.GetValueNodeXml(texto, "cbc:ID", 3));
            Assert.Equal("", xml.GetValueNodeXml("<no", "cbc:ID"));

            Assert.Equal("4", xml.GetValueAttributeXml(texto, "cbc:ID", "schemeID"));
            Assert.Equal("es", xml.GetValueAttributeXml(texto, "cbc:Texto", "languageID"));
            Assert.Null(xml.GetValueAttributeXml(texto, "cbc:ID", "falta"));
            Assert.Null(xml.GetValueAttributeXml(texto, "cbc:Falta", "schemeID"));
            // Attribute reads follow the same pattern: null when the attribute or element is
            // missing, "" when the text doesn't parse.
            Assert.Equal("", xml.GetValueAttributeXml("<no", "cbc:ID", "schemeID"));

            var atributos = new List<SetAtributeXmlExistingModel> {
                new SetAtributeXmlExistingModel { prefix = "", localName = "schemeID", namespaceURI = "", value = "9" },
                new SetAtributeXmlExistingModel { prefix = "", localName = "schemeName", namespaceURI = "", value = "31" } };
            // Overwrites an existing attribute (schemeID 4→9) and adds new ones (schemeName).
            var nuevo = xml.AddAtributeXmlExisting(texto, "cbc:ID", 0, atributos);
            Assert.Equal("9", xml.GetValueAttributeXml(nuevo, "cbc:ID", "schemeID"));
            Assert.Equal("31", xml.GetValueAttributeXml(nuevo, "cbc:ID", "schemeName"));
            // Returns "" when the element is missing or no attribute list is given.
            Assert.Equal("", xml.AddAtributeXmlExisting(texto, "cbc:Falta", 0, atributos));
            Assert.Equal("", xml.AddAtributeXmlExisting(texto, "cbc:ID"));
        }

        [Fact]
        public void Auditoria_RegistraSinFallar()
        {
            EInvoice.Auditoria.ReportarError("origen", "descripcion", new Exception("x"), DateTime.Now);
            new CymeZa.Error("origen", "descripcion", new Exception("x"), DateTime.Now, CymeZa.Tipo.factura);
        }
    }
}
