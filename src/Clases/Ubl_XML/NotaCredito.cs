/*
 * Builds a credit note as a DIAN UBL 2.1 CreditNoteType, computes its SHA-384 CUDE, serializes the
 * note, then writes, signs and zips the result. Callers fill the public properties, Proveedor and
 * Cliente, then add taxes, products and concepts through agregarImpuesto, agregarProducto and
 * agregarConcepto, and attach the credited invoice with asociarFactura. GenerarNota reads that
 * shared state to fill the document, stores the hash in UUID and a base64 PNG QR in ImgCUDE, and
 * returns the XML text, or "" after logging any error. GenerarXML calls GenerarNota, then saves
 * and signs the file, and GenerarZip calls GenerarXML and packs the signed file with any attached
 * paths. When TipDoc starts with N and EsNotaAutofactura is false, the note carries one summary
 * line built from note-level taxes instead of one line per product.
 */
using ContratoComponentes;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CymeZa.Dian_UBL.creditnoteV2;
using CymeZa.Funciones;
using CalvidorFirmaDianV1;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Holds all input for one credit note. The private lists start empty in the constructor and
    /// change only through the agregar methods and AgregarAnexoXML, and nothing here removes an
    /// entry.
    /// </summary>
    public class NotaCredito
    {
        /// <summary>
        /// Used only to build the XML and zip file names; the supplier NIT inside the document
        /// comes from Proveedor.Nit, so the two can differ.
        /// </summary>
        public string NitFacturadorE { set; get; }
        public string TipDocFacturadorE { set; get; }
        /// <summary>
        /// A leading "N" in any case, together with EsNotaAutofactura false, selects the single
        /// summary-line mode in four separate checks in GenerarNota. TipDoc is also passed to the
        /// serializer and placed in the third note. A null value makes ToUpper throw, which
        /// GenerarNota catches and turns into "".
        /// </summary>
        public string TipDoc { set; get; }
        public string NumInterno { set; get; }
        /// <summary>
        /// Becomes the document ID and the start of the hash input with every space removed, and is
        /// only trimmed before Resolucion.Exportar. The file names instead strip the resolution
        /// prefix and pad the rest to 15 characters.
        /// </summary>
        public string Consecutivo { set; get; }
        public string IdCia { set; get; }
        public string IdAge { set; get; }
        /// <summary>
        /// Supplies the hash timestamp, IssueDate, IssueTime and the date given to
        /// Resolucion.Exportar. The K specifier writes "" for an Unspecified kind, "Z" for Utc and
        /// the local offset for Local, so the DateTimeKind changes both the hash and IssueTime.
        /// </summary>
        public DateTime FechaCargue { set; get; }
        /// <summary>
        /// Only the exchange-rate Date reads this; every other date in the document comes from
        /// FechaCargue.
        /// </summary>
        public DateTime Fecha { set; get; }
        /// <summary>
        /// GenerarNota sets this to the lowercase hex CUDE after the whole document is built, so it
        /// keeps its previous value if generation fails earlier.
        /// </summary>
        public string UUID { set; get; }
        public string NameArchivo { set; get; }
        /// <summary>
        /// Must be set before GenerarNota. Its Nit, IdLocalidad, PostalZone and other fields are
        /// read without null checks, so a missing one ends generation in the catch block.
        /// </summary>
        public Tercero Proveedor { set; get; }
        public string NombreComercial { set; get; }
        /// <summary>
        /// Also required. The NIT "222222222222" switches several customer fields to fixed values,
        /// with "consumidor final" as the registration name in the tax scheme.
        /// </summary>
        public Tercero Cliente { set; get; }
        public string VrTotalImpuestos { set; get; }
        public string VrSubTotal { set; get; }
        public string VrCargos { set; get; }
        public string TarifaCargoGlobal { set; get; }
        public string VrDescuentos { set; get; }
        public string TarifaDctoGlobal { set; get; }
        public string VrNeto { set; get; }
        /// <summary>
        /// Passed to the signer in GenerarXML, together with either the supplied certificate path
        /// or the default one under the root directory.
        /// </summary>
        public string CertificadoClave { set; get; }
        public string CertificadoURL { set; get; }
        /// <summary>
        /// Base64 of the signed bytes, set in GenerarXML after signing; the same bytes are also
        /// written over the saved XML file.
        /// </summary>
        public string XmlEnviado { set; get; }
        private Resolucion Resolucion { set; get; }
        /// <summary>
        /// Gives "2" when true and "1" when false for the hash's last character, the UUID schemeID
        /// and ProfileExecutionID. It also picks the test or production search address passed to
        /// Resolucion.Exportar.
        /// </summary>
        public bool Simulacion { set; get; }
        private List<Impuesto> Impuestos { set; get; }
        private List<Concepto> Conceptos { set; get; }
        private List<Producto> Productos { set; get; }
        private List<string> OtrosDocumentos { set; get; }
        /// <summary>
        /// These four totals are copied into the document as text with no reformatting.
        /// _LineExtensionAmount and _PayableAmount also feed the hash and the QR text, so any
        /// change in their formatting changes the CUDE.
        /// </summary>
        public string _LineExtensionAmount { set; get; }
        public string _PayableAmount { set; get; }
        public string _TaxInclusiveAmount { set; get; }
        public string _TaxExclusiveAmount { set; get; }
        public string Observaciones { set; get; }
        /// <summary>
        /// Starts as an empty ReferenciaFactura from the constructor and is replaced by
        /// asociarFactura. Its prefix, consecutive, CUFE, date, type and modality drive the
        /// billing, discrepancy and additional references and the first CustomizationID value.
        /// </summary>
        private ReferenciaFactura FacturaNC { set; get; }
        public string IdCountry { set; get; }
        public string IdCurrency { set; get; }
        /// <summary>
        /// Written as CalculationRate only when IdCurrency is not "COP", converted to text through
        /// Cadena.convertirDecimalAString.
        /// </summary>
        public decimal TasaRealUS { get; set; }
        /// <summary>
        /// Base64 PNG of the QR code, returned by getCUDE; null until a GenerarNota run reaches the
        /// QR step.
        /// </summary>
        private string ImgCUDE { set; get; }
        public string OrigenAdd { set; get; }
        public DateTime FechaVence { set; get; }
        /// <summary>
        /// VrIVA and VrIOtrosImp go only into the third note and the QR text. The tax totals in the
        /// XML come from the Impuestos list or from the product taxes.
        /// </summary>
        public string VrIVA { get; set; }
        public string VrIOtrosImp { get; set; }
        /// <summary>
        /// Set by GenerarXML to the generated file name, including its .xml extension.
        /// </summary>
        public string nombreXml { get; set; }

        /// <summary>
        /// Emitted as a single ReceiptDocumentReference only when it holds non-whitespace text.
        /// </summary>
        public string receiptdocumentreference { get; set; }
        /// <summary>
        /// Each entry becomes one DespatchDocumentReference in list order; a null or empty list
        /// leaves the element unset.
        /// </summary>
        public List<string> despatchdocumentreference { get; set; }
        /// <summary>
        /// True turns off summary-line mode even when TipDoc starts with N, and it also suppresses
        /// the document-level AllowanceCharge.
        /// </summary>
        public bool EsNotaAutofactura { get; set; } = false;

        /// <summary>
        /// Stores the resolution that Exportar uses, that supplies the software name in the hash
        /// and the prefix stripped from file names. Country and currency default to Colombia and
        /// pesos; Proveedor, Cliente and the amounts are left for the caller.
        /// </summary>
        public NotaCredito(Resolucion agRes)
        {
            this.Resolucion = agRes;
            Impuestos = new List<Impuesto>();
            Conceptos = new List<Concepto>();
            FacturaNC = new ReferenciaFactura();
            OtrosDocumentos = new List<string>();

            IdCountry = "CO";
            IdCurrency = "COP";

            Productos = new List<Producto>();
        }

        /// <summary>
        /// Fills the CreditNoteType from the instance's state in a fixed order and returns its
        /// serialized text. The UUID must exist before Resolucion.Exportar reads it, and the first
        /// CustomizationID must exist before the references and tax totals copy it, since it is
        /// overwritten near the end. Any exception is logged and the method returns "", with UUID
        /// and ImgCUDE left as they were.
        /// </summary>
        public string GenerarNota()
        {
            var data = "";
            try
            {
                CreditNoteType notaC = new CreditNoteType();

                // The hash input is a plain concatenation, so the order of pieces and each piece's
                // exact text decide the hash. The pieces are the consecutive with its spaces
                // removed, then the load time with its offset, the line total, tax 01, tax 04 and
                // tax 03, the payable amount, both NITs, the software name and the environment
                // flag. A missing 01, 04 or 03 adds its code with "0.00", such as "030.00". For
                // example, consecutive "NC 15" contributes "NC15" and IVA 19000.00 contributes
                // "0119000.00". Only _PayableAmount is trimmed, so _LineExtensionAmount must arrive
                // without padding.
                var cadenaCUDE = Consecutivo.Trim().Replace(" ", "") +
                      FechaCargue.ToString("yyyy-MM-ddHH:mm:ssK") +
                      _LineExtensionAmount +
                      (Impuestos.Where(i => i.IdImpuesto.Equals("01")).Select(i => i.IdImpuesto + i.VrImpuesto).FirstOrDefault() ?? "010.00") +
                      (Impuestos.Where(i => i.IdImpuesto.Equals("04")).Select(i => i.IdImpuesto + i.VrImpuesto).FirstOrDefault() ?? "040.00") +
                      ((!Impuestos.Any(i => i.IdImpuesto.Equals("03")) ? "030.00" : (Impuestos.Where(i => i.IdImpuesto.Equals("03")).Select(i => i.IdImpuesto + i.VrImpuesto).FirstOrDefault()))) +
                      _PayableAmount.Trim() +
                      Proveedor.Nit.Trim() +
                      Cliente.Nit.Trim() + Resolucion.NombreSoftware.Trim() + (Simulacion ? "2" : "1");
                // The hash is the lowercase SHA-384 hex of cadenaCUDE. The environment flag in
                // schemeID must match both the last character of cadenaCUDE and
                // ProfileExecutionID; all three come from Simulacion.
                notaC.UUID = new UUIDType() { schemeName = "CUDE-SHA384", schemeID = (Simulacion ? "2" : "1"), Value = Cifrado.toSHA384(cadenaCUDE).ToLower() };

                // The first extension carries the resolution data that Resolucion.Exportar returns
                // for this note, including the hash and the search address built from it.
                List<UBLExtensionType> extList = new List<UBLExtensionType>();
                // Extension for Dian extensions with parse info
                extList.Add(new UBLExtensionType()
                {
                    ExtensionContent = Resolucion.Exportar(
                                         Consecutivo.Trim(),
                                         this.Cliente.Nit,
                                         FechaCargue.ToString("yyyy-MM-dd"),
                                         _PayableAmount,
                                         notaC.UUID.Value,
                                         (Simulacion ? "https://catalogo-vpfe-hab.dian.gov.co/document/searchqr?documentkey=" : "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=") + notaC.UUID.Value,
                                         DianStandares.getTipoIDFiscal(Proveedor.TipDoc),
                                         Proveedor.DVNit,
                                         TipDoc)
                });

                // A placeholder "<u></u>" element fills the second extension. GenerarXML later
                // strips that element's text, leaving the second extension's content empty in the
                // saved file.
                var dsXmlDoc = new XmlDocument();
                dsXmlDoc.LoadXml("<u></u>");

                extList.Add(new UBLExtensionType() { ExtensionContent = dsXmlDoc.DocumentElement });
                notaC.UBLExtensions = extList.ToArray();

                //UBL VERSION
                notaC.UBLVersionID = new UBLVersionIDType() { Value = "UBL 2.1" };
                // Derived from the credited invoice's type and modality, this value is copied into
                // AdditionalDocumentReference and passed to every tax-total call. Near the end of
                // the method it is replaced by "11" or "20", which changes only the serialized
                // CustomizationID.
                notaC.CustomizationID = new CustomizationIDType() { Value = DianStandares.getTipoFactura(FacturaNC.TipDocFac, FacturaNC.ModalidadFac) };

                //INFORMACION DE DOCUMENTO
                notaC.ProfileID = new ProfileIDType() { Value = "DIAN 2.1: Nota Crédito de Factura Electrónica de Venta" };
                notaC.ProfileExecutionID = new ProfileExecutionIDType() { Value = Simulacion ? "2" : "1" };
                notaC.ID = new IDType() { Value = Consecutivo.Trim().Replace(" ", "") };
                // Formats only the date part and parses it back, which gives midnight of the
                // FechaCargue day; the time of day is carried separately by IssueTime.
                notaC.IssueDate = new IssueDateType() { Value = Convert.ToDateTime(new DateTime(FechaCargue.Year, FechaCargue.Month, FechaCargue.Day).ToString("yyyy-MM-dd")) };
                // Uses the same "HH:mm:ssK" pattern as the time part of the hash input, so
                // IssueTime and the hashed time agree.
                notaC.IssueTime = new IssueTimeType() { Value = FechaCargue.ToString("HH:mm:ssK") };
                notaC.CreditNoteTypeCode = new CreditNoteTypeCodeType() { Value = "91" };
                // The first note repeats the full hash input, and the second is null when
                // Observaciones is blank. The third joins TipDoc, NumInterno, IdCia, IdAge, the
                // customer's names, OrigenAdd, VrIVA and VrIOtrosImp with dashes. First and middle
                // name are joined by a space, so a blank middle name leaves a trailing space.
                notaC.Note = new NoteType[]
                { new NoteType(){Value = cadenaCUDE },
                (string.IsNullOrWhiteSpace(Observaciones)? null : new NoteType(){ Value = Observaciones}),
                new NoteType(){Value = TipDoc + "-" + NumInterno + "-" + IdCia + "-" + IdAge + "-" + Cliente.PrimerNombre + " " + Cliente.SegundoNombre+ "-" + Cliente.Apellidos + "-" + OrigenAdd + "-" + VrIVA + "-"+ VrIOtrosImp } };

                // The currency comes from IdCurrency, "COP" unless the caller changes it, and the
                // same value is the currencyID of every amount below.
                notaC.DocumentCurrencyCode = new DocumentCurrencyCodeType() { Value = IdCurrency, listAgencyID = "6", listAgencyName = "United Nations Economic Commission for Europe", listID = "ISO 4217 Alpha" };
                if (!string.IsNullOrWhiteSpace(receiptdocumentreference))
                {
                    notaC.ReceiptDocumentReference = new DocumentReferenceType[1];
                    notaC.ReceiptDocumentReference[0] = new DocumentReferenceType() { ID = new IDType() { Value = receiptdocumentreference } };
                }

                if (despatchdocumentreference != null && despatchdocumentreference.Count > 0)
                {
                    var lstDespa = new List<DocumentReferenceType>();
                    despatchdocumentreference.ForEach(despacho => lstDespa.Add(new DocumentReferenceType() { ID = new IDType() { Value = despacho } }));
                    notaC.DespatchDocumentReference = lstDespa.ToArray();
                }
                // Counts one line in summary mode and Productos.Count otherwise, matching the
                // number of CreditNoteLine entries built later. Changing one branch condition
                // without the other makes the count disagree.
                notaC.LineCountNumeric = new LineCountNumericType() { Value = ( TipDoc.ToUpper().StartsWith("N") && EsNotaAutofactura.Equals(false) ? "1" : Productos.Count.ToString()) };
                // Builds one DiscrepancyResponse per added concept, in the order added, each
                // pointing to the same invoice number; with no concepts the array is empty. The
                // number is ConsecutivoDIAN alone when Prefijo is null or "0", otherwise the
                // trimmed prefix followed by it, so prefix "FE " with consecutive "1234" gives
                // "FE1234".
                notaC.DiscrepancyResponse = Conceptos.Select(r => new ResponseType()
                {
                    ReferenceID = new ReferenceIDType() { Value = FacturaNC.Prefijo == null || FacturaNC.Prefijo == "0" ? FacturaNC.ConsecutivoDIAN : (FacturaNC.Prefijo.Trim() + FacturaNC.ConsecutivoDIAN) },
                    ResponseCode = new ResponseCodeType() { Value = r.id },
                    Description = new DescriptionType[] { new DescriptionType() { Value = r.name } }
                }).ToArray();
                // The billing reference identifies the credited invoice by the same number rule,
                // its CUFE and the date from FacturaNC.getFecha.
                notaC.BillingReference = new BillingReferenceType[]
                {
                    new BillingReferenceType()
			        {
                        InvoiceDocumentReference= new DocumentReferenceType()
				        {
                            ID = new IDType()
					        {
                                Value = FacturaNC.Prefijo == null || FacturaNC.Prefijo=="0" ? FacturaNC.ConsecutivoDIAN : (FacturaNC.Prefijo.Trim()+FacturaNC.ConsecutivoDIAN)
                            },
                            UUID = new UUIDType() { Value= FacturaNC.CUFE, schemeName="CUFE-SHA384"},
                            IssueDate = new IssueDateType() { Value = FacturaNC.getFecha()}
                        }
                    }
                };
                // DocumentTypeCode copies the CustomizationID text as it stands now. The later
                // overwrite assigns a new string to CustomizationID.Value, so this copy keeps the
                // invoice-derived value.
                notaC.AdditionalDocumentReference = new DocumentReferenceType[]
                {
                    new DocumentReferenceType()
                    {
                        ID = new IDType()
                        {
                            Value = FacturaNC.Prefijo == null || FacturaNC.Prefijo=="0" ? FacturaNC.ConsecutivoDIAN : (FacturaNC.Prefijo.Trim()+FacturaNC.ConsecutivoDIAN)
                        },
                        UUID = new UUIDType() { Value= FacturaNC.CUFE, schemeName="CUFE-SHA384"},
                        DocumentTypeCode = new DocumentTypeCodeType() { Value=notaC.CustomizationID.Value},
                    }
                };

                //TERCERO SUPPLIER
                notaC.AccountingSupplierParty = new SupplierPartyType()
                {
                    AdditionalAccountID = new AdditionalAccountIDType[] { new AdditionalAccountIDType() { Value = Proveedor.TipPersonaJ } },//Institución pública - 1 Entidad privada - 2
                    Party = new PartyType()
                    {
                        PartyName = new PartyNameType[]
                        {
                            new PartyNameType()
                            {
                                // PartyName takes NombreComercial, while the tax scheme, legal
                                // entity and contact use Proveedor.RazonSocial. The address keeps
                                // at most the first 5 characters of IdLocalidad and 6 of
                                // PostalZone, so "1234567" becomes "12345" and "123456"
                                // respectively. Both must be non-null because Length is read
                                // directly.
                                Name = new NameType1(){Value=NombreComercial}//Nombre comercial
                            }
                        },
                        PhysicalLocation = new LocationType1()
                        {
                            Address = new AddressType()
                            {
                                ID = new IDType() { Value = Proveedor.IdLocalidad.Length > 5 ? Proveedor.IdLocalidad.Substring(0, 5) : Proveedor.IdLocalidad },
                                PostalZone = new PostalZoneType() { Value = Proveedor.PostalZone.Length > 6 ? Proveedor.PostalZone.Substring(0, 6) : Proveedor.PostalZone },
                                CountrySubentity = new CountrySubentityType() { Value = Proveedor.Departamento },
                                CountrySubentityCode = new CountrySubentityCodeType() { Value = Proveedor.IdDepartamento },
                                CityName = new CityNameType() { Value = Proveedor.Localidad },
                                AddressLine = new AddressLineType[]{
                                    new AddressLineType()
                                    {
                                        // Address line and country come straight from Proveedor,
                                        // and the same values are repeated in the tax scheme's
                                        // RegistrationAddress.
                                        Line = new LineType(){ Value = Proveedor.Direccion}
                                    }
                                },
                                Country = new CountryType()
                                {
                                    IdentificationCode = new IdentificationCodeType() { Value= Proveedor.CodPaisISO }, // <cbc:IdentificationCode>CO</cbc:IdentificationCode>
                                    Name = new NameType1() { Value=Proveedor.Pais, languageID="es" } //<cbc:Name languageID="es">Colombia</cbc:Name>
                                }
                            }
                        },
                        PartyTaxScheme = new PartyTaxSchemeType[]
                        {
                            new PartyTaxSchemeType()
                            {
                                // Registration name and CompanyID use the legal name and NIT, with
                                // the check digit as schemeID and the fiscal ID type from
                                // DianStandares. The tax level falls back to "R-99-PN" and its
                                // list name to "49" when the supplier's values are blank.
                                RegistrationName = new RegistrationNameType() { Value = Proveedor.RazonSocial },
                                CompanyID = new CompanyIDType()
                                {
                                    Value = Proveedor.Nit,
                                    schemeAgencyID="195",
                                    schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                    schemeID= Proveedor.DVNit,
                                    schemeName=DianStandares.getTipoIDFiscal(Proveedor.TipDoc)
                                },
                                TaxLevelCode = new TaxLevelCodeType()
                                {
                                    Value = string.IsNullOrWhiteSpace(Proveedor.TaxLevelCode)?"R-99-PN":Proveedor.TaxLevelCode,
                                    listName = !string.IsNullOrWhiteSpace(Proveedor.TaxLevelCodeLName)? Proveedor.TaxLevelCodeLName : "49"
                                },
                                RegistrationAddress = new AddressType()
                                {
                                    ID = new IDType() { Value = Proveedor.IdLocalidad.Length > 5 ? Proveedor.IdLocalidad.Substring(0, 5) : Proveedor.IdLocalidad },
                                    CityName = new CityNameType() { Value = Proveedor.Localidad },
                                    PostalZone = new PostalZoneType() { Value = Proveedor.PostalZone.Length > 6 ? Proveedor.PostalZone.Substring(0, 6) : Proveedor.PostalZone },
                                    CountrySubentity = new CountrySubentityType() { Value = Proveedor.Departamento },
                                    CountrySubentityCode = new CountrySubentityCodeType() { Value = Proveedor.IdDepartamento },
                                    AddressLine = new AddressLineType[]{
                                        new AddressLineType()
                                        {
                                            // Holds the same truncated address as the physical
                                            // location, built a second time from the same
                                            // Proveedor fields, so both copies must be changed
                                            // together.
                                            Line = new LineType(){ Value = Proveedor.Direccion }
                                        }
                                    },
                                    Country = new CountryType()
                                    {
                                        IdentificationCode = new IdentificationCodeType() { Value=Proveedor.CodPaisISO },// <cbc:IdentificationCode>CO</cbc:IdentificationCode>
                                        Name = new NameType1() { Value=Proveedor.Pais, languageID="es" } //<cbc:Name languageID="es">Colombia</cbc:Name>
                                    }
                                },
                                TaxScheme = new TaxSchemeType()
                                {
                                    ID = new IDType() { Value="01"}, //<cbc:ID>01</cbc:ID>
                                    Name = new NameType1(){ Value="IVA"} //<cbc:Name>IVA</cbc:Name>
                                }
                            }
                        },
                        PartyLegalEntity = new PartyLegalEntityType[]
                        {
                            new PartyLegalEntityType()
                            {
                                // The legal entity repeats the tax scheme's name and CompanyID
                                // attributes. The supplier's tax scheme above is fixed to "01" and
                                // "IVA" whatever Proveedor holds.
                                RegistrationName = new RegistrationNameType(){ Value=Proveedor.RazonSocial},
                                CompanyID = new CompanyIDType()
                                {
                                    Value = Proveedor.Nit,
                                    schemeAgencyID="195",
                                    schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                    schemeID= Proveedor.DVNit,
                                    schemeName=DianStandares.getTipoIDFiscal(Proveedor.TipDoc)
                                }
                            }
                        },
                        Contact = new ContactType()
                        {
                            Name = new NameType1() { Value=Proveedor.RazonSocial },
                            Telephone = new TelephoneType()
                            {
                                Value = Proveedor.Telefono
                            },
                            Telefax = new TelefaxType()
                            {
                                Value = Proveedor.Telefono
                            },
                            ElectronicMail = new ElectronicMailType()
                            {
                                Value = Proveedor.Email
                            },
                            Note = new NoteType[]
                            {
                                new NoteType()
                                {
                                    // The supplier contact uses the legal name, puts Telefono in
                                    // both telephone and fax, and carries a fixed note text.
                                    Value="Datos de Supplier"
                                }
                            }
                        }
                    }
                };

                //TERCERO CLIENTE
                notaC.AccountingCustomerParty = new CustomerPartyType()
                {
                    AdditionalAccountID = new AdditionalAccountIDType[] { new AdditionalAccountIDType() { Value = (Cliente.Nit.Equals("222222222222")? "2": Cliente.TipPersonaJ) } }, //Institución pública - 1 Entidad privada - 2
                    Party = new PartyType()
                    {
                        PartyIdentification = new PartyIdentificationType[]
                        {
                            new PartyIdentificationType()
                            {
                                // The final-consumer NIT forces AdditionalAccountID to "2", and
                                // other NITs use TipPersonaJ. This identification carries the NIT
                                // and check digit but, unlike the CompanyID blocks, no schemeName.
                                ID = new IDType()
                                {
                                    Value = Cliente.Nit,
                                    schemeAgencyID="195",
                                    schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                    schemeID= Cliente.DVNit,
                                }
                            }
                        },
                        PartyName = new PartyNameType[]
                        {
                            new PartyNameType()
                            {
                                // PartyName uses RazonSocial for every customer, including the
                                // "222222222222" NIT. For that NIT PhysicalLocation is null, so
                                // its address fields are not read there. For other NITs,
                                // IdLocalidad and PostalZone are cut to 5 and 6 characters as for
                                // the supplier.
                                Name = new NameType1(){Value=Cliente.RazonSocial}
                            }
                        },
                        PhysicalLocation = (Cliente.Nit.Equals("222222222222") ? null : new LocationType1()
                        {
                            Address = new AddressType()
                            {
                                ID = new IDType() { Value = Cliente.IdLocalidad.Length > 5 ? Cliente.IdLocalidad.Substring(0, 5) : Cliente.IdLocalidad},
                                PostalZone = new PostalZoneType() { Value = Cliente.PostalZone.Length > 6 ? Cliente.PostalZone.Substring(0, 6) : Cliente.PostalZone },
                                CountrySubentity = new CountrySubentityType() { Value = Cliente.Departamento},
                                CountrySubentityCode = new CountrySubentityCodeType() { Value = Cliente.IdDepartamento},
                                CityName = new CityNameType() { Value = Cliente.Localidad },
                                AddressLine = new AddressLineType[]{
                                    new AddressLineType()
                                    {
                                        // Address line and country come straight from Cliente.
                                        Line = new LineType(){ Value=Cliente.Direccion }
                                    }
                                },
                                Country = new CountryType()
                                {
                                    IdentificationCode = new IdentificationCodeType() { Value= Cliente.CodPaisISO },
                                    Name = new NameType1() { Value=Cliente.Pais, languageID="es" } //<cbc:Name languageID="es">Colombia</cbc:Name>
                                }
                            }
                        }),
                        PartyTaxScheme = new PartyTaxSchemeType[]
                        {
                            new PartyTaxSchemeType()
                            {
                                // For the "222222222222" NIT the tax scheme uses "consumidor
                                // final", schemeName "13", tax level "R-99-PN" with list "49", no
                                // registration address, and tax scheme "ZZ" named "No aplica".
                                // Other customers get their own values, with the same fallbacks as
                                // the supplier when the tax-level fields are blank.
                                RegistrationName = new RegistrationNameType() { Value = (Cliente.Nit.Equals("222222222222") ? "consumidor final" : Cliente.RazonSocial) },
                                CompanyID = new CompanyIDType()
                                {
                                    Value = Cliente.Nit,
                                    schemeAgencyID="195",
                                    schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                    schemeID= Cliente.DVNit,
                                    schemeName=(Cliente.Nit.Equals("222222222222")? "13":DianStandares.getTipoIDFiscal(Cliente.TipDoc))
                                },
                                TaxLevelCode = new TaxLevelCodeType()
                                {
                                    Value = (string.IsNullOrWhiteSpace(Cliente.TaxLevelCode) || Cliente.Nit.Equals("222222222222")? "R-99-PN": Cliente.TaxLevelCode),
                                    listName = (string.IsNullOrWhiteSpace(Cliente.TaxLevelCodeLName)|| Cliente.Nit.Equals("222222222222")? "49" : Cliente.TaxLevelCodeLName)
                                },
                                RegistrationAddress = (Cliente.Nit.Equals("222222222222")? null : new AddressType()
                                {
                                    ID = new IDType() { Value = Cliente.IdLocalidad.Length > 5 ? Cliente.IdLocalidad.Substring(0, 5) : Cliente.IdLocalidad},
                                    PostalZone = new PostalZoneType() { Value = Cliente.PostalZone.Length > 6 ? Cliente.PostalZone.Substring(0, 6) : Cliente.PostalZone },
                                    CityName = new CityNameType() { Value = Cliente.Localidad },
                                    CountrySubentity = new CountrySubentityType() { Value = Cliente.Departamento},
                                    CountrySubentityCode = new CountrySubentityCodeType() { Value = Cliente.IdDepartamento},
                                    AddressLine = new AddressLineType[]{
                                        new AddressLineType()
                                        {
                                            // This registration address is built only for NITs
                                            // other than "222222222222", with the same truncation
                                            // as the physical location.
                                            Line = new LineType(){ Value=Cliente.Direccion }
                                        }
                                    },
                                    Country = new CountryType()
                                    {
                                        IdentificationCode = new IdentificationCodeType() { Value= Cliente.CodPaisISO },
                                        Name = new NameType1() { Value=Cliente.Pais, languageID="es" } //<cbc:Name languageID="es">Colombia</cbc:Name>
                                    }
                                }),
                                TaxScheme = new TaxSchemeType()
                                {
                                    ID = new IDType() { Value=( Cliente.Nit.Equals("222222222222") ? "ZZ" : "01")},
                                    Name = new NameType1(){ Value=( Cliente.Nit.Equals("222222222222") ? "No aplica" : "IVA") }
                                }
                            }
                        },
                        PartyLegalEntity = new PartyLegalEntityType[]
                        {
                            new PartyLegalEntityType()
                            {
                                // The legal entity does not switch on the final-consumer NIT; it
                                // uses RazonSocial and the fiscal type from Cliente.TipDoc for
                                // every customer. The contact name then joins first, middle and
                                // last names with spaces. Both phone fields hold Telefono and
                                // Celular joined by a dash, so "555" and "777" give "555-777".
                                RegistrationName = new RegistrationNameType(){ Value=Cliente.RazonSocial},
                                CompanyID = new CompanyIDType()
                                {
                                    Value = Cliente.Nit,
                                    schemeAgencyID="195",
                                    schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                    schemeID= Cliente.DVNit,
                                    schemeName=DianStandares.getTipoIDFiscal(Cliente.TipDoc)
                                }
                            }
                        },
                        Contact = new ContactType()
                        {
                            Name = new NameType1() { Value=Cliente.PrimerNombre + " " + Cliente.SegundoNombre + " " + Cliente.Apellidos},
                            Telephone = new TelephoneType()
                            {
                                Value = Cliente.Telefono + "-" + Cliente.Celular
                            },
                            Telefax = new TelefaxType()
                            {
                                Value = Cliente.Telefono + "-" + Cliente.Celular
                            },
                            ElectronicMail = new ElectronicMailType()
                            {
                                Value = Cliente.Email
                            }
                        }
                    }
                };

                //NOTA
                notaC.TaxRepresentativeParty = new PartyType()
                {
                    PartyIdentification = new PartyIdentificationType[]
                    {
                        new PartyIdentificationType()
                        {
                            // The tax representative repeats the customer's identification,
                            // including its fiscal scheme name.
                            ID = new IDType(){ Value=Cliente.Nit, schemeAgencyID="195", schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",schemeID=Cliente.DVNit, schemeName=DianStandares.getTipoIDFiscal(Cliente.TipDoc) }
                        }
                    }
                };
                // Payment means are fixed to ID "2", code "ZZZ" and payment ID "2"; only the due
                // date comes from FechaVence.
                notaC.PaymentMeans = new PaymentMeansType[]{
                    new PaymentMeansType()
                    {
                        ID = new IDType() {Value="2"},
                        PaymentMeansCode = new PaymentMeansCodeType() { Value="ZZZ"},
                        PaymentDueDate = new PaymentDueDateType() { Value=FechaVence},
                        PaymentID = new PaymentIDType[]
                        {
                            new PaymentIDType()
                            {
                                Value="2"
                            }
                        }
                    }
                };

                // The exchange rate is added only for a currency other than "COP". Inside the
                // branch the target is "COP", both base rates are "1.00", the rate is TasaRealUS
                // and its date is Fecha.
                if (IdCurrency != "COP")
                {
                    notaC.PaymentExchangeRate = new ExchangeRateType()
                    {
                        SourceCurrencyCode = new SourceCurrencyCodeType() { Value = IdCurrency },
                        SourceCurrencyBaseRate = new SourceCurrencyBaseRateType() { Value = "1.00" },
                        TargetCurrencyCode = new TargetCurrencyCodeType() { Value = (IdCurrency != "COP" ? "COP" : IdCurrency) },
                        TargetCurrencyBaseRate = new TargetCurrencyBaseRateType() { Value = "1.00" },
                        CalculationRate = new CalculationRateType() { Value = Cadena.convertirDecimalAString(TasaRealUS) },
                        Date = new DateType1() { Value = Fecha }
                    };
                }

                // Summary mode builds one TaxTotal per Impuestos entry whose value converts above
                // zero, with no grouping, so two "01" entries give two TaxTotal elements.
                if (TipDoc.ToUpper().StartsWith("N") && EsNotaAutofactura.Equals(false))
                {
                    notaC.TaxTotal = getTaxTotalNC(Impuestos.Where(im => Cadena.ConvertToDecimal(im.VrImpuesto) > 0).ToList());
                }
                else
                {
                    // Per-product mode pools the taxes of all products whose value converts above
                    // zero, groups them by tax ID in first-seen order and passes each group to
                    // DianStandares.getTaxtTotal. Two products with an "01" tax plus one with an
                    // "04" tax give two groups and two TaxTotal elements. The JSON round trip maps
                    // the returned object onto this schema's TaxTotalType by property names.
                    var items = new List<TaxTotalType>();
                    Productos.SelectMany(sm => sm.ImpuestosPorItem.Where(im => Cadena.ConvertToDecimal(im.VrImpuesto) > 0)).ToList().GroupBy(i => i.IdImpuesto).ToList().Select(grp => grp.ToList()).ToList().ForEach(r =>
                    {
                        items.Add(JsonConvert.DeserializeObject<TaxTotalType>(JsonConvert.SerializeObject(DianStandares.getTaxtTotal(r, notaC.CustomizationID.Value, IdCurrency))));
                    });

                    notaC.TaxTotal = items.ToArray();
                }

                // Document-level discounts and charges appear only outside summary mode, never for
                // an autofactura note, and only when VrDescuentos or VrCargos converts above zero.
                // DianStandares.getDctoOrCargo builds them from the totals, the global rates and
                // _LineExtensionAmount, and the JSON round trip maps its result onto
                // AllowanceChargeType[].
                if (( !TipDoc.ToUpper().StartsWith("N") && EsNotaAutofactura.Equals(false) ) && (Cadena.ConvertToDecimal(VrDescuentos) > 0 || Cadena.ConvertToDecimal(VrCargos) > 0))
                    notaC.AllowanceCharge = JsonConvert.DeserializeObject<AllowanceChargeType[]>(JsonConvert.SerializeObject(DianStandares.getDctoOrCargo(VrDescuentos, TarifaDctoGlobal, VrCargos, TarifaCargoGlobal, IdCurrency, _LineExtensionAmount)));

                // The legal totals copy the text amounts as given. VrDescuentos and VrCargos fill
                // the allowance and charge totals even in summary mode, where no AllowanceCharge
                // is emitted.
                notaC.LegalMonetaryTotal = new MonetaryTotalType()
                {
                    LineExtensionAmount = new LineExtensionAmountType() { currencyID = IdCurrency, Value = _LineExtensionAmount },
                    TaxExclusiveAmount = new TaxExclusiveAmountType() { currencyID = IdCurrency, Value = _TaxExclusiveAmount },
                    TaxInclusiveAmount = new TaxInclusiveAmountType() { currencyID = IdCurrency, Value = _TaxInclusiveAmount },
                    PayableAmount = new PayableAmountType() { currencyID = IdCurrency, Value = _PayableAmount },
                    AllowanceTotalAmount = new AllowanceTotalAmountType() { currencyID = IdCurrency, Value = VrDescuentos },
                    ChargeTotalAmount = new ChargeTotalAmountType() { currencyID = IdCurrency, Value = VrCargos }
                };

                if (TipDoc.ToUpper().StartsWith("N") && EsNotaAutofactura.Equals(false))
                {
                    // Summary mode emits one line with ID "1", quantity "1.00" in unit "94" and a
                    // price equal to _LineExtensionAmount, and it repeats the document-level tax
                    // totals. Its description is the first concept's name, so at least one concept
                    // must be added; with none, reading name throws and GenerarNota returns "".
                    notaC.CreditNoteLine = new CreditNoteLineType[]
                    {
                            new CreditNoteLineType()
                            {
                                ID = new IDType(){Value="1" },
                                CreditedQuantity = new CreditedQuantityType(){ Value="1.00", unitCode="94" },
                                LineExtensionAmount = new LineExtensionAmountType(){currencyID =IdCurrency, Value=_LineExtensionAmount },
                                TaxTotal = getTaxTotalNC(Impuestos.Where(i => Cadena.ConvertToDecimal(i.VrImpuesto) > 0).ToList()),
                                Item = new ItemType()
                                {
                                    Description = new DescriptionType[]{ new DescriptionType(){Value=Conceptos.FirstOrDefault().name} }
                                },
                                Price = new PriceType()
                                {
                                    PriceAmount = new PriceAmountType(){ Value=_LineExtensionAmount,currencyID =IdCurrency },
                                    BaseQuantity = new BaseQuantityType() { Value="1.00", unitCode="94" }
                                }
                            }
                    };
                }
                else
                {
                    // Per-product lines use IdItem as the line ID and Salidas as both the credited
                    // and the base quantity. Unit "UND" in any case becomes "94", and any other
                    // unit is sent uppercased. The line tax filter compares text, so only a value
                    // of exactly "0.00" is dropped, unlike the numeric filter used for the
                    // document totals.
                    notaC.CreditNoteLine = Productos.Select(p => new CreditNoteLineType
                    {
                        ID = new IDType() { Value = p.IdItem },
                        CreditedQuantity = new CreditedQuantityType() { Value = p.Salidas, unitCode = (p.UnidadPdcto.ToUpper().Equals("UND") ? "94" : p.UnidadPdcto.ToUpper()) },
                        LineExtensionAmount = new LineExtensionAmountType() { currencyID = IdCurrency, Value = p.VrNetoItem },
                        TaxTotal = JsonConvert.DeserializeObject<TaxTotalType[]>(JsonConvert.SerializeObject(DianStandares.getTaxtTotalILine(p, p.ImpuestosPorItem.Where(i => i.VrImpuesto != "0.00").ToList(), notaC.CustomizationID.Value, IdCurrency))),
                        Item = new ItemType()
                        {
                            Description = new DescriptionType[]{ new DescriptionType(){Value=p.Descripcion } },
                            InformationContentProviderParty = p.MandatarioItem == null ? null :
                                                             new PartyType()
                                                             {
                                                                 PowerOfAttorney = new PowerOfAttorneyType[]
                                                                 {
                                                                     new PowerOfAttorneyType()
                                                                     {
                                                                         // When a product has a mandatario, its item carries
                                                                         // a power of attorney whose agent is identified by
                                                                         // the mandatario's Id, check digit and fiscal type.
                                                                         // Products without one leave
                                                                         // InformationContentProviderParty null.
                                                                         AgentParty = new PartyType()
                                                                         {
                                                                             PartyIdentification = new PartyIdentificationType[]
                                                                             {
                                                                                 new PartyIdentificationType()
                                                                                 {
                                                                                     ID = new IDType()
                                                                                     {
                                                                                         Value = p.MandatarioItem.Id,
                                                                                         schemeAgencyID="195",
                                                                                         schemeID= p.MandatarioItem.DVNit,
                                                                                         schemeName=DianStandares.getTipoIDFiscal(p.MandatarioItem.TipDoc),
                                                                                     }
                                                                                 }
                                                                             }
                                                                         }
                                                                     },
                                                                 }
                                                             },
                        },
                        Price = new PriceType()
                        {
                            PriceAmount = new PriceAmountType() { Value = p.VrUnitarioBruto, currencyID = IdCurrency },
                            BaseQuantity = new BaseQuantityType() { Value = p.Salidas, unitCode = (p.UnidadPdcto.ToUpper().Equals("UND") ? "94" : p.UnidadPdcto.ToUpper()) }
                        },
                        AllowanceCharge = p.VrDctoItem != "0.00" ? new AllowanceChargeType[]
                        {
                            new AllowanceChargeType()
                            {
                                // A line discount is added whenever VrDctoItem is not exactly
                                // "0.00", with TarifaDcto as its rate. Its base is Salidas times
                                // VrUnitarioBruto rounded by Cadena.RedondeoDianFin, so quantity
                                // "3" at price "1000.00" gives a base rounded from 3000.
                                ID = new IDType(){Value = p.IdItem }, // - <cbc:ID>: Campo ID-01 - Identificador de la lineá
                                ChargeIndicator=new ChargeIndicatorType() { Value = false},
                                MultiplierFactorNumeric=new MultiplierFactorNumericType() { Value =  p.TarifaDcto}, // <cbc:Percent>: Campo 31.02 - Valor tarifa
                                Amount=new AmountType2() { Value = p.VrDctoItem, currencyID = IdCurrency },
                                BaseAmount=new BaseAmountType() { Value = Cadena.RedondeoDianFin(Cadena.ConvertToDecimal(p.Salidas) * Cadena.ConvertToDecimal(p.VrUnitarioBruto)), currencyID=IdCurrency } // <cbc:BaseAmount>: Campo 28.01
                            }
                        }: null
                    }).ToArray();
                }

                // Overrides CustomizationID last, as "11" if any product has a mandatario and "20"
                // otherwise, which includes summary-mode notes with no products. Earlier copies
                // keep the invoice-derived value.
                notaC.CustomizationID.Value = (Productos.Any(p=> p.MandatarioItem != null) ?"11":"20");

                // Exposes the hash on the instance; ImgCUDE is filled from the QR just after this.
                UUID = notaC.UUID.Value;
                // The QR text lists number, issue date, time, both NITs, the line total, VrIVA,
                // VrIOtrosImp, the payable total and the hash, each separated by
                // Environment.NewLine. Error-correction level L adds the least redundancy, so the
                // same text fits in fewer modules.
                QrEncoder qrEncoder = new QrEncoder(ErrorCorrectionLevel.L);
                QrCode qrCode;
                StringBuilder sb = new StringBuilder();
                sb.Append("NumFac: " + notaC.ID.Value + Environment.NewLine);
                sb.Append("FecFac: " + notaC.IssueDate.Value.ToString("yyyy-MM-dd") + Environment.NewLine);
                sb.Append("Hora: " + notaC.IssueTime.Value + Environment.NewLine);
                sb.Append("NitFac: " + Proveedor.Nit + Environment.NewLine);
                sb.Append("DocAdq: " + this.Cliente.Nit + Environment.NewLine);
                sb.Append("ValFac: " + notaC.LegalMonetaryTotal.LineExtensionAmount.Value + Environment.NewLine);
                sb.Append("ValIva: " + this.VrIVA + Environment.NewLine);
                sb.Append("ValOtroIm: " + this.VrIOtrosImp + Environment.NewLine);
                sb.Append("ValTolFac: " + notaC.LegalMonetaryTotal.PayableAmount.Value + Environment.NewLine);
                sb.Append("CUDE: " + notaC.UUID.Value);

                qrEncoder.TryEncode(sb.ToString(), out qrCode);
                // The image is a fixed 500-pixel size. The quiet zone is set to two modules and
                // then to four, so the PNG uses four; it is written to memory and stored as base64
                // in ImgCUDE.
                FixedCodeSize qrCodeImgSize = new FixedCodeSize(500, Gma.QrCodeNet.Encoding.Windows.Render.QuietZoneModules.Two);
                qrCodeImgSize.QuietZoneModules = Gma.QrCodeNet.Encoding.Windows.Render.QuietZoneModules.Four;
                var render = new GraphicsRenderer(qrCodeImgSize, Brushes.Black, Brushes.White);
                var ms = new MemoryStream();
                render.WriteToStream(qrCode.Matrix, ImageFormat.Png, ms);
                ImgCUDE = Convert.ToBase64String(ms.ToArray());
                // Serialization runs only after every step above succeeds. The returned text is
                // the OuterXml of what XML.Serializar produces, which GenerarXML then edits as a
                // string.
                data = XML.Serializar(notaC, TipDoc, true).OuterXml;
            }
            catch (Exception e)
            {
                // Logs and swallows the error, so callers see only "" as the result.
                Log.escribirError(e);
                Log.write();
            }
            return data;
        }

        /// <summary>
        /// Produces the signed XML file and returns its full path. With no directory it uses the
        /// main directory, and with a certificate path the file goes into a subfolder named after
        /// Proveedor.Nit.
        /// </summary>
        public string GenerarXML(string agDirectory = null, string pathCertifcado = null)
        {
            var rootDir = string.IsNullOrEmpty(agDirectory) ? ContratoComponentes.Funciones.getMainDirectory() : agDirectory;
            // "FactInvoice" is appended to rootDir with no separator, so rootDir must end with a
            // backslash.
            var dir = rootDir + (string.IsNullOrWhiteSpace(pathCertifcado) ? "FactInvoice" : "FactInvoice\\" + Proveedor.Nit);
            try
            {
                // GenerarNota returns "" on failure, which makes Parse throw, and that error is
                // logged below and thrown on to the caller. The declaration is then replaced
                // outright with UTF-8.
                var xml = this.GenerarNota().Replace("utf-16", "utf-8").Replace("<u></u>", "").Replace("<u xmlns=\"\"></u>", "");
                var xDoc = XDocument.Parse(xml);
                xDoc.Declaration = new XDeclaration("1.0", "UTF-8", "no");

                // Creates the target folder, including any missing parent folders, on first use.
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                //NotaCredito FEV  NIT EMPRESA 000 AÑO 15 DIGITOS CONSECUTIVO 
                nombreXml = "nc" + Cadena.llenarCeroIzqDer(this.NitFacturadorE, 10) + "000" + System.DateTime.Now.Year.ToString().Substring(System.DateTime.Now.Year.ToString().Length - 2) + Cadena.llenarCeroIzqDer((this.Resolucion.Prefijo == null || string.IsNullOrWhiteSpace(this.Resolucion.Prefijo) ? this.Consecutivo : this.Consecutivo.Replace(this.Resolucion.Prefijo, "")), 15) + ".xml";
                dir = dir + "\\" + nombreXml;

                GC.Collect();
                GC.WaitForPendingFinalizers();

                //El método Save por default solo agrega los namespaces que son usados por un elemento o atributo. 
                //System.Xml.Linq.SaveOptions.OmitDuplicateNamespaces elimina las declaraciones de namespace en hijos si son ya declaradas en el elemento root.  
                xDoc.Save(dir, System.Xml.Linq.SaveOptions.OmitDuplicateNamespaces);

                // NameArchivo holds the name without its extension, while nombreXml keeps ".xml".
                this.NameArchivo = Path.GetFileNameWithoutExtension(dir);

                // The signer reads the file just saved, so Save must come first. The certificate
                // is the supplied path, or "Library\\Certificado.p12" under rootDir.
                FirmaElectronica datosFirma = new FirmaElectronica()
                {
                    RolFirmante = RolFirmante.Emisor,
                    RutaCertificado = (!string.IsNullOrWhiteSpace(pathCertifcado) ? pathCertifcado : rootDir + "Library\\Certificado.p12"),
                    ClaveCertificado = this.CertificadoClave,
                };
                // Signing takes the current clock time rather than FechaCargue. The returned bytes
                // overwrite the unsigned file and are kept as base64 in XmlEnviado.
                byte[] archivo = datosFirma.FirmarNotaCredito(new FileInfo(dir), DateTime.Now);
                this.XmlEnviado = Convert.ToBase64String(archivo);
                System.IO.File.WriteAllBytes(dir, archivo);
            }
            catch (Exception e)
            {
                Log.escribirError(e);
                Log.write();
                // Unlike GenerarNota, this rethrows after logging and keeps the original stack
                // trace.
                throw;
            }
            return dir;
        }
        /// <summary>
        /// Queues a path to be zipped after the signed XML; the path is neither checked nor
        /// de-duplicated here.
        /// </summary>
        public void AgregarAnexoXML(string agRutaArchivoXML)
        {
            OtrosDocumentos.Add(agRutaArchivoXML);
        }

        /// <summary>
        /// Calls GenerarXML first, so each call regenerates, rewrites and re-signs the note before
        /// zipping it with the attachments in the order they were added. The zip name is
        /// agDirectory followed directly by the XML name pattern with ".zip". With a null directory
        /// that name is relative, while the XML still goes under the main directory's FactInvoice
        /// folder.
        /// </summary>
        public string GenerarZip(string agDirectory = null, string pathCertificado = null)
        {
            var files = new List<string>() {this.GenerarXML(agDirectory, pathCertificado)};
            files.AddRange(this.OtrosDocumentos);
            //NotaCredito FEV  NIT EMPRESA 000 AÑO 15 DIGITOS CONSECUTIVO 
            var nombreComprimido = (agDirectory == null ? "" : agDirectory) + "nc" + Cadena.llenarCeroIzqDer(this.NitFacturadorE, 10) + "000" + System.DateTime.Now.Year.ToString().Substring(System.DateTime.Now.Year.ToString().Length - 2) + Cadena.llenarCeroIzqDer((this.Resolucion.Prefijo == null || string.IsNullOrWhiteSpace(this.Resolucion.Prefijo) ? this.Consecutivo : this.Consecutivo.Replace(this.Resolucion.Prefijo, "")), 15) + ".zip";
            // GetZIPDIAN builds the archive at that path, and the same path is returned.
            ZipFileClsNET.GetZIPDIAN(files, nombreComprimido);
            return nombreComprimido;
        }

        /// <summary>
        /// Returns Consecutivo unchanged, spaces included, unlike the document ID, which has them
        /// removed.
        /// </summary>
        public string getConsecutivo()
        {
            return Consecutivo;
        }

        /// <summary>
        /// Maps the tax kind to its code text and appends a note-level tax, storing the amounts as
        /// given. A kind with no case keeps "" as its ID and is still added. Only "01", "04" and
        /// "03" enter the hash, each from the first matching entry's text, so "19000.00" and
        /// "19000" hash differently. Duplicates are kept, and in summary mode each becomes its own
        /// TaxTotal.
        /// </summary>
        public void agregarImpuesto(Factura.TipoImpuesto agTipoImpuesto, String agPorcentaje, String agVrImpuesto, string agBaseImpto)
        {
            string idImpuesto = "";
            switch (agTipoImpuesto)
            {
                case Factura.TipoImpuesto.IVA:
                    idImpuesto = "01";
                    break;
                case Factura.TipoImpuesto.ReteICA:
                    idImpuesto = "03";
                    break;
                case Factura.TipoImpuesto.ImpoConsumo:
                    idImpuesto = "04";
                    break;
                case Factura.TipoImpuesto.ReteIVA:
                    idImpuesto = "05";
                    break;
                case Factura.TipoImpuesto.ReteFuente:
                    idImpuesto = "06";
                    break;
                case Factura.TipoImpuesto.INCarbono:
                    idImpuesto = "23";
                    break;
                case Factura.TipoImpuesto.INCombustibles:
                    idImpuesto = "24";
                    break;
                case Factura.TipoImpuesto.SobretasaCombus:
                    idImpuesto = "25";
                    break;
                case Factura.TipoImpuesto.Soldicom:
                    idImpuesto = "26";
                    break;
            }
            this.Impuestos.Add(new Impuesto() { VrImpuesto = agVrImpuesto, VrPorcentaje = agPorcentaje, BaseImpuesto = agBaseImpto, IdImpuesto = idImpuesto });
        }

        /// <summary>
        /// Appends one product whose IdItem is one more than the current count, so items are
        /// numbered "1", "2" and so on in the order added. That ID becomes both the line ID and the
        /// line discount ID. A non-null mandatario on any product later switches CustomizationID to
        /// "11".
        /// </summary>
        public void agregarProducto(String agIdProducto, String agDescripcion, String agUnidadPdcto, String agCntSalidas, String agVrUnitarioBruto, String agVrUnitarioNeto, string agDctoItem, String agNetoItem, string agTarifaDcto, List<Impuesto> agImptosXItem, Mandatario agMandatario = null)
        {
            this.Productos.Add(new Producto()
            {
                Descripcion = agDescripcion,
                IdItem = (Productos.Count + 1).ToString(),
                IdProducto = agIdProducto,
                UnidadPdcto = agUnidadPdcto,
                Salidas = agCntSalidas,
                VrUnitarioBruto = agVrUnitarioBruto,
                VrUnitarioNeto = agVrUnitarioNeto,
                VrDctoItem = agDctoItem,
                ImpuestosPorItem = agImptosXItem,
                VrNetoItem = agNetoItem,
                TarifaDcto = agTarifaDcto,
                MandatarioItem = agMandatario
            });
        }

        /// <summary>
        /// Returns the live list, so changes the caller makes show up in the next GenerarNota.
        /// </summary>
        public List<Producto> getProductos()
        {
            return Productos;
        }

        /// <summary>
        /// Each call appends one concept with its response code and name. Repeated calls add
        /// duplicates, a value outside the enum adds nothing, and the first concept's name also
        /// describes the summary line.
        /// </summary>
        public void agregarConcepto(TipoConcepto agConcepto)
        {
            switch (agConcepto)
            {
                case TipoConcepto.DevolucionXParteBienesOServicios:
                    this.Conceptos.Add(new Concepto() { id = "1", name = "devolucion_bienes_servicios" });
                    break;
                case TipoConcepto.AnulacionFactura:
                    this.Conceptos.Add(new Concepto() { id = "2", name = "anulacion_factura_electronica" });
                    break;
                case TipoConcepto.RebajaTotal:
                    this.Conceptos.Add(new Concepto() { id = "3", name = "rebaja_total_aplicada" });
                    break;
                case TipoConcepto.DescuentoTotal:
                    this.Conceptos.Add(new Concepto() { id = "4", name = "decuento_total_aplicado" });
                    break;
                case TipoConcepto.NulidadXFaltaRequerimientos:
                    this.Conceptos.Add(new Concepto() { id = "5", name = "falta_de_requerimientos" });
                    break;
                case TipoConcepto.Otros:
                    this.Conceptos.Add(new Concepto() { id = "6", name = "Otros" });
                    break;
            }
        }

        /// <summary>
        /// Replaces the reference as a whole. Call it before GenerarNota, because CustomizationID
        /// and every invoice reference read it.
        /// </summary>
        public void asociarFactura(ReferenciaFactura agFactura)
        {
            FacturaNC = agFactura;
        }

        /// <summary>
        /// Builds one TaxTotal per input tax, each with a single subtotal holding base, amount,
        /// percent and scheme ID, plus the scheme name from DianStandares.getNameImpuesto. Values
        /// are copied as text in IdCurrency, and an empty list gives an empty array. Both the
        /// document totals and the summary line use it.
        /// </summary>
        private TaxTotalType[] getTaxTotalNC(List<Impuesto> impto)
        {
            List<TaxTotalType> lista = new List<TaxTotalType>();
            impto.ForEach(i =>
            {
                lista.Add(new TaxTotalType()
                {
                    TaxAmount = new TaxAmountType() { currencyID = IdCurrency, Value = (i.VrImpuesto) },
                    TaxSubtotal = new TaxSubtotalType[]{
                        new TaxSubtotalType()
                        {
                            TaxableAmount = new TaxableAmountType(){currencyID = IdCurrency,  Value= ( i.BaseImpuesto)},
                            TaxAmount = new TaxAmountType(){currencyID = IdCurrency, Value = (i.VrImpuesto)},
                            TaxCategory = new TaxCategoryType()
                            {
                                Percent = new PercentType1(){Value=i.VrPorcentaje},
                                TaxScheme = new TaxSchemeType()
                                {
                                    ID = new IDType(){Value=i.IdImpuesto},
                                    Name = new NameType1(){Value=DianStandares.getNameImpuesto(i.IdImpuesto)}
                                }
                            }
                        }
                    }
                });
            });
            return lista.ToArray();
        }

        /// <summary>
        /// Returns the base64 PNG of the QR, not the CUDE hash itself, which is kept in UUID.
        /// </summary>
        public string getCUDE()
        {
            return ImgCUDE;
        }

        /// <summary>
        /// Returns the live list of note-level taxes, which is the same list that feeds the hash.
        /// </summary>
        public List<Impuesto> getIpmtosNota()
        {
            return Impuestos;
        }

        /// <summary>
        /// agregarConcepto maps each value to a response code one higher than its number, so
        /// AnulacionFactura, value 1, becomes code "2".
        /// </summary>
        public enum TipoConcepto
        {
            DevolucionXParteBienesOServicios = 0,
            AnulacionFactura = 1,
            RebajaTotal = 2,
            DescuentoTotal = 3,
            NulidadXFaltaRequerimientos = 4,
            Otros = 5
        }
    }
}
