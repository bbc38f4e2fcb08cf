/*
 * Plain data holder pairing a name with an id, both strings.
 */
namespace CymeZa.Clases.Ubl_XML
{
    public class Concepto
    {
        public string name { get; set; }
        public string id { get; set; }
    }
}
