/*
 * Turns fiscal document XML into DANFE-style PDF files or FastReport report objects, using .frx
 * layouts read from a Danfe folder beside the executing assembly. Each path follows the same
 * steps: convert the XML into a print model, load a layout stream, wrap the model in a
 * print-parameter object, and hand both to a printer that renders the PDF. Issued documents arrive
 * as a Process with its SettingCompany, and received ones as a DocReceived whose ReceiptSetting is
 * looked up by company. DevExpress PdfDocumentProcessor merges several PDFs into one and stamps a
 * cancellation watermark. The single XmlDocument field is mutable state that two public methods
 * reload on every call.
 */
using DevExpress.Pdf;
using FastReport.Export.Pdf;
using TaxOne.DI.Archives;
using TaxOne.DI.Entidades;
using InvoiceOne.DI.Arquivos;
using InvoiceOne.DI.FilesGeneratorService;
using InvoiceOne.DI.Helpers;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.Xmls.NFSe.Nacional;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Ninject;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using TaxOne.Cte.Sefaz;
using TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Sefaz;
using TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Sefaz.Impressao;
using TaxOne.Dominio.CTe.Sefaz.Impressao;
using TaxOne.Dominio.Nfe.Impressoes;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Dominio.Nfse.Impressao;
using TaxOne.Nfe.Sefaz;
using TaxOne.Nfe.Sefaz.Conversores;
using TaxOne.Nfe.Sefaz.Danfe;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaxOne.DI;
using TaxOne.DI.Helpers;
using CartaDeCorrecao = TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.CartaDeCorrecao;
using TaxOne.Dominio.Nfse.Impressao.Nacional;
using TaxOne.Sefaz;
using TaxOne.Tipos;
using TaxOne.Dominio.Nfcom;
using TaxOne.Dominio.Nfcom.Impressoes;

namespace InvoiceOne.DI.Impressao
{
    public class ServicoDeImpressaoPdf
    {
        /// <summary>
        /// Shared parse buffer: each LoadXml replaces its whole content, and only
        /// ObterArquivoPdfProcess and ObterArquivoEmLote read it, right after loading.
        /// </summary>
        private readonly XmlDocument _xmlDoc = new XmlDocument();
        /// <summary>
        /// Load must run first, because the two kernels are null until it assigns them; the four
        /// Get calls then resolve the readonly converters and printers from those bindings.
        /// </summary>
        public ServicoDeImpressaoPdf()
        {
            Load();
            _conversorDeXmlDaNfe = _kernelNfe.Get<IConversoresDeXml>();
            _conversorDeXmlDaCte = _kernelCte.Get<IConversorDeXmlDoCte>();
            _impressaoDanf = _kernelNfe.Get<IImpressaoDeDanfeDaNfe>();
            _impressaoDacte = _kernelCte.Get<IImpressaoDeDacteDaCte>();
        }

        /// <summary>
        /// Not readonly because they are assigned inside Load rather than directly in the
        /// constructor, which C# does not allow for readonly fields.
        /// </summary>
        private IKernel _kernelNfe, _kernelCte;
        private readonly IConversoresDeXml _conversorDeXmlDaNfe;
        private readonly IConversorDeXmlDoCte _conversorDeXmlDaCte;
        private readonly IImpressaoDeDanfeDaNfe _impressaoDanf;
        private readonly IImpressaoDeDacteDaCte _impressaoDacte;
        /// <summary>
        /// The NFC-e table is queried by UF code alone, while the NF-e table below also takes the
        /// environment; ObterUrlDeConsulta picks between them by model.
        /// </summary>
        private readonly TodasUrlsConsultaPorUfNFCe urlsConsulta = new TodasUrlsConsultaPorUfNFCe();
        private readonly TodasUrlsConsultaPorUfNfe urlsConsultaNfe = new TodasUrlsConsultaPorUfNfe();

        /// <summary>
        /// Model codes are compared as strings against Process.ModelId and DocReceived.Modelo, so a
        /// value with padding or a different format falls through to the non-matching branches.
        /// </summary>
        private const string MODELO_NFE = "55";
        private const string MODELO_CTE = "57";
        private const string MODELO_CTE_OS = "67";
        private const string MODELO_NFSE = "99";
        private const string MODELO_NFCOM = "62";
        private const string MODELO_NFCE = "65";
        private readonly ServicoDeDanfeCustomizado _servicoDeDanfeCustomizado = new ServicoDeDanfeCustomizado();
        private readonly InvoiceMapper400 _invoiceMapper = new InvoiceMapper400();
        /// <summary>
        /// Size threshold in whole kilobytes for ArquivoDeDanfeExiste. Because of the integer
        /// division there, a file counts as valid only from 7 KB, that is from 7168 bytes.
        /// </summary>
        private const int PDF_CORROMPIDO = 6;
        /// <summary>
        /// When SettingCompany.VersaoDanfeSimplificada equals this value, the simplified methods
        /// use the tipo2 layout with logo, consultation URL and QR code; any other value selects
        /// the plain simplified layout.
        /// </summary>
        private const int VERSAO_DANFE_SIMPLIFICADA_TIPO_2 = 1;

        /// <summary>
        /// Sets the pt-BR culture on the current thread and builds one kernel per document family
        /// from its converter module. The NF-e kernel also gets the Sefaz communication, signing
        /// and validation bindings, and the CT-e kernel gets its printer and the PL_NFeDistDFe_9_99
        /// print converter.
        /// </summary>
        private void Load()
        {
            // Changes the culture of whichever thread constructs the service and never restores
            // it, so later number and date formatting on that thread uses pt-BR.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("pt-BR");
            _kernelNfe = new StandardKernel(new TaxOne.Nfe.Sefaz.Conversores.ModuloDeConversorDeXml());
            _kernelCte = new StandardKernel(new TaxOne.Cte.Sefaz.ModuloDeConversorDeXml());

            _kernelNfe.Bind<IUrlDosServicos>().To<UrlDoServicos>();
            _kernelNfe.Bind<IAssinador>().To<Assinador>();
            _kernelNfe.Bind<IValidadorDeSchema>().To<ValidadorDeSchema>();
            _kernelNfe.Bind<IValidadorDeXmlDaNotaFiscal>().To<ValidadorDeXmlDaNotaFiscal>();
            _kernelNfe.Bind<IComunicadorDaSefazDaNotaFiscal>().To<ComunicadorDaSefazDaNotaFiscal>();
            _kernelNfe.Bind<IComunicadorBaseDaSefaz>().To<ComunicadorBaseDaSefaz>();
            _kernelNfe.Bind<IImpressaoDeDanfeDaNfe>().To<ImpressaoDeDanfeDaNfe>();

            _kernelCte.Bind<IImpressaoDeDacteDaCte>().To<TaxOne.Nfe.Sefaz.Danfe.ImpressaoDeDacteDaCte>();
            _kernelCte.Bind<IConversorDeXmlDoCte>().To<TaxOne.Cte.Sefaz.PL_NFeDistDFe_9_99.ConversorDeXmlParaImpressaoCte>();
        }

