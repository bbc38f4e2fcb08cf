using System.Collections.Generic;
using System.IO;
using CymeZa.Utilities;

namespace CymeZa.Funciones
{
    public static class ZipFileClsNET
    {
        /// <summary>
        /// Escribe el zip para la DIAN en rutaZip (terminada en .zip): una entrada por archivo, con
        /// su nombre solamente, en el orden de la lista. Devuelve la ruta, o null si fallo.
        /// </summary>
        public static string GetZIPDIAN(List<string> archivos, string rutaZip)
        {
            return new Generales_Utilidades().GenerarZip(archivos, "", Path.ChangeExtension(rutaZip, null));
        }
    }
}
