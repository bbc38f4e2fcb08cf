// Sustituye al servicio web de la DIAN (https://vpfe[-hab].dian.gov.co/WcfDianCustomerServices.svc):
// atiende los sobres SOAP 1.2 (y el SOAP 1.1 del envío antiguo EnvioFacturaElectronicaPeticion),
// abre el zip enviado, revisa su XML (bien formado, ds:Signature que verifica) y guarda en memoria
// lo recibido para responder las consultas.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Servicios
{
    static class Dian
    {
        const string Ubl = "urn:oasis:names:specification:ubl:schema:xsd:";
        static readonly XNamespace S12 = "http://www.w3.org/2003/05/soap-envelope", S11 = "http://schemas.xmlsoap.org/soap/envelope/",
            Wcf = "http://wcf.dian.colombia", I = "http://www.w3.org/2001/XMLSchema-instance",
            C = "http://schemas.microsoft.com/2003/10/Serialization/Arrays", B = Dc("DianResponse"),
            Rep = "http://www.dian.gov.co/servicios/facturaelectronica/ReportarFactura",
            Cbc = Ubl + "CommonBasicComponents-2", Cac = Ubl + "CommonAggregateComponents-2", Ar = Ubl + "ApplicationResponse-2";

        static readonly Dictionary<string, string> tipos = new Dictionary<string, string>
        {
            ["Invoice"] = "La Factura electrónica", ["CreditNote"] = "La Nota crédito", ["DebitNote"] = "La Nota débito",
            ["ApplicationResponse"] = "El evento", ["NominaIndividual"] = "La Nómina Individual",
            ["NominaIndividualDeAjuste"] = "La Nómina Individual de Ajuste",
        };

        // Lo que se guarda de cada envío: la respuesta dada, el XML, el NIT del emisor y su sts:InvoiceControl.
        sealed class Resultado
        {
            public List<string> Errores = new List<string>();
            public string Codigo = "99", Descripcion = "Validación contiene errores en campos mandatorios.",
                Mensaje = "Documento con errores en campos mandatorios.", Clave = "", Archivo = "", Xml64;
        }
        sealed class Documento { public Resultado R; public byte[] Xml; public string Nit; public XElement Control; }
        sealed class Lote { public Resultado R; public int Consultas; }

        /// <summary>
        /// Records of what was received live only in these in-memory dictionaries, so they are lost
        /// when the process ends, unlike the real service, which keeps received documents and can
        /// still return them by key in later sessions.
        /// </summary>
        static readonly ConcurrentDictionary<string, Documento> documentos = new ConcurrentDictionary<string, Documento>();
        static readonly ConcurrentDictionary<string, Lote> lotes = new ConcurrentDictionary<string, Lote>();
        // CUFE -> eventos recibidos sobre él: { código, descripción, ID, CUDE, esquema }.
        static readonly ConcurrentDictionary<string, ConcurrentQueue<string[]>> eventos = new ConcurrentDictionary<string, ConcurrentQueue<string[]>>();
        static int consecutivo;

        static XNamespace Dc(string contrato) => "http://schemas.datacontract.org/2004/07/" + contrato;

        public static (int, string, string) Atender(string cuerpo)
        {
            XElement sobre;
            try { sobre = XElement.Parse(cuerpo); }
            catch (XmlException e) { return Falla(S12, "El mensaje no es XML bien formado: " + e.Message); }
            var soap = sobre.Name.Namespace == S11 ? S11 : S12;
            var op = sobre.Name == soap + "Envelope" ? sobre.Element(soap + "Body")?.Elements().FirstOrDefault() : null;
            if (op == null) return Falla(soap, "Se esperaba un sobre SOAP con la operación en el Body.");
            string P(string nombre) => op.Elements().FirstOrDefault(e => e.Name.LocalName == nombre)?.Value.Trim();
            string clave = P("trackId") ?? "";
            documentos.TryGetValue(clave, out var doc);
            var ns = B;
            IEnumerable<XElement> r;
            switch (op.Name.LocalName)
            {
                case "SendBillSync": case "SendNominaSync": case "SendEventUpdateStatus":
                    r = Campos(Recibir(P("contentFile")));
                    break;
                case "SendTestSetAsync":
                    var llave = Guid.NewGuid().ToString();
                    lotes[llave] = new Lote { R = Recibir(P("contentFile")) };
                    ns = Dc("UploadDocumentResponse");
                    r = new[] { E(ns + "ErrorMessageList"), E(ns + "ZipKey", llave) };
                    break;
                case "GetStatusZip":
                    // GetStatusZip follows a fixed pattern here: the first query for a ZipKey
                    // answers "Batch en proceso de validación." and every later query returns the
                    // stored result. In the real service, that answer depends on when its
                    // validation of the batch finishes.
                    r = new[] { E(B + "DianResponse", !lotes.TryGetValue(clave, out var lote) ? NoEncontrado(clave)
                        : Campos(Interlocked.Increment(ref lote.Consultas) > 1 ? lote.R
                            : new Resultado { Codigo = "", Descripcion = "Batch en proceso de validación.", Mensaje = "", Clave = clave })) };
                    break;
                case "GetStatus":
                    r = doc != null ? Campos(doc.R) : NoEncontrado(clave);
                    break;
                case "GetStatusEvent":
                    var lista = eventos.TryGetValue(clave, out var cola) ? cola.ToArray() : new string[0][];
                    r = doc == null && lista.Length == 0 ? NoEncontrado(clave) : Campos(new Resultado
                    {
                        Codigo = "00", Descripcion = "Acción completada OK.", Clave = clave,
                        Mensaje = lista.Length + " evento(s) registrado(s) sobre el documento.", Xml64 = Respuesta(doc?.Nit, lista),
                    });
                    break;
                case "GetXmlByDocumentKey":
                    ns = Dc("EventResponse");
                    r = doc != null
                        ? new[] { E(ns + "Code", "100"), E(ns + "Message", "Acción completada OK."), E(ns + "XmlBytesBase64", Convert.ToBase64String(doc.Xml)) }
                        : new[] { E(ns + "Code", "66"), E(ns + "Message", $"No se encontró el documento {clave}."), Nulo(ns + "XmlBytesBase64") };
                    break;
                case "GetNumberingRange":
                    ns = Dc("NumberRangeResponseList");
                    // The ranges come only from sts:InvoiceControl in invoices this stub has
                    // accepted for the NIT. The real service answers from the numbering
                    // resolutions registered for the issuer, whether or not any invoice has been
                    // sent.
                    r = Rangos(ns, P("accountCode"));
                    break;
                case "EnvioFacturaElectronicaPeticion":
                    return Legado(P("Document"));
                default:
                    return Falla(soap, "Operación no soportada: " + op.Name.LocalName);
            }
            return Sobre(soap, E(Wcf + op.Name.LocalName + "Response", E(Wcf + op.Name.LocalName + "Result",
                Ns("b", ns), Ns("c", C), Ns("i", I), r)));
        }

        // Abre el zip, revisa su XML y guarda lo recibido bajo su CUFE/CUDE/CUNE.
        static Resultado Recibir(string contenido)
        {
            var r = new Resultado();
            var xml = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            byte[] bytes;
            var etapa = "contentFile no es base64 válido";
            try
            {
                bytes = Convert.FromBase64String(contenido ?? "");
                etapa = "contentFile no es un zip con un archivo XML";
                using (var zip = new ZipArchive(new MemoryStream(bytes)))
                {
                    var entrada = zip.Entries.First(e => e.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
                    r.Archivo = Path.GetFileNameWithoutExtension(entrada.Name);
                    using (var s = entrada.Open()) using (var m = new MemoryStream()) { s.CopyTo(m); bytes = m.ToArray(); }
                }
                etapa = $"El XML {r.Archivo}.xml no está bien formado";
                xml.Load(new MemoryStream(bytes));
            }
            catch (Exception e) { r.Errores.Add(etapa + ": " + e.Message); return r; }

            var x = XElement.Load(new XmlNodeReader(xml));
            XElement D(string nombre) => x.Descendants().FirstOrDefault(e => e.Name.LocalName == nombre);
            bool nomina = x.Name.NamespaceName.StartsWith("dian:gov:co:facturaelectronica:NominaIndividual");
            var id = nomina ? (string)D("NumeroSecuenciaXML")?.Attribute("Numero") : (string)x.Element(Cbc + "ID");
            var uuid = x.Element(Cbc + "UUID");
            r.Clave = (nomina ? (string)D("InformacionGeneral")?.Attribute("CUNE") : (string)uuid) ?? "";
            var emisor = nomina ? D("Empleador") : x.Element(Cac + "AccountingSupplierParty") ?? x.Element(Cac + "SenderParty");
            var nit = nomina ? (string)emisor?.Attribute("NIT") : emisor?.Descendants(Cbc + "CompanyID").FirstOrDefault()?.Value;
            if (string.IsNullOrEmpty(id)) r.Errores.Add("El documento no tiene número (cbc:ID o NumeroSecuenciaXML/@Numero).");
            if (r.Clave == "") r.Errores.Add("El documento no tiene CUFE/CUDE/CUNE (cbc:UUID o InformacionGeneral/@CUNE).");
            // Validation here stops at a well-formed XML, a number, a key and the first
            // ds:Signature checking against the key embedded in its KeyInfo. The certificate
            // chain, the XAdES policy and the content rules that the real service applies are not
            // checked, so a document accepted here can still be rejected by the DIAN.
            var firma = xml.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
            if (firma == null) r.Errores.Add("El documento no está firmado: falta ds:Signature.");
            else
                try
                {
                    var verificador = new SignedXml(xml);
                    verificador.LoadXml(firma);
                    if (!verificador.CheckSignature()) r.Errores.Add("La firma electrónica del documento no es válida.");
                }
                catch (Exception e) { r.Errores.Add("La firma electrónica no se pudo verificar: " + e.Message); }

            if (r.Errores.Count == 0)
            {
                r.Codigo = "00";
                r.Descripcion = "Procesado Correctamente.";
                r.Mensaje = $"{(tipos.TryGetValue(x.Name.LocalName, out var tipo) ? tipo : "El documento " + x.Name.LocalName)} {id}, ha sido autorizada.";
                // The returned ApplicationResponse is built here and is not signed. The schemeName
                // of the UUID is copied from the document, and a document without it gets
                // CUFE-SHA384.
                r.Xml64 = Respuesta(nit, new[] { new[] { "02", "Documento validado por la DIAN", id, r.Clave, nomina ? "CUNE-SHA384" : (string)uuid.Attribute("schemeName") ?? "CUFE-SHA384" } });
                var respuesta = x.Element(Cac + "DocumentResponse");
                var referido = (string)respuesta?.Element(Cac + "DocumentReference")?.Element(Cbc + "UUID");
                if (x.Name.LocalName == "ApplicationResponse" && referido != null)
                    eventos.GetOrAdd(referido, _ => new ConcurrentQueue<string[]>()).Enqueue(new[]
                    {
                        (string)respuesta.Element(Cac + "Response")?.Element(Cbc + "ResponseCode"),
                        (string)respuesta.Element(Cac + "Response")?.Element(Cbc + "Description"), id, r.Clave, "CUDE-SHA384",
                    });
            }
            var nuevo = new Documento { R = r, Xml = bytes, Nit = nit, Control = D("InvoiceControl") };
            // The same key sent twice keeps the later result, except that a rejection never
            // replaces an earlier acceptance. For example, an accepted invoice resent with a
            // broken signature still answers 00 to GetStatus.
            if (r.Clave != "") documentos.AddOrUpdate(r.Clave, nuevo, (_, previo) => previo.R.Codigo == "00" && r.Codigo != "00" ? previo : nuevo);
            return r;
        }

        // ApplicationResponse de la DIAN: una cac:DocumentResponse por documento referido
        // ({ código, descripción, ID, UUID, esquema }); nada con nombre ID o UUID la sigue.
        static string Respuesta(string nit, IEnumerable<string[]> referidos)
        {
            var ahora = DateTime.UtcNow.AddHours(-5);
            XElement Parte(string nombre, string companyId) => E(Cac + nombre, E(Cac + "PartyTaxScheme",
                E(Cbc + "CompanyID", companyId), E(Cac + "TaxScheme", E(Cbc + "ID", "01"), E(Cbc + "Name", "IVA"))));
            var ar = E(Ar + "ApplicationResponse", Ns("cac", Cac), Ns("cbc", Cbc),
                E(Cbc + "UBLVersionID", "UBL 2.1"), E(Cbc + "CustomizationID", "1"), E(Cbc + "ProfileID", "DIAN 2.1"),
                E(Cbc + "ID", Interlocked.Increment(ref consecutivo)), E(Cbc + "IssueDate", ahora.ToString("yyyy-MM-dd")),
                E(Cbc + "IssueTime", ahora.ToString("HH:mm:ss") + "-05:00"),
                Parte("SenderParty", "800197268"), Parte("ReceiverParty", nit ?? ""),
                referidos.Select(d => E(Cac + "DocumentResponse",
                    E(Cac + "Response", E(Cbc + "ResponseCode", d[0]), E(Cbc + "Description", d[1])),
                    E(Cac + "DocumentReference", E(Cbc + "ID", d[2]), E(Cbc + "UUID", new XAttribute("schemeName", d[4]), d[3])))));
            return Convert.ToBase64String(Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + ar.ToString(SaveOptions.DisableFormatting)));
        }

        // Rangos de numeración (sts:InvoiceControl) de las facturas aceptadas del NIT.
        static IEnumerable<XElement> Rangos(XNamespace ns, string nit)
        {
            XNamespace n = Dc("NumberRangeResponse");
            string V(XElement control, string nombre) => control.Descendants().FirstOrDefault(e => e.Name.LocalName == nombre)?.Value ?? "";
            var rangos = documentos.Values.Where(d => d.Nit == nit && d.Control != null && d.R.Codigo == "00")
                .Select(d => new[] { "InvoiceAuthorization", "StartDate", "Prefix", "From", "To", "StartDate", "EndDate" }.Select(k => V(d.Control, k)).ToArray())
                .GroupBy(v => string.Join("|", v)).Select(g => g.First()).ToList();
            if (rangos.Count == 0)
                return new[] { E(ns + "OperationCode", "301"), E(ns + "OperationDescription", $"No se encontraron rangos de numeración para el NIT {nit}."), Nulo(ns + "ResponseList") };
            var campos = new[] { "ResolutionNumber", "ResolutionDate", "Prefix", "FromNumber", "ToNumber", "ValidDateFrom", "ValidDateTo" };
            return new[] { E(ns + "OperationCode", "100"), E(ns + "OperationDescription", "Acción completada OK"),
                E(ns + "ResponseList", Ns("n", n), rangos.Select(v => E(n + "NumberRangeResponse",
                    campos.Select((k, i) => E(n + k, v[i])), Nulo(n + "TechnicalKey")))) };
        }

        static IEnumerable<XElement> Campos(Resultado r) => r.Errores.Select(e => E(B + "ErrorMessage", E(C + "string", e)))
            .Concat(new[]
            {
                E(B + "IsValid", r.Codigo == "00" ? "true" : "false"), E(B + "StatusCode", r.Codigo),
                E(B + "StatusDescription", r.Descripcion), E(B + "StatusMessage", r.Mensaje),
                r.Xml64 == null ? Nulo(B + "XmlBase64Bytes") : E(B + "XmlBase64Bytes", r.Xml64), Nulo(B + "XmlBytes"),
                E(B + "XmlDocumentKey", r.Clave), E(B + "XmlFileName", r.Archivo),
            });

        static IEnumerable<XElement> NoEncontrado(string clave) => Campos(new Resultado
        {
            Codigo = "66", Descripcion = "TrackId no existe en los registros de la DIAN.", Mensaje = "", Clave = clave,
            Errores = { $"No se encontró el TrackId {clave}." },
        });

        static XElement Nulo(XName nombre) => E(nombre, new XAttribute(I + "nil", "true"));
        static XElement E(XName nombre, params object[] contenido) => new XElement(nombre, contenido);
        static XAttribute Ns(string prefijo, XNamespace ns) => new XAttribute(XNamespace.Xmlns + prefijo, ns);

        // Envío antiguo (SOAP 1.1, ReportarFactura): mismo examen del zip; "200" si se acepta.
        static (int, string, string) Legado(string documento)
        {
            var recibido = DateTime.Now;
            var r = Recibir(documento);
            return Sobre(S11, E(Rep + "EnvioFacturaElectronicaRespuesta", Ns("rep", Rep),
                E(Rep + "Version", "1"), E(Rep + "ReceivedDateTime", recibido.ToString("s")),
                E(Rep + "ResponseDateTime", DateTime.Now.ToString("s")), E(Rep + "Response", r.Codigo == "00" ? "200" : r.Codigo),
                E(Rep + "Comments", r.Codigo == "00" ? "Ejemplar recibido exitosamente pasará a verificación." : string.Join("//-//", r.Errores))));
        }

        static (int, string, string) Falla(XNamespace soap, string motivo) => Sobre(soap, soap == S11
            ? E(soap + "Fault", E("faultcode", "s:Client"), E("faultstring", motivo))
            : E(soap + "Fault", E(soap + "Code", E(soap + "Value", "s:Sender")),
                E(soap + "Reason", E(soap + "Text", new XAttribute(XNamespace.Xml + "lang", "es"), motivo))), 500);

        static (int, string, string) Sobre(XNamespace soap, XElement contenido, int estado = 200) =>
            (estado, soap == S11 ? "text/xml" : "application/soap+xml", E(soap + "Envelope",
                Ns("s", soap), E(soap + "Body", contenido)).ToString(SaveOptions.DisableFormatting));
    }
}