        /// <summary>
        /// Only accepts model 55 and throws otherwise. It parses the XML, optionally attaches
        /// logos, picks the simplified layout, resolves the output directory, renders the file, and
        /// for tipo2 layouts with non-normal emission also renders a second copy for the
        /// establishment. It returns the path reported by the printer.
        /// </summary>
        public string ObterArquivoPdfSimplificado(Process process, string xml, SettingCompany settingCompany,
            string nomeArquivo = "", string caminho = "", bool exibirLogo = true)
        {
            if (process.ModelId != MODELO_NFE)
            {
                throw new Exception($"Documento {process.BatchId} não é um modelo NF-e.");
            }
            // Chooses the layout and decides whether the URL, the QR code and the establishment
            // copy are produced further down.
            bool danfeCompleta = settingCompany.VersaoDanfeSimplificada == VERSAO_DANFE_SIMPLIFICADA_TIPO_2;
            NotaFiscalEletronica notaFiscalEletronica = ObterNotaFiscalEletronica(xml);
            // Compared against Consts.EMISSAO_NORMAL; any other emission type asks for the extra
            // establishment PDF, but only when the tipo2 layout is also active.
            bool exigePdfParaEstabelecimento = notaFiscalEletronica.ide_tpEmis != Models.Consts.EMISSAO_NORMAL;
          
            var nomeDoArquivo = danfeCompleta == true ? "danfe_simplificada_tipo2_v001.frx" : "danfe_nfe400_retrato_simplifcada_v001.frx";
            var reportContent = ObterArquivo(nomeDoArquivo);
            // Packaging count read from the database and converted to text for the layout, e.g. 3
            // becomes "3".
            string quantidadeEmbalagem = ConvertExtentions.To<string>(ObterQuantidadeEmbalagemDocumento(process, settingCompany.CompanyDb));

            // The company archive logo is set first, and the user-defined logo call runs
            // afterwards on the same note object.
            if (exibirLogo == true)
            {
                var company = DBTaxOne.GetByKey<Entidade>(process.CompanyId);

                // ObterLogo returns null when no archive row has that id, and emit_logo then keeps
                // whatever the parser produced.
                var archive = ObterLogo(company.ImageArchiveId);
                if (archive != null)
                    notaFiscalEletronica.emit_logo = archive.File.ToArray();

                _servicoDeDanfeCustomizado.PreencherLogomarcaDefinidaPeloUsuario(process, settingCompany, notaFiscalEletronica);
            }


            // The URL must be assigned before the QR code, because ObterQrCodeSimplificada reads
            // infUrlConsultaNfe from the note.
            if (danfeCompleta)
            {
                notaFiscalEletronica.infUrlConsultaNfe = ObterUrlDeConsulta(notaFiscalEletronica, process);
                notaFiscalEletronica.infNFeSupl_qrCode = ObterQrCodeSimplificada(notaFiscalEletronica);
            }



            CartaDeCorrecao.ParametrosDeImpressao parametrosDeImpressao = new CartaDeCorrecao.ParametrosDeImpressao()
            {
                NotaFiscalEletronica = notaFiscalEletronica,
                QuantidadeEmbalagem = quantidadeEmbalagem
            };

            // Falls back to the batch id when there is no access key, e.g. BatchId 1234 with an
            // empty KeyNfe gives NFeSimples1234.pdf when no name is given.
            var chaveDoDocumento = string.IsNullOrEmpty(process.KeyNfe) ? ConvertExtentions.To<string>(process.BatchId) : process.KeyNfe;
            var fileName = !string.IsNullOrEmpty(nomeArquivo) ? nomeArquivo + ".pdf" : "NFeSimples" + chaveDoDocumento + ".pdf";
            // Uses the explicit caminho when there is one, otherwise the company DANFE path, with
            // optional per-period subfolders keyed by the authorization date.
            var nomeTemporario = DiretorioPorPeriodo.ObterDiretorio(string.IsNullOrEmpty(caminho)
                ? settingCompany.GetPathToDanfe() : caminho, process.DataDeAutorizacao, settingCompany.CriarSubpastasPorPeriodo,
                fileName);

            // The temp folder is used only when the resolved directory is blank and no explicit
            // name was passed; in every other case the resolved directory is combined with the
            // file name.
            var path = string.IsNullOrWhiteSpace(nomeTemporario) && string.IsNullOrEmpty(nomeArquivo)
                ? Path.Combine(Path.GetTempPath(), fileName)
                : Path.Combine(nomeTemporario, fileName);

            // DPI adjustment applies only when the company enables it and the document is not sent
            // through the service.
            var ajustarDpiNoPdf = settingCompany.AjustarDpiNoPdf && !settingCompany.EnvioViaServico;

            path = _impressaoDanf.GerarDanfe(path, reportContent, parametrosDeImpressao, ajustarDpiNoPdf);

            // The flag is set on the same note referenced by parametrosDeImpressao, so the second
            // render sees it. A fresh layout stream is read instead of reusing the one already
            // handed to the first render. The establishment file is named after KeyNfe with an
            // _Estab suffix; its path is not returned.
            if (danfeCompleta && exigePdfParaEstabelecimento)
            {
               notaFiscalEletronica.infEmissaoParaEstabelecimento = true;
                reportContent = ObterArquivo(nomeDoArquivo);
                var pathEstabelecimento = Path.Combine(nomeTemporario, process.KeyNfe + "_Estab.pdf");
                _impressaoDanf.GerarDanfe(pathEstabelecimento, reportContent, parametrosDeImpressao, ajustarDpiNoPdf);
            }

            return path;
        }

        /// <summary>
        /// Builds the QR content as the consultation URL plus a p parameter made of the access key
        /// without spaces, a fixed 3 and the environment, e.g. key K with tpAmb 2 gives
        /// URL?p=K|3|2.
        /// </summary>
        private string ObterQrCodeSimplificada(NotaFiscalEletronica notaFiscal)
        {
            var url = notaFiscal.infUrlConsultaNfe;
            return $"{url}?p={notaFiscal.ChaveDeAcesso.NoSpaces()}|3|{notaFiscal.ide_tpAmb}";
        }

        /// <summary>
        /// In-memory variant used per page by the paginated method: nothing is written to disk,
        /// logos are attached only for the tipo2 layout, and no establishment copy is produced. The
        /// packaging label comes from the caller and defaults to empty.
        /// </summary>
        public MemoryStream ObterPdfSimplificadoSemSalvar(Process process, SettingCompany settingCompany, string xml,
            string quantidadeEmbalagem = "")
        {
            if (process.ModelId != MODELO_NFE)
            {
                throw new Exception($"Documento {process.BatchId} não é um modelo NF-e.");
            }
            bool danfeCompleta = settingCompany.VersaoDanfeSimplificada == VERSAO_DANFE_SIMPLIFICADA_TIPO_2;
            var notaFiscalEletronica = ObterNotaFiscalEletronica(xml);

            if (danfeCompleta)
            {
                var company = DBTaxOne.GetByKey<Entidade>(process.CompanyId);
                var archive = ObterLogo(company.ImageArchiveId);
                if (archive != null)
                    notaFiscalEletronica.emit_logo = archive.File.ToArray();

                _servicoDeDanfeCustomizado.PreencherLogomarcaDefinidaPeloUsuario(process, settingCompany, notaFiscalEletronica);
                notaFiscalEletronica.infUrlConsultaNfe = ObterUrlDeConsulta(notaFiscalEletronica, process);
                notaFiscalEletronica.infNFeSupl_qrCode = ObterQrCodeSimplificada(notaFiscalEletronica);
            }

            var nomeDoArquivo = danfeCompleta == true ? "danfe_simplificada_tipo2_v001.frx" : "danfe_nfe400_retrato_simplifcada_v001.frx";
            var reportContent = ObterArquivo(nomeDoArquivo);

            CartaDeCorrecao.ParametrosDeImpressao parametrosDeImpressao = new CartaDeCorrecao.ParametrosDeImpressao()
            {
                NotaFiscalEletronica = notaFiscalEletronica,
                QuantidadeEmbalagem = quantidadeEmbalagem
            };

            return _impressaoDanf.GerarPdf(reportContent, parametrosDeImpressao);
        }

