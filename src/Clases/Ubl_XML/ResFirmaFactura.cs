/*
 * Carries a signing outcome: an error message and the XML sent.
 */
namespace CymeZa.Clases.Ubl_XML
{
    class ResFirmaFactura
    {
        public string Error { get; set; }
        public string XmlEnviado { get; set; }
    }
}
