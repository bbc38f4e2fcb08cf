// Sustituye al servicio local que firma autofacturas (http://localhost:50437/Service1.svc/rest/FirmarFactura):
// firma en su sitio el XML indicado con el motor de Externos (eFacturacionColombia_V2.Firma, rol
// Facturador) y responde {"Error": null, "XmlEnviado": base64 de lo firmado} o {"Error": motivo}.
using System;
using System.IO;
using eFacturacionColombia_V2.Firma;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servicios
{
    static class FirmaAutofactura
    {
        public static (int, string, string) Atender(string cuerpo)
        {
            string error = null, firmado = null;
            try
            {
                var json = JObject.Parse(cuerpo);
                string xml = Servidor.Ruta((string)json["fileInfo"]), certificado = Servidor.Ruta((string)json["pathCertifcado"]) ?? "";
                if (!File.Exists(xml)) throw new FileNotFoundException("No existe el XML a firmar: " + xml);
                var firma = new FirmaElectronica
                {
                    RolFirmante = RolFirmante.Facturador,
                    RutaCertificado = Path.HasExtension(certificado) ? certificado : certificado + ".p12",
                    ClaveCertificado = (string)json["certificadoClave"],
                };
                var bytes = firma.FirmarFactura(new FileInfo(xml), DateTime.Now, 2);
                File.WriteAllBytes(xml, bytes);
                firmado = Convert.ToBase64String(bytes);
            }
            catch (Exception e) { error = e.Message; }
            return (200, "application/json", JsonConvert.SerializeObject(new { Error = error, XmlEnviado = firmado }));
        }
    }
}
