/*
 * Builds an electronic payroll adjustment note for one employee from the values a caller sets on
 * AjusteNomina, then signs it and packs it into a zip. GenerarZip calls GenerarXML, which calls
 * GenerarAjusteNomEmpleado. That method fills the generated serialization types, hashes the CUNE
 * source string, renders a QR image and serializes the tree. GenerarXML then rewrites the XML
 * declaration, saves the file, signs it and overwrites the file with the signed bytes. The inputs
 * must be set before the first call, and each list the builder counts must be non-null. The hashed
 * CUNE, QR image, file name and signed XML stay in properties for the caller to read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Carries one employee's adjustment data as settable properties, plus a few private values
    /// that GenerarAjusteNomEmpleado computes and the later steps reuse. An instance is meant to be
    /// filled first and generated after, since no property is checked or defaulted before use.
    /// </summary>
    public class AjusteNomina
    {
        public DateTime FechaIngreso { get; set; }
        /// <summary>
        /// A null value selects the Periodo variant without a retirement date. Any value is cut to
        /// its calendar date and written as FechaRetiro.
        /// </summary>
        public DateTime? FechaRetiro { get; set; }
        /// <summary>
        /// The month of FechaPagoIni also sets the single FechasPagos entry, which is always the
        /// last day of that month.
        /// </summary>
        public DateTime FechaPagoIni { get; set; }
        public DateTime FechaPagoFin { get; set; }
        /// <summary>
        /// Copied as given into Periodo.TiempoLaborado, with no check against the dates.
        /// </summary>
        public string TiempoLaboradoEmpleado { get; set; }
        /// <summary>
        /// When set, every occurrence of this text is removed from Consecutivo before it goes into
        /// the XML file name. The zip name uses Consecutivo unchanged.
        /// </summary>
        public string IdCia { get; set; }
        /// <summary>
        /// Besides filling the employer blocks, its Nit is part of the CUNE source, the QR text,
        /// the Notas line, both file names and the certificate subfolder.
        /// </summary>
        public Tercero Empleador { get; set; }
        public Empleado Trabajador { get; set; }
        /// <summary>
        /// Goes into NumeroSecuenciaXML of both note variants and, zero-filled to width 15, into
        /// the XML and zip file names.
        /// </summary>
        public string Consecutivo { get; set; }
        /// <summary>
        /// Gives the generation date (its calendar day) and the generation time HoraGen. The time
        /// is formatted with "K", so the DateTime kind changes the text and the hash.
        /// </summary>
        public DateTime FechaCargue { get; set; }
        /// <summary>
        /// Chooses the test or production lookup address only for the Resolucion extension.
        /// CodigoQR chooses its address from Ambiente instead.
        /// </summary>
        public bool Simulacion { get; set; }
        public string IdSoftware { get; set; }
        /// <summary>
        /// Part of the CUNE source and of the SoftwareSC hash (IdSoftware + PIN + Numero), but kept
        /// out of the Notas line and the QR text.
        /// </summary>
        public string PIN { get; set; }
        /// <summary>
        /// Written by GenerarXML with the generated file name, extension included. NameArchivo
        /// receives the same name without ".xml".
        /// </summary>
        public string nombreXml { get; set; }
        public string NameArchivo { get; set; }
        /// <summary>
        /// Handed to the signer as the certificate password.
        /// </summary>
        public string CertificadoClave { get; set; }
        /// <summary>
        /// Holds the signed file's bytes as Base64 after GenerarXML succeeds, and stays unset if
        /// signing throws.
        /// </summary>
        public string XmlEnviado { get; set; }
        public List<string> Notas { get; set; }
        public string Numero { get; set; }
        /// <summary>
        /// Goes into the CUNE source as its decimal text. The value 2 selects the test lookup host
        /// for CodigoQR, and any other value selects the production host.
        /// </summary>
        public int Ambiente { get; set; }
        /// <summary>
        /// The totals are strings, so their exact formatting reaches the CUNE hash, the Notas line,
        /// the QR text and the totals elements unchanged.
        /// </summary>
        public string DevengTotal { get; set; }
        public string DeduccTotal { get; set; }
        /// <summary>
        /// Written as its decimal text into Pago.Forma.
        /// </summary>
        public int Forma { get; set; }
        /// <summary>
        /// When this is exactly "10", the Pago element carries only Forma and Metodo. Any other
        /// value, null included, also writes Banco, TipoCuenta and NumeroCuenta.
        /// </summary>
        public string Metodo { get; set; }
        public string Banco { get; set; }
        public string TipoCuenta { get; set; }
        public string NumeroCuenta { get; set; }
        /// <summary>
        /// Written as its decimal text into Devengados.Basico.
        /// </summary>
        public int DiasTrabajados { get; set; }
        public string SueldoTrabajado { get; set; }
        public string AuxTransporte { get; set; }
        public string ViatManutAlojS { get; set; }
        public string ViatManutAlojNS { get; set; }
        /// <summary>
        /// This and the other overtime and vacation lists must be non-null: an empty list is left
        /// out of the XML, and a non-empty one is copied to an array in its current order.
        /// </summary>
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosHED> ListHED { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosHEN> ListHEN { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosHRN> ListHRN { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosHEDDF> ListHEDDF { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosHRDDF> ListHRDDF { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosHENDF> ListHENDF { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosHRNDF> ListHRNDF { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosVacacionesVacacionesComunes> LstVacacionesComunes { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosVacacionesVacacionesCompensadas> LstVacacionesCompensadas { get; set; }
        public string PriCantidad { get; set; }
        public string PriPago { get; set; }
        public string PagoNS { get; set; }
        public string CesPago { get; set; }
        public string CesPorcentaje { get; set; }
        public string CesPagoIntereses { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosIncapacidad> Incapacidad { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosLicenciasLicenciaMP> LicenciasMP { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosLicenciasLicenciaR> LicenciasR { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosLicenciasLicenciaNR> LicenciasNR { get; set; }
        public string BonificacionS { get; set; }
        public string BonificacionNS { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosBonificacion> Bonificaciones { get; set; }
        public string AuxiliosS { get; set; }
        public string AuxiliosNS { get; set; }
        public string DescripConcep { get; set; }
        public string ConceptoS { get; set; }
        public string ConceptoNS { get; set; }
        public string CompensacionesO { get; set; }
        public string CompensacionesE { get; set; }
        public string PagoSBonoEPCTV { get; set; }
        public string PagoNSBonoEPCTV { get; set; }
        public string PagoAlimentacionesS { get; set; }
        public string PagoAlimentacionesNS { get; set; }
        /// <summary>
        /// Commission and advance amounts are copied as strings, one element per entry, in list
        /// order.
        /// </summary>
        public List<string> Comision { get; set; }
        public List<string> AnticipoDed { get; set; }
        public string Dotaciones { get; set; }
        public string ApoyoSostenimiento { get; set; }
        public string Indemnizaciones { get; set; }
        public string ReintegroDevg { get; set; }
        public string PorcentajeSalud { get; set; }
        public string DeduccionSalud { get; set; }
        public string PorcentajeFPen { get; set; }
        public string DeduccionFPen { get; set; }
        public string PorcentajeFSP { get; set; }
        public string DeduccionFSP { get; set; }
        public string PorcentSub { get; set; }
        public string DeduccSub { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDeduccionesSindicato> Sindicato { get; set; }
        public string SancionPublica { get; set; }
        public string SancionPrivada { get; set; }
        public List<CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDeduccionesLibranza> Libranza { get; set; }
        public List<decimal> PagoTercero { get; set; }
        public List<string> OtraDeduccion { get; set; }
        public string PensVoluntaria { get; set; }
        public string ReteFuente { get; set; }
        public string CuentasAFC { get; set; }
        public string Cooperativas { get; set; }
        public string EmbargFiscal { get; set; }
        public string PlanComplement { get; set; }
        public string Educa { get; set; }
        public string ReintegroDeduc { get; set; }
        public string Deudas { get; set; }
        public decimal Redondeo { get; set; }
        public string ComprobTotal { get; set; }
        /// <summary>
        /// Starts as an empty list, so AgregarAnexoXML can append without any setup.
        /// </summary>
        private List<string> OtrosDocumentos { get; set; } = new List<string>();
        /// <summary>
        /// Holds the readable CUNE source string before hashing. Each consumer hashes it again on
        /// its own, and the Eliminar variant writes this raw text into its Notas.
        /// </summary>
        private string _CUNE { get; set; }
        public string ConseAjusteNom { get; set; }
        public string NumeroAjusteNom { get; set; }
        /// <summary>
        /// Set by GenerarAjusteNomEmpleado to the calendar day of FechaCargue, with no time of day.
        /// It supplies FechaGen for Periodo and InformacionGeneral.
        /// </summary>
        private DateTime FechaGenAjusteNom { get; set; }
        /// <summary>
        /// These three describe the earlier payroll document being replaced and are copied into
        /// ReemplazandoPredecesor without change.
        /// </summary>
        public string ConsNominaEnviada { get; set; }
        public string CUNENomEnviada { get; set; }
        public DateTime FechaGenNomEnviada { get; set; }
        /// <summary>
        /// Filled at the end of a successful GenerarAjusteNomEmpleado with the lower-cased SHA-384
        /// value of _CUNE.
        /// </summary>
        public string CUNE { get; set; }
        /// <summary>
        /// The QR image as a Base64 JPEG, set during GenerarAjusteNomEmpleado and returned by
        /// getQRImg.
        /// </summary>
        private string ImgQR { get; set; }
        /// <summary>
        /// Provides Exportar, whose result becomes the first UBL extension. It is set only by the
        /// constructor.
        /// </summary>
        private CymeZa.Clases.Ubl_XML.Resolucion Resolucion { get; set; }

        /// <summary>
        /// The resolution is the only value the constructor takes. All other inputs are assigned
        /// through properties before generation.
        /// </summary>
        public AjusteNomina(Resolucion agRes)
        {
            Resolucion = agRes;
        }

        /// <summary>
        /// Builds the whole adjustment note and returns it serialized as XML text. Every list
        /// property is read with Count, so each must be non-null even when empty; an empty list
        /// becomes a null array, so its element is left out. Common vacations are deduplicated on
        /// quantity, start, end and payment, and compensated ones on quantity and payment, keeping
        /// the first of each group. Any exception is logged and thrown on to the caller.
        /// </summary>
        public string GenerarAjusteNomEmpleado()
        {
            // Left empty only until serialization succeeds. Since the catch block rethrows, a
            // normal return always carries the serialized text.
            string XmlFinal = "";
            try
            {
                // Extension order matters here: the Resolucion export is added first, then the
                // placeholder element for the signature.
                List<CymeZa.Dian_UBL.AjustesdeNomina.UBLExtensionType> _listUBLExt = new List<CymeZa.Dian_UBL.AjustesdeNomina.UBLExtensionType>();

                CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteType nomina = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteType();

                // Cuts FechaCargue to its calendar day by rebuilding the date and parsing its
                // "yyyy-MM-dd" text. The time of day is kept out of this value because it is
                // written separately as HoraGen.
                FechaGenAjusteNom = Convert.ToDateTime(new DateTime(this.FechaCargue.Year, this.FechaCargue.Month, this.FechaCargue.Day).ToString("yyyy-MM-dd"));
                // The CUNE source string. Its field order is fixed: number, generation date, load
                // time with offset, earnings total, deductions total, voucher total, employer NIT,
                // employee document number, document type 103, PIN and environment. The same
                // fields but the secret PIN, in the same order, are repeated, dash-separated, in
                // Notas below, so both must change together. The totals are concatenated exactly
                // as the caller formatted them, so "1500000.00" and "1500000" hash to different
                // codes. The "K" specifier adds "+hh:mm" for a local time, "Z" for UTC and nothing
                // for an unspecified kind, which also changes the hash.
                _CUNE = this.Numero + this.FechaGenAjusteNom.ToString("yyyy-MM-dd") + this.FechaCargue.ToString("HH:mm:ssK") + this.DevengTotal + this.DeduccTotal + this.ComprobTotal + this.Empleador.Nit + Trabajador.NumeroDocumento + "103" + this.PIN + this.Ambiente.ToString();

                //Generar QR
                StringBuilder stQr = new StringBuilder();
                // The QR text repeats the CUNE values but the PIN with labels and no separators
                // between fields.
                stQr.Append("NumNE: " + this.Numero);
                // Uses FechaGenAjusteNom computed above, so these appends must stay after that
                // assignment.
                stQr.Append("FecNE:" + FechaGenAjusteNom.ToString("yyyy-MM-dd"));
                stQr.Append("HorNE:" + this.FechaCargue.ToString("HH:mm:ssK"));
                stQr.Append("ValDev:" + this.DevengTotal);
                stQr.Append("ValDed:" + this.DeduccTotal);
                stQr.Append("ValToINE:" + this.ComprobTotal);
                stQr.Append("NitNE:" + this.Empleador.Nit);
                stQr.Append("DocEmp:" + Trabajador.NumeroDocumento);
                stQr.Append("TipoXML:103");
                // No separator ends the last field either, so the QR text finishes directly with
                // the ambient digit.
                stQr.Append("TipAmb:" + this.Ambiente.ToString());
                // Level L is the lowest error-correction level the encoder offers, so the text
                // fits in the smallest symbol.
                Gma.QrCodeNet.Encoding.QrEncoder qrEncoder = new Gma.QrCodeNet.Encoding.QrEncoder(Gma.QrCodeNet.Encoding.ErrorCorrectionLevel.L);
                Gma.QrCodeNet.Encoding.QrCode qrCode;
                // The encoded symbol comes back through the out parameter, and its Matrix is what
                // the renderer draws below.
                qrEncoder.TryEncode(stQr.ToString(), out qrCode);
                // Each module is drawn five pixels wide, with a quiet border two modules wide
                // around the symbol.
                Gma.QrCodeNet.Encoding.Windows.Render.DrawingBrushRenderer render =
                    new Gma.QrCodeNet.Encoding.Windows.Render.DrawingBrushRenderer(
                        new Gma.QrCodeNet.Encoding.Windows.Render.FixedModuleSize(5,
                        Gma.QrCodeNet.Encoding.Windows.Render.QuietZoneModules.Two));
                var graphStream = new System.IO.MemoryStream();
                // The matrix is written into the memory stream as JPEG, and ToArray below copies
                // all of the written bytes.
                render.WriteToStream(qrCode.Matrix, Gma.QrCodeNet.Encoding.Windows.Render.ImageFormatEnum.JPEG, graphStream);
                // Stored Base64 so getQRImg can hand the image back as text. Nothing in this
                // method puts it into the XML.
                ImgQR = Convert.ToBase64String(graphStream.ToArray());

                // TipoNota is fixed to "1", so the conditional below builds Reemplazar and the
                // later one leaves Eliminar null.
                nomina.TipoNota = "1";

                // Counts the whitespace-separated tokens of Trabajador.Nombres for the given-name
                // split. With "N1 N2 N3", PrimerNombre is "N1" and OtrosNombres is "N2 N3". With
                // "N1 N2" OtrosNombres is "N2", and four tokens still give only the second one.
                // Surnames split the same way: "A B" becomes "A" and "B", while a value with no
                // space stays whole in PrimerApellido with SegundoApellido null for the employer
                // or "" for the worker.
                int longitud = Trabajador.Nombres.Split().Length;

                // Fills the replacement note. The predecessor block copies ConsNominaEnviada,
                // CUNENomEnviada and FechaGenNomEnviada. Periodo includes FechaRetiro only when
                // that property has a value. FechasPagos holds the last day of FechaPagoIni's
                // month, built with DaysInMonth, so a February pay start in a leap year gives day
                // 29. SoftwareSC and the CUNE are lower-cased SHA-384 results, and TRMSpecified is
                // true so that TRM 0 is still written.
                nomina.Reemplazar = nomina.TipoNota.Equals("2") ? null : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazar()
                {

                    ReemplazandoPredecesor = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarReemplazandoPredecesor()
                    {
                        NumeroPred = ConsNominaEnviada,
                        CUNEPred = CUNENomEnviada,
                        FechaGenPred = FechaGenNomEnviada
                    },

                    Periodo = FechaRetiro == null ? new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarPeriodo()
                    {
                        FechaIngreso = Convert.ToDateTime(new DateTime(FechaIngreso.Year, FechaIngreso.Month, FechaIngreso.Day).ToString("yyyy-MM-dd")),
                        FechaLiquidacionInicio = FechaPagoIni,
                        FechaLiquidacionFin = FechaPagoFin,
                        TiempoLaborado = TiempoLaboradoEmpleado,
                        FechaGen = FechaGenAjusteNom
                    } : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarPeriodo()
                    {
                        FechaIngreso = Convert.ToDateTime(new DateTime(FechaIngreso.Year, FechaIngreso.Month, FechaIngreso.Day).ToString("yyyy-MM-dd")),
                        FechaRetiro = FechaRetiro == null ? DateTime.MinValue : Convert.ToDateTime(new DateTime(FechaRetiro.Value.Year, FechaRetiro.Value.Month,
                                        FechaRetiro.Value.Day).ToString("yyyy-MM-dd")),
                        FechaLiquidacionInicio = FechaPagoIni,
                        FechaLiquidacionFin = FechaPagoFin,
                        TiempoLaborado = TiempoLaboradoEmpleado,
                        FechaGen = FechaGenAjusteNom
                    },

                    NumeroSecuenciaXML = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarNumeroSecuenciaXML()
                    {
                        CodigoTrabajador = Trabajador.CodEmpleado,
                        Prefijo = "NAJ",
                        Consecutivo = this.Consecutivo,
                        Numero = this.Numero
                    },

                    LugarGeneracionXML = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarLugarGeneracionXML()
                    {
                        Pais = "CO",
                        DepartamentoEstado = Empleador.IdDepartamento,
                        MunicipioCiudad = Empleador.IdLocalidad,
                        Idioma = "es"
                    },

                    ProveedorXML = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarProveedorXML()
                    {
                        RazonSocial = Empleador.RazonSocial == null ? null : Empleador.RazonSocial,
                        PrimerApellido = Empleador.Apellidos == null ? null : (!(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[0] : Empleador.Apellidos),
                        SegundoApellido = Empleador.Apellidos == null ? null : (!(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[1] : null),
                        PrimerNombre = Empleador.PrimerNombre == null ? null : Empleador.PrimerNombre,
                        OtrosNombres = string.IsNullOrEmpty(Empleador.SegundoNombre) ? null : Empleador.SegundoNombre,

                        NIT = Empleador.Nit,
                        DV = Empleador.DVNit,
                        SoftwareID = this.IdSoftware,
                        SoftwareSC = Funciones.Cifrado.toSHA384(this.IdSoftware + PIN + this.Numero).ToLower()
                    },
                    InformacionGeneral = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarInformacionGeneral()
                    {
                        Version = "V1.0: Nota de Ajuste de Documento Soporte de Pago de Nómina Electrónica",
                        Ambiente = this.Ambiente.ToString(),
                        TipoXML = "103",
                        CUNE = Funciones.Cifrado.toSHA384(this._CUNE).ToLower(),
                        EncripCUNE = "CUNE-SHA384",
                        FechaGen = FechaGenAjusteNom,
                        HoraGen = this.FechaCargue.ToString("HH:mm:ssK"),
                        PeriodoNomina = "5",
                        TipoMoneda = "COP",
                        TRM = 0,
                        TRMSpecified = true
                    },

                    CodigoQR = Ambiente == 2 ? "https://catalogo-vpfe-hab.dian.gov.co/document/searchqr?documentkey=" + Funciones.Cifrado.toSHA384(_CUNE).ToLower() :
                                               "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=" + Funciones.Cifrado.toSHA384(_CUNE).ToLower(),

                    Notas = new string[] { this.Numero + "-" + FechaGenAjusteNom.ToString("yyyy-MM-dd") + "-" + this.FechaCargue.ToString("HH:mm:ssK") + "-" + this.DevengTotal+ "-" + this.DeduccTotal + "-" + this.ComprobTotal + "-" +
                    this.Empleador.Nit + "-" + Trabajador.NumeroDocumento + "-" + "103" + "-" + this.Ambiente.ToString() },

                    Empleador = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarEmpleador()
                    {
                        RazonSocial = Empleador.RazonSocial == null ? null : Empleador.RazonSocial,
                        PrimerApellido = (!string.IsNullOrEmpty(Empleador.SegundoNombre) && Empleador.PrimerNombre == null) || Empleador.Apellidos == null ? null : (!(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[0] : Empleador.Apellidos),
                        SegundoApellido = (!string.IsNullOrEmpty(Empleador.SegundoNombre) && Empleador.PrimerNombre == null) || Empleador.Apellidos == null ? null : (!(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[1] : null),
                        PrimerNombre = Empleador.PrimerNombre == null ? null : Empleador.PrimerNombre,
                        OtrosNombres = string.IsNullOrEmpty(Empleador.SegundoNombre) ? null : Empleador.SegundoNombre,
                        NIT = Empleador.Nit,
                        DV = Empleador.DVNit,
                        Pais = Empleador.CodPaisISO,
                        DepartamentoEstado = Empleador.IdDepartamento,
                        MunicipioCiudad = Empleador.IdLocalidad,
                        Direccion = Empleador.Direccion,
                    },
                    Trabajador = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarTrabajador
                    {
                        TipoTrabajador = Trabajador.TipoTrabajador,
                        SubTipoTrabajador = Trabajador.SubTipTrabajador,
                        AltoRiesgoPension = Trabajador.AltoRiesgoPen,
                        TipoDocumento = DianStandares.getTipoIDFiscal(Trabajador.TipoDocumento),
                        NumeroDocumento = Trabajador.NumeroDocumento,
                        PrimerApellido = (!(String.IsNullOrWhiteSpace(Trabajador.Apellidos) || !Trabajador.Apellidos.Contains(" ")) ? Trabajador.Apellidos.Split()[0] : Trabajador.Apellidos),
                        SegundoApellido = (!(String.IsNullOrWhiteSpace(Trabajador.Apellidos) || !Trabajador.Apellidos.Contains(" ")) ? Trabajador.Apellidos.Split()[1] : ""),
                        PrimerNombre = (!(String.IsNullOrWhiteSpace(Trabajador.Nombres) || !Trabajador.Nombres.Contains(" ")) ? Trabajador.Nombres.Split()[0] : Trabajador.Nombres),
                        OtrosNombres = (!(String.IsNullOrWhiteSpace(Trabajador.Nombres) || !Trabajador.Nombres.Contains(" ")) ? Trabajador.Nombres.Split()[1] + (longitud == 3 ? " " + Trabajador.Nombres.Split()[2] : "") : null),
                        LugarTrabajoPais = Trabajador.LugarTrabajoPais,
                        LugarTrabajoDepartamentoEstado = Trabajador.LugarTrabajoDeptoEstado,
                        LugarTrabajoMunicipioCiudad = Trabajador.LugarTrabajoMuniCiudad,
                        LugarTrabajoDireccion = Trabajador.LugarTrabajoDir,
                        SalarioIntegral = Trabajador.SalarioIntegral,
                        TipoContrato = Trabajador.TipoContrato,
                        Sueldo = Trabajador.Sueldo,
                        CodigoTrabajador = Trabajador.CodEmpleado
                    },
                    Pago = Metodo == "10" ? new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarPago
                    {
                        Forma = Convert.ToString(Forma),
                        Metodo = Metodo,
                    } : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarPago
                    {
                        Forma = Convert.ToString(Forma),
                        Metodo = Metodo,
                        Banco = Banco,
                        TipoCuenta = TipoCuenta,
                        NumeroCuenta = NumeroCuenta,
                    },

                    FechasPagos = new string[] { new DateTime(this.FechaPagoIni.Year, this.FechaPagoIni.Month, DateTime.DaysInMonth(this.FechaPagoIni.Year, this.FechaPagoIni.Month)).ToString("yyyy-MM-dd") },
                    Devengados = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengados
                    {
                        Basico = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosBasico
                        {
                            DiasTrabajados = Convert.ToString(DiasTrabajados),
                            SueldoTrabajado = SueldoTrabajado
                        },

                        Transporte = AuxTransporte == null && ViatManutAlojS == null && ViatManutAlojNS == null ? null : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosTransporte[] { new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosTransporte()
                        {
                            // Each value passes through unchanged, null included. The Transporte
                            // element is created as soon as any one of the three values is
                            // non-null, so the other two can stay null inside it.
                            AuxilioTransporte = AuxTransporte == null? null : AuxTransporte,
                            AuxilioTransporteSpecified = true,
                            ViaticoManutAlojS = ViatManutAlojS == null ? null : ViatManutAlojS,
                            ViaticoManutAlojSSpecified = true,
                            ViaticoManuAlojNS = ViatManutAlojNS == null? null : ViatManutAlojNS,
                            ViaticoManutAlojNSSpecified = true
                        } },

                        HEDs = ListHED.Count > 0 ? ListHED.ToArray() : null,
                        HENs = ListHEN.Count > 0 ? ListHEN.ToArray() : null,
                        HRNs = ListHRN.Count > 0 ? ListHRN.ToArray() : null,
                        HEDDFs = ListHEDDF.Count > 0 ? ListHEDDF.ToArray() : null,
                        HRDDFs = ListHRDDF.Count > 0 ? ListHRDDF.ToArray() : null,
                        HENDFs = ListHENDF.Count > 0 ? ListHENDF.ToArray() : null,
                        HRNDFs = ListHRNDF.Count > 0 ? ListHRNDF.ToArray() : null,
                        Vacaciones = LstVacacionesComunes.Count == 0 && LstVacacionesCompensadas.Count == 0 ? null : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosVacaciones
                        {
                            VacacionesComunes = LstVacacionesComunes.Count > 0 ? LstVacacionesComunes.GroupBy(p => new { p.Cantidad, p.FechaInicio, p.FechaFin, p.Pago }).Select(g => g.First()).ToArray() : null,
                            VacacionesCompensadas = LstVacacionesCompensadas.Count > 0 ? LstVacacionesCompensadas.GroupBy(p => new { p.Cantidad, p.Pago }).Select(g => g.First()).ToArray() : null
                        },
                        Primas = PriCantidad == null && PriPago == null ? null : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosPrimas
                        {
                            Cantidad = PriCantidad == null ? null : PriCantidad,
                            Pago = PriPago == null ? null : PriPago,
                            PagoNS = null,
                            PagoNSSpecified = true
                        },
                        Cesantias = CesPago == null && CesPorcentaje == null && CesPagoIntereses == null ? null : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosCesantias
                        {
                            Pago = CesPago == null ? null : CesPago,
                            Porcentaje = CesPorcentaje == null ? null : CesPorcentaje,
                            PagoIntereses = CesPagoIntereses == null ? null : CesPagoIntereses
                        },
                        Incapacidades = Incapacidad.Count > 0 ? Incapacidad.ToArray() : null,
                        Licencias = LicenciasMP.Count > 0 || LicenciasR.Count > 0 || LicenciasNR.Count > 0 ?
                        new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosLicencias()
                        {
                            LicenciaMP = LicenciasMP.Count > 0 ? LicenciasMP.ToArray() : null,
                            LicenciaR = LicenciasR.Count > 0 ? LicenciasR.ToArray() : null,
                            LicenciaNR = LicenciasNR.Count > 0 ? LicenciasNR.ToArray() : null
                        } : null,
                        Bonificaciones = BonificacionS == null && BonificacionNS == null ? null : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosBonificacion[]
                        {
                            new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosBonificacion()
                            {
                                // Just one Bonificacion element is ever written, built from the
                                // two scalar properties. The Bonificaciones list property is not
                                // consulted here.
                                BonificacionS = BonificacionS == null ? null : BonificacionS,
                                BonificacionNS = BonificacionNS == null ? null : BonificacionNS,
                                BonificacionNSSpecified = true,
                                BonificacionSSpecified = true
                            }
                        },
                        Auxilios = AuxiliosS == null && AuxiliosNS == null ? null : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosAuxilio[]
                        {
                            new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosAuxilio()
                            {
                                // Just one Auxilio element is written, and only when at least one
                                // of AuxiliosS or AuxiliosNS is non-null. Each side passes through
                                // unchanged.
                                AuxilioS = AuxiliosS == null ? null : AuxiliosS,
                                AuxilioNS = AuxiliosNS == null ? null : AuxiliosNS,
                                AuxilioNSSpecified = true,
                                AuxilioSSpecified = true
                            }
                        },
                        OtrosConceptos = DescripConcep == null && ConceptoS == null && ConceptoNS == null ? null : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosOtroConcepto[]
                        {
                            new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosOtroConcepto()
                            {
                                // DescripConcep alone is enough to create the OtroConcepto
                                // element, and in that case both amounts stay null.
                                DescripcionConcepto = DescripConcep == null ? null : DescripConcep,
                                ConceptoS = ConceptoS == null ? null : ConceptoS,
                                ConceptoNS = ConceptoNS == null ? null : ConceptoNS,
                                ConceptoNSSpecified = true,
                                ConceptoSSpecified = true
                            }
                        },
                        Compensaciones = CompensacionesO == null && CompensacionesE == null ? null : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosCompensacion[]
                        {
                            new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosCompensacion()
                            {
                                // A missing side is written as "0.00" rather than left null. For
                                // example, if only CompensacionesO is "50000.00", then
                                // CompensacionE becomes "0.00".
                                CompensacionO = CompensacionesO == null ? "0.00" : CompensacionesO,
                                CompensacionE = CompensacionesE == null ? "0.00" : CompensacionesE
                            }
                        },
                        BonoEPCTVs = PagoSBonoEPCTV == null && PagoNSBonoEPCTV == null && PagoAlimentacionesS == null && PagoAlimentacionesNS == null ? null :
                        new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosBonoEPCTV[]
                        {
                            new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosBonoEPCTV()
                            {
                                // Any one of the four amounts creates the single BonoEPCTV
                                // element, and the others pass through as null.
                                PagoS = PagoSBonoEPCTV == null ? null : PagoSBonoEPCTV,
                                PagoNS = PagoNSBonoEPCTV == null ? null : PagoNSBonoEPCTV,
                                PagoAlimentacionS = PagoAlimentacionesS == null ? null : PagoAlimentacionesS,
                                PagoAlimentacionNS = PagoAlimentacionesNS == null ? null : PagoAlimentacionesNS,
                                PagoAlimentacionNSSpecified = true,
                                PagoAlimentacionSSpecified = true,
                                PagoNSSpecified = true,
                                PagoSSpecified = true
                            }
                        },
                        Comisiones = Comision.Count > 0 ? Comision.ToArray() : null,
                        Dotacion = Dotaciones == null ? null : Dotaciones,
                        DotacionSpecified = true,
                        ApoyoSost = ApoyoSostenimiento == null ? null : ApoyoSostenimiento,
                        ApoyoSostSpecified = true,
                        Indemnizacion = Indemnizaciones == null ? null : Indemnizaciones,
                        IndemnizacionSpecified = true,
                        Reintegro = ReintegroDevg == null ? null : ReintegroDevg,
                        ReintegroSpecified = true,
                    },
                    Deducciones = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDeducciones()
                    {
                        Salud = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDeduccionesSalud()
                        {
                            Porcentaje = PorcentajeSalud,
                            Deduccion = DeduccionSalud
                        },
                        FondoPension = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDeduccionesFondoPension()
                        {
                            Porcentaje = PorcentajeFPen,
                            Deduccion = DeduccionFPen
                        },
                        FondoSP = PorcentajeFSP == null && DeduccionFSP == null && PorcentSub == null && DeduccSub == null ? null :
                        new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDeduccionesFondoSP()
                        {
                            Porcentaje = PorcentajeFSP == null ? "0.00" : PorcentajeFSP,
                            Deduccion = DeduccionFSP == null ? "0.00" : DeduccionFSP,
                            PorcentajeSub = PorcentSub == null ? "0.00" : PorcentSub,
                            DeduccionSub = DeduccSub == null ? "0.00" : DeduccSub,
                            DeduccionSubSpecified = true,
                            PorcentajeSpecified = true,
                            PorcentajeSubSpecified = true,
                            DeduccionSpecified = true
                        },
                        Sanciones = SancionPublica == null && SancionPrivada == null ? null : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDeduccionesSancion[]
                        {
                            new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDeduccionesSancion()
                            {
                                // Both amounts are copied as they are, and the Sancion element
                                // exists when at least one of them is non-null.
                                SancionPublic = SancionPublica,
                                SancionPriv = SancionPrivada
                            }
                        },
                        Libranzas = Libranza.Count > 0 ? Libranza.ToArray() : null,
                        Anticipos = AnticipoDed.Count > 0 ? AnticipoDed.ToArray() : null,
                        OtrasDeducciones = OtraDeduccion.Count > 0 ? OtraDeduccion.ToArray() : null,
                        PensionVoluntaria = PensVoluntaria == null ? null : PensVoluntaria,
                        PensionVoluntariaSpecified = true,
                        RetencionFuente = ReteFuente == null ? null : ReteFuente,
                        RetencionFuenteSpecified = true,
                        AFC = CuentasAFC == null ? null : CuentasAFC,
                        AFCSpecified = true,
                        Cooperativa = Cooperativas == null ? null : Cooperativas,
                        CooperativaSpecified = true,
                        EmbargoFiscal = EmbargFiscal == null ? null : EmbargFiscal,
                        EmbargoFiscalSpecified = true,
                        PlanComplementarios = PlanComplement == null ? null : PlanComplement,
                        PlanComplementariosSpecified = true,
                        Educacion = Educa == null ? null : Educa,
                        EducacionSpecified = true,
                        Reintegro = ReintegroDeduc == null ? null : ReintegroDeduc,
                        ReintegroSpecified = true,
                        Deuda = Deudas == null ? null : Deudas,
                        DeudaSpecified = true
                    },
                    DevengadosTotal = this.DevengTotal,
                    DeduccionesTotal = this.DeduccTotal,
                    ComprobanteTotal = this.ComprobTotal
                };

                // Exposes the same lower-cased hash that went into InformacionGeneral, CodigoQR
                // and the extension below, so callers can read the note's CUNE after generation.
                CUNE = nomina.Reemplazar.InformacionGeneral.CUNE;

                // Exportar receives the trimmed Numero, the employee code, the load date, the
                // voucher total, the CUNE hash, a lookup address and the employer's fiscal id type
                // and DV. Here the test or production address is picked from Simulacion, not from
                // Ambiente.
                _listUBLExt.Add(new CymeZa.Dian_UBL.AjustesdeNomina.UBLExtensionType()
                {
                    ExtensionContent = Resolucion.Exportar(Numero.Trim(), Trabajador.CodEmpleado, FechaCargue.ToString("yyyy-MM-dd"), ComprobTotal, Funciones.Cifrado.toSHA384(_CUNE).ToLower(),
                    (Simulacion ? "https://catalogo-vpfe-hab.dian.gov.co/document/searchqr?documentkey=" : "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=") + Funciones.Cifrado.toSHA384(_CUNE).ToLower(),
                    DianStandares.getTipoIDFiscal(Empleador.TipDoc), Empleador.DVNit, "NOM")
                }); 

                //Todo a la fuerza debe ir el tag de firma, por eso se pone este tag
                XmlDocument xmlDoc = new XmlDocument();
                // The element name "u" is matched by text in GenerarXML, which strips "<u></u>"
                // and '<u xmlns=""></u>' from the output. Renaming it here means changing those
                // replacements too.
                xmlDoc.LoadXml("<u></u>");
                // Adding the placeholder last keeps the Resolucion content in the first extension
                // and leaves the second one empty after GenerarXML strips it.
                _listUBLExt.Add(new CymeZa.Dian_UBL.AjustesdeNomina.UBLExtensionType { ExtensionContent = xmlDoc.DocumentElement });

                // The extensions are fixed on the root only after both have been added, since
                // ToArray copies the list at this point.
                nomina.UBLExtensions = _listUBLExt.ToArray();

                // Built only when TipoNota is not "1". Its CodigoQR and FechaGen read
                // nomina.Reemplazar, so this variant depends on Reemplazar having been built
                // first.
                nomina.Eliminar = nomina.TipoNota.Equals("1") ? null : new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeEliminar()
                {
                    EliminandoPredecesor = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeEliminarEliminandoPredecesor()
                    {
                        NumeroPred = "",
                        CUNEPred = "",
                        FechaGenPred = DateTime.Now.Date,
                    },

                    NumeroSecuenciaXML = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeEliminarNumeroSecuenciaXML()
                    {
                        Prefijo = "NAJ",
                        Consecutivo = Consecutivo,
                        Numero = Numero
                    },

                    LugarGeneracionXML = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeEliminarLugarGeneracionXML()
                    {
                        Pais = "CO",
                        DepartamentoEstado = Empleador.IdDepartamento,
                        MunicipioCiudad = Empleador.IdLocalidad,
                        Idioma = "es"
                    },

                    ProveedorXML = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeEliminarProveedorXML()
                    {
                        NIT = Empleador.Nit,
                        DV = Empleador.DVNit,
                        SoftwareID = this.IdSoftware,
                        SoftwareSC = Funciones.Cifrado.toSHA384(this.IdSoftware + PIN + this.Numero).ToLower(),
                    },

                    CodigoQR = Ambiente == 2 ? "https://catalogo-vpfe-hab.dian.gov.co/document/searchqr?documentkey=" + nomina.Reemplazar.InformacionGeneral.CUNE :
                                               "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=" + nomina.Reemplazar.InformacionGeneral.CUNE,

                    InformacionGeneral = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeEliminarInformacionGeneral()
                    {
                        Version = "V1.0: Nota de Ajuste de Documento Soporte de Pago de Nómina Electrónica",
                        Ambiente = this.Ambiente.ToString(),
                        TipoXML = "103",
                        CUNE = Funciones.Cifrado.toSHA384(this._CUNE).ToLower(),
                        EncripCUNE = "CUNE-SHA384",
                        FechaGen = nomina.Reemplazar.Periodo.FechaGen,
                        HoraGen = this.FechaCargue.ToString("HH:mm:ssK")
                    },

                    Notas = new string[] { this._CUNE },

                    Empleador = new CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeEliminarEmpleador
                    {
                        RazonSocial = Empleador.RazonSocial,
                        NIT = Empleador.Nit,
                        DV = Empleador.DVNit,
                        Pais = Empleador.CodPaisISO,
                        DepartamentoEstado = Empleador.IdDepartamento,
                        MunicipioCiudad = Empleador.IdLocalidad,
                        Direccion = Empleador.Direccion,
                    }
                };

                // Only the serialized root element's OuterXml is returned. GenerarXML parses that
                // text again and sets the declaration it needs.
                XmlFinal = Funciones.XML.Serializar(nomina, "AJUSTENOMINA", true).OuterXml;
            }
            catch (Exception ex)
            {
                // The error is recorded and flushed to the web log before leaving the method.
                CymeZa.Funciones.LogWeb.escribirError(ex);
                CymeZa.Funciones.LogWeb.write();
                // A bare throw keeps the original exception and its stack trace for the caller,
                // and no partial XML is returned.
                throw;
            }

            // Returns the XML text without a file having been written. Saving and signing happen
            // only in GenerarXML.
            return XmlFinal;

        }

        /// <summary>
        /// Saves the note under the directory, signs it, and overwrites the same file with the
        /// signed bytes. Returns the full file path. The base directory gets "FactInvoice", or
        /// "FactInvoice\NIT" when a certificate path is given, with no separator added, so
        /// agDirectory must end with a backslash. Errors are logged and thrown on to the caller.
        /// </summary>
        public string GenerarXML(string agDirectory = null, string pathCertifcado = null)
        {
            // A null or empty agDirectory falls back to the main application directory. Otherwise
            // the caller's text is used exactly as given.
            string directorio = string.IsNullOrEmpty(agDirectory) ? ContratoComponentes.Funciones.getMainDirectory() : agDirectory;

            directorio += string.IsNullOrWhiteSpace(pathCertifcado) ? "FactInvoice" : "FactInvoice\\" + Empleador.Nit;

            try
            {
                // Replacing "utf-16" makes the text declare UTF-8 before it is parsed. Stripping
                // the placeholder markup leaves the second extension's content empty, ready for
                // the signer.
                string _Contenido = GenerarAjusteNomEmpleado().Replace("utf-16", "utf-8").Replace("<u></u>", "").Replace("<u xmlns=\"\"></u>", "");

                // Parsing the text again allows the declaration to be replaced with version 1.0,
                // UTF-8 and standalone "no", whatever the serializer wrote.
                System.Xml.Linq.XDocument docXml = System.Xml.Linq.XDocument.Parse(_Contenido);
                docXml.Declaration = new System.Xml.Linq.XDeclaration("1.0", "UTF-8", "no"); //online

                //nombre de archivo para guardar
                if (!System.IO.Directory.Exists(directorio))
                    System.IO.Directory.CreateDirectory(directorio);

                // The name is "naj", then the employer NIT and Consecutivo (with IdCia removed)
                // each passed through llenarCeroIzqDer with widths 10 and 15, joined by "000" and
                // the last two digits of the current year, and ending in ".xml". A four-digit year
                // keeps only its final two digits.
                nombreXml = "naj" + Funciones.Cadena.llenarCeroIzqDer(Empleador.Nit, 10) + "000" + DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) +
                            Funciones.Cadena.llenarCeroIzqDer(IdCia != null && !string.IsNullOrWhiteSpace(IdCia) ? Consecutivo.Replace(IdCia, "") : Consecutivo, 15) + ".xml";

                // From here on, directorio holds the full file path, not the folder, and it is the
                // value the method returns.
                directorio = directorio + "\\" + nombreXml;

                // A full collection and a wait for pending finalizers run before the file is
                // written.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                // OmitDuplicateNamespaces drops namespace declarations that repeat ones already in
                // scope from an ancestor.
                docXml.Save(directorio, System.Xml.Linq.SaveOptions.OmitDuplicateNamespaces);  // online

                 // Derived from the full path, so it matches nombreXml without the ".xml"
                 // extension.
                 NameArchivo = System.IO.Path.GetFileNameWithoutExtension(directorio);

                // Uses the certificate at pathCertifcado when given, otherwise
                // "Library\Certificado.p12" under the same base directory as the XML.
                CalvidorFirmaDianV2.FirmaElectronica firmaElectronica = new CalvidorFirmaDianV2.FirmaElectronica()
                {
                    RolFirmante = CalvidorFirmaDianV2.RolFirmante.Emisor,
                    RutaCertificado = !string.IsNullOrWhiteSpace(pathCertifcado) ? pathCertifcado : (string.IsNullOrEmpty(agDirectory) ? ContratoComponentes.Funciones.getMainDirectory() : agDirectory) + "Library\\Certificado.p12",
                    ClaveCertificado = CertificadoClave,
                };

                // The signer reads the file just saved, so Save must finish before this call. It
                // returns the complete signed document as bytes.
                byte[] signature = firmaElectronica.FirmarAjusteNominaIndividual(new System.IO.FileInfo(directorio), DateTime.Now, 2);

                 // XmlEnviado is assigned before the file is overwritten, so if the write below
                 // fails, XmlEnviado still holds the signed content.
                 XmlEnviado = Convert.ToBase64String(signature);

                //ecribimos el archivo firmado
                System.IO.File.WriteAllBytes(directorio, signature);

            }
            catch (Exception ex)
            {
                // Logged and flushed like the builder's errors, so a failure inside
                // GenerarAjusteNomEmpleado is logged there first and then again here.
                CymeZa.Funciones.LogWeb.escribirError(ex);
                CymeZa.Funciones.LogWeb.write();
                throw;
            }


            // Returns the full path of the signed file, not the folder that was created.
            return directorio;
        }

        /// <summary>
        /// Appends the path to the private OtrosDocumentos list as given, without checking it and
        /// without removing duplicates.
        /// </summary>
        public void AgregarAnexoXML(string agRutaArchivoXML)
        {
            OtrosDocumentos.Add(agRutaArchivoXML);
        }

        /// <summary>
        /// Generates and signs the XML, then packs it into a zip, and returns the zip path. A
        /// failure in GenerarXML reaches the caller.
        /// </summary>
        public string GenerarZip(string agDirectory = null, string pathCertificado = null)
        {
            // Files listed here are packed by GetZIPDIAN. Only the signed XML from GenerarXML is
            // added.
            List<string> archivosAIncluir = new List<string>();

            archivosAIncluir.Add(GenerarXML(agDirectory, pathCertificado));

            // The zip goes straight into agDirectory, not into the FactInvoice folder. A null
            // directory gives a bare file name relative to the working directory. Unlike the XML
            // name, Consecutivo keeps any IdCia text here.
            string fileZip = (agDirectory ?? "") + "z" + Funciones.Cadena.llenarCeroIzqDer(Empleador.Nit, 10) + "000" + DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) +
                            Funciones.Cadena.llenarCeroIzqDer(Consecutivo, 15) + ".zip";

            // The zip is created only after GenerarXML has returned, so a signing failure leaves
            // no zip behind.
            Funciones.ZipFileClsNET.GetZIPDIAN(archivosAIncluir, fileZip);
            return fileZip;
        }

        /// <summary>
        /// Returns null until GenerarAjusteNomEmpleado has run on this instance, because only that
        /// method sets ImgQR.
        /// </summary>
        public string getQRImg()
        {
            return ImgQR;
        }
    }
}
