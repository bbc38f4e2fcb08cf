using System;

namespace CymeZa
{
    /// <summary>
    /// Tipo de Error
    /// </summary>
    public class Error
    {
        /// <summary>
        /// Tipo
        /// </summary>
        private Tipo tipo { get; set; }

        /// <summary>
        /// Nivel
        /// </summary>
        private Nivel nivel { get; set; }

        /// <summary>
        /// Origen
        /// </summary>
        private string origen { get; set; }

        /// <summary>
        /// Descripcion
        /// </summary>
        private string descripcion { get; set; }

        /// <summary>
        /// Excepcion
        /// </summary>
        private Exception excepcion { get; set; }

        /// <summary>
        /// Fecha
        /// </summary>
        private DateTime fecha { get; set; }

        /// <summary>
        /// Contrcutor Clase
        /// </summary>
        /// <param name="agOrigen">Servicio que reporta el error</param>
        /// <param name="agDescripcion">Descripcion del error</param>
        /// <param name="agExcepcion">Exclepcion entregada por el error</param>
        /// <param name="agFecha">Fecha del Error</param>
        /// <param name="agTipo">Tipo de Error</param>
        /// <param name="agNivel">Nivel de gravedad del error</param>
        public Error(
            string agOrigen,
            string agDescripcion,
            Exception agExcepcion,
            DateTime agFecha,
            Tipo agTipo = Tipo.proceso,
            Nivel agNivel = Nivel.advertencia
            )
        {
            // Arguments are stored exactly as given, with no null checks. fecha is the caller's
            // timestamp, not the time this object was built. Defaults are proceso and advertencia.
            this.tipo = agTipo;
            this.nivel = agNivel;
            this.origen = agOrigen;
            this.descripcion = agDescripcion;
            this.excepcion = agExcepcion;
            this.fecha = agFecha;
        }

    }
}
