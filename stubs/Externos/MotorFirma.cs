// Stand-in for the signing engine inside the outside libraries eFacturacionColombia_V2.Firma,
// CalvidorFirmaDianV1 and CalvidorFirmaDianV2, which no package registry serves. Written from
// their callers: one enveloped XAdES-EPES XML-DSig signature (RSA-SHA256) shared by the three facades.
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace Externos
{
    public static class MotorFirma
    {
        const string Ds = SignedXml.XmlDsigNamespaceUrl, Xades = "http://uri.etsi.org/01903/v1.3.2#",
            Ext = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2",
            Sha256 = "http://www.w3.org/2001/04/xmlenc#sha256";

        /// <summary>
        /// Signs a UBL document with the PKCS#12 certificate at <paramref name="rutaCertificado"/>. The
        /// signature goes at the end of the last ext:ExtensionContent and the signed document comes back
        /// as UTF-8 bytes without BOM. <paramref name="rol"/> is the XAdES ClaimedRole ("supplier",
        /// "third party") or null for none. A bad certificate file or password, a document that is not
        /// XML, or one without ext:ExtensionContent throws.
        /// </summary>
        public static byte[] Firmar(byte[] xml, string rutaCertificado, string claveCertificado, DateTime fechaFirma, string rol)
        {
            var cert = new X509Certificate2(rutaCertificado, claveCertificado, X509KeyStorageFlags.Exportable);
            var rsa = cert.GetRSAPrivateKey() ?? throw new CryptographicException("El certificado no tiene clave privada RSA.");
            var doc = new XmlDocument { PreserveWhitespace = true };
            using (var ms = new MemoryStream(xml)) doc.Load(ms);
            var destinos = doc.GetElementsByTagName("ExtensionContent", Ext);
            if (destinos.Count == 0) throw new InvalidOperationException("El documento no tiene ext:ExtensionContent.");
            var destino = destinos[destinos.Count - 1];

            var id = "xmldsig-" + Guid.NewGuid();
            var keyInfo = new KeyInfo { Id = id + "-keyinfo" };
            keyInfo.AddClause(new KeyInfoX509Data(cert));

            // KeyInfo and SignedProperties are digested with C14N 1.0, which takes the namespaces in
            // scope, so they are first built in their final place (a Signature at the end of the target)
            // and the document is reparsed to have them as a verifier will read them. That copy only
            // serves to resolve the two Id references; the original document is left unsigned.
            var esqueleto = Hijo(destino, Ds, "Signature");
            esqueleto.SetAttribute("Id", id);
            esqueleto.AppendChild(doc.ImportNode(keyInfo.GetXml(), true));
            var qp = Hijo(Hijo(esqueleto, Ds, "Object"), Xades, "xades:QualifyingProperties");
            qp.SetAttribute("Target", "#" + id);
            var sp = Hijo(qp, Xades, "xades:SignedProperties");
            sp.SetAttribute("Id", id + "-signedprops");
            var ssp = Hijo(sp, Xades, "xades:SignedSignatureProperties");
            Hijo(ssp, Xades, "xades:SigningTime", fechaFirma.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture));
            var c = Hijo(Hijo(ssp, Xades, "xades:SigningCertificate"), Xades, "xades:Cert");
            Resumen(Hijo(c, Xades, "xades:CertDigest"), Convert.ToBase64String(SHA256.Create().ComputeHash(cert.RawData)));
            var serie = Hijo(c, Xades, "xades:IssuerSerial");
            Hijo(serie, Ds, "X509IssuerName", cert.Issuer);
            Hijo(serie, Ds, "X509SerialNumber", BigInteger.Parse("0" + cert.SerialNumber, NumberStyles.HexNumber).ToString());
            var pol = Hijo(Hijo(ssp, Xades, "xades:SignaturePolicyIdentifier"), Xades, "xades:SignaturePolicyId");
            Hijo(Hijo(pol, Xades, "xades:SigPolicyId"), Xades, "xades:Identifier", "https://facturaelectronica.dian.gov.co/politicadefirma/v2/politicadefirmav2.pdf");
            Resumen(Hijo(pol, Xades, "xades:SigPolicyHash"), "dMoMvtcG5aIzgYo0tIsSQeVJBDnUnfSOfBpxXrmor0Y=");
            if (rol != null)
                Hijo(Hijo(Hijo(ssp, Xades, "xades:SignerRole"), Xades, "xades:ClaimedRoles"), Xades, "xades:ClaimedRole", rol);
            var contexto = new XmlDocument { PreserveWhitespace = true };
            contexto.LoadXml(doc.OuterXml);
            destino.RemoveChild(esqueleto);

            var sx = new FirmaConContexto(doc, contexto) { SigningKey = rsa, KeyInfo = keyInfo };
            sx.Signature.Id = id;
            sx.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
            var todo = new Reference("") { Id = id + "-ref0", DigestMethod = Sha256 };
            todo.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            sx.AddReference(todo);
            sx.AddReference(new Reference("#" + keyInfo.Id) { DigestMethod = Sha256 });
            sx.AddReference(new Reference("#" + sp.GetAttribute("Id")) { DigestMethod = Sha256, Type = "http://uri.etsi.org/01903#SignedProperties" });
            var qpContexto = contexto.GetElementsByTagName("QualifyingProperties", Xades);
            sx.AddObject(new DataObject { Data = qpContexto[qpContexto.Count - 1].ParentNode.ChildNodes });
            sx.ComputeSignature();
            // SignedXml canonicalizes SignedInfo with the namespaces declared on the document element,
            // both when signing and when checking, so nothing else is needed for SignatureValue.
            destino.AppendChild(doc.ImportNode(sx.GetXml(), true));

            using (var salida = new MemoryStream())
            {
                using (var w = new XmlTextWriter(salida, new UTF8Encoding(false))) doc.Save(w);
                return salida.ToArray();
            }
        }

        static XmlElement Hijo(XmlNode padre, string ns, string nombre, string texto = null)
        {
            var e = padre.OwnerDocument.CreateElement(nombre, ns);
            if (texto != null) e.InnerText = texto;
            return (XmlElement)padre.AppendChild(e);
        }

        static void Resumen(XmlElement padre, string valor)
        {
            Hijo(padre, Ds, "DigestMethod").SetAttribute("Algorithm", Sha256);
            Hijo(padre, Ds, "DigestValue", valor);
        }

        // Resolves the "#Id" references in the copy that holds the signature in place.
        sealed class FirmaConContexto : SignedXml
        {
            readonly XmlDocument contexto;
            public FirmaConContexto(XmlDocument doc, XmlDocument contexto) : base(doc) { this.contexto = contexto; }
            public override XmlElement GetIdElement(XmlDocument document, string idValue) => base.GetIdElement(contexto, idValue);
        }
    }
}
