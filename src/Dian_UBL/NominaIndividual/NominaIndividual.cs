// XmlSerializer model of the DIAN payroll document NominaIndividual (members in annex order).
using System;
using System.Xml;
using System.Xml.Serialization;

namespace CymeZa.Dian_UBL.NominaIndividual
{
    /// <summary>
    /// Has no access modifier, so it is internal and visible only inside this assembly.
    /// </summary>
    static class Ns
    {
        /// <summary>
        /// Doc is the namespace of every type and element declared in this file. Ext is used only
        /// for the UBLExtensions wrapper, its UBLExtension items and ExtensionContent.
        /// </summary>
        public const string Doc = "dian:gov:co:facturaelectronica:NominaIndividual";
        public const string Ext = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2";
    }

    /// <summary>
    /// XmlRoot and XmlType both use Doc, so the root and every child element without its own
    /// namespace go into Doc. Attributes declared without a namespace are unqualified. Children are
    /// written in property declaration order, and reference-typed members left null are left out.
    /// </summary>
    [XmlRoot("NominaIndividual", Namespace = Ns.Doc), XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualType
    {
        /// <summary>
        /// A null array writes no UBLExtensions element, while an empty array writes an empty
        /// wrapper. Items are written as UBLExtension in the Ext namespace.
        /// </summary>
        [XmlArray("UBLExtensions", Namespace = Ns.Ext), XmlArrayItem("UBLExtension", Namespace = Ns.Ext)] public UBLExtensionType[] UBLExtensions { get; set; }
        public NominaIndividualTypeNovedad Novedad { get; set; }
        public NominaIndividualTypePeriodo Periodo { get; set; }
        public NominaIndividualTypeNumeroSecuenciaXML NumeroSecuenciaXML { get; set; }
        public NominaIndividualTypeLugarGeneracionXML LugarGeneracionXML { get; set; }
        public NominaIndividualTypeProveedorXML ProveedorXML { get; set; }
        /// <summary>
        /// CodigoQR is a plain string element and is written exactly as set. Null leaves it out.
        /// </summary>
        public string CodigoQR { get; set; }
        public NominaIndividualTypeInformacionGeneral InformacionGeneral { get; set; }
        /// <summary>
        /// Flat list with no wrapper: an array holding two notes writes two sibling Notas elements,
        /// and a null array writes none.
        /// </summary>
        [XmlElement("Notas")] public string[] Notas { get; set; }
        public NominaIndividualTypeEmpleador Empleador { get; set; }
        public NominaIndividualTypeTrabajador Trabajador { get; set; }
        public NominaIndividualTypePago Pago { get; set; }
        /// <summary>
        /// Wrapped list: the strings go inside one FechasPagos element as FechaPago children. An
        /// empty array still writes the empty wrapper.
        /// </summary>
        [XmlArray("FechasPagos"), XmlArrayItem("FechaPago")] public string[] FechasPagos { get; set; }
        public NominaIndividualTypeDevengados Devengados { get; set; }
        public NominaIndividualTypeDeducciones Deducciones { get; set; }
        /// <summary>
        /// The three totals are strings written verbatim. Nothing here computes them or checks them
        /// against Devengados or Deducciones.
        /// </summary>
        public string DevengadosTotal { get; set; }
        public string DeduccionesTotal { get; set; }
        public string ComprobanteTotal { get; set; }
    }

    /// <summary>
    /// This type is separate from the AttachedDocumentV2 class of the same name. Its XmlType is in
    /// Doc, but the written element names come from the XmlArrayItem and XmlElement settings, which
    /// use Ext.
    /// </summary>
    [XmlType(Namespace = Ns.Doc)]
    public class UBLExtensionType
    {
        /// <summary>
        /// Carries the extension content as a raw DOM element, so it needs no typed model.
        /// </summary>
        [XmlElement(Namespace = Ns.Ext)] public XmlElement ExtensionContent { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeNovedad
    {
        /// <summary>
        /// CUNENov is written only when non-null.
        /// </summary>
        [XmlAttribute] public string CUNENov { get; set; }
        /// <summary>
        /// Because the text is a bool value type, it is always written as true or false. For
        /// example, Value false with CUNENov null gives a Novedad element containing only false.
        /// </summary>
        [XmlText] public bool Value { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypePeriodo
    {
        /// <summary>
        /// DataType date drops the time of day and writes only year-month-day. FechaIngreso, both
        /// liquidation dates and FechaGen have no Specified flag, so they are always written. If
        /// they are left unset, they output the date of DateTime.MinValue.
        /// </summary>
        [XmlAttribute(DataType = "date")] public DateTime FechaIngreso { get; set; }
        [XmlAttribute(DataType = "date")] public DateTime FechaRetiro { get; set; }
        /// <summary>
        /// This follows the XmlSerializer Specified pattern. FechaRetiro is written only when this
        /// flag is set to true, so assigning the date alone does nothing. When reading, the flag is
        /// set to true if the attribute is present.
        /// </summary>
        [XmlIgnore] public bool FechaRetiroSpecified { get; set; }
        [XmlAttribute(DataType = "date")] public DateTime FechaLiquidacionInicio { get; set; }
        [XmlAttribute(DataType = "date")] public DateTime FechaLiquidacionFin { get; set; }
        /// <summary>
        /// TiempoLaborado is a string, so any formatting of the worked time is left to the caller.
        /// </summary>
        [XmlAttribute] public string TiempoLaborado { get; set; }
        /// <summary>
        /// This FechaGen is separate from InformacionGeneral.FechaGen. The two are set and written
        /// independently.
        /// </summary>
        [XmlAttribute(DataType = "date")] public DateTime FechaGen { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeNumeroSecuenciaXML
    {
        [XmlAttribute] public string CodigoTrabajador { get; set; }
        [XmlAttribute] public string Prefijo { get; set; }
        [XmlAttribute] public string Consecutivo { get; set; }
        [XmlAttribute] public string Numero { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeLugarGeneracionXML
    {
        [XmlAttribute] public string Pais { get; set; }
        [XmlAttribute] public string DepartamentoEstado { get; set; }
        [XmlAttribute] public string MunicipioCiudad { get; set; }
        [XmlAttribute] public string Idioma { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeProveedorXML
    {
        [XmlAttribute] public string RazonSocial { get; set; }
        [XmlAttribute] public string PrimerApellido { get; set; }
        [XmlAttribute] public string SegundoApellido { get; set; }
        [XmlAttribute] public string PrimerNombre { get; set; }
        [XmlAttribute] public string OtrosNombres { get; set; }
        [XmlAttribute] public string NIT { get; set; }
        [XmlAttribute] public string DV { get; set; }
        [XmlAttribute] public string SoftwareID { get; set; }
        [XmlAttribute] public string SoftwareSC { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeInformacionGeneral
    {
        [XmlAttribute] public string Version { get; set; }
        [XmlAttribute] public string Ambiente { get; set; }
        [XmlAttribute] public string TipoXML { get; set; }
        [XmlAttribute] public string CUNE { get; set; }
        [XmlAttribute] public string EncripCUNE { get; set; }
        /// <summary>
        /// Written date-only and always present. HoraGen, by contrast, is a free string.
        /// </summary>
        [XmlAttribute(DataType = "date")] public DateTime FechaGen { get; set; }
        [XmlAttribute] public string HoraGen { get; set; }
        [XmlAttribute] public string PeriodoNomina { get; set; }
        [XmlAttribute] public string TipoMoneda { get; set; }
        /// <summary>
        /// As a decimal, TRM is written with invariant formatting, for example 4000.5. It is
        /// written only when TRMSpecified is true.
        /// </summary>
        [XmlAttribute] public decimal TRM { get; set; }
        /// <summary>
        /// Stays false unless the caller sets it, so by default no TRM attribute appears even if
        /// TRM holds a value.
        /// </summary>
        [XmlIgnore] public bool TRMSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeEmpleador
    {
        [XmlAttribute] public string RazonSocial { get; set; }
        [XmlAttribute] public string PrimerApellido { get; set; }
        [XmlAttribute] public string SegundoApellido { get; set; }
        [XmlAttribute] public string PrimerNombre { get; set; }
        [XmlAttribute] public string OtrosNombres { get; set; }
        [XmlAttribute] public string NIT { get; set; }
        [XmlAttribute] public string DV { get; set; }
        [XmlAttribute] public string Pais { get; set; }
        [XmlAttribute] public string DepartamentoEstado { get; set; }
        [XmlAttribute] public string MunicipioCiudad { get; set; }
        [XmlAttribute] public string Direccion { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeTrabajador
    {
        [XmlAttribute] public string TipoTrabajador { get; set; }
        [XmlAttribute] public string SubTipoTrabajador { get; set; }
        /// <summary>
        /// Bool attributes such as AltoRiesgoPension and SalarioIntegral have no Specified flag, so
        /// they are always written as true or false. They default to false.
        /// </summary>
        [XmlAttribute] public bool AltoRiesgoPension { get; set; }
        [XmlAttribute] public string TipoDocumento { get; set; }
        [XmlAttribute] public string NumeroDocumento { get; set; }
        [XmlAttribute] public string PrimerApellido { get; set; }
        [XmlAttribute] public string SegundoApellido { get; set; }
        [XmlAttribute] public string PrimerNombre { get; set; }
        [XmlAttribute] public string OtrosNombres { get; set; }
        [XmlAttribute] public string LugarTrabajoPais { get; set; }
        [XmlAttribute] public string LugarTrabajoDepartamentoEstado { get; set; }
        [XmlAttribute] public string LugarTrabajoMunicipioCiudad { get; set; }
        [XmlAttribute] public string LugarTrabajoDireccion { get; set; }
        [XmlAttribute] public bool SalarioIntegral { get; set; }
        [XmlAttribute] public string TipoContrato { get; set; }
        /// <summary>
        /// Sueldo and the other monetary amounts in this file are strings, so the number of
        /// decimals and the separator are whatever the caller puts in them.
        /// </summary>
        [XmlAttribute] public string Sueldo { get; set; }
        [XmlAttribute] public string CodigoTrabajador { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypePago
    {
        [XmlAttribute] public string Forma { get; set; }
        [XmlAttribute] public string Metodo { get; set; }
        [XmlAttribute] public string Banco { get; set; }
        [XmlAttribute] public string TipoCuenta { get; set; }
        [XmlAttribute] public string NumeroCuenta { get; set; }
    }

    /// <summary>
    /// Children are written in this declaration order, from Basico through the optional string
    /// elements.
    /// </summary>
    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengados
    {
        public NominaIndividualTypeDevengadosBasico Basico { get; set; }
        /// <summary>
        /// Transporte is a flat list of repeated Transporte elements, unlike the overtime lists
        /// below, which are wrapped.
        /// </summary>
        [XmlElement("Transporte")] public NominaIndividualTypeDevengadosTransporte[] Transporte { get; set; }
        /// <summary>
        /// Each overtime category is a wrapped list, for example HEDs containing HED items. A null
        /// array leaves out the wrapper, and an empty array writes it empty.
        /// </summary>
        [XmlArray("HEDs"), XmlArrayItem("HED")] public NominaIndividualTypeDevengadosHED[] HEDs { get; set; }
        [XmlArray("HENs"), XmlArrayItem("HEN")] public NominaIndividualTypeDevengadosHEN[] HENs { get; set; }
        [XmlArray("HRNs"), XmlArrayItem("HRN")] public NominaIndividualTypeDevengadosHRN[] HRNs { get; set; }
        [XmlArray("HEDDFs"), XmlArrayItem("HEDDF")] public NominaIndividualTypeDevengadosHEDDF[] HEDDFs { get; set; }
        [XmlArray("HRDDFs"), XmlArrayItem("HRDDF")] public NominaIndividualTypeDevengadosHRDDF[] HRDDFs { get; set; }
        [XmlArray("HENDFs"), XmlArrayItem("HENDF")] public NominaIndividualTypeDevengadosHENDF[] HENDFs { get; set; }
        [XmlArray("HRNDFs"), XmlArrayItem("HRNDF")] public NominaIndividualTypeDevengadosHRNDF[] HRNDFs { get; set; }
        public NominaIndividualTypeDevengadosVacaciones Vacaciones { get; set; }
        public NominaIndividualTypeDevengadosPrimas Primas { get; set; }
        public NominaIndividualTypeDevengadosCesantias Cesantias { get; set; }
        [XmlArray("Incapacidades"), XmlArrayItem("Incapacidad")] public NominaIndividualTypeDevengadosIncapacidad[] Incapacidades { get; set; }
        public NominaIndividualTypeDevengadosLicencias Licencias { get; set; }
        [XmlArray("Bonificaciones"), XmlArrayItem("Bonificacion")] public NominaIndividualTypeDevengadosBonificacion[] Bonificaciones { get; set; }
        [XmlArray("Auxilios"), XmlArrayItem("Auxilio")] public NominaIndividualTypeDevengadosAuxilio[] Auxilios { get; set; }
        [XmlArray("OtrosConceptos"), XmlArrayItem("OtroConcepto")] public NominaIndividualTypeDevengadosOtroConcepto[] OtrosConceptos { get; set; }
        [XmlArray("Compensaciones"), XmlArrayItem("Compensacion")] public NominaIndividualTypeDevengadosCompensacion[] Compensaciones { get; set; }
        [XmlArray("BonoEPCTVs"), XmlArrayItem("BonoEPCTV")] public NominaIndividualTypeDevengadosBonoEPCTV[] BonoEPCTVs { get; set; }
        /// <summary>
        /// Comisiones holds plain strings, each written as a Comision element inside the Comisiones
        /// wrapper.
        /// </summary>
        [XmlArray("Comisiones"), XmlArrayItem("Comision")] public string[] Comisiones { get; set; }
        public string Dotacion { get; set; }
        /// <summary>
        /// These string elements use the Specified pattern. Dotacion is written only when
        /// DotacionSpecified is true, so setting the string without the flag leaves the element
        /// out. The same pairing applies to ApoyoSost, Indemnizacion and Reintegro.
        /// </summary>
        [XmlIgnore] public bool DotacionSpecified { get; set; }
        public string ApoyoSost { get; set; }
        [XmlIgnore] public bool ApoyoSostSpecified { get; set; }
        public string Indemnizacion { get; set; }
        [XmlIgnore] public bool IndemnizacionSpecified { get; set; }
        public string Reintegro { get; set; }
        [XmlIgnore] public bool ReintegroSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosBasico
    {
        /// <summary>
        /// Both attributes are strings, written when non-null and left out when null.
        /// </summary>
        [XmlAttribute] public string DiasTrabajados { get; set; }
        [XmlAttribute] public string SueldoTrabajado { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosTransporte
    {
        [XmlAttribute] public string AuxilioTransporte { get; set; }
        /// <summary>
        /// AuxilioTransporte is written only when this flag is true.
        /// </summary>
        [XmlIgnore] public bool AuxilioTransporteSpecified { get; set; }
        [XmlAttribute] public string ViaticoManuAlojS { get; set; }
        [XmlIgnore] public bool ViaticoManutAlojSSpecified { get; set; }
        [XmlAttribute] public string ViaticoManuAlojNS { get; set; }
        [XmlIgnore] public bool ViaticoManutAlojNSSpecified { get; set; }
    }

    /// <summary>
    /// A shared base for the seven overtime kinds. The subclasses add nothing, so every item
    /// carries the same attributes and only the wrapper and item names tell the kinds apart.
    /// </summary>
    [XmlType(Namespace = Ns.Doc)]
    public abstract class NominaIndividualTypeDevengadosHoraExtra
    {
        /// <summary>
        /// HoraInicio has no date DataType, so it is written as a full xs:dateTime that includes
        /// the time of day.
        /// </summary>
        [XmlAttribute] public DateTime HoraInicio { get; set; }
        /// <summary>
        /// This is a computed Specified property. The attribute is written only when HoraInicio
        /// differs from default(DateTime), and the setter discards what is assigned, so presence
        /// always follows the value. As a result, a value equal to DateTime.MinValue can never be
        /// written.
        /// </summary>
        [XmlIgnore] public bool HoraInicioSpecified { get { return HoraInicio != default(DateTime); } set { } }
        [XmlAttribute] public DateTime HoraFin { get; set; }
        [XmlIgnore] public bool HoraFinSpecified { get { return HoraFin != default(DateTime); } set { } }
        /// <summary>
        /// Cantidad, Porcentaje and Pago have no flags, so they appear whenever they are non-null.
        /// </summary>
        [XmlAttribute] public string Cantidad { get; set; }
        [XmlAttribute] public string Porcentaje { get; set; }
        [XmlAttribute] public string Pago { get; set; }
    }

    /// <summary>
    /// These subclasses exist only so each overtime array has its own element type. Each array's
    /// item name comes from its own XmlArrayItem.
    /// </summary>
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualTypeDevengadosHED : NominaIndividualTypeDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualTypeDevengadosHEN : NominaIndividualTypeDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualTypeDevengadosHRN : NominaIndividualTypeDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualTypeDevengadosHEDDF : NominaIndividualTypeDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualTypeDevengadosHRDDF : NominaIndividualTypeDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualTypeDevengadosHENDF : NominaIndividualTypeDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualTypeDevengadosHRNDF : NominaIndividualTypeDevengadosHoraExtra { }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosVacaciones
    {
        /// <summary>
        /// VacacionesComunes and VacacionesCompensadas are flat lists written directly inside
        /// Vacaciones, and each can repeat.
        /// </summary>
        [XmlElement("VacacionesComunes")] public NominaIndividualTypeDevengadosVacacionesVacacionesComunes[] VacacionesComunes { get; set; }
        [XmlElement("VacacionesCompensadas")] public NominaIndividualTypeDevengadosVacacionesVacacionesCompensadas[] VacacionesCompensadas { get; set; }
    }

    /// <summary>Periodo con fechas opcionales, cantidad de dias y pago (vacaciones, incapacidades, licencias)</summary>
    [XmlType(Namespace = Ns.Doc)]
    public abstract class NominaIndividualTypeDevengadosPeriodo
    {
        /// <summary>
        /// Written date-only. An unset date is left out through the computed flag below.
        /// </summary>
        [XmlAttribute(DataType = "date")] public DateTime FechaInicio { get; set; }
        /// <summary>
        /// Presence is derived from the value, the same way as HoraInicioSpecified: a default date
        /// is never written, and anything assigned to the flag is ignored.
        /// </summary>
        [XmlIgnore] public bool FechaInicioSpecified { get { return FechaInicio != default(DateTime); } set { } }
        [XmlAttribute(DataType = "date")] public DateTime FechaFin { get; set; }
        [XmlIgnore] public bool FechaFinSpecified { get { return FechaFin != default(DateTime); } set { } }
        [XmlAttribute] public string Cantidad { get; set; }
        [XmlAttribute] public string Pago { get; set; }
    }

    /// <summary>
    /// Common vacations take the optional dates, Cantidad and Pago from the shared period base.
    /// </summary>
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualTypeDevengadosVacacionesVacacionesComunes : NominaIndividualTypeDevengadosPeriodo { }

    /// <summary>
    /// Compensated vacations do not use the period base, so they carry only Cantidad and Pago, with
    /// no dates.
    /// </summary>
    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosVacacionesVacacionesCompensadas
    {
        [XmlAttribute] public string Cantidad { get; set; }
        [XmlAttribute] public string Pago { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosPrimas
    {
        [XmlAttribute] public string Cantidad { get; set; }
        [XmlAttribute] public string Pago { get; set; }
        [XmlAttribute] public string PagoNS { get; set; }
        /// <summary>
        /// PagoNS is written only when this flag is true. Cantidad and Pago appear whenever they
        /// are non-null.
        /// </summary>
        [XmlIgnore] public bool PagoNSSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosCesantias
    {
        [XmlAttribute] public string Pago { get; set; }
        [XmlAttribute] public string Porcentaje { get; set; }
        /// <summary>
        /// All three attributes are strings without flags, so each one is written whenever it is
        /// non-null.
        /// </summary>
        [XmlAttribute] public string PagoIntereses { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosIncapacidad : NominaIndividualTypeDevengadosPeriodo
    {
        /// <summary>
        /// Adds Tipo to the inherited dates, Cantidad and Pago.
        /// </summary>
        [XmlAttribute] public string Tipo { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosLicencias
    {
        [XmlElement("LicenciaMP")] public NominaIndividualTypeDevengadosLicenciasLicenciaMP[] LicenciaMP { get; set; }
        [XmlElement("LicenciaR")] public NominaIndividualTypeDevengadosLicenciasLicenciaR[] LicenciaR { get; set; }
        [XmlElement("LicenciaNR")] public NominaIndividualTypeDevengadosLicenciasLicenciaNR[] LicenciaNR { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualTypeDevengadosLicenciasLicenciaMP : NominaIndividualTypeDevengadosPeriodo { }

    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualTypeDevengadosLicenciasLicenciaR : NominaIndividualTypeDevengadosPeriodo { }

    /// <summary>
    /// Does not derive from the period base. It repeats the date handling with computed flags but
    /// has no Pago attribute.
    /// </summary>
    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosLicenciasLicenciaNR
    {
        [XmlAttribute(DataType = "date")] public DateTime FechaInicio { get; set; }
        [XmlIgnore] public bool FechaInicioSpecified { get { return FechaInicio != default(DateTime); } set { } }
        [XmlAttribute(DataType = "date")] public DateTime FechaFin { get; set; }
        [XmlIgnore] public bool FechaFinSpecified { get { return FechaFin != default(DateTime); } set { } }
        [XmlAttribute] public string Cantidad { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosBonificacion
    {
        [XmlAttribute] public string BonificacionS { get; set; }
        /// <summary>
        /// Each amount is written only when its own flag is true. With both flags false, the output
        /// is an empty Bonificacion element.
        /// </summary>
        [XmlIgnore] public bool BonificacionSSpecified { get; set; }
        [XmlAttribute] public string BonificacionNS { get; set; }
        [XmlIgnore] public bool BonificacionNSSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosAuxilio
    {
        /// <summary>
        /// Follows the same paired pattern as Bonificacion: AuxilioS and AuxilioNS each appear only
        /// when their own flag is true.
        /// </summary>
        [XmlAttribute] public string AuxilioS { get; set; }
        [XmlIgnore] public bool AuxilioSSpecified { get; set; }
        [XmlAttribute] public string AuxilioNS { get; set; }
        [XmlIgnore] public bool AuxilioNSSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosOtroConcepto
    {
        [XmlAttribute] public string DescripcionConcepto { get; set; }
        /// <summary>
        /// DescripcionConcepto has no flag and is written whenever it is non-null. ConceptoS and
        /// ConceptoNS each need their own flag.
        /// </summary>
        [XmlAttribute] public string ConceptoS { get; set; }
        [XmlIgnore] public bool ConceptoSSpecified { get; set; }
        [XmlAttribute] public string ConceptoNS { get; set; }
        [XmlIgnore] public bool ConceptoNSSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosCompensacion
    {
        /// <summary>
        /// Neither attribute has a flag, so each is written whenever it is non-null.
        /// </summary>
        [XmlAttribute] public string CompensacionO { get; set; }
        [XmlAttribute] public string CompensacionE { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDevengadosBonoEPCTV
    {
        /// <summary>
        /// Each of the four amounts is written only when its matching flag is true, so any
        /// combination of them can appear.
        /// </summary>
        [XmlAttribute] public string PagoS { get; set; }
        [XmlIgnore] public bool PagoSSpecified { get; set; }
        [XmlAttribute] public string PagoNS { get; set; }
        [XmlIgnore] public bool PagoNSSpecified { get; set; }
        [XmlAttribute] public string PagoAlimentacionS { get; set; }
        [XmlIgnore] public bool PagoAlimentacionSSpecified { get; set; }
        [XmlAttribute] public string PagoAlimentacionNS { get; set; }
        [XmlIgnore] public bool PagoAlimentacionNSSpecified { get; set; }
    }

    /// <summary>
    /// Children are written in this order: the three fund aggregates first, then the wrapped lists,
    /// then the optional string elements.
    /// </summary>
    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDeducciones
    {
        public NominaIndividualTypeDeduccionesSalud Salud { get; set; }
        public NominaIndividualTypeDeduccionesFondoPension FondoPension { get; set; }
        public NominaIndividualTypeDeduccionesFondoSP FondoSP { get; set; }
        /// <summary>
        /// Sindicatos, Sanciones and Libranzas are wrapped lists. A null array leaves out the
        /// wrapper, and an empty array writes it empty.
        /// </summary>
        [XmlArray("Sindicatos"), XmlArrayItem("Sindicato")] public NominaIndividualTypeDeduccionesSindicato[] Sindicatos { get; set; }
        [XmlArray("Sanciones"), XmlArrayItem("Sancion")] public NominaIndividualTypeDeduccionesSancion[] Sanciones { get; set; }
        [XmlArray("Libranzas"), XmlArrayItem("Libranza")] public NominaIndividualTypeDeduccionesLibranza[] Libranzas { get; set; }
        /// <summary>
        /// Anticipos and OtrasDeducciones hold plain strings, written as Anticipo and OtraDeduccion
        /// items.
        /// </summary>
        [XmlArray("Anticipos"), XmlArrayItem("Anticipo")] public string[] Anticipos { get; set; }
        [XmlArray("OtrasDeducciones"), XmlArrayItem("OtraDeduccion")] public string[] OtrasDeducciones { get; set; }
        public string PensionVoluntaria { get; set; }
        /// <summary>
        /// Like the Devengados string elements, each optional deduction is written only when its
        /// Specified flag is true. For example, PensionVoluntaria holding a value with
        /// PensionVoluntariaSpecified false writes nothing.
        /// </summary>
        [XmlIgnore] public bool PensionVoluntariaSpecified { get; set; }
        public string RetencionFuente { get; set; }
        [XmlIgnore] public bool RetencionFuenteSpecified { get; set; }
        public string AFC { get; set; }
        [XmlIgnore] public bool AFCSpecified { get; set; }
        public string Cooperativa { get; set; }
        [XmlIgnore] public bool CooperativaSpecified { get; set; }
        public string EmbargoFiscal { get; set; }
        [XmlIgnore] public bool EmbargoFiscalSpecified { get; set; }
        public string PlanComplementarios { get; set; }
        [XmlIgnore] public bool PlanComplementariosSpecified { get; set; }
        public string Educacion { get; set; }
        [XmlIgnore] public bool EducacionSpecified { get; set; }
        public string Reintegro { get; set; }
        [XmlIgnore] public bool ReintegroSpecified { get; set; }
        public string Deuda { get; set; }
        [XmlIgnore] public bool DeudaSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDeduccionesSalud
    {
        /// <summary>
        /// Both attributes are strings without flags, and the same applies to FondoPension and
        /// Sindicato.
        /// </summary>
        [XmlAttribute] public string Porcentaje { get; set; }
        [XmlAttribute] public string Deduccion { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDeduccionesFondoPension
    {
        [XmlAttribute] public string Porcentaje { get; set; }
        [XmlAttribute] public string Deduccion { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDeduccionesFondoSP
    {
        /// <summary>
        /// Porcentaje is written only when PorcentajeSpecified is true.
        /// </summary>
        [XmlAttribute] public string Porcentaje { get; set; }
        [XmlIgnore] public bool PorcentajeSpecified { get; set; }
        [XmlAttribute] public string DeduccionSP { get; set; }
        [XmlIgnore] public bool DeduccionSpecified { get; set; }
        /// <summary>
        /// PorcentajeSub and DeduccionSub each appear only when their own flag is true.
        /// </summary>
        [XmlAttribute] public string PorcentajeSub { get; set; }
        [XmlIgnore] public bool PorcentajeSubSpecified { get; set; }
        [XmlAttribute] public string DeduccionSub { get; set; }
        [XmlIgnore] public bool DeduccionSubSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDeduccionesSindicato
    {
        [XmlAttribute] public string Porcentaje { get; set; }
        [XmlAttribute] public string Deduccion { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDeduccionesSancion
    {
        /// <summary>
        /// Both sanction amounts are strings without flags, written whenever they are non-null.
        /// </summary>
        [XmlAttribute] public string SancionPublic { get; set; }
        [XmlAttribute] public string SancionPriv { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualTypeDeduccionesLibranza
    {
        /// <summary>
        /// Descripcion and Deduccion have no flags, so a Libranza item writes whichever of them is
        /// non-null.
        /// </summary>
        [XmlAttribute] public string Descripcion { get; set; }
        [XmlAttribute] public string Deduccion { get; set; }
    }
}
