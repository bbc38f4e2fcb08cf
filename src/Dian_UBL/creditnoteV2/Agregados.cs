// Agregados (cac), extensión y raíz CreditNote del modelo UBL 2.1.
using System.Xml.Serialization;

namespace CymeZa.Dian_UBL.creditnoteV2
{
    /// <summary>
    /// XmlRoot names the document element CreditNote in the CreditNote-2 namespace, while every
    /// property sets its own cbc, cac or ext namespace so children are not written in the root's
    /// namespace. No Order values are set, so XmlSerializer writes the children in declaration
    /// order; moving a property moves its element in the output.
    /// </summary>
    [XmlType(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CreditNote-2")]
    [XmlRoot("CreditNote", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CreditNote-2")]
    public class CreditNoteType
    {
        /// <summary>
        /// XmlArray plus XmlArrayItem writes one UBLExtensions wrapper holding a UBLExtension
        /// element per array item. A null array writes nothing, while an empty array writes an
        /// empty wrapper.
        /// </summary>
        [XmlArray("UBLExtensions", Namespace = UblNs.Ext)][XmlArrayItem("UBLExtension", Namespace = UblNs.Ext)] public UBLExtensionType[] UBLExtensions { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public UBLVersionIDType UBLVersionID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public CustomizationIDType CustomizationID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public ProfileIDType ProfileID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public ProfileExecutionIDType ProfileExecutionID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public IDType ID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public UUIDType UUID { get; set; }
        /// <summary>
        /// Only the day is serialized here; the time of day travels separately in IssueTime as
        /// plain text.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public IssueDateType IssueDate { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public IssueTimeType IssueTime { get; set; }
        /// <summary>
        /// Present in the credit-note root only; the debit-note root has no type code element.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public CreditNoteTypeCodeType CreditNoteTypeCode { get; set; }
        /// <summary>
        /// Arrays marked with XmlElement become repeated sibling elements with no wrapper, so two
        /// notes write two Note elements. A null or empty array writes none.
        /// </summary>
        [XmlElement("Note", Namespace = UblNs.Cbc)] public NoteType[] Note { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public DocumentCurrencyCodeType DocumentCurrencyCode { get; set; }
        /// <summary>
        /// Nothing here counts CreditNoteLine, so this text is whatever the caller sets, e.g. "3"
        /// for a three-line note.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public LineCountNumericType LineCountNumeric { get; set; }
        /// <summary>
        /// Each ResponseType pairs a ReferenceID and a ResponseCode with zero or more Description
        /// elements.
        /// </summary>
        [XmlElement("DiscrepancyResponse", Namespace = UblNs.Cac)] public ResponseType[] DiscrepancyResponse { get; set; }
        /// <summary>
        /// Each BillingReference wraps a single InvoiceDocumentReference. The same
        /// DocumentReferenceType also backs the three reference arrays that follow, so a field
        /// added to it appears in all four places.
        /// </summary>
        [XmlElement("BillingReference", Namespace = UblNs.Cac)] public BillingReferenceType[] BillingReference { get; set; }
        [XmlElement("DespatchDocumentReference", Namespace = UblNs.Cac)] public DocumentReferenceType[] DespatchDocumentReference { get; set; }
        [XmlElement("ReceiptDocumentReference", Namespace = UblNs.Cac)] public DocumentReferenceType[] ReceiptDocumentReference { get; set; }
        [XmlElement("AdditionalDocumentReference", Namespace = UblNs.Cac)] public DocumentReferenceType[] AdditionalDocumentReference { get; set; }
        /// <summary>
        /// The supplier and customer wrappers have identical members but are separate classes, so
        /// either can be changed without touching the other.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public SupplierPartyType AccountingSupplierParty { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public CustomerPartyType AccountingCustomerParty { get; set; }
        /// <summary>
        /// Holds a PartyType directly, without the AdditionalAccountID wrapper used by the two
        /// accounting parties.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public PartyType TaxRepresentativeParty { get; set; }
        [XmlElement("PaymentMeans", Namespace = UblNs.Cac)] public PaymentMeansType[] PaymentMeans { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public ExchangeRateType PaymentExchangeRate { get; set; }
        /// <summary>
        /// Document-level allowances and charges; CreditNoteLineType reuses the same type for
        /// line-level ones.
        /// </summary>
        [XmlElement("AllowanceCharge", Namespace = UblNs.Cac)] public AllowanceChargeType[] AllowanceCharge { get; set; }
        /// <summary>
        /// No type in this model computes amounts. Every total, tax and line amount is text set by
        /// the caller, so whether they add up depends entirely on how the object graph is filled.
        /// </summary>
        [XmlElement("TaxTotal", Namespace = UblNs.Cac)] public TaxTotalType[] TaxTotal { get; set; }
        /// <summary>
        /// The element name comes from the property name, so this writes LegalMonetaryTotal; the
        /// debit-note model writes the same MonetaryTotalType shape under another name.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public MonetaryTotalType LegalMonetaryTotal { get; set; }
        /// <summary>
        /// Declared last, so every line element follows the monetary totals in the output.
        /// </summary>
        [XmlElement("CreditNoteLine", Namespace = UblNs.Cac)] public CreditNoteLineType[] CreditNoteLine { get; set; }
    }

    [XmlType(Namespace = UblNs.Ext)]
    public class UBLExtensionType
    {
        /// <summary>
        /// A raw DOM node, so any XML can be placed here without a model class for it; the
        /// serializer does not check its content.
        /// </summary>
        [XmlElement(Namespace = UblNs.Ext)] public System.Xml.XmlElement ExtensionContent { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class ResponseType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public ReferenceIDType ReferenceID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public ResponseCodeType ResponseCode { get; set; }
        [XmlElement("Description", Namespace = UblNs.Cbc)] public DescriptionType[] Description { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class BillingReferenceType
    {
        /// <summary>
        /// One reference per BillingReference element, so referencing several invoices takes
        /// several BillingReference items.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public DocumentReferenceType InvoiceDocumentReference { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class DocumentReferenceType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public IDType ID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public UUIDType UUID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public IssueDateType IssueDate { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public DocumentTypeCodeType DocumentTypeCode { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class SupplierPartyType
    {
        /// <summary>
        /// Repeated directly inside the party wrapper, ahead of Party as declared.
        /// </summary>
        [XmlElement("AdditionalAccountID", Namespace = UblNs.Cbc)] public AdditionalAccountIDType[] AdditionalAccountID { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public PartyType Party { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class CustomerPartyType
    {
        [XmlElement("AdditionalAccountID", Namespace = UblNs.Cbc)] public AdditionalAccountIDType[] AdditionalAccountID { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public PartyType Party { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PartyType
    {
        /// <summary>
        /// All members are optional: null references and null arrays are left out when serializing.
        /// </summary>
        [XmlElement("PartyIdentification", Namespace = UblNs.Cac)] public PartyIdentificationType[] PartyIdentification { get; set; }
        [XmlElement("PartyName", Namespace = UblNs.Cac)] public PartyNameType[] PartyName { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public LocationType1 PhysicalLocation { get; set; }
        [XmlElement("PartyTaxScheme", Namespace = UblNs.Cac)] public PartyTaxSchemeType[] PartyTaxScheme { get; set; }
        [XmlElement("PartyLegalEntity", Namespace = UblNs.Cac)] public PartyLegalEntityType[] PartyLegalEntity { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public ContactType Contact { get; set; }
        /// <summary>
        /// PowerOfAttorneyType holds another PartyType, so the type graph is recursive.
        /// XmlSerializer handles nested parties of any depth but throws InvalidOperationException
        /// if an object refers back to one of its ancestors.
        /// </summary>
        [XmlElement("PowerOfAttorney", Namespace = UblNs.Cac)] public PowerOfAttorneyType[] PowerOfAttorney { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PartyIdentificationType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public IDType ID { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PartyNameType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public NameType1 Name { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class LocationType1
    {
        /// <summary>
        /// LocationType1 adds only this wrapping Address, so the output nests PhysicalLocation,
        /// then Address, then the address fields.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public AddressType Address { get; set; }
    }

    /// <summary>
    /// Shared by PhysicalLocation and PartyTaxScheme.RegistrationAddress, so both addresses have
    /// exactly the same elements.
    /// </summary>
    [XmlType(Namespace = UblNs.Cac)]
    public class AddressType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public IDType ID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public CityNameType CityName { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public PostalZoneType PostalZone { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public CountrySubentityType CountrySubentity { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public CountrySubentityCodeType CountrySubentityCode { get; set; }
        /// <summary>
        /// Each AddressLine item writes one AddressLine element wrapping a single Line element with
        /// its text.
        /// </summary>
        [XmlElement("AddressLine", Namespace = UblNs.Cac)] public AddressLineType[] AddressLine { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public CountryType Country { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class AddressLineType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public LineType Line { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class CountryType
    {
        /// <summary>
        /// IdentificationCode gets the list attributes of CodeType, while Name reuses NameType1
        /// from TextType.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public IdentificationCodeType IdentificationCode { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public NameType1 Name { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PartyTaxSchemeType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public RegistrationNameType RegistrationName { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public CompanyIDType CompanyID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public TaxLevelCodeType TaxLevelCode { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public AddressType RegistrationAddress { get; set; }
        /// <summary>
        /// TaxSchemeType is shared with TaxCategoryType, so the same ID and Name pair describes
        /// both a party's tax registration and a tax subtotal's scheme.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public TaxSchemeType TaxScheme { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class TaxSchemeType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public IDType ID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public NameType1 Name { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PartyLegalEntityType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public RegistrationNameType RegistrationName { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public CompanyIDType CompanyID { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class ContactType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public NameType1 Name { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public TelephoneType Telephone { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public TelefaxType Telefax { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public ElectronicMailType ElectronicMail { get; set; }
        [XmlElement("Note", Namespace = UblNs.Cbc)] public NoteType[] Note { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PaymentMeansType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public IDType ID { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public PaymentMeansCodeType PaymentMeansCode { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public PaymentDueDateType PaymentDueDate { get; set; }
        /// <summary>
        /// PaymentID repeats as sibling elements after PaymentDueDate.
        /// </summary>
        [XmlElement("PaymentID", Namespace = UblNs.Cbc)] public PaymentIDType[] PaymentID { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class ExchangeRateType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public SourceCurrencyCodeType SourceCurrencyCode { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public SourceCurrencyBaseRateType SourceCurrencyBaseRate { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public TargetCurrencyCodeType TargetCurrencyCode { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public TargetCurrencyBaseRateType TargetCurrencyBaseRate { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public CalculationRateType CalculationRate { get; set; }
        /// <summary>
        /// DateType1 is a DateType, so this too writes only the day.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public DateType1 Date { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class AllowanceChargeType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public IDType ID { get; set; }
        /// <summary>
        /// ChargeIndicatorType wraps a non-nullable bool. Creating the element without setting
        /// Value writes false, while leaving ChargeIndicator null omits the element altogether.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public ChargeIndicatorType ChargeIndicator { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public AllowanceChargeReasonCodeType AllowanceChargeReasonCode { get; set; }
        [XmlElement("AllowanceChargeReason", Namespace = UblNs.Cbc)] public AllowanceChargeReasonType[] AllowanceChargeReason { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public MultiplierFactorNumericType MultiplierFactorNumeric { get; set; }
        /// <summary>
        /// Amount, BaseAmount and MultiplierFactorNumeric are independent strings. With a base of
        /// 1000.00 and a factor of 0.10, the caller must itself write 100.00 into Amount.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public AmountType2 Amount { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public BaseAmountType BaseAmount { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class TaxSubtotalType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TaxableAmountType TaxableAmount { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public TaxAmountType TaxAmount { get; set; }
        /// <summary>
        /// BaseUnitMeasure and PerUnitAmount sit between TaxAmount and TaxCategory. QuantityType
        /// gives the former a unitCode attribute, and AmountType gives the latter a currencyID.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public BaseUnitMeasureType BaseUnitMeasure { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public PerUnitAmountType PerUnitAmount { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public TaxCategoryType TaxCategory { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class TaxCategoryType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public PercentType1 Percent { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public TaxSchemeType TaxScheme { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class MonetaryTotalType
    {
        /// <summary>
        /// Each of the six amounts carries its own currencyID attribute; nothing copies
        /// DocumentCurrencyCode into them.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public LineExtensionAmountType LineExtensionAmount { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public TaxExclusiveAmountType TaxExclusiveAmount { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public TaxInclusiveAmountType TaxInclusiveAmount { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public AllowanceTotalAmountType AllowanceTotalAmount { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public ChargeTotalAmountType ChargeTotalAmount { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public PayableAmountType PayableAmount { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PriceType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public PriceAmountType PriceAmount { get; set; }
        /// <summary>
        /// BaseQuantity is a QuantityType, so it writes a unitCode attribute next to its text.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public BaseQuantityType BaseQuantity { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PowerOfAttorneyType
    {
        [XmlElement(Namespace = UblNs.Cac)] public PartyType AgentParty { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class TaxTotalType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TaxAmountType TaxAmount { get; set; }
        /// <summary>
        /// Only the credit-note TaxTotalType declares RoundingAmount; the debit-note one stops at
        /// TaxAmount and TaxSubtotal.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public RoundingAmountType RoundingAmount { get; set; }
        [XmlElement("TaxSubtotal", Namespace = UblNs.Cac)] public TaxSubtotalType[] TaxSubtotal { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class CreditNoteLineType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public IDType ID { get; set; }
        /// <summary>
        /// CreditedQuantity writes its unitCode as an attribute and the quantity itself as text.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public CreditedQuantityType CreditedQuantity { get; set; }
        [XmlElement(Namespace = UblNs.Cbc)] public LineExtensionAmountType LineExtensionAmount { get; set; }
        [XmlElement("TaxTotal", Namespace = UblNs.Cac)] public TaxTotalType[] TaxTotal { get; set; }
        /// <summary>
        /// Line-level allowances and charges are written after the line's TaxTotal and before Item,
        /// following declaration order.
        /// </summary>
        [XmlElement("AllowanceCharge", Namespace = UblNs.Cac)] public AllowanceChargeType[] AllowanceCharge { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public ItemType Item { get; set; }
        [XmlElement(Namespace = UblNs.Cac)] public PriceType Price { get; set; }
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class ItemType
    {
        [XmlElement("Description", Namespace = UblNs.Cbc)] public DescriptionType[] Description { get; set; }
        /// <summary>
        /// Another use of PartyType, so every party field, including nested PowerOfAttorney, is
        /// available per item too.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public PartyType InformationContentProviderParty { get; set; }
    }
}