        /// <summary>
        /// Always parses with the PL_009k_NT2023_001_v120 converter, whatever version the XML
        /// declares, and expects the authorized form of the XML. This is why the batch method wraps
        /// bare NF-e content in nfeProc before calling it.
        /// </summary>
        public NotaFiscalEletronica ObterNotaFiscalEletronica(string xml)
        {
            var notaFiscalEletronica = _conversorDeXmlDaNfe.ObterConversorPara("PL_009k_NT2023_001_v120").ObterNotaFiscalDoXmlAutorizado(xml);
            return notaFiscalEletronica;
        }

        /// <summary>
        /// When pagination is enabled and the packaging count is positive, renders one simplified
        /// page per package and merges them. Otherwise it delegates to ObterArquivoPdfSimplificado,
        /// returning from inside the using block. The merged file is saved to the resolved caminho.
        /// </summary>
        public string ObterPdfSimplificadoDefaultOuPaginado(Process process, SettingCompany settingCompany, string xmlString,
            string caminho = "", string nomeArquivo = "")
        {
            // Temp name built from the current time to the second in ddMMyyyyHHmmss form; it is
            // also the fallback target when neither a directory nor a name is available.
            string caminhoDefault = System.IO.Path.Combine(System.IO.Path.GetTempPath(), string.Format("{0:ddMMyyyyHHmmss}.pdf", DateTime.Now));
            using (PdfDocumentProcessor document = new PdfDocumentProcessor())
            {
                document.CreateEmptyDocument(caminhoDefault);
                var quantidadeEmbalagemDoc = ObterQuantidadeEmbalagemDocumento(process, settingCompany.CompanyDb);
                if (settingCompany.PaginacaoDanfeSimplificado && quantidadeEmbalagemDoc > 0)
                {
                    // Each iteration renders a full simplified DANFE whose packaging label counts
                    // up, e.g. a count of 3 appends pages labelled 1/3, 2/3 and 3/3 in that order.
                    for (int i = 0; i < quantidadeEmbalagemDoc; i++)
                    {
                        var quantidadeEmbalagem = $"{i + 1}/{quantidadeEmbalagemDoc}";
                        var pdfConteudo = ObterPdfSimplificadoSemSalvar(process, settingCompany, xmlString, quantidadeEmbalagem);
                        document.AppendDocument(pdfConteudo);
                    }

                    // Unlike the unpaginated path, this directory is derived from caminho alone,
                    // without falling back to the company DANFE path.
                    var nomeTemporario = DiretorioPorPeriodo.ObterDiretorio(caminho,process.DataDeAutorizacao, settingCompany.CriarSubpastasPorPeriodo);
                    caminho = ObterCaminhoParaDanfePaginada(process, nomeTemporario, nomeArquivo, caminhoDefault);
                }
                else
                {
                    return ObterArquivoPdfSimplificado(process, xmlString, settingCompany, nomeArquivo, caminho);
                }
                document.SaveDocument(caminho);
            }
            return caminho;
        }

        /// <summary>
        /// Both inputs empty gives the temp default path. An explicit name gives that name with
        /// .pdf inside caminho. Otherwise the file is NFeSimples followed by KeyNfe with .pdf
        /// inside caminho.
        /// </summary>
        private string ObterCaminhoParaDanfePaginada(Process process, string caminho, string nomeArquivo, string caminhoDefault)
        {
            if (string.IsNullOrEmpty(caminho) && string.IsNullOrEmpty(nomeArquivo)){
                caminho = caminhoDefault;
            }
            else
            {
                caminho = !string.IsNullOrEmpty(nomeArquivo) ? Path.Combine(caminho, nomeArquivo + ".pdf") : Path.Combine(caminho, "NFeSimples" + process.KeyNfe + ".pdf");
                    }

            return caminho;
        }

        /// <summary>
        /// Reads the QoP column from the company database table whose name is the document type's
        /// table suffix followed by 12, for the process DocEntry. The query text passes through
        /// ConvertSql before being run as a scalar int.
        /// </summary>
        public int ObterQuantidadeEmbalagemDocumento(Process process, string CompanyDb)
        {
            var tabelaPrincipal = DocumentObjectType.GetTableNameSufix(process.DocTypeEnum) + "12";
            var query = $@"SELECT [QoP]
                           FROM [{CompanyDb}]..[{tabelaPrincipal}]
                           WHERE [DocEntry] = {process.DocEntry}";
            query = query.ConvertSql();
            var quantidadeEmbalagem = Nampula.DI.Connection.Instance.SqlExecuteScalar<int>(query);
            return quantidadeEmbalagem;
        }

        /// <summary>
        /// Full DANFE for an issued document. It parses with the caller's release package,
        /// overrides the environment from the raw XML, swaps in the EPEC protocol for emission type
        /// 4, attaches logos, and picks a standard, NFC-e or custom layout. It then renders to a
        /// path built from the name or BatchId.
        /// </summary>
        public string ObterArquivoPdfProcess(Process process, SettingCompany settingCompany, string xml, string pacoteDeLiberacao, bool paisagem = false,
            string pathOfFile = "", string nomeArquivo = "",  bool exibirLogo = true, bool QrCodeLateral = false)
        {
            NotaFiscalEletronica notaFiscal = _conversorDeXmlDaNfe.ObterConversorPara(pacoteDeLiberacao).ObterNotaFiscalDoXmlAutorizado(xml);
            // Reloads the shared XmlDocument; only the first tpAmb and tpEmis elements found
            // anywhere in the document are read.
            _xmlDoc.LoadXml(xml);
            var documentoAmbiente = _xmlDoc.GetElementsByTagName("tpAmb")[0]?.InnerText;
            var tpEmis = _xmlDoc.GetElementsByTagName("tpEmis")[0]?.InnerText ?? string.Empty;

            short tpAmb = ConvertExtentions.To<short>(documentoAmbiente);
            notaFiscal.ide_tpAmb = tpAmb;

            // For tpEmis 4, the protocol shown is the latest non-blank one recorded under
            // AuthorizedEpec for this batch. An empty result keeps the parsed protocol.
            if (tpEmis == "4")
            {
                var protEventoEpec = ObterUltimoProtocolo(process.BatchId, ProcessStatusEnum.AuthorizedEpec);
                if (!string.IsNullOrEmpty(protEventoEpec))
                    notaFiscal.infProt_nProt = protEventoEpec;
            }

            if (exibirLogo == true)
            {
                var company = DBTaxOne.GetByKey<Entidade>(process.CompanyId);

                var archive = ObterLogo(company.ImageArchiveId);
                if (archive != null)
                    notaFiscal.emit_logo = archive.File.ToArray();

                _servicoDeDanfeCustomizado.PreencherLogomarcaDefinidaPeloUsuario(process, settingCompany, notaFiscal);
            }


            var nomeDoArquivo = paisagem ? "danfe_nfe400_paisagem_simples_v001.frx" : "danfe_nfe400_retrato_simples_v001.frx";

            // Any model other than 55 is printed with the NFC-e layout, and ObterUrlDeConsulta
            // then uses the NFC-e URL table for it.
            if (process.ModelId != MODELO_NFE)
            {
                nomeDoArquivo = "danfe_nfce400.frx";
                notaFiscal.infLateralQrCode = QrCodeLateral;
                notaFiscal.infUrlConsultaNfce = ObterUrlDeConsulta(notaFiscal, process);
            }
            
            var reportContent = new MemoryStream();

            // A custom layout takes precedence over every file name chosen above, including the
            // NFC-e one.
            if (settingCompany.UsarDanfeCustomizado)
            {
                var layoutImpressao = _servicoDeDanfeCustomizado.ObterLayoutDanfePorProcess(process);
                reportContent = _servicoDeDanfeCustomizado.ObterLayoutDanfePadrao(layoutImpressao, false);
            }
            else
            {
                reportContent = ObterArquivo(nomeDoArquivo);
            }


            CartaDeCorrecao.ParametrosDeImpressao parametrosDeImpressao = new CartaDeCorrecao.ParametrosDeImpressao()
            {
                NotaFiscalEletronica = notaFiscal
            };

            // An explicit name is combined with pathOfFile even when pathOfFile is empty. Without
            // a name, the file is NFe followed by BatchId with .pdf, in the temp folder or in
            // pathOfFile.
            var path = !string.IsNullOrEmpty(nomeArquivo)
                ? Path.Combine(pathOfFile, nomeArquivo + ".pdf")
                : string.IsNullOrWhiteSpace(pathOfFile)
                    ? Path.Combine(Path.GetTempPath(), $"NFe{process.BatchId}.pdf")
                    : Path.Combine(pathOfFile, $"NFe{process.BatchId}.pdf");

            var ajustarDpiNoPdf = settingCompany.AjustarDpiNoPdf && !settingCompany.EnvioViaServico;
            path = _impressaoDanf.GerarDanfe(path, reportContent, parametrosDeImpressao, ajustarDpiNoPdf);

            return path;
        }

