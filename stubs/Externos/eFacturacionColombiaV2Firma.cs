// Stand-in for the signing library eFacturacionColombia_V2.Firma (not served by any package
// registry): the names its callers use, delegating to Externos.MotorFirma. The int argument of
// every Firmar* method is accepted and not used.
using System;
using System.IO;
using Externos;

namespace eFacturacionColombia_V2.Firma
{
    public enum RolFirmante { Facturador, Emisor, Proveedor }

    public class FirmaElectronica
    {
        public RolFirmante RolFirmante { get; set; }
        public string RutaCertificado { get; set; }
        public string ClaveCertificado { get; set; }

        public byte[] FirmarFactura(FileInfo archivo, DateTime fechaFirma, int n) => FirmarAttachedDocument(File.ReadAllBytes(archivo.FullName), fechaFirma, n);
        public byte[] FirmarEvento(FileInfo archivo, DateTime fechaFirma, int n) => FirmarFactura(archivo, fechaFirma, n);
        public byte[] FirmarAjusteNominaIndividual(FileInfo archivo, DateTime fechaFirma, int n) => FirmarFactura(archivo, fechaFirma, n);

        public byte[] FirmarAttachedDocument(byte[] xml, DateTime fechaFirma, int n) =>
            MotorFirma.Firmar(xml, RutaCertificado, ClaveCertificado, fechaFirma, RolFirmante == RolFirmante.Proveedor ? "third party" : "supplier");
    }
}
