/*
 * Writes XML text to disk and opens it, or any existing file, with the desktop's default program.
 * Callers pass processes or batch ids, and the class loads the process and company settings and
 * builds file names from the access key, model and provider. Writes go through WriteFile, which
 * picks a numbered name instead of overwriting. ObterNomeDoArquivo also gives ViewDanfe the
 * location of the authorized XML. All members are static and share one SEFAZ service factory and
 * one mapper factory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using TaxOne.Tipos;
using InvoiceOne.UI.Services;

namespace InvoiceOne.UI
{
    public class ViewXml
    {
        private static readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();
        private static readonly InvoiceMapperFactory _invoiceMapperFactory = new InvoiceMapperFactory();
        private const string MODELO_NFCE = "65";

        #region BIBLIOTECA
        /// <summary>
        /// Writes each process's submission XML to folderPath and opens it. Model 65 uses
        /// lotenfce-&lt;batch&gt;.xml and other models use lote-&lt;batch&gt;.xml; an existing name
        /// gets a numbered suffix.
        /// </summary>
        public static void VisualizarXmlDeEnvio(List<Process> processs, string folderPath)
        {
            foreach (var process in processs)
            {
                var setting = _fabricaDeServicos.GetSettingByCompanyId(process.CompanyId);
                var xml = ObterXmlDeEnvio(process, setting, folderPath);

                ViewfileName(WriteFile(Path.Combine(folderPath, (process.ModelId == MODELO_NFCE ? string.Format("lotenfce-{0}.xml", process.BatchId) : string.Format("lote-{0}.xml", process.BatchId))), xml));
            }
        }

        /// <summary>
        /// Only the direct SEFAZ provider passes the mapped XML through the SEFAZ communication
        /// service, together with the folder and a true flag. API, custom API, CloudFiori and any
        /// other provider get the mapped XML unchanged.
        /// </summary>
        private static string ObterXmlDeEnvio(Process process, SettingCompany setting, string folderPath)
        {
            var invoice = _invoiceMapperFactory.CreatInvoiceMapper(process).GetCreatedXml(process, false);
            switch (setting.ProvedorSefazIdEnum)
            {
                case ProvedorSefazEnum.ApiRest:
                case ProvedorSefazEnum.ApiRestPersonalizado:
                case ProvedorSefazEnum.CloudFiori:
                    return invoice;
                case ProvedorSefazEnum.Sefaz:
                    return _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(setting).VisualizarXmlDeEnvio(process, invoice, setting, folderPath, true);
                default:
                    return invoice;
            }
        }

        /// <summary>
        /// Decompresses each stored signed submission XML and writes it to
        /// envAssinado&lt;key&gt;.xml, where key is the access key or the batch id padded with
        /// zeros to 44 characters. File.WriteAllText overwrites an earlier file of that name, and
        /// an empty XML throws and stops the remaining ids.
        /// </summary>
        public static void ViewXmlAssinado(IEnumerable<long> bacthIds, string caminhoXml)
        {
            foreach (var batchId in bacthIds)
            {
                var process = DBInvOne.GetByKey<Process>(batchId, "Processo");

                var key = !string.IsNullOrEmpty(process.KeyNfe) ? process.KeyNfe : string.Format("{0}", process.BatchId).PadLeft(44, '0');

                // O arquivo de envio assinado será salvo na pasta viewXml, como ele não possui autorização ainda, criamos o arquivo na hora.
                var fileName = Path.Combine(caminhoXml, $"envAssinado{key}.xml");

                var xmlEnvAssinado = process.XmlEnvAssinado.UnZipStr();

                if (string.IsNullOrEmpty(xmlEnvAssinado))
                    throw new Exception($"XML assinado não encontrado para o documento {process.BatchId}.");

                File.WriteAllText(fileName, xmlEnvAssinado);
                ViewfileName(fileName);
            }
        }

        /// <summary>
        /// Opens the authorized XML stored with each process. The folder is PathToViewXml or the
        /// temp folder, and an empty stored XML throws.
        /// </summary>
        public static void ViewXmlSefaz(IEnumerable<long> bacthIds)
        {
            var service = new SettingService();

            foreach (var batchId in bacthIds)
            {
                var process = DBInvOne.GetByKey<Process>(batchId, "Processo");
                var setting = service.GetSettingByCompanyId(process.CompanyId);
                var xmlSefaz = NotaFiscalXmlAutorizadoLeitor.ObterXmlSefazDoProcesso(process);

                if (string.IsNullOrEmpty(xmlSefaz))
                    throw new Exception($"XML não encontrado na coluna XmlSefaz do processo {process.BatchId}.");

                ViewfileName(Path.Combine(ObterPastaParaVisualizarXml(setting), ObterNomeArquivoXmlSefaz(process, setting)), xmlSefaz);
            }
        }

        private static string ObterPastaParaVisualizarXml(SettingCompany setting)
        {
            if (!string.IsNullOrWhiteSpace(setting.PathToViewXml))
                return setting.PathToViewXml;

            return Path.GetTempPath();
        }

        /// <summary>
        /// With the API enabled, the name is procNFe&lt;key&gt;.xml even for NFC-e; otherwise model
        /// 65 uses procNFCE. ObterNomeDoArquivo follows the same rule.
        /// </summary>
        private static string ObterNomeArquivoXmlSefaz(Process process, SettingCompany setting)
        {
            if (setting.ApiEnabled)
                return "procNFe" + process.KeyNfe + ".xml";

            return process.ModelId == MODELO_NFCE ? "procNFCE" + process.KeyNfe + ".xml" : "procNFe" + process.KeyNfe + ".xml";
        }

        /// <summary>
        /// Path of the authorized XML in PathToSefazXml, named by the same rule; ViewDanfe reads
        /// from and writes to this path.
        /// </summary>
        public static string ObterNomeDoArquivo(Process process, SettingCompany setting)
        {
            return setting.ApiEnabled ? Path.Combine(setting.PathToSefazXml, "procNFe" + process.KeyNfe + ".xml") : 
                process.ModelId == MODELO_NFCE ? Path.Combine(setting.PathToSefazXml, "procNFCE" + process.KeyNfe + ".xml") :
                                                 Path.Combine(setting.PathToSefazXml, "procNFe" + process.KeyNfe + ".xml");
        }


        /// <summary>
        /// Throws if the file is missing; otherwise starts it through the shell so that the program
        /// associated with its extension opens it.
        /// </summary>
        public static void ViewfileName(string fileName)
        {
            if (!File.Exists(fileName))
                throw new Exception(string.Format("O arquivo xml [{0}] que está tentando abrir não existe.", fileName));

            // o Mono no Linux não entrega o arquivo ao programa que abre arquivos da área de trabalho: chama o xdg-open com ele
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Process.Start("xdg-open", "\"" + fileName + "\"");
            else
                System.Diagnostics.Process.Start(fileName);
        }

        /// <summary>
        /// Names the file &lt;Env|Ret&gt;&lt;NFe|NFCe&gt;&lt;event part&gt;&lt;key&gt;.xml, where
        /// key is the access key or the unpadded batch id. For example, an Inutilizacao return for
        /// batch 42 with no key becomes RetNFe42.xml.
        /// </summary>
        public static void ViewfileName(long batchId, string caminho, string xml, bool envio, EventTypeEnum evento)
        {
            var process = DBInvOne.GetByKey<Process>(batchId);
            var key = !string.IsNullOrEmpty(process.KeyNfe) ? process.KeyNfe : string.Format("{0}", process.BatchId);
            var tipo = envio ? "Env" : "Ret";
            var potitok = ObterNomePorEvento(evento);

            ViewfileName(WriteFile(process.ModelId == MODELO_NFCE ?
                                    Path.Combine(caminho, tipo + "NFCe" + potitok + key + ".xml") :
                                    Path.Combine(caminho, tipo + "NFe" + potitok + key + ".xml"), xml));
        }

        /// <summary>
        /// Inutilizacao adds no segment; any other event adds its integer value between hyphens, as
        /// in -&lt;n&gt;-.
        /// </summary>
        private static string ObterNomePorEvento(EventTypeEnum evento)
        {
            if (evento == EventTypeEnum.Inutilizacao)
                return string.Empty;

            return string.Format("-{0}-", evento.To<int>());
        }

        public static void ViewfileName(string fileName, string xml)
        {
            ViewfileName(WriteFile(fileName, xml));
        }

        /// <summary>
        /// Writes to a free name chosen by ObterNovoNome and returns that name, which may differ
        /// from pFileName.
        /// </summary>
        public static string WriteFile(string pFileName, string pTextFile)
        {
            var name = ObterNovoNome(pFileName);
            File.WriteAllText(name, pTextFile);
            return name;
        }

        //Cria um arquivo numerado em vez de sobrescrever
        private static string ObterNovoNome(string pFileName)
        {
            var file = new FileInfo(pFileName);
            if (!file.Exists)//Caso o arquivo Nao exista retornamos o mesmo caminho pois nao precisa carregarmos outro nome 
                return pFileName;

            var newfileName = string.Empty;
            // For example, if report.xml and report_1.xml both exist, the result is report_2.xml.
            // If report_1 through report_199 all exist, the loop ends on report_199 and that file
            // is overwritten.
            for (var i = 1; i < 200; i++)//Usamos 200 Arquivos pois definimos que eh um numero improvavel de se visualizar no mesmo dia
            {
                // Replace removes every occurrence of the extension text from the name, not just
                // the final one.
                newfileName = string.Format("{0}_{1}{2}", file.Name.Replace(file.Extension, ""), i, file.Extension);
                newfileName = Path.Combine(file.DirectoryName, newfileName);
                if (!File.Exists(newfileName))
                    break;
            }

            return newfileName;
        }
        #endregion
    }
}
