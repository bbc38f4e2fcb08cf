// Servidor HTTP de los servicios simulados: un HttpListener en localhost:7777 y localhost:50437
// que entrega cada petición al servicio que atiende su puerto y su ruta.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Servicios
{
    public static class Servidor
    {
        static readonly object candado = new object();
        static HttpListener oyente;

        // "puerto/ruta" -> servicio: recibe el cuerpo y devuelve estado HTTP, tipo de contenido y texto.
        static readonly Dictionary<string, Func<string, (int, string, string)>> rutas =
            new Dictionary<string, Func<string, (int, string, string)>>(StringComparer.OrdinalIgnoreCase)
            {
                ["7777/WcfDianCustomerServices.svc"] = Dian.Atender,
                ["7777/DIAN_WSAUTOF/firma.php"] = FirmaSoap.Atender,
                ["7777/wcfAutoFactura/Service1.svc/rest/GenerarPdf"] = Pdf.Atender,
                ["50437/Service1.svc/rest/FirmarFactura"] = FirmaAutofactura.Atender,
            };

        public static IEnumerable<string> Urls => rutas.Keys.Select(k => "http://localhost:" + k);

        public static void Iniciar()
        {
            lock (candado)
            {
                if (oyente != null) return;
                var l = new HttpListener();
                foreach (var puerto in new[] { 7777, 50437 })
                {
                    l.Prefixes.Add($"http://localhost:{puerto}/");
                    l.Prefixes.Add($"http://127.0.0.1:{puerto}/");
                }
                l.Start();
                oyente = l;
                new Thread(() => Escuchar(l)) { IsBackground = true, Name = "Servicios" }.Start();
            }
        }

        public static void Detener()
        {
            lock (candado)
            {
                oyente?.Close();
                oyente = null;
            }
        }

        // Rutas de Windows ("C:\a\b" o "\\a\\b" tras el JSON) con el separador de esta máquina.
        internal static string Ruta(string ruta) => ruta?.Replace('\\', Path.DirectorySeparatorChar);

        static void Escuchar(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = l.GetContext(); }
                catch { return; } // cerrado por Detener
                ThreadPool.QueueUserWorkItem(_ => Responder(c));
            }
        }

        static void Responder(HttpListenerContext c)
        {
            try
            {
                (int estado, string tipo, string texto) r;
                try
                {
                    string cuerpo;
                    using (var s = new StreamReader(c.Request.InputStream, Encoding.UTF8)) cuerpo = s.ReadToEnd();
                    r = rutas.TryGetValue(c.Request.Url.Port + c.Request.Url.AbsolutePath, out var servicio)
                        ? servicio(cuerpo) : (404, "text/plain", "No hay servicio en " + c.Request.Url.AbsolutePath);
                }
                catch (Exception e) { r = (500, "text/plain", e.Message); }
                var bytes = Encoding.UTF8.GetBytes(r.texto);
                c.Response.StatusCode = r.estado;
                c.Response.ContentType = r.tipo + "; charset=utf-8";
                c.Response.ContentLength64 = bytes.Length;
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
            catch { try { c.Response.Abort(); } catch { } } // el cliente se fue
        }
    }
}
