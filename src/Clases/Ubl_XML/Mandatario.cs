/*
 * Plain holder for an Id, DVNit and TipDoc, all kept as strings.
 */
namespace CymeZa.Clases.Ubl_XML
{
    public class Mandatario
    {
        public string Id { get; set; }
        public string DVNit { get; set; }
        public string TipDoc { get; set; }
    }

}
