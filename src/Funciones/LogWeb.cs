using System;
using System.Collections.Generic;
using System.IO;

namespace CymeZa.Funciones
{
    /// <summary>
    /// Registro de tareas y errores. Se acumulan y write() los agrega al archivo log.txt de la
    /// carpeta principal. Se llama dentro de bloques catch, asi que nunca lanza excepciones.
    /// </summary>
    public class LogWeb
    {
        protected LogWeb() { }

        public static List<string> tareas { get; } = new List<string>();
        private static readonly List<Exception> errores = new List<Exception>();

        public static void escribirError(Exception e)
        {
            lock (tareas) errores.Add(e);
        }

        public static void write()
        {
            try
            {
                lock (tareas)
                {
                    var lineas = new List<string>();
                    tareas.ForEach(t => lineas.Add(DateTime.Now.ToString("s") + " " + t));
                    errores.ForEach(e => lineas.Add(DateTime.Now.ToString("s") + " ERROR " + e));
                    File.AppendAllLines(Path.Combine(ContratoComponentes.Funciones.getMainDirectory(), "log.txt"), lineas);
                    tareas.Clear();
                    errores.Clear();
                }
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Otro nombre del mismo registro (LogWeb)
    /// </summary>
    public class Log : LogWeb { }
}
