/*
 * Tests DianStandares, which maps party ID letters, tax codes and invoice type/modality pairs to
 * codes, and builds UBL allowance/charge, tax total and item property objects from Impuesto,
 * Producto and Remesas inputs. Theories pair each input with its expected code. Facts build inputs
 * with Imp and check the text values that come out, including the two-decimal rounding and the
 * sums per group. The tests share no state.
 */
using System.Collections.Generic;
using System.Linq;
using CymeZa.Clases.Ubl_XML;
using Xunit;

namespace EInvoice.Tests
{
    public class DianStandaresTests
    {
        /// <summary>
        /// Builds an Impuesto with every value as text; the base and unit stay null when left out,
        /// as in the per-unit and no-base cases below.
        /// </summary>
        private static Impuesto Imp(string id, string pct, string vr, string bas = null, string und = null) =>
            new Impuesto { IdImpuesto = id, VrPorcentaje = pct, VrImpuesto = vr, BaseImpuesto = bas, UnidadPdcto = und };

        /// <summary>
        /// "E" and "X" both give "22", and lowercase "n" gives null where "N" gives "31", so the
        /// letter lookup is case-sensitive at least for that letter; null input gives null rather
        /// than throwing.
        /// </summary>
        [Theory]
        [InlineData("R", "11")] [InlineData("T", "12")] [InlineData("C", "13")] [InlineData("E", "22")] [InlineData("N", "31")]
        [InlineData("P", "41")] [InlineData("O", "50")] [InlineData("U", "91")] [InlineData("X", "22")]
        [InlineData("n", null)] [InlineData(null, null)]
        public void GetTipoIDFiscal(string tipo, string esperado) => Assert.Equal(esperado, DianStandares.getTipoIDFiscal(tipo));

        /// <summary>
        /// An unknown code ("99") and null both give null instead of throwing.
        /// </summary>
        [Theory]
        [InlineData("01", "IVA")] [InlineData("03", "ICA")] [InlineData("04", "INC")] [InlineData("05", "ReteIVA")]
        [InlineData("06", "ReteFuente")] [InlineData("07", "ReteICA")] [InlineData("20", "FtoHorticultura")] [InlineData("21", "Timbre")]
        [InlineData("22", "Bolsas")] [InlineData("23", "INCarbono")] [InlineData("24", "INCombustibles")]
        [InlineData("25", "Sobretasa Combustibles")] [InlineData("26", "Sordicom")] [InlineData("ZY", "No causa")]
        [InlineData("ZZ", "Nombre de la figura tributaria")] [InlineData("99", null)] [InlineData(null, null)]
        public void GetNameImpuesto(string id, string esperado) => Assert.Equal(esperado, DianStandares.getNameImpuesto(id));

        /// <summary>
        /// Type and modality are matched regardless of case ("fcr"/"aiu", "fvc"/"ventas"); several
        /// types with a null modality fall to "05", while "nc1" gives null.
        /// </summary>
        [Theory]
        [InlineData("FCR", "Transporte", "12")] [InlineData("fcr", "aiu", "10")]
        [InlineData("FC3", "COMBUSTBLE", "01")] [InlineData("fvc", "ventas", "05")]
        [InlineData("fo2", null, "05")] [InlineData("FE5", null, "05")] [InlineData("fif", null, "05")] [InlineData("nc1", null, null)]
        public void GetTipoFactura(string tipo, string modalidad, string esperado) =>
            Assert.Equal(esperado, DianStandares.getTipoFactura(tipo, modalidad));

        // ID, false = discount / true = charge, amount; the base is always the subtotal.
        [Theory]
        [InlineData("50.00", null, "1:False:50.00")]
        [InlineData("0.00", "30.00", "1:True:30.00")]
        [InlineData("50.00", "30.00", "1:False:50.00 2:True:30.00")]
        [InlineData(null, "x", "")]
        public void GetDctoOrCargo(string dcto, string cargo, string esperado)
        {
            // Every other argument is fixed; the last one, "2500.00", is the base that each entry
            // must carry.
            var r = DianStandares.getDctoOrCargo(dcto, "2.00", cargo, "1.20", "COP", "2500.00");
            // Entries are rendered as ID:ChargeIndicator:Amount. A "0.00" discount is skipped, so
            // the charge takes ID 1. When both are present the discount is 1 and the charge 2. A
            // null discount with a non-numeric charge yields an empty list.
            Assert.Equal(esperado, string.Join(" ", r.Select(a => a.ID.Value + ":" + a.ChargeIndicator.Value + ":" + a.Amount.Value)));
            Assert.All(r, a => Assert.Equal("2500.00", a.BaseAmount.Value));
            // Only discounts, not charges, are checked for reason code "11".
            Assert.All(r.Where(a => !a.ChargeIndicator.Value), a => Assert.Equal("11", a.AllowanceChargeReasonCode.Value));
        }

