using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;

namespace CymeZa.Funciones
{
    /// <summary>
    /// Transporte SOAP hacia el servicio de la DIAN. Envuelve cabecera y cuerpo, los envia por POST
    /// a la direccion del app setting "UrlDian" cuando existe (si no, a la dada) y guarda la
    /// peticion y la respuesta. NodoRespuesta queda null cuando el envio falla.
    /// </summary>
    public class ClienteSOAP
    {
        private string UrlServicio { get; set; }
        private string IdUsuario { get; set; }
        private string Clave { get; set; }
        private string IdSetTest { get; set; }
        private string RutaCert { get; set; }

        public string NodoPeticion { get; private set; }
        public string NodoRespuesta { get; private set; }

        /// <remarks>La URL local, el metodo, el PIN, la clave del certificado y el proxy no se usan en el envio.</remarks>
        /// <param name="agIdSetTest">Vacio: produccion. Con valor: habilitacion (testSetId)</param>
        /// <param name="agRutaCert">Carpeta que contiene Library\Certificado.p12</param>
        public ClienteSOAP(string agUrlServicio, string agUrlLocal, string agMetodo, string agIdUsuario, string agPin, string agClave,
            string agIdSetTest, string agRutaCert, string agClaveCert, bool agUsarProxy, string agProxy)
        {
            UrlServicio = agUrlServicio;
            IdUsuario = agIdUsuario;
            Clave = agClave;
            IdSetTest = agIdSetTest;
            RutaCert = agRutaCert;
        }

        public string getIdusuario() { return IdUsuario; }
        public string getClave() { return Clave; }
        public string getIDSetTest() { return IdSetTest; }
        public string getRutaCert() { return RutaCert; }

        /// <summary>
        /// SOAP 1.1 (servicio anterior de ReportarFactura)
        /// </summary>
        public void Consumir(List<string> namespaces, StringBuilder header, StringBuilder body)
        {
            Enviar("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" " + string.Join(" ", namespaces) + ">" + header + body + "</soapenv:Envelope>",
                "text/xml; charset=utf-8", UrlServicio);
        }

        /// <summary>
        /// SOAP 1.2 con la accion en el Content-Type
        /// </summary>
        public void ConsumirV2M(List<string> namespaces, StringBuilder header, StringBuilder body, string soapAction, string url)
        {
            Enviar("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" " + string.Join(" ", namespaces) + ">" + header + body + "</soap:Envelope>",
                "application/soap+xml; charset=utf-8; action=\"" + soapAction + "\"", url);
        }

        private void Enviar(string peticion, string contentType, string url)
        {
            NodoPeticion = peticion;
            NodoRespuesta = null;
            try
            {
                using (var cliente = new WebClient { Encoding = Encoding.UTF8 })
                {
                    cliente.Headers[HttpRequestHeader.ContentType] = contentType;
                    NodoRespuesta = cliente.UploadString(ConfigurationManager.AppSettings["UrlDian"] ?? url, "POST", peticion);
                }
            }
            catch (Exception ex)
            {
                LogWeb.escribirError(ex);
                LogWeb.write();
            }
        }
    }
}
