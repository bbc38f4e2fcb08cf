/*
 * Builds SOAP request text for the DIAN electronic-document web service, sends it through a
 * ClienteSOAP, and maps each XML reply into a Respuesta. A constructor fixes the zip path, the
 * parties and the software credentials; the credentials are read back from the client, and every
 * header and body builder then reads this instance state. Enviar pairs a WS-Security username
 * header with the legacy invoice body. EnviarV2 (invoices) and EnviarNomina (payroll) use an empty
 * header, pick a synchronous or a test-set body by whether a test-set id is configured, and for
 * test sets poll GetStatusZip until processing ends. Every reply is read from
 * soapCliente.NodoRespuesta right after the call, and on acceptance the V2 methods return a
 * serialized AttachedDocument holding the sent XML and the decoded response.
 */
using CymeZa.Clases.Ubl_XML;
using CymeZa.Funciones;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using PartyType = CymeZa.Dian_UBL.AttachedDocumentV2.PartyType;
using IDType = CymeZa.Dian_UBL.AttachedDocumentV2.IDType;
using RegistrationNameType = CymeZa.Dian_UBL.AttachedDocumentV2.RegistrationNameType;
using CompanyIDType = CymeZa.Dian_UBL.AttachedDocumentV2.CompanyIDType;
using TaxLevelCodeType = CymeZa.Dian_UBL.AttachedDocumentV2.TaxLevelCodeType;
using NameType1 = CymeZa.Dian_UBL.AttachedDocumentV2.NameType1;
using PartyTaxSchemeType = CymeZa.Dian_UBL.AttachedDocumentV2.PartyTaxSchemeType;
using AttachmentType = CymeZa.Dian_UBL.AttachedDocumentV2.AttachmentType;
using LineReferenceType = CymeZa.Dian_UBL.AttachedDocumentV2.LineReferenceType;
using DocumentReferenceType = CymeZa.Dian_UBL.AttachedDocumentV2.DocumentReferenceType;
using ExternalReferenceType = CymeZa.Dian_UBL.AttachedDocumentV2.ExternalReferenceType;
using UUIDType = CymeZa.Dian_UBL.AttachedDocumentV2.UUIDType;
using DescriptionType = CymeZa.Dian_UBL.AttachedDocumentV2.DescriptionType;
using AttachedDocumentType = CymeZa.Dian_UBL.AttachedDocumentV2.AttachedDocumentType;
using IssueDateType = CymeZa.Dian_UBL.AttachedDocumentV2.IssueDateType;
using IssueTimeType = CymeZa.Dian_UBL.AttachedDocumentV2.IssueTimeType;
using EncodingCodeType = CymeZa.Dian_UBL.AttachedDocumentV2.EncodingCodeType;
using MimeCodeType = CymeZa.Dian_UBL.AttachedDocumentV2.MimeCodeType;
using ResultOfVerificationType = CymeZa.Dian_UBL.AttachedDocumentV2.ResultOfVerificationType;
using ValidationDateType = CymeZa.Dian_UBL.AttachedDocumentV2.ValidationDateType;
using ValidationTimeType = CymeZa.Dian_UBL.AttachedDocumentV2.ValidationTimeType;
using ValidatorIDType = CymeZa.Dian_UBL.AttachedDocumentV2.ValidatorIDType;
using ValidationResultCodeType = CymeZa.Dian_UBL.AttachedDocumentV2.ValidationResultCodeType;
using CymeZa.Dian_UBL.AttachedDocumentV2;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Configuration;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.ServiceModel.Security.Tokens;
using System.ServiceModel;
using System.Runtime.Remoting.Messaging;
using System.Xml.XPath;

namespace CymeZa.Clases.SOAP_XML
{
    /// <summary>
    /// Holds the data for one submission and the client that carries it; the send methods return
    /// their outcome in a Respuesta and report failures there rather than throwing.
    /// </summary>
    public class Envelope
    {
        /// <summary>
        /// Username placed in the legacy WS-Security header; always copied from the client's
        /// getIdusuario, never from a constructor parameter directly.
        /// </summary>
        private string IdSoftware { get; set; }
        /// <summary>
        /// Password for the legacy header and also the password used to open the certificate file
        /// in SoapHeaderV2A.
        /// </summary>
        private string ClaveSoftware { get; set; }
        /// <summary>
        /// Path of the zip being sent: its file name goes into the V2 bodies, its bytes go in as
        /// base64, and its name without extension, minus the first character, forms the
        /// AttachedDocument ID.
        /// </summary>
        private string RutaDocumentZip { get; set; }
        /// <summary>
        /// Client that performs each HTTP call and keeps the last request and reply in NodoPeticion
        /// and NodoRespuesta; the send methods read NodoRespuesta right after each call, so only
        /// the latest reply is ever available.
        /// </summary>
        private Funciones.ClienteSOAP soapCliente { get; set; }

        /// <summary>
        /// Invoice number used only by the legacy body built in SoapBody.
        /// </summary>
        private string Consecutivo { get; set; }
        /// <summary>
        /// Load date used only as IssueDate in the legacy body.
        /// </summary>
        private DateTime FechaCargue { get; set; }

        /// <summary>
        /// Issuer party: its Nit goes into the legacy body and its data fills SenderParty of the
        /// AttachedDocument.
        /// </summary>
        private Ubl_XML.Tercero FacturadorElec { get; set; }
        /// <summary>
        /// Receiver party, null by default; the accepted path of EnviarV2 and EnviarNomina reads
        /// it, and when it is null that step throws into the catch that only logs the error.
        /// </summary>
        private Ubl_XML.Tercero ClienteFElec { get; set; }
        /// <summary>
        /// Test-set id from the client. Null, empty or whitespace selects the production flow; any
        /// other text selects SendTestSetAsync, the habilitation host and the GetStatusZip polling.
        /// </summary>
        private string IdSetPruebas { get; set; }

