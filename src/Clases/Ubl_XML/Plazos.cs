namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Describe los plazos acordados, posiblemente en forma de "10 días, 30 días". 
    /// </summary>  
    public class Plazos
    {
        /// <summary>
        /// Empty parameterless constructor; instances carry no state at all.
        /// </summary>
        public Plazos()
        {
        }
    }
}
