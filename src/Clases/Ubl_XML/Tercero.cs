using System;
using System.Collections.Generic;

namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Datos de una parte del documento (facturador, adquiriente, empleador o trabajador).
    /// IdLocalidad y PostalZone no pueden ser null: los documentos los recortan.
    /// </summary>
    public class Tercero
    {
        public String Nit { get; set; }
        public String DVNit { get; set; }
        /// <summary>
        /// Una letra (R, T, C, E, N, P, O, U, X), ver DianStandares.getTipoIDFiscal
        /// </summary>
        public String TipDoc { get; set; }
        /// <summary>
        /// "1" persona juridica, "2" persona natural
        /// </summary>
        public String TipPersonaJ { get; set; }
        public String RazonSocial { get; set; }
        public String PrimerNombre { get; set; }
        public String SegundoNombre { get; set; }
        public String Apellidos { get; set; }
        public String IdLocalidad { get; set; }
        public String Localidad { get; set; }
        public String PostalZone { get; set; }
        public String IdDepartamento { get; set; }
        public String Departamento { get; set; }
        public String Direccion { get; set; }
        public String CodPaisISO { get; set; }
        public String Pais { get; set; }
        public String TaxLevelCode { get; set; }
        public String TaxLevelCodeLName { get; set; }
        public String Telefono { get; set; }
        public String Celular { get; set; }
        public String Email { get; set; }
        public Dictionary<String, String> EmailsContacts { get; set; }
    }
}
