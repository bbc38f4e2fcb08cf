// Stand-in for the QR library QrCode.Net (namespaces Gma.QrCodeNet.Encoding and
// Gma.QrCodeNet.Encoding.Windows.Render, not served by any package registry): only the names the
// invoice, note and payroll builders use. Encoding is handed to the QRCoder package; the modules are
// drawn with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel { L, M, Q, H }

    /// <summary>Square module matrix of the bare code (no quiet zone); true is a dark module.</summary>
    public class BitMatrix
    {
        readonly bool[,] modulos;
        internal BitMatrix(bool[,] modulos) { this.modulos = modulos; }
        public int Width => modulos.GetLength(0);
        public bool this[int x, int y] => modulos[x, y];
    }

    public class QrCode
    {
        public BitMatrix Matrix { get; internal set; }
    }

    public class QrEncoder
    {
        readonly ErrorCorrectionLevel nivel;
        public QrEncoder(ErrorCorrectionLevel nivel) { this.nivel = nivel; }

        /// <summary>False, with an empty QrCode (Matrix null), when the text is null or does not fit.</summary>
        public bool TryEncode(string contenido, out QrCode qrCode)
        {
            qrCode = new QrCode();
            if (contenido == null) return false;
            var ecc = (QRCoder.QRCodeGenerator.ECCLevel)Enum.Parse(typeof(QRCoder.QRCodeGenerator.ECCLevel), nivel.ToString());
            try
            {
                using (var datos = QRCoder.QRCodeGenerator.GenerateQrCode(contenido, ecc))
                {
                    // QRCoder's matrix carries a 4-module quiet zone on each side: strip it.
                    var filas = datos.ModuleMatrix;
                    int n = filas.Count - 8;
                    var m = new bool[n, n];
                    for (int y = 0; y < n; y++)
                        for (int x = 0; x < n; x++) m[x, y] = filas[y + 4][x + 4];
                    qrCode.Matrix = new BitMatrix(m);
                    return true;
                }
            }
            catch (QRCoder.Exceptions.DataTooLongException) { return false; }
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules { Zero = 0, Two = 2, Four = 4 }

    public enum ImageFormatEnum { BMP, GIF, JPEG, PNG, TIFF }

    public interface ISizeCalculation
    {
        /// <summary>Side of the image in pixels for a code of <paramref name="anchoMatriz"/> modules.</summary>
        int ImageSize(int anchoMatriz, out int modulo);
    }

    /// <summary>Image of codeSize pixels; modules as large as fit with the quiet zone, code centred.</summary>
    public class FixedCodeSize : ISizeCalculation
    {
        readonly int lado;
        public FixedCodeSize(int codeSize, QuietZoneModules quietZone) { lado = codeSize; QuietZoneModules = quietZone; }
        public QuietZoneModules QuietZoneModules { get; set; }
        public int ImageSize(int anchoMatriz, out int modulo)
        {
            modulo = Math.Max(1, lado / (anchoMatriz + 2 * (int)QuietZoneModules));
            return Math.Max(lado, modulo * (anchoMatriz + 2 * (int)QuietZoneModules));
        }
    }

    /// <summary>Modules of moduleSize pixels plus the quiet zone.</summary>
    public class FixedModuleSize : ISizeCalculation
    {
        readonly int modulo;
        readonly QuietZoneModules margen;
        public FixedModuleSize(int moduleSize, QuietZoneModules quietZone) { modulo = moduleSize; margen = quietZone; }
        public int ImageSize(int anchoMatriz, out int modulo)
        {
            modulo = this.modulo;
            return modulo * (anchoMatriz + 2 * (int)margen);
        }
    }

    public class GraphicsRenderer
    {
        readonly ISizeCalculation medida;
        readonly Brush oscuro, claro;
        public GraphicsRenderer(ISizeCalculation medida, Brush oscuro, Brush claro) { this.medida = medida; this.oscuro = oscuro; this.claro = claro; }

        public void WriteToStream(BitMatrix matrix, ImageFormat formato, Stream stream)
        {
            if (matrix == null) throw new ArgumentNullException(nameof(matrix));
            int n = matrix.Width, lado = medida.ImageSize(n, out int m), inicio = (lado - m * n) / 2;
            using (var imagen = new Bitmap(lado, lado, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(imagen))
                {
                    g.FillRectangle(claro, 0, 0, lado, lado);
                    for (int y = 0; y < n; y++)
                        for (int x = 0; x < n; x++)
                            if (matrix[x, y]) g.FillRectangle(oscuro, inicio + x * m, inicio + y * m, m, m);
                }
                imagen.Save(stream, formato);
            }
        }
    }

    /// <summary>Black on white, through GraphicsRenderer (the original drew with WPF).</summary>
    public class DrawingBrushRenderer
    {
        static readonly ImageFormat[] Formatos = { ImageFormat.Bmp, ImageFormat.Gif, ImageFormat.Jpeg, ImageFormat.Png, ImageFormat.Tiff };
        readonly GraphicsRenderer dibujo;
        public DrawingBrushRenderer(ISizeCalculation medida) { dibujo = new GraphicsRenderer(medida, Brushes.Black, Brushes.White); }
        public void WriteToStream(BitMatrix matrix, ImageFormatEnum formato, Stream stream) => dibujo.WriteToStream(matrix, Formatos[(int)formato], stream);
    }
}
