// Plain stand-in for the FastReport .NET renderer: the PDF export writes one A4 page with the prepared lines
// (Helvetica, WinAnsi text); the options are kept but change nothing in that page.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FastReport.Export.Pdf
{
    /// <summary>
    /// Write builds the PDF as Latin-1 text of five objects (catalog, page tree, page, content
    /// stream, font), recording each one's byte offset for the xref table. Unlike FastReport,
    /// nothing is paginated: lines step 14 points down from y 800 on one page, and characters
    /// outside 32–255 become '?'.
    /// </summary>
    public class PDFExport
    {
        public enum GradientQualityEnum
        {
            Low,
            Medium,
            High,
            Highest
        }

        public bool EmbeddingFonts { get; set; } = true;

        public GradientQualityEnum GradientQuality { get; set; } = GradientQualityEnum.Medium;

        public bool JpegCompression { get; set; }

        public int JpegQuality { get; set; } = 90;

        internal void Write(List<string> lines, Stream stream)
        {
            var content = new StringBuilder("BT /F1 11 Tf 50 800 Td 14 TL\n");
            foreach (var line in lines)
            {
                content.Append('(').Append(Escape(line)).Append(") Tj T*\n");
            }

            content.Append("ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                "<< /Length " + Latin1.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            foreach (var body in objects)
            {
                offsets.Add(Latin1.GetByteCount(pdf.ToString()));
                pdf.Append(offsets.Count).Append(" 0 obj\n").Append(body).Append("\nendobj\n");
            }

            var xref = Latin1.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }

            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            var bytes = Latin1.GetBytes(pdf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        private static string Escape(string text)
        {
            var escaped = new StringBuilder();
            foreach (var c in text ?? string.Empty)
            {
                if (c == '(' || c == ')' || c == '\\')
                {
                    escaped.Append('\\').Append(c);
                }
                else
                {
                    escaped.Append(c < 32 || c > 255 ? '?' : c);
                }
            }

            return escaped.ToString();
        }
    }
}
