// Sustituye al generador de la representación gráfica (…/wcfAutoFactura/Service1.svc/rest/GenerarPdf):
// si "path" es un XML que existe, responde en pdfBase64 un PDF 1.4 de una página con una línea que
// nombra el documento (su cbc:ID o NumeroSecuenciaXML/@Numero; si no, idDocumento o numdoc);
// si no, responde el motivo en "error".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servicios
{
    static class Pdf
    {
        public static (int, string, string) Atender(string cuerpo)
        {
            string error = null, pdf = null;
            try
            {
                var json = JObject.Parse(cuerpo);
                var ruta = Servidor.Ruta((string)json["path"]);
                if (!File.Exists(ruta)) throw new FileNotFoundException("No existe el documento: " + ruta);
                var xml = XElement.Load(ruta);
                var id = (string)xml.Elements().FirstOrDefault(e => e.Name.LocalName == "ID")
                    ?? (string)xml.Descendants().FirstOrDefault(e => e.Name.LocalName == "NumeroSecuenciaXML")?.Attribute("Numero")
                    ?? (string)json["idDocumento"] ?? (string)json["numdoc"];
                pdf = Convert.ToBase64String(Documento($"{xml.Name.LocalName} {id}"));
            }
            catch (Exception e) { error = e.Message; }
            return (200, "application/json", JsonConvert.SerializeObject(new { pdf = (object)null, rtabytes = (object)null, error, pdfBase64 = pdf }));
        }

        // PDF mínimo: catálogo, páginas, una página, fuente Helvetica y el contenido con la línea.
        static byte[] Documento(string linea)
        {
            var contenido = $"BT /F1 14 Tf 72 720 Td ({linea.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj ET";
            var objetos = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Length {contenido.Length} >>\nstream\n{contenido}\nendstream",
            };
            var texto = new StringBuilder("%PDF-1.4\n");
            var posiciones = new List<int>();
            for (var i = 0; i < objetos.Length; i++)
            {
                posiciones.Add(texto.Length); // ISO-8859-1: un byte por carácter
                texto.Append($"{i + 1} 0 obj\n{objetos[i]}\nendobj\n");
            }
            var xref = texto.Length;
            texto.Append($"xref\n0 {objetos.Length + 1}\n0000000000 65535 f \n");
            foreach (var p in posiciones) texto.Append($"{p:D10} 00000 n \n");
            texto.Append($"trailer\n<< /Size {objetos.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.GetEncoding("ISO-8859-1").GetBytes(texto.ToString());
        }
    }
}
