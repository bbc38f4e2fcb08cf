using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CymeZa.Funciones
{
    public static class Cifrado
    {
        /// <summary>
        /// SHA-384 de los bytes UTF-8 del texto, en hexadecimal (CUFE, CUDE, CUNE)
        /// </summary>
        public static string toSHA384(string texto)
        {
            using (var sha = SHA384.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(texto ?? "")).Select(b => b.ToString("x2")));
        }

        public static string toFileBase64(string rutaArchivo)
        {
            return Convert.ToBase64String(File.ReadAllBytes(rutaArchivo));
        }
    }
}
