// Stand-in for the signing library CalvidorFirmaDianV1 (not served by any package registry): the
// names the credit and debit notes use, delegating to Externos.MotorFirma. No_Aplica signs without
// a SignerRole.
using System;
using System.IO;
using Externos;

namespace CalvidorFirmaDianV1
{
    public enum RolFirmante { Emisor, No_Aplica }

    public class FirmaElectronica
    {
        public RolFirmante RolFirmante { get; set; }
        public string RutaCertificado { get; set; }
        public string ClaveCertificado { get; set; }

        public byte[] FirmarNotaCredito(FileInfo archivo, DateTime fechaFirma) =>
            MotorFirma.Firmar(File.ReadAllBytes(archivo.FullName), RutaCertificado, ClaveCertificado, fechaFirma, RolFirmante == RolFirmante.Emisor ? "supplier" : null);

        public byte[] FirmarNotaDebito(FileInfo archivo, DateTime fechaFirma) => FirmarNotaCredito(archivo, fechaFirma);
    }
}