        /// <summary>
        /// Model 55 uses the NF-e table keyed by UF code and environment; every other model uses
        /// the NFC-e table keyed by UF code only.
        /// </summary>
        private string ObterUrlDeConsulta(NotaFiscalEletronica notaFiscal, Process process)
        {
            if (process.ModelId == MODELO_NFE)
            {
                return urlsConsultaNfe.ObterUrl(notaFiscal.ide_cUF.ParseToString(), notaFiscal.ide_tpAmb);
            }
            return urlsConsulta.ObterUrl(notaFiscal.ide_cUF.ParseToString());
        }

        /// <summary>
        /// Dispatches received documents by model and loads the company ReceiptSetting once, which
        /// the NF-e and CT-e branches read for the DPI flag. Model 65 and unknown codes throw, and
        /// isNacional only matters for NFS-e.
        /// </summary>
        public string ObterArquivoPdf(DocReceived doc, bool paisagem = false, string pathOfFile = "", bool isNacional = false)
        {
            var receivedSetting = DBInvOne.GetByKey<ReceiptSetting>(doc.CompanyId);
            switch (doc.Modelo)
            {
                case MODELO_NFE:
                    return ObterPdfNfe(doc, receivedSetting, paisagem, pathOfFile);
                case MODELO_CTE:
                case MODELO_CTE_OS:
                    return ObterPdfCte(doc, receivedSetting, paisagem, pathOfFile, doc.Modelo);
                case MODELO_NFSE:
                    return ObterPdfNfse(doc, receivedSetting, paisagem, pathOfFile, isNacional);
                case MODELO_NFCOM:
                    return ObterPdfNfcom(doc, receivedSetting, paisagem, pathOfFile);
                default:
                    throw new Exception("Documento [" + doc.KeyNfe + "] não é um modelo NF-e, NFS-e ou CT-e.");
            }
        }

        /// <summary>
        /// Landscape throws. Here pathOfFile is a full file path, not a directory; when it is blank
        /// the file is NFCom followed by the key with .pdf in the temp folder. The logo is written
        /// straight into the parsed NFCom structure before rendering.
        /// </summary>
        private string ObterPdfNfcom(DocReceived doc, ReceiptSetting receivedSetting, bool paisagem, string pathOfFile)
        {
            if (paisagem)
            {
                throw new Exception("Layout paisagem ainda não implementado.");
            }

            string stringXml = doc.XmlFile.UnZipStr();
            var nomeDoArquivo = "danfe_nfcom_v100.frx";
            var reportContent = ObterArquivo(nomeDoArquivo);

            ServicoDeImpressaoNfcom servicoDeImpressao = new ServicoDeImpressaoNfcom();
            // The NFCom service builds the parameters from the raw XML and the same layout stream
            // it will later render.
            TaxOne.Dominio.Nfcom.Impressoes.ParametrosDeImpressao parametrosDeImpressao = servicoDeImpressao.ObterParametrosImpressao(stringXml, reportContent);

            var company = DBTaxOne.GetByKey<Entidade>(doc.CompanyId);
            var archive = ObterLogo(company.ImageArchiveId);
            if (archive != null)
                parametrosDeImpressao.NfcomProc.NFCom.infNFCom.Logo = archive.File.ToArray();

            MemoryStream retorno = servicoDeImpressao.GerarPdf(reportContent, parametrosDeImpressao);
            string path = String.IsNullOrWhiteSpace(pathOfFile) ? Path.Combine(Path.GetTempPath(), $"NFCom{doc.KeyNfe}.pdf") : pathOfFile;
            File.WriteAllBytes(path, retorno.ToArray());

            return path;
        }

        /// <summary>
        /// National-standard NFS-e: the converter receives both the XML and the DocReceived, and
        /// rendering plus the file write happen inside a FastReportDpi scope.
        /// </summary>
        private string ObterPdfNfseNacional(DocReceived doc, bool paisagem, string pathOfFile)
        {
            if (paisagem)
            {
                throw new Exception("Layout paisagem ainda não implementado.");
            }

            var stringXml = doc.XmlFile.UnZipStr();

            var conversor = new ConversorParaDadosDeImpressaoNacional();
            DadosDeImpressaoNacional dadosDeImpressaoDaNfse = conversor.ConverterPara(stringXml, doc);

            var nomeDoArquivo = "danfse_nacional_v001.frx";
            var reportContent = ObterArquivo(nomeDoArquivo);

            var impressaoDaNfse = new ImpressaoDoDanfseNacional();
            string path = String.IsNullOrEmpty(pathOfFile) ? Path.Combine(Path.GetTempPath(), "NFSe_" + doc.KeyNfe + ".pdf") : pathOfFile;
            using (FastReportDpi.EnterScope())
            {
                MemoryStream retorno = impressaoDaNfse.GerarPdf(reportContent, dadosDeImpressaoDaNfse);
                File.WriteAllBytes(path, retorno.ToArray());
            }            
            return path;
        }

        /// <summary>
        /// The returned report outlives the DPI scope, which is disposed on return, so callers that
        /// export it open their own scope, as ObterArquivoPdfDoRelatorio does.
        /// </summary>
        private FastReport.Report ObterPdfNfseNacionalReport(DocReceived doc, bool paisagem, string pathOfFile)
        {
            if (paisagem)
            {
                throw new Exception("Layout paisagem ainda não implementado.");
            }

            var stringXml = doc.XmlFile.UnZipStr();

            var conversor = new ConversorParaDadosDeImpressaoNacional();
            DadosDeImpressaoNacional dadosDeImpressaoDaNfse = conversor.ConverterPara(stringXml, doc);

            var nomeDoArquivo = "danfse_nacional_v001.frx";
            var reportContent = ObterArquivo(nomeDoArquivo);

            var impressaoDaNfse = new ImpressaoDoDanfseNacional();

            using (FastReportDpi.EnterScope())
            {
                return impressaoDaNfse.ObterReport(reportContent, dadosDeImpressaoDaNfse);
            }
        }

