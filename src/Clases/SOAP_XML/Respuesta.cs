using System;

namespace CymeZa.Clases.SOAP_XML
{
    /// <summary>
    /// Resultado de un envio al servicio de la DIAN
    /// </summary>
    public class Respuesta
    {
        public bool IsValid { get; set; }
        public string Codigo { get; set; }
        public string Comentario { get; set; }
        /// <summary>
        /// CUFE, CUDE o CUNE (XmlDocumentKey) de la respuesta
        /// </summary>
        public string CUFE { get; set; }
        public string NodoPeticion { get; set; }
        public string NodoRespuesta { get; set; }
        public DateTime fechaPeticion { get; set; }
        public DateTime fechaRespuesta { get; set; }
    }
}
