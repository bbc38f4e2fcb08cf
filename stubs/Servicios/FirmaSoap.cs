// Sustituye a firma.php (http://localhost:7777/DIAN_WSAUTOF/firma.php), el servicio PHP que firma
// las peticiones SOAP para la DIAN: pone en el sobre la cabecera WS-Addressing (wsa:Action, wsa:To)
// y WS-Security (wsu:Timestamp, el certificado como wsse:BinarySecurityToken y una ds:Signature
// RSA-SHA256 con exc-c14n sobre wsa:To) y devuelve {"xmlFirmado": base64 del sobre en UTF-8}.
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servicios
{
    static class FirmaSoap
    {
        const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd",
            Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd",
            Wsa = "http://www.w3.org/2005/08/addressing", Ds = SignedXml.XmlDsigNamespaceUrl, Exc = SignedXml.XmlDsigExcC14NTransformUrl,
            Perfil = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-";

        public static (int, string, string) Atender(string cuerpo)
        {
            var etapa = "El cuerpo no es JSON válido";
            try
            {
                var json = JObject.Parse(cuerpo);
                etapa = "No se pudo abrir el certificado";
                var certificado = new X509Certificate2(Servidor.Ruta((string)json["pathCertificateIn"]), (string)json["claveCp12"], X509KeyStorageFlags.Exportable);
                var rsa = certificado.GetRSAPrivateKey() ?? throw new CryptographicException("no tiene clave privada RSA");
                etapa = "contenidoXML no es un sobre SOAP en base64";
                var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                doc.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String((string)json["contenidoXML"])));
                var sobre = doc.DocumentElement;
                var soap = sobre.NamespaceURI;
                var body = sobre["Body", soap];
                if (sobre.LocalName != "Envelope" || body == null || soap != "http://www.w3.org/2003/05/soap-envelope" && soap != "http://schemas.xmlsoap.org/soap/envelope/")
                    throw new XmlException("falta soap:Envelope/soap:Body");

                etapa = "No se pudo firmar el sobre";
                var cabecera = doc.CreateElement(sobre.Prefix, "Header", soap);
                var vieja = sobre["Header", soap];
                if (vieja != null) sobre.ReplaceChild(cabecera, vieja); else sobre.InsertBefore(cabecera, body);
                sobre.SetAttribute("xmlns:wsa", Wsa);
                string idTo = "id-" + Guid.NewGuid(), idToken = "X509-" + Guid.NewGuid(), formato = "yyyy-MM-ddTHH:mm:ss.fffZ";
                var ahora = DateTime.UtcNow;
                cabecera.InnerXml =
                    $"<wsse:Security xmlns:wsse=\"{Wsse}\" xmlns:wsu=\"{Wsu}\">" +
                    $"<wsu:Timestamp wsu:Id=\"TS-{Guid.NewGuid()}\"><wsu:Created>{ahora.ToString(formato)}</wsu:Created><wsu:Expires>{ahora.AddMinutes(5).ToString(formato)}</wsu:Expires></wsu:Timestamp>" +
                    $"<wsse:BinarySecurityToken EncodingType=\"{Perfil}soap-message-security-1.0#Base64Binary\" ValueType=\"{Perfil}x509-token-profile-1.0#X509v3\" wsu:Id=\"{idToken}\">{Convert.ToBase64String(certificado.RawData)}</wsse:BinarySecurityToken>" +
                    $"<ds:Signature Id=\"SIG-{Guid.NewGuid()}\" xmlns:ds=\"{Ds}\"><ds:SignedInfo>" +
                    $"<ds:CanonicalizationMethod Algorithm=\"{Exc}\"><ec:InclusiveNamespaces PrefixList=\"wsa soap wcf\" xmlns:ec=\"{Exc}\"/></ds:CanonicalizationMethod>" +
                    "<ds:SignatureMethod Algorithm=\"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256\"/>" +
                    $"<ds:Reference URI=\"#{idTo}\"><ds:Transforms><ds:Transform Algorithm=\"{Exc}\"><ec:InclusiveNamespaces PrefixList=\"soap wcf\" xmlns:ec=\"{Exc}\"/></ds:Transform></ds:Transforms>" +
                    "<ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"/><ds:DigestValue/></ds:Reference></ds:SignedInfo><ds:SignatureValue/>" +
                    $"<ds:KeyInfo Id=\"KI-{Guid.NewGuid()}\"><wsse:SecurityTokenReference wsu:Id=\"STR-{Guid.NewGuid()}\"><wsse:Reference URI=\"#{idToken}\" ValueType=\"{Perfil}x509-token-profile-1.0#X509v3\"/></wsse:SecurityTokenReference></ds:KeyInfo>" +
                    "</ds:Signature></wsse:Security>" +
                    $"<wsa:Action>{SecurityElement.Escape((string)json["metodo"] ?? "")}</wsa:Action>" +
                    $"<wsa:To wsu:Id=\"{idTo}\" xmlns:wsu=\"{Wsu}\">{SecurityElement.Escape((string)json["urldian"] ?? "")}</wsa:To>";

                XmlElement E(string nombre, string ns) => (XmlElement)cabecera.GetElementsByTagName(nombre, ns)[0];
                using (var sha = SHA256.Create())
                    E("DigestValue", Ds).InnerText = Convert.ToBase64String(sha.ComputeHash(C14n(E("To", Wsa), "soap wcf")));
                E("SignatureValue", Ds).InnerText = Convert.ToBase64String(
                    rsa.SignData(C14n(E("SignedInfo", Ds), "wsa soap wcf"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
                return (200, "application/json", JsonConvert.SerializeObject(new { xmlFirmado = Convert.ToBase64String(Encoding.UTF8.GetBytes(doc.OuterXml)) }));
            }
            catch (Exception e) { return (500, "text/plain", etapa + ": " + e.Message); }
        }

        // exc-c14n del elemento con las declaraciones de espacios de nombres que hereda del sobre.
        static byte[] C14n(XmlElement elemento, string prefijos)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            var copia = (XmlElement)doc.AppendChild(doc.ImportNode(elemento, true));
            for (var padre = elemento.ParentNode as XmlElement; padre != null; padre = padre.ParentNode as XmlElement)
                foreach (XmlAttribute a in padre.Attributes)
                    if (a.NamespaceURI == "http://www.w3.org/2000/xmlns/" && !copia.HasAttribute(a.Name)) copia.SetAttribute(a.Name, a.Value);
            var transformada = new XmlDsigExcC14NTransform(prefijos);
            transformada.LoadInput(doc);
            using (var salida = (Stream)transformada.GetOutput(typeof(Stream))) using (var m = new MemoryStream())
            {
                salida.CopyTo(m);
                return m.ToArray();
            }
        }
    }
}
