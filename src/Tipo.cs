namespace CymeZa
{
    /// <summary>
    /// Tipo de Error
    /// </summary>
    public enum Tipo { proceso, factura }
}
