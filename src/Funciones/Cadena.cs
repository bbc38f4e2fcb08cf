using System;
using System.Globalization;

namespace CymeZa.Funciones
{
    /// <summary>
    /// Conversiones de texto y valores con el formato que pide la DIAN (cultura invariante)
    /// </summary>
    public static class Cadena
    {
        /// <summary>
        /// Texto con punto decimal a decimal. Null, vacio o un texto invalido dan 0.
        /// </summary>
        public static decimal ConvertToDecimal(this string valor)
        {
            decimal resultado;
            return decimal.TryParse(valor, NumberStyles.Number, CultureInfo.InvariantCulture, out resultado) ? resultado : 0;
        }

        /// <summary>
        /// Redondeo a dos decimales (0.5 se aleja de cero), como "0.00"
        /// </summary>
        public static string RedondeoDianFin(this decimal valor)
        {
            return Math.Round(valor, 2, MidpointRounding.AwayFromZero).ToString("0.00", CultureInfo.InvariantCulture);
        }

        public static string convertirDecimalAString(this decimal valor)
        {
            return valor.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Completa con ceros a la izquierda hasta la longitud; un texto mas largo queda igual.
        /// </summary>
        public static string llenarCeroIzqDer(string valor, int longitud)
        {
            return (valor ?? "").PadLeft(longitud, '0');
        }
    }
}
