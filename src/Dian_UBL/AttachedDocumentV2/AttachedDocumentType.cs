// UBL 2.1 AttachedDocument (XmlSerializer model): the root and the aggregates the callers build, in schema order.
using System.Xml;
using System.Xml.Serialization;

namespace CymeZa.Dian_UBL.AttachedDocumentV2
{
    /// <summary>
    /// XmlSerializer writes child elements in property declaration order, so the order of the
    /// properties below is the order of the children under the AttachedDocument root, and moving a
    /// property moves its element. Any property left null is left out of the output.
    /// </summary>
    [XmlRoot("AttachedDocument", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:AttachedDocument-2")]
    public class AttachedDocumentType
    {
        /// <summary>
        /// This is a wrapped list. A null array writes no UBLExtensions element, while an empty
        /// array writes an empty UBLExtensions wrapper. Each item becomes one UBLExtension child,
        /// and both names are in the extension namespace.
        /// </summary>
        [XmlArray("UBLExtensions", Namespace = UblNs.Ext)]
        [XmlArrayItem("UBLExtension", Namespace = UblNs.Ext)]
        public UBLExtensionType[] UBLExtensions { get; set; }
        /// <summary>
        /// Leaf values go in the cbc namespace and aggregates in the cac namespace. The element
        /// name comes from the property name, not from the type name.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public UBLVersionIDType UBLVersionID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public CustomizationIDType CustomizationID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public ProfileIDType ProfileID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public ProfileExecutionIDType ProfileExecutionID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public IDType ID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public IssueDateType IssueDate { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public IssueTimeType IssueTime { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public DocumentTypeType DocumentType { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public ParentDocumentIDType ParentDocumentID { get; set; }
        /// <summary>
        /// SenderParty and ReceiverParty share PartyType, so both are written with the same
        /// PartyTaxScheme shape.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public PartyType SenderParty { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public PartyType ReceiverParty { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public AttachmentType Attachment { get; set; }
        /// <summary>
        /// This is a flat list: each array item is written as its own ParentDocumentLineReference
        /// element directly under the root, with no wrapper. A null array writes nothing.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public LineReferenceType[] ParentDocumentLineReference { get; set; }
    }

    [XmlType(Namespace = UblNs.Ext)]
    public class UBLExtensionType
    {
        /// <summary>
        /// Holds a raw DOM element, so the extension content can be any XML without a typed model
        /// in this file.
        /// </summary>
        [XmlElement(Namespace = UblNs.Ext)] public XmlElement ExtensionContent { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PartyType
    {
        /// <summary>
        /// Flat list: each item is a PartyTaxScheme element placed directly inside the party, so a
        /// party may carry several.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public PartyTaxSchemeType[] PartyTaxScheme { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PartyTaxSchemeType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public RegistrationNameType RegistrationName { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public CompanyIDType CompanyID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public TaxLevelCodeType TaxLevelCode { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public TaxSchemeType TaxScheme { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class TaxSchemeType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public IDType ID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public NameType1 Name { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class AttachmentType
    {
        /// <summary>
        /// AttachmentType is also used inside DocumentReference, so the same ExternalReference
        /// structure can appear both under the root and under each line reference.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public ExternalReferenceType ExternalReference { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class ExternalReferenceType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public MimeCodeType MimeCode { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public EncodingCodeType EncodingCode { get; set; }
        /// <summary>
        /// Each array item becomes a separate Description element in order, with no wrapper.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public DescriptionType[] Description { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class LineReferenceType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public LineIDType LineID { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public DocumentReferenceType DocumentReference { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class DocumentReferenceType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public IDType ID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public UUIDType UUID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public IssueDateType IssueDate { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public DocumentTypeType DocumentType { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public AttachmentType Attachment { get; set; }
        /// <summary>
        /// ResultOfVerification is declared after Attachment, so it is written after it inside each
        /// DocumentReference.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public ResultOfVerificationType ResultOfVerification { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class ResultOfVerificationType
    {
        /// <summary>
        /// ValidationDate and ValidationTime have separate leaf types, so the date and the time are
        /// written as two sibling elements.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public ValidatorIDType ValidatorID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public ValidationResultCodeType ValidationResultCode { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public ValidationDateType ValidationDate { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public ValidationTimeType ValidationTime { get; set; }
    }
}
