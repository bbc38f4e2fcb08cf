namespace CymeZa.Clases.SOAP_XML
{
    /// <summary>
    /// Un parametro del cuerpo SOAP: &lt;prefix:nameTagName xmlns:prefix="urlextension"&gt;ContentTag&lt;/...&gt;
    /// </summary>
    public class SetTagsSoap
    {
        public string prefix { get; set; }
        public string nameTagName { get; set; }
        public string urlextension { get; set; }
        public string ContentTag { get; set; }
    }
}