        /// <summary>
        /// Received NF-e. It turns literal backslash-n sequences in each item's additional info
        /// into real line breaks, with null becoming empty. It then totals weights across volumes
        /// when there are several and numbers the duplicatas for landscape. Rendering happens
        /// inside a DPI scope, to pathOfFile or to NFe plus the key in temp.
        /// </summary>
        private string ObterPdfNfe(DocReceived doc, ReceiptSetting receivedSetting, bool paisagem, string pathOfFile)
        {
            string stringXml = doc.XmlFile.UnZipStr();
            NotaFiscalEletronica notaFiscal = ObterNotaFiscalEletronica(stringXml);
            notaFiscal.Detalhes.ForEach(c =>
            {
                c.InfAdProd = !string.IsNullOrEmpty(c.InfAdProd) ? c.InfAdProd.Replace("\\n", "\n") : string.Empty;
            });

            if (notaFiscal.VolumeDoTransportes.Count() > 1)
            {
                AjustarVolumesParaImpressao(notaFiscal);
            }

            var nomeDoArquivo = paisagem ? "danfe_nfe400_paisagem_simples_v001.frx" : "danfe_nfe400_retrato_simples_v001.frx";

            var reportContent = ObterArquivo(nomeDoArquivo);
            if (paisagem)
            {
                InserirPaginacaoDeDuplicatas(notaFiscal);
            }
            CartaDeCorrecao.ParametrosDeImpressao parametrosDeImpressao = new CartaDeCorrecao.ParametrosDeImpressao()
            {
                NotaFiscalEletronica = notaFiscal
            };

            string path = String.IsNullOrWhiteSpace(pathOfFile) ? Path.Combine(Path.GetTempPath(), "NFe" + doc.KeyNfe + ".pdf") : pathOfFile;
           

            using (FastReportDpi.EnterScope())
            {
                path = _impressaoDanf.GerarDanfe(path, reportContent, parametrosDeImpressao, receivedSetting.AjustarDpiNoPdf);
            }         
            return path;
        }

        /// <summary>
        /// Both totals are computed before any assignment, so each volume receives the original
        /// sum. For example, gross weights 10 and 5 become 15 and 15.
        /// </summary>
        private static void AjustarVolumesParaImpressao(NotaFiscalEletronica notaFiscal)
        {
            var pesoB = notaFiscal.VolumeDoTransportes.Sum(c => c.pesoB);
            var pesoL = notaFiscal.VolumeDoTransportes.Sum(c => c.pesoL);
            notaFiscal.VolumeDoTransportes.ForEach(c => c.pesoB = pesoB);
            notaFiscal.VolumeDoTransportes.ForEach(c => c.pesoL = pesoL);
        }

        /// <summary>
        /// Report variant of ObterPdfNfe, with some differences. It totals whenever the volume list
        /// is non-empty, so a single volume keeps its own values. It also totals qVol. Portrait
        /// uses the rastro layout.
        /// </summary>
        private FastReport.Report ObterReportPdfNfe(DocReceived doc, bool paisagem, string pathOfFile)
        {
            string stringXml = doc.XmlFile.UnZipStr();
            NotaFiscalEletronica notaFiscal = ObterNotaFiscalEletronica(stringXml);
            notaFiscal.Detalhes.ForEach(c =>
            {
                c.InfAdProd = !string.IsNullOrEmpty(c.InfAdProd) ? c.InfAdProd.Replace("\\n", "\n") : string.Empty;
            });

            if (!notaFiscal.VolumeDoTransportes.IsEmpty())
            {
                var totalPesoB = notaFiscal.VolumeDoTransportes.Sum(x => x.pesoB);
                var totalQVol = notaFiscal.VolumeDoTransportes.Sum(x => x.qVol);
                var totalPesoL = notaFiscal.VolumeDoTransportes.Sum(x => x.pesoL);
                notaFiscal.VolumeDoTransportes.ForEach(c => c.pesoB = totalPesoB);
                notaFiscal.VolumeDoTransportes.ForEach(c => c.qVol = totalQVol);
                notaFiscal.VolumeDoTransportes.ForEach(c => c.pesoL = totalPesoL);
            }

            var nomeDoArquivo = paisagem ? "danfe_nfe400_paisagem_simples_v001.frx" : "danfe_nfe400_retrato_simples_rastro_v001.frx";
            var reportContent = ObterArquivo(nomeDoArquivo);
            if (paisagem)
            {
                InserirPaginacaoDeDuplicatas(notaFiscal);
            }
            CartaDeCorrecao.ParametrosDeImpressao parametrosDeImpressao = new CartaDeCorrecao.ParametrosDeImpressao()
            {
                NotaFiscalEletronica = notaFiscal
            };

            return _impressaoDanf.ObterReport(reportContent, parametrosDeImpressao);
        }

        /// <summary>
        /// Six duplicatas per page, starting at page 1: indexes 0 to 5 get page 1 and 6 to 11 get
        /// page 2, so 13 duplicatas end with index 12 on page 3. An empty list changes nothing.
        /// </summary>
        private void InserirPaginacaoDeDuplicatas(NotaFiscalEletronica notaFiscal)
        {
            int duplicatasPorPagina = 6;
            int pagina = 0;
            for (int i = 0; i < notaFiscal.Duplicatas.Count; i++)
            {
                if (i % duplicatasPorPagina == 0) pagina += 1;
                notaFiscal.Duplicatas[i].PaginaDanfe = pagina;
            }
        }

        /// <summary>
        /// The model is passed to the converter so that both 57 and 67 are parsed by the same call,
        /// and both print with the same DACTE layout. Landscape throws before any XML is read.
        /// </summary>
        private string ObterPdfCte(DocReceived doc, ReceiptSetting receivedSetting, bool paisagem, string pathOfFile, string modelo)
        {
            if (paisagem)
            {
                throw new Exception("Layout paisagem ainda não implementado.");
            }

            string stringXml = doc.XmlFile.UnZipStr();

            CteImpressao cte = _conversorDeXmlDaCte.ObterCteImpressao(stringXml, modelo);

            var nomeDoArquivo = "dacte_retrato_v003.frx";
            var reportContent = ObterArquivo(nomeDoArquivo);

            TaxOne.Dominio.CTe.Sefaz.Impressao.ParametrosDeImpressao parametrosDeImpressao = new TaxOne.Dominio.CTe.Sefaz.Impressao.ParametrosDeImpressao()
            {
                CTe = cte
            };

            string path = String.IsNullOrEmpty(pathOfFile) ? Path.Combine(Path.GetTempPath(), "CTe_" + doc.KeyNfe + ".pdf") : pathOfFile;
            using (FastReportDpi.EnterScope())
            {
                path = _impressaoDacte.GerarDanfe(path, reportContent, parametrosDeImpressao, receivedSetting.AjustarDpiNoPdf);
            }

            return path;
        }

