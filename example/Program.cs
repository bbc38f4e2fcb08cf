/*
 * Runs one invoice end to end. It describes an issuer and a customer, opens a Factura against a
 * numbering Resolucion, adds one invoice-level VAT total and two lines, and packs it with
 * GenerarZip into a temporary folder using a certificate file from the application folder. It then
 * posts the result through an Envelope built on a ClienteSOAP and prints the reply's code, its
 * comment and the start of its response node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CymeZa.Clases.SOAP_XML;
using CymeZa.Clases.Ubl_XML;
using CymeZa.Funciones;

// Ejemplo: una factura con dos productos, firmada y comprimida con el certificado de prueba, y
// enviada con Envelope.EnviarV2() al sustituto de la DIAN (App.config: UrlDian).
class Programa
{
    static void Main()
    {
        // Path.Combine adds no trailing separator, so one is appended; CreateDirectory does
        // nothing when the folder already exists, so reruns reuse it.
        var carpeta = Path.Combine(Path.GetTempPath(), "ejemplo-einvoice") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(carpeta);
        var certificado = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "certificado");

        var facturador = new Tercero
        {
            Nit = "900373115", DVNit = "3", TipDoc = "N", TipPersonaJ = "1", RazonSocial = "Facturador SAS",
            IdLocalidad = "11001", Localidad = "Bogotá", PostalZone = "110111", IdDepartamento = "11", Departamento = "Bogotá",
            Direccion = "Calle 1", CodPaisISO = "CO", Pais = "Colombia", TaxLevelCode = "O-13", Email = "facturador@example.com"
        };
        var cliente = new Tercero
        {
            Nit = "800197268", DVNit = "4", TipDoc = "N", TipPersonaJ = "1", RazonSocial = "Cliente SA",
            IdLocalidad = "05001", Localidad = "Medellín", PostalZone = "050001", IdDepartamento = "05", Departamento = "Antioquia",
            Direccion = "Carrera 2", CodPaisISO = "CO", Pais = "Colombia", TaxLevelCode = "R-99-PN", Email = "cliente@example.com"
        };
        var factura = new Factura(new Resolucion
        {
            NumeroResolucion = "18760000001", FechaInicio = new DateTime(2026, 1, 1), FechaFin = new DateTime(2027, 12, 31),
            Prefijo = "SETP", Desde = 990000000, Hasta = 995000000, IdSoftware = "sw-1", Pin = "12345",
            NitProveedor = "900373115", Clave = "fc8eac422eba16e22ffd8c6f94b3f40a6e38162c", NombreSoftware = "12345"
        })
        {
            // SETP990000001 is the prefix SETP plus 990000001, which lies inside the resolution's
            // range of 990000000 to 995000000. The totals are set by hand and agree with the lines
            // below: 1000.00 + 500.00 = 1500.00, only the 1000.00 line is taxed, and 1500.00 +
            // 190.00 = 1690.00 payable.
            Proveedor = facturador, Cliente = cliente, NitFacturadorE = facturador.Nit, Consecutivo = "SETP990000001",
            TipDoc = "fvc", ModalidadFact = "ventas", FechaCargue = DateTime.Now, Fecha = DateTime.Today, FechaVence = DateTime.Today.AddDays(30),
            FormaPago = 1, MedioPago = "10", CertificadoClave = "prueba123",
            _LineExtensionAmount = "1500.00", _TaxExclusiveAmount = "1000.00", _TaxInclusiveAmount = "1690.00", _PayableAmount = "1690.00"
        };
        var iva = new Impuesto { IdImpuesto = "01", VrPorcentaje = "19.00", VrImpuesto = "190.00", BaseImpuesto = "1000.00" };
        // 19% of the 1000.00 base gives 190.00. The same figures sit in iva, which only the first
        // line's tax list receives; the second line gets an empty list.
        factura.agregarImpuesto(Factura.TipoImpuesto.IVA, "19.00", "190.00", "1000.00");
        factura.agregarProducto("1", "P1", "Producto gravado", "94", "1", "1000.00", "1000.00", "0.00", "1000.00", "0", false, new List<Impuesto> { iva });
        factura.agregarProducto("2", "P2", "Producto excluido", "94", "1", "500.00", "500.00", "0.00", "500.00", "0", false, new List<Impuesto>());

        var zip = factura.GenerarZip(carpeta, certificado);
        // Sin id de set de pruebas: produccion (SendBillSync)
        var soap = new ClienteSOAP("https://vpfe.dian.gov.co/WcfDianCustomerServices.svc", "", "Post", "sw-1", "12345", "clave", "", "", "", false, "");
        var respuesta = new Envelope(factura.Consecutivo, zip, factura.FechaCargue, facturador, factura.XmlEnviado, factura.NameArchivo + ".xml", false, soap, cliente).EnviarV2();

        Console.WriteLine("Codigo: " + respuesta.Codigo);
        Console.WriteLine("Comentario: " + respuesta.Comentario);
        // NodoRespuesta can be null, so an empty string takes its place. Math.Min caps the preview
        // at 300 characters, so a 120-character reply prints whole instead of making Substring
        // throw.
        var contenedor = respuesta.NodoRespuesta ?? "";
        Console.WriteLine("AttachedDocument: " + contenedor.Substring(0, Math.Min(300, contenedor.Length)));
    }
}
