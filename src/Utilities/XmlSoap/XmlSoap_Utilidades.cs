/*
 * Builds SOAP 1.2 requests for the DIAN web service, sends them, turns the SOAP replies into
 * Respuesta objects, and builds and signs a UBL AttachedDocument container from a reply. A typical
 * request goes GetXmlSoap → CrearXMLSoap, which assembles the envelope, → FirmarXmlSoap, which
 * posts it as Base64 inside JSON to a remote firma.php and decodes the signed XML it returns. The
 * signed text then goes to SendDian, and its reply goes to ValidarResDianFactura or
 * ValidarResDianEventos. AttachedDocument and FirmarAttachedDocument run in that order on a reply.
 * The class holds no fields, but SendDian changes process-wide ServicePointManager settings, and
 * most methods report failure as null or as exception text in the same string they would otherwise
 * return.
 */
using ContratoComponentes.Clases.Funciones;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CymeZa.Clases;
using CymeZa.Clases.SOAP_XML;
using CymeZa.Clases.Ubl_XML;
using CymeZa.Dian_UBL.AttachedDocumentV2;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;


namespace CymeZa.Utilities.XmlSoap
{
    /// <summary>
    /// The class has no fields, so each method depends only on its arguments, the UrlDian app
    /// setting and the global ServicePointManager state.
    /// </summary>
    public class XmlSoap_Utilidades
    {
        /// <summary>
        /// Creates an envelope holding one wcf method element whose children come from Tags in list
        /// order, then has it signed. A null Tags makes the foreach throw a NullReferenceException,
        /// so the caller gets that exception's message rather than XML.
        /// </summary>
        private string CrearXMLSoap(string MetodoDian = "", List<SetTagsSoap>Tags = null, string MetodoFirma = "", string urlDIAN = "", string pathCertificado = "", string claveCertificada = "", string urlXamp = "")
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();

                XmlElement Enveloppe = xmlDocument.CreateElement("soap", "Envelope", "http://www.w3.org/2003/05/soap-envelope");
                // Declaring both prefixes on the root puts soap and wcf in scope for every element
                // below it when the document is serialized.
                Enveloppe.SetAttribute("xmlns:soap", "http://www.w3.org/2003/05/soap-envelope");
                Enveloppe.SetAttribute("xmlns:wcf", "http://wcf.dian.colombia");

                xmlDocument.AppendChild(Enveloppe);

                // The header is created empty, and nothing in this method adds to it.
                XmlElement SoapHeader = xmlDocument.CreateElement("soap", "Header", "http://www.w3.org/2003/05/soap-envelope");
                Enveloppe.AppendChild(SoapHeader);

                XmlElement SoapBody = xmlDocument.CreateElement("soap", "Body", "http://www.w3.org/2003/05/soap-envelope");
                Enveloppe.AppendChild(SoapBody);

                // The method element's local name is MetodoDian, in the wcf namespace already
                // declared on the envelope.
                XmlElement Metodo = xmlDocument.CreateElement("wcf", MetodoDian, "http://wcf.dian.colombia");
                SoapBody.AppendChild(Metodo);

                foreach (SetTagsSoap i in Tags)
                {
                    // Each tag uses its own prefix and namespace. A tag whose ContentTag is null
                    // is written as an empty element. Text nodes hold raw text and are escaped
                    // when serialized, so content must not already contain entities such as &amp;.
                    XmlElement Etiqueta = xmlDocument.CreateElement(i.prefix, i.nameTagName, i.urlextension);
                    if (i.ContentTag != null)
                    {
                        XmlText valor = xmlDocument.CreateTextNode(i.ContentTag); //Agrega el valor en XML
                        Etiqueta.AppendChild(valor);
                    }

                     Metodo.AppendChild(Etiqueta);
                }

