/*
 * Plain holder for one line item with quantity, price and debited total, all kept as strings.
 */
namespace CymeZa.Clases.Ubl_XML
{
    public class ItemFacturaND
    {
        public string Id { set; get; }
        public string Descripcion { set; get; }
        public string Cantidad { set; get; }
        public string ValorTotalDebitado { set; get; }
        public string Precio { set; get; }
    }
}
