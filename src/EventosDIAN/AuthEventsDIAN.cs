// Input of a DIAN event (EventsDIAN_Xml): the event data, the invoice's issuer and buyer, and the accepting person.
namespace CymeZa.EventosDIAN
{
    /// <summary>
    /// Plain data carriers made only of auto-properties, with no logic. AuthEventsDIAN holds the
    /// event, document and software fields as strings, plus a Produccion flag and three nested
    /// records: two ParteEvento for Facturador and Cliente, and one PersonaEvento for Aceptante.
    /// Nothing validates or sets defaults, so unset strings and nested objects stay null and
    /// Produccion stays false.
    /// </summary>
    public class AuthEventsDIAN
    {
        public string Evento { get; set; }
        public string PrefijoDocumento { get; set; }
        public string ConsecutivoFactura { get; set; }
        public string Cufe { get; set; }
        public string CUDE { get; set; }
        public string tipoDocumento { get; set; }
        public string IdSofware { get; set; }
        public string PinSoftware { get; set; }
        public bool Produccion { get; set; }
        public string DescripcionRechazo { get; set; }
        public string CodigoRechazo { get; set; }
        public string PathP12 { get; set; }
        public string ClaveCertificada { get; set; }
        public ParteEvento Facturador { get; set; }
        public ParteEvento Cliente { get; set; }
        public PersonaEvento Aceptante { get; set; }
    }

    public class ParteEvento
    {
        public string NumeroDocumento { get; set; }
        /// <summary>
        /// DV is kept as a string. It is not parsed or checked against NumeroDocumento here.
        /// </summary>
        public string DV { get; set; }
        public string RazonSocial { get; set; }
        public string TipoDocumento { get; set; }
        public string TipoPersona { get; set; }
        public string DescripcionTipoDoc { get; set; }
    }

    public class PersonaEvento
    {
        public string TipoDocumento { get; set; }
        public string NumeroDocumento { get; set; }
        public string Nombres { get; set; }
        public string Apellidos { get; set; }
        public string Cargo { get; set; }
        public string OrganizationDepartment { get; set; }
    }
}