        [Fact]
        public void GetTaxtTotal_PorcentajeYPorUnidad()
        {
            // Percentage: subtotals per code+percent, bases and amounts summed and rounded.
            var t = DianStandares.getTaxtTotal(new List<Impuesto> { Imp("01", "19.00", "190.005", "1000.00"), Imp("01", "19.00", "38.00", "200"),
                Imp("01", "5.00", "5.00", "100.00") }, "10", "USD");
            // Total is 190.005 + 38.00 + 5.00 = 233.005, which is rounded to 233.01.
            Assert.Equal("233.01", t.TaxAmount.Value);
            Assert.Equal("USD", t.TaxAmount.currencyID);
            // The 19% pair merges: bases 1000.00 + 200 give "1200.00", and amounts 190.005 + 38.00
            // give 228.005, which comes out as "228.01". The scheme name comes from the same
            // code-to-name map as getNameImpuesto.
            Assert.Equal(new[] { "19.00:1200.00:228.01:IVA", "5.00:100.00:5.00:IVA" },
                t.TaxSubtotal.Select(s => s.TaxCategory.Percent.Value + ":" + s.TaxableAmount.Value + ":" + s.TaxAmount.Value + ":" + s.TaxCategory.TaxScheme.Name.Value));
            // A code outside 23-26 sends a mixed list through the percentage form.
            Assert.All(DianStandares.getTaxtTotal(new List<Impuesto> { Imp("01", "19.00", "19.00"), Imp("23", "50.00", "100.00") }, "10", "COP").TaxSubtotal,
                s => Assert.Null(s.PerUnitAmount));

            // Per unit (23-26): taxable 0.00, the rate is an amount per unit of the tax's unit.
            var u = DianStandares.getTaxtTotal(new List<Impuesto> { Imp("23", "50.00", "100.00", null, "und"), Imp("23", "50.00", "50.00", null, "und") }, "10", "COP");
            // Two code-23 entries with the same rate collapse into one subtotal: 100.00 + 50.00 =
            // 150.00.
            var s1 = Assert.Single(u.TaxSubtotal);
            Assert.Equal("150.00", u.TaxAmount.Value);
            // Base unit measure is the value "1" with unit code "94"; the rate "50.00" goes to
            // PerUnitAmount, and the name comes from code 23.
            Assert.Equal("0.00|150.00|1|94|50.00|INCarbono", string.Join("|", s1.TaxableAmount.Value, s1.TaxAmount.Value, s1.BaseUnitMeasure.Value,
                s1.BaseUnitMeasure.unitCode, s1.PerUnitAmount.Value, s1.TaxCategory.TaxScheme.Name.Value));
            // The per-unit form carries no Percent at all.
            Assert.Null(s1.TaxCategory.Percent);

            // An empty list leaves TaxAmount null rather than giving a zero total.
            Assert.Null(DianStandares.getTaxtTotal(new List<Impuesto>(), "10", "COP").TaxAmount);
        }

        [Fact]
        public void GetTaxtTotalILine_PorcentajeYPorUnidad()
        {
            // Per-unit subtotals on the line take this product unit.
            var p = new Producto { UnidadPdcto = "GLL" };
            var r = DianStandares.getTaxtTotalILine(p, new List<Impuesto> { Imp("01", "19.00", "380.00"), Imp("04", "8.00", "0.00", "100.00"),
                Imp("24", "10.00", "20.00"), Imp("24", "5.00", "5.00") }, "10", "COP");

            // "0.00" entries are dropped; one TaxTotal per code, percentage form keeps the text given.
            Assert.Equal(new[] { "01", "24" }, r.Select(t => t.TaxSubtotal[0].TaxCategory.TaxScheme.ID.Value));
            // The IVA entry has no base and its taxable amount comes out "0.00". The code-04 entry
            // with amount "0.00" is the one dropped.
            Assert.Equal("380.00|0.00|19.00", string.Join("|", r[0].TaxAmount.Value, r[0].TaxSubtotal[0].TaxableAmount.Value, r[0].TaxSubtotal[0].TaxCategory.Percent.Value));

            // Per unit: the line's unit, each subtotal with its own amount, summing to the total.
            Assert.Equal("25.00", r[1].TaxAmount.Value);
            // Unlike getTaxtTotal, the two code-24 entries with different rates stay as separate
            // subtotals inside one TaxTotal: 20.00 + 5.00 = 25.00, each with its own rate as
            // PerUnitAmount.
            Assert.Equal(new[] { "20.00:10.00:GLL", "5.00:5.00:GLL" },
                r[1].TaxSubtotal.Select(s => s.TaxAmount.Value + ":" + s.PerUnitAmount.Value + ":" + s.BaseUnitMeasure.unitCode));
        }

        [Fact]
        public void GetItemPropertyAdic_SoloRegistrosTipo0()
        {
            // A null list gives an empty result, not null.
            Assert.Empty(DianStandares.getItemPropertyAdic(null));
            var r = DianStandares.getItemPropertyAdic(new List<Remesas> {
                new Remesas { TipoReg = 0, IngresoId = 77m, RemNroRemEmpresa = "R-9", Valorflete = 1234.565m, remCantidadCargada = 10m, UndMed = "kg" },
                new Remesas { TipoReg = 2, IngresoId = 78m, RemNroRemEmpresa = "R-10" },
                new Remesas { TipoReg = 0, IngresoId = 79m, RemNroRemEmpresa = "R-11", Valorflete = 5m, remCantidadCargada = 2.5m, UndMed = "gal" } });
            // Only TipoReg 0 records yield properties: three each, named 01 to 03, holding
            // IngresoId, RemNroRemEmpresa and Valorflete to two decimals (1234.565 gives 1234.57,
            // 5 gives 5.00). The TipoReg 2 record adds nothing.
            Assert.Equal(new[] { "01=77", "02=R-9", "03=1234.57", "01=79", "02=R-11", "03=5.00" }, r.Select(i => i.Name.Value + "=" + i.Value.Value));
            // Index 2 and index 5 are the third property of each record. That property carries the
            // loaded quantity to two decimals, with "kg" turned into "KGM" and "gal" into "GLL".
            Assert.Equal("10.00 KGM", r[2].ValueQuantity.Value + " " + r[2].ValueQuantity.unitCode);
            Assert.Equal("2.50 GLL", r[5].ValueQuantity.Value + " " + r[5].ValueQuantity.unitCode);
        }
    }
}
