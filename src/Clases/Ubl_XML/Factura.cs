/*
 * Builds a Colombian DIAN UBL 2.1 sales invoice from values the caller sets on a Factura, then
 * turns it into a signed XML file, a compressed package or a PDF request. The caller fills the
 * public properties, Proveedor and Cliente, adds document taxes with agregarImpuesto and lines
 * with agregarProducto, and may attach annex paths with AgregarAnexoXML. GenerarFactura assembles
 * the InvoiceType, computes the SHA-384 document hash, renders a QR image and serializes the
 * result. GenerarXML and GenerarXMLAutofactura save that text as UTF-8 and have it signed, and the
 * GenerarZip methods pack the signed file. Generation writes back UUID, ImgCUFE, NameArchivo and
 * XmlEnviado for later reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeZa.Funciones;
using CymeZa.Dian_UBL.invoiceV2_1;
using System.Xml;
using ContratoComponentes;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Holds one document per instance. Nothing here clears the lists filled by agregarProducto,
    /// agregarImpuesto and AgregarAnexoXML, so a second generation on the same instance includes
    /// everything added before it.
    /// </summary>
    public class Factura
    {
        /// <summary>
        /// Used only to build the "fv" and "z" file names, where it is padded to 10 characters by
        /// Cadena.llenarCeroIzqDer. The invoice body takes the supplier Nit from Proveedor instead.
        /// </summary>
        public String NitFacturadorE { get; set; }
        public String TipDocFacturadorE { get; set; }

        /// <summary>
        /// El Prefijo del consecutivo de sofware Calvidor
        /// </summary>
        public String PrefijoSave { get; set; }
        /// <summary>
        /// Goes to DianStandares.getTipoFactura with ModalidadFact for the initial CustomizationID,
        /// to Resolucion.Exportar, to XML.Serializar and into the third free-text note.
        /// </summary>
        public String TipDoc { get; set; }
        public String NumInterno { get; set; }
        public String Consecutivo { get; set; }
        public String IdCia { get; set; }
        public String IdAge { get; set; }
        /// <summary>
        /// Supplies the date and time in the hash input, IssueDate and IssueTime. The date in the
        /// hash and in the extension content is formatted from this same value.
        /// </summary>
        public DateTime FechaCargue { get; set; }
        /// <summary>
        /// Unlike FechaCargue, this feeds the start of InvoicePeriod, the contingency reference
        /// date and the exchange-rate date for non-COP invoices.
        /// </summary>
        public DateTime Fecha { get; set; }
        public Tercero Proveedor { get; set; }
        public String NombreComercial { get; set; }
        public Tercero Cliente { get; set; }
        /// <summary>
        /// The money properties are kept as preformatted strings and are written into the XML
        /// verbatim. Only VrDescuentos and VrCargos are parsed, to decide whether a global
        /// allowance or charge is emitted. VrIVA and VrIOtrosImp appear only in the third note and
        /// the QR text.
        /// </summary>
        public String VrTotalImpuestos { get; set; }
        public String VrNeto { get; set; }
        public String VrCargos { get; set; }
        public String TarifaCargoGlobal { get; set; }
        public String VrDescuentos { get; set; }
        public String TarifaDctoGlobal { get; set; }
        public String VrAbonos { get; set; }
        public String VrSubTotal { get; set; }
        public String VrIVA { get; set; }
        public String VrIOtrosImp { get; set; }
        public String VrReteICA { get; set; }
        public Int32 VrIVAPorcentaje { get; set; }
        public Int32 VrReteICAPorcentaje { get; set; }
        /// <summary>
        /// Used both as the end of InvoicePeriod and as PaymentDueDate.
        /// </summary>
        public DateTime FechaVence { get; set; }
        /// <summary>
        /// Written by GenerarFactura with the lowercase hex SHA-384 hash, so it is empty until a
        /// generation succeeds.
        /// </summary>
        public String UUID { get; set; }
        public String Observaciones { get; set; }
        /// <summary>
        /// Printed with ToString into both PaymentMeans ID and PaymentID. MedioPago becomes
        /// PaymentMeansCode; a null MedioPago makes its ToString call throw, which GenerarFactura
        /// catches and logs.
        /// </summary>
        public Int32 FormaPago { get; set; }
        public String MedioPago { get; set; }
        /// <summary>
        /// Read only when IdCurrency is not "COP", as the CalculationRate text of the replacement
        /// exchange rate.
        /// </summary>
        public decimal TasaRealUS { get; set; }
        /// <summary>
        /// Besides feeding getTipoFactura, it is lowered and compared with "transporte" near the
        /// end of GenerarFactura, so it must not be null there.
        /// </summary>
        public String ModalidadFact { get; set; }
        /// <summary>
        /// Produces an OrderReference only when it is not blank.
        /// </summary>
        public String orderreference { get; set; }

        /// <summary>
        /// La URL deonde se encuentra el certificado de firma
        /// </summary>
        public String CertificadoURL { get; set; }

        /// <summary>
        /// Clave del certificado de firma
        /// </summary>
        public String CertificadoClave { get; set; }
        /// <summary>
        /// Supplies Clave or NombreSoftware for the hash, Prefijo for the supplier registration
        /// scheme and for stripping the consecutive in file names, and the first extension's
        /// content through Exportar.
        /// </summary>
        private Resolucion Resolucion { get; set; }
        /// <summary>
        /// Paths of annex files. The zip builders place them after the main XML.
        /// </summary>
        private List<String> OtrosDocumentos { get; set; }
        private List<Producto> Productos { get; set; }
        private List<Impuesto> Impuestos { get; set; }
        private List<FormaPago> Periodos { get; set; }
        private List<Plazos> Plazos { get; set; }
        /// <summary>
        /// Base64 PNG of the QR image rendered in GenerarFactura. getCUFE returns this value; the
        /// hash itself is in UUID.
        /// </summary>
        private String ImgCUFE { get; set; }
        public String IdCountry { get; set; }
        public String IdCurrency { get; set; }
        /// <summary>
        /// Switches the scheme name to CUDE, hashes NombreSoftware instead of the resolution Clave,
        /// sets InvoiceTypeCode "03" and adds the contingency AdditionalDocumentReference.
        /// </summary>
        public bool EsContingencia { get; set; }
        /// <summary>
        /// Chooses "2" instead of "1" for the hash suffix, UUID schemeID and ProfileExecutionID,
        /// and picks the other of the two catalogue search addresses placed in the extension.
        /// </summary>
        public bool Simulacion { get; set; }
        /// <summary>
        /// File name, without extension, of the last XML saved by GenerarXML or
        /// GenerarXMLAutofactura.
        /// </summary>
        public string NameArchivo { get; set; }
        /// <summary>
        /// GenerarXML stores the signed bytes here as Base64. GenerarXMLAutofactura stores whatever
        /// the signing service returns in its XmlEnviado field.
        /// </summary>
        public string XmlEnviado { get; set; }
        /// <summary>
        /// These four totals go verbatim into LegalMonetaryTotal. _LineExtensionAmount and
        /// _PayableAmount are also concatenated into the hash input, so any change in their text
        /// formatting changes the hash.
        /// </summary>
        public String _LineExtensionAmount { get; set; }
        public String _PayableAmount { get; set; }
        public String _TaxInclusiveAmount { get; set; }
        public String _TaxExclusiveAmount { get; set; }
        /// <summary>
        /// Appears only inside the third note of the invoice.
        /// </summary>
        public String OrigenAdd { get; set; }

        /// <summary>
        /// Set by GenerarXMLAutofactura to the generated "fv…xml" name. GenerarXML takes its name
        /// as a parameter and leaves this unchanged.
        /// </summary>
        public String nombreXml { get; set; }

        /// <summary>
        /// agregarImpuesto maps each member to the two-digit tax code it stores; INCarbono to
        /// Soldicom map to 23 to 26.
        /// </summary>
        public enum TipoImpuesto { IVA, ImpoConsumo, ReteICA, ReteIVA, ReteFuente, INCarbono, INCombustibles, SobretasaCombus, Soldicom }

        /// <summary>
        /// que referencia una factura existente, que se niega mediante esta nota
        /// </summary>
        public String receiptdocumentreference { get; set; }

        /// <summary>
        /// Produces a single DespatchDocumentReference only when not blank.
        /// </summary>
        public String despatchdocumentreference { get; set; }

        /// <summary>
        /// Creates the empty product, tax and annex lists that the generators read, and defaults
        /// country and currency to "CO" and "COP". Proveedor, Cliente and Consecutivo are not set
        /// here, yet GenerarFactura dereferences them.
        /// </summary>
        public Factura(Resolucion agRes)
        {
            this.Resolucion = agRes;
            OtrosDocumentos = new List<String>();
            Impuestos = new List<Impuesto>();
            Productos = new List<Producto>();
            Observaciones = String.Empty;
            IdCountry = "CO";
            IdCurrency = "COP";
        }

        /// <summary>
        /// Returns the serialized invoice XML. On any exception it logs and returns the initial
        /// empty string, so callers parsing the result fail on the empty text. On success it also
        /// sets UUID and ImgCUFE as side effects.
        /// </summary>
        public String GenerarFactura()
        {
            String factStr = "";
            try
            {
                // Two extensions are built. The first carries the resolution data from Exportar;
                // the second holds a placeholder element "<u></u>" that GenerarXML and
                // GenerarXMLAutofactura strip from the text, leaving that extension's content
                // empty.
                List<UBLExtensionType> UBLExtension = new List<UBLExtensionType>();
                var factura = new InvoiceType();

                /*Construir CUFE*/

                //NumFac + FecFac + HorFac + ValFac + 01 + ValImp1 + 04 + ValImp2 + 03 + ValImp3 + ValTot + NitOFE + NumAdq + ClTec + 1
                String cadenaCUFE = Consecutivo.Trim() + FechaCargue.ToString("yyyy-MM-ddHH:mm:ssK") + _LineExtensionAmount + (Impuestos.Where(i => i.IdImpuesto.Equals("01")).Select(i => i.IdImpuesto + i.VrImpuesto).FirstOrDefault() ?? "010.00")
                        + (Impuestos.Where(i => i.IdImpuesto.Equals("04")).Select(i => i.IdImpuesto + i.VrImpuesto).FirstOrDefault() ?? "040.00")
                        + (Impuestos.Where(i => i.IdImpuesto.Equals("03")).Select(i => i.IdImpuesto + i.VrImpuesto).FirstOrDefault() ?? "030.00")
                        + _PayableAmount + Proveedor.Nit + this.Cliente.Nit
                        + (EsContingencia ? this.Resolucion.NombreSoftware : this.Resolucion.Clave) + (Simulacion ? "2" : "1");

                // The hash input above concatenates with no separators: Consecutivo, FechaCargue
                // as "yyyy-MM-ddHH:mm:ssK", _LineExtensionAmount, each of taxes 01, 04 and 03 as
                // code plus value, _PayableAmount, both Nits, then the software name in
                // contingency or the resolution Clave otherwise, and "1" or "2". A tax code
                // missing from Impuestos adds its code with "0.00". For example, with only IVA
                // 190.00 present, the tax part is "01190.00040.00030.00". Only the first entry
                // per code counts. The trailing "1"/"2" must stay in step with schemeID and
                // ProfileExecutionID.
                factura.UUID = new UUIDType()
                {
                    schemeName = EsContingencia ? "CUDE-SHA384" : "CUFE-SHA384",
                    schemeID = (Simulacion ? "2" : "1"),
                    Value = Cifrado.toSHA384(cadenaCUFE).ToLower()
                };

                // Exportar receives the trimmed consecutive, client Nit, load date, payable total,
                // the hash, a search address with the hash appended, the supplier fiscal ID type
                // and check digit, and TipDoc.
                UBLExtension.Add(new UBLExtensionType()
                {
                    ExtensionContent = this.Resolucion.Exportar(
                            Consecutivo.Trim(),
                            this.Cliente.Nit,
                            FechaCargue.ToString("yyyy-MM-dd"),
                            _PayableAmount,
                            factura.UUID.Value,
                            (Simulacion ? "https://catalogo-vpfe-hab.dian.gov.co/document/searchqr?documentkey="
                                : "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=")
                                + factura.UUID.Value,
                            DianStandares.getTipoIDFiscal(Proveedor.TipDoc),
                            Proveedor.DVNit,
                            TipDoc
                            )
                });

                XmlDocument XmlDoc = new XmlDocument();

                // A throwaway document supplies an XmlElement, because ExtensionContent is
                // assigned an element here rather than text.
                XmlDoc.LoadXml("<u></u>");
                UBLExtension.Add(new UBLExtensionType() { ExtensionContent = XmlDoc.DocumentElement });



                factura.UBLExtensions = UBLExtension.ToArray();
                factura.UBLVersionID = new UBLVersionIDType() { Value = "UBL 2.1" };
                // This first value comes from getTipoFactura and is what the tax totals and line
                // schemeIDs below see. It is overwritten with "10", "11" or "12" after the lines
                // are built.
                factura.CustomizationID = new CustomizationIDType() { Value = DianStandares.getTipoFactura(TipDoc, ModalidadFact) };
                factura.ProfileID = new ProfileIDType() { Value = "DIAN 2.1: Factura Electrónica de Venta" };
                factura.ProfileExecutionID = new ProfileExecutionIDType() { Value = Simulacion ? "2" : "1" };
                // Rebuilding the date from year, month and day, printing it as yyyy-MM-dd and
                // parsing it back leaves midnight of the load day. For example, a FechaCargue at
                // 14:30 gives that day at 00:00, while IssueTime below keeps the 14:30.
                factura.IssueDate = new IssueDateType() { Value = Convert.ToDateTime(new DateTime(FechaCargue.Year, FechaCargue.Month, FechaCargue.Day).ToString("yyyy-MM-dd")) };
                // Same HH:mm:ssK pattern as the time in the hash input. K adds the offset such as
                // -05:00 for a local DateTime, "Z" for UTC and nothing for an unspecified kind.
                factura.IssueTime = new IssueTimeType() { Value = FechaCargue.ToString("HH:mm:ssK") };

                // "03" when EsContingencia, otherwise "01", matching the CUDE/CUFE choice made for
                // the UUID scheme name.
                factura.InvoiceTypeCode = new InvoiceTypeCodeType() { Value = EsContingencia ? "03" : "01" };


                /*CUFE*/

                factura.ID = new IDType() { Value = Consecutivo };
                // The first note repeats the full hash input string. The second is null when
                // Observaciones is blank. The third joins nine fields with "-", so TipDoc "FV" and
                // NumInterno "7" give a note starting "FV-7-".
                factura.Note = new NoteType[]
                    {
                        new NoteType() { Value = cadenaCUFE }
                        , String.IsNullOrWhiteSpace(Observaciones) ? null : new NoteType(){ Value = Observaciones },
                        /*dato que agregaron por el tema de imprimir el formato anterior*/
                        new NoteType() { Value = TipDoc+"-"+NumInterno+"-"+IdCia+"-"+IdAge+"-"+this.Cliente.PrimerNombre+"-"+this.Cliente.Apellidos+"-"+OrigenAdd+"-"+this.VrIVA+"-"+this.VrIOtrosImp}
                    };// "Frase libre donde se pueden incluir observaciones generales"


                // Uses IdCurrency, which the constructor defaults to "COP". Any other value also
                // triggers the exchange-rate replacement further down.
                factura.DocumentCurrencyCode = new DocumentCurrencyCodeType() { Value = IdCurrency, listAgencyID = "6", listAgencyName = "United Nations Economic Commission for Europe", listID = "ISO 4217 Alpha" };

                // For the client Nit "830006051" the text is split on '-' and each piece becomes
                // its own reference, so "A1-A2" yields two references, A1 and A2. For any other
                // client the whole text is one reference.
                if (!String.IsNullOrWhiteSpace(receiptdocumentreference))
                {
                    /*notas de ajuste por devolucion*/
                    if (this.Cliente.Nit.Equals("830006051"))
                    {
                        String[] documentosWeb = receiptdocumentreference.Split('-');
                        List<DocumentReferenceType> doc = new List<DocumentReferenceType>();

                        foreach (String docu in documentosWeb)
                        {
                            doc.Add(new DocumentReferenceType()
                            {
                                ID = new IDType()
                                {
                                    Value = docu
                                }
                            });
                        }

                        factura.ReceiptDocumentReference = doc.ToArray();
                    }
                    else
                    {
                        factura.ReceiptDocumentReference = new DocumentReferenceType[1]
                    {
                            new DocumentReferenceType()
                            {
                                ID=new IDType(){Value= receiptdocumentreference }
                            }
                    };
                    }
                }


                // Counts the products added with agregarProducto, the same list that becomes
                // InvoiceLine.
                factura.LineCountNumeric = new LineCountNumericType() { Value = Productos.Count().ToString() };
                //AdditionalDocumentReference  (opcional)

                if (EsContingencia)
                {
                    // Only in contingency: references the document itself with Consecutivo, the
                    // date part of Fecha and type code "03".
                    factura.AdditionalDocumentReference = new DocumentReferenceType[]
                        {
                            new DocumentReferenceType()
                            {
                                ID= new IDType()
                                {
                                     schemeName = "Rango Contingencia",
                                     Value= Consecutivo
                                },
                                IssueDate=new IssueDateType()
                                {
                                    Value= Convert.ToDateTime(new DateTime(Fecha.Year, Fecha.Month, Fecha.Day).ToString("yyyy-MM-dd"))
                                },
                                DocumentTypeCode=new DocumentTypeCodeType()
                                {
                                    Value="03"
                                }
                            }
                        };
                }


                // One billing period from Fecha to FechaVence, both written with their time parts
                // as given.
                factura.InvoicePeriod = new PeriodType[1]
                {
                        new PeriodType()
                        {
                                StartDate=new StartDateType(){ Value = Fecha},
                                EndDate=new EndDateType(){ Value = FechaVence}
                        } //Grupo de informacion requerida para identificar el periodo de facturacion
                };


                if (!String.IsNullOrWhiteSpace(orderreference))
                {
                    factura.OrderReference = new OrderReferenceType()
                    {
                        ID = new IDType() { Value = orderreference }
                    };
                }


                if (!String.IsNullOrWhiteSpace(despatchdocumentreference))
                {
                    factura.DespatchDocumentReference = new DocumentReferenceType[]
                    {
                        new DocumentReferenceType()
                        {
                            ID=new IDType()
                            {
                                Value=despatchdocumentreference
                            }
                        }
                    };
                }




                // IdLocalidad is cut to its first 5 characters and PostalZone to 6; for example
                // "05001000" becomes "05001". A null in either makes Length throw, which ends
                // generation through the catch.
                factura.AccountingSupplierParty = new SupplierPartyType()//Grupo de información del proveedor de la Factura Electrónica de Venta
                {
                    AdditionalAccountID = new AdditionalAccountIDType[]//Debe corresponder al tipo de Persona (Persona Jurídica o Persona Natural)
                        {
                            new AdditionalAccountIDType()
                            {Value=Proveedor.TipPersonaJ}
                        },
                    Party = new PartyType() //Grupo de información del Proveedor
                    {
                        PartyName = new PartyNameType[1] //Grupo de información del nombre comercial del proveedor
                            {
                                new PartyNameType()
                                {
                                    // The trade name comes from NombreComercial on the Factura,
                                    // while the registration names below use
                                    // Proveedor.RazonSocial.
                                    Name=new NameType1()
                                    {
                                        Value=NombreComercial //Razón Social del Proveedor
                                    }
                                }
                            },
                        PhysicalLocation = new LocationType1() //Grupo de información de la dirección física del proveedor
                        {
                            Address = new AddressType() //Información de la dirección de la localidad
                            {
                                ID = new IDType()
                                {
                                    Value = Proveedor.IdLocalidad.Length > 5 ? Proveedor.IdLocalidad.Substring(0, 5) :Proveedor.IdLocalidad //Código postal codificado de acuerdo a la norma ISO 3166 en la que la nomenclatura alfabética internacional es de una sola sílaba Si la codificación no es posible, se suministra en el campo cbc:PostalZone Dane colombia
                                },
                                PostalZone = new PostalZoneType()
                                {
                                    Value=
                                    Proveedor.PostalZone.Length > 6 ? Proveedor.PostalZone.Substring(0, 6) : Proveedor.PostalZone //Textbox Codigo dian porque es otra columna
                                },
                                CountrySubentity = new CountrySubentityType() { Value = Proveedor.Departamento },//Dato no obligatorio según DIAN
                                CountrySubentityCode = new CountrySubentityCodeType() { Value = Proveedor.IdDepartamento },//Dato no obligatorio según DIAN
                                CityName = new CityNameType() { Value = Proveedor.Localidad },
                                AddressLine = new AddressLineType[1]
                                {
                                    new AddressLineType()
                                    {
                                        Line = new LineType()//Dirección Fiscal del Proveedor 		DIANDato 189 								Para suministrar información adicional de la localidad
                                        {
                                            Value=Proveedor.Direccion
                                        }
                                    }
                                },
                                Country = new CountryType() //Información de país
                                {
                                    IdentificationCode = new IdentificationCodeType() { Value = Proveedor.CodPaisISO },
                                    Name = new NameType1() { Value = Proveedor.Pais, languageID = "es" }
                                }

                            }
                        },

                        PartyLegalEntity = new PartyLegalEntityType[1]//Grupo de información legal del Proveedor
                        {
                                new PartyLegalEntityType()
                                {
                                    // CorporateRegistrationScheme carries the resolution Prefijo,
                                    // not a registration number.
                                    RegistrationName = new RegistrationNameType()//Nombre legal del proveedor
                                    {
                                        Value = Proveedor.RazonSocial
                                    },
                                    CompanyID=new CompanyIDType()//Identificador de la compañía inscrita ([13, 14] = Número de Identificación Tributario)
                                    {
                                        schemeAgencyID="195",
                                        schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                        schemeID=Proveedor.DVNit,
                                        schemeName=DianStandares.getTipoIDFiscal(Proveedor.TipDoc),
                                        Value=Proveedor.Nit
                                    },
                                    CorporateRegistrationScheme=new CorporateRegistrationSchemeType()
                                    {
                                        ID=new IDType()
                                        {
                                            Value=this.Resolucion.Prefijo
                                        }
                                    }

                                }
                        },
                        PartyTaxScheme = new PartyTaxSchemeType[1]//Grupo de información tributaria del Proveedor
                        {
                            new PartyTaxSchemeType()
                            {
                                // A blank TaxLevelCode falls back to "R-99-PN" and a blank list
                                // name falls back to "49". The tax scheme is fixed to 01 IVA for
                                // the supplier.
                                RegistrationName=new RegistrationNameType()
                                {
                                    Value=Proveedor.RazonSocial
                                },

                                CompanyID=new CompanyIDType()//Identificador de la compañía inscrita ([13, 14] = Número de Identificación Tributario)
                                {
                                    schemeAgencyID="195",
                                    schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                    schemeID=Proveedor.DVNit,
                                    schemeName=DianStandares.getTipoIDFiscal(Proveedor.TipDoc),
                                    Value=Proveedor.Nit
                                },
                                TaxLevelCode=new TaxLevelCodeType()
                                {
                                    Value=string.IsNullOrWhiteSpace(Proveedor.TaxLevelCode)?"R-99-PN": Proveedor.TaxLevelCode,
                                    listName=!String.IsNullOrWhiteSpace(Proveedor.TaxLevelCodeLName)?Proveedor.TaxLevelCodeLName:"49"
                                },
                                RegistrationAddress=new AddressType()
                                {
                                    ID=new IDType()
                                    {
                                         Value= Proveedor.IdLocalidad.Length > 5 ? Proveedor.IdLocalidad.Substring(0, 5) : Proveedor.IdLocalidad //Código postal codificado de acuerdo a la norma ISO 3166 en la que la nomenclatura alfabética internacional es de una sola sílaba Si la codificación no es posible, se suministra en el campo cbc:PostalZone
                                    },
                                    CityName=new CityNameType()
                                    {
                                        Value=Proveedor.Localidad
                                    },
                                    PostalZone=new PostalZoneType()
                                    {
                                        Value=Proveedor.PostalZone.Length > 6 ? Proveedor.PostalZone.Substring(0, 6) : Proveedor.PostalZone//Textbox Codigo dian porque es otra columna
                                    },
                                    CountrySubentity=new CountrySubentityType() //Departamento
                                    {
                                        Value=Proveedor.Departamento
                                    },
                                    CountrySubentityCode= new CountrySubentityCodeType()
                                    {
                                            Value=Proveedor.IdDepartamento
                                    },
                                    AddressLine = new AddressLineType[1]
                                    {
                                        new AddressLineType()
                                        {
                                            Line = new LineType()
                                            {
                                                Value=Proveedor.Direccion
                                            }
                                        }

                                    },
                                    Country=new CountryType() //Información de Pais
                                    {
                                        IdentificationCode = new IdentificationCodeType() { Value = Proveedor.CodPaisISO },
                                        Name = new NameType1() { Value = Proveedor.Pais, languageID = "es" }
                                    }
                                },
                                TaxScheme=new TaxSchemeType()//Tax Scheme 	DIANDato 193 	TaxCategory/TaxScheme 	2 	1 	1 	Esquema de impuesto del proveedor. (01 = IVA)
                                {
                                    ID=new IDType(){ Value="01"},
                                    Name=new NameType1(){ Value="IVA"}
                                }
                            }
                        },
                        Contact = new ContactType()//Información de contacto del Proveedor
                        {
                            Note = new NoteType[1] 
                            {
                                new NoteType()
                                {
                                    // The contact note is a fixed text, and Telefax repeats the
                                    // telephone number.
                                    Value = "Datos de Supplier"
                                }
                            },
                            Name = new NameType1()//Nombre del contacto
                            {
                                Value=Proveedor.RazonSocial
                            },
                            Telephone = new TelephoneType()//Teléfono del contacto
                            {
                                Value=Proveedor.Telefono
                            },
                            Telefax = new TelefaxType()//Fax del contacto
                            {
                                Value=Proveedor.Telefono
                            },
                            ElectronicMail = new ElectronicMailType()  //Correo Eltrónico del contacto
                            {
                                Value=Proveedor.Email
                            }
                        }
                    }
                };

                // The client Nit "222222222222" changes several fields: AdditionalAccountID "2",
                // no PhysicalLocation or RegistrationAddress, registration name "consumidor
                // final", schemeName "13", the default tax level and tax scheme "ZZ" "No aplica".
                // PartyIdentification and PartyLegalEntity still use the real Cliente data.
                factura.AccountingCustomerParty = new CustomerPartyType() //Información de del Cliente.
                {
                    AdditionalAccountID = new AdditionalAccountIDType[1]//Información del tipo de Persona (Jurídica o Natural))
                    {
                        new AdditionalAccountIDType()
                        {
                            Value=
                                           this.Cliente.Nit.Equals("222222222222") ? "2" : this.Cliente.TipPersonaJ  //Código fijo de Persona Natural o Jurídica 	Diseñado por DIAN 	TipoCodigo 		 	 	 	2 = Persona Natural ,,El tipo de Cliente 1 = Persona Jurídica. Lo puede consultar en  http://www.dian.gov.co/descargas/Muisca/Tablas_referencia_v2_0/listaTipoPersona.gc

                        }
                    },

                    Party = new PartyType() //Información de identificación del cliente
                    {
                        PartyIdentification = new PartyIdentificationType[1]
                        {
                            new PartyIdentificationType()
                            {
                                // schemeID carries the check digit and schemeName the fiscal ID
                                // type mapped from Cliente.TipDoc.
                                ID=new IDType() //Información de identificación del cliente
                                {
                                    schemeAgencyID="195",
                                    schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                    schemeID=this.Cliente.DVNit, //DV cuando es nit.
                                    schemeName= DianStandares.getTipoIDFiscal(this.Cliente.TipDoc), //Tipo de documento de plataforma FA
                                    Value=this.Cliente.Nit
                                }
                            }
                        },
                        PartyName = new PartyNameType[1] //Grupo de información del nombre del cliente
                        {
                            new PartyNameType()
                            {
                                Name=new NameType1()//Nombre de identificación del cliente
                                {
                                    Value=this.Cliente.RazonSocial
                                }
                            }
                        },
                        PhysicalLocation = this.Cliente.Nit.Equals("222222222222") ? null : new LocationType1() //Grupo de información de la dirección física del cliente
                        {
                            Address = new AddressType() //Información del cliente
                            {
                                ID = new IDType() //Información del país codificado ISO 3166 en Alpha 2
                                {
                                    Value = this.Cliente.IdLocalidad.Length > 5 ? this.Cliente.IdLocalidad.Substring(0, 5) : this.Cliente.IdLocalidad //Código postal codificado de acuerdo a la norma ISO 3166 en la que la nomenclatura alfabética internacional es de una sola sílaba Si la codificación no es posible, se suministra en el campo cbc:PostalZone
                                },
                                PostalZone = new PostalZoneType() //Código Postal.
                                {
                                    Value=this.Cliente.PostalZone.Length > 6 ? this.Cliente.PostalZone.Substring(0, 6) : this.Cliente.PostalZone
                                },
                                CountrySubentity = new CountrySubentityType() //Departamento.
                                {
                                    Value=this.Cliente.Departamento
                                },
                                CountrySubentityCode = new CountrySubentityCodeType() //Departamento.
                                {
                                    Value = this.Cliente.IdDepartamento//Dato no obligatorio según DIAN
                                },
                                 CityName = new CityNameType() //Ciudad.
                                {
                                     Value=this.Cliente.Localidad //Textbox Codigo dian porque es otra columna
                                },
                                AddressLine = new AddressLineType[1]
                                {
                                    new AddressLineType()
                                    {
                                        Line = new LineType()    //Dirección del cliente;                            					 
                                        {
                                            Value=this.Cliente.Direccion
                                        }
                                    }

                                },
                                Country = new CountryType() //Grupo de información del país del cliente
                                {
                                    IdentificationCode = new IdentificationCodeType() //Información del país codificado ISO 3166 en Alpha 2
                                    {
                                        Value = this.Cliente.CodPaisISO  //Codigo ISO del pais dos dígitos.
                                    },
                                    Name = new NameType1() //Nombre del país							                            								                                																		
                                    {
                                        Value = this.Cliente.Pais, //Información del pais
                                        languageID = "es"
                                    }
                                }
                            }
                        },
                        PartyTaxScheme = new PartyTaxSchemeType[1]//Grupo de información tributario del cliente
                        {
                            new PartyTaxSchemeType()
                            {
                                // For the "222222222222" Nit, both TaxLevelCode fields take their
                                // defaults even when Cliente has values.
                                RegistrationName=new RegistrationNameType() //Nombre legal del cliente
                                {
                                    Value= this.Cliente.Nit.Equals("222222222222")? "consumidor final": this.Cliente.RazonSocial
                                },
                                CompanyID=new CompanyIDType() //"Identificador de la compañía inscrita ([13, 14] = Número de Identificación Tributario)
                                {
                                    schemeAgencyID="195",
                                    schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                    schemeID=this.Cliente.DVNit,
                                    schemeName= this.Cliente.Nit.Equals("222222222222")?"13" : DianStandares.getTipoIDFiscal(this.Cliente.TipDoc),
                                    Value=this.Cliente.Nit
                                },
                                TaxLevelCode= new TaxLevelCodeType()
                                {
                                    Value=!String.IsNullOrWhiteSpace(this.Cliente.TaxLevelCode) && !this.Cliente.Nit.Equals("222222222222")?this.Cliente.TaxLevelCode : "R-99-PN",
                                    listName=!String.IsNullOrWhiteSpace(this.Cliente.TaxLevelCodeLName) && !this.Cliente.Nit.Equals("222222222222")?this.Cliente.TaxLevelCodeLName : "49"
                                },
                                RegistrationAddress=this.Cliente.Nit.Equals("222222222222")?null: new AddressType()
                                {
                                    ID=new IDType()
                                    {
                                         Value= this.Cliente.IdLocalidad.Length > 5 ? this.Cliente.IdLocalidad.Substring(0, 5) : this.Cliente.IdLocalidad //Código postal codificado de acuerdo a la norma ISO 3166 en la que la nomenclatura alfabética internacional es de una sola sílaba Si la codificación no es posible, se suministra en el campo cbc:PostalZone
                                    },
                                    PostalZone=new PostalZoneType()
                                    {
                                        Value= this.Cliente.PostalZone.Length > 6 ? this.Cliente.PostalZone.Substring(0, 6) : this.Cliente.PostalZone
                                    },                        
                                    CityName=new CityNameType()
                                    {
                                        Value=this.Cliente.Localidad
                                    },
                                    CountrySubentity=new CountrySubentityType() //Departamento
                                    {
                                        Value=this.Cliente.Departamento
                                    },
                                    CountrySubentityCode= new CountrySubentityCodeType()
                                    {
                                            Value=this.Cliente.IdDepartamento
                                    },
                                    AddressLine = new AddressLineType[1]
                                    {
                                        new AddressLineType()
                                        {
                                            Line = new LineType()   
                                            {
                                                Value=this.Cliente.Direccion
                                            }
                                        }

                                    },
                                    Country=new CountryType() //Información de país
                                    {
                                        IdentificationCode = new IdentificationCodeType() { Value =  this.Cliente.CodPaisISO },
                                        Name = new NameType1() { Value = this.Cliente.Pais, languageID = "es" }
                                    }
                                },
                                TaxScheme=new TaxSchemeType() //Grupo de información del tributo
                                {                        
                                    ID=new IDType()//Identificador del tributo 	DIANDato 175 	TaxCategory/TaxScheme 	2 	1 	1 	Esquema de impuesto del cliente. (01 = IVA)
                                    {
                                        Value= this.Cliente.Nit.Equals("222222222222")?"ZZ": "01"
                                    },
                                    Name= new NameType1()//Nombre del tributo 		DIANDato 176 	TaxCategory/TaxScheme 	2 	0..1 	1 	Nombre "
                                    {
                                        Value= this.Cliente.Nit.Equals("222222222222")?"No aplica":"IVA"
                                    }
                                }

                            }
                        },
                        PartyLegalEntity = new PartyLegalEntityType[]
                        {
                            new PartyLegalEntityType()
                            {
                                RegistrationName = new RegistrationNameType()
                                {
                                    Value=this.Cliente.RazonSocial
                                },
                                CompanyID=new CompanyIDType()
                                {
                                    schemeAgencyID="195",
                                    schemeAgencyName="CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)",
                                    schemeID=this.Cliente.DVNit,
                                    schemeName= DianStandares.getTipoIDFiscal(this.Cliente.TipDoc),
                                    Value=this.Cliente.Nit
                                }
                            }
                        },
                        Contact = new ContactType() //Datos de contacto del cliente.
                        {
                            Name = new NameType1()  //Nombre del contacto
                            {
                                Value=this.Cliente.PrimerNombre + " " + this.Cliente.Apellidos
                            },
                            Telephone = new TelephoneType() //Teléfono del contacto 
                            {
                                Value=this.Cliente.Telefono+"-"+this.Cliente.Celular
                            },
                            Telefax = new TelefaxType() //Información de fax del contacto
                            {
                                Value = this.Cliente.Telefono + "-" + this.Cliente.Celular
                            },
                            ElectronicMail = new ElectronicMailType() //Información del correo electrónico del contacto
                            {
                                Value=this.Cliente.Email
                                      + (
                                            this.Cliente.EmailsContacts != null
                                            && this.Cliente.EmailsContacts.Count > 0
                                            ? ";" + String.Join(";", this.Cliente.EmailsContacts.Values) : String.Empty
                                        )//Si hay correos se agregan.
                            }
                        }
                    }
                };


                // A single payment-means entry: the FormaPago number serves as both ID and
                // PaymentID, and its due date is FechaVence.
                factura.PaymentMeans = new PaymentMeansType[]
                {
                            new PaymentMeansType()
                            {
                                ID=new IDType()
                                {
                                    Value=this.FormaPago.ToString()
                                },
                                PaymentMeansCode=new PaymentMeansCodeType()
                                {
                                    Value=this.MedioPago.ToString()
                                },
                                PaymentDueDate= new PaymentDueDateType()
                                {
                                     Value=FechaVence
                                },
                                PaymentID=new PaymentIDType[]
                                {
                                    new PaymentIDType()
                                    {
                                        Value=this.FormaPago.ToString()
                                    }
                                }
                            }
                };


                // A neutral COP-to-COP rate of 1 that stays in place for peso invoices and is
                // replaced for other currencies after the lines are built.
                factura.PaymentExchangeRate = new ExchangeRateType()//Tasa de orecio de referencia de US Dolar sobre el peso colombiano
                {
                    SourceCurrencyCode = new SourceCurrencyCodeType() { Value = "COP" },
                    SourceCurrencyBaseRate = new SourceCurrencyBaseRateType() { Value = "1.00" },
                    TargetCurrencyCode = new TargetCurrencyCodeType() { Value = "COP" },
                    TargetCurrencyBaseRate = new TargetCurrencyBaseRateType() { Value = "1.00" },
                    CalculationRate = new CalculationRateType() { Value = "1.000000" }
                };

                // Global allowances or charges are emitted only when either parsed amount is above
                // zero. Both the discount and the charge, with their rates and the line total as
                // base, go to getDctoOrCargo.
                factura.AllowanceCharge = (Cadena.ConvertToDecimal(VrDescuentos) > 0.0m || Cadena.ConvertToDecimal(VrCargos) > 0.0m) ? DianStandares.getDctoOrCargo(VrDescuentos, TarifaDctoGlobal, VrCargos, TarifaCargoGlobal, IdCurrency, _LineExtensionAmount) : null;

                // Invoice tax totals come from the per-line tax lists, not from Impuestos, which
                // only feeds the hash. Codes 05, 06, 07 and zero values are excluded and the rest
                // grouped by code. For example, IVA 19.00 and 38.00 on two lines plus code 04 at
                // 8.00 give two TaxTotals, one with two entries.
                List<TaxTotalType> totalesImpuesto = new List<TaxTotalType>();
                Productos.SelectMany(sm => sm.ImpuestosPorItem.Where(im => im.IdImpuesto != "05" && im.IdImpuesto != "06" && im.IdImpuesto != "07" && Cadena.ConvertToDecimal(im.VrImpuesto) > 0.0m)).ToList().GroupBy(i => i.IdImpuesto)
                .Select(grp => grp.ToList()).ToList().ForEach(r=> {
                    // Each group goes to DianStandares.getTaxtTotal with the provisional
                    // CustomizationID and the currency.
                    totalesImpuesto.Add(DianStandares.getTaxtTotal(r,factura.CustomizationID.Value, this.IdCurrency));
                });

                factura.TaxTotal = totalesImpuesto.ToArray();

                 // The list is reused for withholdings, so the TaxTotal array above must be taken
                 // before this reset.
                 totalesImpuesto = new List<TaxTotalType>();

                // Codes 05, 06 and 07 with positive values become withholding totals, grouped by
                // code the same way. Each line below splits its own taxes with the same rule.
                Productos.SelectMany(sm => sm.ImpuestosPorItem.Where(im => (im.IdImpuesto == "05" || im.IdImpuesto=="06" || im.IdImpuesto=="07") && Convert.ToDecimal(im.VrImpuesto) > 0.0m)).ToList().GroupBy(i => i.IdImpuesto)
                .Select(grp => grp.ToList()).ToList().ForEach(r => {
                    totalesImpuesto.Add(DianStandares.getTaxtTotal(r, factura.CustomizationID.Value, this.IdCurrency));
                });

                // Left unset when no line has a positive withholding, so the element is omitted.
                if (totalesImpuesto.Count > 0) factura.WithholdingTaxTotal = totalesImpuesto.ToArray();


                // All totals are written as the caller's strings. Descuentos, cargos and abonos
                // are not recomputed from the lines.
                factura.LegalMonetaryTotal = new MonetaryTotalType()//Información de totales legales
                {
                    LineExtensionAmount = new LineExtensionAmountType() { currencyID = IdCurrency, Value = _LineExtensionAmount },
                    TaxExclusiveAmount = new TaxExclusiveAmountType() { currencyID = IdCurrency, Value = _TaxExclusiveAmount },
                    TaxInclusiveAmount = new TaxInclusiveAmountType() { currencyID = IdCurrency, Value = _TaxInclusiveAmount },
                    AllowanceTotalAmount = new AllowanceTotalAmountType() { currencyID = IdCurrency, Value = this.VrDescuentos },
                    ChargeTotalAmount = new ChargeTotalAmountType() { currencyID = IdCurrency, Value = this.VrCargos },
                    PrepaidAmount = new PrepaidAmountType() { currencyID = IdCurrency, Value = this.VrAbonos },
                    PayableAmount = new PayableAmountType() { currencyID = IdCurrency, Value = _PayableAmount }
                };

                //Producto
                factura.InvoiceLine = Productos.Select(r => new InvoiceLineType()
                {
                    ID = new IDType()
                    {
                        Value = r.IdItem,
                        schemeID = DianStandares.getTipoFactura(TipDoc,ModalidadFact).Equals("12")?"1":"0"
                    },
                    InvoicedQuantity = new InvoicedQuantityType()//Cantidad facturada
                    {
                        Value = r.Salidas,
                        unitCode = r.UnidadPdcto.ToUpper().Equals("UND") ? "94" : r.UnidadPdcto.ToUpper()
                    },
                    LineExtensionAmount = new LineExtensionAmountType() { currencyID = IdCurrency, Value = r.VrNetoItem },
                    FreeOfChargeIndicator = new FreeOfChargeIndicatorType()
                    {
                        Value =  r.EsObsequio
                    },
                    PricingReference = !r.EsObsequio? null: new PricingReferenceType()
                    {
                        AlternativeConditionPrice=new PriceType[]
                        {
                            new PriceType()
                            {
                                 // Gift lines carry their gross unit price here as a reference
                                 // price with type code "01", while their Price amount is written
                                 // as "0.00". A line's unit "UND" becomes "94" and any other unit
                                 // is uppercased, as in "kgm" to "KGM".
                                 PriceAmount=new PriceAmountType()
                                 {
                                     currencyID=IdCurrency,
                                     Value=r.VrUnitarioBruto
                                 },
                                 PriceTypeCode=new PriceTypeCodeType()
                                 {
                                      Value="01"
                                 }
                            }
                        }
                    },

                    DocumentReference = new DocumentReferenceType[1] {
                        new DocumentReferenceType(){
                         // IdProducto is written three times: as the line's document reference, as
                         // additional information and as the standard item identification.
                         ID=new IDType()
                            {
                                Value=r.IdProducto
                            }
                        }
                    },

                    Item = new ItemType()//Grupo de información de cada línea
                    {
                        Description = new DescriptionType[1] //Descripción del item
                        {
                            new DescriptionType()
                            {
                                // AdditionalItemProperty is built from the line's Remesa list by
                                // getItemPropertyAdic. The line ID schemeID is "1" only when
                                // getTipoFactura returns "12".
                                Value = r.Descripcion
                            }
                        },
                        AdditionalInformation= new AdditionalInformationType[]{ new AdditionalInformationType() { Value = r.IdProducto } },

                        AdditionalItemProperty= DianStandares.getItemPropertyAdic(r.Remesa),

                        StandardItemIdentification = new ItemIdentificationType()//Identificación estandar del item
                        {
                            ID = new IDType()
                            {
                                Value = r.IdProducto //Si lo hay
                            }
                        },
                        InformationContentProviderParty=r.MandatarioItem == null || r.MandatarioItem.Id == "0"  ? null : new PartyType() {
                            PowerOfAttorney=new PowerOfAttorneyType[]
                            {
                                new PowerOfAttorneyType()
                                {
                                    // The agent party is added only when MandatarioItem exists and
                                    // its Id is not "0"; schemeID and schemeName both carry its
                                    // mapped fiscal ID type.
                                    AgentParty=new PartyType()
                                    {
                                         PartyIdentification=new PartyIdentificationType[]
                                         {
                                             new PartyIdentificationType()
                                             {
                                                 ID=new IDType()
                                                 {
                                                     Value=r.MandatarioItem.Id,
                                                     schemeAgencyID="195",
                                                     schemeID=DianStandares.getTipoIDFiscal(r.MandatarioItem.TipDoc),
                                                     schemeName=DianStandares.getTipoIDFiscal(r.MandatarioItem.TipDoc)
                                                 }
                                             }
                                         }
                                    }
                                }
                            }
                        }
                    },



                    Price = new PriceType()//Grupo de información de PRECIOS
                    {
                        PriceAmount = new PriceAmountType() { currencyID = IdCurrency, Value = r.EsObsequio?"0.00": r.VrUnitarioBruto },
                        BaseQuantity = new BaseQuantityType() { Value = r.Salidas, unitCode = r.UnidadPdcto.ToUpper().Equals("UND") ? "94" : r.UnidadPdcto.ToUpper() }
                    },
                    AllowanceCharge = r.VrDctoItem != "0.00" ? new AllowanceChargeType[]//Descuentos por línea
                    {
                           new AllowanceChargeType()
                           {
                               // A line discount is emitted unless VrDctoItem is exactly the text
                               // "0.00". It reuses the line IdItem as its ID, and its base is
                               // quantity times gross unit price, zero for gifts. For example, 3 ×
                               // 1500.00 gives 4500 before RedondeoDianFin.
                               ID=new IDType()
                                {
                                    Value= r.IdItem//Consecutivo único para cada descuento o cargo informado
                               },
                               ChargeIndicator=new ChargeIndicatorType()
                               {
                                   Value= false //true: Cargo false: Descuento
                               },
                               MultiplierFactorNumeric=new MultiplierFactorNumericType()
                               {
                                   Value= r.TarifaDcto // Tasa del descuento aplicado
                               },
                               Amount= new AmountType2()// Valor del descuento aplicado
                               {
                                   Value= r.VrDctoItem,
                                   currencyID= IdCurrency
                               },
                               BaseAmount= new BaseAmountType()// Valor base del descuento aplicado
                               {
                                   Value= Cadena.RedondeoDianFin((Cadena.ConvertToDecimal(r.Salidas) * Cadena.ConvertToDecimal(r.EsObsequio?"0.00":r.VrUnitarioBruto))),
                                   currencyID= IdCurrency
                               }
                           }
                    } : null,

                    TaxTotal=DianStandares.getTaxtTotalILine(r, r.ImpuestosPorItem.Where(im=> im.IdImpuesto != "05" && im.IdImpuesto != "06" && im.IdImpuesto != "07" && Convert.ToDecimal(im.VrImpuesto) > 0.0m).ToList(), factura.CustomizationID.Value, this.IdCurrency),
                    WithholdingTaxTotal = DianStandares.getTaxtTotalILine(r, r.ImpuestosPorItem.Where(im => (im.IdImpuesto == "05" || im.IdImpuesto=="06" || im.IdImpuesto=="07") && Convert.ToDecimal(im.VrImpuesto) > 0.0m).ToList(), factura.CustomizationID.Value, this.IdCurrency)
                }).ToArray();

                // For a foreign currency the rate converts the document currency into COP at
                // TasaRealUS, dated with Fecha. Inside this branch the target is always COP.
                if (IdCurrency != "COP")
                {
                    factura.PaymentExchangeRate = new ExchangeRateType()
                    {
                        SourceCurrencyCode = new SourceCurrencyCodeType() { Value = factura.DocumentCurrencyCode.Value },
                        SourceCurrencyBaseRate = new SourceCurrencyBaseRateType() { Value = "1.00" },
                        TargetCurrencyCode = new TargetCurrencyCodeType() { Value = this.IdCurrency != "COP" ? "COP" : this.IdCurrency },
                        TargetCurrencyBaseRate = new TargetCurrencyBaseRateType() { Value = "1.00" },
                        CalculationRate = new CalculationRateType() { Value = TasaRealUS.convertirDecimalAString() },
                        Date = new DateType1() { Value = this.Fecha }
                    };
                }

                // Final type: "12" for transport mode when some line has remesas, else "11" when
                // any line has a non-null MandatarioItem, else "10". The change happens after the
                // tax totals and line IDs were built with the earlier value.
                if (ModalidadFact.ToLower() == "transporte" && this.Productos.Any(r => r.Remesa != null && r.Remesa.Count > 0)) factura.CustomizationID.Value = "12";
                else factura.CustomizationID.Value = Productos.Any(p => p.MandatarioItem != null) ? "11" : "10";


                // Exposes the hash to callers through the public UUID property.
                UUID = factura.UUID.Value;

                /*Generacion de QR*/

                QrEncoder qrEncoder = new QrEncoder(ErrorCorrectionLevel.L);
                QrCode qrCode;

                // Each QR text field is on its own line: number, date, time, supplier and client
                // Nits, line total, VrIVA, VrIOtrosImp, payable total and the hash.
                var cadenaQR = new StringBuilder();



                cadenaQR.Append(
                "NumFac: " + factura.ID.Value + Environment.NewLine +
                "FecFac: " + factura.IssueDate.Value.ToString("yyyy-MM-dd") + Environment.NewLine +
                "Hora: " + factura.IssueTime.Value + Environment.NewLine +
                "NitFac: " + this.Proveedor.Nit + Environment.NewLine +
                "DocAdq: " + this.Cliente.Nit + Environment.NewLine +
                "ValFac: " + factura.LegalMonetaryTotal.LineExtensionAmount.Value + Environment.NewLine +
                "ValIva: " + VrIVA + Environment.NewLine +
                "ValOtroIm: " + VrIOtrosImp + Environment.NewLine +
                "ValTolFac: " + factura.LegalMonetaryTotal.PayableAmount.Value + Environment.NewLine +
                "CUFE: " + factura.UUID.Value);

                // The Boolean result is not checked. If encoding fails, qrCode stays null and
                // reading its Matrix throws, which the catch logs before returning the empty
                // string.
                qrEncoder.TryEncode(cadenaQR.ToString(), out qrCode);

                // Renders at a fixed 500 pixels. The quiet zone given as two modules is then
                // raised to four.
                var fcs = new FixedCodeSize(500, QuietZoneModules.Two);
                fcs.QuietZoneModules = QuietZoneModules.Four;

                // Black modules on white are written to memory as PNG, and the Base64 of those
                // bytes becomes ImgCUFE.
                var renderer = new GraphicsRenderer(fcs, System.Drawing.Brushes.Black, System.Drawing.Brushes.White);
                MemoryStream msQR = new MemoryStream();
                renderer.WriteToStream(qrCode.Matrix, ImageFormat.Png, msQR);
                this.ImgCUFE = Convert.ToBase64String(msQR.ToArray());

                // Serialization runs last, after CustomizationID, UUID and the QR are final.
                // Callers replace "utf-16" in this text with "utf-8".
                factStr = XML.Serializar<InvoiceType>(factura, TipDoc, true).OuterXml;
            }
            catch (Exception w)
            {
                // Errors are logged and swallowed here, so failures show up only as an empty
                // return value.
                Funciones.LogWeb.escribirError(w);
                LogWeb.write();
            }
            return factStr;
        }

        /// <summary>
        /// Saves the invoice under a "FactInvoice" folder, with a per-supplier subfolder when
        /// pathCertifcado is given, and has it signed by the local service. It returns the file
        /// path and rethrows any failure after logging it.
        /// </summary>
        public String GenerarXMLAutofactura(String agDirectory = null, String pathCertifcado=null)
        {
            // The folder name is appended without a separator, so the base directory must end with
            // one; for example "C:\App\" plus supplier 900 gives "C:\App\FactInvoice\900".
            var path = String.IsNullOrEmpty(agDirectory) ? ContratoComponentes.Funciones.getMainDirectory() : agDirectory;
            path += String.IsNullOrWhiteSpace(pathCertifcado) ? "FactInvoice" : "FactInvoice\\" + this.Proveedor.Nit;
            // The folder must already exist, because listing it happens before CreateDirectory.
            // When it holds more than 10 XML files, all of them are deleted; 10 or fewer are kept.
            var FilesInDir = Directory.GetFiles(path, "*.xml");
            if (FilesInDir.Count() > 10)
            {
                foreach (String file in FilesInDir)
                {
                    File.Delete(file);
                }
            }

            try
            {
                // Swaps the encoding in the declaration and removes both forms of the placeholder
                // element. If GenerarFactura returned an empty string, Parse throws and the catch
                // rethrows.
                var content=GenerarFactura().Replace("utf-16", "utf-8").Replace("<u></u>","").Replace("<u xmlns=\"\"></u>","");
                var xDocument=XDocument.Parse(content);

                // Replaces the declaration with version 1.0, UTF-8 and standalone "no" before
                // saving.
                xDocument.Declaration = new XDeclaration("1.0", "UTF-8", "no");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);

                // The name is "fv", the padded NitFacturadorE, "000", the last two digits of the
                // current year and the consecutive without its prefix padded to 15. For example,
                // prefix "SETT" and Consecutivo "SETT15" contribute "15" before padding.
                nombreXml = "fv"+
                    Cadena.llenarCeroIzqDer(this.NitFacturadorE,10)+
                    "000"+
                    DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2)+
                    Cadena.llenarCeroIzqDer(this.Resolucion.Prefijo != null && !string.IsNullOrWhiteSpace(this.Resolucion.Prefijo)? this.Consecutivo.Replace(this.Resolucion.Prefijo,""):this.Consecutivo,15)+
                    ".xml";

                // Joined with a backslash here, unlike the folder name above.
                path = path+"\\"+nombreXml;
                // Forces a full collection and waits for pending finalizers before every save,
                // which blocks the caller meanwhile.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                // OmitDuplicateNamespaces drops repeated namespace declarations from the saved
                // file.
                xDocument.Save(path, SaveOptions.OmitDuplicateNamespaces);

                NameArchivo = System.IO.Path.GetFileNameWithoutExtension(path);



                // Without pathCertifcado the certificate is "Library\Certificado.p12" under the
                // base directory, as in the notes and payroll.
                String jsonResultFirma = ConsumirWSFirmarFactura(this.CertificadoClave, path, pathCertifcado ?? (String.IsNullOrEmpty(agDirectory) ? ContratoComponentes.Funciones.getMainDirectory() : agDirectory) + "Library\\Certificado.p12");
                // A response that is not JSON of the expected shape makes deserialization throw,
                // which the catch logs and rethrows.
                ResFirmaFactura rff = JsonConvert.DeserializeObject<ResFirmaFactura>(jsonResultFirma);

                // A null Error means the service signed the file. Otherwise the throw sends the
                // message to the log and the caller, and XmlEnviado keeps its previous value.
                if (rff.Error == null)
                {
                    this.XmlEnviado = rff.XmlEnviado;
                }
                else
                {
                    throw new Exception(rff.Error);
                }
            }
            catch (Exception w)
            {
                Funciones.LogWeb.escribirError(w);
                LogWeb.write();
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            // The full path of the saved file, which the service was asked to sign.
            return path;
        }


        /// <summary>
        /// POSTs a JSON object with the keys certificadoClave, fileInfo and pathCertifcado to a
        /// local signing endpoint and returns the raw response body. A non-success HTTP status
        /// makes GetResponse throw a WebException.
        /// </summary>
        public String ConsumirWSFirmarFactura(String certificadoClave, String fileInfo, String pathCertificado)
        {
            //url del servicio
           string urlService = "http://localhost:50437/Service1.svc/rest/FirmarFactura";

            //Creamos la petición
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlService);

            //Del tipo POST
            request.Method = "POST";

            //Y que el contenido JSON
            request.ContentType = "application/json";

            //Preparamos el Json de entrada a la petición, con cada valor escapado por el serializador
            string parametros = JsonConvert.SerializeObject(new { certificadoClave, fileInfo, pathCertifcado = pathCertificado });


            //Ejecutamos el request con los datos del formulario serializados
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                // Disposing the writer closes the request stream, which must happen before
                // GetResponse sends the request.
                streamWriter.Write(parametros);
            }

            //Obtenemos la respuesta
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            //Interpretamos la respuesta
            String result;

            // Reads the whole body as text using the reader's default UTF-8 decoding.
            using (var streamReader = new StreamReader(response.GetResponseStream()))
            {
                result = streamReader.ReadToEnd();
            }

            return result;
        }

        /// <summary>
        /// Packs an already signed XML given by pathXML, followed by the annexes, into "z" plus the
        /// same name stem. pathCertificado is not read here.
        /// </summary>
        public String GenerarZipAutofactura(String agDirectory = null, String pathCertificado = null, String pathXML=null)
        {
            List<String> archivosAIncluir = new List<String>() { pathXML};
            archivosAIncluir.AddRange(OtrosDocumentos);
            var pathZip = (agDirectory ?? "") + "z" +
                    Cadena.llenarCeroIzqDer(this.NitFacturadorE, 10) +
                    "000" +
                    DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) +
                    Cadena.llenarCeroIzqDer(this.Resolucion.Prefijo != null && !string.IsNullOrWhiteSpace(this.Resolucion.Prefijo) ? this.Consecutivo.Replace(this.Resolucion.Prefijo, "") : this.Consecutivo, 15) + ".zip";

            // Every .zip in agDirectory is deleted, not only this invoice's archive. A null
            // agDirectory makes GetFiles throw, even though the name above tolerates null.
            var FilesInDir = Directory.GetFiles(agDirectory, "*.zip");
            foreach (String file in FilesInDir)
            {
                File.Delete(file);
            }


            // The list order decides the entry order inside the archive, with the invoice XML
            // first.
            Funciones.ZipFileClsNET.GetZIPDIAN(archivosAIncluir, pathZip);
            return pathZip;
        }

        /// <summary>
        /// Paths are appended as given; duplicates are kept and nothing checks that the file
        /// exists.
        /// </summary>
        public void AgregarAnexoXML(String agRutaArchivoXML)
        {
            this.OtrosDocumentos.Add(agRutaArchivoXML);
        }

        /// <summary>
        /// Same save steps as GenerarXMLAutofactura, but into agDirectory under the caller's file
        /// name, signed in process as the issuer. The signed bytes replace the unsigned file and
        /// are kept as Base64 in XmlEnviado.
        /// </summary>
        public String GenerarXML(String agDirectory = null,String nombreXml="", String pathCertifcado = null, String claveCertificada="")
        {
            var path = agDirectory;
            // agDirectory must name an existing folder, because it is listed before the existence
            // check; more than 10 XML files there are all deleted first.
            var FilesInDir = Directory.GetFiles(path, "*.xml");
            if (FilesInDir.Count() > 10)
            {
                foreach (String file in FilesInDir)
                {
                    File.Delete(file);
                }
            }

            try
            {
                var content = GenerarFactura().Replace("utf-16", "utf-8").Replace("<u></u>", "").Replace("<u xmlns=\"\"></u>", "");
                var xDocument = XDocument.Parse(content);

                xDocument.Declaration = new XDeclaration("1.0", "UTF-8", "no");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);

                path = path + "\\" + nombreXml;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                xDocument.Save(path, SaveOptions.OmitDuplicateNamespaces);
                NameArchivo = System.IO.Path.GetFileNameWithoutExtension(path);

                eFacturacionColombia_V2.Firma.FirmaElectronica fe = new eFacturacionColombia_V2.Firma.FirmaElectronica();
                fe.RolFirmante = eFacturacionColombia_V2.Firma.RolFirmante.Facturador;
                // Callers pass the certificate path without extension, so "…Library\Certificado"
                // becomes "…Library\Certificado.p12".
                fe.RutaCertificado = pathCertifcado+".p12";
                fe.ClaveCertificado = claveCertificada;

                // Signs the saved file with the current time as signing time.
                byte[] bytesFirmados = fe.FirmarFactura(new FileInfo(path), DateTime.Now, 2);



                this.XmlEnviado = Convert.ToBase64String(bytesFirmados);
                // Overwrites the unsigned file, so the returned path points at the signed
                // document.
                System.IO.File.WriteAllBytes(path, bytesFirmados);
            }
            catch (Exception w)
            {
                Funciones.LogWeb.escribirError(w);
                LogWeb.write();
                throw;
            }
            return path;
        }

        /// <summary>
        /// Sends a JSON request to the PDF service and returns pdfBase64 when present, otherwise
        /// the service's error text. Callers tell the two apart through the out error value.
        /// </summary>
        public String GenerarPdf(String idDocumento, String path, String agEsFac,out String error, String urlService = "http://invoicing.example:7777/wcfAutoFactura/Service1.svc/rest/GenerarPdf")
        {
            String pdf = null;
            error = null;
            //url del servicio
            //Creamos la petición
            //Preparamos el Json de entrada a la petición
            string parametros = @"{
                            ""idDocumento"":""{0}"",
                            ""agEsFac"":{1},
                            ""path"":""{2}""                    
                            }";


            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlService);

            //Del tipo POST
            request.Method = "POST";

            // These are process-wide ServicePointManager settings, so they also govern every later
            // request in the process: only server certificates with no policy errors, TLS 1.2
            // only, and Expect 100-Continue.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.Expect100Continue = true;

            //Y que el contenido JSON
            request.ContentType = "application/json";

            //Y hacemos los reemplazos necesarios.
            //Pasamos como parámetros el cuerpo del form serializado en JSON
            path = path.Replace("\\", "\\\\");
            // Values are inserted by text replacement. idDocumento and path go inside quotes, so
            // backslashes are doubled first and "C:\pdf" is sent as "C:\\pdf". agEsFac goes in
            // unquoted, so it must already be a JSON literal such as true.
            parametros = parametros.Replace("{0}", idDocumento);
            parametros = parametros.Replace("{1}", agEsFac);
            parametros = parametros.Replace("{2}", path);


            //Ejecutamos el request con los datos del formulario serializados
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                streamWriter.Write(parametros);
            }

            //Obtenemos la respuesta
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            //Interpretamos la respuesta
            String result;

            using (var streamReader = new StreamReader(response.GetResponseStream()))
            {
                result = streamReader.ReadToEnd();
            }

            // A JSON "null" response gives a null rpdf, and the next line then throws to the
            // caller.
            ResPdf rpdf = JsonConvert.DeserializeObject<ResPdf>(result);

            pdf = rpdf.pdfBase64;
            error = rpdf.error;

            return pdf != null? pdf : error;
        }

        /// <summary>
        /// Same exchange as GenerarPdf with eight fields. The document types fill codidenfiscli and
        /// codidenfister, the client and third-party documents fill idcliente and idtercero, the
        /// branch fills codsucursal and the number fills numdoc.
        /// </summary>
        public String GenerarPdfAntiguo(String tipDocCli,String documentoCli, String TipDocTer,String documentoTer,String CodSucur,String numFact,String path, String agEsFac,out String error, String urlService = "http://invoicing.example:7777/wcfAutoFactura/Service1.svc/rest/GenerarPdf")
        {
            String pdf = null;
            error = null;
            //Preparamos el Json de entrada a la petición
            string parametros = @"{
                            ""agEsFac"":{0},
                            ""path"":""{1}"",                    
                            ""codidenfiscli"":""{2}"",                    
                            ""codidenfister"":""{3}"",                    
                            ""codsucursal"":""{4}"",                    
                            ""idcliente"":""{5}"",                    
                            ""idtercero"":""{6}"",                    
                            ""numdoc"":""{7}""
                            }";

            // Backslash doubling applies only to path; the other values are inserted exactly as
            // passed.
            path = path.Replace("\\", "\\\\");
            parametros = parametros.Replace("{0}", agEsFac);
            parametros = parametros.Replace("{1}", path);
            parametros = parametros.Replace("{2}", tipDocCli);
            parametros = parametros.Replace("{3}", TipDocTer);
            parametros = parametros.Replace("{4}", CodSucur);
            parametros = parametros.Replace("{5}", documentoCli);
            parametros = parametros.Replace("{6}", documentoTer);
            parametros = parametros.Replace("{7}", numFact);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlService);

            //Del tipo POST
            request.Method = "POST";

            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.Expect100Continue = true;

            //Y que el contenido JSON
            request.ContentType = "application/json";

            //Ejecutamos el request con los datos del formulario serializados
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                streamWriter.Write(parametros);
            }

            //Obtenemos la respuesta
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            //Interpretamos la respuesta
            String result;

            using (var streamReader = new StreamReader(response.GetResponseStream()))
            {
                result = streamReader.ReadToEnd();
            }

            ResPdf rpdf = JsonConvert.DeserializeObject<ResPdf>(result);

            pdf = rpdf.pdfBase64;
            error = rpdf.error;

            return pdf != null ? pdf : error;
        }

        /// <summary>
        /// Generates and signs the XML through GenerarXML under the "fv" name, adds the annexes and
        /// zips them. The certificate path is passed without ".p12" because GenerarXML appends it.
        /// </summary>
        public String GenerarZip(String agDirectory = null, String pathCertificado = null)
        {
            List<String> archivosAIncluir = new List<String>() { this.GenerarXML(agDirectory, "fv" + Cadena.llenarCeroIzqDer(this.NitFacturadorE, 10) + "000" + DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) + Cadena.llenarCeroIzqDer(this.Resolucion.Prefijo != null && !string.IsNullOrWhiteSpace(this.Resolucion.Prefijo) ? this.Consecutivo.Replace(this.Resolucion.Prefijo, "") : this.Consecutivo, 15) + ".xml", pathCertificado, CertificadoClave) };
            archivosAIncluir.AddRange(OtrosDocumentos);
            // The zip path concatenates agDirectory with no separator, while GenerarXML joins its
            // file name with a backslash.
            var pathZip = (agDirectory ?? "") + "z" +
                    Cadena.llenarCeroIzqDer(this.NitFacturadorE, 10) +
                    "000" +
                    DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) +
                    Cadena.llenarCeroIzqDer(this.Resolucion.Prefijo != null && !string.IsNullOrWhiteSpace(this.Resolucion.Prefijo) ? this.Consecutivo.Replace(this.Resolucion.Prefijo, "") : this.Consecutivo, 15) + ".zip";

            // The XML has already been written at this point, and every .zip in agDirectory is
            // removed before packing.
            var FilesInDir = Directory.GetFiles(agDirectory, "*.zip");
            foreach (String file in FilesInDir)
            {
                File.Delete(file);
            }


            Funciones.ZipFileClsNET.GetZIPDIAN(archivosAIncluir, pathZip);
            return pathZip;
        }

        /// <summary>
        /// Builds a zip with only the signed XML and no annexes. The certificate is fixed at
        /// agDirectory + "Library\Certificado", and only this invoice's previous archive is
        /// deleted.
        /// </summary>
        public String GenerarZip1(String agDirectory=null)
        {
            var pathZip =  (agDirectory ?? "") + "z" +
                 Cadena.llenarCeroIzqDer(this.NitFacturadorE, 10) +
                 "000" +
                 DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) +
                 Cadena.llenarCeroIzqDer(this.Resolucion.Prefijo != null && !string.IsNullOrWhiteSpace(this.Resolucion.Prefijo) ? this.Consecutivo.Replace(this.Resolucion.Prefijo, "") : this.Consecutivo, 15) + ".zip";
            // The existing archive is deleted first.
            if (File.Exists(pathZip))
            {
                File.Delete(pathZip);
            }
            Funciones.ZipFileClsNET.GetZIPDIAN(new List<String>() { this.GenerarXML(agDirectory, "fv" + Cadena.llenarCeroIzqDer(this.NitFacturadorE, 10) + "000" + DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) + Cadena.llenarCeroIzqDer(this.Resolucion.Prefijo != null && !string.IsNullOrWhiteSpace(this.Resolucion.Prefijo) ? this.Consecutivo.Replace(this.Resolucion.Prefijo, "") : this.Consecutivo, 15) + ".xml", agDirectory + "Library\\Certificado", CertificadoClave) }, pathZip);
            return pathZip;
        }

        /// <summary>
        /// Like GenerarZip1, but the output file holds the signed XML compressed as a raw Deflate
        /// stream, with no archive entries or file name inside.
        /// </summary>
        public String GenerarZipCChar(String agDirectory = null)
        {
            var pathZip = (agDirectory ?? "") + "z" +
                 Cadena.llenarCeroIzqDer(this.NitFacturadorE, 10) +
                 "000" +
                 DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) +
                 Cadena.llenarCeroIzqDer(this.Resolucion.Prefijo != null && !string.IsNullOrWhiteSpace(this.Resolucion.Prefijo) ? this.Consecutivo.Replace(this.Resolucion.Prefijo, "") : this.Consecutivo, 15) + ".zip";
            if (File.Exists(pathZip))
            {
                File.Delete(pathZip);
            }

            String file = this.GenerarXML(agDirectory, "fv" + Cadena.llenarCeroIzqDer(this.NitFacturadorE, 10) + "000" + DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) + Cadena.llenarCeroIzqDer(this.Resolucion.Prefijo != null && !string.IsNullOrWhiteSpace(this.Resolucion.Prefijo) ? this.Consecutivo.Replace(this.Resolucion.Prefijo, "") : this.Consecutivo, 15) + ".xml", agDirectory + "Library\\Certificado", CertificadoClave);
            byte[] fileToCompress = File.ReadAllBytes(file);

            using (FileStream compressedFileStream = new FileStream(pathZip, FileMode.Create))
            {
                // The inner using disposes the DeflateStream first, which writes its final block
                // before the file stream closes.
                using (System.IO.Compression.DeflateStream compressionStream = new System.IO.Compression.DeflateStream(compressedFileStream, System.IO.Compression.CompressionMode.Compress))
                {
                    compressionStream.Write(fileToCompress, 0, fileToCompress.Length);
                }
            }

            return pathZip;
        }

        /// <summary>
        /// Stores a document-level tax with the given strings untouched; for example, ReteICA is
        /// stored with code "03". Only the first 01, 04 and 03 entries reach the hash, and the XML
        /// tax totals ignore this list.
        /// </summary>
        public void agregarImpuesto(TipoImpuesto agTipoImpuesto, String agPorcentaje, String agVrImpuesto, String agBaseImpto)
        {
            string tipoImpuesto = "";

            switch (agTipoImpuesto)
            {
                case TipoImpuesto.IVA:
                    tipoImpuesto = "01";
                    break;
                case TipoImpuesto.ReteICA:
                    tipoImpuesto = "03";
                    break;
                case TipoImpuesto.ImpoConsumo:
                    tipoImpuesto = "04";
                    break;
                case TipoImpuesto.ReteIVA:
                    tipoImpuesto = "05";
                    break;
                case TipoImpuesto.ReteFuente:
                    tipoImpuesto = "06";
                    break;
                case TipoImpuesto.INCarbono:
                    tipoImpuesto = "23";
                    break;
                case TipoImpuesto.INCombustibles:
                    tipoImpuesto = "24";
                    break;
                case TipoImpuesto.SobretasaCombus:
                    tipoImpuesto = "25";
                    break;
                case TipoImpuesto.Soldicom:
                    tipoImpuesto = "26";
                    break;
            }
            this.Impuestos.Add(new Impuesto { VrImpuesto = agVrImpuesto, VrPorcentaje = agPorcentaje, BaseImpuesto = agBaseImpto, IdImpuesto = tipoImpuesto });
        }

        /// <summary>
        /// Maps a three-letter payment code to a numeric code, such as "TCR" to "48"; the four
        /// voucher codes share "72". Any unknown value, or null, falls back to "10".
        /// </summary>
        private String getIdFormaPago(String FormaPagoSys)
        {
            String res = null;
            switch (FormaPagoSys)
            {
                case "BON": res = "71"; break;
                case "CHE": res = "20"; break;
                case "CON": res = "42"; break;
                case "EFE": res = "10"; break;
                case "OTR": res = "1"; break;
                case "TCR": res = "48"; break;
                case "TDB": res = "49"; break;
                case "TRA": res = "31"; break;
                case "VAL": case "VCO": case "VGA": case "VPP":
                    res = "72"; break;
                default: res = "10"; break;
            }
            return res;
        }

        /// <summary>
        /// Lines are numbered by insertion order, so the first gets IdItem "1" and the second "2".
        /// The tax, remesa and mandatario objects are stored by reference, so later changes by the
        /// caller show up in the generated XML.
        /// </summary>
        public void agregarProducto(String agItemrealSys, String agIdProducto, String agDescripcion, String agUnidadPdcto, String agCntSalidas, String agVrUnitarioBruto, String agVrUnitarioNeto, String agDctoItem, String agNetoItem, String agTarifaDcto,Boolean agEsObsequio, List<Impuesto> agImptosXItem,List<Remesas> agRemesas=null, Mandatario agMandatario=null, String agSoldicom=null, String agSobretasaCombus=null, String agImpuestoGloval=null)
        {
            this.Productos.Add(
                new Producto
                {
                    ItemRealSys= agItemrealSys,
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
                    EsObsequio=agEsObsequio,
                    MandatarioItem = agMandatario,
                    Remesa = agRemesas,
                    Soldicom=agSoldicom,
                    SobretasaCombus=agSobretasaCombus,
                    ImpuestoGloval=agImpuestoGloval
                }
                );
        }

        public String getConsecutivo()
        {
            return Consecutivo;
        }

        /// <summary>
        /// Returns the live list, so additions or removals made through it affect the next
        /// generation.
        /// </summary>
        public List<Producto> getProductos()
        {
            return Productos;
        }

        public List<Impuesto> getImpuestos()
        {
            return Impuestos;
        }

        /// <summary>
        /// Returns the Base64 PNG of the QR image, not the hash text; that is in UUID.
        /// </summary>
        public String getCUFE()
        {
            return ImgCUFE;
        }

        /// <summary>
        /// Builds a tax total from one group of taxes. If any tax is outside codes 23–26, it sums
        /// the amounts and makes one subtotal per code-plus-percentage key; for example, IVA 19%
        /// amounts of 100 and 50 and IVA 5% of 10 give a total of 160 with subtotals of 150 and 10.
        /// Otherwise it takes the per-unit form below or returns an empty total.
        /// </summary>
        public TaxTotalType getTaxtTotal(List<Impuesto> im, String agCustomizationIDFac)
        {
            //Si trae algun impuesto externo al boqueo global


            if (im.Any(s => s.IdImpuesto != "23" && s.IdImpuesto != "24" && s.IdImpuesto != "25" && s.IdImpuesto != "26"))
            {
                return new TaxTotalType
                {
                    TaxAmount = new TaxAmountType() { currencyID = this.IdCurrency, Value = (im.Sum(i => Cadena.ConvertToDecimal(i.VrImpuesto))).RedondeoDianFin() },
                    TaxSubtotal = im.ToList().GroupBy(r => r.IdImpuesto + r.VrPorcentaje).Select(grp => grp.ToList()).ToList().Select(i => new TaxSubtotalType
                    {
                        TaxableAmount = new TaxableAmountType() { currencyID = IdCurrency, Value = i.Sum(imt => Cadena.ConvertToDecimal(imt.BaseImpuesto)).RedondeoDianFin() },
                        TaxAmount = new TaxAmountType() { currencyID = IdCurrency, Value = i.Sum(imt => Cadena.ConvertToDecimal(imt.VrImpuesto)).RedondeoDianFin() },
                        TaxCategory = new TaxCategoryType() { Percent = new PercentType1() { Value = i.FirstOrDefault().VrPorcentaje }, TaxScheme = new TaxSchemeType() { ID = new IDType() { Value = i.FirstOrDefault().IdImpuesto }, Name = new NameType1() { Value = DianStandares.getNameImpuesto(i.FirstOrDefault().IdImpuesto) } } }
                    }).ToArray()
                };
            }
            else if (agCustomizationIDFac.Equals("01") && im.Any(imp => (imp.IdImpuesto == "23" || imp.IdImpuesto == "24" || imp.IdImpuesto == "25" || imp.IdImpuesto == "26")))
            {
                // Reached only when every tax is coded 23–26 and agCustomizationIDFac is "01".
                // Taxable amount is "0.00", the base unit measure is "1.00" unless the first
                // amount is exactly "0.00", and VrPorcentaje is written as the per-unit amount. An
                // empty list falls through to the empty TaxTotalType.
                return new TaxTotalType
                {
                    TaxAmount = new TaxAmountType() { currencyID = this.IdCurrency, Value = (im.Sum(i => Cadena.ConvertToDecimal(i.VrImpuesto))).RedondeoDianFin() },
                    TaxSubtotal = im.ToList().GroupBy(r => r.IdImpuesto + r.VrPorcentaje).Select(grp => grp.ToList()).ToList().Select(i => new TaxSubtotalType
                    {
                        TaxableAmount = new TaxableAmountType() { Value = "0.00", currencyID = IdCurrency },
                        TaxAmount = new TaxAmountType() { currencyID = IdCurrency, Value = i.Sum(imt => Cadena.ConvertToDecimal(imt.VrImpuesto)).RedondeoDianFin() },
                        BaseUnitMeasure = new BaseUnitMeasureType()
                        {
                            Value = i.FirstOrDefault().VrImpuesto.Equals("0.00") ? "0.00" : "1.00",
                            unitCode = i.FirstOrDefault().UnidadPdcto.ToUpper().Equals("UND") ? "94" : i.FirstOrDefault().UnidadPdcto.ToUpper()
                        },
                        PerUnitAmount = new PerUnitAmountType()
                        {
                            Value = i.FirstOrDefault().VrPorcentaje,
                            currencyID = IdCurrency
                        },
                        TaxCategory = new TaxCategoryType()
                        {
                            TaxScheme = new TaxSchemeType() { ID = new IDType() { Value = i.FirstOrDefault().IdImpuesto }, Name = new NameType1() { Value = DianStandares.getNameImpuesto(i.FirstOrDefault().IdImpuesto) } },
                        }
                    }).ToArray()
                };
            }
            else
                return new TaxTotalType();
        }
    }
}