        /// <summary>
        /// Sent XML as base64; it is decoded into a CDATA section of the AttachedDocument, so text
        /// that is not valid base64 makes that step throw into the logging catch.
        /// </summary>
        private string XmlEnviado { get; set; }
        /// <summary>
        /// Name of the sent XML; a leading "fv" (case-sensitive) sets the UUID scheme to
        /// CUFE-SHA384, anything else gives CUDE-SHA384.
        /// </summary>
        private string NombreXmlEnviado { get; set; }
        private bool EnvioCorreoNom { get; set; }
        /// <summary>
        /// Envelope con el contenido para el envio
        /// </summary>
        public Envelope(string agConsecutivoFactura, string agRutaZip, DateTime agFechaCargue, Ubl_XML.Tercero agFacturadorElec,  string agXmlEnviado, string agNombreXmlEnviado, bool agEnvioCorNom, Funciones.ClienteSOAP agCliente = null, Ubl_XML.Tercero agClienteFElec = null)
        {
              
            // A client passed in is used as is; without one a default client is built with a fixed
            // endpoint and fixed software values.
            if (agCliente != null)
                soapCliente = agCliente;
            else
            soapCliente = new Funciones.ClienteSOAP("https://vpfe-hab.dian.gov.co/WcfDianCustomerServices.svc",
                        "http://localhost:1200/",
                        "Post",
                        "SOFTWARE_ID_PLACEHOLDER",
                        "SOFTWARE_PIN_PLACEHOLDER",
                        "SOFTWARE_PASSWORD_PLACEHOLDER",
                        "12345",
                        "",
                        "",
                        false,
                        "");
            RutaDocumentZip = agRutaZip;
            // Credentials and test-set id are taken from whichever client was chosen, so a
            // supplied client's configuration overrides the fixed defaults.
            IdSoftware = soapCliente.getIdusuario();
            ClaveSoftware = soapCliente.getClave();
            IdSetPruebas = soapCliente.getIDSetTest();
            // The remaining values are stored unchanged; none is checked for null here.
            FechaCargue = agFechaCargue;
            Consecutivo = agConsecutivoFactura;
            FacturadorElec = agFacturadorElec;
            ClienteFElec = agClienteFElec;
             
            XmlEnviado = agXmlEnviado;
            NombreXmlEnviado = agNombreXmlEnviado;
            EnvioCorreoNom = agEnvioCorNom;
        }
        /// <summary>
        /// Envelope para el envio del archivo zip
        /// </summary>
        public Envelope(string agConsecutivoFactura, string agRutaZip, DateTime agFechaCargue,  string agIdSoftware, string agClaveSoftware)
        {

            // Only the zip path and credentials are set by this constructor; the parties, invoice
            // number and sent XML stay null, so any send path that reads them ends in that
            // method's catch block.
            soapCliente = new Funciones.ClienteSOAP("https://vpfe-hab.dian.gov.co/WcfDianCustomerServices.svc",
                        "http://localhost:1200/",
                        "Post",
                        agIdSoftware,
                        "SOFTWARE_PIN_PLACEHOLDER",
                        agClaveSoftware,
                        "12345",
                        "",
                        "",
                        false,
                        "");

            RutaDocumentZip = agRutaZip;
            // As in the first constructor, these three values come back from the new client, which
            // was built from agIdSoftware and agClaveSoftware.
            IdSoftware = soapCliente.getIdusuario();
            ClaveSoftware = soapCliente.getClave();
            IdSetPruebas = soapCliente.getIDSetTest();
        }

        /// <summary>
        /// Returns a new random GUID string on each call, so each legacy header carries a distinct
        /// nonce.
        /// </summary>
        protected string getNonce()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// cabezera del soap 
        /// </summary>
        private StringBuilder SoapHeader()
        {
            string nonceText = getNonce();

            // The nonce is the base64 of the GUID's UTF-8 text: 36 characters give 36 bytes, which
            // encode to 48 base64 characters with no padding.
            string nonceBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(nonceText));
            string dateTime;
            // Current time converted to UTC with millisecond precision; the T and Z in the format
            // are copied as literal characters.
            dateTime = DateTime.Now.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