        private FastReport.Report ObterReportPdfCte(DocReceived doc, bool paisagem, string pathOfFile, string modelo)
        {
            if (paisagem)
            {
                throw new Exception("Layout paisagem ainda não implementado.");
            }

            string stringXml = doc.XmlFile.UnZipStr();

            CteImpressao cte = _conversorDeXmlDaCte.ObterCteImpressao(stringXml, modelo);

            var nomeDoArquivo = "dacte_retrato_v003.frx";
            var reportContent = ObterArquivo(nomeDoArquivo);

            TaxOne.Dominio.CTe.Sefaz.Impressao.ParametrosDeImpressao parametrosDeImpressao = new TaxOne.Dominio.CTe.Sefaz.Impressao.ParametrosDeImpressao()
            {
                CTe = cte
            };

            return _impressaoDacte.ObterReport(reportContent, parametrosDeImpressao);
        }

        /// <summary>
        /// National NFS-e skips the status check below. Municipal NFS-e may only be printed once
        /// imported, as a draft or final, and the status check runs before the landscape check, so
        /// a non-imported document reports the status error first.
        /// </summary>
        private string ObterPdfNfse(DocReceived doc, ReceiptSetting receivedSetting, bool paisagem, string pathOfFile, bool isNacional)
        {
            if (isNacional)
            {
                return ObterPdfNfseNacional(doc, paisagem, pathOfFile);
            }
            if (doc.StatusEnum != DocReceivedStatusEnum.DraftImported && doc.StatusEnum != DocReceivedStatusEnum.Imported)
            {
                throw new Exception("Visualização disponível para os status Importado ou Importado Rascunho");
            }

            if (paisagem)
            {
                throw new Exception("Layout paisagem ainda não implementado.");
            }

            var servico = new ServicoDeImpressaoDaNfse();
            NfseImpressao nfse = servico.ObterNfseImpressao(doc);

            var nomeDoArquivo = "danfse_retrato_v001.frx";
            var reportContent = ObterArquivo(nomeDoArquivo);

            var parametrosDeImpressao = new TaxOne.Dominio.Nfse.Impressao.ParametrosDeImpressao()
            {
                Nfse = nfse
            };

            var impressaoDaNfse = new ImpressaoDeDanfseDaNfse();
            string path = String.IsNullOrEmpty(pathOfFile) ? Path.Combine(Path.GetTempPath(), "NFSe_" + doc.KeyNfe + ".pdf") : pathOfFile;
            using (FastReportDpi.EnterScope())
            {
                MemoryStream retorno = impressaoDaNfse.GerarPdf(reportContent, parametrosDeImpressao);
                File.WriteAllBytes(path, retorno.ToArray());
            }
            return path;
        }

        private FastReport.Report ObterReportPdfNfse(DocReceived doc, bool paisagem, string pathOfFile, bool isNacional)
        {
            if (isNacional)
            {
                return ObterPdfNfseNacionalReport(doc, paisagem, pathOfFile);
            }

            if (doc.StatusEnum != DocReceivedStatusEnum.DraftImported && doc.StatusEnum != DocReceivedStatusEnum.Imported)
            {
                throw new Exception("Visualização disponível para os status Importado ou Importado Rascunho");
            }

            if (paisagem)
            {
                throw new Exception("Layout paisagem ainda não implementado.");
            }

            var servico = new ServicoDeImpressaoDaNfse();
            NfseImpressao nfse = servico.ObterNfseImpressao(doc);

            var nomeDoArquivo = "danfse_retrato_v001.frx";
            var reportContent = ObterArquivo(nomeDoArquivo);

            var parametrosDeImpressao = new TaxOne.Dominio.Nfse.Impressao.ParametrosDeImpressao()
            {
                Nfse = nfse
            };

            var impressaoDaNfse = new ImpressaoDeDanfseDaNfse();

            return impressaoDaNfse.ObterReport(reportContent, parametrosDeImpressao);
        }

