// UBL 2.1 AttachedDocument leaf (cbc) elements, one class per element over the shared bases of TiposBase.cs.
using System.Xml.Serialization;

namespace CymeZa.Dian_UBL.AttachedDocumentV2
{
    /// <summary>
    /// These classes declare no members, so all their content comes from their base type. Each one
    /// gives a parent property its own type in the cbc namespace. The written element name comes
    /// from the parent property, so the class name does not appear in the output.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class UBLVersionIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class CustomizationIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ProfileIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ProfileExecutionIDType : IdentifierType { }
    /// <summary>
    /// IDType is used by the root, by TaxScheme and by DocumentReference, and in each place it is
    /// written as an ID element.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class IDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class IssueDateType : DateType { }
    /// <summary>
    /// IssueTime derives from the text base rather than from DateType, unlike IssueDate.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class IssueTimeType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class DocumentTypeType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ParentDocumentIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class RegistrationNameType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class CompanyIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class TaxLevelCodeType : CodeType { }
    /// <summary>
    /// NameType1 is the type of TaxScheme's Name property only. The element is still written as
    /// Name.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class NameType1 : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class MimeCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class EncodingCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class DescriptionType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class LineIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class UUIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ValidatorIDType : IdentifierType { }
    /// <summary>
    /// The result code shares the CodeType base with the tax level, MIME and encoding codes.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class ValidationResultCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ValidationDateType : DateType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ValidationTimeType : TextType { }
}
