/*
 * Shared FastReport plumbing for every fiscal print. Preparar loads a layout, registers name/data
 * pairs and prepares the pages, and ExportarPdf turns a prepared report into a rewound PDF stream.
 * Gravar writes whatever PDF a callback produces to disk, optionally with the screen DPI forced to
 * 96 while the callback runs.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using FastReport;
using FastReport.Export.Pdf;

namespace TaxOne.Nfe.Sefaz.Danfe
{
    // Os passos que toda impressão de documento fiscal compartilha: carregar o leiaute (.frx), registrar as fontes de dados,
    // preparar, exportar para PDF e gravar o arquivo.
    internal static class RelatorioDoFastReport
    {
        public static Report Preparar(MemoryStream layout, params object[] nomesEDados)
        {
            var report = new Report();
            // Rewinding lets the same layout stream be loaded again for later reports.
            layout.Position = 0;
            report.Load(layout);
            // Arguments alternate name and data, and a trailing name without data is ignored. For
            // example, five arguments register two sources.
            for (var i = 0; i + 1 < nomesEDados.Length; i += 2)
            {
                var nome = (string)nomesEDados[i];
                // Null data is registered as an empty array, so the source the layout expects
                // still exists and can be enabled.
                report.RegisterData((IEnumerable)nomesEDados[i + 1] ?? new object[0], nome);
                report.GetDataSource(nome).Enabled = true;
            }

            report.Prepare();
            return report;
        }

        public static MemoryStream ExportarPdf(Report report)
        {
            var pdf = new MemoryStream();
            report.Export(new PDFExport { EmbeddingFonts = false, GradientQuality = PDFExport.GradientQualityEnum.High }, pdf);
            pdf.Position = 0;
            return pdf;
        }


        // ajustarDpiNoPdf: gera a 96 DPI lógicos, para que uma tela HiDPI não mude a escala do conteúdo da página.
        public static string Gravar(string caminho, bool ajustarDpiNoPdf, Func<MemoryStream> gerarPdf)
        {
            var pasta = Path.GetDirectoryName(caminho);
            if (!string.IsNullOrEmpty(pasta))
                Directory.CreateDirectory(pasta);
            // A null resource is allowed in using, so without the flag the DPI is not touched.
            // With the flag, the old value is restored even if generation throws.
            using (ajustarDpiNoPdf ? new Dpi96() : null)
            {
                File.WriteAllBytes(caminho, gerarPdf().ToArray());
            }

            return caminho;
        }

        private sealed class Dpi96 : IDisposable
        {
            private static readonly Type DrawUtils = typeof(Report).Assembly.GetType("FastReport.Utils.DrawUtils");
            /// <summary>
            /// If the assembly lacks this type or field, the override does nothing. The field is
            /// static, so the change applies to the whole process until Dispose.
            /// </summary>
            private readonly FieldInfo _dpi = DrawUtils?.GetField("FScreenDpi", BindingFlags.Static | BindingFlags.NonPublic);
            private readonly object _anterior;

            public Dpi96()
            {
                if (_dpi == null)
                    return;
                _anterior = _dpi.GetValue(null);
                _dpi.SetValue(null, 96);
            }

            public void Dispose()
            {
                if (_dpi != null)
                    _dpi.SetValue(null, _anterior);
            }
        }
    }
}
