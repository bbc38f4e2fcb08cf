using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Xml;
using CymeZa.Clases.Ubl_XML;

namespace EInvoice.Tests
{
    /// <summary>
    /// Datos y utilidades compartidos por las pruebas: carpetas temporales, el certificado de
    /// prueba, terceros y resolucion de ejemplo, y la verificacion de firmas.
    /// </summary>
    public static class Comun
    {
        /// <summary>
        /// Ruta del certificado de prueba sin la extension .p12
        /// </summary>
        public static readonly string Certificado = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "certificado");
        public const string Clave = "prueba123";

        public static string Carpeta()
        {
            var dir = Path.Combine(Path.GetTempPath(), "einvoice-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void IniciarServicios()
        {
            Servicios.Servidor.Iniciar();
        }

        public static Tercero Facturador()
        {
            return new Tercero
            {
                Nit = "900373115", DVNit = "4", TipDoc = "N", TipPersonaJ = "1", RazonSocial = "Facturador SAS",
                IdLocalidad = "11001", Localidad = "Bogotá", PostalZone = "110111", IdDepartamento = "11", Departamento = "Bogotá",
                Direccion = "Calle 1", CodPaisISO = "CO", Pais = "Colombia", TaxLevelCode = "O-13", TaxLevelCodeLName = "48",
                Telefono = "6010000", Email = "facturador@example.com", PrimerNombre = "Ana", SegundoNombre = "Maria", Apellidos = "Perez Gomez"
            };
        }

        public static Tercero Adquiriente()
        {
            return new Tercero
            {
                Nit = "800197268", DVNit = "4", TipDoc = "N", TipPersonaJ = "1", RazonSocial = "Cliente SA",
                IdLocalidad = "05001", Localidad = "Medellín", PostalZone = "050001", IdDepartamento = "05", Departamento = "Antioquia",
                Direccion = "Carrera 2", CodPaisISO = "CO", Pais = "Colombia", TaxLevelCode = "R-99-PN", TaxLevelCodeLName = "48",
                Telefono = "6040000", Email = "cliente@example.com", PrimerNombre = "Luis", Apellidos = "Rojas Diaz"
            };
        }

        public static Resolucion Resolucion()
        {
            return new Resolucion
            {
                NumeroResolucion = "18760000001", FechaInicio = new DateTime(2026, 1, 1), FechaFin = new DateTime(2027, 12, 31),
                Prefijo = "SETP", Desde = 990000000, Hasta = 995000000, IdSoftware = "sw-1", Pin = "12345",
                NitProveedor = "900373115", Clave = "fc8eac422eba16e22ffd8c6f94b3f40a6e38162c", NombreSoftware = "12345"
            };
        }

        /// <summary>
        /// Exige que el zip tenga una sola entrada y devuelve sus bytes y su nombre
        /// </summary>
        public static byte[] UnicoDelZip(string zip, out string nombre)
        {
            using (var archivo = ZipFile.OpenRead(zip))
            using (var ms = new MemoryStream())
            {
                var entrada = archivo.Entries.Single();
                nombre = entrada.FullName;
                using (var s = entrada.Open()) s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Carga el XML firmado y verifica su firma XML-DSig
        /// </summary>
        public static bool FirmaValida(byte[] xml)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            using (var ms = new MemoryStream(xml)) doc.Load(ms);
            var firma = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().Single();
            var signed = new SignedXml(doc);
            signed.LoadXml(firma);
            return signed.CheckSignature();
        }
    }
}
