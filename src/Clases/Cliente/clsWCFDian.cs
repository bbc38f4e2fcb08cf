/*
 * Sends a named file's bytes to a fixed remote WCF service endpoint and returns the service's
 * DianResponse. SendBillSync forces TLS 1.2, builds a client from getWSHttpBinding and the
 * hard-coded address, then makes one synchronous call. Any exception is logged and swallowed. The
 * other binding builders are alternative configurations with different encodings, quotas and
 * timeouts.
 */
using System;
using System.Linq;
using System.Text;
using CymeZa.DianClienteTest;
using System.ServiceModel;
using CymeZa.Funciones;

namespace CymeZa.Clases.Cliente
{
    class clsWCFDian
    {
        /// <summary>
        /// On failure this returns the default-constructed DianResponse from the line below rather
        /// than null, so callers cannot spot an error by a null check.
        /// </summary>
        public DianResponse SendBillSync(string fileName, byte[] contentFile)
        {
            DianResponse dianResponse = new DianResponse();

            try
            {
                // ServicePointManager is process-wide, so this assignment also limits every later
                // connection in the process to TLS 1.2 only.
                System.Net.ServicePointManager.SecurityProtocol = (System.Net.SecurityProtocolType.Tls12);
                System.ServiceModel.EndpointAddress address = new System.ServiceModel.EndpointAddress("https://vpfe-hab.dian.gov.co/WcfDianCustomerServices.svc");
                // A new client is built on every call. It uses transport security with a client
                // certificate credential, as set up in getWSHttpBinding.
                WcfDianCustomerServicesClient client = new WcfDianCustomerServicesClient(getWSHttpBinding(), address);

                dianResponse = client.SendBillSync(fileName, contentFile);
            }
            catch (Exception ex)
            {
                // The error is recorded first and then written out by the following call.
                LogWeb.escribirError(ex);
                LogWeb.write();
            }



            return dianResponse;
        }

        /// <summary>
        /// Each TimeSpan(0, 60, 0) here is 60 minutes. Streamed transfer with int.MaxValue sizes
        /// and maximum reader quotas lets a large message through without buffering it whole.
        /// </summary>
        private System.ServiceModel.BasicHttpBinding getBasicHttpBinding2()
        {
            return new System.ServiceModel.BasicHttpBinding
            {

                Name = "WSHttpBinding_IWcfDianCustomerServices",
                Security = { Mode = System.ServiceModel.BasicHttpSecurityMode.Transport },
                MessageEncoding = System.ServiceModel.WSMessageEncoding.Mtom,
                OpenTimeout = new TimeSpan(0, 60, 0),
                CloseTimeout = new TimeSpan(0, 60, 0),
                SendTimeout = new TimeSpan(0, 60, 0),
                ReceiveTimeout = new TimeSpan(0, 60, 0),
                MaxBufferPoolSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max,
                TransferMode = System.ServiceModel.TransferMode.Streamed,
                AllowCookies = true
            };
        }

        /// <summary>
        /// All limits and timeouts stay at the BasicHttpBinding defaults; only UTF-8, HTTPS
        /// transport security and MTOM are set.
        /// </summary>
        private System.ServiceModel.BasicHttpBinding getBasicHttpBinding()
        {
            return new System.ServiceModel.BasicHttpBinding
            {
                
                Name = "WSHttpBinding_IWcfDianCustomerServices",
                TextEncoding = System.Text.Encoding.UTF8,
                Security = { Mode = System.ServiceModel.BasicHttpSecurityMode.Transport },
                MessageEncoding = System.ServiceModel.WSMessageEncoding.Mtom,
            };
        }

        private System.ServiceModel.WSHttpBinding getWSHttpBinding()
        {
            return new System.ServiceModel.WSHttpBinding
            {

                Name = "WSHttpBinding_IWcfDianCustomerServices",
                TextEncoding = System.Text.Encoding.UTF8,
                Security = { Mode = System.ServiceModel.SecurityMode.Transport, Transport = { ClientCredentialType = System.ServiceModel.HttpClientCredentialType.Certificate } },
                MessageEncoding = System.ServiceModel.WSMessageEncoding.Mtom,
                ReaderQuotas = { MaxArrayLength = 200000, MaxBytesPerRead = 200000, MaxDepth = 200000, MaxNameTableCharCount = 200000, MaxStringContentLength = 200000 },
                SendTimeout = new TimeSpan(0, 60, 0),
                OpenTimeout = new TimeSpan(0, 60, 0),
                CloseTimeout = new TimeSpan(0, 60, 0),
                ReceiveTimeout = new TimeSpan(0, 60, 0),
            };
        }


        private System.ServiceModel.Channels.CustomBinding getCustomBinding()
        {

            // The transport element must be the last one in the array passed to CustomBinding,
            // which is why it follows the encoder below.
            System.ServiceModel.Channels.HttpsTransportBindingElement component = new System.ServiceModel.Channels.HttpsTransportBindingElement();
            component.AuthenticationScheme = System.Net.AuthenticationSchemes.Anonymous;
            component.KeepAliveEnabled = false;
            component.RequestInitializationTimeout = new TimeSpan(0, 60, 0);
            component.MaxReceivedMessageSize = int.MaxValue;
            component.TransferMode = System.ServiceModel.TransferMode.Streamed;
            System.ServiceModel.Channels.MtomMessageEncodingBindingElement messageEncoding = new System.ServiceModel.Channels.MtomMessageEncodingBindingElement
            {
                MessageVersion = System.ServiceModel.Channels.MessageVersion.CreateVersion(System.ServiceModel.EnvelopeVersion.Soap12, System.ServiceModel.Channels.AddressingVersion.None),
                MaxBufferSize = int.MaxValue,
                ReaderQuotas = { MaxArrayLength = int.MaxValue,  MaxBytesPerRead = int.MaxValue, MaxDepth = int.MaxValue, MaxNameTableCharCount = int.MaxValue, MaxStringContentLength = int.MaxValue }

            };

            return new System.ServiceModel.Channels.CustomBinding(new System.ServiceModel.Channels.BindingElement[]
        {
               messageEncoding,
               component
        });
        }
    }
}
