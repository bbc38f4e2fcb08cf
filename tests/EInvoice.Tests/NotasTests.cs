using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml;
using CymeZa.Clases.Ubl_XML;
using CymeZa.Funciones;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Xunit;

namespace EInvoice.Tests
{
    /// <summary>
    /// Tests in this collection share one working folder, and xUnit does not run tests of the same
    /// collection in parallel.
    /// </summary>
    [Collection(nameof(CarpetaDeTrabajo))]
    public class NotasTests
    {
        /// <summary>
        /// A fixed load time keeps the "2026-03-02" date and "10:30:00" time in every expected CUDE
        /// and QR text deterministic.
        /// </summary>
        private static readonly DateTime Cargue = new DateTime(2026, 3, 2, 10, 30, 0);
        private static readonly ReferenciaFactura Factura1 = new ReferenciaFactura
        {
            TipDocFac = "FC1", ModalidadFac = "ventas", Prefijo = "SETP", ConsecutivoDIAN = "990000001", CUFE = "cufe-1", Fecha = new DateTime(2026, 2, 1)
        };

        private static NotaCredito Credito(string tipDoc = "DEV", Tercero cliente = null)
        {
            var nc = new NotaCredito(Comun.Resolucion())
            {
                NitFacturadorE = "900373115", TipDoc = tipDoc, Consecutivo = "NC15", FechaCargue = Cargue, Fecha = Cargue, FechaVence = Cargue,
                Proveedor = Comun.Facturador(), Cliente = cliente ?? Comun.Adquiriente(), NombreComercial = "Facturador", CertificadoClave = Comun.Clave,
                _LineExtensionAmount = "100000.00", _TaxExclusiveAmount = "100000.00", _TaxInclusiveAmount = "119000.00", _PayableAmount = "119000.00",
                VrDescuentos = "0.00", VrCargos = "0.00", VrIVA = "19000.00"
            };
            nc.asociarFactura(Factura1);
            return nc;
        }

        private static NotaDebito Debito(Tercero cliente = null)
        {
            var nd = new NotaDebito(Comun.Resolucion())
            {
                NitFacturadorE = "900373115", TipDoc = "NDF", Consecutivo = "ND7", FechaCargue = Cargue, Fecha = Cargue, FechaVence = Cargue,
                Proveedor = Comun.Facturador(), Cliente = cliente ?? Comun.Adquiriente(), CertificadoClave = Comun.Clave,
                _LineExtensionAmount = "5000.00", _TaxExclusiveAmount = "5000.00", _TaxInclusiveAmount = "5950.00", _PayableAmount = "5950.00", VrIVA = "950.00"
            };
            nd.asociarFactura(Factura1);
            return nd;
        }

        private static Impuesto Iva(string valor, string baseImp) =>
            new Impuesto { IdImpuesto = "01", VrImpuesto = valor, VrPorcentaje = "19.00", BaseImpuesto = baseImp, UnidadPdcto = "UND" };

        private static XmlNamespaceManager Ns(XmlDocument doc)
        {
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            ns.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            return ns;
        }