                // The unsigned envelope goes to the signer as Base64 inside a serialized JSON
                // body. On any exception the message text is returned instead of XML, so both come
                // back as plain strings.
                return FirmarXmlSoap(MetodoFirma, urlDIAN, Convert.ToBase64String(Encoding.UTF8.GetBytes(xmlDocument.InnerXml)), pathCertificado, claveCertificada, urlXamp);
            }
            catch (Exception ex) { return ex.Message; }
        }

         /// <summary>
         /// Builds the same envelope and children as CrearXMLSoap but returns it unsigned. On
         /// failure it returns the exception message instead of XML.
         /// </summary>
         public string CrearXMLSoapAjusteNomina(string MetodoDian = "", List<SetTagsSoap> Tags = null, string MetodoFirma = "", string urlDIAN = "", string pathCertificado = "", string claveCertificada = "", string urlXamp = "")
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();

                XmlElement Enveloppe = xmlDocument.CreateElement("soap", "Envelope", "http://www.w3.org/2003/05/soap-envelope");
                Enveloppe.SetAttribute("xmlns:soap", "http://www.w3.org/2003/05/soap-envelope");
                Enveloppe.SetAttribute("xmlns:wcf", "http://wcf.dian.colombia");

                xmlDocument.AppendChild(Enveloppe);

                XmlElement SoapHeader = xmlDocument.CreateElement("soap", "Header", "http://www.w3.org/2003/05/soap-envelope");
                Enveloppe.AppendChild(SoapHeader);

                XmlElement SoapBody = xmlDocument.CreateElement("soap", "Body", "http://www.w3.org/2003/05/soap-envelope");
                Enveloppe.AppendChild(SoapBody);

                XmlElement Metodo = xmlDocument.CreateElement("wcf", MetodoDian, "http://wcf.dian.colombia");
                SoapBody.AppendChild(Metodo);

                foreach (SetTagsSoap i in Tags) {
                    XmlElement Etiqueta = xmlDocument.CreateElement(i.prefix, i.nameTagName, i.urlextension);
                    if (i.ContentTag != null)
                    {
                        XmlText valor = xmlDocument.CreateTextNode(i.ContentTag); //Agrega el valor en XML
                        Etiqueta.AppendChild(valor);
                    }
                    Metodo.AppendChild(Etiqueta);
                }

                // No XML declaration was added, so the result starts directly at the soap:Envelope
                // element.
                return xmlDocument.InnerXml;
            }
            catch (Exception ex) { return ex.Message; }
        }

        /// <summary>
        /// Posts a JSON object with the method, the certificate password, the Base64 payload, the
        /// DIAN URL and the certificate path to urlXamp + "/firma.php". It then reads the
        /// xmlFirmado property from the JSON reply and Base64-decodes it as UTF-8. The path has
        /// backslashes turned into slashes and ".p12" appended, so "C:\certs\empresa" is sent as
        /// "C:/certs/empresa.p12".
        /// </summary>
        public string FirmarXmlSoap(string Metodo, string urlDIAN, string data, string pathCertificado, string claveCertificada, string urlXamp)
        {

            try
            {
                string nodoFirmado = "";

                using (WebClient wc = new WebClient())
                {
                    wc.Encoding = Encoding.UTF8;
                    // Aqui se pasan los parametros necesarios para que la URL SOAP construya el XML firmado
                    var parametros = JsonConvert.SerializeObject(new { metodo = Metodo, claveCp12 = claveCertificada, contenidoXML = data, urldian = urlDIAN, pathCertificateIn = pathCertificado.Replace("\\", "/") + ".p12" });
                    // Hacemos la consulta POST a la URL SOAP que genera el XML firmado
                    string json = wc.UploadString(new Uri(urlXamp + "/firma.php"), "POST", parametros);

                    // Traemos el XML a una variable de tipo string
                    dynamic response = JsonConvert.DeserializeObject(json);
                    // The reply is read through dynamic, so a missing or differently named
                    // property only shows up when the decode below runs.
                    nodoFirmado = response.xmlFirmado;
                }

                // Se decodifica la cadena de BASE64 a UTF8
                return Encoding.UTF8.GetString(
                        Convert.FromBase64String(nodoFirmado)
                    );

            }
            catch (Exception ex)
            {
                // Network, JSON and Base64 failures all come back as plain message text in the
                // same string slot as signed XML.
                return ex.Message;
            }
        }

        /// <summary>
        /// The public entry point for building and signing an envelope in one call.
        /// </summary>
        public string GetXmlSoap(string MetodoDian = "", List<SetTagsSoap> Tags = null, string MetodoFirma = "", string urlDIAN = "", string pathCertificado = "", string claveCertificada = "", string urlXamp = "")
        {
            return CrearXMLSoap(MetodoDian, Tags, MetodoFirma, urlDIAN, pathCertificado, claveCertificada, urlXamp);
        }

        /// <summary>
        /// Posts the request to the UrlDian app setting, or to the fixed URL when that key is
        /// absent, and returns the raw SOAP reply. Any exception, including the WebException that
        /// WebClient raises for HTTP error statuses, yields null. ValidarResDianEventos turns that
        /// null into Codigo "-1".
        /// </summary>
        public string SendDian(string xmlPeticion)
        {
            try
            {
                string respuestaSoap;

                using (WebClient wc = new WebClient())
                {
                    // FORZAR SERVICIO SOAP 1.2
                    wc.Headers["Content-Type"] = "application/soap+xml;charset=UTF-8;";
                    // The request string is encoded as UTF-8, matching the charset declared in the
                    // Content-Type header.
                    wc.Encoding = Encoding.UTF8;

                    // ServicePointManager settings are process-wide. Idle pooled connections close
                    // after 1000 ms. Assigning SecurityProtocol replaces the whole set, so every
                    // later HTTPS call in the process offers only TLS 1.2.
                    ServicePointManager.MaxServicePointIdleTime = 1000;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    respuestaSoap = wc.UploadString(
                        new Uri(System.Configuration.ConfigurationManager.AppSettings["UrlDian"] ?? "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc"), "POST", xmlPeticion);
                }

                return respuestaSoap;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps an event reply. Elements are found by lower-cased local name, ignoring namespace,
        /// so only element names matter.
        /// </summary>
        public Respuesta ValidarResDianEventos(string Resdian)
        {
            // A null reply (no answer) gives Codigo "-1". XDocument.Parse throws on malformed input
            // and this method has no catch, so such replies reach the caller as exceptions.
            Respuesta respuestaDian = new Respuesta();

            ///Lectura de Respuesta Dian

            var xmlEncabezado = Resdian == null ? null : XDocument.Parse(Resdian);
            
            if (xmlEncabezado != null)
            {
                // FirstOrDefault().Value throws a NullReferenceException when the element is
                // missing, and this method does not catch it. Convert.ToBoolean accepts "true" or
                // "false" in any letter case and throws on any other text.
                respuestaDian.IsValid = Convert.ToBoolean(xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "isvalid").FirstOrDefault().Value);
                respuestaDian.Codigo = xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "statuscode").FirstOrDefault().Value;
                respuestaDian.NodoPeticion = null;
                respuestaDian.NodoRespuesta = Resdian;

                // For a valid reply, Comentario is StatusDescription and CUFE is the
                // XmlDocumentKey text.
                if (respuestaDian.IsValid)
                {
                    string cufe = xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "xmldocumentkey").FirstOrDefault().Value;
                    string statusDescription = xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusdescription").FirstOrDefault().Value;


                    respuestaDian.Comentario = statusDescription;
                    respuestaDian.CUFE = cufe;
                    
                }
                else
                {
                   // Code "89" fills Comentario and CUFE the same way as a valid reply, but
                   // IsValid stays false.
                   if(respuestaDian.Codigo.Equals("89"))
                    {
                        string statusDescription = xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusdescription").FirstOrDefault().Value;
                        string cude = xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "xmldocumentkey").FirstOrDefault().Value;
                        respuestaDian.Comentario = statusDescription;
                        respuestaDian.CUFE = cude;
                    }
                    else
                    {
                        // Every ErrorMessage element is joined with "//-//". Two messages "A" and
                        // "B" with key "K" give "A//-// B CUDE: K" minus the space, that is
                        // "A//-//B CUDE: K". Value concatenates all nested text, so an
                        // ErrorMessage wrapping several strings contributes them run together.
                        string mensajeValidacion = string.Join("//-//", xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "errormessage").Select(r => r.Value));
                        string cude = xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "xmldocumentkey").FirstOrDefault().Value;
                        respuestaDian.Comentario = mensajeValidacion + " CUDE: "+ cude;
                        respuestaDian.CUFE = cude;
                    }
                }
                
            }
            else
            {
                respuestaDian.IsValid = false;
                respuestaDian.Codigo = "-1";
                respuestaDian.Comentario = Resdian == null ? "NO hay respuesta de la DIAN intente nuevamente, o contacte con el administrador!!!" : Resdian;
            }

            return respuestaDian;
        }
        /// <summary>
        /// Maps an invoice reply. The whole parse runs inside try, so a null or malformed reply, a
        /// missing element or bad Base64 all end in the catch with Codigo "-1".
        /// </summary>
        public Respuesta ValidarResDianFactura(string ResDian)
        {

            Respuesta respuestaDian = new Respuesta();

            ///Lectura de Respuesta Dian
            
            try {
                var xmlEncabezado = XDocument.Parse(ResDian);

                if (xmlEncabezado != null)
                {
                    respuestaDian.IsValid = Convert.ToBoolean(xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "isvalid").FirstOrDefault().Value);
                    respuestaDian.Codigo = xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "statuscode").FirstOrDefault().Value;

                    // Success needs both IsValid true and status code "00". Comentario is
                    // StatusDescription, a newline, StatusMessage, a newline, then the joined
                    // ErrorMessages. With description D, message M and no errors, it is "D\nM\n".
                    if (respuestaDian.IsValid && respuestaDian.Codigo.Equals("00"))
                    {

                        respuestaDian.Comentario = xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusdescription").FirstOrDefault().Value + "\n" +
                                    xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusmessage").FirstOrDefault().Value + "\n" +
                                     (xmlEncabezado.Descendants().Any(r => r.Name.LocalName.ToLower() == "errormessage") && xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "errormessage").Count() > 0 ? string.Join("//-//", xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "errormessage").Select(r => r.Value)) : "");
                        // Only on success, NodoRespuesta receives the XmlBase64Bytes content
                        // decoded from Base64 as UTF-8.
                        respuestaDian.NodoRespuesta = Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "xmlbase64bytes").FirstOrDefault().Value));
                    }
                    else
                    {
                        // Codes "90", "99" and "2" keep only StatusDescription. Every other
                        // failure code gets the joined ErrorMessages followed by " CUFE: " and the
                        // XmlDocumentKey text.
                        if(respuestaDian.Codigo.Equals("90") || respuestaDian.Codigo.Equals("99") || respuestaDian.Codigo.Equals("2"))
                        {
                            respuestaDian.Comentario = xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusdescription").FirstOrDefault().Value;
                        }
                        else
                        {
                            respuestaDian.Comentario = string.Join("//-//", xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "errormessage").Select(r => r.Value))+ " CUFE: "+ xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "xmldocumentkey").FirstOrDefault().Value;
                        }

                    }

                    // Comments over 3000 characters are cut to their first 2999. For example, 3500
                    // becomes 2999, while exactly 3000 is kept whole.
                    if (respuestaDian.Comentario != null && respuestaDian.Comentario.Length > 3000) respuestaDian.Comentario = respuestaDian.Comentario.Substring(0, 2999);
                }
                else
                {
                    respuestaDian.IsValid = false;
                    respuestaDian.Codigo = "-1";
                    respuestaDian.Comentario =  respuestaDian.NodoRespuesta == null ? "NO hay respuesta de la DIAN intente nuevamente, o contacte con el administrador!!!" : respuestaDian.NodoRespuesta;
                }

                return respuestaDian;
            }
            catch (Exception)
            {
                // Every exception path gives IsValid false and Codigo "-1", with the log hint as
                // Comentario unless NodoRespuesta was already set.
                respuestaDian.IsValid = false;
                respuestaDian.Codigo = "-1";
                respuestaDian.Comentario = respuestaDian.NodoRespuesta == null ? "Revisar log, no hay respuesta de la DIAN" : respuestaDian.NodoRespuesta;
                return respuestaDian;
            }
        }

        /// <summary>
        /// Decodes the DIAN reply's XmlBase64Bytes into an application response, reads its IDs and
        /// dates, and builds an AttachedDocument. The sent XML and the response are placed as CDATA
        /// sections. Any exception returns null, including a null Facturador, Cliente or nombreXml,
        /// since each is dereferenced.
        /// </summary>
        public string AttachedDocument(string ResDian, string nombreXml = null, string xmlDianEnvio = null, string nombreZip = null, bool IdSetPruebas = false, Tercero Cliente = null, Tercero Facturador = null)
        {
            string ElectronicDocument;

            try
            {
                Respuesta respuestaDian = new Respuesta();

                var xmlEncabezado = XDocument.Parse(ResDian);


                string resDian = Encoding.UTF8.GetString(Convert.FromBase64String(xmlEncabezado.Descendants().Where(r => r.Name.LocalName.ToLower() == "xmlbase64bytes").FirstOrDefault().Value));

                var subXml = XDocument.Parse(resDian);

                // The single extension holds an empty <u> element as content.
                // FirmarAttachedDocument removes the first child at this position before signing.
                List<UBLExtensionType> ubl = new List<UBLExtensionType>();
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<u></u>");
                ubl.Add(new UBLExtensionType() { ExtensionContent = doc.DocumentElement });



                DateTime fechaIssueDate;
                try
                {
                    // The last IssueDate in the response is parsed with the current culture. If it
                    // is missing or cannot be parsed, the current local time is used.
                    fechaIssueDate = Convert.ToDateTime(subXml.Descendants().Where(r => r.Name.LocalName.ToLower() == "issuedate").LastOrDefault().Value);
                }
                catch 
                {
                    fechaIssueDate = DateTime.Now;
                }


                // ProfileExecutionID and the UUID schemeID are "2" for the test set and "1"
                // otherwise. ID is "ad" + nombreZip, so "z001" gives "adz001". IssueTime uses the
                // "K" specifier, which appends the local offset, giving for example
                // "14:30:05-05:00". ParentDocumentID is the last element named id anywhere in the
                // response.
                AttachedDocumentType attachedDocument = new AttachedDocumentType()
                {
                    UBLVersionID = new UBLVersionIDType() { Value = "UBL 2.1" },
                    CustomizationID = new CustomizationIDType() { Value = "Documentos adjuntos" },
                    ProfileID = new ProfileIDType() { Value = "Factura Electrónica de Venta" },
                    ProfileExecutionID = new ProfileExecutionIDType() { Value = IdSetPruebas ? "2" : "1" },
                    ID = new IDType() { Value = "ad" + nombreZip },
                    IssueDate = new IssueDateType() { Value = Convert.ToDateTime(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).ToString("yyyy-MM-dd")) },
                    IssueTime = new IssueTimeType() { Value = DateTime.Now.ToString("HH:mm:ssK") },
                    DocumentType = new DocumentTypeType() { Value = "Contenedor de Factura Electrónica" },
                    ParentDocumentID = new ParentDocumentIDType() { Value =  subXml.Descendants().Where(r => r.Name.LocalName.ToLower() == "id").LastOrDefault().Value },
                    SenderParty = new PartyType()
                    {
                        PartyTaxScheme = new PartyTaxSchemeType[]
                {
                    new PartyTaxSchemeType()
                    {
                        // A blank TaxLevelCode becomes "ZZ". listName is "48" when the code
                        // contains "48" and "49" otherwise, so "ZZ" gets "49".
                        RegistrationName = new RegistrationNameType(){ Value=Facturador.RazonSocial},
                        CompanyID = new CompanyIDType()
                        {
                            schemeAgencyID="195",
                            schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                            schemeID=Facturador.DVNit,
                            schemeName= DianStandares.getTipoIDFiscal(Facturador.TipDoc),
                            Value = Facturador.Nit
                        },
                        TaxLevelCode = new TaxLevelCodeType
                        {
                            Value = (string.IsNullOrWhiteSpace(Facturador.TaxLevelCode) ? "ZZ" : Facturador.TaxLevelCode),
                             listName = (!string.IsNullOrWhiteSpace(Facturador.TaxLevelCode) && Facturador.TaxLevelCode.Contains("48")) ? "48" : "49"
                        },
                        TaxScheme = new TaxSchemeType()
                        {
                            ID = new IDType(){ Value="01"},
                            Name= new NameType1(){ Value="IVA"},
                        },
                    }
                }
                    },
                    ReceiverParty = new PartyType()
                    {
                        PartyTaxScheme = new PartyTaxSchemeType[]
                {
                    new PartyTaxSchemeType()
                    {
                        // The receiver uses the same fiscal-ID, TaxLevelCode and listName rules as
                        // the sender, applied to Cliente.
                        RegistrationName = new RegistrationNameType(){ Value=Cliente.RazonSocial},
                        CompanyID = new CompanyIDType()
                        {
                            schemeAgencyID="195",
                            schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                            schemeID=Cliente.DVNit,
                            schemeName= DianStandares.getTipoIDFiscal(Cliente.TipDoc),
                            Value = Cliente.Nit
                    },
                        TaxLevelCode = new TaxLevelCodeType
                        {
                            Value = (string.IsNullOrWhiteSpace(Cliente.TaxLevelCode) ? "ZZ" : Cliente.TaxLevelCode),
                            listName = (!string.IsNullOrWhiteSpace(Cliente.TaxLevelCode) && Cliente.TaxLevelCode.Contains("48")) ? "48" : "49"
                        },
                        TaxScheme = new TaxSchemeType()
                        {
                            ID = new IDType(){ Value="01"},
                            Name= new NameType1(){ Value="IVA"},
                        },
                    }
                }
                    },
                    Attachment = new AttachmentType()
                    {
                        ExternalReference = new ExternalReferenceType()
                        {
                            MimeCode = new MimeCodeType() { Value = "text/xml" },
                            EncodingCode = new EncodingCodeType() { Value = "UTF-8" },
                            Description = new DescriptionType[] { new DescriptionType() { Value = "AQUICDATAXMLENVIADO" } }
                        }
                    },
                    ParentDocumentLineReference = new LineReferenceType[1]
                    {
                new LineReferenceType()
                {
                    // The UUID scheme is CUFE-SHA384 when nombreXml starts with "fv", checked
                    // case-sensitively, and CUDE-SHA384 otherwise. The UUID is the last uuid
                    // element in the response, and ValidationResultCode is its first ResponseCode.
                    // The validation date reuses the issue date read above, and the validation
                    // time is the last IssueTime text.
                    LineID = new LineIDType() { Value = "1" },
                    DocumentReference = new DocumentReferenceType()
                    {
                        ID = new IDType() { Value =  subXml.Descendants().Where(r => r.Name.LocalName.ToLower() == "id").LastOrDefault().Value },
                        UUID = new UUIDType() { schemeName = nombreXml.StartsWith("fv")? "CUFE-SHA384":"CUDE-SHA384" , schemeID = IdSetPruebas ? "2" : "1", Value =  subXml.Descendants().Where(r => r.Name.LocalName.ToLower() == "uuid").LastOrDefault().Value },
                        IssueDate = new IssueDateType() { Value = Convert.ToDateTime(fechaIssueDate.ToString("yyyy-MM-dd")) },
                        DocumentType = new DocumentTypeType() { Value = "ApplicationResponse" },
                        Attachment = new AttachmentType()
                        {
                            ExternalReference = new ExternalReferenceType()
                            {
                                MimeCode = new MimeCodeType() { Value = "text/xml" },
                                EncodingCode = new EncodingCodeType() { Value = "UTF-8" },
                                Description = new DescriptionType[] { new DescriptionType() { Value = "AQUICDATARESPONSE" } }
                            }
                        },
                        ResultOfVerification = new ResultOfVerificationType()
                        {
                            ValidatorID = new ValidatorIDType() { Value = "Unidad Especial Dirección de Impuestos y Aduanas Nacionales" },
                            ValidationResultCode = new ValidationResultCodeType() { Value = subXml.Descendants().Where(r=>r.Name.LocalName.ToLower()=="responsecode").FirstOrDefault().Value },
                            ValidationDate = new ValidationDateType() { Value = Convert.ToDateTime(fechaIssueDate.ToString("yyyy-MM-dd")) },
                            ValidationTime = new ValidationTimeType() { Value =subXml.Descendants().Where(r => r.Name.LocalName.ToLower() == "issuetime").LastOrDefault().Value }
                        }
                    }
                }
                    }
                };
                attachedDocument.UBLExtensions = ubl.ToArray();
                // Only the OuterXml string of the serialized result is kept. The placeholders are
                // substituted as text afterwards, not as nodes.
                respuestaDian.NodoRespuesta = XML.Serializar(attachedDocument, false).OuterXml;

                // Every occurrence of "utf-16" is replaced, not only the one in the declaration.
                // The embedded documents are spliced in after that replacement, so their own text
                // is left as is. A null xmlDianEnvio concatenates as empty, which gives
                // "<![CDATA[]]>".
                respuestaDian.NodoRespuesta = respuestaDian.NodoRespuesta.Replace("utf-16", "utf-8").Replace("AQUICDATARESPONSE", "<![CDATA[" + resDian + "]]>").Replace("AQUICDATAXMLENVIADO", "<![CDATA[" + xmlDianEnvio + "]]>");

                ElectronicDocument = respuestaDian.NodoRespuesta;

            }
            catch(Exception)
            {
                // Null is the single failure signal, whatever step failed.
                ElectronicDocument = null;
            }
              
            return ElectronicDocument;
        }

        /// <summary>
        /// Loads the container and deletes the placeholder, then signs the UTF-8 bytes with
        /// FirmaElectronica using the Proveedor role and the certificate at pathCertificado +
        /// ".p12". Unlike FirmarXmlSoap, the path's backslashes are kept. Any failure returns null.
        /// </summary>
        public string FirmarAttachedDocument(string xml, string pathCertificado, string claveCertificado)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xml);


                // Takes the first child three levels below the root and removes that node's first
                // child. This assumes the extension block serializes as the root's first child,
                // where AttachedDocument put the <u> placeholder. If any step is missing, the
                // exception yields null.
                XmlNode xmlNode = xmlDocument.DocumentElement.ChildNodes[0].ChildNodes[0].ChildNodes[0];
                xmlNode.RemoveChild(xmlNode.ChildNodes[0]);

                byte[] archivo = Encoding.UTF8.GetBytes(xmlDocument.InnerXml);

                eFacturacionColombia_V2.Firma.FirmaElectronica firmaElectronica = new eFacturacionColombia_V2.Firma.FirmaElectronica();

                firmaElectronica.RolFirmante = eFacturacionColombia_V2.Firma.RolFirmante.Proveedor;
                firmaElectronica.RutaCertificado = pathCertificado + ".p12";
                firmaElectronica.ClaveCertificado = claveCertificado;
                // The signing time passed in is the local time at this call.
                byte[] salida = firmaElectronica.FirmarAttachedDocument(archivo, DateTime.Now, 1);

                return Encoding.UTF8.GetString(salida);

            }
            catch (Exception)
            {

                return null;
            }

        }
    }
}
