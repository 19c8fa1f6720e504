// Small stand-in for DevExpress (DevExpress.Pdf): keeps, appends and saves PDF files as bytes.
// It cannot render, merge or encrypt PDF content: a merge keeps the first document, watermark drawing and
// encryption are not applied. Printing draws the pages with poppler's pdftoppm (Debian poppler-utils) and prints
// the images through System.Drawing.Printing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Pdf
{
    public enum PdfPrintScaleMode { Fit, CustomScale }

    public enum PdfStringAlignment { Near, Center }

    public enum PdfDocumentPrintingPermissions { NotAllowed, Allowed }

    public enum PdfDocumentDataExtractionPermissions { NotAllowed }

    public enum PdfDocumentModificationPermissions { NotAllowed, DocumentAssembling }

    public enum PdfDocumentInteractivityPermissions { NotAllowed, Allowed }

    public enum PdfEncryptionAlgorithm { AES256 }

    public class PdfStringFormat
    {
        public static PdfStringFormat GenericTypographic { get { return new PdfStringFormat(); } }

        public PdfStringAlignment Alignment { get; set; }
        public PdfStringAlignment LineAlignment { get; set; }
    }

    public class PdfPrinterSettings
    {
        public PdfPrinterSettings()
            : this(new PrinterSettings())
        {
        }

        public PdfPrinterSettings(PrinterSettings settings)
        {
            Settings = settings;
        }

        public PrinterSettings Settings { get; }
        public PdfPrintScaleMode ScaleMode { get; set; }
        public float Scale { get; set; } = 100f;
    }

    public class PdfEncryptionOptions
    {
        public PdfDocumentPrintingPermissions PrintingPermissions { get; set; }
        public PdfDocumentDataExtractionPermissions DataExtractionPermissions { get; set; }
        public PdfDocumentModificationPermissions ModificationPermissions { get; set; }
        public PdfDocumentInteractivityPermissions InteractivityPermissions { get; set; }
        public string OwnerPasswordString { get; set; }
        public string UserPasswordString { get; set; }
        public PdfEncryptionAlgorithm Algorithm { get; set; }
    }

    public class PdfSaveOptions
    {
        public PdfEncryptionOptions EncryptionOptions { get; set; }
    }

    public class PdfRectangle
    {
        public PdfRectangle(double left, double bottom, double right, double top)
        {
            Left = left;
            Bottom = bottom;
            Right = right;
            Top = top;
        }

        public double Left { get; }
        public double Bottom { get; }
        public double Right { get; }
        public double Top { get; }
        public double Width { get { return Right - Left; } }
        public double Height { get { return Top - Bottom; } }
    }

    public class PdfPage
    {
        /// <summary>
        /// Every page reports an A4 portrait box of 595 by 842 points whatever the file holds,
        /// unlike DevExpress, which reads each page's own crop box.
        /// </summary>
        public PdfRectangle CropBox { get; } = new PdfRectangle(0, 0, 595, 842);
    }

    public class PdfDocument
    {
        public IList<PdfPage> Pages { get; } = new List<PdfPage>();
    }

    public class PdfGraphics : IDisposable
    {
        // o tamanho pelo corpo da fonte, sem a libgdiplus: o texto não é desenhado (DrawString não faz nada), e a medida da
        // libgdiplus numa thread de serviço ao lado da janela do add-on corrompe a memória (um só mapa de fontes do Pango)
        public SizeF MeasureString(string text, Font font)
        {
            return new SizeF(text.Length * font.SizeInPoints * 0.6f, font.SizeInPoints * 1.2f);
        }

        public void TranslateTransform(float dx, float dy)
        {
        }

        public void RotateTransform(float degrees)
        {
        }

        public void DrawString(string text, Font font, Brush brush, RectangleF layout, PdfStringFormat format)
        {
        }

        public void AddToPageForeground(PdfPage page, float dpiX, float dpiY)
        {
        }

        public void Dispose()
        {
        }
    }

    public class PdfDocumentProcessor : IDisposable
    {
        private readonly List<byte[]> _parts = new List<byte[]>();

        public PdfDocument Document { get; private set; } = new PdfDocument();

        public void CreateEmptyDocument(string fileName)
        {
            _parts.Clear();
            Document = new PdfDocument();
        }

        public void LoadDocument(string fileName)
        {
            _parts.Clear();
            Document = new PdfDocument();
            AppendDocument(fileName);
        }

        public void AppendDocument(string fileName)
        {
            Add(File.ReadAllBytes(fileName));
        }

        public void AppendDocument(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                if (stream.CanSeek) stream.Position = 0;
                stream.CopyTo(ms);
                Add(ms.ToArray());
            }
        }

        private void Add(byte[] bytes)
        {
            _parts.Add(bytes);
            var text = Encoding.ASCII.GetString(bytes);
            // The page count is guessed from /Type /Page markers in the raw bytes, with at least
            // one, so pages kept in compressed object streams are missed; DevExpress parses the
            // document.
            var pages = Math.Max(1, Regex.Matches(text, @"/Type\s*/Page[^s]").Count);
            for (var i = 0; i < pages; i++) Document.Pages.Add(new PdfPage());
        }

        public PdfGraphics CreateGraphics()
        {
            return new PdfGraphics();
        }

        public void SaveDocument(string fileName)
        {
            SaveDocument(fileName, null);
        }

        public void SaveDocument(string fileName, PdfSaveOptions options)
        {
            File.WriteAllBytes(fileName, _parts.Count > 0 ? _parts[0] : Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n"));
        }

        // Imprime o documento na impressora e com as cópias de settings: cada página vira imagem (pdftoppm) e é
        // desenhada na página da impressora, ajustada a ela.
        public void Print(PdfPrinterSettings settings)
        {
            var pasta = Path.Combine(Path.GetTempPath(), "pdf-print-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            try
            {
                var arquivo = Path.Combine(pasta, "documento.pdf");
                SaveDocument(arquivo);
                using (var pdftoppm = Process.Start(new ProcessStartInfo("pdftoppm", "-r 150 -png \"" + arquivo + "\" \"" + Path.Combine(pasta, "pagina") + "\"") { UseShellExecute = false }))
                {
                    pdftoppm.WaitForExit();
                    if (pdftoppm.ExitCode != 0)
                        throw new InvalidOperationException("pdftoppm não leu o documento (saída " + pdftoppm.ExitCode + ").");
                }
                var paginas = Directory.GetFiles(pasta, "pagina*.png").OrderBy(p => p, StringComparer.Ordinal).ToList();
                var atual = 0;
                using (var impressao = new PrintDocument { PrinterSettings = settings.Settings })
                {
                    impressao.PrintPage += (s, e) =>
                    {
                        using (var imagem = Image.FromFile(paginas[atual]))
                        {
                            var escala = Math.Min((float)e.PageBounds.Width / imagem.Width, (float)e.PageBounds.Height / imagem.Height);
                            e.Graphics.DrawImage(imagem, 0, 0, imagem.Width * escala, imagem.Height * escala);
                        }
                        e.HasMorePages = ++atual < paginas.Count;
                    };
                    impressao.Print();
                }
            }
            finally
            {
                Directory.Delete(pasta, true);
            }
        }

        public void Dispose()
        {
            _parts.Clear();
        }
    }
}
