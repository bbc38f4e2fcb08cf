namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Freight consignment note row, keyed by company, document type, invoice number and item.
    /// </summary>
    public class Remesas
    {
        /// <summary>
        /// Numero Remesa
        /// </summary>
        public string nroremesa { get; set; }
        /// <summary>
        /// valor flete de la remesa
        /// </summary>
        public decimal Valorflete { get; set; }
        /// <summary>
        /// 2 Despacho, 3 entrega
        /// </summary>
        public int TipoReg { get; set; }
        /// <summary>
        /// Unidad de medida
        /// </summary>
        public string UndMed { get; set; }
        /// <summary>
        /// Relacion ingreso-Remesa
        /// </summary>
        public decimal IngresoId { get; set; }
        /// <summary>
        /// Numero de remesa
        /// </summary>
        public string RemNroRemEmpresa { get; set; }
        /// <summary>
        /// Cantidad de despachada segun remesa
        /// </summary>
        public decimal remCantidadCargada { get; set; }
        /// <summary>
        /// Tipodocumento 
        /// </summary>
        public string TipDoc { get; set; }
        /// <summary>
        /// Id compañia
        /// </summary>
        public string IdCia { get; set; }
        /// <summary>
        /// Numero factura
        /// </summary>
        public int Factura { get; set; }
        /// <summary>
        /// Registro
        /// </summary>
        public int Item { get; set; }
        /// <summary>
        /// Id compañia
        /// </summary>
        public string IdCiaRem { get; set; }
    }
}
