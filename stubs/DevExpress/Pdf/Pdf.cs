// Small stand-in for DevExpress (DevExpress.Pdf): keeps, appends and saves PDF files as bytes.
// It cannot render, merge, encrypt or print PDF content: a merge keeps the first document, watermark drawing
// and encryption are not applied, and printing only writes a trace line.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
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
        public PdfRectangle CropBox { get; } = new PdfRectangle(0, 0, 595, 842);
    }

    public class PdfDocument
    {
        public IList<PdfPage> Pages { get; } = new List<PdfPage>();
    }

    public class PdfGraphics : IDisposable
    {
        private readonly Bitmap _bitmap = new Bitmap(1, 1);
        private readonly Graphics _graphics;

        public PdfGraphics()
        {
            _graphics = Graphics.FromImage(_bitmap);
        }

        public SizeF MeasureString(string text, Font font)
        {
            return _graphics.MeasureString(text, font);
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
            _graphics.Dispose();
            _bitmap.Dispose();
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

        public void Print(PdfPrinterSettings settings)
        {
            System.Diagnostics.Trace.WriteLine("PdfDocumentProcessor stand-in: print of " + Document.Pages.Count + " page(s) to '" + settings?.Settings?.PrinterName + "' not performed.");
        }

        public void Dispose()
        {
            _parts.Clear();
        }
    }
}
