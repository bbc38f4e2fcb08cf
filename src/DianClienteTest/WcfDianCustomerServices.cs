// Service-reference proxy for the tax authority's WCF service (only SendBillSync, the operation the code calls).
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace CymeZa.DianClienteTest
{
    /// <summary>
    /// The contract namespace and the Action strings below must match what the service expects,
    /// because WCF dispatches each SOAP request by its Action.
    /// </summary>
    [ServiceContract(Namespace = "http://wcf.dian.colombia")]
    public interface IWcfDianCustomerServices
    {
        [OperationContract(Action = "http://wcf.dian.colombia/IWcfDianCustomerServices/SendBillSync", ReplyAction = "http://wcf.dian.colombia/IWcfDianCustomerServices/SendBillSyncResponse")]
        DianResponse SendBillSync(string fileName, byte[] contentFile);
    }

    public partial class WcfDianCustomerServicesClient : ClientBase<IWcfDianCustomerServices>, IWcfDianCustomerServices
    {
        /// <summary>
        /// Takes both binding and address from the caller, so no endpoint configuration is read.
        /// </summary>
        public WcfDianCustomerServicesClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public DianResponse SendBillSync(string fileName, byte[] contentFile) => Channel.SendBillSync(fileName, contentFile);
    }

    /// <summary>
    /// With no Order given, DataContractSerializer expects members in alphabetical order, which is
    /// the order they are listed in. Renaming a member out of that order changes the expected
    /// element sequence.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DianResponse")]
    public class DianResponse
    {
        [DataMember] public string[] ErrorMessage { get; set; }
        [DataMember] public bool IsValid { get; set; }
        [DataMember] public string StatusCode { get; set; }
        [DataMember] public string StatusDescription { get; set; }
        [DataMember] public string StatusMessage { get; set; }
        [DataMember] public byte[] XmlBase64Bytes { get; set; }
        [DataMember] public string XmlDocumentKey { get; set; }
        [DataMember] public string XmlFileName { get; set; }
    }
}
