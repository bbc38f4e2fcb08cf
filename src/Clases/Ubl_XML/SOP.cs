/*
 * Holds the header data of one document: issuer and document identifiers, dates, the two Tercero
 * parties, totals, payment terms, currency, certificate location and output names, plus a nested
 * tax-type enum. It has no logic; every value is an auto-property, and most monetary totals are
 * carried as strings.
 */
using System;
using System.Collections.Generic;

namespace CymeZa.Clases.Ubl_XML
{
    class SOP
    {
        public string NitFacturadorE { get; set; }
        public string TipDocFacturadorE { get; set; }
        public string PrefijoSave { get; set; }
        public string TipDoc { get; set; }
        public string NumInterno { get; set; }
        public string Consecutivo { get; set; }
        public string IdCia { get; set; }
        public string IdAge { get; set; }
        public DateTime FechaCargue { get; set; }
        public DateTime Fecha { get; set; }
        public Tercero Proveedor { get; set; }
        public Tercero Cliente { get; set; }
        /// <summary>
        /// Amounts from here to VrReteICA are strings, so any number formatting and decimal
        /// separator must be applied before they are assigned.
        /// </summary>
        public string VrTotalImpuestos { get; set; }
        public string VrNeto { get; set; }
        public string VrCargos { get; set; }
        public string TarifaCargoGlobal { get; set; }
        public string VrDescuentos { get; set; }
        public string TarifaDctoGlobal { get; set; }
        public string VrAbonos { get; set; }
        public string VrSubTotal { get; set; }
        public string VrIVA { get; set; }
        public string VrIOtrosImp { get; set; }
        public string VrReteICA { get; set; }

        /// <summary>
        /// These percentages are whole numbers; an int cannot hold a fractional rate such as 0.5.
        /// </summary>
        public int VrIVAPorcentaje { get; set; }

        public int VrReteICAPorcentaje { get; set; }
        public DateTime FechaVence { get; set; }
        public string UUID { get; set; }
        public string Observaciones { get; set; }

        /// <summary>
        /// This FormaPago is an int, unlike the FormaPago class used as the list element type
        /// further down.
        /// </summary>
        public int FormaPago { get; set; }
        public string MedioPago { get; set; }
        public decimal TasaRealUS { get; set; }
        public string ModalidadFact { get; set; }
        public string orderreference { get; set; }

        public string CertificadoURL { get; set; }
        public string CertificadoClave { get; set; }
        private Resolucion Resolucion { get; set; }
        private List<String> OtrosDocumentos { get; set; }
        private List<Producto> Productos { get; set; }
        private List<Impuesto> Impuestos { get; set; }
        /// <summary>
        /// In this generic argument FormaPago names the class, because type lookup skips the int
        /// property of the same name; the same holds for Plazos on the next line.
        /// </summary>
        private List<FormaPago> Periodos { get; set; }
        private List<Plazos> Plazos { get; set; }
        private String ImgCUFE { get; set; }

        public string IdCountry { get; set; }
        public string IdCurrency { get; set; }
        public bool EsContingencia { get; set; }
        public bool Simulacion { get; set; }
        public string NameArchivo { get; set; }
        public string XmlEnviado { get; set; }
        /// <summary>
        /// These four amounts are strings too and are kept apart from the Vr totals above.
        /// </summary>
        public string _LineExtensionAmount { get; set; }
        public string _PayableAmount { get; set; }
        public string _TaxInclusiveAmount { get; set; }
        public string _TaxExclusiveAmount { get; set; }
        public string OrigenAdd { get; set; }
        public string nombreXml { get; set; }

        public string receiptdocumentreference { get; set; }
        public string despatchdocumentreference { get; set; }
        /// <summary>
        /// Members take the values 0 to 8 in declaration order, so reordering or inserting one
        /// changes the number of any member stored or compared as an int.
        /// </summary>
        public enum TipoImpuesto
        {
            IVA,
            ImpoConsumo,
            ReteICA,
            ReteIVA,
            ReteFuente,
            INCarbono,
            INCombustibles,
            SobretasaCombus,
            Soldicom
        }
    }
}
