using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using CymeZa.Clases.Ubl_XML;
using CymeZa.Dian_UBL.NominaIndividual;
using CymeZa.Funciones;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Xunit;
using HedAjuste = CymeZa.Dian_UBL.AjustesdeNomina.NominaIndividualDeAjusteTypeReemplazarDevengadosHED;

namespace EInvoice.Tests
{
    [Collection(nameof(CarpetaDeTrabajo))]
    public class NominaTests
    {
        private const string Deveng = "1693250.00", Deducc = "120000.00", Comprob = "1573250.00";

        private static Empleado Trabajador() => new Empleado
        {
            CodEmpleado = "E1", TipoTrabajador = "01", SubTipTrabajador = "00", TipoDocumento = "C", NumeroDocumento = "1020304050",
            Apellidos = "Rojas Diaz", Nombres = "Luis Carlos", LugarTrabajoPais = "CO", LugarTrabajoDeptoEstado = "11",
            LugarTrabajoMuniCiudad = "11001", LugarTrabajoDir = "Calle 1", TipoContrato = "2", Sueldo = "1500000.00"
        };

        /// <summary>
        /// Un empleado con basico, auxilio de transporte, salud y pension; listas vacias en lo demas
        /// </summary>
        private static T Preparar<T>(T doc, string numero)
        {
            foreach (var p in typeof(T).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>)))
                p.SetValue(doc, Activator.CreateInstance(p.PropertyType));
            dynamic d = doc;
            d.Empleador = Comun.Facturador();
            d.Trabajador = Trabajador();
            d.Numero = numero; d.Consecutivo = "1"; d.IdSoftware = "sw-1"; d.PIN = "12345"; d.Ambiente = 2; d.Simulacion = true;
            d.FechaIngreso = new DateTime(2020, 5, 4); d.FechaPagoIni = new DateTime(2026, 1, 1); d.FechaPagoFin = new DateTime(2026, 1, 31);
            d.FechaCargue = new DateTime(2026, 2, 2, 8, 15, 0); d.TiempoLaboradoEmpleado = "2070";
            d.DevengTotal = Deveng; d.DeduccTotal = Deducc; d.ComprobTotal = Comprob;
            d.Forma = 1; d.Metodo = "10"; d.DiasTrabajados = 30; d.SueldoTrabajado = "1500000.00"; d.AuxTransporte = "162000.00";
            d.PorcentajeSalud = "4.00"; d.DeduccionSalud = "60000.00"; d.PorcentajeFPen = "4.00"; d.DeduccionFPen = "60000.00";
            d.CertificadoClave = Comun.Clave;
            return doc;
        }

        private static Nomina NuevaNomina() => Preparar(new Nomina(Comun.Resolucion()), "NOM1");

        private static AjusteNomina NuevoAjuste()
        {
            var a = Preparar(new AjusteNomina(Comun.Resolucion()), "NAJ1");
            a.ConsNominaEnviada = "NOM1";
            a.CUNENomEnviada = "cune-anterior";
            a.FechaGenNomEnviada = new DateTime(2026, 2, 2);
            return a;
        }

        private static XmlNamespaceManager Ns(XmlDocument doc)
        {
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("n", doc.DocumentElement.NamespaceURI);
            return ns;
        }

        private static XmlDocument Doc(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        private static string Attr(XmlDocument doc, string xpath) => doc.SelectSingleNode(xpath, Ns(doc))?.Value;

        private static string Cune(string numero, string tipo) =>
            Cifrado.toSHA384(numero + "2026-02-02" + "08:15:00" + Deveng + Deducc + Comprob + "900373115" + "1020304050" + tipo + "12345" + "2").ToLower();

        /// <summary>
        /// Las notas repiten las entradas del CUNE sin el PIN del software
        /// </summary>
        private static string Notas(string numero, string tipo) =>
            numero + "-2026-02-02-08:15:00-" + Deveng + "-" + Deducc + "-" + Comprob + "-900373115-1020304050-" + tipo + "-2";

        /// <summary>
        /// La imagen QR que debe salir del texto documentado (JPEG, modulos de 5 px, margen de 2)
        /// </summary>
        private static string Qr(string numero, string tipo)
        {
            new QrEncoder(ErrorCorrectionLevel.L).TryEncode("NumNE: " + numero + "FecNE:2026-02-02HorNE:08:15:00ValDev:" + Deveng + "ValDed:" + Deducc + "ValToINE:" + Comprob +
                "NitNE:900373115DocEmp:1020304050TipoXML:" + tipo + "TipAmb:2", out var qr);
            var ms = new MemoryStream();
            new DrawingBrushRenderer(new FixedModuleSize(5, QuietZoneModules.Two)).WriteToStream(qr.Matrix, ImageFormatEnum.JPEG, ms);
            return Convert.ToBase64String(ms.ToArray());
        }

        [Fact]
        public void Nomina_GenerarZip_FirmadaConCune102()
        {
            var nom = NuevaNomina();
            nom.ListHED.Add(new NominaIndividualTypeDevengadosHED { Cantidad = "1", Porcentaje = "25.00", Pago = "15625.00" });
            nom.ListHED.Add(new NominaIndividualTypeDevengadosHED { Cantidad = "1", Porcentaje = "25.00", Pago = "15625.00" });

            var doc = Comun.XmlFirmadoDelZip(nom.GenerarZip(Comun.Carpeta(), Comun.Certificado + ".p12"), "nom");

            Assert.Equal(Cune("NOM1", "102"), Attr(doc, "/n:NominaIndividual/n:InformacionGeneral/@CUNE"));
            Assert.Equal(Cune("NOM1", "102"), nom.CUNE);
            Assert.Equal(2, doc.SelectNodes("//n:Devengados/n:HEDs/n:HED[@Pago='15625.00']", Ns(doc)).Count);
            Assert.Equal("162000.00", Attr(doc, "//n:Devengados/n:Transporte/@AuxilioTransporte"));
            Assert.Equal("60000.00", Attr(doc, "//n:Deducciones/n:Salud/@Deduccion"));
            Assert.Equal("60000.00", Attr(doc, "//n:Deducciones/n:FondoPension/@Deduccion"));
            Assert.Equal(Qr("NOM1", "102"), nom.getQRImg());
            Assert.Equal(Notas("NOM1", "102"), doc.SelectSingleNode("//n:Notas", Ns(doc)).InnerText);
        }

        [Fact]
        public void AjusteNomina_GenerarZip_FirmadaConCune103_ReemplazaLaAnterior()
        {
            var aj = NuevoAjuste();
            aj.ListHED.Add(new HedAjuste { Cantidad = "1", Porcentaje = "25.00", Pago = "15625.00" });
            aj.ListHED.Add(new HedAjuste { Cantidad = "1", Porcentaje = "25.00", Pago = "15625.00" });
            aj.AgregarAnexoXML("anexo.xml");

            var doc = Comun.XmlFirmadoDelZip(aj.GenerarZip(Comun.Carpeta(), Comun.Certificado + ".p12"), "naj");

            Assert.Equal("1", doc.SelectSingleNode("/n:NominaIndividualDeAjuste/n:TipoNota", Ns(doc)).InnerText);
            const string r = "/n:NominaIndividualDeAjuste/n:Reemplazar/";
            Assert.Equal(new[] { "NOM1", "cune-anterior", "2026-02-02" },
                new[] { "NumeroPred", "CUNEPred", "FechaGenPred" }.Select(a => Attr(doc, r + "n:ReemplazandoPredecesor/@" + a)));
            Assert.Equal(Cune("NAJ1", "103"), Attr(doc, r + "n:InformacionGeneral/@CUNE"));
            Assert.Equal("103", Attr(doc, r + "n:InformacionGeneral/@TipoXML"));
            Assert.Equal(Cune("NAJ1", "103"), aj.CUNE);
            Assert.Equal(2, doc.SelectNodes(r + "n:Devengados/n:HEDs/n:HED", Ns(doc)).Count);
            Assert.Equal(Qr("NAJ1", "103"), aj.getQRImg());
            Assert.Equal(Notas("NAJ1", "103"), doc.SelectSingleNode("//n:Notas", Ns(doc)).InnerText);
        }

        [Fact]
        public void Nomina_SinCarpetaNiCertificado_FirmaConElCertificadoDeLaCarpetaPrincipal()
        {
            Assert.True(Comun.FirmaValida(File.ReadAllBytes(Comun.DesdeOtraCarpeta(() => NuevaNomina().GenerarXML()))));
        }

        [Fact]
        public void Nomina_FirmaFallida_LlegaAlLlamador()
        {
            var nom = NuevaNomina();
            nom.CertificadoClave = "otra";
            Assert.ThrowsAny<Exception>(() => nom.GenerarZip(Comun.Carpeta(), Comun.Certificado + ".p12"));
        }

        [Fact]
        public void FechaRetiro_PresenteYAusente()
        {
            var nom = NuevaNomina();
            var aj = NuevoAjuste();
            Assert.Null(Attr(Doc(nom.GenerarNomEmpleado()), "//n:Periodo/@FechaRetiro"));
            Assert.Null(Attr(Doc(aj.GenerarAjusteNomEmpleado()), "//n:Periodo/@FechaRetiro"));
            nom.FechaRetiro = aj.FechaRetiro = new DateTime(2026, 1, 20, 17, 0, 0);
            Assert.Equal("2026-01-20", Attr(Doc(nom.GenerarNomEmpleado()), "//n:Periodo/@FechaRetiro"));
            Assert.Equal("2026-01-20", Attr(Doc(aj.GenerarAjusteNomEmpleado()), "//n:Periodo/@FechaRetiro"));
        }

        [Fact]
        public void FinDelPeriodo_NominaTopeDia30_AjusteUsaFechaPagoFin()
        {
            var nom = NuevaNomina();
            var doc = Doc(nom.GenerarNomEmpleado());
            Assert.Equal("2026-01-30", Attr(doc, "//n:Periodo/@FechaLiquidacionFin"));
            Assert.Equal("2026-01-31", doc.SelectSingleNode("//n:FechasPagos/n:FechaPago", Ns(doc)).InnerText);
            nom.FechaPagoIni = new DateTime(2024, 2, 1);
            Assert.Equal("2024-02-29", Attr(Doc(nom.GenerarNomEmpleado()), "//n:Periodo/@FechaLiquidacionFin"));

            var aj = NuevoAjuste();
            aj.FechaPagoFin = new DateTime(2026, 1, 15);
            Assert.Equal("2026-01-15", Attr(Doc(aj.GenerarAjusteNomEmpleado()), "//n:Periodo/@FechaLiquidacionFin"));
        }

        [Fact]
        public void Nombres_ApellidosPartidosEnPrimeroYSegundo()
        {
            foreach (var generar in new Func<Empleado, Tercero, string>[]
            {
                (t, e) => { var n = NuevaNomina(); n.Trabajador = t; n.Empleador = e; return n.GenerarNomEmpleado(); },
                (t, e) => { var a = NuevoAjuste(); a.Trabajador = t; a.Empleador = e; return a.GenerarAjusteNomEmpleado(); }
            })
            {
                var trabajador = Trabajador();
                trabajador.Nombres = "Luis Carlos Andres";
                var doc = Doc(generar(trabajador, Comun.Facturador()));
                Assert.Equal(new[] { "Rojas", "Diaz", "Luis", "Carlos Andres" },
                    new[] { "PrimerApellido", "SegundoApellido", "PrimerNombre", "OtrosNombres" }.Select(a => Attr(doc, "//n:Trabajador/@" + a)));
                Assert.Equal(new[] { "Perez", "Gomez" }, new[] { "PrimerApellido", "SegundoApellido" }.Select(a => Attr(doc, "//n:Empleador/@" + a)));

                trabajador.Apellidos = "Rojas";
                trabajador.Nombres = "Luis";
                var empleador = Comun.Facturador();
                empleador.Apellidos = "Perez";
                doc = Doc(generar(trabajador, empleador));
                Assert.Equal(new[] { "Rojas", "", "Luis", null },
                    new[] { "PrimerApellido", "SegundoApellido", "PrimerNombre", "OtrosNombres" }.Select(a => Attr(doc, "//n:Trabajador/@" + a)));
                Assert.Equal(new[] { "Perez", null }, new[] { "PrimerApellido", "SegundoApellido" }.Select(a => Attr(doc, "//n:Empleador/@" + a)));
            }
        }
    }
}
