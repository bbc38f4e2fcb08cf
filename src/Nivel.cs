namespace CymeZa
{
    /// <summary>
    /// Nivel de gravedad del error
    /// </summary>
    public enum Nivel { advertencia }
}
