using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using CymeZa.Clases.Ubl_XML;

namespace EInvoice.Tests
{
    /// <summary>
    /// Las clases que cambian la carpeta de trabajo del proceso corren solas, despues de las demas
    /// </summary>
    [Xunit.CollectionDefinition(nameof(CarpetaDeTrabajo), DisableParallelization = true)]
    public class CarpetaDeTrabajo { }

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

        /// <summary>
        /// Carpeta temporal con el certificado de prueba en Library\Certificado.p12, donde lo buscan
        /// los documentos a los que no se da ruta de certificado
        /// </summary>
        public static string CarpetaConCertificado()
        {
            var dir = Carpeta();
            Directory.CreateDirectory(dir + "Library");
            File.Copy(Certificado + ".p12", Path.Combine(dir, "Library", "Certificado.p12"));
            return dir;
        }

        /// <summary>
        /// Corre la accion con la carpeta de trabajo fuera de la carpeta principal, como la de un
        /// programa anfitrion, y devuelve lo que ella devuelve
        /// </summary>
        public static T DesdeOtraCarpeta<T>(Func<T> accion)
        {
            var previa = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Carpeta();
            try { return accion(); }
            finally { Environment.CurrentDirectory = previa; }
        }

        public static void IniciarServicios()
        {
            Servicios.Servidor.Iniciar();
        }

        public static Tercero Facturador()
        {
            return new Tercero
            {
                Nit = "900373115", DVNit = "3", TipDoc = "N", TipPersonaJ = "1", RazonSocial = "Facturador SAS",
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
        /// Factura de venta minima para firmar y enviar: un producto de 1000.00 con IVA del 19%
        /// </summary>
        public static Factura NuevaFactura()
        {
            var f = new Factura(Resolucion())
            {
                Proveedor = Facturador(), Cliente = Adquiriente(), NitFacturadorE = "900373115", Consecutivo = "SETP990000001",
                TipDoc = "fvc", ModalidadFact = "ventas", FechaCargue = DateTime.Now, Fecha = DateTime.Today, FechaVence = DateTime.Today.AddDays(30),
                FormaPago = 1, MedioPago = "10", CertificadoClave = Clave,
                _LineExtensionAmount = "1000.00", _TaxExclusiveAmount = "1000.00", _TaxInclusiveAmount = "1190.00", _PayableAmount = "1190.00"
            };
            var iva = new Impuesto { IdImpuesto = "01", VrPorcentaje = "19.00", VrImpuesto = "190.00", BaseImpuesto = "1000.00" };
            f.agregarImpuesto(CymeZa.Clases.Ubl_XML.Factura.TipoImpuesto.IVA, "19.00", "190.00", "1000.00");
            f.agregarProducto("1", "P1", "Producto", "94", "1", "1000.00", "1000.00", "0.00", "1000.00", "0", false, new List<Impuesto> { iva });
            return f;
        }

        /// <summary>
        /// Nomina minima para firmar y enviar: sueldo, salud y pension; listas vacias en lo demas
        /// </summary>
        public static Nomina NuevaNomina()
        {
            var n = new Nomina(Resolucion())
            {
                Empleador = Facturador(), Numero = "NOM1", Consecutivo = "1", IdSoftware = "sw-1", PIN = "12345", Ambiente = 2, Simulacion = true,
                Trabajador = new Empleado
                {
                    CodEmpleado = "E1", TipoTrabajador = "01", SubTipTrabajador = "00", TipoDocumento = "C", NumeroDocumento = "1020304050",
                    Apellidos = "Rojas Diaz", Nombres = "Luis", LugarTrabajoPais = "CO", LugarTrabajoDeptoEstado = "11",
                    LugarTrabajoMuniCiudad = "11001", LugarTrabajoDir = "Calle 1", TipoContrato = "2", Sueldo = "1500000.00"
                },
                FechaIngreso = new DateTime(2020, 5, 4), FechaPagoIni = new DateTime(2026, 1, 1), FechaPagoFin = new DateTime(2026, 1, 31),
                FechaCargue = DateTime.Now, TiempoLaboradoEmpleado = "2070", DevengTotal = "1500000.00", DeduccTotal = "120000.00",
                ComprobTotal = "1380000.00", Forma = 1, Metodo = "10", DiasTrabajados = 30, SueldoTrabajado = "1500000.00",
                PorcentajeSalud = "4.00", DeduccionSalud = "60000.00", PorcentajeFPen = "4.00", DeduccionFPen = "60000.00", CertificadoClave = Clave
            };
            foreach (var p in typeof(Nomina).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>)))
                p.SetValue(n, Activator.CreateInstance(p.PropertyType));
            return n;
        }

        /// <summary>
        /// Exige un zip con una sola entrada, cuyo nombre empieza por el prefijo y cuya firma es valida,
        /// y devuelve ese XML
        /// </summary>
        public static XmlDocument XmlFirmadoDelZip(string zip, string prefijo)
        {
            using (var archivo = ZipFile.OpenRead(zip))
            using (var ms = new MemoryStream())
            {
                var entrada = archivo.Entries.Single();
                Xunit.Assert.StartsWith(prefijo, entrada.FullName);
                using (var s = entrada.Open()) s.CopyTo(ms);
                Xunit.Assert.True(FirmaValida(ms.ToArray()));
                var doc = new XmlDocument();
                ms.Position = 0;
                doc.Load(ms);
                return doc;
            }
        }

        /// <summary>
        /// Carga el XML firmado y verifica su firma XML-DSig con el certificado de prueba
        /// </summary>
        public static bool FirmaValida(byte[] xml)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            using (var ms = new MemoryStream(xml)) doc.Load(ms);
            var firma = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().Single();
            var signed = new SignedXml(doc);
            signed.LoadXml(firma);
            return signed.CheckSignature(new X509Certificate2(Certificado + ".p12", Clave), true);
        }
    }
}