        private static XmlDocument Doc(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        private static string[] Valores(XmlDocument doc, string xpath) =>
            doc.SelectNodes(xpath, Ns(doc)).Cast<XmlNode>().Select(n => n.InnerText).ToArray();

        private static string Sha(string s) => Cifrado.toSHA384(s).ToLower();

        /// <summary>
        /// La imagen QR del texto documentado: PNG de 500 px (credito) o JPEG de modulos de 5 px (debito)
        /// </summary>
        private static string Qr(string numero, string valFac, string valIva, string valTot, string cude, bool png)
        {
            // The QR text must match byte for byte: lines joined with Environment.NewLine,
            // ValOtroIm left empty, and date, time and DocAdq taken from the fixed fixtures.
            new QrEncoder(ErrorCorrectionLevel.L).TryEncode(string.Join(Environment.NewLine, "NumFac: " + numero, "FecFac: 2026-03-02", "Hora: 10:30:00", "NitFac: 900373115",
                "DocAdq: 800197268", "ValFac: " + valFac, "ValIva: " + valIva, "ValOtroIm: ", "ValTolFac: " + valTot, "CUDE: " + cude), out var qr);
            var ms = new MemoryStream();
            // The renderer settings must match the note's own, because the assertion compares the
            // encoded image bytes, not the decoded text.
            if (png) new GraphicsRenderer(new FixedCodeSize(500, QuietZoneModules.Four), Brushes.Black, Brushes.White).WriteToStream(qr.Matrix, ImageFormat.Png, ms);
            else new DrawingBrushRenderer(new FixedModuleSize(5, QuietZoneModules.Two)).WriteToStream(qr.Matrix, ImageFormatEnum.JPEG, ms);
            return Convert.ToBase64String(ms.ToArray());
        }

        private static void ReferenciaALaFactura(XmlDocument doc, string codigo, string concepto)
        {
            // DiscrepancyResponse children in order: reference, code, description. "SETP990000001"
            // is Prefijo followed by ConsecutivoDIAN.
            Assert.Equal(new[] { "SETP990000001", codigo, concepto }, Valores(doc, "/*/cac:DiscrepancyResponse/*"));
            // The invoice date is written as yyyy-MM-dd, so 2026-02-01 becomes "2026-02-01".
            Assert.Equal(new[] { "SETP990000001", "cufe-1", "2026-02-01" }, Valores(doc, "/*/cac:BillingReference/cac:InvoiceDocumentReference/*"));
        }

        [Fact]
        public void NotaCredito_GenerarZip_FirmadaConCudeYFactura()
        {
            var dir = Comun.Carpeta();
            var nc = Credito();
            nc.agregarConcepto(NotaCredito.TipoConcepto.DevolucionXParteBienesOServicios);
            nc.agregarImpuesto(Factura.TipoImpuesto.IVA, "19.00", "19000.00", "100000.00");
            nc.agregarProducto("P1", "Producto uno", "UND", "1.00", "100000.00", "100000.00", "0.00", "100000.00", "0.00", new List<Impuesto> { Iva("19000.00", "100000.00") });

            // The credit note is given the certificate file name; the debit note below takes only
            // the folder.
            var doc = Comun.XmlFirmadoDelZip(nc.GenerarZip(dir, Comun.Certificado + ".p12"), "nc");

            // CUDE input: number, date+time, subtotal, "01"+IVA, "04"+"0.00", "03"+"0.00", total,
            // issuer NIT, buyer NIT, "12345", then "1" for a non-simulated note. It is hashed and
            // lower-cased.
            var cude = Sha("NC15" + "2026-03-0210:30:00" + "100000.00" + "0119000.00" + "040.00" + "030.00" + "119000.00" + "900373115" + "800197268" + "12345" + "1");
            Assert.Equal(new[] { cude }, Valores(doc, "/*/cbc:UUID"));
            Assert.Equal(cude, nc.UUID);
            ReferenciaALaFactura(doc, "1", "devolucion_bienes_servicios");
            Assert.Equal(new[] { "Producto uno" }, Valores(doc, "//cac:CreditNoteLine/cac:Item/cbc:Description"));
            // getCUDE returns the base64 QR image, not the hash held in UUID.
            Assert.Equal(Qr("NC15", "100000.00", "19000.00", "119000.00", cude, true), nc.getCUDE());
        }

        [Fact]
        public void NotaDebito_GenerarZip_FirmadaConCudeYFactura()
        {
            var dir = Comun.CarpetaConCertificado();
            var nd = Debito();
            nd.agregarConcepto(NotaDebito.TipoConcepto.Intereses);
            nd.agregarImpuesto(Factura.TipoImpuesto.IVA, "19.00", "950.00", "5000.00");

            var doc = Comun.XmlFirmadoDelZip(nd.GenerarZip(dir), "nd");

            // The IVA of 950.00 enters as "01950.00", with no separator after its code.
            var cude = Sha("ND7" + "2026-03-0210:30:00" + "5000.00" + "01950.00" + "040.00" + "030.00" + "5950.00" + "900373115" + "800197268" + "12345" + "1");
            Assert.Equal(new[] { cude }, Valores(doc, "/*/cbc:UUID"));
            ReferenciaALaFactura(doc, "1", "intereses");
            // The debit note has no agregarProducto call, yet a DebitNoteLine still carries the
            // 950.00 tax next to the document total.
            Assert.Equal(new[] { "950.00", "950.00" }, Valores(doc, "//cac:DebitNoteLine/cac:TaxTotal/cbc:TaxAmount|/*/cac:TaxTotal/cbc:TaxAmount"));
            Assert.Equal(Qr("ND7", "5000.00", "950.00", "5950.00", cude, false), nd.getCUDE());
        }

        [Fact]
        public void NotaCredito_CopiasJsonDeImpuestosYDescuentos_ConservanSusMiembros()
        {
            var nc = Credito();
            nc.VrDescuentos = "1000.00";
            nc.TarifaDctoGlobal = "1.00";
            nc.agregarConcepto(NotaCredito.TipoConcepto.DescuentoTotal);
            var carbono = new Impuesto { IdImpuesto = "23", VrImpuesto = "30.00", VrPorcentaje = "15.00", BaseImpuesto = "0.00", UnidadPdcto = "UND" };
            nc.agregarProducto("P1", "Gasolina", "UND", "2.00", "50000.00", "50000.00", "0.00", "100000.00", "0.00", new List<Impuesto> { Iva("19000.00", "100000.00"), carbono });

            var doc = Doc(nc.GenerarNota());

            // There are two TaxTotal groups, IVA and tax 23, and each carries a rounding of
            // "0.00".
            Assert.Equal(new[] { "0.00", "0.00" }, Valores(doc, "/*/cac:TaxTotal/cbc:RoundingAmount"));
            var perUnit = doc.SelectSingleNode("/*/cac:TaxTotal/cac:TaxSubtotal[cac:TaxCategory/cac:TaxScheme/cbc:ID='23']", Ns(doc));
            Assert.Equal("1", perUnit.SelectSingleNode("cbc:BaseUnitMeasure", Ns(doc)).InnerText);
            // A per-unit tax is written with base quantity 1 in unit "94".
            Assert.Equal("94", perUnit.SelectSingleNode("cbc:BaseUnitMeasure/@unitCode", Ns(doc)).Value);
            // PerUnitAmount takes the 15.00 rate field, not the 30.00 tax value.
            Assert.Equal("15.00", perUnit.SelectSingleNode("cbc:PerUnitAmount", Ns(doc)).InnerText);
            Assert.Equal("COP", perUnit.SelectSingleNode("cbc:PerUnitAmount/@currencyID", Ns(doc)).Value);
            // Discount children: ID 1, ChargeIndicator false, reason 11 and its name, multiplier
            // from TarifaDctoGlobal, amount from VrDescuentos, then the 100000.00 base.
            Assert.Equal(new[] { "1", "false", "11", "Otro Descuento", "1.00", "1000.00", "100000.00" }, Valores(doc, "/*/cac:AllowanceCharge/*"));
            Assert.Equal(new[] { "0.00", "0.00" }, Valores(doc, "//cac:CreditNoteLine/cac:TaxTotal/cbc:RoundingAmount"));
        }

        [Fact]
        public void Conceptos_CodigosYNombresEnOrden_YSinConceptoNoHayNota()
        {
            var nc = Credito("NCF");
            // Enum.GetValues yields values in numeric order, so the codes come out as 1 to 6.
            foreach (NotaCredito.TipoConcepto c in Enum.GetValues(typeof(NotaCredito.TipoConcepto))) nc.agregarConcepto(c);
            var doc = Doc(nc.GenerarNota());
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, Valores(doc, "/*/cac:DiscrepancyResponse/cbc:ResponseCode"));
            Assert.Equal(new[] { "devolucion_bienes_servicios", "anulacion_factura_electronica", "rebaja_total_aplicada", "decuento_total_aplicado", "falta_de_requerimientos", "Otros" },
                Valores(doc, "/*/cac:DiscrepancyResponse/cbc:Description"));
            // Nota tipo N: una sola linea que lleva el nombre del primer concepto
            Assert.Equal(new[] { "devolucion_bienes_servicios" }, Valores(doc, "//cac:CreditNoteLine/cac:Item/cbc:Description"));

            var nd = Debito();
            foreach (NotaDebito.TipoConcepto c in Enum.GetValues(typeof(NotaDebito.TipoConcepto))) nd.agregarConcepto(c);
            doc = Doc(nd.GenerarNota());
            Assert.Equal(new[] { "1", "2", "3" }, Valores(doc, "/*/cac:DiscrepancyResponse/cbc:ResponseCode"));
            Assert.Equal(new[] { "intereses", "gastos_por_cobrar", "cambio_del_valor" }, Valores(doc, "/*/cac:DiscrepancyResponse/cbc:Description"));

            // A note with no concept produces an empty string, not a partial XML.
            Assert.Equal("", Credito("NCF").GenerarNota());
            Assert.Equal("", Debito().GenerarNota());
        }

