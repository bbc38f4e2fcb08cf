/*
 * Builds a debit note in the UBL 2.1 structure against an earlier invoice. It serializes the note
 * to XML, signs the saved file with a certificate and packs it into a zip with any attached files.
 * Callers fill the public properties, add taxes, concepts and attachments through the add methods,
 * attach the referenced invoice with asociarFactura, then call GenerarZip, which calls GenerarXML,
 * which calls GenerarNota. GenerarNota hashes the properties and the tax list into the CUDE, fills
 * the DebitNoteType tree, renders a QR image into ImgCUDE and returns the serialized text. On any
 * failure it logs and returns an empty string instead. GenerarXML cleans that text, saves it under
 * a FactInvoice folder with a name built from the issuer NIT, the current year and the
 * consecutive, signs it, and keeps the signed bytes in XmlEnviado.
 */
using CymeZa.Dian_UBL.debitnoteV2;
using CymeZa.Funciones;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using ContratoComponentes;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using System.Xml.Linq;

namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Holds the data for one debit note. The private lists start empty in the constructor and grow
    /// through agregarImpuesto, agregarConcepto and AgregarAnexoXML, so each instance is filled
    /// once and then generated.
    /// </summary>
    public class NotaDebito
    {
        #region _Propiedades
        /// <summary>
        /// Issuer NIT used only in the XML and zip file names, where it is passed with width 10 to
        /// Cadena.llenarCeroIzqDer.
        /// </summary>
        public string NitFacturadorE { set; get; }
        public string TipDocFacturadorE { set; get; }
        /// <summary>
        /// Document type code written into the third note, passed to Resolucion.Exportar and passed
        /// to XML.Serializar when the note is serialized.
        /// </summary>
        public string TipDoc { set; get; }
        /// <summary>
        /// NumInterno, IdCia and IdAge appear only in the dash-joined third note.
        /// </summary>
        public string NumInterno { set; get; }
        public string Consecutivo { set; get; }
        public string IdCia { set; get; }
        public string IdAge { set; get; }
        /// <summary>
        /// Drives the CUDE timestamp, IssueDate, IssueTime and the date given to
        /// Resolucion.Exportar. The "K" format specifier writes the UTC offset for a Local value,
        /// "Z" for a Utc value and nothing for an Unspecified one, so the DateTimeKind of this
        /// value changes the hash.
        /// </summary>
        public DateTime FechaCargue { set; get; }
        /// <summary>
        /// Used only as the date of the exchange-rate block, which exists only when IdCurrency is
        /// not "COP".
        /// </summary>
        public DateTime Fecha { set; get; }
        /// <summary>
        /// Written as the payment due date.
        /// </summary>
        public DateTime FechaVence { set; get; }
        /// <summary>
        /// Receives the lowercase CUDE hash near the end of a successful GenerarNota.
        /// </summary>
        public string UUID { set; get; }
        public string NameArchivo { set; get; }
        public Tercero Proveedor { set; get; }
        public Tercero Cliente { set; get; }
        public string VrTotalImpuestos { set; get; }
        public string VrSubTotal { set; get; }
        /// <summary>
        /// VrCargos and VrDescuentos are parsed with Cadena.ConvertToDecimal to decide whether an
        /// AllowanceCharge block is built. They are written unchanged as the charge and allowance
        /// totals.
        /// </summary>
        public string VrCargos { set; get; }
        /// <summary>
        /// Multiplier value written on the charge entry of the AllowanceCharge block.
        /// </summary>
        public string TarifaCargoGlobal { set; get; }
        public string VrDescuentos { set; get; }
        /// <summary>
        /// Multiplier value written on the discount entry of the AllowanceCharge block.
        /// </summary>
        public string TarifaDctoGlobal { set; get; }
        public string VrNeto { set; get; }
        /// <summary>
        /// VrIVA and VrIOtrosImp go into the QR text and the third note as given. They are not
        /// recomputed from the tax list.
        /// </summary>
        public string VrIVA { set; get; }
        public string VrIOtrosImp { set; get; }

        /// <summary>
        /// Written as the exchange-rate CalculationRate through Cadena.convertirDecimalAString,
        /// only for a currency other than "COP".
        /// </summary>
        public decimal TasaRealUS { set; get; }
        /// <summary>
        /// Password handed to the signer together with the certificate file found under the base
        /// directory.
        /// </summary>
        public string CertificadoClave { set; get; }
        public string CertificadoURL { set; get; }
        /// <summary>
        /// Base64 text of the signed XML bytes, set at the end of GenerarXML.
        /// </summary>
        public string XmlEnviado { set; get; }
        /// <summary>
        /// Chooses "2" when true and "1" when false for ProfileExecutionID, the CUDE schemeID and
        /// the last character of the CUDE input. It also picks which of the two QR lookup base
        /// addresses is given to Resolucion.Exportar.
        /// </summary>
        public bool Simulacion { set; get; }

        /// <summary>
        /// These four amounts are preformatted strings placed in the XML verbatim.
        /// _LineExtensionAmount and _PayableAmount are also part of the CUDE input, so their exact
        /// text, such as "100.00" against "100", changes the hash.
        /// </summary>
        public string _LineExtensionAmount { set; get; }
        public string _PayableAmount { set; get; }
        public string _TaxInclusiveAmount { set; get; }
        public string _TaxExclusiveAmount { set; get; }
        /// <summary>
        /// Base64 JPEG of the QR code, filled by GenerarNota and read through getCUDE.
        /// </summary>
        private String ImgCUDE { set; get; }
        /// <summary>
        /// Supplies the software name hashed into the CUDE, the first UBL extension through
        /// Exportar, and the Prefijo stripped from the consecutive in the file names.
        /// </summary>
        private Resolucion Resolucion { set; get; }
        /// <summary>
        /// At most five entries, enforced by agregarImpuesto. Each entry becomes one TaxTotal, and
        /// the first "01", "04" and "03" entries feed the CUDE.
        /// </summary>
        private List<Impuesto> Impuestos { set; get; }
        /// <summary>
        /// Each concept becomes one DiscrepancyResponse, and the single note line takes its
        /// description from the first one. GenerarNota needs at least one concept, because with
        /// none reading the first name fails and the method returns an empty string.
        /// </summary>
        private List<Concepto> Conceptos { set; get; }
        /// <summary>
        /// File paths added after the main XML when the zip is built.
        /// </summary>
        private List<String> OtrosDocumentos { set; get; }
        /// <summary>
        /// Each value maps in agregarConcepto to a fixed response code "1", "2" or "3" with a fixed
        /// name.
        /// </summary>
        public enum TipoConcepto { Intereses, GastosXCobrar, CambioValor };

        /// <summary>
        /// Referenced invoice. It starts as an empty ReferenciaFactura until asociarFactura
        /// replaces it, and supplies the prefix, number, CUFE, date and type used by the reference
        /// blocks.
        /// </summary>
        private ReferenciaFactura FacturaND { set; get; }
        public string IdCountry { set; get; }
        /// <summary>
        /// Written as the currencyID of every amount. Any value other than "COP" also adds the
        /// exchange-rate block.
        /// </summary>
        public string IdCurrency { set; get; }

        /// <summary>
        /// Becomes the second note only when it is not blank. Otherwise that slot in the note array
        /// is null.
        /// </summary>
        public string Observaciones { set; get; }
        public string OrigenAdd { set; get; }
        /// <summary>
        /// File name of the saved XML, set by GenerarXML.
        /// </summary>
        public string nombreXml { set; get; }
        #endregion

        //Constructor de la clase nota débito
        public NotaDebito(Resolucion agRes)
        {
            // The resolution must be given here because it is read during generation and when file
            // names are built. The lists are created empty so the add methods work right away.
            Resolucion = agRes;
            Impuestos = new List<Impuesto>();
            Conceptos = new List<Concepto>();
            FacturaND = new ReferenciaFactura();
            OtrosDocumentos = new List<string>();
            // Default country and currency. Callers may overwrite them before generating.
            IdCountry = "CO";
            IdCurrency = "COP";
        }

        //Método para generar la nota débito como texto
        public string GenerarNota()
        {
            // Stays empty when any step throws, which is what the caller then receives.
            string txtNotaDebito = "";
            // The root object that every following step fills.
            DebitNoteType ndV21 = new DebitNoteType();
            // Every exception inside is caught, logged through LogWeb and not rethrown.
            try
            {
                // The CUDE input joins its parts with no separators, and the order matters:
                // consecutive, load time, line amount, the "01", "04" and "03" tax entries (each
                // as code followed by value), payable amount, both NITs, software name and
                // environment flag. Only the first entry of each code is used. A missing "01",
                // "04" or "03" adds its code with "0.00", such as "030.00". For example,
                // an "03" entry with value "15.00" adds "0315.00". Any change to these values or
                // their formats changes the hash.
                var TextoSHA384 = Consecutivo.Trim() + (FechaCargue.ToString("yyyy-MM-ddHH:mm:ssK")) + _LineExtensionAmount + (Impuestos.Where(i => i.IdImpuesto.Equals("01")).Select(i => i.IdImpuesto + i.VrImpuesto).FirstOrDefault() ?? "010.00") + (Impuestos.Where(i => i.IdImpuesto.Equals("04")).Select(i => i.IdImpuesto + i.VrImpuesto).FirstOrDefault() ?? "040.00") + (!Impuestos.Any(i => i.IdImpuesto.Equals("03")) ? "030.00" : Impuestos.Where(i => i.IdImpuesto.Equals("03")).Select(i => i.IdImpuesto + i.VrImpuesto).FirstOrDefault()) + _PayableAmount + Proveedor.Nit + Cliente.Nit + Resolucion.NombreSoftware + (Simulacion ? "2" : "1");
                // The hash comes from Cifrado.toSHA384 and is lowercased. The schemeID repeats the
                // same "2" or "1" that ends the hashed text, so the two always agree.
                ndV21.UUID = new UUIDType { schemeName = "CUDE-SHA384", schemeID = Simulacion ? "2" : "1", Value = Cifrado.toSHA384(TextoSHA384).ToLower() };
                //Extensiones
                XmlDocument extensions2 = new XmlDocument();
                // The placeholder element "<u></u>" becomes the content of the second UBL
                // extension. GenerarXML strips "<u></u>" and "<u xmlns=\"\"></u>" from the
                // serialized text, so that extension is saved empty.
                extensions2.LoadXml("<u></u>");
                ndV21.UBLExtensions = new List<UBLExtensionType>() {
                        new UBLExtensionType()
                        {
                            // Exportar receives the trimmed consecutive, the customer NIT, the
                            // load date, the payable amount, the CUDE and a QR lookup address.
                            // That address is one of two base addresses chosen by Simulacion,
                            // followed by the CUDE, so the UUID must already be set at this point.
                            ExtensionContent = Resolucion.Exportar(Consecutivo.Trim(), Cliente.Nit, FechaCargue.ToString("yyyy-MM-dd"), _PayableAmount, ndV21.UUID.Value, (Simulacion ? "https://catalogo-vpfe-hab.dian.gov.co/document/searchqr?documentkey=":"https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=") + ndV21.UUID.Value, DianStandares.getTipoIDFiscal(Proveedor.TipDoc), Proveedor.DVNit, TipDoc)
                        },
                        new UBLExtensionType(){
                            ExtensionContent = extensions2.DocumentElement
                        }
                    }.ToArray();
                //Sección encabezado de la representación gráfica
                ndV21.UBLVersionID = new UBLVersionIDType { Value = "UBL 2.1" };
                // This value comes from the referenced invoice's type and modality. The
                // AdditionalDocumentReference block copies it before it is replaced with "30"
                // after the line is attached.
                ndV21.CustomizationID = new CustomizationIDType { Value = DianStandares.getTipoFactura(FacturaND.TipDocFac, FacturaND.ModalidadFac) };
                ndV21.ProfileID = new ProfileIDType { Value = "DIAN 2.1: Nota Débito de Factura Electrónica de Venta" };
                // Same "2" or "1" value as the CUDE schemeID.
                ndV21.ProfileExecutionID = new ProfileExecutionIDType { Value = Simulacion ? "2" : "1" };
                ndV21.ID = new IDType { Value = Consecutivo };
                // Rebuilds the load date from its year, month and day so the time of day is
                // dropped, leaving midnight of that date.
                ndV21.IssueDate = new IssueDateType { Value = Convert.ToDateTime(Convert.ToDateTime(FechaCargue.Year + "-" + FechaCargue.Month + "-" + FechaCargue.Day).ToString("yyyy-MM-dd")) };
                // Uses the same "HH:mm:ssK" form as the CUDE input, so time and offset match the
                // hashed text.
                ndV21.IssueTime = new IssueTimeType { Value = FechaCargue.ToString("HH:mm:ssK") };
                // The first note carries the full CUDE input text. The second is Observaciones or
                // null. The third joins the internal document data with dashes, with the
                // customer's first and second name separated by a space.
                ndV21.Note = new NoteType[] {
                        new NoteType { Value = TextoSHA384},
                        string.IsNullOrWhiteSpace(Observaciones) ? null : new NoteType { Value = Observaciones},
                        new NoteType { Value = TipDoc+"-"+NumInterno+"-"+IdCia+"-"+IdAge+"-"+Cliente.PrimerNombre+" "+Cliente.SegundoNombre+"-"+Cliente.Apellidos+"-"+OrigenAdd+"-"+VrIVA+"-"+VrIOtrosImp}
                    };
                // The agency and list attributes are fixed. Only the currency code varies.
                ndV21.DocumentCurrencyCode = new DocumentCurrencyCodeType { Value = IdCurrency, listAgencyID = "6", listAgencyName = "United Nations Economic Commission for Europe", listID = "ISO 4217 Alpha" };
                // Matches the single DebitNoteLine attached further down.
                ndV21.LineCountNumeric = new LineCountNumericType { Value = "1" };
                //Conceptos, bloque requerido para el caso de la nota débito
                ndV21.DiscrepancyResponse = Conceptos.Select(r => new ResponseType
                {
                    ReferenceID = new ReferenceIDType { Value = ((FacturaND.Prefijo != null) && (FacturaND.Prefijo != "0")) ? FacturaND.Prefijo.Trim() + FacturaND.ConsecutivoDIAN : FacturaND.ConsecutivoDIAN },
                    ResponseCode = new ResponseCodeType { Value = r.id },
                    Description = new[] { new DescriptionType { Value = r.name } }
                }).ToArray();
                //BillingReference
                ndV21.BillingReference = new BillingReferenceType[]{
                        new BillingReferenceType{
                            // The invoice ID joins the trimmed Prefijo and ConsecutivoDIAN unless
                            // Prefijo is null or "0", the same rule used for each
                            // DiscrepancyResponse and for AdditionalDocumentReference. Only this
                            // copy also trims the joined result. Example: Prefijo " AB " with
                            // ConsecutivoDIAN "100" gives "AB100", and Prefijo "0" gives "100".
                            // IssueDate comes from FacturaND.getFecha().
                            InvoiceDocumentReference = new DocumentReferenceType{
                                ID = new IDType { Value =((FacturaND.Prefijo != null) && (FacturaND.Prefijo != "0")) ? (FacturaND.Prefijo.Trim() + FacturaND.ConsecutivoDIAN).Trim() : FacturaND.ConsecutivoDIAN.Trim()},
                                UUID = new UUIDType { Value = FacturaND.CUFE, schemeName = "CUFE-SHA384" },
                                IssueDate = new IssueDateType { Value = (FacturaND.getFecha()) }
                            }
                        }
                    };
                //AdditionalDocumentReference
                ndV21.AdditionalDocumentReference = new DocumentReferenceType[]{
                        new DocumentReferenceType{
                            // DocumentTypeCode reads CustomizationID at this moment, so it keeps
                            // the invoice-derived value and not the "30" assigned later.
                            ID = new IDType { Value = ((FacturaND.Prefijo != null) && (FacturaND.Prefijo != "0")) ? FacturaND.Prefijo.Trim() + FacturaND.ConsecutivoDIAN : FacturaND.ConsecutivoDIAN},
                            UUID = new UUIDType { Value = FacturaND.CUFE, schemeName = "CUFE-SHA384" },
                            DocumentTypeCode = new DocumentTypeCodeType{ Value = ndV21.CustomizationID.Value}
                        }
                    };
                //Encabezado supplier
                ndV21.AccountingSupplierParty = new SupplierPartyType
                {
                    AdditionalAccountID = new AdditionalAccountIDType[]{
                            new AdditionalAccountIDType {Value = Proveedor.TipPersonaJ }
                        },
                    Party = new PartyType
                    {
                        //Nombre de Supplier 
                        PartyName = new PartyNameType[] {
                                new PartyNameType { Name = new NameType1 { Value = Proveedor.RazonSocial } }
                            },
                        //Sitio comercial de la empresa
                        PhysicalLocation = new LocationType1
                        {
                            Address = new AddressType
                            {
                                ID = new IDType { Value=Proveedor.IdLocalidad.Length>5?Proveedor.IdLocalidad.Substring(0,5):Proveedor.IdLocalidad },
                                PostalZone = new PostalZoneType { Value=Proveedor.PostalZone.Length>6?Proveedor.PostalZone.Substring(0,6):Proveedor.PostalZone },
                                CountrySubentity = new CountrySubentityType { Value = Proveedor.Departamento },
                                CountrySubentityCode = new CountrySubentityCodeType { Value = Proveedor.IdDepartamento },
                                CityName = new CityNameType { Value = Proveedor.Localidad },
                                AddressLine = new AddressLineType[]{
                                        new AddressLineType { Line = new LineType{ Value = Proveedor.Direccion }}
                                    },
                                Country = new CountryType
                                {
                                    IdentificationCode = new IdentificationCodeType { Value = Proveedor.CodPaisISO },
                                    Name = new NameType1 { Value = Proveedor.Pais, languageID = "es" }
                                }
                            }
                        },
                        //Identificación fiscal de la empresa y régimen fiscal
                        PartyTaxScheme = new PartyTaxSchemeType[]{
                                new PartyTaxSchemeType{
                                    // When blank, the supplier TaxLevelCode falls back to
                                    // "R-99-PN" and its listName to "49". As in PhysicalLocation,
                                    // the address ID is cut to its first five characters and
                                    // PostalZone to six. For example, "1234567" becomes "12345" as
                                    // an ID and "123456" as a postal zone. Both values must be
                                    // non-null for the Length checks.
                                    RegistrationName = new RegistrationNameType { Value = Proveedor.RazonSocial},
                                    CompanyID = new CompanyIDType { schemeAgencyID = "195", schemeAgencyName = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)", schemeID = Proveedor.DVNit, schemeName = DianStandares.getTipoIDFiscal(Proveedor.TipDoc), Value = Proveedor.Nit },
                                    TaxLevelCode = new TaxLevelCodeType { Value = string.IsNullOrWhiteSpace(Proveedor.TaxLevelCode)?"R-99-PN": Proveedor.TaxLevelCode, listName = !string.IsNullOrWhiteSpace(Proveedor.TaxLevelCodeLName)?Proveedor.TaxLevelCodeLName:"49" },
                                    RegistrationAddress = new AddressType
                                    {
                                        ID = new IDType { Value = Proveedor.IdLocalidad.Length>5?Proveedor.IdLocalidad.Substring(0,5):Proveedor.IdLocalidad},
                                        CityName = new CityNameType { Value = Proveedor.Localidad},
                                        PostalZone = new PostalZoneType { Value = Proveedor.PostalZone.Length>6?Proveedor.PostalZone.Substring(0,6):Proveedor.PostalZone},
                                        CountrySubentity = new CountrySubentityType { Value = Proveedor.Departamento},
                                        CountrySubentityCode = new CountrySubentityCodeType { Value = Proveedor.IdDepartamento},
                                        AddressLine = new AddressLineType[]{
                                                new AddressLineType { Line = new LineType { Value = Proveedor.Direccion}}
                                            },
                                        Country = new CountryType
                                        {
                                            IdentificationCode = new IdentificationCodeType { Value = Proveedor.CodPaisISO},
                                            Name = new NameType1 { Value = Proveedor.Pais, languageID = "es"}
                                        }
                                    },
                                    TaxScheme = new TaxSchemeType { ID = new IDType { Value = "01" }, Name = new NameType1 { Value = "IVA" } }
                                }
                            },
                        //Razón social
                        PartyLegalEntity = new PartyLegalEntityType[]{
                                new PartyLegalEntityType{
                                    // Repeats the same CompanyID data as the tax scheme block,
                                    // built from the supplier NIT, check digit and fiscal ID type.
                                    RegistrationName = new RegistrationNameType { Value = Proveedor.RazonSocial },
                                    CompanyID = new CompanyIDType { schemeAgencyID ="195", schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)", schemeID = Proveedor.DVNit, schemeName = DianStandares.getTipoIDFiscal(Proveedor.TipDoc), Value = Proveedor.Nit },
                                }
                            },
                        //Método de contacto
                        Contact = new ContactType
                        {
                            Name = new NameType1 { Value = Proveedor.RazonSocial },
                            Telephone = new TelephoneType { Value = Proveedor.Telefono },
                            Telefax = new TelefaxType { Value = Proveedor.Telefono },
                            ElectronicMail = new ElectronicMailType { Value = Proveedor.Email },
                            Note = new NoteType[] { new NoteType { Value = "Datos de Supplier" } }
                        }
                    }
                };
                //Encabezado customer final
                ndV21.AccountingCustomerParty = new CustomerPartyType
                {
                    AdditionalAccountID = new AdditionalAccountIDType[]{
                            new AdditionalAccountIDType{ Value = Cliente.Nit.Equals("222222222222")?"2":Cliente.TipPersonaJ }
                        },
                    Party = new PartyType
                    {
                        PartyIdentification = new PartyIdentificationType[]{
                                new PartyIdentificationType{
                                    // Unlike the other CompanyID blocks, this identification has
                                    // no schemeName. Above it, AdditionalAccountID is forced to
                                    // "2" when the customer NIT equals the fixed twelve-digit
                                    // value checked throughout this block; otherwise it is the
                                    // customer's TipPersonaJ.
                                    ID = new IDType{
                                        schemeAgencyID = "195",
                                        schemeAgencyName = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                        schemeID = Cliente.DVNit,
                                        Value = Cliente.Nit
                                    }
                                }
                            },
                        PartyName = new PartyNameType[]{
                                    new PartyNameType { Name = new NameType1 {Value = Cliente.RazonSocial} }
                                },
                        PhysicalLocation = Cliente.Nit.Equals("222222222222")?null:new LocationType1
                        {
                            Address = new AddressType
                            {
                                ID = new IDType { Value = Cliente.IdLocalidad.Length>5?Cliente.IdLocalidad.Substring(0,5):Cliente.IdLocalidad },
                                PostalZone = new PostalZoneType { Value = Cliente.PostalZone.Length>6?Cliente.PostalZone.Substring(0,6):Cliente.PostalZone },
                                CityName = new CityNameType { Value = Cliente.Localidad },
                                CountrySubentity = new CountrySubentityType { Value = Cliente.Departamento },
                                CountrySubentityCode = new CountrySubentityCodeType { Value = Cliente.IdDepartamento },
                                AddressLine = new AddressLineType[]{
                                        new AddressLineType{ Line = new LineType{ Value = Cliente.Direccion } }
                                    },
                                Country = new CountryType
                                {
                                    IdentificationCode = new IdentificationCodeType { Value = Cliente.CodPaisISO },
                                    Name = new NameType1 { Value = Cliente.Pais, languageID = "es" }
                                }
                            }
                        },
                        PartyTaxScheme = new PartyTaxSchemeType[]{
                                new PartyTaxSchemeType
                                {
                                    // For the fixed NIT, the registration name becomes "consumidor
                                    // final" and schemeName "13". TaxLevelCode becomes "R-99-PN"
                                    // with list "49", RegistrationAddress and PhysicalLocation are
                                    // null, and TaxScheme is "ZZ"/"No aplica". Other customers use
                                    // their own data, with the same defaults when the tax level
                                    // values are blank.
                                    RegistrationName = new RegistrationNameType{ Value = Cliente.Nit.Equals("222222222222")?"consumidor final":Cliente.RazonSocial },
                                    CompanyID = new CompanyIDType { schemeAgencyID = "195", schemeAgencyName = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)", schemeID = Cliente.DVNit, schemeName = Cliente.Nit.Equals("222222222222")?"13":DianStandares.getTipoIDFiscal(Cliente.TipDoc), Value = Cliente.Nit },
                                    TaxLevelCode = new TaxLevelCodeType { Value = !string.IsNullOrWhiteSpace(Cliente.TaxLevelCode) && !Cliente.Nit.Equals("222222222222")?Cliente.TaxLevelCode:"R-99-PN", listName = !string.IsNullOrWhiteSpace(Cliente.TaxLevelCodeLName) && !Cliente.Nit.Equals("222222222222")?Cliente.TaxLevelCodeLName:"49" },
                                    RegistrationAddress = Cliente.Nit.Equals("222222222222")?null:new AddressType
                                    {
                                        ID = new IDType{ Value = Cliente.IdLocalidad.Length>5?Cliente.IdLocalidad.Substring(0,5):Cliente.IdLocalidad },
                                        PostalZone = new PostalZoneType{ Value = Cliente.PostalZone.Length>6?Cliente.PostalZone.Substring(0,6):Cliente.PostalZone },
                                        CityName = new CityNameType{ Value = Cliente.Localidad },
                                        CountrySubentity = new CountrySubentityType{ Value = Cliente.Departamento },
                                        CountrySubentityCode = new CountrySubentityCodeType{ Value = Cliente.IdDepartamento },
                                        AddressLine = new AddressLineType[]{
                                                new AddressLineType{ Line = new LineType{ Value = Cliente.Direccion } },
                                            },
                                        Country = new CountryType
                                        {
                                            IdentificationCode = new IdentificationCodeType{ Value = Cliente.CodPaisISO },
                                            Name = new NameType1 { Value = Cliente.Pais, languageID = "es" }
                                        }
                                    },
                                    TaxScheme = new TaxSchemeType { ID = new IDType { Value = Cliente.Nit.Equals("222222222222")?"ZZ":"01" }, Name = new NameType1 { Value = Cliente.Nit.Equals("222222222222")?"No aplica":"IVA" } }
                                }
                            },

                        PartyLegalEntity = new PartyLegalEntityType[]{
                                new PartyLegalEntityType
                                {
                                    // Unlike the tax scheme block, the legal entity always uses
                                    // the real RazonSocial and fiscal ID type, even for the fixed
                                    // NIT. The contact below joins the names with spaces and the
                                    // phone numbers as "Telefono-Celular".
                                    RegistrationName = new RegistrationNameType{ Value = Cliente.RazonSocial },
                                    CompanyID = new CompanyIDType { schemeAgencyID = "195", schemeAgencyName = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)", schemeID = Cliente.DVNit, schemeName = DianStandares.getTipoIDFiscal(Cliente.TipDoc), Value = Cliente.Nit },
                                }
                            },

                        Contact = new ContactType
                        {
                            Name = new NameType1 { Value = Cliente.PrimerNombre+" "+Cliente.SegundoNombre+" "+Cliente.Apellidos},
                            Telephone = new TelephoneType { Value = Cliente.Telefono+"-"+Cliente.Celular},
                            Telefax = new TelefaxType { Value = Cliente.Telefono+"-"+Cliente.Celular },
                            ElectronicMail = new ElectronicMailType { Value = Cliente.Email }
                        }
                    }
                };
                //Representante fiscal, en caso de que no se registre el representante fiscal se debe indicar el mismo del adquiriente o no incluir el tag
                ndV21.TaxRepresentativeParty = new PartyType
                {
                    PartyIdentification = new PartyIdentificationType[]{
                            new PartyIdentificationType
                            {
                                // Copies the customer's identification, including its check digit
                                // and fiscal ID type.
                                ID = new IDType
                                {
                                    schemeAgencyID = "195",
                                    schemeAgencyName = "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                    schemeID = Cliente.DVNit,
                                    schemeName = DianStandares.getTipoIDFiscal(Cliente.TipDoc),
                                    Value = Cliente.Nit
                                }
                            }
                        }
                };
                //Medio de pago
                ndV21.PaymentMeans = new PaymentMeansType[]{
                        new PaymentMeansType{
                            // Fixed payment means values. Only the due date comes from the note's
                            // data.
                            ID = new IDType { Value ="2"},
                            PaymentMeansCode = new PaymentMeansCodeType { Value ="ZZZ"},
                            PaymentDueDate = new PaymentDueDateType { Value = FechaVence },
                            PaymentID = new PaymentIDType[]{ new PaymentIDType { Value ="2"} }
                        }
                    };
                // The block is built only when the discount or charge parses above zero. Otherwise
                // it is null.
                ndV21.AllowanceCharge = CymeZa.Funciones.Cadena.ConvertToDecimal(VrDescuentos) > 0 || CymeZa.Funciones.Cadena.ConvertToDecimal(VrCargos) > 0 ? getDctoOrCargo(VrDescuentos, TarifaDctoGlobal, VrCargos, TarifaCargoGlobal, IdCurrency, _LineExtensionAmount) : null;
                // The exchange-rate block is added only for a foreign currency, with both base
                // rates "1.00".
                if (IdCurrency != "COP")
                {
                    // Inside this branch TargetCurrencyCode always resolves to "COP". The rate
                    // text comes from TasaRealUS and the date from Fecha.
                    ndV21.PaymentExchangeRate = new ExchangeRateType()
                    {
                        SourceCurrencyCode = new SourceCurrencyCodeType { Value = IdCurrency },
                        SourceCurrencyBaseRate = new SourceCurrencyBaseRateType { Value = "1.00" },
                        TargetCurrencyCode = new TargetCurrencyCodeType { Value = IdCurrency != "COP" ? "COP" : IdCurrency },
                        TargetCurrencyBaseRate = new TargetCurrencyBaseRateType { Value = "1.00" },
                        CalculationRate = new CalculationRateType { Value = Cadena.convertirDecimalAString(TasaRealUS) },
                        Date = new DateType1 { Value = Fecha }
                    };
                }
                // One TaxTotal per tax entry, not grouped. The single line reuses the same call.
                ndV21.TaxTotal = getTaxTotalND(Impuestos);
                // All totals are the preformatted strings as given, and none is recomputed here.
                ndV21.RequestedMonetaryTotal = new MonetaryTotalType
                {
                    LineExtensionAmount = new LineExtensionAmountType { currencyID = IdCurrency, Value = _LineExtensionAmount },
                    TaxExclusiveAmount = new TaxExclusiveAmountType { currencyID = IdCurrency, Value = _TaxExclusiveAmount },
                    TaxInclusiveAmount = new TaxInclusiveAmountType { currencyID = IdCurrency, Value = _TaxInclusiveAmount },
                    PayableAmount = new PayableAmountType { currencyID = IdCurrency, Value = _PayableAmount },
                    AllowanceTotalAmount = new AllowanceTotalAmountType { currencyID = IdCurrency, Value = VrDescuentos },
                    ChargeTotalAmount = new ChargeTotalAmountType { currencyID = IdCurrency, Value = VrCargos }
                };
                //Línea para agregar el detalle de la factura, como unidades, precios, tarifas y dctos por línea.
                DebitNoteLineType linea = new DebitNoteLineType
                {
                    ID = new IDType { Value = "1" },
                    DebitedQuantity = new DebitedQuantityType { Value = "1.00", unitCode = "94" },
                    LineExtensionAmount = new LineExtensionAmountType { currencyID = IdCurrency, Value = _LineExtensionAmount },
                    TaxTotal = getTaxTotalND(Impuestos),
                    Item = new ItemType
                    {
                        Description = new[] { new DescriptionType { Value = Conceptos.FirstOrDefault().name } }
                    },
                    Price = new PriceType
                    {
                        PriceAmount = new PriceAmountType { Value = _LineExtensionAmount, currencyID = IdCurrency },
                        BaseQuantity = new BaseQuantityType { Value = "1.00", unitCode = "94" }
                    }
                };

                // The single line has quantity "1.00" with unit "94", and its price equals the
                // line extension amount. After it is attached, CustomizationID is overwritten with
                // "30", so the serialized root carries "30" while AdditionalDocumentReference
                // keeps the earlier value. Then UUID receives the CUDE.
                ndV21.DebitNoteLine = new[] { linea };
                //Asignación de CustomizationID para el TXT
                ndV21.CustomizationID.Value = "30";
                //Asignación del CUDE
                UUID = ndV21.UUID.Value;
                //Generación de QR code
                QrEncoder qrEncoder = new QrEncoder(ErrorCorrectionLevel.L);
                // Error-correction level L is set on the encoder above.
                QrCode qrCode;
                // The QR payload is a fixed sequence of "label: value" lines joined with
                // Environment.NewLine. The CUDE line comes last without a trailing newline.
                StringBuilder sbInfoQR = new StringBuilder();
                sbInfoQR.Append("NumFac: " + ndV21.ID.Value + Environment.NewLine);
                // Uses the date-only IssueDate, so the time appears only in the following Hora
                // line.
                sbInfoQR.Append("FecFac: " + ndV21.IssueDate.Value.ToString("yyyy-MM-dd") + Environment.NewLine);
                sbInfoQR.Append("Hora: " + ndV21.IssueTime.Value + Environment.NewLine);
                sbInfoQR.Append("NitFac: " + Proveedor.Nit + Environment.NewLine);
                sbInfoQR.Append("DocAdq: " + Cliente.Nit + Environment.NewLine);
                // ValFac is the line extension amount and ValTolFac the payable amount, both read
                // back from the built totals.
                sbInfoQR.Append("ValFac: " + ndV21.RequestedMonetaryTotal.LineExtensionAmount.Value + Environment.NewLine);
                // The IVA and other-tax values come from the properties, not from the tax list.
                sbInfoQR.Append("ValIva: " + VrIVA + Environment.NewLine);
                sbInfoQR.Append("ValOtroIm: " + VrIOtrosImp + Environment.NewLine);
                sbInfoQR.Append("ValTolFac: " + ndV21.RequestedMonetaryTotal.PayableAmount.Value + Environment.NewLine);
                sbInfoQR.Append("CUDE: " + ndV21.UUID.Value);
                qrEncoder.TryEncode(sbInfoQR.ToString(), out qrCode);
                // Renders modules of size 5 with a two-module quiet zone and writes a JPEG into
                // memory.
                var renderer = new DrawingBrushRenderer(new FixedModuleSize(5, QuietZoneModules.Two));
                var stream = new MemoryStream();
                renderer.WriteToStream(qrCode.Matrix, ImageFormatEnum.JPEG, stream);
                // The image is kept only as base64 in ImgCUDE.
                ImgCUDE = Convert.ToBase64String(stream.ToArray());
                // Serialization goes through XML.Serializar with the document type. GenerarXML
                // later rewrites the declaration and removes the placeholder element.
                txtNotaDebito = XML.Serializar<DebitNoteType>(ndV21, TipDoc, true).OuterXml;
            }
            catch (Exception e)
            {
                // The exception is logged and dropped, so the caller sees an empty string. UUID
                // and ImgCUDE keep whatever they held before the failing step.
                LogWeb.escribirError(e);
                LogWeb.write();
            }
            return txtNotaDebito;
        }

        /// <summary>
        /// Generates the note, saves it, signs it in place and returns the full path of the signed
        /// file.
        /// </summary>
        public string GenerarXML(string agDirectory = null)
        {
            // With no directory given, the main directory is used. "FactInvoice" is appended with
            // no separator, so the base directory must end with one.
            string rta = string.IsNullOrEmpty(agDirectory) ? ContratoComponentes.Funciones.getMainDirectory() : agDirectory;
            rta += @"FactInvoice";
            try
            {
                // Swaps every "utf-16" occurrence in the text for "utf-8" and removes both forms
                // of the placeholder element. An empty result from GenerarNota makes the parse
                // below throw.
                string cadenaXML = GenerarNota().Replace("utf-16","utf-8").Replace("<u></u>", "").Replace("<u xmlns=\"\"></u>", "");
                XDocument doc = XDocument.Parse(cadenaXML);
                // Replaces the declaration with version 1.0, UTF-8 and standalone "no".
                doc.Declaration = new XDeclaration("1.0", "UTF-8", "no");
                if (!Directory.Exists(rta))
                    Directory.CreateDirectory(rta);
                // The name is "nd" plus the issuer NIT at width 10, then "000", then the last two
                // digits of the current year taken from the clock rather than FechaCargue, then
                // the consecutive at width 15. Before padding, every occurrence of a non-blank
                // Prefijo is removed from the consecutive. Example: Prefijo "ND" and Consecutivo
                // "ND45" pass "45" on for padding.
                nombreXml = "nd" + Cadena.llenarCeroIzqDer(NitFacturadorE, 10) + "000" + DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) + Cadena.llenarCeroIzqDer(this.Resolucion.Prefijo != null && !string.IsNullOrWhiteSpace(this.Resolucion.Prefijo) ? Consecutivo.Replace(this.Resolucion.Prefijo, "") : Consecutivo, 15) + ".xml";
                // Joins the folder and file name with a backslash.
                rta = rta + "\\" + nombreXml;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                // OmitDuplicateNamespaces drops namespace declarations repeated on child elements.
                doc.Save(rta, SaveOptions.OmitDuplicateNamespaces);
                // Keeps the file name without ".xml", matching nombreXml.
                NameArchivo = Path.GetFileNameWithoutExtension(rta);
                //Firma del XML
                CalvidorFirmaDianV1.FirmaElectronica datosFirma = new CalvidorFirmaDianV1.FirmaElectronica
                {
                    RolFirmante = CalvidorFirmaDianV1.RolFirmante.No_Aplica,
                    RutaCertificado = (string.IsNullOrEmpty(agDirectory) ? ContratoComponentes.Funciones.getMainDirectory() : agDirectory) + "Library\\Certificado.p12",
                    ClaveCertificado = CertificadoClave
                };
                // The certificate path is the same base directory plus "Library\Certificado.p12".
                // The signed bytes overwrite the saved file, and XmlEnviado holds them in base64.
                var resultado = datosFirma.FirmarNotaDebito(new FileInfo(rta), DateTime.Now);
                XmlEnviado = Convert.ToBase64String(resultado);
                File.WriteAllBytes(rta, resultado);
            }
            catch (Exception e)
            {
                // Unlike GenerarNota, failures here are logged through Log and rethrown to the
                // caller.
                Log.escribirError(e);
                Log.write();
                throw;
            }
            return rta;
        }

        /// <summary>
        /// Stores the path as given, for the zip built later.
        /// </summary>
        public void AgregarAnexoXML(String agRutaArchivoXML)
        {
            this.OtrosDocumentos.Add(agRutaArchivoXML);
        }

        /// <summary>
        /// Builds the zip path as agDirectory, or an empty string, followed by the same base name
        /// as the XML with ".zip". It does not add the FactInvoice folder or fall back to the main
        /// directory, so with no directory the path is just the file name.
        /// </summary>
        public String GenerarZip(string agDirectory = null)
        {
            List<String> files = new List<string>();
            // The main XML goes first in the zip list. A failed generation throws before the zip.
            files.Add(GenerarXML(agDirectory));
            // Attachments follow the signed XML in the order they were added.
            files.AddRange(this.OtrosDocumentos);
            String rutaZip = (agDirectory ?? "") + "nd" + Cadena.llenarCeroIzqDer(NitFacturadorE, 10) + "000" + DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) + Cadena.llenarCeroIzqDer(this.Resolucion.Prefijo != null && !string.IsNullOrWhiteSpace(this.Resolucion.Prefijo) ? Consecutivo.Replace(this.Resolucion.Prefijo, "") : Consecutivo, 15) + ".zip";
            // ZipFileClsNET.GetZIPDIAN receives the file list and the target path.
            ZipFileClsNET.GetZIPDIAN(files, rutaZip);
            return rutaZip;
        }


        public string getConsecutivo()
        {
            return this.Consecutivo;
        }

        /// <summary>
        /// Accepts up to five entries. IVA maps to "01", ImpoConsumo to "04", ReteICA to "03" and
        /// ReteFuente to "06". Any other type leaves the code empty, which no CUDE lookup matches.
        /// A sixth call adds nothing and reports a warning through Auditoria instead.
        /// </summary>
        public void agregarImpuesto(Factura.TipoImpuesto agTipoImpuesto, string agPorcentaje, string agVrImpuesto, string agBaseImpto)
        {
            if (Impuestos.Count < 5)
            {
                String abrImpto = "";
                switch (agTipoImpuesto)
                {
                    case Factura.TipoImpuesto.IVA:
                        abrImpto = "01";
                        break;
                    case Factura.TipoImpuesto.ImpoConsumo:
                        abrImpto = "04";
                        break;
                    case Factura.TipoImpuesto.ReteICA:
                        abrImpto = "03";
                        break;
                    case Factura.TipoImpuesto.ReteFuente:
                        abrImpto = "06";
                        break;
                }
                // Values are stored exactly as given. VrImpuesto is hashed as text, so an IVA
                // value of "15.00" contributes "0115.00" to the CUDE input. "06" entries appear in
                // TaxTotal but never in the hash.
                Impuestos.Add(new Impuesto
                {
                    VrImpuesto = agVrImpuesto,
                    VrPorcentaje = agPorcentaje,
                    BaseImpuesto = agBaseImpto,
                    IdImpuesto = abrImpto
                });
            }
            else
            {
                EInvoice.Auditoria.ReportarError(System.Reflection.MethodBase.GetCurrentMethod().Name, "Se agoto la cantidad máxima permitida de impuestos (3)", new System.Exception("Se agotó la cantidad máxima permitida de impuestos (3)"), DateTime.Now, Tipo.factura, Nivel.advertencia);
            }
        }

        /// <summary>
        /// Duplicates are allowed, and each adds another DiscrepancyResponse. Only the first
        /// concept names the note line.
        /// </summary>
        public void agregarConcepto(TipoConcepto agConcepto)
        {
            switch (agConcepto)
            {
                case TipoConcepto.Intereses:
                    this.Conceptos.Add(new Concepto { id = "1", name = "intereses" });
                    break;
                case TipoConcepto.GastosXCobrar:
                    this.Conceptos.Add(new Concepto { id = "2", name = "gastos_por_cobrar" });
                    break;
                case TipoConcepto.CambioValor:
                    this.Conceptos.Add(new Concepto { id = "3", name = "cambio_del_valor" });
                    break;
            }
        }

        /// <summary>
        /// Replaces the empty reference set in the constructor. The invoice must be attached before
        /// GenerarNota for the reference blocks to carry data.
        /// </summary>
        public void asociarFactura(ReferenciaFactura agFactura)
        {
            this.FacturaND = agFactura;
        }

        /// <summary>
        /// Returns the list itself, so any change made through it shows up in the next generation
        /// and in the five-entry count.
        /// </summary>
        public List<Impuesto> getIpmtosNota()
        {
            return this.Impuestos;
        }

        /// <summary>
        /// Maps each tax entry to its own TaxTotal with one subtotal, writing VrImpuesto as both
        /// the total and the subtotal amount. Entries are not grouped or summed, and an empty list
        /// gives an empty array.
        /// </summary>
        private TaxTotalType[] getTaxTotalND(List<Impuesto> impto)
        {
            List<TaxTotalType> lista = new List<TaxTotalType>();
            impto.ForEach(i =>
            {
                lista.Add(new TaxTotalType
                {
                    TaxAmount = new TaxAmountType { currencyID = IdCurrency, Value = i.VrImpuesto },
                    TaxSubtotal = new TaxSubtotalType[]{
                            new TaxSubtotalType{
                                // The taxable base and percent are copied as given. The scheme
                                // name comes from DianStandares.getNameImpuesto for the code.
                                TaxableAmount = new TaxableAmountType{ currencyID = IdCurrency, Value = i.BaseImpuesto },
                                TaxAmount = new TaxAmountType{ currencyID = IdCurrency, Value = i.VrImpuesto },
                                TaxCategory = new TaxCategoryType{
                                    Percent = new PercentType1{ Value = i.VrPorcentaje },
                                    TaxScheme = new TaxSchemeType{
                                        ID = new IDType{ Value = i.IdImpuesto },
                                        Name = new NameType1{ Value = DianStandares.getNameImpuesto(i.IdImpuesto) }
                                    }
                                }
                            }
                        }
                });
            });
            return lista.ToArray();
        }

        /// <summary>
        /// Groups the taxes by code and emits one TaxTotal per group. A group with a code other
        /// than "23" to "26" sums its VrImpuesto values through Cadena.ConvertToDecimal and rounds
        /// the sum with Cadena.RedondeoDianFin. Example: two "01" entries of "10.00" and "5.00"
        /// give a group total of 15.00 after rounding, plus two subtotals with their own amounts.
        /// </summary>
        private TaxTotalType[] getTaxtTotalILine(Producto p, List<Impuesto> im, string IdFact)
        {
            List<TaxTotalType> rtaTaxTotal = new List<TaxTotalType>();
            im.GroupBy(r => r.IdImpuesto).ToList().ForEach(item =>
            {
                // Groups hold a single code, so this test is true unless the code is one of "23",
                // "24", "25" or "26".
                if (item.Any(s => s.IdImpuesto != "23" && s.IdImpuesto != "24" && s.IdImpuesto != "25" && s.IdImpuesto != "26"))
                {
                    rtaTaxTotal.Add(new TaxTotalType
                    {
                        TaxAmount = new TaxAmountType { currencyID = IdCurrency, Value = Cadena.RedondeoDianFin(item.Sum(i => Cadena.ConvertToDecimal(i.VrImpuesto))) },
                        TaxSubtotal = item.Select(i => new TaxSubtotalType
                        {
                            TaxableAmount = new TaxableAmountType { currencyID = IdCurrency, Value = i.BaseImpuesto },
                            TaxAmount = new TaxAmountType { currencyID = IdCurrency, Value = i.VrImpuesto },
                            TaxCategory = new TaxCategoryType
                            {
                                Percent = new PercentType1 { Value = i.VrPorcentaje },
                                TaxScheme = new TaxSchemeType
                                {
                                    ID = new IDType { Value = i.IdImpuesto },
                                    Name = new NameType1 { Value = DianStandares.getNameImpuesto(i.IdImpuesto) }
                                }
                            }
                        }).ToArray()
                    });
                }
                else if (IdFact.Equals("01") && item.Any(imp => imp.IdImpuesto == "23" || imp.IdImpuesto == "24" || imp.IdImpuesto == "25" || imp.IdImpuesto == "26"))
                {
                    // A group with one of those four codes is added only when IdFact is "01", and
                    // is skipped otherwise. Its subtotals have a "0.00" base and percent, and
                    // PerUnitAmount takes VrPorcentaje. Each subtotal's TaxAmount is the whole
                    // group sum. BaseUnitMeasure is "0.00" only when the entry's value text is
                    // exactly "0.00", else "1.00". The unit code is "94" for "UND" in any case,
                    // else the product unit in upper case.
                    rtaTaxTotal.Add(new TaxTotalType
                    {
                        TaxAmount = new TaxAmountType { currencyID = IdCurrency, Value = Cadena.RedondeoDianFin(item.Sum(i => Cadena.ConvertToDecimal(i.VrImpuesto))) },
                        TaxSubtotal = item.Select(i => new TaxSubtotalType
                        {
                            TaxableAmount = new TaxableAmountType { Value = "0.00", currencyID = IdCurrency },
                            TaxAmount = new TaxAmountType { currencyID = IdCurrency, Value = Cadena.RedondeoDianFin(item.Sum(ib => Cadena.ConvertToDecimal(ib.VrImpuesto))) },
                            BaseUnitMeasure = new BaseUnitMeasureType { Value = i.VrImpuesto.Equals("0.00") ? "0.00" : "1.00", unitCode = p.UnidadPdcto.ToUpper().Equals("UND") ? "94" : p.UnidadPdcto.ToUpper() },
                            PerUnitAmount = new PerUnitAmountType { Value = i.VrPorcentaje, currencyID = IdCurrency },
                            TaxCategory = new TaxCategoryType
                            {
                                Percent = new PercentType1 { Value = "0.00" },
                                TaxScheme = new TaxSchemeType
                                {
                                    ID = new IDType { Value = i.IdImpuesto },
                                    Name = new NameType1 { Value = DianStandares.getNameImpuesto(i.IdImpuesto) }
                                }
                            }
                        }).ToArray()
                    });
                }
            });
            return rtaTaxTotal.ToArray();
        }

        /// <summary>
        /// Discount comes before charge. The discount always takes ID "1", and the charge takes "2"
        /// when a discount is present, else "1". Both use the given subtotal as base amount;
        /// GenerarNota passes _LineExtensionAmount.
        /// </summary>
        private AllowanceChargeType[] getDctoOrCargo(string agVrDescuentos, string agTarifaDctoGlobal, string agVrCargos, string agTarifaCargoGlobal, string agIdCurrency, string agVrSubTotal)
        {
            List<AllowanceChargeType> rta = new List<AllowanceChargeType>();
            if (Cadena.ConvertToDecimal(agVrDescuentos) > 0)
            {
                rta.Add(new AllowanceChargeType
                {
                    ID = new IDType {Value="1"}, //1 = otro descuento, 2 = cargo global
                    ChargeIndicator = new ChargeIndicatorType { Value = false },
                    AllowanceChargeReasonCode = new AllowanceChargeReasonCodeType{ Value = "11"}, //11 = Otro descuento, 15 = Otro cargo 
                    AllowanceChargeReason = new AllowanceChargeReasonType[] {new AllowanceChargeReasonType { Value="Otro Descuento" } },
                    MultiplierFactorNumeric = new MultiplierFactorNumericType { Value = agTarifaDctoGlobal },
                    Amount = new AmountType2 { Value = agVrDescuentos, currencyID = agIdCurrency },
                    BaseAmount = new BaseAmountType { Value = agVrSubTotal, currencyID = agIdCurrency }
                });
            }
            if (Cadena.ConvertToDecimal(agVrCargos) > 0)
            {
                // Unlike the discount, the charge entry carries no reason code or reason text.
                rta.Add(new AllowanceChargeType
                {
                    ID = new IDType { Value = Cadena.ConvertToDecimal(agVrDescuentos) > 0 ? "2" : "1" },
                    ChargeIndicator = new ChargeIndicatorType { Value = true },
                    MultiplierFactorNumeric = new MultiplierFactorNumericType { Value = agTarifaCargoGlobal },
                    Amount = new AmountType2 { Value = agVrCargos, currencyID = agIdCurrency },
                    BaseAmount = new BaseAmountType { Value = agVrSubTotal, currencyID = agIdCurrency }
                });
            }
            // An empty array results only when neither value parses above zero, and GenerarNota
            // calls this method only when one of them does.
            return rta.ToArray();
        }

        /// <summary>
        /// Returns the base64 QR image from ImgCUDE, not the CUDE hash, which is kept in UUID.
        /// </summary>
        public String getCUDE()
        {
            return this.ImgCUDE;
        }
    }
}