        /// <summary>
        /// Batch printing of received documents. When combined, each item is rendered to its own
        /// temp file and appended to one merged PDF saved at pathfile. When separate, each item is
        /// written to the folder that contains pathfile and nothing is saved at pathfile itself,
        /// although it is still returned. A model other than 55, 57, 67 or 99 throws and ends the
        /// whole batch.
        /// </summary>
        public string ObterArquivoEmLote(List<DocReceived> docs, bool ehSeparado, string pathfile = "")
        {
            if (string.IsNullOrEmpty(pathfile))
            {
                pathfile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), DateTime.Now.ToString("ddMMyyyyHHmmss") + ".pdf");
            }
            using (PdfDocumentProcessor document = new PdfDocumentProcessor())
            {
                if (!ehSeparado)
                {
                    document.CreateEmptyDocument(pathfile);
                }
                string pathPorItem = String.Empty;
                foreach (var item in docs)
                {
                    var receivedSetting = DBInvOne.GetByKey<ReceiptSetting>(item.CompanyId);
                    switch (item.Modelo)
                    {
                        case MODELO_NFE:
                            {
                                string stringXml = item.XmlFile.UnZipStr();
                                // Reloads the shared XmlDocument so the presence of an nfeProc
                                // element can be tested and the root element reused below.
                                _xmlDoc.LoadXml(stringXml);
                                if (_xmlDoc.GetElementsByTagName("nfeProc").Count <= 0)
                                {
                                    // Bare NF-e content is wrapped for the authorized-XML parser.
                                    // The declaration is first normalized to uppercase UTF-8 so
                                    // that the Replace can turn it into the nfeProc opening tag.
                                    // Without a declaration, the opening tag is put before the
                                    // root element's outer XML, and the closing tag is always
                                    // appended at the end.
                                    stringXml = ValidarCabecalho(stringXml);
                                    stringXml = stringXml.Replace(@"<?xml version=""1.0"" encoding=""UTF-8""?>",
                                        @"<nfeProc xmlns = ""http://www.portalfiscal.inf.br/nfe"" versao = ""4.00"">");
                                    if (!stringXml.Contains("<nfeProc"))
                                        stringXml = @"<nfeProc xmlns = ""http://www.portalfiscal.inf.br/nfe"" versao = ""4.00"">" + _xmlDoc.DocumentElement.OuterXml;
                                    stringXml = stringXml.Insert(stringXml.Length, @"</nfeProc>");
                                }
                                NotaFiscalEletronica notaFiscal = ObterNotaFiscalEletronica(stringXml);
                                var nomeDoArquivo = "danfe_nfe400_retrato_simples_v001.frx";
                                var reportContent = ObterArquivo(nomeDoArquivo);
                                CartaDeCorrecao.ParametrosDeImpressao parametrosDeImpressao = new CartaDeCorrecao.ParametrosDeImpressao()
                                {
                                    NotaFiscalEletronica = notaFiscal
                                };
                                pathPorItem = ObterPath(ehSeparado, pathfile, item);

                                using (FastReportDpi.EnterScope())
                                {
                                    pathPorItem = _impressaoDanf.GerarDanfe(pathPorItem, reportContent, parametrosDeImpressao, receivedSetting.AjustarDpiNoPdf);
                                }

                                // In separate mode, continue moves on to the next document and
                                // leaves the file standalone; otherwise the item is appended and
                                // break leaves only the switch.
                                if (ehSeparado)
                                {
                                    continue;
                                }

                                document.AppendDocument(pathPorItem);
                                break;
                            }
                        case MODELO_CTE:
                        case MODELO_CTE_OS:
                            {
                                var stringXmlCte = item.XmlFile.UnZipStr();
                                var cte = _conversorDeXmlDaCte.ObterCteImpressao(stringXmlCte, item.Modelo);

                                var reportContentCte = ObterArquivo("dacte_retrato_v003.frx");
                                TaxOne.Dominio.CTe.Sefaz.Impressao.ParametrosDeImpressao parametrosDeImpressaoCte = new TaxOne.Dominio.CTe.Sefaz.Impressao.ParametrosDeImpressao()
                                {
                                    CTe = cte
                                };

                                pathPorItem = ObterPath(ehSeparado, pathfile, item);

                                using (FastReportDpi.EnterScope())
                                {
                                    pathPorItem = _impressaoDacte.GerarDanfe(pathPorItem, reportContentCte, parametrosDeImpressaoCte, receivedSetting.AjustarDpiNoPdf);
                                }

                                if (ehSeparado)
                                {
                                    continue;
                                }

                                document.AppendDocument(pathPorItem);
                                break;
                            }
                        case MODELO_NFSE:
                            {
                                var stringXmlNfse = item.XmlFile.UnZipStr();

                                // National NFS-e is recognised by the literal text <nDFSe> in the
                                // XML. This branch does not apply the import-status check that
                                // ObterPdfNfse does.
                                var isNacional = stringXmlNfse.Contains("<nDFSe>");

                                pathPorItem = ObterPath(ehSeparado, pathfile, item);

                                if (isNacional)
                                {
                                    var dadosDeImpressao = new ConversorParaDadosDeImpressaoNacional().ConverterPara(stringXmlNfse, item);
                                    var reportContentNfse = ObterArquivo("danfse_nacional_v001.frx");
                                    using (FastReportDpi.EnterScope())
                                    {
                                        var retornoNfse = new ImpressaoDoDanfseNacional().GerarPdf(reportContentNfse, dadosDeImpressao);
                                        File.WriteAllBytes(pathPorItem, retornoNfse.ToArray());
                                    }
                                }
                                else
                                {
                                    var reportContentNfse = ObterArquivo("danfse_retrato_v001.frx");
                                    var impressaoDaNfse = new ImpressaoDeDanfseDaNfse();
                                    var servico = new ServicoDeImpressaoDaNfse();
                                    NfseImpressao nfse = servico.ObterNfseImpressao(item);

                                    var parametrosDeImpressaoNfse = new TaxOne.Dominio.Nfse.Impressao.ParametrosDeImpressao() { Nfse = nfse };

                                    using (FastReportDpi.EnterScope())
                                    {
                                        pathPorItem = impressaoDaNfse.GerarDanfe(pathPorItem, reportContentNfse, parametrosDeImpressaoNfse, receivedSetting.AjustarDpiNoPdf);
                                    }
                                }

                                if (ehSeparado)
                                {
                                    continue;
                                }

                                document.AppendDocument(pathPorItem);
                                break;
                            }
                        default:
                            throw new Exception("Documento [" + item.KeyNfe + "] não é um modelo NF-e, NFS-e ou CT-e.");
                    }
                }
                if (ehSeparado)
                {
                    return pathfile;
                }
                document.SaveDocument(pathfile);
            }
            return pathfile;
        }

        /// <summary>
        /// Every model gets the NFe prefix here. In separate mode the assignment inside Combine
        /// changes only the local parameter, e.g. pathfile C:\out\lote.pdf yields C:\out\NFe
        /// followed by the key with .pdf; in combined mode items go to the temp folder.
        /// </summary>
        private static string ObterPath(bool ehSeparado, string pathfile, DocReceived item)
        {
            if (ehSeparado)
            {
                System.IO.DirectoryInfo di = new DirectoryInfo(pathfile);
                return Path.Combine(pathfile = di.Parent.FullName, "NFe" + item.KeyNfe + ".pdf");
            }
            return Path.Combine(Path.GetTempPath(), "NFe" + item.KeyNfe + ".pdf");
        }

        /// <summary>
        /// Overwrites the given PDF with a watermark on every page: CANCELADA in red at alpha 63 of
        /// 255, rotated 45 degrees counterclockwise about the page centre. The text is scaled so
        /// that its width matches the crop box width.
        /// </summary>
        public void SalvarDanfeCancelado(string fileName)
        {
            using (PdfDocumentProcessor document = new PdfDocumentProcessor())
            {
                string fontfamiliy = "Arial Black";
                int fontSize = 12;
                DevExpress.Pdf.PdfStringFormat imageAlignment = DevExpress.Pdf.PdfStringFormat.GenericTypographic;
                imageAlignment.Alignment = DevExpress.Pdf.PdfStringAlignment.Center;
                imageAlignment.LineAlignment = DevExpress.Pdf.PdfStringAlignment.Center;
                document.LoadDocument(fileName);
                // The brace-less usings cover only the page loop, so the brush and font are
                // disposed before SaveDocument runs.
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(63, Color.Red)))
                    using (Font font = new Font(fontfamiliy, fontSize))
                      
                        foreach (var page in document.Document.Pages)
                        {
                            double maxWidth = page.CropBox.Width * 1;
                            using (PdfGraphics graphics = document.CreateGraphics())
                            {
                                SizeF measuringDimensions = graphics.MeasureString("CANCELADA", font);

                                // Scale is crop width divided by the text width measured at 12 pt,
                                // e.g. 595 over 119 gives 5, so the text is drawn at 60 pt and
                                // spans the page.
                                float scale = System.Convert.ToSingle(maxWidth / measuringDimensions.Width);
                                // Moves the origin to the page centre, rotates, then shifts back
                                // by half the scaled text size, so the rectangle's centre lands on
                                // the page centre.
                                graphics.TranslateTransform(System.Convert.ToSingle(page.CropBox.Width * 0.5), System.Convert.ToSingle(page.CropBox.Height * 0.5));
                                graphics.RotateTransform(-45);
                                graphics.TranslateTransform(System.Convert.ToSingle(-measuringDimensions.Width * scale * 0.5), System.Convert.ToSingle(-measuringDimensions.Height * scale * 0.5));
                                using (Font scaledFont = new Font(fontfamiliy, fontSize * scale))
                                {
                                    System.Drawing.RectangleF textRectangle = new RectangleF(0, 0, measuringDimensions.Width * scale, measuringDimensions.Height * scale);
                                    graphics.DrawString("CANCELADA", scaledFont, brush, textRectangle, imageAlignment);
                                }
                                // Passing 72 for both resolutions makes one drawing unit equal one
                                // PDF point, matching the crop box measurements used above.
                                graphics.AddToPageForeground(page, 72, 72);
                            }
                        }
                    
                     document.SaveDocument(fileName);
            }
        }

        /// <summary>
        /// Only the exact declaration with lowercase utf-8 and double quotes is rewritten; other
        /// spellings pass through unchanged and are not matched by the nfeProc replacement that
        /// follows.
        /// </summary>
        private static string ValidarCabecalho(string xml)
        {
            xml = xml.Replace(@"<?xml version=""1.0"" encoding=""utf-8""?>", @"<?xml version=""1.0"" encoding=""UTF-8""?>");
            return xml;
        }

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI, so its path is percent-escaped; unescaping turns
                // sequences like %20 back into spaces before the directory name is taken.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        /// <summary>
        /// Each call reads the whole layout into a new stream positioned at zero, which the caller
        /// owns; a missing file throws with the full path in the message.
        /// </summary>
        public MemoryStream ObterArquivo(string nomeDoArquivo)
        {
            string path = System.IO.Path.Combine(AssemblyDirectory, @"Danfe", nomeDoArquivo);
            if (!System.IO.File.Exists(path))
            {
                throw new Exception("Arquivo não encontrado [" + path + "]");
            }
            return new MemoryStream(System.IO.File.ReadAllBytes(path));
        }

        /// <summary>
        /// Loads every history row for the batch and status, sorts them by DateAdd, and returns the
        /// most recent non-blank ProtocolNumber. No rows, or none with a protocol, gives an empty
        /// string.
        /// </summary>
        private string ObterUltimoProtocolo(long batchId, ProcessStatusEnum status)
        {
            var processHistRow = DBInvOne.CreateObject<ProcessHist>();
            var query = new TableQuery(processHistRow, true, "T0");
            query.Where.Add(new QueryParam(processHistRow.Collumns[ProcessHist.FieldsName.BatchId], batchId));
            query.Where.Add(new QueryParam(processHistRow.Collumns[ProcessHist.FieldsName.StatusId], status));

            var historicos = processHistRow.FillCollection<ProcessHist>(query);

            if (!historicos.Any()) return string.Empty;

            var ultimoHistoricoComProtocolo = historicos.OrderBy(c => c.DateAdd).LastOrDefault(c => !string.IsNullOrWhiteSpace(c.ProtocolNumber)) ?? new ProcessHist();
            return ultimoHistoricoComProtocolo.ProtocolNumber ?? string.Empty;
        }

        /// <summary>
        /// Returns the first archive row with the given id, or null when none matches; callers test
        /// for null before reading File.
        /// </summary>
        private Archive ObterLogo(int archiveId)
        {
            Archive archive = DBTaxOne.CreateObject<Archive>();
            TableQuery query = new TableQuery(archive, false);
            query.Where.Add(new QueryParam(archive.Collumns[Archive.FieldsName.Id], archiveId));

            return archive.FillCollection<Archive>(query).FirstOrDefault();
        }

        /// <summary>
        /// Same model dispatch as ObterArquivoPdf, but it returns unexported reports and does not
        /// load the ReceiptSetting.
        /// </summary>
        public FastReport.Report ObterReportPdf(DocReceived doc, bool paisagem = false, string pathOfFile = "", bool isNacional = false)
        {
            switch (doc.Modelo)
            {
                case MODELO_NFE:
                    return ObterReportPdfNfe(doc, paisagem, pathOfFile);
                case MODELO_CTE:
                case MODELO_CTE_OS:
                    return ObterReportPdfCte(doc, paisagem, pathOfFile, doc.Modelo);
                case MODELO_NFSE:
                    return ObterReportPdfNfse(doc, paisagem, pathOfFile, isNacional);
                case MODELO_NFCOM:
                    return ObterReportPdfNfcom(doc, paisagem, pathOfFile);
                default:
                    throw new Exception("Documento [" + doc.KeyNfe + "] não é um modelo NF-e, NFS-e ou CT-e.");
            }
        }

        /// <summary>
        /// The DPI scope wraps both building and exporting, because the per-model builders leave
        /// their own scope before returning. The report is disposed after the export, and the temp
        /// name uses the same prefixes as the direct PDF methods.
        /// </summary>
        public string ObterArquivoPdfDoRelatorio(DocReceived doc, bool paisagem = false, bool isNacional = false)
        {
            using (FastReportDpi.EnterScope())
            {
                using (var report = ObterReportPdf(doc, paisagem, String.Empty, isNacional))
                {
                    var tempPath = Path.Combine(Path.GetTempPath(), ObterPrefixoDoArquivoPdf(doc.Modelo) + doc.KeyNfe + ".pdf");

                    PDFExport export = new PDFExport()
                    {
                        EmbeddingFonts = false,
                        GradientQuality = PDFExport.GradientQualityEnum.Highest,
                        JpegCompression = true,
                        JpegQuality = 95
                    };

                    report.Export(export, tempPath);
                    return tempPath;
                }
            }
        }


        /// <summary>
        /// The prefixes mirror the direct methods, including NFCom without an underscore, so both
        /// routes for the same document write to the same temp file name.
        /// </summary>
        private string ObterPrefixoDoArquivoPdf(string modelo)
        {
            switch (modelo)
            {
                case MODELO_CTE:
                case MODELO_CTE_OS:
                    return "CTe_";
                case MODELO_NFSE:
                    return "NFSe_";
                case MODELO_NFCOM:
                    return "NFCom";
                default:
                    return "NFe";
            }
        }

        private FastReport.Report ObterReportPdfNfcom(DocReceived doc, bool paisagem, string pathOfFile)
        {
            if (paisagem)
            {
                throw new Exception("Layout paisagem ainda não implementado.");
            }

            string stringXml = doc.XmlFile.UnZipStr();
            var nomeDoArquivo = "danfe_nfcom_v100.frx";
            var reportContent = ObterArquivo(nomeDoArquivo);

            ServicoDeImpressaoNfcom servicoDeImpressao = new ServicoDeImpressaoNfcom();
            TaxOne.Dominio.Nfcom.Impressoes.ParametrosDeImpressao parametrosDeImpressao = servicoDeImpressao.ObterParametrosImpressao(stringXml, reportContent);

            var company = DBTaxOne.GetByKey<Entidade>(doc.CompanyId);
            var archive = ObterLogo(company.ImageArchiveId);
            if (archive != null)
                parametrosDeImpressao.NfcomProc.NFCom.infNFCom.Logo = archive.File.ToArray();

            return servicoDeImpressao.ObterReport(reportContent, parametrosDeImpressao);
        }

        /// <summary>
        /// Generates the offline NFC-e DANFE only when no valid file exists yet, using either the
        /// customized or the standard layout service with the mapper's print XML.
        /// </summary>
        public void GerarArquivosNfceOffline(Process process, SettingCompany setting)
        {
            if (!ArquivoDeDanfeExiste(process, setting))
            {
                var xmlNfe = _invoiceMapper.ObterXmlParaImpressao(process);
                if (setting.UsarDanfeCustomizado)
                {
                    _servicoDeDanfeCustomizado.ObterFileNameDanfeCustomizada(process, xmlNfe, setting,false);
                }
                else
                {
                    _servicoDeDanfeCustomizado.ObterFileNameDanfePadraoInvent(process, xmlNfe, setting,false);	
                }
            }
        }

        /// <summary>
        /// Throws when the company has no DANFE directory configured. Otherwise it reports true
        /// only when the expected file exists and exceeds the PDF_CORROMPIDO size threshold.
        /// </summary>
        public bool ArquivoDeDanfeExiste(Process process, SettingCompany setting)
        {
            CheckIfExistsPath(setting);
            var path = GetFileName(setting, process);
            if (!File.Exists(path))
                return false;

            // The whole file is read only to take its length.
            var file = System.IO.File.ReadAllBytes(path);
            var fileKb = file.Length / 1024;
            var pdfCorrompido = PDF_CORROMPIDO;
            return fileKb > pdfCorrompido;
        }

        private void CheckIfExistsPath(SettingCompany settingCompany)
        {
            if (string.IsNullOrEmpty(settingCompany.GetPathToDanfe()))
                throw new Exception("Diretório do DANFe não foi configurado nos parâmetros de configuração para a empresa [{0}-{1}].".Fmt(settingCompany.CompanyId, settingCompany.CompanyName));
        }

        /// <summary>
        /// Plain combination of a directory and the key with .pdf, with no period subfolders; the
        /// overload below delegates to the settings and passes the authorization date.
        /// </summary>
        public string GetFileName(string pathToDanfe, string keyNfe)
        {
            return Path.Combine(pathToDanfe, keyNfe + ".pdf");
        }

        public string GetFileName(SettingCompany settingCompany, Process process)
        {
            return settingCompany.ObterCaminhoDoDanfe(process.KeyNfe + ".pdf", process.DataDeAutorizacao, false);
        }
    }
}