        [Fact]
        public void NotaDebito_TopeDeCincoImpuestos()
        {
            var nd = Debito();
            nd.agregarConcepto(NotaDebito.TipoConcepto.CambioValor);
            // Six taxes are added; the sixth is dropped without an exception, and the first five
            // keep their order.
            for (var i = 1; i <= 6; i++) nd.agregarImpuesto(Factura.TipoImpuesto.ReteFuente, "1.00", i + ".00", "100.00");
            Assert.Equal(5, nd.getIpmtosNota().Count);
            Assert.Equal(new[] { "1.00", "2.00", "3.00", "4.00", "5.00" }, Valores(Doc(nd.GenerarNota()), "/*/cac:TaxTotal/cbc:TaxAmount"));
        }

        [Fact]
        public void ConsumidorFinal_EsquemaTrece_ValoresFijos_SinDirecciones()
        {
            // The DV, TaxLevelCode, name and person type given here are all replaced by the fixed
            // final-consumer values checked below.
            var final = new Tercero { Nit = "222222222222", DVNit = "7", TipDoc = "N", TipPersonaJ = "1", RazonSocial = "Consumidor", TaxLevelCode = "O-13" };
            var nc = Credito("NCF", final);
            nc.agregarConcepto(NotaCredito.TipoConcepto.Otros);
            var nd = Debito(final);
            nd.agregarConcepto(NotaDebito.TipoConcepto.Intereses);
            foreach (var xml in new[] { nc.GenerarNota(), nd.GenerarNota() })
            {
                var doc = Doc(xml);
                const string party = "/*/cac:AccountingCustomerParty/";
                Assert.Equal(new[] { "2" }, Valores(doc, party + "cbc:AdditionalAccountID"));
                // InnerText of cac:TaxScheme joins its ID and Name, giving "ZZNo aplica".
                Assert.Equal(new[] { "consumidor final", "222222222222", "R-99-PN", "ZZNo aplica" }, Valores(doc, party + "cac:Party/cac:PartyTaxScheme/*"));
                Assert.Equal("13", doc.SelectSingleNode(party + "cac:Party/cac:PartyTaxScheme/cbc:CompanyID/@schemeName", Ns(doc)).Value);
                Assert.Equal("49", doc.SelectSingleNode(party + "cac:Party/cac:PartyTaxScheme/cbc:TaxLevelCode/@listName", Ns(doc)).Value);
                Assert.Empty(Valores(doc, party + "cac:Party/cac:PhysicalLocation"));
            }
        }

