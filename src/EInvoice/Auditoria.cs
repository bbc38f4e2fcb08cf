using CymeZa;
using System;
using System.Collections.Generic;
namespace EInvoice
{

    
    /// <summary>
    /// Errors go into one static list shared by every caller. Entries are only ever added, so the
    /// list grows for the life of the process.
    /// </summary>
    public static class Auditoria
    {
        /// <summary>
        /// Listado para Resgistrar Errores
        /// </summary>
        private static List<Error> errores { get; set; } = new List<Error>();

        /// <summary>
        /// Guarda un error en el listado de errores
        /// </summary>
        /// <param name="agOrigen">Servicio que reporta el error</param>
        /// <param name="agDescripcion">Descripcion del error</param>
        /// <param name="agExcepcion">Excepcion entregada por el error</param>
        /// <param name="agFecha">Fecha del Error</param>
        /// <param name="agTipo">Tipo de Error</param>
        /// <param name="agNivel">Nivel de gravedad del error</param>
        public static void ReportarError(string agOrigen, string agDescripcion, Exception agExcepcion, DateTime agFecha, Tipo agTipo = Tipo.proceso, Nivel agNivel = Nivel.advertencia)
        {
            // The date is stored as passed in. The default type and level match the Error
            // constructor's defaults.
            errores.Add(new Error(agOrigen, agDescripcion, agExcepcion, agFecha, agTipo, agNivel));
        }

    }
}
