// XmlSerializer model of the DIAN payroll adjustment document NominaIndividualDeAjuste (members in annex order).
using System;
using System.Xml;
using System.Xml.Serialization;

namespace CymeZa.Dian_UBL.AjustesdeNomina
{
    /// <summary>
    /// Attribute arguments must be compile-time constants, so both namespaces are const strings.
    /// Doc holds every document element; Ext holds only the UBLExtensions wrapper, its items and
    /// ExtensionContent.
    /// </summary>
    static class Ns
    {
        public const string Doc = "dian:gov:co:facturaelectronica:NominaIndividualDeAjuste";
        public const string Ext = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2";
    }

    /// <summary>
    /// XmlRoot names and qualifies the root element, and XmlType puts the type in the same
    /// namespace so its child elements are qualified with Doc as well. Every class here carries
    /// XmlType in Doc, so nested elements stay in that namespace, while attributes are written
    /// unqualified.
    /// </summary>
    [XmlRoot("NominaIndividualDeAjuste", Namespace = Ns.Doc), XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteType
    {
        /// <summary>
        /// XmlArray writes one UBLExtensions wrapper with a UBLExtension child per array item, both
        /// in Ext. A null array writes no wrapper at all.
        /// </summary>
        [XmlArray("UBLExtensions", Namespace = Ns.Ext), XmlArrayItem("UBLExtension", Namespace = Ns.Ext)] public UBLExtensionType[] UBLExtensions { get; set; }
        /// <summary>
        /// XmlSerializer omits a null reference, so filling Reemplazar and leaving Eliminar null,
        /// or the reverse, writes just that branch after TipoNota.
        /// </summary>
        public string TipoNota { get; set; }
        public NominaIndividualDeAjusteTypeReemplazar Reemplazar { get; set; }
        public NominaIndividualDeAjusteTypeEliminar Eliminar { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class UBLExtensionType
    {
        /// <summary>
        /// Typed as XmlElement so markup from any namespace can be carried without a model class
        /// for it.
        /// </summary>
        [XmlElement(Namespace = Ns.Ext)] public XmlElement ExtensionContent { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazar
    {
        /// <summary>
        /// Child elements come out in the order the members are declared, so reordering these
        /// properties reorders the XML.
        /// </summary>
        public NominaIndividualDeAjusteTypeReemplazarReemplazandoPredecesor ReemplazandoPredecesor { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarPeriodo Periodo { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarNumeroSecuenciaXML NumeroSecuenciaXML { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarLugarGeneracionXML LugarGeneracionXML { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarProveedorXML ProveedorXML { get; set; }
        /// <summary>
        /// CodigoQR is written as element text, not as an attribute.
        /// </summary>
        public string CodigoQR { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarInformacionGeneral InformacionGeneral { get; set; }
        /// <summary>
        /// XmlElement on an array writes each string as its own sibling Notas element with no
        /// wrapper. Two notes give two consecutive Notas elements; a null or empty array gives
        /// none.
        /// </summary>
        [XmlElement("Notas")] public string[] Notas { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarEmpleador Empleador { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarTrabajador Trabajador { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarPago Pago { get; set; }
        /// <summary>
        /// Unlike Notas, this array gets a FechasPagos wrapper holding one FechaPago per entry. The
        /// dates are plain strings, so their format is whatever the caller supplies.
        /// </summary>
        [XmlArray("FechasPagos"), XmlArrayItem("FechaPago")] public string[] FechasPagos { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarDevengados Devengados { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarDeducciones Deducciones { get; set; }
        /// <summary>
        /// The totals are strings written exactly as given, with no rounding or numeric formatting
        /// applied here.
        /// </summary>
        public string DevengadosTotal { get; set; }
        public string DeduccionesTotal { get; set; }
        public string ComprobanteTotal { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarReemplazandoPredecesor
    {
        [XmlAttribute] public string NumeroPred { get; set; }
        [XmlAttribute] public string CUNEPred { get; set; }
        /// <summary>
        /// DataType date writes only yyyy-MM-dd and drops the time of day. With no Specified member
        /// the attribute is always written, so an unset value comes out as 0001-01-01.
        /// </summary>
        [XmlAttribute(DataType = "date")] public DateTime FechaGenPred { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarPeriodo
    {
        /// <summary>
        /// FechaIngreso, both settlement dates and FechaGen are always written; only FechaRetiro
        /// can be left out.
        /// </summary>
        [XmlAttribute(DataType = "date")] public DateTime FechaIngreso { get; set; }
        [XmlAttribute(DataType = "date")] public DateTime FechaRetiro { get; set; }
        /// <summary>
        /// XmlSerializer writes FechaRetiro only while this returns true, which happens for any
        /// value other than default(DateTime). The setter discards its argument, so reading a
        /// document back cannot switch the rule off. A worker still employed leaves FechaRetiro
        /// unset and gets no attribute.
        /// </summary>
        [XmlIgnore] public bool FechaRetiroSpecified { get { return FechaRetiro != default(DateTime); } set { } }
        [XmlAttribute(DataType = "date")] public DateTime FechaLiquidacionInicio { get; set; }
        [XmlAttribute(DataType = "date")] public DateTime FechaLiquidacionFin { get; set; }
        [XmlAttribute] public string TiempoLaborado { get; set; }
        [XmlAttribute(DataType = "date")] public DateTime FechaGen { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarNumeroSecuenciaXML
    {
        /// <summary>
        /// CodigoTrabajador exists only in the replacement sequence; the deletion branch's sequence
        /// type has no such attribute.
        /// </summary>
        [XmlAttribute] public string CodigoTrabajador { get; set; }
        [XmlAttribute] public string Prefijo { get; set; }
        [XmlAttribute] public string Consecutivo { get; set; }
        [XmlAttribute] public string Numero { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarLugarGeneracionXML
    {
        [XmlAttribute] public string Pais { get; set; }
        [XmlAttribute] public string DepartamentoEstado { get; set; }
        [XmlAttribute] public string MunicipioCiudad { get; set; }
        [XmlAttribute] public string Idioma { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarProveedorXML
    {
        /// <summary>
        /// XmlSerializer leaves out string attributes set to null. A legal entity can give
        /// RazonSocial and leave the name parts null, or give the name parts and leave RazonSocial
        /// null.
        /// </summary>
        [XmlAttribute] public string RazonSocial { get; set; }
        [XmlAttribute] public string PrimerApellido { get; set; }
        [XmlAttribute] public string SegundoApellido { get; set; }
        [XmlAttribute] public string PrimerNombre { get; set; }
        [XmlAttribute] public string OtrosNombres { get; set; }
        [XmlAttribute] public string NIT { get; set; }
        [XmlAttribute] public string DV { get; set; }
        [XmlAttribute] public string SoftwareID { get; set; }
        /// <summary>
        /// SoftwareSC is written as given; no hash is computed here.
        /// </summary>
        [XmlAttribute] public string SoftwareSC { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarInformacionGeneral
    {
        /// <summary>
        /// Version, Ambiente, TipoXML, CUNE and EncripCUNE pass through as strings; nothing here
        /// computes or checks the CUNE.
        /// </summary>
        [XmlAttribute] public string Version { get; set; }
        [XmlAttribute] public string Ambiente { get; set; }
        [XmlAttribute] public string TipoXML { get; set; }
        [XmlAttribute] public string CUNE { get; set; }
        [XmlAttribute] public string EncripCUNE { get; set; }
        /// <summary>
        /// FechaGen is date-only and HoraGen is a separate string, so the caller must format the
        /// time of generation.
        /// </summary>
        [XmlAttribute(DataType = "date")] public DateTime FechaGen { get; set; }
        [XmlAttribute] public string HoraGen { get; set; }
        [XmlAttribute] public string PeriodoNomina { get; set; }
        [XmlAttribute] public string TipoMoneda { get; set; }
        /// <summary>
        /// TRM is a value type, so a null cannot omit it; TRMSpecified is a plain flag the caller
        /// must set. With TRM = 4000 and TRMSpecified left false, no TRM attribute is written.
        /// Setting the flag to true makes the attribute appear.
        /// </summary>
        [XmlAttribute] public decimal TRM { get; set; }
        [XmlIgnore] public bool TRMSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarEmpleador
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
    public class NominaIndividualDeAjusteTypeReemplazarTrabajador
    {
        [XmlAttribute] public string TipoTrabajador { get; set; }
        [XmlAttribute] public string SubTipoTrabajador { get; set; }
        /// <summary>
        /// bool attributes have no Specified member, so they are always written, as true or false.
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
        /// Sueldo is kept as a string, so the amount is written with whatever decimals the caller
        /// gives.
        /// </summary>
        [XmlAttribute] public string Sueldo { get; set; }
        [XmlAttribute] public string CodigoTrabajador { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarPago
    {
        /// <summary>
        /// Banco, TipoCuenta and NumeroCuenta are left out when null, so a payment can carry just
        /// Forma and Metodo.
        /// </summary>
        [XmlAttribute] public string Forma { get; set; }
        [XmlAttribute] public string Metodo { get; set; }
        [XmlAttribute] public string Banco { get; set; }
        [XmlAttribute] public string TipoCuenta { get; set; }
        [XmlAttribute] public string NumeroCuenta { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengados
    {
        /// <summary>
        /// Basico is a single element. The collections after it either repeat bare elements or sit
        /// inside a plural wrapper, depending on whether they use XmlElement or XmlArray.
        /// </summary>
        public NominaIndividualDeAjusteTypeReemplazarDevengadosBasico Basico { get; set; }
        /// <summary>
        /// Writes repeated Transporte elements with no wrapper, one per array entry.
        /// </summary>
        [XmlElement("Transporte")] public NominaIndividualDeAjusteTypeReemplazarDevengadosTransporte[] Transporte { get; set; }
        /// <summary>
        /// Each overtime or surcharge kind gets a plural wrapper with singular items, for example
        /// HEDs holding HED elements. The item names come from XmlArrayItem, not from the class
        /// names.
        /// </summary>
        [XmlArray("HEDs"), XmlArrayItem("HED")] public NominaIndividualDeAjusteTypeReemplazarDevengadosHED[] HEDs { get; set; }
        [XmlArray("HENs"), XmlArrayItem("HEN")] public NominaIndividualDeAjusteTypeReemplazarDevengadosHEN[] HENs { get; set; }
        [XmlArray("HRNs"), XmlArrayItem("HRN")] public NominaIndividualDeAjusteTypeReemplazarDevengadosHRN[] HRNs { get; set; }
        [XmlArray("HEDDFs"), XmlArrayItem("HEDDF")] public NominaIndividualDeAjusteTypeReemplazarDevengadosHEDDF[] HEDDFs { get; set; }
        [XmlArray("HRDDFs"), XmlArrayItem("HRDDF")] public NominaIndividualDeAjusteTypeReemplazarDevengadosHRDDF[] HRDDFs { get; set; }
        [XmlArray("HENDFs"), XmlArrayItem("HENDF")] public NominaIndividualDeAjusteTypeReemplazarDevengadosHENDF[] HENDFs { get; set; }
        [XmlArray("HRNDFs"), XmlArrayItem("HRNDF")] public NominaIndividualDeAjusteTypeReemplazarDevengadosHRNDF[] HRNDFs { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarDevengadosVacaciones Vacaciones { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarDevengadosPrimas Primas { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarDevengadosCesantias Cesantias { get; set; }
        [XmlArray("Incapacidades"), XmlArrayItem("Incapacidad")] public NominaIndividualDeAjusteTypeReemplazarDevengadosIncapacidad[] Incapacidades { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarDevengadosLicencias Licencias { get; set; }
        [XmlArray("Bonificaciones"), XmlArrayItem("Bonificacion")] public NominaIndividualDeAjusteTypeReemplazarDevengadosBonificacion[] Bonificaciones { get; set; }
        [XmlArray("Auxilios"), XmlArrayItem("Auxilio")] public NominaIndividualDeAjusteTypeReemplazarDevengadosAuxilio[] Auxilios { get; set; }
        [XmlArray("OtrosConceptos"), XmlArrayItem("OtroConcepto")] public NominaIndividualDeAjusteTypeReemplazarDevengadosOtroConcepto[] OtrosConceptos { get; set; }
        [XmlArray("Compensaciones"), XmlArrayItem("Compensacion")] public NominaIndividualDeAjusteTypeReemplazarDevengadosCompensacion[] Compensaciones { get; set; }
        [XmlArray("BonoEPCTVs"), XmlArrayItem("BonoEPCTV")] public NominaIndividualDeAjusteTypeReemplazarDevengadosBonoEPCTV[] BonoEPCTVs { get; set; }
        /// <summary>
        /// Comisiones holds bare strings; each becomes a Comision element whose text is the amount.
        /// </summary>
        [XmlArray("Comisiones"), XmlArrayItem("Comision")] public string[] Comisiones { get; set; }
        /// <summary>
        /// Dotacion, ApoyoSost, Indemnizacion and Reintegro each pair with a settable Specified
        /// flag. A non-null value is still omitted unless its flag is set to true.
        /// </summary>
        public string Dotacion { get; set; }
        [XmlIgnore] public bool DotacionSpecified { get; set; }
        public string ApoyoSost { get; set; }
        [XmlIgnore] public bool ApoyoSostSpecified { get; set; }
        public string Indemnizacion { get; set; }
        [XmlIgnore] public bool IndemnizacionSpecified { get; set; }
        public string Reintegro { get; set; }
        [XmlIgnore] public bool ReintegroSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosBasico
    {
        [XmlAttribute] public string DiasTrabajados { get; set; }
        [XmlAttribute] public string SueldoTrabajado { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosTransporte
    {
        /// <summary>
        /// AuxilioTransporte is written only when AuxilioTransporteSpecified is set to true.
        /// </summary>
        [XmlAttribute] public string AuxilioTransporte { get; set; }
        [XmlIgnore] public bool AuxilioTransporteSpecified { get; set; }
        /// <summary>
        /// The property is named ViaticoManutAlojS, but the attribute is written as
        /// ViaticoManuAlojS. The Specified flag below follows the property name, which is how
        /// XmlSerializer pairs them.
        /// </summary>
        [XmlAttribute("ViaticoManuAlojS")] public string ViaticoManutAlojS { get; set; }
        [XmlIgnore] public bool ViaticoManutAlojSSpecified { get; set; }
        [XmlAttribute] public string ViaticoManuAlojNS { get; set; }
        [XmlIgnore] public bool ViaticoManutAlojNSSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public abstract class NominaIndividualDeAjusteTypeReemplazarDevengadosHoraExtra
    {
        /// <summary>
        /// With no DataType, HoraInicio and HoraFin are written as full date-and-time values,
        /// unlike the date-only fields elsewhere. Each is left out while it equals
        /// default(DateTime).
        /// </summary>
        [XmlAttribute] public DateTime HoraInicio { get; set; }
        [XmlIgnore] public bool HoraInicioSpecified { get { return HoraInicio != default(DateTime); } set { } }
        [XmlAttribute] public DateTime HoraFin { get; set; }
        [XmlIgnore] public bool HoraFinSpecified { get { return HoraFin != default(DateTime); } set { } }
        [XmlAttribute] public string Cantidad { get; set; }
        [XmlAttribute] public string Porcentaje { get; set; }
        [XmlAttribute] public string Pago { get; set; }
    }

    /// <summary>
    /// These subclasses are empty; each serves as the item type of one list in Devengados.
    /// </summary>
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualDeAjusteTypeReemplazarDevengadosHED : NominaIndividualDeAjusteTypeReemplazarDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualDeAjusteTypeReemplazarDevengadosHEN : NominaIndividualDeAjusteTypeReemplazarDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualDeAjusteTypeReemplazarDevengadosHRN : NominaIndividualDeAjusteTypeReemplazarDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualDeAjusteTypeReemplazarDevengadosHEDDF : NominaIndividualDeAjusteTypeReemplazarDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualDeAjusteTypeReemplazarDevengadosHRDDF : NominaIndividualDeAjusteTypeReemplazarDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualDeAjusteTypeReemplazarDevengadosHENDF : NominaIndividualDeAjusteTypeReemplazarDevengadosHoraExtra { }
    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualDeAjusteTypeReemplazarDevengadosHRNDF : NominaIndividualDeAjusteTypeReemplazarDevengadosHoraExtra { }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosVacaciones
    {
        /// <summary>
        /// Both kinds of vacation repeat as bare elements inside Vacaciones, with no further
        /// wrapper.
        /// </summary>
        [XmlElement("VacacionesComunes")] public NominaIndividualDeAjusteTypeReemplazarDevengadosVacacionesVacacionesComunes[] VacacionesComunes { get; set; }
        [XmlElement("VacacionesCompensadas")] public NominaIndividualDeAjusteTypeReemplazarDevengadosVacacionesVacacionesCompensadas[] VacacionesCompensadas { get; set; }
    }

    /// <summary>Periodo con fechas opcionales, cantidad de dias y pago (vacaciones, incapacidades, licencias)</summary>
    [XmlType(Namespace = Ns.Doc)]
    public abstract class NominaIndividualDeAjusteTypeReemplazarDevengadosPeriodo
    {
        /// <summary>
        /// FechaInicio and FechaFin are date-only, and each is dropped while unset, so an entry can
        /// carry just Cantidad and Pago.
        /// </summary>
        [XmlAttribute(DataType = "date")] public DateTime FechaInicio { get; set; }
        [XmlIgnore] public bool FechaInicioSpecified { get { return FechaInicio != default(DateTime); } set { } }
        [XmlAttribute(DataType = "date")] public DateTime FechaFin { get; set; }
        [XmlIgnore] public bool FechaFinSpecified { get { return FechaFin != default(DateTime); } set { } }
        [XmlAttribute] public string Cantidad { get; set; }
        [XmlAttribute] public string Pago { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualDeAjusteTypeReemplazarDevengadosVacacionesVacacionesComunes : NominaIndividualDeAjusteTypeReemplazarDevengadosPeriodo { }

    /// <summary>
    /// Compensated vacation has no dates, only the day count and the payment.
    /// </summary>
    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosVacacionesVacacionesCompensadas
    {
        [XmlAttribute] public string Cantidad { get; set; }
        [XmlAttribute] public string Pago { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosPrimas
    {
        [XmlAttribute] public string Cantidad { get; set; }
        [XmlAttribute] public string Pago { get; set; }
        /// <summary>
        /// PagoNS appears only when PagoNSSpecified is true; Cantidad and Pago are written whenever
        /// they are non-null.
        /// </summary>
        [XmlAttribute] public string PagoNS { get; set; }
        [XmlIgnore] public bool PagoNSSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosCesantias
    {
        /// <summary>
        /// All three amounts are written whenever non-null; this type has no Specified flag.
        /// </summary>
        [XmlAttribute] public string Pago { get; set; }
        [XmlAttribute] public string Porcentaje { get; set; }
        [XmlAttribute] public string PagoIntereses { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosIncapacidad : NominaIndividualDeAjusteTypeReemplazarDevengadosPeriodo
    {
        /// <summary>
        /// Inherits the optional dates, Cantidad and Pago from the period base and adds Tipo.
        /// </summary>
        [XmlAttribute] public string Tipo { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosLicencias
    {
        /// <summary>
        /// Each leave kind repeats bare inside Licencias, and a null or empty array writes nothing
        /// of that kind.
        /// </summary>
        [XmlElement("LicenciaMP")] public NominaIndividualDeAjusteTypeReemplazarDevengadosLicenciasLicenciaMP[] LicenciaMP { get; set; }
        [XmlElement("LicenciaR")] public NominaIndividualDeAjusteTypeReemplazarDevengadosLicenciasLicenciaR[] LicenciaR { get; set; }
        [XmlElement("LicenciaNR")] public NominaIndividualDeAjusteTypeReemplazarDevengadosLicenciasLicenciaNR[] LicenciaNR { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualDeAjusteTypeReemplazarDevengadosLicenciasLicenciaMP : NominaIndividualDeAjusteTypeReemplazarDevengadosPeriodo { }

    [XmlType(Namespace = Ns.Doc)] public class NominaIndividualDeAjusteTypeReemplazarDevengadosLicenciasLicenciaR : NominaIndividualDeAjusteTypeReemplazarDevengadosPeriodo { }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosLicenciasLicenciaNR
    {
        /// <summary>
        /// Repeats the optional dates and Cantidad but does not derive from the period base, so it
        /// has no Pago attribute.
        /// </summary>
        [XmlAttribute(DataType = "date")] public DateTime FechaInicio { get; set; }
        [XmlIgnore] public bool FechaInicioSpecified { get { return FechaInicio != default(DateTime); } set { } }
        [XmlAttribute(DataType = "date")] public DateTime FechaFin { get; set; }
        [XmlIgnore] public bool FechaFinSpecified { get { return FechaFin != default(DateTime); } set { } }
        [XmlAttribute] public string Cantidad { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosBonificacion
    {
        /// <summary>
        /// The salary and non-salary parts are independent. Each needs its Specified flag set to
        /// true to be written, so one entry can hold either part or both.
        /// </summary>
        [XmlAttribute] public string BonificacionS { get; set; }
        [XmlIgnore] public bool BonificacionSSpecified { get; set; }
        [XmlAttribute] public string BonificacionNS { get; set; }
        [XmlIgnore] public bool BonificacionNSSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosAuxilio
    {
        [XmlAttribute] public string AuxilioS { get; set; }
        [XmlIgnore] public bool AuxilioSSpecified { get; set; }
        [XmlAttribute] public string AuxilioNS { get; set; }
        [XmlIgnore] public bool AuxilioNSSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosOtroConcepto
    {
        /// <summary>
        /// DescripcionConcepto is written whenever it is non-null; the two amounts depend on their
        /// Specified flags.
        /// </summary>
        [XmlAttribute] public string DescripcionConcepto { get; set; }
        [XmlAttribute] public string ConceptoS { get; set; }
        [XmlIgnore] public bool ConceptoSSpecified { get; set; }
        [XmlAttribute] public string ConceptoNS { get; set; }
        [XmlIgnore] public bool ConceptoNSSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosCompensacion
    {
        /// <summary>
        /// Both compensation amounts are written whenever they are non-null.
        /// </summary>
        [XmlAttribute] public string CompensacionO { get; set; }
        [XmlAttribute] public string CompensacionE { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDevengadosBonoEPCTV
    {
        /// <summary>
        /// Holds four independent amounts, each written only when its Specified flag is true.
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

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDeducciones
    {
        /// <summary>
        /// Salud and FondoPension are single elements with a percentage and an amount; FondoSP
        /// carries four optional attributes.
        /// </summary>
        public NominaIndividualDeAjusteTypeReemplazarDeduccionesSalud Salud { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarDeduccionesFondoPension FondoPension { get; set; }
        public NominaIndividualDeAjusteTypeReemplazarDeduccionesFondoSP FondoSP { get; set; }
        /// <summary>
        /// Sanciones, Libranzas, Anticipos and OtrasDeducciones use plural wrappers with singular
        /// items. The last two hold bare amount strings.
        /// </summary>
        [XmlArray("Sanciones"), XmlArrayItem("Sancion")] public NominaIndividualDeAjusteTypeReemplazarDeduccionesSancion[] Sanciones { get; set; }
        [XmlArray("Libranzas"), XmlArrayItem("Libranza")] public NominaIndividualDeAjusteTypeReemplazarDeduccionesLibranza[] Libranzas { get; set; }
        [XmlArray("Anticipos"), XmlArrayItem("Anticipo")] public string[] Anticipos { get; set; }
        [XmlArray("OtrasDeducciones"), XmlArrayItem("OtraDeduccion")] public string[] OtrasDeducciones { get; set; }
        /// <summary>
        /// Each single-value deduction from here on is written only when its paired Specified flag
        /// is true, whatever the string holds.
        /// </summary>
        public string PensionVoluntaria { get; set; }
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
    public class NominaIndividualDeAjusteTypeReemplazarDeduccionesSalud
    {
        [XmlAttribute] public string Porcentaje { get; set; }
        [XmlAttribute] public string Deduccion { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDeduccionesFondoPension
    {
        [XmlAttribute] public string Porcentaje { get; set; }
        [XmlAttribute] public string Deduccion { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDeduccionesFondoSP
    {
        [XmlAttribute] public string Porcentaje { get; set; }
        [XmlIgnore] public bool PorcentajeSpecified { get; set; }
        /// <summary>
        /// The property Deduccion is written as the DeduccionSP attribute. DeduccionSpecified pairs
        /// with it by property name, so it controls this attribute.
        /// </summary>
        [XmlAttribute("DeduccionSP")] public string Deduccion { get; set; }
        [XmlIgnore] public bool DeduccionSpecified { get; set; }
        [XmlAttribute] public string PorcentajeSub { get; set; }
        [XmlIgnore] public bool PorcentajeSubSpecified { get; set; }
        [XmlAttribute] public string DeduccionSub { get; set; }
        [XmlIgnore] public bool DeduccionSubSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDeduccionesSindicato
    {
        [XmlAttribute] public string Porcentaje { get; set; }
        [XmlAttribute] public string Deduccion { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDeduccionesSancion
    {
        /// <summary>
        /// Both sanction amounts, public and private, are written whenever they are non-null.
        /// </summary>
        [XmlAttribute] public string SancionPublic { get; set; }
        [XmlAttribute] public string SancionPriv { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeReemplazarDeduccionesLibranza
    {
        /// <summary>
        /// Each loan entry carries a description and the amount deducted.
        /// </summary>
        [XmlAttribute] public string Descripcion { get; set; }
        [XmlAttribute] public string Deduccion { get; set; }
    }

    /// <summary>
    /// The deletion branch holds only the predecessor reference, numbering, place, provider, QR,
    /// general data, notes and employer. It has no worker, period, payment, earnings or deductions.
    /// </summary>
    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeEliminar
    {
        public NominaIndividualDeAjusteTypeEliminarEliminandoPredecesor EliminandoPredecesor { get; set; }
        public NominaIndividualDeAjusteTypeEliminarNumeroSecuenciaXML NumeroSecuenciaXML { get; set; }
        public NominaIndividualDeAjusteTypeEliminarLugarGeneracionXML LugarGeneracionXML { get; set; }
        public NominaIndividualDeAjusteTypeEliminarProveedorXML ProveedorXML { get; set; }
        public string CodigoQR { get; set; }
        public NominaIndividualDeAjusteTypeEliminarInformacionGeneral InformacionGeneral { get; set; }
        [XmlElement("Notas")] public string[] Notas { get; set; }
        public NominaIndividualDeAjusteTypeEliminarEmpleador Empleador { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeEliminarEliminandoPredecesor
    {
        [XmlAttribute] public string NumeroPred { get; set; }
        [XmlAttribute] public string CUNEPred { get; set; }
        /// <summary>
        /// Has the same shape as the replacement predecessor, and the date is always written, as
        /// 0001-01-01 when unset.
        /// </summary>
        [XmlAttribute(DataType = "date")] public DateTime FechaGenPred { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeEliminarNumeroSecuenciaXML
    {
        /// <summary>
        /// Unlike the replacement branch, this sequence has no CodigoTrabajador.
        /// </summary>
        [XmlAttribute] public string Prefijo { get; set; }
        [XmlAttribute] public string Consecutivo { get; set; }
        [XmlAttribute] public string Numero { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeEliminarLugarGeneracionXML
    {
        [XmlAttribute] public string Pais { get; set; }
        [XmlAttribute] public string DepartamentoEstado { get; set; }
        [XmlAttribute] public string MunicipioCiudad { get; set; }
        [XmlAttribute] public string Idioma { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeEliminarProveedorXML
    {
        /// <summary>
        /// Carries only NIT, DV and the software identifiers; the replacement provider's name
        /// attributes are absent.
        /// </summary>
        [XmlAttribute] public string NIT { get; set; }
        [XmlAttribute] public string DV { get; set; }
        [XmlAttribute] public string SoftwareID { get; set; }
        [XmlAttribute] public string SoftwareSC { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeEliminarInformacionGeneral
    {
        /// <summary>
        /// Has no PeriodoNomina, TipoMoneda or TRM, so no exchange-rate flag applies on this side.
        /// </summary>
        [XmlAttribute] public string Version { get; set; }
        [XmlAttribute] public string Ambiente { get; set; }
        [XmlAttribute] public string TipoXML { get; set; }
        [XmlAttribute] public string CUNE { get; set; }
        [XmlAttribute] public string EncripCUNE { get; set; }
        [XmlAttribute(DataType = "date")] public DateTime FechaGen { get; set; }
        [XmlAttribute] public string HoraGen { get; set; }
    }

    [XmlType(Namespace = Ns.Doc)]
    public class NominaIndividualDeAjusteTypeEliminarEmpleador
    {
        /// <summary>
        /// Identifies the employer by RazonSocial and NIT only; this branch has no personal name
        /// attributes.
        /// </summary>
        [XmlAttribute] public string RazonSocial { get; set; }
        [XmlAttribute] public string NIT { get; set; }
        [XmlAttribute] public string DV { get; set; }
        [XmlAttribute] public string Pais { get; set; }
        [XmlAttribute] public string DepartamentoEstado { get; set; }
        [XmlAttribute] public string MunicipioCiudad { get; set; }
        [XmlAttribute] public string Direccion { get; set; }
    }
}