        [Fact]
        public void Cude_ImpuestoFaltante()
        {
            // Un impuesto 01, 04 o 03 que falta entra con su codigo y "0.00"; el presente, con su codigo y valor
            var nc = Credito("NCF");
            nc.agregarConcepto(NotaCredito.TipoConcepto.AnulacionFactura);
            // The XML is discarded; the call runs only to set UUID.
            nc.GenerarNota();
            // With no tax added, IVA also enters as "010.00".
            Assert.Equal(Sha("NC15" + "2026-03-0210:30:00" + "100000.00" + "010.00" + "040.00" + "030.00" + "119000.00" + "900373115" + "800197268" + "12345" + "1"), nc.UUID);

            var nd = Debito();
            nd.Simulacion = true;
            nd.agregarConcepto(NotaDebito.TipoConcepto.Intereses);
            nd.agregarImpuesto(Factura.TipoImpuesto.ReteICA, "0.30", "15.00", "5000.00");
            nd.agregarImpuesto(Factura.TipoImpuesto.ImpoConsumo, "8.00", "400.00", "5000.00");
            var doc = Doc(nd.GenerarNota());
            // ReteICA enters under "03" and ImpoConsumo under "04". Simulacion switches the last
            // field to "2", as well as the UUID schemeID.
            var cude = Sha("ND7" + "2026-03-0210:30:00" + "5000.00" + "010.00" + "04400.00" + "0315.00" + "5950.00" + "900373115" + "800197268" + "12345" + "2");
            Assert.Equal(new[] { cude }, Valores(doc, "/*/cbc:UUID"));
            Assert.Equal("2", doc.SelectSingleNode("/*/cbc:UUID/@schemeID", Ns(doc)).Value);
        }

        private static (NotaCredito, NotaDebito) AnulacionEIntereses()
        {
            var nc = Credito("NCF");
            nc.agregarConcepto(NotaCredito.TipoConcepto.AnulacionFactura);
            var nd = Debito();
            nd.agregarConcepto(NotaDebito.TipoConcepto.Intereses);
            return (nc, nd);
        }

        [Fact]
        public void Notas_SinCarpeta_FirmanConElCertificadoDeLaCarpetaPrincipal()
        {
            var (nc, nd) = AnulacionEIntereses();
            // GenerarXML takes no folder; the file it writes must still carry a valid signature
            // when run from another directory.
            Assert.True(Comun.FirmaValida(File.ReadAllBytes(Comun.DesdeOtraCarpeta(() => nc.GenerarXML()))));
            Assert.True(Comun.FirmaValida(File.ReadAllBytes(Comun.DesdeOtraCarpeta(() => nd.GenerarXML()))));
        }

        [Fact]
        public void Notas_FirmaFallida_LlegaAlLlamador()
        {
            var (nc, nd) = AnulacionEIntereses();
            // With a wrong key, signing must throw to the caller rather than yield a zip.
            nc.CertificadoClave = nd.CertificadoClave = "otra";
            Assert.ThrowsAny<Exception>(() => nc.GenerarZip(Comun.Carpeta(), Comun.Certificado + ".p12"));
            Assert.ThrowsAny<Exception>(() => nd.GenerarZip(Comun.CarpetaConCertificado()));
        }
    }
}
