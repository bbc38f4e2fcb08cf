namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Describe la forma de pago acordada para esta factura y la fecha de vencimiento, si se da. 
    /// </summary>    

    public class FormaPago
    {
        /// <summary>
        /// Term length in days, stored as given; zero and negative values pass through unchanged.
        /// </summary>
        public int dias { get; set; }
    }
}
