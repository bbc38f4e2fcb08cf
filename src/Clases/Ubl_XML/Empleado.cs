/*
 * Plain property holder for an employee record, with worker type and subtype, identity document,
 * names, work location, contract type and salary. All properties are strings except the two bool
 * flags AltoRiesgoPen and SalarioIntegral, so Sueldo is kept as text.
 */
namespace CymeZa.Clases.Ubl_XML
{
    public class Empleado
    {
        public string  CodEmpleado { get; set; }
        public string TipoTrabajador { get; set; }
        public string SubTipTrabajador { get; set; }
        public bool AltoRiesgoPen { get; set; }

        public string TipoDocumento { get; set; }
        public string NumeroDocumento { get; set; }
        public string Apellidos { get; set; }
        public string Nombres { get; set; }

        public string LugarTrabajoPais { get; set; }
        public string LugarTrabajoDeptoEstado { get; set; }
        public string LugarTrabajoMuniCiudad { get; set; }
        public string LugarTrabajoDir { get; set; }
        public bool SalarioIntegral { get; set; }
        public string TipoContrato { get; set; }
        public string Sueldo { get; set; }
    }
}
