using System;
using System.Xml;
using CymeZa.Funciones;

namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Resolucion de numeracion y datos del software ante la DIAN. Exportar arma la extension
    /// sts:DianExtensions del primer ext:UBLExtension.
    /// </summary>
    public class Resolucion
    {
        private const string Sts = "dian:gov:co:facturaelectronica:Structures-2-1";
        private const string Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
        private const string AgenciaDian = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)";

        public String NumeroResolucion { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
        public String Prefijo { get; set; }
        public long Desde { get; set; }
        public long Hasta { get; set; }
        public String IdSoftware { get; set; }
        public String Pin { get; set; }
        /// <summary>
        /// NIT del proveedor del software (sts:ProviderID)
        /// </summary>
        public String NitProveedor { get; set; }
        /// <summary>
        /// Clave tecnica de la resolucion (CUFE)
        /// </summary>
        public String Clave { get; set; }
        /// <summary>
        /// Va en el lugar del PIN en el CUDE de contingencia y de las notas
        /// </summary>
        public String NombreSoftware { get; set; }

        /// <param name="numero">Numero del documento (codigo de seguridad del software)</param>
        /// <param name="urlQr">Direccion de consulta del documento (sts:QRCode)</param>
        /// <param name="schemeName">Tipo de identificacion fiscal del emisor</param>
        /// <param name="dv">Digito de verificacion del emisor</param>
        /// <param name="tipDoc">Tipo del documento: solo las facturas (f...) llevan InvoiceControl</param>
        public XmlElement Exportar(string numero, string nitAdquiriente, string fecha, string valor, string cufe, string urlQr, string schemeName, string dv, string tipDoc)
        {
            var documento = new XmlDocument();
            var extension = documento.CreateElement("sts", "DianExtensions", Sts);
            documento.AppendChild(extension);
            if (tipDoc != null && tipDoc.ToLower().StartsWith("f"))
            {
                var control = Agregar(extension, "sts:InvoiceControl");
                Agregar(control, "sts:InvoiceAuthorization", NumeroResolucion);
                var periodo = Agregar(control, "sts:AuthorizationPeriod");
                Agregar(periodo, "cbc:StartDate", FechaInicio.ToString("yyyy-MM-dd"));
                Agregar(periodo, "cbc:EndDate", FechaFin.ToString("yyyy-MM-dd"));
                var autorizadas = Agregar(control, "sts:AuthorizedInvoices");
                if (!string.IsNullOrWhiteSpace(Prefijo))
                    Agregar(autorizadas, "sts:Prefix", Prefijo);
                Agregar(autorizadas, "sts:From", Desde.ToString());
                Agregar(autorizadas, "sts:To", Hasta.ToString());
            }
            var pais = Agregar(Agregar(extension, "sts:InvoiceSource"), "cbc:IdentificationCode", "CO");
            pais.SetAttribute("listAgencyID", "6");
            pais.SetAttribute("listAgencyName", "United Nations Economic Commission for Europe");
            pais.SetAttribute("listSchemeURI", "urn:oasis:names:specification:ubl:codelist:gc:CountryIdentificationCode-2.1");
            var proveedor = Agregar(extension, "sts:SoftwareProvider");
            var idProveedor = AgenciaDIAN(Agregar(proveedor, "sts:ProviderID", NitProveedor));
            idProveedor.SetAttribute("schemeID", dv);
            idProveedor.SetAttribute("schemeName", schemeName);
            AgenciaDIAN(Agregar(proveedor, "sts:SoftwareID", IdSoftware));
            AgenciaDIAN(Agregar(extension, "sts:SoftwareSecurityCode", Cifrado.toSHA384(IdSoftware + Pin + numero).ToLower()));
            var autoriza = AgenciaDIAN(Agregar(Agregar(extension, "sts:AuthorizationProvider"), "sts:AuthorizationProviderID", "800197268"));
            autoriza.SetAttribute("schemeID", "4");
            autoriza.SetAttribute("schemeName", "31");
            Agregar(extension, "sts:QRCode", urlQr);
            return extension;
        }

        private static XmlElement Agregar(XmlElement padre, string nombre, string valor = null)
        {
            var elemento = padre.OwnerDocument.CreateElement(nombre, nombre.StartsWith("sts:") ? Sts : Cbc);
            if (valor != null)
                elemento.InnerText = valor;
            padre.AppendChild(elemento);
            return elemento;
        }

        private static XmlElement AgenciaDIAN(XmlElement elemento)
        {
            elemento.SetAttribute("schemeAgencyID", "195");
            elemento.SetAttribute("schemeAgencyName", AgenciaDian);
            return elemento;
        }
    }
}
