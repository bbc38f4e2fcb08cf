// Elementos hoja (cbc) del modelo UBL 2.1 CreditNote.
using System.Xml.Serialization;

namespace CymeZa.Dian_UBL.creditnoteV2
{
    /// <summary>
    /// Every class in this file is empty and only moves a base shape into the cbc type namespace,
    /// so attributes and text come from the base. Since each is the declared type of its property,
    /// XmlSerializer writes no xsi:type for it.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class IDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class UUIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class CompanyIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class UBLVersionIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class CustomizationIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ProfileIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ProfileExecutionIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class AdditionalAccountIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class PaymentIDType : IdentifierType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ReferenceIDType : IdentifierType { }
    /// <summary>
    /// Code elements take the listID, listAgencyID, listAgencyName, listName, listSchemeURI and
    /// name attributes from CodeType, each written only when set.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class CreditNoteTypeCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class DocumentCurrencyCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class DocumentTypeCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class IdentificationCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class CountrySubentityCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class TaxLevelCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class PaymentMeansCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class SourceCurrencyCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class TargetCurrencyCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class AllowanceChargeReasonCodeType : CodeType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ResponseCodeType : CodeType { }
    /// <summary>
    /// Text elements add only the optional languageID attribute.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class NoteType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class NameType1 : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class RegistrationNameType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class CityNameType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class PostalZoneType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class CountrySubentityType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class LineType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class TelephoneType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class TelefaxType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ElectronicMailType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class DescriptionType : TextType { }
    [XmlType(Namespace = UblNs.Cbc)] public class AllowanceChargeReasonType : TextType { }
    /// <summary>
    /// Date elements serialize as the day alone, as DateType sets up.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class IssueDateType : DateType { }
    [XmlType(Namespace = UblNs.Cbc)] public class PaymentDueDateType : DateType { }
    [XmlType(Namespace = UblNs.Cbc)] public class DateType1 : DateType { }
    /// <summary>
    /// The only bool-valued leaf; its text is true or false.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class ChargeIndicatorType : IndicatorType { }
    /// <summary>
    /// Takes NumericType's plain string, so a time goes out exactly as the caller formats it, with
    /// no parsing or validation.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class IssueTimeType : NumericType { }
    [XmlType(Namespace = UblNs.Cbc)] public class LineCountNumericType : NumericType { }
    [XmlType(Namespace = UblNs.Cbc)] public class MultiplierFactorNumericType : NumericType { }
    /// <summary>
    /// These numeric leaves carry no attributes at all, only text stored as given.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class PercentType1 : NumericType { }
    [XmlType(Namespace = UblNs.Cbc)] public class CalculationRateType : NumericType { }
    [XmlType(Namespace = UblNs.Cbc)] public class SourceCurrencyBaseRateType : NumericType { }
    [XmlType(Namespace = UblNs.Cbc)] public class TargetCurrencyBaseRateType : NumericType { }
    /// <summary>
    /// Quantity leaves write unitCode as an attribute beside the quantity text.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class CreditedQuantityType : QuantityType { }
    [XmlType(Namespace = UblNs.Cbc)] public class BaseQuantityType : QuantityType { }
    [XmlType(Namespace = UblNs.Cbc)] public class BaseUnitMeasureType : QuantityType { }
    /// <summary>
    /// Every amount leaf has its own currencyID, so a note with a dozen amounts needs the currency
    /// set on each instance. A null currencyID writes no attribute.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class LineExtensionAmountType : AmountType { }
    [XmlType(Namespace = UblNs.Cbc)] public class TaxExclusiveAmountType : AmountType { }
    [XmlType(Namespace = UblNs.Cbc)] public class TaxInclusiveAmountType : AmountType { }
    [XmlType(Namespace = UblNs.Cbc)] public class AllowanceTotalAmountType : AmountType { }
    [XmlType(Namespace = UblNs.Cbc)] public class ChargeTotalAmountType : AmountType { }
    [XmlType(Namespace = UblNs.Cbc)] public class PayableAmountType : AmountType { }
    [XmlType(Namespace = UblNs.Cbc)] public class PriceAmountType : AmountType { }
    /// <summary>
    /// AmountType2 is the type of AllowanceChargeType.Amount.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class AmountType2 : AmountType { }
    [XmlType(Namespace = UblNs.Cbc)] public class BaseAmountType : AmountType { }
    [XmlType(Namespace = UblNs.Cbc)] public class TaxAmountType : AmountType { }
    [XmlType(Namespace = UblNs.Cbc)] public class TaxableAmountType : AmountType { }
    [XmlType(Namespace = UblNs.Cbc)] public class PerUnitAmountType : AmountType { }
    /// <summary>
    /// RoundingAmountType is referenced only by the credit-note TaxTotalType.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)] public class RoundingAmountType : AmountType { }
}
