/*
 * Plain data holders for an invoice product line and its per-item taxes. Amounts, rates and
 * quantities are kept as strings with no parsing or checks. A Producto carries its taxes as a list
 * of Impuesto objects.
 */
using System.Collections.Generic;

namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// One tax entry for an item. Base, value and percentage are raw strings, so callers format and
    /// parse them themselves.
    /// </summary>
    public class Impuesto
    {
        public string ItemImpto { get; set; }
        public string IdImpuesto { get; set; }
        public string BaseImpuesto { get; set; }
        public string VrImpuesto { get; set; }
        public string VrPorcentaje { get; set; }
        public string UnidadPdcto { get; set; }

        public Impuesto()
        {
        }
    }
    public class Producto
    {
        public string IdItem { get; set; }
        public string ItemRealSys { get; set; }
        public string IdProducto { get; set; }
        public string Descripcion { get; set; }
        public string Salidas { get; set; }
        public string VrUnitarioBruto { get; set; }
        public string VrUnitarioNeto { get; set; }
        public string VrDctoItem { get; set; }
        public string VrNetoItem { get; set; }
        public string UnidadPdcto { get; set; }
        public string TarifaDcto { get; set; }
        /// <summary>
        /// The only non-string value field. It defaults to false when unset.
        /// </summary>
        public bool EsObsequio { get; set; }
        public Mandatario MandatarioItem { get; set; }
        /// <summary>
        /// Null until assigned, since the empty constructor initializes nothing. Check it before
        /// adding or iterating.
        /// </summary>
        public List<Impuesto> ImpuestosPorItem { get; set; }
        /// <summary>
        /// Also null by default, like ImpuestosPorItem.
        /// </summary>
        public List<Remesas> Remesa { get; set; }
        public string Soldicom { get; set; }
        public string SobretasaCombus { get; set; }
        public string ImpuestoGloval { get; set; }

        public Producto()
        {
        }
    }
}