            // Builds the WS-Security UsernameToken header with the soapenv prefix that the legacy
            // body also uses.
            StringBuilder header = new StringBuilder();
            header.Append("<soapenv:Header>");
            header.Append("<wsse:Security xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
            header.Append("<wsse:UsernameToken>");
            // Username and password are concatenated without XML escaping, so they must not
            // contain characters such as < or &; the password is sent as plain text with no Type
            // attribute.
            header.Append("<wsse:Username>" + IdSoftware + "</wsse:Username>");
            header.Append("<wsse:Password>" + ClaveSoftware + "</wsse:Password>");
            header.Append("<wsse:Nonce EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + nonceBase64 + "</wsse:Nonce>");
            header.Append("<wsu:Created>" + dateTime + "</wsu:Created>");
            header.Append("</wsse:UsernameToken>");
            header.Append("</wsse:Security>");
            header.Append("</soapenv:Header>");

            return header;
        }

        /// <summary>
        /// Builds a signed WS-Security header: a timestamp, the certificate as a binary token, a
        /// signature block and WS-Addressing Action and To elements.
        /// </summary>
        private StringBuilder SoapHeaderV2A()
        {
            DateTime header_create = DateTime.Now.ToUniversalTime();
            // The timestamp validity window is five minutes, measured from the same UTC instant
            // written in Created.
            DateTime header_expires = header_create.AddMinutes(5);
            StringBuilder header = new StringBuilder();
            // Loads the .p12 file under the client's certificate folder, using ClaveSoftware as
            // its password; a missing file or a wrong password throws from the X509Certificate2
            // constructor.
            X509Certificate2 cert = new X509Certificate2(soapCliente.getRutaCert()+"\\Library\\Certificado.p12", ClaveSoftware);
            // to_id ties the signature Reference URI "#id-" + to_id to the wsa:To element's
            // wsu:Id "id-" + to_id. Both must use the same value.
            string to_id = Guid.NewGuid().ToString();
            // cert_id links the BinarySecurityToken's wsu:Id "X509-" + cert_id to the KeyInfo
            // reference URI "#X509-" + cert_id.
            string cert_id = Guid.NewGuid().ToString();
            header.Append("<soap:Header xmlns:wsa=\"http://www.w3.org/2005/08/addressing\">");
            header.Append("<wsse:Security xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
            // The timestamp, signature, KeyInfo and token-reference ids each get a fresh GUID, so
            // no two headers share an id.
            header.Append("<wsu:Timestamp wsu:Id=\"" + "TS-TS-" + Guid.NewGuid().ToString() + "\">");
            header.Append("<wsu:Created>" + header_create.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + "</wsu:Created>");
            header.Append("<wsu:Expires>" + header_expires.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + "</wsu:Expires>");
            header.Append("</wsu:Timestamp>");
            // RawData is the certificate's DER encoding, base64-encoded here as the X509v3 binary
            // token; the private key is not part of it.
            header.Append("<wsse:BinarySecurityToken EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\" ValueType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3\" wsu:Id=\"X509-" + cert_id + "\">" + Convert.ToBase64String(cert.RawData) + "</wsse:BinarySecurityToken>");
            header.Append("<ds:Signature Id=\"" + "SIG-" + Guid.NewGuid().ToString() + "\" xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\">" +
                        @"
                        <ds:SignedInfo>
                            <ds:CanonicalizationMethod Algorithm=""http://www.w3.org/2001/10/xml-exc-c14n#"">
                                <ec:InclusiveNamespaces PrefixList=""wsa soap wcf"" xmlns:ec=""http://www.w3.org/2001/10/xml-exc-c14n#""/>
                                </ds:CanonicalizationMethod>
                                    <ds:SignatureMethod Algorithm=""http://www.w3.org/2001/04/xmldsig-more#rsa-sha256""/>
                                        <ds:Reference URI=""" + "#id-" + to_id + @""">
                                            < ds:Transforms>
                                                <ds:Transform Algorithm=""http://www.w3.org/2001/10/xml-exc-c14n#"">
                                                    <ec:InclusiveNamespaces PrefixList=""soap wcf"" xmlns:ec=""http://www.w3.org/2001/10/xml-exc-c14n#""/>
                                                </ds:Transform>
                                            </ds:Transforms>
                                            <ds:DigestMethod Algorithm=""http://www.w3.org/2001/04/xmlenc#sha256""/>
                                            <ds:DigestValue>5KHe5XbmQ6gvLhV/GBJrIPcGwacPg3r7f1CaPbVurFQ=</ds:DigestValue>
                                        </ds:Reference>
                                    </ds:SignedInfo>
                                <ds:SignatureValue>aynOFFnvW4yRsH07MW9vLQYHaphdrTc6OQMgBQL4Lyh57fSXirCFKO9AYYx8XC1KbhwyQQc3lkI7
            3uhP4iwjxwkaDDuF/J4onZAODhzgMgNoBzmkwiQ1hEhlNmm05hydEpXHvDkL6rPkaEECmMoATh+O
            aYLBw3PL/OKdjm/ekoThd7o0SM0jxBkTzw90oQAjL86XJ6mMccfJWOEV1sU8aJp7G3A+j4O3UO6D
            a4KaZRKp3rClvOII/vs1a4buwazbDUaYp0lMzwXojZ0Vm0qneknMtq0a/IlOl7V4qwL6WVWMyEP2
            biyuOwUdcCev+cLd+3zkKBJJXBya68nJd+L2XQ==</ds:SignatureValue>
                                <ds:KeyInfo Id=""" + "KI-" + Guid.NewGuid().ToString() + @""">
                                    < wsse:SecurityTokenReference wsu:Id=""" + "STR-" + Guid.NewGuid().ToString() + @"""> 
                                        < wsse:Reference URI=""" + "#X509-" + cert_id + @""" ValueType=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3""/>
                                    </wsse:SecurityTokenReference>
                                </ds:KeyInfo>
                        </ds:Signature>");

            header.Append("</wsse:Security>");
            // The action is fixed to SendBillSync whatever body this header is paired with.
            header.Append("<wsa:Action>http://wcf.dian.colombia/IWcfDianCustomerServices/SendBillSync</wsa:Action>");
            // wsu is declared again on this element because it sits outside wsse:Security, where
            // the first declaration was made.
            header.Append("<wsa:To wsu:Id=\"" + "id-" + to_id + "\" xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">https://vpfe-hab.dian.gov.co/WcfDianCustomerServices.svc</wsa:To>");
            header.Append("</soap:Header>");

            return header;
        }
      
        /// <summary>
        /// Empty SOAP header used by every V2 and payroll send and by each status poll, so the
        /// header itself carries no credentials.
        /// </summary>
        private StringBuilder SoapHeaderV2()
        {
            StringBuilder header = new StringBuilder();
            header.Append("<soap:Header/>");

            return header;
        }

        /// <summary>
        /// cuerpo del soap 
        /// </summary>
        private StringBuilder SoapBody()
        {
            // Legacy request body; the rep prefix is declared only through the namespace list that
            // Enviar passes to Consumir.
            StringBuilder xmlSoapBody = new StringBuilder();
            xmlSoapBody.Append("<soapenv:Body>");
            xmlSoapBody.Append("<rep:EnvioFacturaElectronicaPeticion>");
            xmlSoapBody.Append("<rep:NIT>" + FacturadorElec.Nit + "</rep:NIT>");
            xmlSoapBody.Append("<rep:InvoiceNumber>" + Consecutivo + "</rep:InvoiceNumber>");

            // FechaCargue is formatted as stored; the trailing Z is literal text and no UTC
            // conversion is done.
            xmlSoapBody.Append("<rep:IssueDate>" + FechaCargue.ToString("yyyy-MM-ddTHH:mm:ssZ") + "</rep:IssueDate>");
            // The whole zip is read and embedded as base64; a missing file throws, and Enviar's
            // outer catch turns that into Codigo "-1".
            string DocumentBase64 = Cifrado.toFileBase64(RutaDocumentZip);
            xmlSoapBody.Append("<rep:Document>" + DocumentBase64 + "</rep:Document>");

            xmlSoapBody.Append("</rep:EnvioFacturaElectronicaPeticion>");
            xmlSoapBody.Append("</soapenv:Body>");

            return xmlSoapBody;
        }
        
        /// <summary>
        /// Synchronous invoice body: the zip's file name and base64 content under SendBillSync,
        /// with the wcf prefix declared by the caller.
        /// </summary>
        private StringBuilder SoapBodyV2()
        {
            StringBuilder xmlSoapBody = new StringBuilder();
            xmlSoapBody.Append("<soap:Body>");
            xmlSoapBody.Append("<wcf:SendBillSync>");
            // Only the file name is sent, without its directory; a path ending in \out\z0012.zip
            // sends z0012.zip.
            xmlSoapBody.Append("<wcf:fileName>" + Path.GetFileName(RutaDocumentZip) + "</wcf:fileName>");
            string DocumentBase64 = Cifrado.toFileBase64(RutaDocumentZip);
            xmlSoapBody.Append("<wcf:contentFile>" + DocumentBase64 + "</wcf:contentFile>");
            xmlSoapBody.Append("</wcf:SendBillSync>");
            xmlSoapBody.Append("</soap:Body>");
            return xmlSoapBody;
        }
        /// <summary>
        /// Payroll body: the same shape as SoapBodyV2, but under the SendNominaSync operation.
        /// </summary>
        private StringBuilder SoapBodyNom()
        {
            StringBuilder xmlSoapBody = new StringBuilder();
            xmlSoapBody.Append("<soap:Body>");
            xmlSoapBody.Append("<wcf:SendNominaSync>");
            xmlSoapBody.Append("<wcf:fileName>" + Path.GetFileName(RutaDocumentZip) + "</wcf:fileName>");
            string DocumentBase64 = Cifrado.toFileBase64(RutaDocumentZip);
            xmlSoapBody.Append("<wcf:contentFile>" + DocumentBase64 + "</wcf:contentFile>");
            xmlSoapBody.Append("</wcf:SendNominaSync>");
            xmlSoapBody.Append("</soap:Body>");
            return xmlSoapBody;
        }

        /// <summary>
        /// Test-set body shared by EnviarV2 and EnviarNomina whenever IdSetPruebas has text; it
        /// adds the testSetId element to the file name and content.
        /// </summary>
        private StringBuilder SoapBodyV2Test()
        {
            StringBuilder xmlSoapBody = new StringBuilder();
            xmlSoapBody.Append("<soap:Body>");
            xmlSoapBody.Append("<wcf:SendTestSetAsync>");
            xmlSoapBody.Append("<wcf:fileName>" + Path.GetFileName(RutaDocumentZip) + "</wcf:fileName>");
            string DocumentBase64 = Cifrado.toFileBase64(RutaDocumentZip);
            xmlSoapBody.Append("<wcf:contentFile>" + DocumentBase64 + "</wcf:contentFile>");
            xmlSoapBody.Append("<wcf:testSetId>" + IdSetPruebas + "</wcf:testSetId>");
            xmlSoapBody.Append("</wcf:SendTestSetAsync>");
            xmlSoapBody.Append("</soap:Body>");
            return xmlSoapBody;
        }
        /// <summary>
        /// Status query body; EnviarV2 and EnviarNomina pass the ZipKey returned by an asynchronous
        /// test-set submission as the trackId.
        /// </summary>
        private StringBuilder SoapBodyGSZip(string ZipFileOrTID)
        {
            StringBuilder xmlSoapBody = new StringBuilder();
            xmlSoapBody.Append("<soap:Body>");
            xmlSoapBody.Append("<wcf:GetStatusZip>");
            xmlSoapBody.Append("<wcf:trackId>" + ZipFileOrTID + "</wcf:trackId>");
            xmlSoapBody.Append("</wcf:GetStatusZip>");
            xmlSoapBody.Append("</soap:Body>");
            return xmlSoapBody;
        }

        /// <summary>
        /// This is the legacy send. A failure while building or sending gives Codigo "-1" with the
        /// exception message. A reply that cannot be read gives Codigo "-1" with the raw response
        /// as Comentario.
        /// </summary>
        public Respuesta Enviar()
        {
            // Legacy send. Codigo, Comentario and the two dates come from the reply; NodoPeticion
            // is copied only when every lookup succeeds.
            Respuesta soapResponse = new Respuesta();
            try
            {

                List<string> namespaces = new List<string>();
                namespaces.Add("xmlns:rep=\"http://www.dian.gov.co/servicios/facturaelectronica/ReportarFactura\"");

                // Consumir sends the request and stores the reply text in the client's
                // NodoRespuesta, which is read next.
                soapCliente.Consumir(namespaces, SoapHeader(), SoapBody());
                try
                {
                    // Elements are matched by local name, so prefixes and namespaces in the reply
                    // do not matter, but the names must match case exactly.
                    var xmlRootElement = XDocument.Parse(soapCliente.NodoRespuesta);
                    // A missing element makes FirstOrDefault return null and .Value throw, which
                    // lands in the catch below.
                    soapResponse.Codigo = xmlRootElement.Descendants().Where(r => r.Name.LocalName == "Response").FirstOrDefault().Value;
                    soapResponse.Comentario = xmlRootElement.Descendants().Where(r => r.Name.LocalName == "Comments").FirstOrDefault().Value;
                    // DateTime.Parse uses the current culture; text it cannot parse also goes to
                    // the catch below.
                    soapResponse.fechaPeticion = DateTime.Parse(xmlRootElement.Descendants().Where(r => r.Name.LocalName == "ReceivedDateTime").FirstOrDefault().Value);
                    soapResponse.fechaRespuesta = DateTime.Parse(xmlRootElement.Descendants().Where(r => r.Name.LocalName == "ResponseDateTime").FirstOrDefault().Value);
                    soapResponse.NodoPeticion = soapCliente.NodoPeticion;
                }
                catch (Exception) {
                    soapResponse.Codigo = "-1";
                    soapResponse.Comentario = soapCliente.NodoRespuesta;

                }
                
            }
            catch (Exception ex)
            {
                soapResponse.Codigo = "-1";
                soapResponse.Comentario = "Error en el proceso de envío, Mensaje de error: " + ex.Message;
            }
            return soapResponse;
        }

        /// <summary>
        /// Invoice send. A blank IdSetPruebas sends synchronously to production; otherwise it
        /// submits the test set to the habilitation host and polls GetStatusZip for the final
        /// status.
        /// </summary>
        public Respuesta EnviarV2()
        {
            Respuesta soapResponse = new Respuesta();
            try
            {
                List<string> namespaces = new List<string>();
                StringBuilder header;
                StringBuilder body;
                string action;
                string url;
                namespaces.Add("xmlns:wcf=\"http://wcf.dian.colombia\"");
                header = SoapHeaderV2();
                // IsNullOrWhiteSpace already covers null, so "   " also counts as no test set; the
                // body, action and URL are all chosen by this same test so that they stay
                // consistent.
                body = (IdSetPruebas == null || string.IsNullOrWhiteSpace(IdSetPruebas)) ? SoapBodyV2() : SoapBodyV2Test();
                action = (IdSetPruebas == null || string.IsNullOrWhiteSpace(IdSetPruebas)) ? "http://wcf.dian.colombia/IWcfDianCustomerServices/SendBillSync" : "http://wcf.dian.colombia/IWcfDianCustomerServices/SendTestSetAsync";
                url = (IdSetPruebas == null || string.IsNullOrWhiteSpace(IdSetPruebas)) ? "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc" : "https://vpfe-hab.dian.gov.co/WcfDianCustomerServices.svc";
                // ConsumirV2M takes the SOAP action and target URL explicitly, unlike the legacy
                // Consumir.
                soapCliente.ConsumirV2M(namespaces, header, body, action, url);
                try
                {
                    // Parse throws on malformed or null reply text, which sends control to the
                    // inner catch with Codigo "-1".
                    var xmlRootElement = XDocument.Parse(soapCliente.NodoRespuesta);
                    if (xmlRootElement != null)
                    {
                        // Polling starts only for a test set whose reply has a non-empty zipkey
                        // element; local names are lower-cased, so ZipKey and zipkey both match.
                        if (IdSetPruebas != null && !string.IsNullOrWhiteSpace(IdSetPruebas) && xmlRootElement.Descendants().Any(r => r.Name.LocalName.ToLower() == "zipkey") && xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "zipkey").FirstOrDefault().Value != null && xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "zipkey").FirstOrDefault().Value != "")
                        { 
                            string ZipKey = xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "zipkey").FirstOrDefault().Value;
                            // Queries the status again with no pause and no attempt limit,
                            // replacing xmlRootElement each time; it stops once IsValid is true or
                            // the description no longer contains either case-sensitive "in
                            // process" phrase.
                            do
                            {
                                // Polls always go to the habilitation host, which is the host the
                                // test-set submission already used.
                                soapCliente.ConsumirV2M(namespaces, SoapHeaderV2(), SoapBodyGSZip(ZipKey),
                                    "http://wcf.dian.colombia/IWcfDianCustomerServices/GetStatusZip",
                                    "https://vpfe-hab.dian.gov.co/WcfDianCustomerServices.svc");

                                xmlRootElement = XDocument.Parse(soapCliente.NodoRespuesta);

                                soapResponse.IsValid=Convert.ToBoolean( xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "isvalid").FirstOrDefault().Value);
                                soapResponse.Codigo=xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statuscode").FirstOrDefault().Value;
                                soapResponse.Comentario = xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusdescription").FirstOrDefault().Value;
                            }
                            while (!soapResponse.IsValid && (soapResponse.Comentario.Contains("En proceso") || soapResponse.Comentario.Contains("en proceso de validación")));
                        }

                        // Reads the outcome from whatever reply is current: the synchronous reply,
                        // or the last poll reply. Convert.ToBoolean accepts "true" or "false" in
                        // any case and throws on other text.
                        soapResponse.IsValid=Convert.ToBoolean( xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "isvalid").FirstOrDefault().Value);
                        soapResponse.Codigo=xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statuscode").FirstOrDefault().Value;

                        // Only IsValid true together with status code "00" counts as accepted and
                        // builds the AttachedDocument.
                        if (soapResponse.IsValid && soapResponse.Codigo.Equals("00"))
                        {
                            // Comentario is description, newline, message, newline, then all
                            // ErrorMessage texts joined by "//-//"; errors "A" and "B" give
                            // "A//-//B", and no errors give an empty tail.
                            soapResponse.Comentario = xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusdescription").FirstOrDefault().Value + "\n" +
                                xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusmessage").FirstOrDefault().Value + "\n" + (xmlRootElement.Descendants().Any(r => r.Name.LocalName.ToLower()== "errormessage") && xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "errormessage").Count()>0 ? string.Join("//-//", xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "errormessage").Select(r => r.Value)):"");
                            // The XmlBase64Bytes text is decoded from base64 into the
                            // application-response XML. This line sits outside the inner try, so a
                            // missing element or invalid base64 sends control to the catch that
                            // sets "-1".
                            soapResponse.NodoRespuesta = Encoding.UTF8.GetString(Convert.FromBase64String(xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "xmlbase64bytes").FirstOrDefault().Value));
                            
                            try
                            {
                                // A failure anywhere in this try is only logged: the reply stays
                                // accepted, and NodoRespuesta keeps the decoded response XML.
                                XDocument xmlRespuesta = XDocument.Parse(soapResponse.NodoRespuesta);
                                string ResponseDIAN = soapResponse.NodoRespuesta;
                                DateTime FechaEnvio;
                                try {
                                    // Uses the last IssueDate in the response; a missing element
                                    // or an unparsable date falls back to the local current time.
                                    FechaEnvio= Convert.ToDateTime(xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "issuedate").LastOrDefault().Value);
                                }
                                catch {
                                    FechaEnvio = DateTime.Now;
                                }
                                // ProfileExecutionID is "1" for production and "2" for a test set.
                                // ID drops the zip name's first character: z0012.zip gives
                                // "ad0012". An empty name makes Substring throw into the logging
                                // catch.
                                AttachedDocumentType adoc = new AttachedDocumentType()
                                {
                                    UBLVersionID = new UBLVersionIDType() { Value = "UBL 2.1" },
                                    CustomizationID = new CustomizationIDType() { Value = "Documentos adjuntos" },
                                    ProfileID = new ProfileIDType() { Value = "Factura Electrónica de Venta" },
                                    ProfileExecutionID = new ProfileExecutionIDType() { Value = (IdSetPruebas == null || string.IsNullOrWhiteSpace(IdSetPruebas)) ? "1" : "2" },
                                    ID = new IDType()
                                    {
                                        Value = "ad" + Path.GetFileNameWithoutExtension(RutaDocumentZip).Substring(1, Path.GetFileNameWithoutExtension(RutaDocumentZip).Length - 1)
                                    },
                                    IssueDate=new IssueDateType() { Value = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd")) },
                                    IssueTime=new IssueTimeType() { Value= DateTime.Now.ToString("HH:mm:ssK") },
                                    DocumentType= new DocumentTypeType() { Value="Contenedor de Factura Electrónica" },
                                    ParentDocumentID= new ParentDocumentIDType() { Value=xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "id").LastOrDefault().Value},
                                    SenderParty=new PartyType() { 
                                    PartyTaxScheme=new PartyTaxSchemeType[] { new PartyTaxSchemeType() { 
                                    // Sender data come from FacturadorElec. A blank TaxLevelCode
                                    // becomes "ZZ", and listName is "48" only when the code
                                    // contains "48": "X48" gives "48", while blank or "R99" gives
                                    // "49".
                                    RegistrationName=new RegistrationNameType() { Value=FacturadorElec.RazonSocial },
                                    CompanyID=new CompanyIDType() { schemeAgencyID="195", schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)", schemeID=FacturadorElec.DVNit, schemeName=DianStandares.getTipoIDFiscal( FacturadorElec.TipDoc), Value=FacturadorElec.Nit },
                                    TaxLevelCode=new TaxLevelCodeType() { Value=string.IsNullOrWhiteSpace(FacturadorElec.TaxLevelCode) ?"ZZ": FacturadorElec.TaxLevelCode, listName=(string.IsNullOrWhiteSpace(FacturadorElec.TaxLevelCode) || !FacturadorElec.TaxLevelCode.Contains("48"))?"49": "48" },
                                    TaxScheme=new TaxSchemeType() { ID=new IDType() { Value="01" }, Name=new NameType1() { Value="IVA" } } } } },
                                    ReceiverParty=new PartyType() {
                                        PartyTaxScheme = new PartyTaxSchemeType[] { new PartyTaxSchemeType() {
                                    // Receiver data come from ClienteFElec in the same way, so a
                                    // null ClienteFElec throws here and the step is only logged.
                                    RegistrationName=new RegistrationNameType() { Value=ClienteFElec.RazonSocial },
                                    CompanyID=new CompanyIDType() { schemeAgencyID="195", schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)", schemeID=ClienteFElec.DVNit, schemeName=DianStandares.getTipoIDFiscal(ClienteFElec.TipDoc), Value=ClienteFElec.Nit },
                                    TaxLevelCode=new TaxLevelCodeType() { Value= string.IsNullOrWhiteSpace(ClienteFElec.TaxLevelCode) ?"ZZ": ClienteFElec.TaxLevelCode, listName=(string.IsNullOrWhiteSpace(ClienteFElec.TaxLevelCode) || !ClienteFElec.TaxLevelCode.Contains("48"))?"49": "48" },
                                    TaxScheme=new TaxSchemeType() { ID=new IDType() { Value="01" }, Name=new NameType1() { Value="IVA" } } } } },
                                    Attachment=new Dian_UBL.AttachedDocumentV2.AttachmentType() { ExternalReference=new ExternalReferenceType() { MimeCode=new MimeCodeType() { Value="text/xml" }, EncodingCode=new EncodingCodeType() { Value="UTF-8" }, Description=new DescriptionType[]{ new DescriptionType() { Value= "AQUICDATAXMLENVIADO"} } } },
                                    ParentDocumentLineReference= new LineReferenceType[]
                                    {
                                        new LineReferenceType() {LineID= new LineIDType() { Value="1" }, DocumentReference = new DocumentReferenceType() {ID=new IDType() { Value= xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "id").LastOrDefault().Value },
                                            UUID=new UUIDType() { schemeName=(NombreXmlEnviado.StartsWith("fv")?"CUFE-SHA384":"CUDE-SHA384"), schemeID=((IdSetPruebas == null || string.IsNullOrWhiteSpace(IdSetPruebas)) ? "1" : "2"), Value= xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "uuid").LastOrDefault().Value },
                                            IssueDate=new IssueDateType() { Value= Convert.ToDateTime(FechaEnvio.ToString("yyyy-MM-dd")) },
                                            DocumentType= new DocumentTypeType() { Value= "ApplicationResponse" },
                                            Attachment=new Dian_UBL.AttachedDocumentV2.AttachmentType() { ExternalReference=new ExternalReferenceType() { MimeCode=new MimeCodeType() { Value="text/xml" }, EncodingCode=new EncodingCodeType() { Value="UTF-8" }, Description=new DescriptionType[] { new DescriptionType() { Value="AQUICDATARESPONSE" } } } },
                                            ResultOfVerification=new ResultOfVerificationType() { ValidatorID=new ValidatorIDType() { Value= "Unidad Especial Dirección de Impuestos y Aduanas Nacionales" }, ValidationResultCode=new ValidationResultCodeType() { Value=xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "responsecode").FirstOrDefault().Value }, ValidationDate=new ValidationDateType() { Value= Convert.ToDateTime(FechaEnvio.ToString("yyyy-MM-dd")) }, ValidationTime=new ValidationTimeType() { Value= xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "issuetime").LastOrDefault().Value } }
                                    }} }
                                };
                                // Serialization escapes text values, so the marker words set as
                                // Description values are later replaced textually with CDATA
                                // blocks that keep the XML readable. Every "utf-16" in the text,
                                // including the declaration, becomes "utf-8".
                                soapResponse.NodoRespuesta = Funciones.XML.SerializarAttach(adoc).OuterXml;
                                // AQUICDATARESPONSE receives the decoded application response, and
                                // AQUICDATAXMLENVIADO receives XmlEnviado decoded from base64 as
                                // UTF-8.
                                soapResponse.NodoRespuesta = soapResponse.NodoRespuesta.Replace("utf-16", "utf-8").Replace("AQUICDATARESPONSE",
                                    "<![CDATA[" + ResponseDIAN + "]]>").Replace("AQUICDATAXMLENVIADO", "<![CDATA[" + Encoding.UTF8.GetString( Convert.FromBase64String (XmlEnviado))+ "]]>");

                            }
                            catch (Exception ex)
                            {
                                // Records the failure through LogWeb; the Respuesta keeps IsValid
                                // and Codigo as accepted.
                                LogWeb.tareas.Add("Error en AttachedDocument");
                                LogWeb.escribirError(ex);
                                LogWeb.write();
                            }
                        }
                        else
                        {
                            // Codes "90" and "2" report only the status description; with "2" in a
                            // test set, a notice is added that DIAN accepts no more test
                            // documents.
                            if (soapResponse.Codigo.Equals("90") || soapResponse.Codigo.Equals("2"))
                                soapResponse.Comentario = xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusdescription").FirstOrDefault().Value + (soapResponse.Codigo.Equals("2") && !string.IsNullOrWhiteSpace(IdSetPruebas) ? " La DIAN no le recibirá más documentos, ya que ha finalizado el proceso de pruebas; No olvide configurar el sitio a la etapa de producción!" : "");
                            else
                            {
                                // Any other rejection lists the error messages plus " CUFE: " and
                                // the XmlDocumentKey text; if that element is missing, .Value
                                // throws into the inner catch.
                                soapResponse.Comentario = string.Join("//-//", xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "errormessage").Select(r => r.Value)) + " CUFE: "+ xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "xmldocumentkey").FirstOrDefault().Value;
                            }
                        }

                        // Comentario is capped: anything over 3000 characters is cut to its first
                        // 2999, so 3500 becomes 2999, while exactly 3000 is kept.
                        if (soapResponse.Comentario != null && soapResponse.Comentario.Length > 3000)
                            soapResponse.Comentario = soapResponse.Comentario.Substring(0, 2999);
                    }
                    else
                    {
                        soapResponse.IsValid = false;
                        soapResponse.Codigo = "-1";
                        soapResponse.Comentario = soapCliente.NodoRespuesta != null ? soapCliente.NodoRespuesta:"NO hay respuesta de la DIAN intente nuevamente, o contacte con el administrador!!!";

                    }

                }
                catch (Exception) {
                    // Reached when the reply cannot be parsed or an expected element is missing;
                    // the raw reply is returned as Comentario when one exists.
                    soapResponse.IsValid = false;
                    soapResponse.Codigo = "-1";
                    soapResponse.Comentario = soapCliente.NodoRespuesta!=null? soapCliente.NodoRespuesta : "Revisar log, no hay respuesta de la DIAN";

                }
            }
            catch (Exception ex)
            {
                // Reached when building the body or making the call fails, for example a missing
                // zip file; the exception message is prefixed with a Spanish send-error text.
                soapResponse.IsValid = false;
                soapResponse.Codigo = "-1";
                soapResponse.Comentario = "Error en el proceso de envío, Mensaje de error: " + ex.Message;
                
            }
            return soapResponse;
        }

        /// <summary>
        /// Payroll send. It mirrors EnviarV2, adds an override that can force acceptance from the
        /// description text, and keeps the composed Comentario on acceptance.
        /// </summary>
        public Respuesta EnviarNomina()
        {
            // Holds the text between the first and second comma of Comentario, used below to
            // detect an authorization message.
            string tipoCorreo=null;
            Respuesta soapResponse = new Respuesta();
            try
            {
                List<string> namespaces = new List<string>();
                namespaces.Add("xmlns:wcf=\"http://wcf.dian.colombia\"");
                // A blank IdSetPruebas selects SendNominaSync on production; otherwise it selects
                // SendTestSetAsync on the habilitation host with the shared test-set body.
                string action = (IdSetPruebas == null || string.IsNullOrWhiteSpace(IdSetPruebas)) ? "http://wcf.dian.colombia/IWcfDianCustomerServices/SendNominaSync" : "http://wcf.dian.colombia/IWcfDianCustomerServices/SendTestSetAsync";
                string url = (IdSetPruebas == null || string.IsNullOrWhiteSpace(IdSetPruebas)) ? "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc" : "https://vpfe-hab.dian.gov.co/WcfDianCustomerServices.svc";
                soapCliente.ConsumirV2M(namespaces, SoapHeaderV2(), (IdSetPruebas == null || string.IsNullOrWhiteSpace(IdSetPruebas)) ? SoapBodyNom() : SoapBodyV2Test(), action, url);
                try
                {
                    var xmlRootElement = XDocument.Parse(soapCliente.NodoRespuesta);
                    if (xmlRootElement != null)
                    {
                        // Same test-set polling as EnviarV2: it repeats GetStatusZip with the
                        // returned ZipKey while the status says it is still being processed.
                        if (IdSetPruebas != null && !string.IsNullOrWhiteSpace(IdSetPruebas) && xmlRootElement.Descendants().Any(r => r.Name.LocalName.ToLower() == "zipkey") && xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "zipkey").FirstOrDefault().Value != null && xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "zipkey").FirstOrDefault().Value != "")
                        {
                            string ZipKey = xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "zipkey").FirstOrDefault().Value;
                            do
                            {
                                soapCliente.ConsumirV2M(namespaces, SoapHeaderV2(), SoapBodyGSZip(ZipKey),
                                    "http://wcf.dian.colombia/IWcfDianCustomerServices/GetStatusZip",
                                    "https://vpfe-hab.dian.gov.co/WcfDianCustomerServices.svc");

                                xmlRootElement = XDocument.Parse(soapCliente.NodoRespuesta);

                                soapResponse.IsValid = Convert.ToBoolean(xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "isvalid").FirstOrDefault().Value);
                                soapResponse.Codigo = xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statuscode").FirstOrDefault().Value;
                                soapResponse.Comentario = xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusdescription").FirstOrDefault().Value;
                            }
                            while (!soapResponse.IsValid && (soapResponse.Comentario.Contains("En proceso") || soapResponse.Comentario.Contains("en proceso de validación")));
                        }

                        soapResponse.IsValid = Convert.ToBoolean(xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "isvalid").FirstOrDefault().Value);
                        soapResponse.Codigo = xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statuscode").FirstOrDefault().Value;
                        // Unlike EnviarV2, Comentario is composed here for every outcome, so
                        // accepted replies keep description, message and joined errors.
                        soapResponse.Comentario = xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusdescription").FirstOrDefault().Value + "\n" +
                            xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusmessage").FirstOrDefault().Value + "\n" + (xmlRootElement.Descendants().Any(r => r.Name.LocalName.ToLower() == "errormessage") && xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "errormessage").Count() > 0 ? string.Join("//-//", xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "errormessage").Select(r => r.Value)) : "");

                        // Split on commas; with fewer than two pieces tipoCorreo stays null and
                        // the override below cannot apply.
                        var Comentario = soapResponse.Comentario.Split(',');
                        if (Comentario.Count() > 1) {
                            tipoCorreo = Comentario[1];
                        }

                        // The match is exact, including the leading space and the trailing newline
                        // from the join, so it holds only when the text up to the next comma is
                        // exactly that phrase. A match then forces IsValid true and Codigo "00".
                        if (tipoCorreo == " ha sido autorizada.\n" && soapResponse.Codigo != "00") {
                            soapResponse.IsValid = true;
                            soapResponse.Codigo = "00";
                        }
                       
                        // Acceptance builds the payroll AttachedDocument; a failure inside is
                        // logged and the decoded response stays in NodoRespuesta.
                        if (soapResponse.IsValid && soapResponse.Codigo.Equals("00"))
                        {
                            // As in EnviarV2, this decode sits outside the inner try, so a missing
                            // element or bad base64 ends in the catch that sets "-1".
                            soapResponse.NodoRespuesta = Encoding.UTF8.GetString(Convert.FromBase64String(xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "xmlbase64bytes").FirstOrDefault().Value));

                            try
                            {
                                XDocument xmlRespuesta = XDocument.Parse(soapResponse.NodoRespuesta);
                                string ResponseDIAN = soapResponse.NodoRespuesta;
                                DateTime FechaEnvio;
                                try
                                {
                                    // Last IssueDate of the response, or the local current time
                                    // when it is missing or unparsable.
                                    FechaEnvio = Convert.ToDateTime(xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "issuedate").LastOrDefault().Value);
                                }
                                catch
                                {
                                    FechaEnvio = DateTime.Now;
                                }
                                // Differs from the invoice container in ProfileID "DIAN 2.1", the
                                // payroll DocumentType, the parent id taken from the first id
                                // under documentreference elements, the first uuid and the fixed
                                // CUNE-SHA384 scheme.
                                AttachedDocumentType adoc = new AttachedDocumentType()
                                {
                                    UBLVersionID = new UBLVersionIDType() { Value = "UBL 2.1" },
                                    CustomizationID = new CustomizationIDType() { Value = "Documentos adjuntos" },
                                    ProfileID = new ProfileIDType() { Value = "DIAN 2.1" },
                                    ProfileExecutionID = new ProfileExecutionIDType() { Value = (IdSetPruebas == null || string.IsNullOrWhiteSpace(IdSetPruebas)) ? "1" : "2" },
                                    ID = new IDType()
                                    {
                                        Value = "ad" + Path.GetFileNameWithoutExtension(RutaDocumentZip).Substring(1, Path.GetFileNameWithoutExtension(RutaDocumentZip).Length - 1)
                                    },
                                    IssueDate = new IssueDateType() { Value = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd")) },
                                    IssueTime = new IssueTimeType() { Value = DateTime.Now.ToString("HH:mm:ssK") },
                                    DocumentType = new DocumentTypeType() { Value = "Contenedor de Nómina Electrónica" },
                                    ParentDocumentID = new ParentDocumentIDType() { 
                                        Value = xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "documentreference").Descendants().Where(rr => rr.Name.LocalName.ToLower() == "id").FirstOrDefault().Value 
                                    },
                                    SenderParty = new PartyType()
                                    {
                                        PartyTaxScheme = new PartyTaxSchemeType[] { new PartyTaxSchemeType() {
                                    RegistrationName=new RegistrationNameType() { Value=FacturadorElec.RazonSocial },
                                    CompanyID=new CompanyIDType() { schemeAgencyID="195", schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)", schemeID=FacturadorElec.DVNit, schemeName=DianStandares.getTipoIDFiscal(FacturadorElec.TipDoc), Value=FacturadorElec.Nit },
                                    TaxLevelCode=new TaxLevelCodeType() { Value=string.IsNullOrWhiteSpace(FacturadorElec.TaxLevelCode) ?"ZZ": FacturadorElec.TaxLevelCode, listName=(string.IsNullOrWhiteSpace(FacturadorElec.TaxLevelCode) || !FacturadorElec.TaxLevelCode.Contains("48"))?"49": "48" },
                                    TaxScheme=new TaxSchemeType() { ID=new IDType() { Value="01" }, Name=new NameType1() { Value="IVA" } } } } },
                                    ReceiverParty = new PartyType()
                                    {
                                        PartyTaxScheme = new PartyTaxSchemeType[] { new PartyTaxSchemeType() {
                                    RegistrationName=new RegistrationNameType() { Value=ClienteFElec.RazonSocial },
                                    CompanyID=new CompanyIDType() { schemeAgencyID="195", schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)", schemeID=ClienteFElec.DVNit, schemeName=DianStandares.getTipoIDFiscal(ClienteFElec.TipDoc), Value=ClienteFElec.Nit },
                                    TaxLevelCode=new TaxLevelCodeType() { Value= string.IsNullOrWhiteSpace(ClienteFElec.TaxLevelCode) ?"ZZ": ClienteFElec.TaxLevelCode, listName=(string.IsNullOrWhiteSpace(ClienteFElec.TaxLevelCode) || !ClienteFElec.TaxLevelCode.Contains("48"))?"49": "48" },
                                    TaxScheme=new TaxSchemeType() { ID=new IDType() { Value="01" }, Name=new NameType1() { Value="IVA" } } } } },
                                    Attachment = new Dian_UBL.AttachedDocumentV2.AttachmentType() { ExternalReference = new ExternalReferenceType() { MimeCode = new MimeCodeType() { Value = "text/xml" }, EncodingCode = new EncodingCodeType() { Value = "UTF-8" }, Description = new DescriptionType[] { new DescriptionType() { Value = "AQUICDATAXMLENVIADO" } } } },
                                    ParentDocumentLineReference = new LineReferenceType[]
                                    {
                                        new LineReferenceType() {LineID= new LineIDType() { Value="1" }, DocumentReference = new DocumentReferenceType() {
                                            ID=new IDType() { Value= xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "documentreference").Descendants().Where(rr => rr.Name.LocalName.ToLower() == "id").FirstOrDefault().Value },
                                            UUID=new UUIDType() { schemeName="CUNE-SHA384", schemeID=((IdSetPruebas == null || string.IsNullOrWhiteSpace(IdSetPruebas)) ? "1" : "2"), Value= xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "uuid").FirstOrDefault().Value },
                                            IssueDate=new IssueDateType() { Value= Convert.ToDateTime(FechaEnvio.ToString("yyyy-MM-dd")) },
                                            DocumentType= new DocumentTypeType() { Value= "ApplicationResponse" },
                                            Attachment=new Dian_UBL.AttachedDocumentV2.AttachmentType() { ExternalReference=new ExternalReferenceType() { MimeCode=new MimeCodeType() { Value="text/xml" }, EncodingCode=new EncodingCodeType() { Value="UTF-8" }, Description=new DescriptionType[] { new DescriptionType() { Value="AQUICDATARESPONSE" } } } },
                                            ResultOfVerification=new ResultOfVerificationType() { ValidatorID=new ValidatorIDType() { Value= "Unidad Especial Dirección de Impuestos y Aduanas Nacionales" }, ValidationResultCode=new ValidationResultCodeType() { Value=xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "responsecode").FirstOrDefault().Value }, ValidationDate=new ValidationDateType() { Value= Convert.ToDateTime(FechaEnvio.ToString("yyyy-MM-dd")) }, ValidationTime=new ValidationTimeType() { Value= xmlRespuesta.Descendants().Where(r => r.Name.LocalName.ToLower() == "issuetime").LastOrDefault().Value } }
                                    }} }
                                };
                                // Same serialization and marker replacement as in EnviarV2: utf-16
                                // becomes utf-8, and the two markers become CDATA with the
                                // response and the sent XML.
                                soapResponse.NodoRespuesta = Funciones.XML.SerializarAttach(adoc).OuterXml;
                                soapResponse.NodoRespuesta = soapResponse.NodoRespuesta.Replace("utf-16", "utf-8").Replace("AQUICDATARESPONSE",
                                    "<![CDATA[" + ResponseDIAN + "]]>").Replace("AQUICDATAXMLENVIADO", "<![CDATA[" + Encoding.UTF8.GetString(Convert.FromBase64String(XmlEnviado)) + "]]>" );

                            }
                            catch (Exception ex)
                            {
                                LogWeb.tareas.Add("Error en AttachedDocument");
                                LogWeb.escribirError(ex);
                                LogWeb.write();
                            }
                        }
                        else
                        {
                            // Codes "90" and "2" get the same description-only message, and the
                            // same test-set notice, as in EnviarV2.
                            if (soapResponse.Codigo.Equals("90") || soapResponse.Codigo.Equals("2"))
                                soapResponse.Comentario = xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusdescription").FirstOrDefault().Value + (soapResponse.Codigo.Equals("2") && !string.IsNullOrWhiteSpace(IdSetPruebas) ? " La DIAN no le recibirá más documentos, ya que ha finalizado el proceso de pruebas; No olvide configurar el sitio a la etapa de producción!" : "");
                            else
                            {
                                // Code "99" lists the error messages plus " CUNE: " and the
                                // XmlDocumentKey; a missing key throws into the inner catch.
                                if (soapResponse.Codigo.Equals("99"))
                                {
                                    string Mensaje = string.Join("//-//", xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "errormessage").Select(r => r.Value));
                                    string CUNE = xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "xmldocumentkey").FirstOrDefault().Value;
                                    soapResponse.Comentario = Mensaje + " CUNE: " + CUNE;
                                }
                                else if (soapResponse.Codigo.Equals("ex"))
                                {
                                    // Code "ex" joins every StatusDescription with "//-//" and
                                    // adds a note to check the DIAN settings.
                                    soapResponse.Comentario = string.Join("//-//", xmlRootElement.Descendants().Where(r => r.Name.LocalName.ToLower() == "statusdescription").Select(r => r.Value)) + " <br/> Importante: Revise parametrizacion y datos de la DIAN";
                                }
                                else
                                {
                                    // Any other code gets the same error list plus CUNE text as
                                    // "99".
                                    soapResponse.Comentario = string.Join("//-//",
                                                                            xmlRootElement.Descendants()
                                                                                .Where(r => r.Name.LocalName.ToLower() == "errormessage")
                                                                                .Select(r => r.Value)
                                                                            ) + " CUNE: " +
                                                                            xmlRootElement.Descendants()
                                                                                .Where(r => r.Name.LocalName.ToLower() == "xmldocumentkey")
                                                                                .FirstOrDefault()
                                                                                .Value;
                                }
                            }
                        }

                        // Same cap as EnviarV2: over 3000 characters is cut to the first 2999.
                        if (soapResponse.Comentario != null && soapResponse.Comentario.Length > 3000)
                            soapResponse.Comentario = soapResponse.Comentario.Substring(0, 2999);
                    }
                    else
                    {
                        soapResponse.IsValid = false;
                        soapResponse.Codigo = "-1";
                        soapResponse.Comentario = soapCliente.NodoRespuesta != null ? soapCliente.NodoRespuesta : "NO hay respuesta de la DIAN intente nuevamente, o contacte con el administrador!!!";

                    }

                }
                catch (Exception)
                {
                    // Parse or lookup failure: "-1" with the raw reply, or a note to check the log
                    // when there is no reply.
                    soapResponse.IsValid = false;
                    soapResponse.Codigo = "-1";
                    soapResponse.Comentario = soapCliente.NodoRespuesta != null ? soapCliente.NodoRespuesta : "Revisar log, no hay respuesta de la DIAN";

                }
            }
            catch (Exception ex)
            {
                // Unlike EnviarV2, the exception message is returned without a prefix.
                soapResponse.IsValid = false;
                soapResponse.Codigo = "-1";
                soapResponse.Comentario = ex.Message;

            }
            return soapResponse;
        }
    }
}
