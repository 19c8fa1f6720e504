/*
 * Renders FastReport templates stored as manifest resources of this assembly into PDF.
 * ObterPdfDaCartaDeCorrecao writes the PDF to a caller-given path, replacing any existing file
 * there. GetPdfFile does the same inside the FastReportDpi 96-DPI scope, also sets report
 * parameters, writes to a new temporary file and opens it through the shell, deleting that file if
 * any step fails. Both load the template through GetFile, register each dictionary entry as a data
 * source named by its key, enable those sources, prepare the report and export it without embedded
 * fonts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using FastReport;
using FastReport.Data;
using FastReport.Export.Pdf;
using TaxOne.Tipos;

namespace InvoiceOne.DI.FilesGeneratorService
{
    public class FastReportDotNetServices
    {
        public void ObterPdfDaCartaDeCorrecao(string nomeRelatorio, string nomeArquivo, Dictionary<string, IEnumerable> dadosDoRelatorio)
        {
            // Throws before the target file is touched if the template resource is missing or
            // matched more than once.
            MemoryStream fileAsMemoryStream = GetFile(nomeRelatorio);

            // Deleting first means a later failure leaves no file at nomeArquivo rather than an
            // older PDF.
            if (File.Exists(nomeArquivo))
                File.Delete(nomeArquivo);

            using (Report report = new Report())
            {
                report.Load(fileAsMemoryStream);

                foreach (KeyValuePair<string, IEnumerable> dados in dadosDoRelatorio)
                    report.RegisterData(dados.Value, dados.Key);

                // Enabling runs in a second pass once every source is registered; each dictionary
                // key has to name a data source the template knows.
                foreach (KeyValuePair<string, IEnumerable> dados in dadosDoRelatorio)
                    report.GetDataSource(dados.Key).Enabled = true;

                report.Prepare();

                MemoryStream memoryStream = new MemoryStream();
                // Fonts are not embedded, so the PDF relies on the fonts available where it is
                // viewed.
                PDFExport exportOptions = new PDFExport
                {
                    EmbeddingFonts = false,
                    GradientQuality = PDFExport.GradientQualityEnum.High
                };
                report.Export(exportOptions, memoryStream);

                File.WriteAllBytes(nomeArquivo, memoryStream.ToArray());
            }
        }

        public void GetPdfFile(string fileNameInReport, Dictionary<string, IEnumerable> dadosDoRelatorio, Dictionary<string, object> variaveis = null)
        {
            // The scope forces 96 DPI for load, prepare and export and restores the previous
            // values when disposed, also when an exception leaves the block.
            using (FastReportDpi.EnterScope())
            {
                MemoryStream fileAsMemoryStream = GetFile(fileNameInReport);
                // A GUID name keeps each call's file distinct in the temp folder.
                string temporaryFile = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.pdf");

                try
                {
                    using (Report report = new Report())
                    {
                        report.Load(fileAsMemoryStream);
                        foreach (KeyValuePair<string, IEnumerable> dados in dadosDoRelatorio)
                            report.RegisterData(dados.Value, dados.Key);

                        foreach (KeyValuePair<string, IEnumerable> dados in dadosDoRelatorio)
                            report.GetDataSource(dados.Key).Enabled = true;

                        // Parameters are optional; a null dictionary skips this step.
                        if (variaveis != null)
                        {
                            foreach (KeyValuePair<string, object> variable in variaveis)
                                report.SetParameterValue(variable.Key, variable.Value);
                        }

                        report.Prepare();

                        MemoryStream memoryStream = new MemoryStream();
                        PDFExport exportOptions = new PDFExport
                        {
                            EmbeddingFonts = false,
                            GradientQuality = PDFExport.GradientQualityEnum.High
                        };
                        report.Export(exportOptions, memoryStream);

                        File.WriteAllBytes(temporaryFile, memoryStream.ToArray());
                    }

                    // UseShellExecute opens the PDF with the application the system associates
                    // with it; the temp file stays after success because that application still
                    // reads it.
                    Process.Start(new ProcessStartInfo { FileName = temporaryFile, UseShellExecute = true });
                }
                catch
                {
                    // Removes a partly written file, then rethrows the same exception with its
                    // original stack.
                    if (File.Exists(temporaryFile))
                        File.Delete(temporaryFile);
                    throw;
                }
            }
        }

        private MemoryStream GetFile(string fileNameInReport)
        {
            // Matching is by substring, so the name has to hit exactly one resource: with
            // resources A.frx and AB.frx, the name A matches both and throws, while AB matches
            // one.
            List<string> resultsOfResource = Assembly.GetExecutingAssembly().GetManifestResourceNames().Where(c => c.Contains(fileNameInReport)).ToList();
            if (!resultsOfResource.Any())
                throw new Exception($"Não foi encontrado arquivo com o nome [{fileNameInReport}]");
            if (resultsOfResource.Count > 1)
                throw new Exception($"Foi encontrado {resultsOfResource.Count} arquivos de recurso com o nome [{fileNameInReport}]");

            Stream sourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resultsOfResource[0].ToString(CultureInfo.InvariantCulture));
            // Copies the whole resource into memory before loading; the stream length is converted
            // to int with To<int>.
            return new MemoryStream(new BinaryReader(sourceStream).ReadBytes(sourceStream.Length.To<int>()));
        }
    }
}
