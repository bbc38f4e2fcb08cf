/*
 * Static helpers that turn the program's internal codes and amounts into values and objects for
 * the UBL invoice types in invoiceV2_1. Lookup methods map short codes to fixed strings and return
 * null for any input they do not list. Builder methods assemble allowance/charge, tax total and
 * item property arrays from string amounts, parsing them with ConvertToDecimal and formatting sums
 * with RedondeoDianFin. Both tax builders call getNameImpuesto for each scheme name, and give
 * taxes 23 to 26 per-unit subtotals with a zero taxable amount, while other taxes get percentage
 * subtotals. There is no shared state, so each call depends only on its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeZa.Dian_UBL.invoiceV2_1;
using CymeZa.Funciones;
using IDType = CymeZa.Dian_UBL.invoiceV2_1.IDType;
using NameType1 = CymeZa.Dian_UBL.invoiceV2_1.NameType1;
using ValueType = CymeZa.Dian_UBL.invoiceV2_1.ValueType;

namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Holds no fields, so calls can be made in any order and from any thread without setup.
    /// </summary>
    public static class DianStandares
    {
        /// <summary>
        /// Maps a one-letter document type to a two-digit code string; both "E" and "X" give "22".
        /// </summary>
        public static string getTipoIDFiscal(string TipoDoc)
        {
            string tipo = null;
            // Matching is case-sensitive and has no default, so "r", an unlisted letter or a null
            // argument all leave tipo null and the method returns null.
            switch (TipoDoc)
            {
                case "R":
                    tipo = "11";
                    break;

                case "T":
                    tipo = "12";
                    break;
                case "C":
                    tipo = "13";
                    break;
                case "E":
                    tipo = "22";
                    break;
                case "N":
                    tipo = "31";
                    break;
                case "P":
                    tipo = "41";
                    break;
                case "O":
                    tipo = "50";
                    break;
                case "U":
                    tipo = "91";
                    break;
                case "X":
                    tipo = "22";
                    break;

            }

            return tipo;
        }

        /// <summary>
        /// Returns the short tax name used as TaxScheme Name by the tax builders below, for example
        /// "04" gives "INC".
        /// </summary>
        public static string getNameImpuesto(string IdImpto)
        {
            string nameTributo = null;

            // Any code not listed, such as "02", or a null code returns null, and the builders
            // then write that null as the scheme name.
            switch (IdImpto)
            {
                case "01":  //IVA
                    nameTributo = "IVA";
                    break;

                case "03":
                    nameTributo = "ICA";
                    break;

                case "04":
                    nameTributo = "INC";
                    break;

                case "05":
                    nameTributo = "ReteIVA";
                    break;

                case "06":
                    nameTributo = "ReteFuente";
                    break;

                case "07":
                    nameTributo = "ReteICA";
                    break;

                case "20":
                    nameTributo = "FtoHorticultura";
                    break;

                case "21":
                    nameTributo = "Timbre";
                    break;

                case "22":
                    nameTributo = "Bolsas";
                    break;

                case "23":
                    nameTributo = "INCarbono";
                    break;

                case "24":
                    nameTributo = "INCombustibles";
                    break;

                case "25":
                    nameTributo = "Sobretasa Combustibles";
                    break;

                case "26":
                    nameTributo = "Sordicom";
                    break;

                case "ZY":
                    nameTributo = "No causa";
                    break;
                case "ZZ":
                    nameTributo = "Nombre de la figura tributaria";
                    break;
            }

            return nameTributo;
        }

        /// <summary>
        /// Chooses a two-character type code from the invoice kind and its modality, for example
        /// ("FCR", "Transporte") gives "12" and ("fc3", "Combustble") gives "01".
        /// </summary>
        public static string getTipoFactura(string TipoFact, string Modalidad)
        {

            string Tipo = null;

            // TipoFact is lower-cased before matching, so a null TipoFact throws; an unlisted kind
            // returns null.
            switch (TipoFact.ToLower())
            {
                case "fcr":
                    // Modalidad is read only in this case and the "fc1"–"fvc" case, so it may be
                    // null for every other kind.
                    if (Modalidad.ToLower().Equals("transporte"))
                        Tipo = "12";
                    else
                        Tipo = "10"; // Aiu      
                    break;

                case "fc1":
                case "fc2":
                case "fc3":
                case "fc4":
                case "fc5":
                case "fvc":
                    // The comparison is against the literal "combustble" after lower-casing; any
                    // other modality gives "05".
                    if (Modalidad.ToLower().Equals("combustble"))
                        Tipo = "01";
                    else
                        Tipo = "05"; //Ventas            
                    break;
                case "fco":
                case "fo1":
                case "fo2":
                case "fo3":
                case "fo4":
                case "fo5":
                    Tipo = "05"; //Otras
                    break;
                case "fce":
                case "fe1":
                case "fe2":
                case "fe3":
                case "fe4":
                case "fe5":
                    Tipo = "05"; // exportacion
                    break;
                case "fif":
                    Tipo = "05"; // Acu
                    break;
            }

            return Tipo;
        }

        /// <summary>
        /// Builds zero, one or two allowance/charge entries from string amounts; each string value
        /// is copied into the output as given, and only the two decimal checks read the amounts.
        /// </summary>
        public static AllowanceChargeType[] getDctoOrCargo(string agVrDescuentos, string agTarifaDctoGlobal, string agVrCargos, string agTarifaCargoGlobal, string agIdCurrency, string agVrSubTotal)
        {

            var AllowanceCharge = new List<AllowanceChargeType>();

            // A global discount is added only when its amount parses above zero, and it always
            // takes ID "1" with reason code "11".
            if (agVrDescuentos.ConvertToDecimal() > 0)
            {
                AllowanceCharge.Add(new AllowanceChargeType
                {
                    ID = new IDType { Value = "1" },
                    ChargeIndicator = new ChargeIndicatorType { Value = false },
                    AllowanceChargeReasonCode = new AllowanceChargeReasonCodeType { Value = "11" },
                    AllowanceChargeReason = new AllowanceChargeReasonType[]{
                                                   new AllowanceChargeReasonType{ Value="Otro Descuento" }},
                    MultiplierFactorNumeric = new MultiplierFactorNumericType { Value = agTarifaDctoGlobal },
                    Amount = new AmountType2 { Value = agVrDescuentos, currencyID = agIdCurrency },
                    BaseAmount = new BaseAmountType { Value = agVrSubTotal, currencyID = agIdCurrency }
                });
            }

            // The charge entry carries no reason fields, and its ID follows the discount. For
            // example, discount "0" and charges "500" give one entry with ID "1", while discount
            // "100" and charges "500" give IDs "1" then "2".
            if (agVrCargos.ConvertToDecimal() > 0)
            {
                AllowanceCharge.Add(new AllowanceChargeType
                {
                    ID = new IDType { Value = (agVrDescuentos.ConvertToDecimal() > 0) ? "2" : "1" },
                    ChargeIndicator = new ChargeIndicatorType { Value = true },
                    MultiplierFactorNumeric = new MultiplierFactorNumericType { Value = agTarifaCargoGlobal },
                    Amount = new AmountType2 { Value = agVrCargos, currencyID = agIdCurrency },
                    BaseAmount = new BaseAmountType { Value = agVrSubTotal, currencyID = agIdCurrency }

                });

            }

            // Returns an empty array when neither amount is above zero; both entries use
            // agVrSubTotal as their base amount.
            return AllowanceCharge.ToArray();
        }

        /// <summary>
        /// Builds the document-level tax total from every tax line, choosing the layout by which
        /// tax codes are present.
        /// </summary>
        public static TaxTotalType getTaxtTotal(List<Impuesto> im, string agCustomizationIDFac, string agIdCurrency)
        {
            // If even one line has a code outside 23–26, this percentage branch handles the whole
            // list, so any 23–26 lines mixed in also get a Percent instead of per-unit fields.
            if (im.Any(s => s.IdImpuesto != "23" && s.IdImpuesto != "24" && s.IdImpuesto != "25" && s.IdImpuesto != "26"))
            {
                // Lines are grouped by IdImpuesto joined to VrPorcentaje, so "01" at "19.00" and
                // "01" at "5.00" become two subtotals. Bases and amounts are summed within each
                // group, and the total TaxAmount is the sum over all lines.
                return new TaxTotalType
                {
                    TaxAmount = new TaxAmountType { currencyID = agIdCurrency, Value = im.Sum(i => i.VrImpuesto.ConvertToDecimal()).RedondeoDianFin() },
                    RoundingAmount = new RoundingAmountType { currencyID = agIdCurrency, Value = "0.00" },
                    TaxSubtotal = im.GroupBy(r => r.IdImpuesto + r.VrPorcentaje).Select(grp => grp.ToList()).ToList().Select(i => new TaxSubtotalType
                    {
                        TaxableAmount = new TaxableAmountType { currencyID = agIdCurrency, Value = i.Sum(imt => imt.BaseImpuesto.ConvertToDecimal()).RedondeoDianFin() },
                        TaxAmount = new TaxAmountType { currencyID = agIdCurrency, Value = i.Sum(imt => imt.VrImpuesto.ConvertToDecimal()).RedondeoDianFin() },
                        TaxCategory = new TaxCategoryType
                        {
                            Percent = new PercentType1 { Value = i.FirstOrDefault().VrPorcentaje },
                            TaxScheme = new TaxSchemeType { ID = new IDType { Value = i.FirstOrDefault().IdImpuesto }, Name = new NameType1 { Value = getNameImpuesto(i.FirstOrDefault().IdImpuesto) } }
                        }
                    }).ToArray()
                };
            }
            else
                if (im.Any(imp => imp.IdImpuesto == "23" || imp.IdImpuesto == "24" || imp.IdImpuesto == "25" || imp.IdImpuesto == "26"))
            {
                // Per-unit layout: TaxableAmount is fixed at "0.00", PerUnitAmount takes
                // VrPorcentaje, and BaseUnitMeasure is "0" only when the group's first VrImpuesto
                // string is exactly "0.00". The unit code becomes "94" for "UND" in any case,
                // otherwise the upper-cased unit.
                return new TaxTotalType
                {
                    TaxAmount = new TaxAmountType { currencyID = agIdCurrency, Value = im.Sum(i => i.VrImpuesto.ConvertToDecimal()).RedondeoDianFin() },
                    RoundingAmount = new RoundingAmountType { currencyID = agIdCurrency, Value = "0.00" },
                    TaxSubtotal = im.GroupBy(r => r.IdImpuesto + r.VrPorcentaje).Select(grp => grp.ToList()).ToList().Select(i => new TaxSubtotalType
                    {
                        TaxableAmount = new TaxableAmountType { Value = "0.00", currencyID = agIdCurrency },
                        TaxAmount = new TaxAmountType { currencyID = agIdCurrency, Value = i.Sum(imt => imt.VrImpuesto.ConvertToDecimal()).RedondeoDianFin() },
                        BaseUnitMeasure = new BaseUnitMeasureType { Value = i.FirstOrDefault().VrImpuesto.Equals("0.00") ? "0" : "1", unitCode = i.FirstOrDefault().UnidadPdcto.ToUpper().Equals("UND") ? "94" : i.FirstOrDefault().UnidadPdcto.ToUpper() },
                        PerUnitAmount = new PerUnitAmountType { Value = i.FirstOrDefault().VrPorcentaje, currencyID = agIdCurrency },
                        TaxCategory = new TaxCategoryType
                        {
                            TaxScheme = new TaxSchemeType { ID = new IDType { Value = i.FirstOrDefault().IdImpuesto }, Name = new NameType1 { Value = getNameImpuesto(i.FirstOrDefault().IdImpuesto) } }
                        }
                    }).ToArray()
                };
            }
            else
            return new TaxTotalType();
        }

        /// <summary>
        /// Builds the per-line tax totals for product p, one TaxTotalType per tax code; an empty or
        /// all-zero list returns an empty array.
        /// </summary>
        public static TaxTotalType[] getTaxtTotalILine(Producto p, List<Impuesto> im, string agCustomizationIDFac, string agIdCurrency)
        {
            List<TaxTotalType> rtaTaxTotal = new List<TaxTotalType>();

            // Entries whose VrImpuesto is exactly the string "0.00" are dropped first, then
            // grouped by tax code alone. Each group therefore holds one code, and every entry
            // becomes its own subtotal with no merging by percentage.
            im.Where(vi => vi.VrImpuesto != "0.00").GroupBy(r => r.IdImpuesto).ToList().ForEach(item =>
            {
                // Because each group has a single code, this test just checks whether that code
                // lies outside 23–26.
                if (item.Any(s => s.IdImpuesto != "23" && s.IdImpuesto != "24" && s.IdImpuesto != "25" && s.IdImpuesto != "26"))
                {
                    // The group TaxAmount is a rounded sum, while each subtotal's TaxAmount is the
                    // entry's VrImpuesto string as given. A null BaseImpuesto is written as
                    // "0.00".
                    rtaTaxTotal.Add(new TaxTotalType
                    {
                        TaxAmount = new TaxAmountType { currencyID = agIdCurrency, Value = item.Sum(i => i.VrImpuesto.ConvertToDecimal()).RedondeoDianFin() },
                        RoundingAmount = new RoundingAmountType { currencyID = agIdCurrency, Value = "0.00" },
                        TaxSubtotal = item.Select(i => new TaxSubtotalType
                        {
                            TaxableAmount = new TaxableAmountType { currencyID = agIdCurrency, Value = (i.BaseImpuesto == null) ? "0.00" : i.BaseImpuesto },
                            TaxAmount = new TaxAmountType { currencyID = agIdCurrency, Value = i.VrImpuesto },
                            TaxCategory = new TaxCategoryType
                            {
                                Percent = new PercentType1 { Value = i.VrPorcentaje },
                                TaxScheme = new TaxSchemeType { ID = new IDType { Value = i.IdImpuesto }, Name = new NameType1 { Value = getNameImpuesto(i.IdImpuesto) } }
                            }
                        }).ToArray()
                    });
                }
                else
                    if (item.Any(imp => imp.IdImpuesto == "23" || imp.IdImpuesto == "24" || imp.IdImpuesto == "25" || imp.IdImpuesto == "26"))
                {
                 
                     
                // Per-unit branch for 23–26. Each subtotal's TaxAmount is its own entry's amount,
                // so the subtotals add up to the group's TaxAmount.
                rtaTaxTotal.Add(new TaxTotalType
                {
                    TaxAmount = new TaxAmountType { currencyID = agIdCurrency, Value = item.Sum(i => i.VrImpuesto.ConvertToDecimal()).RedondeoDianFin() },
                    RoundingAmount = new RoundingAmountType { currencyID = agIdCurrency, Value = "0.00" },
                    TaxSubtotal = item.Select(i => new TaxSubtotalType
                    {
                        TaxableAmount = new TaxableAmountType { Value = "0.00", currencyID = agIdCurrency },
                        TaxAmount = new TaxAmountType { currencyID = agIdCurrency, Value = i.VrImpuesto.ConvertToDecimal().RedondeoDianFin() },
                        BaseUnitMeasure = new BaseUnitMeasureType { Value = i.VrImpuesto.Equals("0.00") ? "0" : "1", unitCode = p.UnidadPdcto.ToUpper().Equals("UND") ? "94" : p.UnidadPdcto.ToUpper() },
                        PerUnitAmount = new PerUnitAmountType { Value = i.VrPorcentaje, currencyID = agIdCurrency },
                        TaxCategory = new TaxCategoryType
                        {
                            TaxScheme = new TaxSchemeType { ID = new IDType { Value = i.IdImpuesto }, Name = new NameType1 { Value = getNameImpuesto(i.IdImpuesto) } }
                        }
                    }).ToArray()
                });
                 
                }
            });
            // Groups keep the order in which each tax code first appears in the filtered list.
            return rtaTaxTotal.ToArray();
        }

        /// <summary>
        /// Turns consignment records into additional item properties named "01", "02" and "03"; a
        /// null list returns an empty array.
        /// </summary>
        public static ItemPropertyType[] getItemPropertyAdic(List<Remesas> rem)
        {
            List<ItemPropertyType> rtaAdditionalItemProperty = new List<ItemPropertyType>();

            if (rem != null)
            {
                rem.ForEach(r =>
                {
                    // Records whose TipoReg is not 0 are skipped, and each kept record adds
                    // exactly three properties in order. For example, two kept records give six
                    // entries: 01, 02, 03, 01, 02, 03.
                    if (r.TipoReg == 0)
                    {
                        // IngresoId passes through Convert.ToInt32 before becoming text, so it is
                        // written as a whole number, and Convert.ToInt32 throws when the value
                        // cannot be converted or falls outside the Int32 range.
                        rtaAdditionalItemProperty.Add(new ItemPropertyType
                        {
                            Name = new NameType1 { Value = "01" },
                            Value = new ValueType { Value = Convert.ToString(Convert.ToInt32(r.IngresoId)) }
                        });

                        rtaAdditionalItemProperty.Add(new ItemPropertyType
                        {
                            Name = new NameType1 { Value = "02" },
                            Value = new ValueType { Value = r.RemNroRemEmpresa.ToString() }
                        });

                        // The freight value and loaded quantity are formatted with
                        // RedondeoDianFin. The unit code is "KGM" only for the exact lower-case
                        // "kg"; any other unit, including "KG", gives "GLL".
                        rtaAdditionalItemProperty.Add(new ItemPropertyType
                        {
                            Name = new NameType1 { Value = "03" },
                            Value = new ValueType { Value = r.Valorflete.RedondeoDianFin() },
                            ValueQuantity = new ValueQuantityType { Value = r.remCantidadCargada.RedondeoDianFin(), unitCode = r.UndMed == "kg" ? "KGM" : "GLL" }
                        });
                    }
                });
            }

            return rtaAdditionalItemProperty.ToArray();


        }

    }
}
