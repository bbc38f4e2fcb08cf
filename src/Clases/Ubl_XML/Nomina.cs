/*
 * Builds an individual payroll support document from the values set on a Nomina object, serializes
 * it to XML, saves it to disk, signs it and can zip it. Callers fill the public properties, with
 * every list non-null, and then call GenerarZip or GenerarXML. GenerarXML calls
 * GenerarNomEmpleado, which assembles the NominaIndividualType tree, computes the CUNE and
 * software hashes, renders the QR image and returns the serialized text. GenerarXML cleans that
 * text, saves it under a name built from the employer NIT and Consecutivo, signs the file and
 * overwrites it with the signed bytes. CUNE, ImgQR, nombreXml, NameArchivo and XmlEnviado are
 * filled during these calls, so they only hold values after one of them has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using CymeZa.Dian_UBL.NominaIndividual;

namespace CymeZa.Clases.Ubl_XML
{
    /// <summary>
    /// Holds every input for one employee's payroll document plus the outputs of generation. List
    /// properties have no initializer, so callers must assign each list read in GenerarNomEmpleado,
    /// even an empty one; a null list fails there on Count. The Resolucion given to the constructor
    /// supplies the first UBL extension.
    /// </summary>
    public class Nomina
    {
        /// <summary>
        /// Only the date part is used: GenerarNomEmpleado formats it as yyyy-MM-dd and parses it
        /// back, which gives midnight of that day.
        /// </summary>
        public DateTime FechaIngreso { get; set; }

        /// <summary>
        /// When null, the Periodo is built without FechaRetiro and without its Specified flag, so
        /// no retirement date is emitted.
        /// </summary>
        public DateTime? FechaRetiro { get; set; }

        /// <summary>
        /// Used unchanged, time included, as FechaLiquidacionInicio. Its year and month alone
        /// decide FechaLiquidacionFin and the single FechasPagos date.
        /// </summary>
        public DateTime FechaPagoIni { get; set; }

        public DateTime FechaPagoFin { get; set; }

        public string TiempoLaboradoEmpleado { get; set; }

        public string IdCia { get; set; }

        public Tercero Empleador { get; set; }
        public Empleado Trabajador { get; set; }
        /// <summary>
        /// Feeds NumeroSecuenciaXML and both file names. In the XML name it first has IdCia
        /// removed; in the zip name it is used whole.
        /// </summary>
        public string Consecutivo { get; set; }
        /// <summary>
        /// The date part becomes FechaGen. The "HH:mm:ssK" text becomes HoraGen and also goes into
        /// the CUNE, the Notas line and the QR text.
        /// </summary>
        public DateTime FechaCargue { get; set; }
        /// <summary>
        /// Chooses which search host the link passed to Resolucion.Exportar uses: the host with
        /// -hab in its name when true.
        /// </summary>
        public bool Simulacion { get; set; }

        public string IdSoftware { get; set; }

        /// <summary>
        /// Hashed together with IdSoftware and Numero for SoftwareSC, and appended to the CUNE
        /// input. It is left out of Notas and the QR text.
        /// </summary>
        public string PIN { get; set; }

        /// <summary>
        /// Set by GenerarXML to the bare file name, extension included; NameArchivo gets the same
        /// name without the extension.
        /// </summary>
        public string nombreXml { get; set; }

        public string NameArchivo { get; set; }

        public string CertificadoClave { get; set; }

        /// <summary>
        /// Base64 of the signed file bytes, set at the end of GenerarXML.
        /// </summary>
        public string XmlEnviado { get; set; }

        public List<string> Notas { get; set; }
        private List<string> OtrosDocumentos { get; set; } = new List<string>();
        /// <summary>
        /// Trimmed only when passed to Resolucion.Exportar. The untrimmed value goes into the CUNE,
        /// Notas, QR text and SoftwareSC, so stray spaces change those hashes.
        /// </summary>
        public string Numero { get; set; }
        /// <summary>
        /// Written as text into InformacionGeneral.Ambiente, the QR text and the CUNE input. The
        /// value 2 selects the -hab host for CodigoQR.
        /// </summary>
        public int Ambiente { get; set; }
        /// <summary>
        /// DevengTotal, DeduccTotal and ComprobTotal are copied into the document and hashed into
        /// the CUNE as the exact strings given, so each must be formatted the same way the document
        /// shows it.
        /// </summary>
        public string DevengTotal { get; set; }
        public string DeduccTotal { get; set; }
        public string CUNE { get; set; }
        public int Forma { get; set; }

        /// <summary>
        /// The value "10" builds Pago without Banco, TipoCuenta and NumeroCuenta; any other value
        /// copies all three bank fields.
        /// </summary>
        public string Metodo { get; set; }
        public string Banco { get; set; }
        public string TipoCuenta { get; set; }
        public string NumeroCuenta { get; set; }
        public int DiasTrabajados { get; set; }
        public string SueldoTrabajado { get; set; }
        public string AuxTransporte { get; set; }
        public string ViatManutAlojS { get; set; }
        public string ViatManutAlojNS { get; set; }
        public List<NominaIndividualTypeDevengadosHED> ListHED { get; set; }
        public List<NominaIndividualTypeDevengadosHEN> ListHEN { get; set; }
        public List<NominaIndividualTypeDevengadosHRN> ListHRN { get; set; }
        public List<NominaIndividualTypeDevengadosHEDDF> ListHEDDF { get; set; }
        public List<NominaIndividualTypeDevengadosHRDDF> ListHRDDF { get; set; }
        public List<NominaIndividualTypeDevengadosHENDF> ListHENDF { get; set; }
        public List<NominaIndividualTypeDevengadosHRNDF> ListHRNDF { get; set; }
        public List<NominaIndividualTypeDevengadosVacacionesVacacionesComunes> LstVacacionesComunes { get; set; }
        public List<NominaIndividualTypeDevengadosVacacionesVacacionesCompensadas> LstVacacionesCompensadas { get; set; }
        public string PriCantidad { get; set; }
        public string PriPago { get; set; }
        public string PagoNS { get; set; }
        public string CesPago { get; set; }
        public string CesPorcentaje { get; set; }
        public string CesPagoIntereses { get; set; }
        public List<NominaIndividualTypeDevengadosIncapacidad> Incapacidad { get; set; }
        public List<NominaIndividualTypeDevengadosLicenciasLicenciaMP> LicenciasMP { get; set; }
        public List<NominaIndividualTypeDevengadosLicenciasLicenciaR> LicenciasR { get; set; }
        public List<NominaIndividualTypeDevengadosLicenciasLicenciaNR> LicenciasNR { get; set; }
        public string BonificacionS { get; set; }
        public string BonificacionNS { get; set; }
        public List<NominaIndividualTypeDevengadosBonificacion> Bonificaciones { get; set; }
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
        public List<NominaIndividualTypeDeduccionesSindicato> Sindicato { get; set; }
        public string SancionPublica { get; set; }
        public string SancionPrivada { get; set; }
        public List<NominaIndividualTypeDeduccionesLibranza> Libranza { get; set; }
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
        /// The unhashed CUNE input string; the public CUNE property receives its hash.
        /// </summary>
        string _CUNE { get; set; }
        /// <summary>
        /// Base64 JPEG of the QR code, set by GenerarNomEmpleado and read through getQRImg.
        /// </summary>
        string ImgQR { get; set; }
        Resolucion Resolucion { get; set; }

        public Nomina(Resolucion agRes)
        {
            this.Resolucion = agRes;
        }

        /// <summary>
        /// Assembles the whole document tree from the properties, then returns the serialized XML
        /// text. It also sets _CUNE, CUNE and ImgQR as side effects. The employer, the worker and
        /// every list property must be set first.
        /// </summary>
        public string GenerarNomEmpleado()
        {
            string xml = "";
            try {
                // The end date is built as year-month-day text with no zero padding and parsed by
                // Convert.ToDateTime. The day is the month's length, except that a 31-day length
                // becomes 30. So a January period ends on day 30, April on 30, and February on 28
                // or 29.
                string FechaFinal = FechaPagoIni.Year + "-" + FechaPagoIni.Month + "-" + (DateTime.DaysInMonth(FechaPagoIni.Year, FechaPagoIni.Month) != 31 ? DateTime.DaysInMonth(FechaPagoIni.Year, FechaPagoIni.Month) : 30);
                NominaIndividualType NominaIndividual = new NominaIndividualType();
                NominaIndividual.Novedad = new NominaIndividualTypeNovedad() { CUNENov = "A", Value = false };
                // Both branches cut FechaIngreso and FechaCargue to midnight by formatting and
                // reparsing them. Only the first branch, taken when FechaRetiro has a value, sets
                // FechaRetiro and FechaRetiroSpecified.
                NominaIndividual.Periodo = FechaRetiro != null ?
                    new NominaIndividualTypePeriodo() { FechaIngreso = Convert.ToDateTime(new DateTime(FechaIngreso.Year, FechaIngreso.Month, FechaIngreso.Day).ToString("yyyy-MM-dd")), FechaRetiro = FechaRetiro != null ? Convert.ToDateTime(new DateTime(FechaRetiro.Value.Year, FechaRetiro.Value.Month, FechaRetiro.Value.Day).ToString("yyyy-MM-dd")) : DateTime.MinValue, FechaRetiroSpecified = FechaRetiro != null, FechaLiquidacionInicio = FechaPagoIni, FechaLiquidacionFin = Convert.ToDateTime(FechaFinal), TiempoLaborado = TiempoLaboradoEmpleado, FechaGen = Convert.ToDateTime(new DateTime(FechaCargue.Year, FechaCargue.Month, FechaCargue.Day).ToString("yyyy-MM-dd")) } :
                    new NominaIndividualTypePeriodo() { FechaIngreso = Convert.ToDateTime(new DateTime(FechaIngreso.Year, FechaIngreso.Month, FechaIngreso.Day).ToString("yyyy-MM-dd")), FechaLiquidacionInicio = FechaPagoIni, FechaLiquidacionFin = Convert.ToDateTime(FechaFinal), TiempoLaborado = TiempoLaboradoEmpleado, FechaGen = Convert.ToDateTime(new DateTime(FechaCargue.Year, FechaCargue.Month, FechaCargue.Day).ToString("yyyy-MM-dd")) };
                // Prefijo is fixed to NOM. The worker's CodEmpleado is repeated here and again in
                // Trabajador.CodigoTrabajador.
                NominaIndividual.NumeroSecuenciaXML = new NominaIndividualTypeNumeroSecuenciaXML() { CodigoTrabajador = Trabajador.CodEmpleado, Prefijo = "NOM", Consecutivo = Consecutivo, Numero = Numero };
                NominaIndividual.LugarGeneracionXML = new NominaIndividualTypeLugarGeneracionXML() { Pais = "CO", DepartamentoEstado = Empleador.IdDepartamento, MunicipioCiudad = Empleador.IdLocalidad, Idioma = "es" };
                // Apellidos is split on whitespace only when it contains a space, giving first and
                // second surname. Otherwise the whole text becomes PrimerApellido and
                // SegundoApellido is null; for example "A B" gives A and B, while "A" gives A and
                // null. An empty RazonSocial, Apellidos or PrimerNombre becomes null. OtrosNombres
                // exists only in the branch chosen when SegundoNombre is non-empty. SoftwareSC is
                // the lowercased toSHA384 of IdSoftware, PIN and Numero joined with no separator.
                NominaIndividual.ProveedorXML = !string.IsNullOrEmpty(Empleador.SegundoNombre) ?
                    new NominaIndividualTypeProveedorXML() { RazonSocial = Empleador.RazonSocial == "" ? null : Empleador.RazonSocial, PrimerApellido = Empleador.Apellidos == "" ? null : !(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[0] : Empleador.Apellidos, SegundoApellido = Empleador.Apellidos == "" ? null : !(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[1] : null, PrimerNombre = Empleador.PrimerNombre == "" ? null : Empleador.PrimerNombre, OtrosNombres = Empleador.SegundoNombre == "" ? null : Empleador.SegundoNombre, NIT = Empleador.Nit, DV = Empleador.DVNit, SoftwareID = IdSoftware, SoftwareSC = Funciones.Cifrado.toSHA384(IdSoftware + PIN + Numero).ToLower() } :
                    new NominaIndividualTypeProveedorXML() { RazonSocial = Empleador.RazonSocial == "" ? null : Empleador.RazonSocial, PrimerApellido = Empleador.Apellidos == "" ? null : !(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[0] : Empleador.Apellidos, SegundoApellido = Empleador.Apellidos == "" ? null : !(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[1] : null, PrimerNombre = Empleador.PrimerNombre == "" ? null : Empleador.PrimerNombre, NIT = Empleador.Nit, DV = Empleador.DVNit, SoftwareID = IdSoftware, SoftwareSC = Funciones.Cifrado.toSHA384(IdSoftware + PIN + Numero).ToLower() };

                // The QR text appends ten labelled fields with no separator between them. It uses
                // the same values as the CUNE input but leaves out the PIN, and TipoXML is fixed
                // to 102. The K specifier makes the time depend on FechaCargue.Kind: a Local value
                // gives an offset such as -05:00, Utc gives Z and Unspecified gives nothing.
                StringBuilder stQr = new StringBuilder();
                stQr.Append("NumNE: " + NominaIndividual.NumeroSecuenciaXML.Numero);
                stQr.Append("FecNE:" + NominaIndividual.Periodo.FechaGen.ToString("yyyy-MM-dd"));
                stQr.Append("HorNE:" + FechaCargue.ToString("HH:mm:ssK"));
                stQr.Append("ValDev:" + DevengTotal);
                stQr.Append("ValDed:" + DeduccTotal);
                stQr.Append("ValToINE:" + ComprobTotal);
                stQr.Append("NitNE:" + NominaIndividual.ProveedorXML.NIT);
                stQr.Append("DocEmp:" + Trabajador.NumeroDocumento);
                stQr.Append("TipoXML:102");
                stQr.Append("TipAmb:" + Ambiente.ToString());

                // The CUNE input joins, with no separators: Numero, FechaGen as yyyy-MM-dd, the
                // HoraGen text, the three totals, the employer NIT, NumeroDocumento, "102", PIN and
                // Ambiente. The totals are used as the exact strings given, so "1500000.00" and
                // "1500000" give different hashes. Any change to a field, its order or its format
                // changes the code.
                _CUNE = NominaIndividual.NumeroSecuenciaXML.Numero + NominaIndividual.Periodo.FechaGen.ToString("yyyy-MM-dd") + FechaCargue.ToString("HH:mm:ssK") + DevengTotal + DeduccTotal + ComprobTotal + NominaIndividual.ProveedorXML.NIT + Trabajador.NumeroDocumento + "102" + PIN + Ambiente.ToString();

                // Notas records the CUNE inputs but the PIN, in the same order, joined by "-". The
                // PIN stays secret, so only its hash is published.
                NominaIndividual.Notas = new string[] { NominaIndividual.NumeroSecuenciaXML.Numero + "-" + NominaIndividual.Periodo.FechaGen.ToString("yyyy-MM-dd") + "-" + FechaCargue.ToString("HH:mm:ssK") + "-" + DevengTotal + "-" + DeduccTotal + "-" + ComprobTotal + "-" + NominaIndividual.ProveedorXML.NIT + "-" + Trabajador.NumeroDocumento + "-" + "102" + "-" + Ambiente.ToString() };
                // GenerarCódigo QR
                Gma.QrCodeNet.Encoding.QrEncoder qrEncoder = new Gma.QrCodeNet.Encoding.QrEncoder(Gma.QrCodeNet.Encoding.ErrorCorrectionLevel.L);
                Gma.QrCodeNet.Encoding.QrCode qrCode;
                qrEncoder.TryEncode(stQr.ToString(), out qrCode);
                // The encoder uses the lowest error-correction level, a fixed module size of 5 and
                // a two-module quiet zone. The JPEG bytes are kept only in ImgQR and are not put
                // into the document tree.
                var graphRenderer = new Gma.QrCodeNet.Encoding.Windows.Render.DrawingBrushRenderer(new Gma.QrCodeNet.Encoding.Windows.Render.FixedModuleSize(5, Gma.QrCodeNet.Encoding.Windows.Render.QuietZoneModules.Two));
                MemoryStream graphStream = new MemoryStream();
                graphRenderer.WriteToStream(qrCode.Matrix, Gma.QrCodeNet.Encoding.Windows.Render.ImageFormatEnum.JPEG, graphStream);
                ImgQR = Convert.ToBase64String(graphStream.ToArray());

                // Fixes the version text, TipoXML 102, pay-period code 5 and currency COP. TRM is
                // 0 but TRMSpecified is true, so the element is still requested. CUNE is toSHA384
                // of _CUNE, lowercased, and FechaGen is the same midnight date as in Periodo.
                NominaIndividual.InformacionGeneral = new NominaIndividualTypeInformacionGeneral
                {
                    Version = "V1.0: Documento Soporte de Pago de Nómina Electrónica",
                    Ambiente = Ambiente.ToString(),
                    TipoXML = "102",
                    CUNE = Funciones.Cifrado.toSHA384(_CUNE).ToLower(),
                    EncripCUNE = "CUNE-SHA384",
                    FechaGen = NominaIndividual.Periodo.FechaGen,
                    HoraGen = FechaCargue.ToString("HH:mm:ssK"),
                    PeriodoNomina = "5",
                    TipoMoneda = "COP",
                    TRM = 0,
                    TRMSpecified = true
                };

                // Copied to the public property so callers can read the code once generation is
                // done.
                CUNE = NominaIndividual.InformacionGeneral.CUNE;

                List<UBLExtensionType> extensions = new List<UBLExtensionType>();

                // The first extension is whatever Resolucion.Exportar builds from the trimmed
                // number, worker code, upload date, total, CUNE, a search link, the employer's
                // fiscal ID type and DV, and "NOM". Here the link host follows Simulacion, while
                // CodigoQR below follows Ambiente == 2. Keep the two flags consistent, or the two
                // links will point to different hosts.
                extensions.Add(new UBLExtensionType()
                {
                    ExtensionContent = Resolucion.Exportar(Numero.Trim(), Trabajador.CodEmpleado, FechaCargue.ToString("yyyy-MM-dd"), ComprobTotal, NominaIndividual.InformacionGeneral.CUNE, (Simulacion ? "https://catalogo-vpfe-hab.dian.gov.co/document/searchqr?documentkey=" : "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=") + NominaIndividual.InformacionGeneral.CUNE, DianStandares.getTipoIDFiscal(Empleador.TipDoc), Empleador.DVNit, "NOM")
                });

                // A throwaway `<u></u>` element fills the second extension so that the serializer
                // writes a second UBLExtension. GenerarXML later deletes the `<u>` text, which
                // leaves that extension's content empty.
                XmlDocument document = new XmlDocument();
                document.LoadXml("<u></u>");
                extensions.Add(new UBLExtensionType {
                    ExtensionContent = document.DocumentElement
                });

                // Order matters: the Resolucion content stays first and the emptied placeholder
                // second.
                NominaIndividual.UBLExtensions = extensions.ToArray();

                NominaIndividual.CodigoQR = (Ambiente == 2 ? "https://catalogo-vpfe-hab.dian.gov.co/document/searchqr?documentkey=" : "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=") + NominaIndividual.InformacionGeneral.CUNE;

                // Splits the surnames the same way ProveedorXML does. In the SegundoNombre branch,
                // an empty PrimerNombre also sets both surnames to null. Address, country and
                // location fields are copied from the employer record.
                NominaIndividual.Empleador =
                    !String.IsNullOrEmpty(Empleador.SegundoNombre) ?
                    new NominaIndividualTypeEmpleador() { RazonSocial = Empleador.RazonSocial == "" ? null : Empleador.RazonSocial, PrimerApellido = Empleador.PrimerNombre == "" ? null : Empleador.Apellidos == "" ? null : !(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[0] : Empleador.Apellidos, SegundoApellido = Empleador.PrimerNombre == "" ? null : Empleador.Apellidos == "" ? null : !(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[1] : null, PrimerNombre = Empleador.PrimerNombre == "" ? null : Empleador.PrimerNombre, OtrosNombres = Empleador.SegundoNombre == "" ? null : Empleador.SegundoNombre, NIT = Empleador.Nit, DV = Empleador.DVNit, Pais = Empleador.CodPaisISO, DepartamentoEstado = Empleador.IdDepartamento, MunicipioCiudad = Empleador.IdLocalidad, Direccion = Empleador.Direccion } :
                    new NominaIndividualTypeEmpleador() { RazonSocial = Empleador.RazonSocial == "" ? null : Empleador.RazonSocial, PrimerApellido = Empleador.Apellidos == "" ? null : !(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[0] : Empleador.Apellidos, SegundoApellido = Empleador.Apellidos == "" ? null : !(String.IsNullOrWhiteSpace(Empleador.Apellidos) || !Empleador.Apellidos.Contains(" ")) ? Empleador.Apellidos.Split()[1] : null, PrimerNombre = Empleador.PrimerNombre == "" ? null : Empleador.PrimerNombre, NIT = Empleador.Nit, DV = Empleador.DVNit, Pais = Empleador.CodPaisISO, DepartamentoEstado = Empleador.IdDepartamento, MunicipioCiudad = Empleador.IdLocalidad, Direccion = Empleador.Direccion };
                // counNombre counts the whitespace-separated pieces of Nombres. When there is a
                // space, PrimerNombre takes the first piece and OtrosNombres the second, plus the
                // third only when there are exactly three pieces. So "A B C" gives A and "B C",
                // while "A B C D" gives A and "B". SegundoApellido becomes "" rather than null
                // when Apellidos has no space.
                int counNombre = Trabajador.Nombres.Split().Length;
                NominaIndividual.Trabajador = new NominaIndividualTypeTrabajador
                {
                    TipoTrabajador = Trabajador.TipoTrabajador,
                    SubTipoTrabajador = Trabajador.SubTipTrabajador,
                    AltoRiesgoPension = Trabajador.AltoRiesgoPen,
                    TipoDocumento = DianStandares.getTipoIDFiscal(Trabajador.TipoDocumento),
                    NumeroDocumento = Trabajador.NumeroDocumento,
                    PrimerApellido = !(String.IsNullOrWhiteSpace(Trabajador.Apellidos) || !Trabajador.Apellidos.Contains(" ")) ? Trabajador.Apellidos.Split()[0] : Trabajador.Apellidos,
                    SegundoApellido = !(String.IsNullOrWhiteSpace(Trabajador.Apellidos) || !Trabajador.Apellidos.Contains(" ")) ? Trabajador.Apellidos.Split()[1] : "",
                    PrimerNombre = !(String.IsNullOrWhiteSpace(Trabajador.Nombres) || !Trabajador.Nombres.Contains(" ")) ? Trabajador.Nombres.Split()[0] : Trabajador.Nombres,
                    OtrosNombres = !(String.IsNullOrWhiteSpace(Trabajador.Nombres) || !Trabajador.Nombres.Contains(" ")) ? Trabajador.Nombres.Split()[1] + (counNombre == 3 ? " " + Trabajador.Nombres.Split()[2] : "") : null,
                    LugarTrabajoPais = Trabajador.LugarTrabajoPais,
                    LugarTrabajoDepartamentoEstado = Trabajador.LugarTrabajoDeptoEstado,
                    LugarTrabajoMunicipioCiudad = Trabajador.LugarTrabajoMuniCiudad,
                    LugarTrabajoDireccion = Trabajador.LugarTrabajoDir,
                    SalarioIntegral = Trabajador.SalarioIntegral,
                    TipoContrato = Trabajador.TipoContrato,
                    Sueldo = Trabajador.Sueldo,
                    CodigoTrabajador = Trabajador.CodEmpleado
                };

                NominaIndividual.Pago = Metodo != "10" ?
                new NominaIndividualTypePago
                {
                    Forma = Convert.ToString(Forma),
                    Metodo = Metodo,
                    Banco = Banco,
                    TipoCuenta = TipoCuenta,
                    NumeroCuenta = NumeroCuenta
                } :
                new NominaIndividualTypePago
                {
                    Forma = Convert.ToString(Forma),
                    Metodo = Metodo
                };

                // Holds a single pay date: the real last day of FechaPagoIni's month. For a
                // January period this is day 31, while FechaLiquidacionFin is day 30.
                NominaIndividual.FechasPagos = new string[] { new DateTime(FechaPagoIni.Year, FechaPagoIni.Month, DateTime.DaysInMonth(FechaPagoIni.Year, FechaPagoIni.Month)).ToString("yyyy-MM-dd") };

                #region Devengados

                // Every list property must be non-null. A null list throws on Count, and the catch
                // below logs the error and throws it on to the caller.
                NominaIndividual.Devengados = new NominaIndividualTypeDevengados
                {
                    Basico = new NominaIndividualTypeDevengadosBasico { DiasTrabajados = Convert.ToString(DiasTrabajados), SueldoTrabajado = SueldoTrabajado },

                    Transporte = (AuxTransporte != null || ViatManutAlojS != null || ViatManutAlojNS != null) ? new NominaIndividualTypeDevengadosTransporte[]{
                        new NominaIndividualTypeDevengadosTransporte
                        {
                            // An AuxTransporte of "0.00" is written as null, like a missing one,
                            // and all three Specified flags are always true. Further down in this
                            // initializer, Vacaciones drops duplicate entries: common ones match
                            // on Cantidad, FechaInicio, FechaFin and Pago, compensated ones on
                            // Cantidad and Pago, and the first of each group is kept.
                            AuxilioTransporte = AuxTransporte != null && AuxTransporte != "0.00" ?  AuxTransporte : null,
                            AuxilioTransporteSpecified = true,
                            ViaticoManuAlojS = ViatManutAlojS == null ? null : ViatManutAlojS,
                            ViaticoManutAlojSSpecified = true,
                            ViaticoManuAlojNS = ViatManutAlojNS == null ? null :ViatManutAlojNS,
                            ViaticoManutAlojNSSpecified = true
                        }
                    } : null,
                    HEDs = ListHED.Count > 0 ? ListHED.ToArray() : null,
                    HENs = ListHEN.Count > 0 ? ListHEN.ToArray() : null,
                    HRNs = ListHRN.Count > 0 ? ListHRN.ToArray() : null,
                    HEDDFs = ListHEDDF.Count > 0 ? ListHEDDF.ToArray() : null,
                    HRDDFs = ListHRDDF.Count > 0 ? ListHRDDF.ToArray() : null,
                    HENDFs = ListHENDF.Count > 0 ? ListHENDF.ToArray() : null,
                    HRNDFs = ListHRNDF.Count > 0 ? ListHRNDF.ToArray() : null,
                    Vacaciones = (LstVacacionesComunes.Count != 0 || LstVacacionesCompensadas.Count != 0) ? new NominaIndividualTypeDevengadosVacaciones
                    {
                        VacacionesComunes = LstVacacionesComunes.Count > 0 ? LstVacacionesComunes.GroupBy(p => new { p.Cantidad, p.FechaInicio, p.FechaFin, p.Pago }).Select(g => g.First()).ToArray() : null,
                        VacacionesCompensadas = LstVacacionesCompensadas.Count > 0 ? LstVacacionesCompensadas.GroupBy(p => new { p.Cantidad, p.Pago }).Select(g => g.First()).ToArray() : null
                    } : null,
                    Primas = (PriCantidad != null || PriPago != null) ? new NominaIndividualTypeDevengadosPrimas
                    {
                        Cantidad = PriCantidad == null ? null : PriCantidad,
                        Pago = PriPago == null ? null : PriPago,
                        PagoNS = null,
                        PagoNSSpecified = true
                    }
                    : null,
                    Cesantias = (CesPago != null || CesPorcentaje != null || CesPagoIntereses != null) ? new NominaIndividualTypeDevengadosCesantias
                    {
                        Pago = CesPago == null ? null : CesPago,
                        Porcentaje = CesPorcentaje == null ? null : CesPorcentaje,
                        PagoIntereses = CesPagoIntereses == null ? null : CesPagoIntereses
                    }
                    : null,
                    Incapacidades = Incapacidad.Count > 0 ? Incapacidad.ToArray() : null,
                    Licencias = (LicenciasMP.Count != 0 || LicenciasR.Count != 0 || LicenciasNR.Count != 0) ? new NominaIndividualTypeDevengadosLicencias
                    {
                        LicenciaMP = LicenciasMP.Count > 0 ? LicenciasMP.ToArray() : null,
                        LicenciaR = LicenciasR.Count > 0 ? LicenciasR.ToArray() : null,
                        LicenciaNR = LicenciasNR.Count > 0 ? LicenciasNR.ToArray() : null
                    } : null,
                    Bonificaciones = (BonificacionS != null || BonificacionNS != null) ? new NominaIndividualTypeDevengadosBonificacion[]{
                        new NominaIndividualTypeDevengadosBonificacion
                        {
                            // Bonificaciones, Auxilios and OtrosConceptos each hold one element,
                            // built when at least one of their values is non-null. A missing side
                            // stays null, and the Specified flags are set true either way.
                            BonificacionS = BonificacionS == null ? null :BonificacionS,
                            BonificacionNS = BonificacionNS == null ? null :BonificacionNS,
                            BonificacionNSSpecified = true,
                            BonificacionSSpecified = true
                        }
                    } : null,
                    Auxilios = (AuxiliosS != null || AuxiliosNS != null) ? new NominaIndividualTypeDevengadosAuxilio[]{
                        new NominaIndividualTypeDevengadosAuxilio
                        {
                            AuxilioS = AuxiliosS == null ? null : AuxiliosS,
                            AuxilioNS = AuxiliosNS == null ? null : AuxiliosNS,
                            AuxilioNSSpecified = true,
                            AuxilioSSpecified = true
                        }
                    } : null,
                    OtrosConceptos = (DescripConcep != null || ConceptoS != null || ConceptoNS != null) ? new NominaIndividualTypeDevengadosOtroConcepto[]{
                        new NominaIndividualTypeDevengadosOtroConcepto
                        {
                            DescripcionConcepto = DescripConcep == null ? null : DescripConcep,
                            ConceptoS = ConceptoS == null ? null : ConceptoS,
                            ConceptoNS = ConceptoNS == null ? null : ConceptoNS,
                            ConceptoNSSpecified = true,
                            ConceptoSSpecified = true
                        }
                    } : null,
                    Compensaciones = (CompensacionesO != null || CompensacionesE != null) ? new NominaIndividualTypeDevengadosCompensacion[]{
                        new NominaIndividualTypeDevengadosCompensacion
                        {
                            // Unlike the neighbouring groups, a missing compensation side is
                            // written as "0.00" rather than null.
                            CompensacionO =  CompensacionesO == null ? "0.00" : CompensacionesO,
                            CompensacionE = CompensacionesE == null ? "0.00" : CompensacionesE
                        }
                    } : null,
                    BonoEPCTVs = (PagoSBonoEPCTV != null || PagoNSBonoEPCTV != null || PagoAlimentacionesS != null || PagoAlimentacionesNS != null) ? new NominaIndividualTypeDevengadosBonoEPCTV[]{
                        new NominaIndividualTypeDevengadosBonoEPCTV
                        {
                            // Built when any of the four bono or alimentación values is non-null,
                            // as one element with all four Specified flags true; missing values
                            // stay null.
                            PagoS = PagoSBonoEPCTV == null ? null : PagoSBonoEPCTV,
                            PagoNS = PagoNSBonoEPCTV == null ? null : PagoNSBonoEPCTV,
                            PagoAlimentacionS = PagoAlimentacionesS == null ? null : PagoAlimentacionesS,
                            PagoAlimentacionNS = PagoAlimentacionesNS == null ? null : PagoAlimentacionesNS,
                            PagoAlimentacionNSSpecified = true,
                            PagoAlimentacionSSpecified = true,
                            PagoNSSpecified = true,
                            PagoSSpecified = true
                        }
                    } : null,
                    Comisiones = Comision.Count > 0 ? Comision.ToArray() : null,
                    Dotacion =Dotaciones == null ? null : Dotaciones,
                    DotacionSpecified = true,
                    ApoyoSost = ApoyoSostenimiento == null ? null : ApoyoSostenimiento,
                    ApoyoSostSpecified = true,
                    Indemnizacion = Indemnizaciones == null ? null : Indemnizaciones,
                    IndemnizacionSpecified = true,
                    Reintegro = ReintegroDevg == null ? null : ReintegroDevg,
                    ReintegroSpecified = true

                };


                #endregion Devengados

                #region Deducciones

                // Salud and FondoPension are always present, with "0.00" for any missing value.
                // FondoSP appears only when one of its four inputs is non-null, with the others
                // defaulted to "0.00". The single-value deductions below pass their property
                // through unchanged, null included, with each Specified flag set true.
                NominaIndividual.Deducciones = new NominaIndividualTypeDeducciones
                {
                    Salud = new NominaIndividualTypeDeduccionesSalud
                    {
                        Porcentaje =PorcentajeSalud == null ? "0.00" : PorcentajeSalud,
                        Deduccion = DeduccionSalud == null ? "0.00" : DeduccionSalud
                    },
                    FondoPension = new NominaIndividualTypeDeduccionesFondoPension
                    {
                        Porcentaje = PorcentajeFPen == null ? "0.00" : PorcentajeFPen,
                        Deduccion = DeduccionFPen == null ? "0.00" : DeduccionFPen
                    },
                    FondoSP = (PorcentajeFSP != null || DeduccionFSP != null || PorcentSub != null || DeduccSub != null) ? new NominaIndividualTypeDeduccionesFondoSP
                    {
                        Porcentaje = PorcentajeFSP == null ? "0.00" : PorcentajeFSP,
                        DeduccionSP = DeduccionFSP == null ? "0.00" : DeduccionFSP,
                        PorcentajeSub = PorcentSub == null ? "0.00" : PorcentSub,
                        DeduccionSub = DeduccSub == null ? "0.00" : DeduccSub,
                        DeduccionSubSpecified = true,
                        PorcentajeSpecified = true,
                        PorcentajeSubSpecified = true,
                        DeduccionSpecified = true
                    } : null,
                    Sindicatos = Sindicato.Count > 0 ? Sindicato.ToArray() : null,

                    Sanciones = (SancionPublica != null || SancionPrivada != null) ? new NominaIndividualTypeDeduccionesSancion[]
                    {
                        new NominaIndividualTypeDeduccionesSancion
                        {
                            // Built when either sanction is non-null; the missing one becomes
                            // "0.00".
                            SancionPublic = SancionPublica  == null ? "0.00" : SancionPublica,
                            SancionPriv = SancionPrivada  == null ? "0.00" : SancionPrivada
                        }
                    } : null,
                    Libranzas = Libranza.Count > 0 ? Libranza.ToArray() : null,
                    Anticipos = AnticipoDed.Count > 0 ? AnticipoDed.ToArray() : null,
                    OtrasDeducciones = OtraDeduccion.Count > 0 ? OtraDeduccion.ToArray() : null,
                    PensionVoluntaria = PensVoluntaria != null ? PensVoluntaria : null,
                    PensionVoluntariaSpecified = true,
                    RetencionFuente = ReteFuente != null ? ReteFuente : null,
                    RetencionFuenteSpecified = true,
                    AFC = CuentasAFC != null ? CuentasAFC : null,
                    AFCSpecified = true,
                    Cooperativa = Cooperativas != null ? Cooperativas : null,
                    CooperativaSpecified = true,
                    EmbargoFiscal = EmbargFiscal != null ? EmbargFiscal : null,
                    EmbargoFiscalSpecified = true,
                    PlanComplementarios = PlanComplement != null ? PlanComplement : null,
                    PlanComplementariosSpecified = true,
                    Educacion = Educa != null ? Educa : null,
                    EducacionSpecified = true,
                    Reintegro = ReintegroDeduc != null ? ReintegroDeduc : null,
                    ReintegroSpecified = true,
                    Deuda = Deudas != null ? Deudas : null,
                    DeudaSpecified = true
                };


                #endregion Deducciones

                // These must be the same strings that were hashed into the CUNE above, so the
                // document's totals and its CUNE agree.
                NominaIndividual.DevengadosTotal = DevengTotal;
                NominaIndividual.DeduccionesTotal = DeduccTotal;
                NominaIndividual.ComprobanteTotal = ComprobTotal;

                // On any exception the error is logged and thrown on to the caller.
                xml = Funciones.XML.Serializar(NominaIndividual, "NOMINA", true).OuterXml;
            }
            catch (Exception ex)
            {
                Funciones.LogWeb.escribirError(ex);
                Funciones.LogWeb.write();
                throw;
            }
            return xml;
        }

        /// <summary>
        /// Generates the document, saves it, signs it and overwrites the saved file with the signed
        /// bytes, then returns the full file path. agDirectory, when given, should end with a
        /// backslash, because "FactInvoice" is appended to it directly.
        /// </summary>
        public string GenerarXML(string agDirectory = null, string pathCertifcado = null)
        {
            string directorio = string.IsNullOrEmpty(agDirectory) ? ContratoComponentes.Funciones.getMainDirectory() : agDirectory;
            // A certificate path puts the file under a subfolder named by the employer NIT;
            // without one, the file goes straight into FactInvoice.
            directorio += string.IsNullOrWhiteSpace(pathCertifcado) ? "FactInvoice" : $"FactInvoice\\{Empleador.Nit}";
            try
            {
                // The serializer's text declares utf-16, so the encoding name is changed to utf-8
                // before parsing. Both forms of the placeholder element are removed here.
                string xmlBase = GenerarNomEmpleado().Replace("utf-16", "utf-8").Replace("<u></u>", "").Replace("<u xmlns=\"\"></u>", "");
                XDocument document = XDocument.Parse(xmlBase);
                // Resets the declaration so the saved file states UTF-8 and standalone="no".
                document.Declaration = new XDeclaration("1.0", "UTF-8", "no");
                if (!Directory.Exists(directorio)) Directory.CreateDirectory(directorio);
                // The name is "nom", then the NIT passed through llenarCeroIzqDer with length 10,
                // then "000", then the last two digits of the current year, then Consecutivo with
                // IdCia removed passed through llenarCeroIzqDer with length 15, then ".xml".
                nombreXml = "nom" + Funciones.Cadena.llenarCeroIzqDer(Empleador.Nit, 10) + "000" + DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) + Funciones.Cadena.llenarCeroIzqDer((IdCia != null && !string.IsNullOrWhiteSpace(IdCia)) ? Consecutivo.Replace(IdCia, "") : Consecutivo, 15) + ".xml";
                // From here on directorio holds the full file path, which the signer reads and the
                // method returns.
                directorio = directorio + "\\" + nombreXml;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                document.Save(directorio, SaveOptions.OmitDuplicateNamespaces);
                NameArchivo = Path.GetFileNameWithoutExtension(directorio);
                // Without pathCertifcado, the certificate is Library\Certificado.p12 under
                // agDirectory, or under the main directory when agDirectory is empty.
                // CertificadoClave must match that certificate.
                CalvidorFirmaDianV2.FirmaElectronica fe = new CalvidorFirmaDianV2.FirmaElectronica
                {
                    RolFirmante = CalvidorFirmaDianV2.RolFirmante.Emisor,
                    RutaCertificado = !string.IsNullOrWhiteSpace(pathCertifcado) ? pathCertifcado : (string.IsNullOrEmpty(agDirectory) ? ContratoComponentes.Funciones.getMainDirectory() : agDirectory) + "Library\\Certificado.p12",
                    ClaveCertificado = CertificadoClave
                };
                // The signer reads the unsigned file just saved and returns the signed document as
                // bytes.
                byte[] Firma = fe.FirmarNominaIndividual(new FileInfo(directorio), DateTime.Now, 2);

                XmlEnviado = Convert.ToBase64String(Firma);

                // Overwrites the unsigned file, so only the signed version remains at the returned
                // path.
                File.WriteAllBytes(directorio, Firma);
            }
            catch (Exception ex)
            {
                // GenerarNomEmpleado logs before rethrowing, so a failure during generation is
                // logged once there and again here.
                Funciones.LogWeb.escribirError(ex);
                Funciones.LogWeb.write();
                throw;
            }
            return directorio;
        }

        public void AgregarAnexoXML(string agRutaArchivoXML)
        {
            OtrosDocumentos.Add(agRutaArchivoXML);
        }

        /// <summary>
        /// Runs the full GenerarXML path, which generates, saves and signs, and then packs only
        /// that one file into the zip. It returns the zip path.
        /// </summary>
        public string GenerarZip(string agDirectory = null, string pathCertificado = null)
        {
            List<string> archivosAIncluir = new List<string> { GenerarXML(agDirectory, pathCertificado) };

            // Same pattern as the XML name, with "z" in place of "nom", but Consecutivo is used
            // without removing IdCia. With IdCia set, the two names can therefore differ in their
            // last part. With no agDirectory the path is relative.
            string xmlZip = (agDirectory ?? "") + "z" + Funciones.Cadena.llenarCeroIzqDer(Empleador.Nit, 10) + "000" + DateTime.Now.Year.ToString().Substring(DateTime.Now.Year.ToString().Length - 2) + Funciones.Cadena.llenarCeroIzqDer(Consecutivo, 15) + ".zip";
            Funciones.ZipFileClsNET.GetZIPDIAN(archivosAIncluir, xmlZip);
            return xmlZip;
        }

        /// <summary>
        /// Returns null until GenerarNomEmpleado has run; afterwards it returns the Base64 JPEG of
        /// the QR text.
        /// </summary>
        public string getQRImg()
        {
            return ImgQR;
        }
    }
}
