// Stand-in for the signing library CalvidorFirmaDianV2 (not served by any package registry): the
// names the payroll documents use, delegating to Externos.MotorFirma. The int argument is accepted
// and not used.
using System;
using System.IO;
using Externos;

namespace CalvidorFirmaDianV2
{
    public enum RolFirmante { Emisor }

    public class FirmaElectronica
    {
        public RolFirmante RolFirmante { get; set; }
        public string RutaCertificado { get; set; }
        public string ClaveCertificado { get; set; }

        public byte[] FirmarNominaIndividual(FileInfo archivo, DateTime fechaFirma, int n) =>
            MotorFirma.Firmar(File.ReadAllBytes(archivo.FullName), RutaCertificado, ClaveCertificado, fechaFirma, "supplier");

        public byte[] FirmarAjusteNominaIndividual(FileInfo archivo, DateTime fechaFirma, int n) => FirmarNominaIndividual(archivo, fechaFirma, n);
    }
}
