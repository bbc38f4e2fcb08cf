/*
 * Supplies the shared XML shape of every UBL leaf element: each class serializes one value as
 * element text through XmlText, plus optional attributes. UblNs holds the namespace URIs that the
 * models pass to their XmlType and XmlElement attributes. The credit-note and debit-note leaf
 * classes derive from these bases without adding members, so a change here changes what every leaf
 * writes and reads.
 */
using System;
using System.Xml.Serialization;

namespace CymeZa.Dian_UBL
{
    /// <summary>
    /// Tipos base de los elementos hoja UBL (cbc): un valor y sus atributos. Cada modelo
    /// (invoiceV2_1, creditnoteV2, ...) deriva de ellos una clase por elemento.
    /// </summary>
    public static class UblNs
    {
        /// <summary>
        /// Leaf properties in the models are placed in this namespace. On reading, XmlSerializer
        /// treats an element in any other namespace as unknown and leaves the property null.
        /// </summary>
        public const string Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
        public const string Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        public const string Ext = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2";
        public const string Udt = "urn:un:unece:uncefact:data:specification:UnqualifiedDataTypesSchemaModule:2";
    }

    [XmlType(Namespace = UblNs.Udt)]
    public class IdentifierType
    {
        /// <summary>
        /// Property names become the attribute names verbatim and carry no namespace. A null value
        /// writes no attribute.
        /// </summary>
        [XmlAttribute] public string schemeID { get; set; }
        [XmlAttribute] public string schemeName { get; set; }
        [XmlAttribute] public string schemeAgencyID { get; set; }
        [XmlAttribute] public string schemeAgencyName { get; set; }
        [XmlAttribute] public string schemeVersionID { get; set; }
        [XmlAttribute] public string schemeURI { get; set; }
        [XmlText] public string Value { get; set; }
    }

    [XmlType(Namespace = UblNs.Udt)]
    public class CodeType
    {
        [XmlAttribute] public string listID { get; set; }
        [XmlAttribute] public string listAgencyID { get; set; }
        [XmlAttribute] public string listAgencyName { get; set; }
        [XmlAttribute] public string listName { get; set; }
        [XmlAttribute] public string listSchemeURI { get; set; }
        [XmlAttribute] public string name { get; set; }
        [XmlText] public string Value { get; set; }
    }

    [XmlType(Namespace = UblNs.Udt)]
    public class TextType
    {
        [XmlAttribute] public string languageID { get; set; }
        [XmlText] public string Value { get; set; }
    }

    [XmlType(Namespace = UblNs.Udt)]
    public class NumericType
    {
        [XmlText] public string Value { get; set; }
    }

    [XmlType(Namespace = UblNs.Udt)]
    public class AmountType
    {
        [XmlAttribute] public string currencyID { get; set; }
        /// <summary>
        /// Kept as a string, so the text goes out as stored: 1500.5m formatted under a
        /// comma-decimal culture is written as 1500,5.
        /// </summary>
        [XmlText] public string Value { get; set; }
    }

    [XmlType(Namespace = UblNs.Udt)]
    public class QuantityType
    {
        [XmlAttribute] public string unitCode { get; set; }
        [XmlText] public string Value { get; set; }
    }

    [XmlType(Namespace = UblNs.Udt)]
    public class DateType
    {
        /// <summary>
        /// DataType date writes only the day as yyyy-MM-dd and drops any time of day. Because the
        /// value is non-nullable, an unset value writes the DateTime.MinValue day instead of being
        /// omitted.
        /// </summary>
        [XmlText(DataType = "date")] public DateTime Value { get; set; }
    }

    [XmlType(Namespace = UblNs.Udt)]
    public class IndicatorType
    {
        /// <summary>
        /// Non-nullable bool, so an instance whose Value is never set writes false.
        /// </summary>
        [XmlText] public bool Value { get; set; }
    }
}
