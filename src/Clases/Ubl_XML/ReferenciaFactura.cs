using System;

namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Identifies the invoice that a debit note refers to.
    /// </summary>
    public class ReferenciaFactura
    {
        /// <summary>
        /// Codigo Documento Que Referencia la Nota debito
        /// </summary>
        public string TipDocFac { get; set; }
        /// <summary>
        /// Modalidad Documento Que Referencia la Nota debito
        /// </summary>
        public string ModalidadFac { get; set; }
        /// <summary>
        /// Moneda Documento Que Referencia la Nota debito
        /// </summary>
        public string IdCurrencyFac { get; set; }
        /// <summary>
        /// Prefijo Factura
        /// </summary>
        public string Prefijo { get; set; }

        /// <summary>
        /// Consecutivo factura interno
        /// </summary>
        public string ConsecutivoDIAN { get; set; }
        /// <summary>
        /// CUFE Factura
        /// </summary>
        public string CUFE { get; set; }
        /// <summary>
        /// Fecha
        /// </summary>
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Drops the time of day by formatting to yyyy-MM-dd and parsing back with the current
        /// culture. For example, a value at 14:30 comes back as midnight of the same day, with Kind
        /// Unspecified.
        /// </summary>
        public DateTime getFecha()
        {
            return Convert.ToDateTime(Fecha.ToString("yyyy-MM-dd"));
        }
    }
}
