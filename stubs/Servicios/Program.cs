// Programa de servicios simulados: arranca en esta máquina los servicios externos que la
// biblioteca llama (DIAN, firma.php, firmador de autofacturas y generador de PDF) y se detiene
// con Enter. Sin una consola interactiva (entrada redirigida o cerrada) sigue corriendo.
using System;
using System.Threading;

namespace Servicios
{
    static class Program
    {
        static void Main()
        {
            Servidor.Iniciar();
            foreach (var url in Servidor.Urls) Console.WriteLine("Escuchando " + url);
            Console.WriteLine("Pulse Enter para detener.");
            if (Console.IsInputRedirected || Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            Servidor.Detener();
        }
    }
}
