/*
 * Holds a PDF three ways, as a stream, a byte array and Base64 text, plus an error message.
 */
using System.IO;

namespace CymeZa.Clases.Ubl_XML
{
    class ResPdf
    {
        public Stream pdf { get; set; }
        public byte[] rtabytes { get; set; }
        public string error { get; set; }
        public string pdfBase64 { get; set; }


    }
}
