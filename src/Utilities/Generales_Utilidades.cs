/*
 * Bundles independent helpers that keep no shared state: packing files into a zip built in memory
 * and written to disk, deleting files, computing a check digit from an identifier's digits,
 * hashing concatenated fields with SHA-384 through Cifrado.toSHA384, and appending timestamped
 * lines to a text log. The zip, delete and check-digit helpers swallow every exception, so a
 * failure shows up only as a null path, a silent no-op or a fallback digit.
 */
using eFacturacionColombia_V2.Firma;
using CymeZa.Funciones;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography.Xml;
using System.Xml.Schema;

namespace CymeZa.Utilities
{
    /// <summary>
    /// Genercales Utilidades
    /// </summary>
    public class Generales_Utilidades
    {
        /// <summary>
        /// Metodo generador para comprimir zip
        /// </summary>
        /// <param name="ArchivosComprimir"></param>
        /// <param name="pathZip"></param>
        /// <param name="NameZip"></param>
        /// <returns></returns>
        public string GenerarZip(List<string> ArchivosComprimir, string pathZip, string NameZip)
        {
            // Any failure, such as a missing source file or an unwritable target, ends here with a
            // null return instead of an exception.
            try
            {
                byte[] archivoEscribir = null;
                using (var archivonuevo = new MemoryStream())
                {
                    // leaveOpen is true so the MemoryStream survives disposal of the archive;
                    // disposing the archive first is what writes the finished zip into the stream.
                    using (ZipArchive archivocomprimido = new ZipArchive(archivonuevo, ZipArchiveMode.Create, true))
                    {
                        foreach (var archivo in ArchivosComprimir)
                        {
                            var NombreArchivo = new FileInfo(archivo);
                            // Entries use only the file name, dropping folders, so two sources
                            // with the same name become two entries with the same name.
                            var ArchivoComprimido = archivocomprimido.CreateEntry(NombreArchivo.Name, CompressionLevel.Optimal);
                            using (Stream archivooriginal = new FileStream(archivo, FileMode.Open))
                            using (Stream entradazip = ArchivoComprimido.Open())
                                archivooriginal.CopyTo(entradazip);
                        }
                    }
                    // Must run after the archive's using block closes, or the bytes would lack the
                    // zip's closing directory.
                    archivoEscribir = archivonuevo.ToArray();
                }
                // pathZip is joined as is, so it needs its trailing separator, e.g. "C:\out\" +
                // "lote" gives "C:\out\lote.zip".
                File.WriteAllBytes(pathZip + NameZip + ".zip", archivoEscribir);

                return pathZip + NameZip + ".zip";
            }
            catch (Exception)
            {
                return null;

            }
        }

        /// <summary>
        /// Metod para eliminar Archivos
        /// </summary>
        /// <param name="ArchivosEliminar"></param>
        /// <param name="ArchivoDelete"></param>
        /// <returns></returns>
        public void RemoverFiles(List<string> ArchivosEliminar = null, string ArchivoDelete = null)
        {
            try
            {
                // The list wins when both arguments are given; with both null, File.Delete(null)
                // throws and the catch hides it.
                if (ArchivosEliminar != null)
                {
                    // The catch sits outside the loop, so the first failed delete skips every
                    // remaining file.
                    foreach (var ArchivoEliminar in ArchivosEliminar)
                    {
                        File.Delete(ArchivoEliminar);
                    }
                }
                else
                {
                    File.Delete(ArchivoDelete);
                }
            }
            catch (Exception)
            {
                
            }
        }

        public string CalcDigVerifica(string Nit)
        {
            string digito;
            int li_numero, suma, li_residuo = 0;
            int[] vpri = new int[15];
            try
            {
                vpri[0] = 3;
                vpri[1] = 7;
                vpri[2] = 13;
                vpri[3] = 17;
                vpri[4] = 19;
                vpri[5] = 23;
                vpri[6] = 29;
                vpri[7] = 37;
                vpri[8] = 41;
                vpri[9] = 43;
                vpri[10] = 47;
                vpri[11] = 53;
                vpri[12] = 59;
                vpri[13] = 67;
                vpri[14] = 71;
                suma = 0;
                li_residuo = 0;

                // Digits are weighted from the rightmost one, e.g. "12": 2*3 + 1*7 = 13, 13 % 11 =
                // 2, result 11 - 2 = 9.
                for (li_numero = 0; li_numero < Nit.Length; li_numero++)
                {
                    digito = Nit[Nit.Length - 1 - li_numero].ToString();
                    // A non-digit or more than 15 characters throws here; the catch then returns
                    // "0", since li_residuo is still zero.
                    suma = suma + (Convert.ToInt32(digito) * vpri[li_numero]);
                }

                li_residuo = suma % 11;
                // A remainder of 0 or 1 is returned unchanged as the digit.
                if (li_residuo > 1)
                {
                    int liDigitoCalculado = 11 - li_residuo;
                    return liDigitoCalculado.ToString();
                }
            }
            catch (Exception)
            {
                
            }
            return li_residuo.ToString();
        }

        #region Sincronización UUID - Cude

        /// <summary>
        /// Calcular Cude con SHA384
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public string CalcularCude(string idEvento, string DocumentoGenerador, string DocumentoReceptor, string Evento, string PrefijoFactura, string NumeroFactura, string PinSofware, string Fecha, string Hora, string tipoDocumento = null)
        {
            // The order of the fields in the concatenation decides the hash; a null tipoDocumento
            // becomes "01", and the hex result is lowercased.
            return Cifrado.toSHA384(idEvento + Fecha + Hora +
            DocumentoGenerador + DocumentoReceptor + Evento + PrefijoFactura + NumeroFactura + (tipoDocumento == null ? "01" : tipoDocumento) + PinSofware).ToLower();
        }

        /// <summary>
        /// Calcular Cune con SHA384
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public string CalcularCune(string idAjuste, string Fecha, string Hora, string NitEmpleador, string pinSoftware, string ambiente)
        {
            // The fixed literals are hashed between the caller's fields, so only the date, time,
            // employer id, pin and environment vary the result.
            return Cifrado.toSHA384(idAjuste + Fecha + Hora + "0.000.000.00" + NitEmpleador + "0103" + pinSoftware + ambiente).ToLower();
        }

        #endregion

        /// <summary>
        /// LogEntry en Txt
        /// </summary>
        /// <param name="descripcion"></param>
        /// <param name="path"></param>
        public void Observador(string descripcion, string path)
        {
            // Passing true appends to an existing file and creates the file if it is missing.
            using (StreamWriter w = new StreamWriter(path, true))
            {            
                // DateTime.Now is formatted with the current culture, so the timestamp layout
                // differs between machines.
                w.WriteLine(DateTime.Now + ": " + descripcion);
                w.Close();
            }
        }

    }
}
