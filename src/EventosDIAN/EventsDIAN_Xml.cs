/*
 * Builds DIAN event documents of type ApplicationResponse in UBL 2.1 form and sends them, together
 * with other payloads, to the DIAN customer web service as SOAP requests. EventosDian and
 * EventoDianAceptacionTacita fill the shared Xml builder element by element and compute the event
 * CUDE and software security code. The built document is then signed to a file, zipped, base64
 * encoded, wrapped by xmlSoap in a SendEventUpdateStatus request, sent, and the temporary files
 * are deleted. EventosDian can instead return the unsigned XML as base64 when NetCore is true. The
 * remaining public methods build no XML: each wraps its arguments in SOAP tags for one service
 * operation and returns the raw response text, or the parsed comment for event sends.
 */
using CymeZa.Clases.SOAP_XML;
using CymeZa.Funciones;
using CymeZa.Utilities;
using CymeZa.Utilities.XmlSoap;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CymeZa.EventosDIAN
{
    /// <summary>
    /// One instance holds one builder, one general helper and one SOAP helper, created in the
    /// constructor and reused by every method call on that instance. Both event methods write their
    /// document through the same Xml object.
    /// </summary>
    public class EventsDIAN_Xml
    {
        /// <summary>
        /// Document builder used by both event methods through CreateBodyXml, SetAtributeXmlNode
        /// and the CreateElementFor calls. The NetCore path serializes its Xml_Base, and
        /// FirmarXml_FcolombiaEventos writes the signed file from it.
        /// </summary>
        private Xml_Utilidades Xml;
        /// <summary>
        /// Helper that computes the CUDE, creates the zip and deletes the temporary files.
        /// </summary>
        private Generales_Utilidades GeneralUtil;
        /// <summary>
        /// Helper that builds each SOAP envelope with GetXmlSoap, sends it with SendDian and, for
        /// event sends, parses the reply with ValidarResDianEventos.
        /// </summary>
        private XmlSoap_Utilidades xmlSoap;
        
        public EventsDIAN_Xml()
        {
            // The three strings are passed to the builder in the order of an XML declaration:
            // version, encoding and standalone flag.
            Xml = new Xml_Utilidades("1.0", "UTF-8","no");
            GeneralUtil = new Generales_Utilidades();
            xmlSoap = new XmlSoap_Utilidades();
        }
        #region Eventos DIAN   
        /// <summary>
        /// Este método genera el xml correspondiente a un evento, para poder firmarlo.
        /// </summary>
        /// <param name="data">Parametros Iniciales de Eventos DIAN</param> 
        /// <param name="RutaGuardarArchivos">Donde se va almacenar el archivo formado por el Xml y Zip del mismo</param>
        /// <returns>El comentario de la respuesta de la DIAN, o el Xml sin firmar en base 64 cuando NetCore es verdadero</returns>
        public string EventosDian(AuthEventsDIAN data,string RutaGuardarArchivos, bool NetCore = false)
        {
            // This attribute list is reused for every element. It is filled just before a
            // CreateElement call and emptied with RemoveRange right after, so the attributes of
            // one element never carry over into the next. Any new attribute block must keep that
            // clearing step, or its attributes will also land on the following element that takes
            // the list.
            List<SetAtributeModel> dataAtributos = new List<SetAtributeModel>();
           
          
            // tipoEvento becomes the document ID and part of the hashed security code. If
            // data.Evento matches none of the four cases, tipoEvento and nombreEvento stay empty
            // and none of the DocumentResponse branches further down runs.
            string tipoEvento = "";
            string nombreEvento = "";
            // Shared suffix of the event ID, made of prefix, consecutive, "N", issuer number and
            // "N". For example, "SETP" + "990000001" with issuer "900123456" gives
            // "SETP990000001N900123456N". "&amp;" is removed before the single "&" so an escaped
            // ampersand leaves no "amp;" behind.
            string sufijoEvento = (data.PrefijoDocumento + data.ConsecutivoFactura + "N" + data.Facturador.NumeroDocumento + "N").Replace("&amp;", "");
            // Each case puts a three-letter prefix in front of the shared suffix and strips any
            // remaining "&". For example, event "031" with the suffix "SETP990000001N900123456N"
            // gives the ID "RFESETP990000001N900123456N", and nombreEvento gets the matching text
            // for the Response Description.
            switch (data.Evento)
            {
                case "030":
                    tipoEvento = "ACR" + sufijoEvento.Replace("&", "");
                    nombreEvento = "Acuse de recibo de Factura Electrónica de Venta";
                    break;
                case "031":
                    tipoEvento = "RFE" + sufijoEvento.Replace("&", "");
                    nombreEvento = "Reclamo de la Factura Electrónica de Venta";
                    break;
                case "032":
                    tipoEvento = "RBS" + sufijoEvento.Replace("&", "");
                    nombreEvento = "Recibo del bien y/o prestación del servicio";
                    break;
                case "033":
                    tipoEvento = "ACE" + sufijoEvento.Replace("&", "");
                    nombreEvento = "Aceptación expresa";
                    break;
            }
            // fecha and hora come from two separate DateTime.Now reads. The same two strings feed
            // both the CUDE and the IssueDate and IssueTime elements, so both places must keep
            // using these variables. The "K" specifier appends the local offset, as in
            // "14:03:09-05:00".
            string fecha = DateTime.Now.ToString("yyyy-MM-dd");
            string hora = DateTime.Now.ToString("HH:mm:ssK");
            // The client's number goes before the issuer's number, which matches the SenderParty
            // (Cliente) and ReceiverParty (Facturador) written below. The result overwrites
            // data.CUDE on the caller's object, and the UUID element later reads it back from
            // there.
            data.CUDE = GeneralUtil.CalcularCude(tipoEvento, data.Cliente.NumeroDocumento, data.Facturador.NumeroDocumento, data.Evento, data.PrefijoDocumento, data.ConsecutivoFactura, data.PinSoftware,fecha,hora, data.tipoDocumento);
            /*----------------------------------------------------------------------------------------------------------------------------------------------------------------------*/
            dataAtributos.Add(new SetAtributeModel() { name = "xmlns", value = "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2" });
            dataAtributos.Add(new SetAtributeModel() { name = "xmlns:cac", value = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2" });
            dataAtributos.Add(new SetAtributeModel() { name = "xmlns:cbc", value = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2" });
            dataAtributos.Add(new SetAtributeModel() { name = "xmlns:ds", value = "http://www.w3.org/2000/09/xmldsig#" });
            dataAtributos.Add(new SetAtributeModel() { name = "xmlns:ext", value = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2" });
            dataAtributos.Add(new SetAtributeModel() { name = "xmlns:sts", value = "dian:gov:co:facturaelectronica:Structures-2-1" });
            dataAtributos.Add(new SetAtributeModel() { name = "xmlns:xades", value = "http://uri.etsi.org/01903/v1.3.2#" });
            dataAtributos.Add(new SetAtributeModel() { name = "xmlns:xades141", value = "http://uri.etsi.org/01903/v1.4.1#" });
            dataAtributos.Add(new SetAtributeModel() { name = "xmlns:xsi", value = "http://www.w3.org/2001/XMLSchema-instance" });
  
            // Creates the root ApplicationResponse carrying the nine namespace declarations added
            // above. The list is cleared right afterwards so the next element starts without
            // attributes.
            Xml.CreateBodyXml("ApplicationResponse", dataAtributos);
            dataAtributos.RemoveRange(0, dataAtributos.Count);

            //Eschema
            Xml.SetAtributeXmlNode("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance",
               "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2 http://docs.oasis-open.org/ubl/os-UBL-2.1/xsd/maindoc/UBL-ApplicationResponse-2.1.xsd",
                "ApplicationResponse");
            //UBLExtensions
            Xml.CreateElementForBody("ext", "UBLExtensions", "xmlns:ext",0, null, " ");
            // UBLExtensions receives two UBLExtension children. This first one holds the
            // DianExtensions block. The second, added under the signatures comment further down,
            // gets only an empty ExtensionContent.
            Xml.CreateElementForChild("ext:UBLExtensions",0, "ext", "UBLExtension", "xmlns:ext", null, " ");
            Xml.CreateElementForChild("ext:UBLExtension",0, "ext", "ExtensionContent", "xmlns:ext", null, " ");

            // DianExtensions is nested under the first ExtensionContent. The elements below attach
            // to it by the qualified name "sts:DianExtensions", so it has to exist before them.
            Xml.CreateElementForChild("ext:ExtensionContent",0, "sts", "DianExtensions", "xmlns:sts", null, " ");
            Xml.CreateElementForChild("sts:DianExtensions",0, "sts", "InvoiceSource", "xmlns:sts", null, " ");

            //Invoice source
            dataAtributos.Add(new SetAtributeModel() { name = "listAgencyID", value = "6" });
            dataAtributos.Add(new SetAtributeModel() { name = "listAgencyName", value = "United Nations Economic Commission for Europe" });
            dataAtributos.Add(new SetAtributeModel() { name = "listSchemeURI", value = "urn:oasis:names:specification:ubl:codelist:gc:CountryIdentificationCode-2.1" });
            // The country code "CO" is written with three list attributes that are cleared before
            // the provider block.
            Xml.CreateElementForChild("sts:InvoiceSource",0, "cbc", "IdentificationCode", "xmlns:cbc", dataAtributos, "CO");
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            //Provider
            Xml.CreateElementForChild("sts:DianExtensions",0, "sts", "SoftwareProvider", "xmlns:sts", null, " ");
          
            dataAtributos.Add(new SetAtributeModel() { name = "schemeID", value = data.Facturador.DV });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = "31" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            // ProviderID carries the issuer's document number, with the issuer's DV as schemeID.
            // The same issuer data also appears in the ID suffix and the CUDE.
            Xml.CreateElementForChild("sts:SoftwareProvider", 0, "sts", "ProviderID", "xmlns:sts", dataAtributos, data.Facturador.NumeroDocumento);
            dataAtributos.RemoveRange(0, dataAtributos.Count);
           
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            // SoftwareID holds data.IdSofware. The same value also starts the string hashed for
            // the security code below.
            Xml.CreateElementForChild("sts:SoftwareProvider", 0, "sts", "SoftwareID", "xmlns:sts", dataAtributos, data.IdSofware);
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            // The security code is the lowercased output of Cifrado.toSHA384 over IdSofware +
            // PinSoftware + tipoEvento. Because tipoEvento includes the event prefix and the
            // document suffix, the code differs for each event type and each invoice.
            Xml.CreateElementForChild("sts:DianExtensions",0, "sts", "SoftwareSecurityCode", "xmlns:sts", dataAtributos, Cifrado.toSHA384(data.IdSofware + data.PinSoftware + tipoEvento).ToLower());
            dataAtributos.RemoveRange(0, dataAtributos.Count);

            Xml.CreateElementForChild("sts:DianExtensions",0, "sts", "AuthorizationProvider", "xmlns:sts", null, " ");
            dataAtributos.Add(new SetAtributeModel() { name = "schemeID", value = "4" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = "31" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            // AuthorizationProviderID is the fixed value 800197268 with schemeID "4". The tacit
            // acceptance method uses the same value as its receiver.
            Xml.CreateElementForChild("sts:AuthorizationProvider",0, "sts", "AuthorizationProviderID", "xmlns:sts", dataAtributos,"800197268");
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            // The QR content is the DIAN catalogue search address followed by data.Cufe. It
            // therefore points at the referenced invoice, not at this event's CUDE.
            Xml.CreateElementForChild("sts:DianExtensions",0, "sts", "QRCode", "xmlns:sts", null, "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=" + data.Cufe);

            //Firmas
            Xml.CreateElementForChild("ext:UBLExtensions",0, "ext", "UBLExtension", "xmlns:ext", null, " ");
            // Index 1 sends this ExtensionContent to the second ext:UBLExtension created just
            // above. Using 0 would add it to the first one, so these two calls must stay in this
            // order.
            Xml.CreateElementForChild("ext:UBLExtension",1, "ext", "ExtensionContent", "xmlns:ext", null, " ");

            //Datos basícos
            Xml.CreateElementForBody("cbc", "UBLVersionID", "xmlns:cbc",0, null, "UBL 2.1");
            Xml.CreateElementForBody("cbc", "CustomizationID", "xmlns:cbc",0, null, "1");
            Xml.CreateElementForBody("cbc", "ProfileID", "xmlns:cbc",0, null, "DIAN 2.1: ApplicationResponse de la Factura Electrónica de Venta");
            // ProfileExecutionID is "1" when data.Produccion is true and "2" otherwise. The UUID
            // schemeID below follows the same rule, so the two always agree.
            Xml.CreateElementForBody("cbc", "ProfileExecutionID", "xmlns:cbc",0, null, data.Produccion ? "1" : "2");
            // The document ID is the tipoEvento built by the switch, for example
            // "ACRSETP990000001N900123456N".
            Xml.CreateElementForBody("cbc", "ID", "xmlns:cbc",0, null, tipoEvento);//Tipo eventop
            dataAtributos.Add(new SetAtributeModel() { name = "schemeID", value = data.Produccion ? "1" : "2" }); //Tipo produccion
            dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = "CUDE-SHA384" });
            // UUID holds the CUDE just stored in data.CUDE, with schemeName "CUDE-SHA384".
            Xml.CreateElementForBody("cbc", "UUID", "xmlns:cbc",0, dataAtributos, data.CUDE);
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            Xml.CreateElementForBody("cbc", "IssueDate", "xmlns:cbc",0, null, fecha);
            Xml.CreateElementForBody("cbc", "IssueTime", "xmlns:cbc",0, null, hora);
            //Datos del emisor
            Xml.CreateElementForBody("cac", "SenderParty", "xmlns:cac",0, null, " ");
            // In this method the sender is data.Cliente, the party that received the invoice.
            // EventoDianAceptacionTacita uses the issuer as sender instead.
            Xml.CreateElementForChild("cac:SenderParty",0, "cac", "PartyTaxScheme", "xmlns:cac", null, " ");
            Xml.CreateElementForChild("cac:PartyTaxScheme",0, "cbc", "RegistrationName", "xmlns:cbc", null, data.Cliente.RazonSocial);
            // A schemeID with the DV is added only when TipoDocumento is "31". Any other type gets
            // four attributes instead of five.
            if (data.Cliente.TipoDocumento == "31")
            { dataAtributos.Add(new SetAtributeModel() { name = "schemeID", value = data.Cliente.DV }); }
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = data.Cliente.TipoDocumento });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeVersionID", value = data.Cliente.TipoPersona });
            // CompanyID takes the client's number with the attributes above, and the list is
            // cleared before TaxScheme.
            Xml.CreateElementForChild("cac:PartyTaxScheme",0, "cbc", "CompanyID", "xmlns:cbc", dataAtributos, data.Cliente.NumeroDocumento);
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            // The sender's TaxScheme is fixed to ID "01" and name "IVA". Its children attach with
            // index 0, the first cac:TaxScheme.
            Xml.CreateElementForChild("cac:PartyTaxScheme",0, "cac", "TaxScheme", "xmlns:cac", null, " ");
            Xml.CreateElementForChild("cac:TaxScheme",0, "cbc", "ID", "xmlns:cbc", null, "01");
            Xml.CreateElementForChild("cac:TaxScheme",0, "cbc", "Name", "xmlns:cbc", null, "IVA");
            //Datos del receptor
            Xml.CreateElementForBody("cac", "ReceiverParty", "xmlns:cac",0, null, " ");
            Xml.CreateElementForChild("cac:ReceiverParty",0, "cac", "PartyTaxScheme", "xmlns:cac", null, " ");
            // Index 1 is used because this is the second cac:PartyTaxScheme in the document. Index
            // 0 would write the issuer's data into the sender's block. The same applies to every
            // receiver call down to TaxScheme.
            Xml.CreateElementForChild("cac:PartyTaxScheme",1, "cbc", "RegistrationName", "xmlns:cbc", null, data.Facturador.RazonSocial);
            // The issuer gets the same DV rule as the client, but its attributes are added in a
            // different order: schemeName comes before schemeAgencyName.
            if (data.Facturador.TipoDocumento == "31")
            { dataAtributos.Add(new SetAtributeModel() { name = "schemeID", value = data.Facturador.DV }); }
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = data.Facturador.TipoDocumento });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeVersionID", value = data.Facturador.TipoPersona });
            Xml.CreateElementForChild("cac:PartyTaxScheme",1, "cbc", "CompanyID", "xmlns:cbc", dataAtributos, data.Facturador.NumeroDocumento);
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            Xml.CreateElementForChild("cac:PartyTaxScheme",1, "cac", "TaxScheme", "xmlns:cac", null, " ");
            // Index 1 addresses the receiver's TaxScheme, which is the second one created.
            Xml.CreateElementForChild("cac:TaxScheme",1, "cbc", "ID", "xmlns:cbc", null, "01");
            Xml.CreateElementForChild("cac:TaxScheme",1, "cbc", "Name", "xmlns:cbc", null, "IVA");


            // Receipt acknowledgement (030) and goods receipt (032) add an IssuerParty with a
            // Person filled from data.Aceptante. The claim (031) and express acceptance (033)
            // branches have none. The order in which the containers are created under
            // DocumentResponse fixes their order in the output.
            if (data.Evento == "030" || data.Evento == "032")
            {
                //DocumentResponse
                Xml.CreateElementForBody("cac", "DocumentResponse", "xmlns:cac",0, null, " ");
                Xml.CreateElementForChild("cac:DocumentResponse",0, "cac", "Response", "xmlns:cac", null, " ");
                Xml.CreateElementForChild("cac:DocumentResponse",0, "cac", "DocumentReference", "xmlns:cac", null, " ");
                Xml.CreateElementForChild("cac:DocumentResponse",0, "cac", "IssuerParty", "xmlns:cac", null, " ");


                //Response
                Xml.CreateElementForChild("cac:Response",0, "cbc", "ResponseCode", "xmlns:cbc", null, data.Evento);
                Xml.CreateElementForChild("cac:Response",0, "cbc", "Description", "xmlns:cbc", null, nombreEvento);
                //DocumentReference
                Xml.CreateElementForChild("cac:DocumentReference",0, "cbc", "ID", "xmlns:cbc", null, data.PrefijoDocumento + data.ConsecutivoFactura);
                dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = "CUFE-SHA384" });
                // This UUID is the invoice CUFE with schemeName "CUFE-SHA384", unlike the event's
                // own CUDE in the header.
                Xml.CreateElementForChild("cac:DocumentReference",0, "cbc", "UUID", "xmlns:cbc", dataAtributos, data.Cufe);
                dataAtributos.RemoveRange(0, dataAtributos.Count);
                
                // DocumentTypeCode falls back to "01" only when tipoDocumento is null. An empty
                // string is written as it is. The same tipoDocumento was also passed to
                // CalcularCude.
                Xml.CreateElementForChild("cac:DocumentReference",0, "cbc", "DocumentTypeCode", "xmlns:cbc", null, data.tipoDocumento == null? "01" : data.tipoDocumento);//define el tipo de documento electrónico asociado al CUFE/CUDE.
                //IssuerParty
                Xml.CreateElementForChild("cac:IssuerParty", 0, "cac", "Person", "xmlns:cac", null, " ");
                //att schemeName
                dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = data.Aceptante.TipoDocumento });
                // The Person ID takes the acceptor's document number, with the acceptor's document
                // type as schemeName.
                Xml.CreateElementForChild("cac:Person",0, "cbc", "ID", "xmlns:cbc", dataAtributos, data.Aceptante.NumeroDocumento);
                dataAtributos.RemoveRange(0, dataAtributos.Count);
                // The acceptor's names, job title and department are copied as given. Null values
                // are passed straight to the builder.
                Xml.CreateElementForChild("cac:Person",0, "cbc", "FirstName", "xmlns:cbc", null, data.Aceptante.Nombres);
                Xml.CreateElementForChild("cac:Person",0, "cbc", "FamilyName", "xmlns:cbc", null, data.Aceptante.Apellidos);
                Xml.CreateElementForChild("cac:Person",0, "cbc", "JobTitle", "xmlns:cbc", null, data.Aceptante.Cargo);
                Xml.CreateElementForChild("cac:Person",0, "cbc", "OrganizationDepartment", "xmlns:cbc", null, data.Aceptante.OrganizationDepartment);

            }
            else if (data.Evento == "031")
            {
                //DocumentResponse
                Xml.CreateElementForBody("cac", "DocumentResponse", "xmlns:cac",0, null, " ");
                Xml.CreateElementForChild("cac:DocumentResponse",0, "cac", "Response", "xmlns:cac", null, " ");
                Xml.CreateElementForChild("cac:DocumentResponse",0, "cac", "DocumentReference", "xmlns:cac", null, " ");
                //Response
                dataAtributos.Add(new SetAtributeModel() { name = "name", value = data.DescripcionRechazo });
                dataAtributos.Add(new SetAtributeModel() { name = "listID", value = data.CodigoRechazo });

                Xml.CreateElementForChild("cac:Response", 0,"cbc", "ResponseCode", "xmlns:cbc", dataAtributos, data.Evento);
                dataAtributos.RemoveRange(0, dataAtributos.Count);
                Xml.CreateElementForChild("cac:Response",0, "cbc", "Description", "xmlns:cbc", null, nombreEvento);
                //DocumentReference
                Xml.CreateElementForChild("cac:DocumentReference",0, "cbc", "ID", "xmlns:cbc", null, data.PrefijoDocumento + data.ConsecutivoFactura);
                dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = "CUFE-SHA384" });
                Xml.CreateElementForChild("cac:DocumentReference",0, "cbc", "UUID", "xmlns:cbc", dataAtributos, data.Cufe);
                dataAtributos.RemoveRange(0, dataAtributos.Count);
                
                Xml.CreateElementForChild("cac:DocumentReference",0, "cbc", "DocumentTypeCode", "xmlns:cbc", null, data.tipoDocumento == null ? "01" : data.tipoDocumento);//define el tipo de documento electrónico asociado al CUFE/CUDE.

            }
            else if (data.Evento == "033")
            {
                //DocumentResponse
                Xml.CreateElementForBody("cac", "DocumentResponse", "xmlns:cac",0, null, " ");
                // Express acceptance builds the same Response and DocumentReference as a claim,
                // but without the rejection attributes.
                Xml.CreateElementForChild("cac:DocumentResponse",0, "cac", "Response", "xmlns:cac", null, " ");
                Xml.CreateElementForChild("cac:DocumentResponse",0, "cac", "DocumentReference", "xmlns:cac", null, " ");
                
                Xml.CreateElementForChild("cac:Response", 0, "cbc", "ResponseCode", "xmlns:cbc", null, data.Evento);
                Xml.CreateElementForChild("cac:Response", 0, "cbc", "Description", "xmlns:cbc", null, nombreEvento);
                //DocumentReference
                Xml.CreateElementForChild("cac:DocumentReference",0, "cbc", "ID", "xmlns:cbc", null, data.PrefijoDocumento + data.ConsecutivoFactura);
                dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = "CUFE-SHA384" });
                Xml.CreateElementForChild("cac:DocumentReference", 0, "cbc", "UUID", "xmlns:cbc", dataAtributos, data.Cufe);
                dataAtributos.RemoveRange(0, dataAtributos.Count);
                
                Xml.CreateElementForChild("cac:DocumentReference", 0, "cbc", "DocumentTypeCode", "xmlns:cbc", null, data.tipoDocumento == null ? "01" : data.tipoDocumento);//define el tipo de documento electrónico asociado al CUFE/CUDE.

            }

            //GENERAR ARCHIVO XML
            GC.Collect();
            // Forces a garbage collection and waits for pending finalizers before the output file
            // name is built and files are written.
            GC.WaitForPendingFinalizers();
            // The name is "ar", then the issuer number passed to Cadena.llenarCeroIzqDer with
            // width 10, then "000", then the last two characters of the current year, then the
            // consecutive passed through the same helper with width 15. The same fileName is also
            // the base name given to GenerarZip.
            string fileName = "ar" + Cadena.llenarCeroIzqDer(data.Facturador.NumeroDocumento, 10) + "000" + DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length -2) + Cadena.llenarCeroIzqDer(data.ConsecutivoFactura, 15);
            // The folder and the file name are joined by plain concatenation, so
            // RutaGuardarArchivos must already end with a path separator.
            string NameFileXml = RutaGuardarArchivos + fileName;

            /*----------------------------------------------------------------------------------------------------------------------------------------------------------------------*/
            List<string> filesTemp = new List<string>();
            #region FirmaXml
            
                #region FirmaFcolombia2017
               
            // Without NetCore the document is signed, zipped, sent, and the DIAN comment is
            // returned.
            if (!NetCore)
            {
                // Signing writes the signed document to NameFileXml + ".xml" using the certificate
                // at data.PathP12 and its password. That file is the only entry in the zip.
                Xml.FirmarXml_FcolombiaEventos(data.PathP12, data.ClaveCertificada, NameFileXml + ".xml");
                filesTemp.Add(NameFileXml + ".xml");

                //Generar zip
                string zipFile = GeneralUtil.GenerarZip(filesTemp, RutaGuardarArchivos, fileName);

                //codificar base 64
                string base64 = Cifrado.toFileBase64(zipFile);
                //Consumo del servicio
                List<SetTagsSoap> setTags = new List<SetTagsSoap>();
                // The base64 zip travels as the single wcf:contentFile tag of the request.
                setTags.Add(new SetTagsSoap()
                {
                    prefix = "wcf",
                    nameTagName = "contentFile",
                    urlextension = "http://wcf.dian.colombia",
                    ContentTag = base64
                });

               // Builds a SendEventUpdateStatus envelope for a fixed endpoint, passing the same
               // certificate used for signing and a local address. EnviarEventosDIAN takes the
               // endpoint as a parameter instead.
               string XmlPeticionSoap = xmlSoap.GetXmlSoap("SendEventUpdateStatus", setTags,
                    "http://wcf.dian.colombia/IWcfDianCustomerServices/SendEventUpdateStatus",
                    "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc",
                    data.PathP12, data.ClaveCertificada, "http://localhost:7777/DIAN_WSAUTOF");


                //Enviar soap
                Respuesta rp = xmlSoap.ValidarResDianEventos (xmlSoap.SendDian(XmlPeticionSoap));

                //Remover los archivos que no se ocupan
                filesTemp.Add(zipFile);
                // The signed XML and the zip are deleted only after the reply has been parsed. If
                // sending or parsing throws, both files stay in RutaGuardarArchivos.
                GC.Collect();
                GeneralUtil.RemoverFiles(filesTemp);
                // Only the Comentario text of the parsed reply reaches the caller.
                // EventoDianAceptacionTacita returns the whole Respuesta instead.
                return rp.Comentario;
            }
            else
            {
                // With NetCore nothing is signed. The builder's text is parsed into an XDocument
                // and saved with OmitDuplicateNamespaces, which drops namespace declarations on
                // descendants that an ancestor already declares. The file is then read back so the
                // base64 covers exactly the saved bytes.
                XDocument xmlDocumento = XDocument.Parse(Xml.Xml_Base.ToString());
                xmlDocumento.Save(NameFileXml + ".xml", SaveOptions.OmitDuplicateNamespaces);
                byte[] bytesXml = File.ReadAllBytes(NameFileXml + ".xml");
                string base64Xml = Convert.ToBase64String(bytesXml);
                GC.Collect();
                // The unsigned file is deleted before returning, so the caller gets only the
                // base64 string and nothing is left on disk.
                filesTemp.Add(NameFileXml + ".xml");
                GeneralUtil.RemoverFiles(filesTemp);
                return base64Xml;
            }
            #endregion

            #endregion
        }
        /// <summary>
        /// Builds and sends a tacit acceptance event. Unlike EventosDian, the ID is "ACT" plus the
        /// consecutive only, the issuer is the sender, the receiver is the fixed 800197268 party, a
        /// sworn Note is added, and the method always signs and sends. There is no switch, so
        /// data.Evento must already hold the event code. On entry data.CUDE must hold the goods
        /// receipt CUDE, which the Note quotes.
        /// </summary>
        public Respuesta EventoDianAceptacionTacita(AuthEventsDIAN data, string RutaGuardarArchivos)
        {
            List<SetAtributeModel> dataAtributos = new List<SetAtributeModel>();

            // With consecutive "990000001" the ID is "ACT990000001". The prefix and issuer number
            // used by the other events are left out.
            string tipoEvento = "ACT" + data.ConsecutivoFactura ;
            string nombreEvento = "Aceptación Tácita";

            string fecha = DateTime.Now.ToString("yyyy-MM-dd");
            string hora = DateTime.Now.ToString("HH:mm:ssK");
            // Argument order is sender then receiver: the issuer's number, then 800197268.
            // data.Evento must already hold the tacit acceptance code, because the switch in
            // EventosDian is not used here. data.CUDE comes in with the CUDE of the goods receipt
            // event, which the note quotes, and goes out with this event's own CUDE.
            string cudeRecibo = data.CUDE;
            data.CUDE = GeneralUtil.CalcularCude(tipoEvento, data.Facturador.NumeroDocumento, "800197268", data.Evento, data.PrefijoDocumento, data.ConsecutivoFactura, data.PinSoftware,fecha,hora, data.tipoDocumento);
            /*----------------------------------------------------------------------------------------------------------------------------------------------------------------------*/
            dataAtributos.Add(new SetAtributeModel() {name = "xmlns", value = "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2" });
            dataAtributos.Add(new SetAtributeModel() {name = "xmlns:cac", value = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2" });
            dataAtributos.Add(new SetAtributeModel() {name = "xmlns:cbc", value = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2" });
            dataAtributos.Add(new SetAtributeModel() {name = "xmlns:ds", value = "http://www.w3.org/2000/09/xmldsig#" });
            dataAtributos.Add(new SetAtributeModel() {name = "xmlns:ext", value = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2" });
            dataAtributos.Add(new SetAtributeModel() {name = "xmlns:sts", value = "dian:gov:co:facturaelectronica:Structures-2-1" });
            dataAtributos.Add(new SetAtributeModel() {name = "xmlns:xades", value = "http://uri.etsi.org/01903/v1.3.2#" });
            dataAtributos.Add(new SetAtributeModel() { name = "xmlns:xades141", value = "http://uri.etsi.org/01903/v1.4.1#" });
            dataAtributos.Add(new SetAtributeModel() {name = "xmlns:xsi", value = "http://www.w3.org/2001/XMLSchema-instance" });
     
            Xml.CreateBodyXml("ApplicationResponse", dataAtributos);
            dataAtributos.RemoveRange(0, dataAtributos.Count);

            //Eschema
            Xml.SetAtributeXmlNode("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2 http://docs.oasis-open.org/ubl/os-UBL-2.1/xsd/maindoc/UBL-ApplicationResponse-2.1.xsd",
                "ApplicationResponse");
            //UBLExtensions
            Xml.CreateElementForBody("ext", "UBLExtensions", "xmlns:ext",0, null, " ");
            Xml.CreateElementForChild("ext:UBLExtensions",0, "ext", "UBLExtension", "xmlns:ext", null, " ");
            Xml.CreateElementForChild("ext:UBLExtension",0, "ext", "ExtensionContent", "xmlns:ext", null, " ");

            Xml.CreateElementForChild("ext:ExtensionContent",0, "sts", "DianExtensions", "xmlns:sts", null, " ");
            Xml.CreateElementForChild("sts:DianExtensions",0, "sts", "InvoiceSource", "xmlns:sts", null, " ");

            //Invoice source
            dataAtributos.Add(new SetAtributeModel() {name = "listAgencyID", value = "6" });
            dataAtributos.Add(new SetAtributeModel() {name = "listAgencyName", value = "United Nations Economic Commission for Europe" });
            dataAtributos.Add(new SetAtributeModel() { name = "listSchemeURI", value = "urn:oasis:names:specification:ubl:codelist:gc:CountryIdentificationCode-2.1" });
            Xml.CreateElementForChild("sts:InvoiceSource", 0, "cbc", "IdentificationCode", "xmlns:cbc", dataAtributos, "CO");
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            //Provider
            Xml.CreateElementForChild("sts:DianExtensions",0, "sts", "SoftwareProvider", "xmlns:sts", null, " ");
            
            dataAtributos.Add(new SetAtributeModel() { name = "schemeID", value = data.Facturador.DV });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = "31" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            Xml.CreateElementForChild("sts:SoftwareProvider", 0, "sts", "ProviderID", "xmlns:sts", dataAtributos, data.Facturador.NumeroDocumento);
            dataAtributos.RemoveRange(0, dataAtributos.Count);

            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            Xml.CreateElementForChild("sts:SoftwareProvider",0, "sts", "SoftwareID", "xmlns:sts", dataAtributos, data.IdSofware);
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            // The hashed string IdSofware + PinSoftware + "ACT" + consecutive has the same value
            // as IdSofware + PinSoftware + tipoEvento, because tipoEvento is "ACT" + consecutive.
            Xml.CreateElementForChild("sts:DianExtensions",0, "sts", "SoftwareSecurityCode", "xmlns:sts", dataAtributos, Cifrado.toSHA384(data.IdSofware + data.PinSoftware + "ACT" + data.ConsecutivoFactura).ToLower());

            dataAtributos.RemoveRange(0, dataAtributos.Count);
            
            Xml.CreateElementForChild("sts:DianExtensions",0, "sts", "AuthorizationProvider", "xmlns:sts", null, " ");
            dataAtributos.Add(new SetAtributeModel() {name = "schemeID", value = "4" });
            dataAtributos.Add(new SetAtributeModel() {name = "schemeName", value = "31" });
            dataAtributos.Add(new SetAtributeModel() {name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() {name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            Xml.CreateElementForChild("sts:AuthorizationProvider",0, "sts", "AuthorizationProviderID", "xmlns:sts", dataAtributos,"800197268");
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            Xml.CreateElementForChild("sts:DianExtensions",0, "sts", "QRCode", "xmlns:sts", null, "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=" + data.Cufe);

            //Firmas
            Xml.CreateElementForChild("ext:UBLExtensions",0, "ext", "UBLExtension", "xmlns:ext", null, " ");
            Xml.CreateElementForChild("ext:UBLExtension",1, "ext", "ExtensionContent", "xmlns:ext", null, " ");

            //Datos basícos
            Xml.CreateElementForBody("cbc", "UBLVersionID", "xmlns:cbc",0, null, "UBL 2.1");
            Xml.CreateElementForBody("cbc", "CustomizationID", "xmlns:cbc",0, null, "1");
            Xml.CreateElementForBody("cbc", "ProfileID", "xmlns:cbc",0, null, "DIAN 2.1: ApplicationResponse de la Factura Electrónica de Venta");
            Xml.CreateElementForBody("cbc", "ProfileExecutionID", "xmlns:cbc",0, null, data.Produccion ? "1" : "2");
            // The document ID is the "ACT" value, and the UUID below carries the newly computed
            // CUDE, not cudeRecibo.
            Xml.CreateElementForBody("cbc", "ID", "xmlns:cbc",0, null, tipoEvento);//Tipo eventop
            dataAtributos.Add(new SetAtributeModel() { name = "schemeID", value = data.Produccion ? "1":"2" }); //Tipo produccion
            dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = "CUDE-SHA384" });
            Xml.CreateElementForBody("cbc", "UUID", "xmlns:cbc",0, dataAtributos, data.CUDE);
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            Xml.CreateElementForBody("cbc", "IssueDate", "xmlns:cbc",0, null, fecha);
            Xml.CreateElementForBody("cbc", "IssueTime", "xmlns:cbc",0, null, hora);

            // The note quotes the goods receipt CUDE given by the caller. The client's name,
            // document type description and number come from data.Cliente.
            string note = string.Format("Manifiesto bajo la gravedad de juramento que transcurridos 3 días hábiles contados desde la creación del Recibo de bienes y servicios {0} con CUDE {1}, el adquirente {2} identificado con {3} {4} " +
                "no manifestó expresamente la aceptación o rechazo de la referida factura, ni reclamó en contra de su contenido.", data.PrefijoDocumento + data.ConsecutivoFactura, cudeRecibo, data.Cliente.RazonSocial, data.Cliente.DescripcionTipoDoc, data.Cliente.NumeroDocumento); 

            // Note follows IssueTime and comes before SenderParty. Elements appear in the order
            // they are created, so moving this call moves the Note.
            Xml.CreateElementForBody("cbc", "Note", "xmlns:cbc",0, null, note);

            //Datos del emisor
            Xml.CreateElementForBody("cac", "SenderParty", "xmlns:cac",0, null, " ");
            // Here the issuer is the sender, matching the issuer-first argument order of
            // CalcularCude above.
            Xml.CreateElementForChild("cac:SenderParty",0, "cac", "PartyTaxScheme", "xmlns:cac", null, " ");
            Xml.CreateElementForChild("cac:PartyTaxScheme",0, "cbc", "RegistrationName", "xmlns:cbc", null, data.Facturador.RazonSocial);
            // The DV is still added only when the issuer's TipoDocumento is "31", but schemeName
            // below is fixed to "31" whatever the type.
            if (data.Facturador.TipoDocumento == "31")
            { dataAtributos.Add(new SetAtributeModel() { name = "schemeID", value = data.Facturador.DV }); }
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            dataAtributos.Add(new SetAtributeModel() {name = "schemeName", value = "31" });
            dataAtributos.Add(new SetAtributeModel() {name = "schemeVersionID", value = data.Facturador.TipoPersona });
            Xml.CreateElementForChild("cac:PartyTaxScheme",0, "cbc", "CompanyID", "xmlns:cbc", dataAtributos, data.Facturador.NumeroDocumento);
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            Xml.CreateElementForChild("cac:PartyTaxScheme",0, "cac", "TaxScheme", "xmlns:cac", null, " ");
            Xml.CreateElementForChild("cac:TaxScheme",0, "cbc", "ID", "xmlns:cbc", null, "01");
            Xml.CreateElementForChild("cac:TaxScheme",0, "cbc", "Name", "xmlns:cbc", null, "IVA");
            //Datos del receptor
            Xml.CreateElementForBody("cac", "ReceiverParty", "xmlns:cac",0, null, " ");
            Xml.CreateElementForChild("cac:ReceiverParty",0, "cac", "PartyTaxScheme", "xmlns:cac", null, " ");
            // The receiver block is all fixed values: name, CompanyID 800197268 with schemeID "4",
            // and schemeVersionID "1". No field of data is used here.
            Xml.CreateElementForChild("cac:PartyTaxScheme",1, "cbc", "RegistrationName", "xmlns:cbc", null, "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)");
            dataAtributos.Add(new SetAtributeModel() { name = "schemeID", value = "4" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyID", value = "195" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = "31" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeAgencyName", value = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)" });
            dataAtributos.Add(new SetAtributeModel() { name = "schemeVersionID", value = "1" });
            // Index 1 targets the receiver's PartyTaxScheme, the second one created, as in
            // EventosDian.
            Xml.CreateElementForChild("cac:PartyTaxScheme", 1, "cbc", "CompanyID", "xmlns:cbc", dataAtributos,"800197268");
            dataAtributos.RemoveRange(0, dataAtributos.Count);
            Xml.CreateElementForChild("cac:PartyTaxScheme", 1, "cac", "TaxScheme", "xmlns:cac", null, " ");
            Xml.CreateElementForChild("cac:TaxScheme", 1, "cbc", "ID", "xmlns:cbc", null, "01");
            Xml.CreateElementForChild("cac:TaxScheme", 1, "cbc", "Name", "xmlns:cbc", null, "IVA");


            //DocumentResponse
            Xml.CreateElementForBody("cac", "DocumentResponse", "xmlns:cac",0, null, " ");
            // A single DocumentResponse is written, with Response and DocumentReference only.
            // ResponseCode is taken from data.Evento as given by the caller.
            Xml.CreateElementForChild("cac:DocumentResponse",0, "cac", "Response", "xmlns:cac", null, " ");
            Xml.CreateElementForChild("cac:DocumentResponse",0, "cac", "DocumentReference", "xmlns:cac", null, " ");
                //Response
                Xml.CreateElementForChild("cac:Response", 0, "cbc", "ResponseCode", "xmlns:cbc", null, data.Evento);
                Xml.CreateElementForChild("cac:Response", 0, "cbc", "Description", "xmlns:cbc", null, nombreEvento);
                //DocumentReference
                Xml.CreateElementForChild("cac:DocumentReference", 0, "cbc", "ID", "xmlns:cbc", null, data.PrefijoDocumento + data.ConsecutivoFactura);
                dataAtributos.Add(new SetAtributeModel() { name = "schemeName", value = "CUFE-SHA384" });
                // DocumentReference points at the invoice through data.Cufe, while the Note points
                // at the goods receipt through cudeRecibo.
                Xml.CreateElementForChild("cac:DocumentReference",0, "cbc", "UUID", "xmlns:cbc", dataAtributos, data.Cufe);
                dataAtributos.RemoveRange(0, dataAtributos.Count);
                
                Xml.CreateElementForChild("cac:DocumentReference",0, "cbc", "DocumentTypeCode", "xmlns:cbc", null, data.tipoDocumento == null ? "01" : data.tipoDocumento);//define el tipo de documento electrónico asociado al CUFE/CUDE.

            
            

            //GENERAR ARCHIVO XML
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The file name follows the same rule as in EventosDian, so both event methods name
            // their files from the issuer number, the year and the consecutive.
            string fileName = "ar" + Cadena.llenarCeroIzqDer(data.Facturador.NumeroDocumento, 10) + "000" + DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length -2) + Cadena.llenarCeroIzqDer(data.ConsecutivoFactura, 15);
            string NameFileXml = RutaGuardarArchivos + fileName;

            /*----------------------------------------------------------------------------------------------------------------------------------------------------------------------*/
            #region FirmaXml
            
            #region FirmaFcolombia2017

            Xml.FirmarXml_FcolombiaEventos(data.PathP12, data.ClaveCertificada, NameFileXml + ".xml");


            // The signed XML is the only file handed to GenerarZip. The zip path is added to the
            // list afterwards only so that it is deleted too.
            List<string> filesTemp = new List<string>();
            filesTemp.Add(NameFileXml+".xml");

            //Generar zip
            string zipFile = GeneralUtil.GenerarZip(filesTemp, RutaGuardarArchivos, fileName);

            //codificar base 64
            string base64= Cifrado.toFileBase64(zipFile);
            //Consumo del servicio
            filesTemp.Add(zipFile);
            // Both files are deleted before the request is built. This does not affect the send,
            // because the request carries only the base64 string already read. Nothing remains on
            // disk even if sending fails.
            GeneralUtil.RemoverFiles(filesTemp);
            List<SetTagsSoap> setTags = new List<SetTagsSoap>();
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "contentFile",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = base64
            });

            // Same SendEventUpdateStatus operation and fixed endpoint as EventosDian. The parsed
            // Respuesta is returned whole instead of only its comment.
            string XmlPeticionSoap = xmlSoap.GetXmlSoap("SendEventUpdateStatus", setTags,
                 "http://wcf.dian.colombia/IWcfDianCustomerServices/SendEventUpdateStatus",
                 "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc",
                 data.PathP12, data.ClaveCertificada, "http://localhost:7777/DIAN_WSAUTOF");


            //Enviar soap

            return xmlSoap.ValidarResDianEventos(xmlSoap.SendDian(XmlPeticionSoap));
            #endregion
           
            #endregion
        }
        
        /// <summary>
        /// Este método se ocupa para enviar el zip del evento a la DIAN
        /// </summary>
        /// <param name="baseZip">Archivo zip que se genera tras firmar el archivo Xml con el evento</param>
        /// <param name="pathCertificado">Ruta de la ubicación del certificado pfx</param>
        /// <param name="claveCertificada">Clave del certifcado</param>
        /// <param name="urlXamp">Url local para conectar con el archivo generador de Soap Request</param>
        /// <param name="urlDIAN">Url o dirección del servicio en la DIAN para envió de eventos</param>
        /// <returns>Respusta de la DIAN, como texto plano</returns>
        public string EnviarEventosDIAN(string baseZip, string pathCertificado = "", string claveCertificada = "", string urlXamp = "http://localhost:7777/DIAN_WSAUTOF",
            string urlDIAN = "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc")
        {
            // baseZip is placed unchanged in the contentFile tag, the same slot EventosDian fills
            // with its base64 zip. It must therefore already be the encoded zip text.
            List<SetTagsSoap> setTags = new List<SetTagsSoap>();
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "contentFile",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = baseZip
            });

            // Unlike the event builders, the endpoint, certificate and local address all come from
            // the parameters. Empty certificate values are passed through as given.
            string XmlPeticionSoap = xmlSoap.GetXmlSoap("SendEventUpdateStatus", setTags,
                 "http://wcf.dian.colombia/IWcfDianCustomerServices/SendEventUpdateStatus",
                 urlDIAN, pathCertificado, claveCertificada, urlXamp);

            //Enviar soap

            Respuesta rp = xmlSoap.ValidarResDianEventos(xmlSoap.SendDian(XmlPeticionSoap));
            // Returns only the Comentario of the parsed reply. The query methods below return the
            // raw reply text instead.
            return rp.Comentario;
        }
        /// <summary>
        /// Este método retorna el documento Xml con sus respectivos eventos
        /// </summary>
        /// <param name="Cufe">CUFE ASOCIADO A LA FACTURA ELECTRÓNICA DE VENTA. No requiere CUFE validación previa.</param>
        /// <param name="urlDIAN">URL DE LA DIAN CON LA CUAL SE ESTABLECERÁ COMUNICACIÓN EN CASO DE HABER SIDO ENVIADA DIRECTAMENTE</param>
        /// <param name="pathCertificado">RUTA Y NOMBRE DEL ARCHIVO .P12 O .PFX CON EL CUAL FIRMAR EL ARCHIVO DIAN.XML</param>
        /// <param name="claveCertificada">CLAVE DEL CERTIFICADO RESPECTIVO</param>
        /// <returns>Respuesta de la DIAN como texto plano</returns>
        public string GetXmlByCufeDian(string Cufe, string urlDIAN = "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc",
            string pathCertificado = "", string claveCertificada = "", string urlXamp = "")
        {
            // The CUFE is sent in a trackId tag. The urlXamp default here is empty, while
            // EnviarEventosDIAN defaults to a local address.
            List<SetTagsSoap> setTags = new List<SetTagsSoap>();
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "trackId",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = Cufe
            });

            // Calls the GetXmlByDocumentKey operation with the given endpoint and certificate.
            string XmlPeticionSoap = xmlSoap.GetXmlSoap("GetXmlByDocumentKey", setTags,
                 "http://wcf.dian.colombia/IWcfDianCustomerServices/GetXmlByDocumentKey",
                 urlDIAN,pathCertificado,claveCertificada, urlXamp);

            //Enviar soap
            // The raw SOAP response is returned without passing through ValidarResDianEventos, as
            // in the other query methods below.
            return xmlSoap.SendDian(XmlPeticionSoap);
        }


        /// <summary>
        /// Este método envía una factura electrónica a la DIAN
        /// </summary>
        /// <param name="fileName">Nombre del archivo enviado</param>
        /// <param name="contenFile">Zip de la factura codificado en base 64</param>
        /// <returns>Respuesta de la DIAN como texto plano, o el contenido del archivo de prueba</returns>
        /// 
        public string EnviarFactura(string fileName, string contenFile, string urlDIAN = "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc",
            string pathCertificado = "", string claveCertificada = "", string urlXamp = "",bool pruebas = false,
            string urlPruebaXml = null)
        {
            // Two tags are sent, fileName then contentFile. The order in which they are added is
            // the order passed to GetXmlSoap.
            List<SetTagsSoap> setTags = new List<SetTagsSoap>();
           
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "fileName",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = fileName
            });
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "contentFile",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = contenFile
            });
            string XmlRespuesta = "";

            // The envelope is built before the pruebas check, so GetXmlSoap runs in test mode as
            // well, even though its result is then not sent.
            string XmlPeticionSoap = xmlSoap.GetXmlSoap("SendBillSync", setTags,
                 "http://wcf.dian.colombia/IWcfDianCustomerServices/SendBillSync",
                 urlDIAN,pathCertificado,claveCertificada, urlXamp);
            // With pruebas false the request goes to DIAN and the raw reply is returned.
            if (!pruebas)
            {
               XmlRespuesta = xmlSoap.SendDian(XmlPeticionSoap);
            }
            else
            {
                // In test mode the reply is read from the file at urlPruebaXml. If that path is
                // left at its null default, File.ReadAllText throws ArgumentNullException.
                XmlRespuesta = File.ReadAllText(urlPruebaXml);
            }

            return XmlRespuesta;
        }

        /// <summary>
        /// Este método envía una nota crédito a la DIAN
        /// </summary>
        /// <param name="fileName">Nombre del archivo enviado</param>
        /// <param name="contenFile">Zip de la nota crédito codificado en base 64</param>
        /// <returns>Respuesta de la DIAN como texto plano, o el contenido del archivo de prueba</returns>
        /// 
        public string EnviarNotaC(string fileName, string contenFile, string urlDIAN = "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc",
            string pathCertificado = "", string claveCertificada = "", string urlXamp = "",bool pruebas = false, string urlPruebaXml = null)
        {
            // Builds the same fileName and contentFile tags as EnviarFactura.
            List<SetTagsSoap> setTags = new List<SetTagsSoap>();
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "fileName",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = fileName
            });
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "contentFile",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = contenFile
            });
            string XmlRespuesta = "";

            // Credit notes use the same SendBillSync operation as invoices. Only the zip content
            // differs between the two methods.
            string XmlPeticionSoap = xmlSoap.GetXmlSoap("SendBillSync", setTags,
                 "http://wcf.dian.colombia/IWcfDianCustomerServices/SendBillSync",
                 urlDIAN, pathCertificado, claveCertificada, urlXamp);
            // The pruebas switch works as in EnviarFactura: a real send, or the text of the file
            // at urlPruebaXml.
            if (!pruebas)
            {
                XmlRespuesta = xmlSoap.SendDian(XmlPeticionSoap);
            }
            else
            {
                XmlRespuesta = File.ReadAllText(urlPruebaXml);
            }
            return XmlRespuesta;
        }

        /// <summary>
        /// Este método consulta en la DIAN los eventos asociados a un CUFE
        /// </summary>
        /// <param name="Cufe">CUFE ASOCIADO A LA FACTURA ELECTRONICA DE VENTA. No requiere CUFE validación previa.</param>
        /// <param name="urlDIAN">URL DE LA DIAN CON LA CUAL SE ESTABLECERÁ COMUNICACIÓN EN CASO DE HABER SIDO ENVIADA DIRECTAMENTE</param>
        /// <param name="pathCertificado">RUTA Y NOMBRE DEL ARCHIVO .P12 O .PFX CON EL CUAL FIRMAR EL ARCHIVO DIAN.XML</param>
        /// <param name="claveCertificada">CLAVE DEL CERTIFICADO RESPECTIVO</param>
        /// <returns>Respuesta de la DIAN como texto plano</returns>
        /// 
        public string GetStatusEventDian(string Cufe, string urlDIAN = "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc",
            string pathCertificado = "", string claveCertificada = "", string urlXamp = "")
        {
            // The CUFE goes in the trackId tag, as in GetXmlByCufeDian and GetStatus. Only the
            // operation name differs.
            List<SetTagsSoap> setTags = new List<SetTagsSoap>();
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "trackId",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = Cufe
            });

            // Calls GetStatusEvent and returns the reply unparsed.
            string XmlPeticionSoap = xmlSoap.GetXmlSoap("GetStatusEvent", setTags,
                 "http://wcf.dian.colombia/IWcfDianCustomerServices/GetStatusEvent",
                 urlDIAN, pathCertificado, claveCertificada, urlXamp);
             

            //Enviar soap
            return xmlSoap.SendDian(XmlPeticionSoap);
        }

        /// <summary>
        /// Este método consulta en la DIAN los rangos de numeración de un tercero y un software
        /// </summary>
        /// <param name="nitTercero">NIT del tercero consultado</param>
        /// <param name="idSoftware">Identificador del software</param>
        /// <param name="urlDIAN">URL DE LA DIAN CON LA CUAL SE ESTABLECERÁ COMUNICACIÓN EN CASO DE HABER SIDO ENVIADA DIRECTAMENTE</param>
        /// <param name="pathCertificado">RUTA Y NOMBRE DEL ARCHIVO .P12 O .PFX CON EL CUAL FIRMAR EL ARCHIVO DIAN.XML</param>
        /// <param name="claveCertificada">CLAVE DEL CERTIFICADO RESPECTIVO</param>
        /// <returns>Respuesta de la DIAN como texto plano</returns>
        /// 
        public string GetClavesTecnicas(string nitTercero, string idSoftware, string urlDIAN = "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc",
            string pathCertificado = "", string claveCertificada = "", string urlXamp = "")
        {
            // nitTercero fills both accountCode and accountCodeT, and idSoftware fills
            // softwareCode. The three tags are added in that order.
            List<SetTagsSoap> setTags = new List<SetTagsSoap>();
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "accountCode",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = nitTercero
            });
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "accountCodeT",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = nitTercero
            });
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "softwareCode",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = idSoftware
            });

            // Calls GetNumberingRange with the given endpoint and certificate and returns the
            // reply text unchanged.
            string XmlPeticionSoap = xmlSoap.GetXmlSoap("GetNumberingRange", setTags,
                 "http://wcf.dian.colombia/IWcfDianCustomerServices/GetNumberingRange",
                 urlDIAN, pathCertificado, claveCertificada, urlXamp);


            //Enviar soap
            return xmlSoap.SendDian(XmlPeticionSoap);
        }


        /// <summary>
        /// Este método consulta en la DIAN el estado de un documento
        /// </summary>
        /// <param name="Cufe">CUFE ASOCIADO A LA FACTURA ELECTRONICA DE VENTA. No requiere CUFE validación previa.</param>
        /// <param name="urlDIAN">URL DE LA DIAN CON LA CUAL SE ESTABLECERÁ COMUNICACIÓN EN CASO DE HABER SIDO ENVIADA DIRECTAMENTE</param>
        /// <param name="pathCertificado">RUTA Y NOMBRE DEL ARCHIVO .P12 O .PFX CON EL CUAL FIRMAR EL ARCHIVO DIAN.XML</param>
        /// <param name="claveCertificada">CLAVE DEL CERTIFICADO RESPECTIVO</param>
        /// <returns>Respuesta de la DIAN como texto plano</returns>
        /// 
        public string GetStatus(string Cufe, string urlDIAN = "https://vpfe.dian.gov.co/WcfDianCustomerServices.svc",
            string pathCertificado = "", string claveCertificada = "", string urlXamp = "")
        {
            // Same single trackId tag as the other CUFE queries.
            List<SetTagsSoap> setTags = new List<SetTagsSoap>();
            setTags.Add(new SetTagsSoap()
            {
                prefix = "wcf",
                nameTagName = "trackId",
                urlextension = "http://wcf.dian.colombia",
                ContentTag = Cufe
            });

            // Calls the GetStatus operation. The raw SOAP reply is returned without parsing.
            string XmlPeticionSoap = xmlSoap.GetXmlSoap("GetStatus", setTags,
                 "http://wcf.dian.colombia/IWcfDianCustomerServices/GetStatus",
                 urlDIAN, pathCertificado, claveCertificada, urlXamp);

            //Enviar soap
            return xmlSoap.SendDian(XmlPeticionSoap);
        }

        #endregion

    }
}
