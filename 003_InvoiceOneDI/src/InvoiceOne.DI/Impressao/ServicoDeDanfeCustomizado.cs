/*
 * Generates DANFe PDF files, the printed form of an authorized NF-e or NFC-e, and keeps
 * per-company print layouts stored in the database. The constructor builds a Ninject container
 * that supplies the XML-to-invoice converter and the DANFe renderer. The two ObterFileName methods
 * load the authorized XML and turn it into a NotaFiscalEletronica. They then patch it with the
 * EPEC protocol, duplicate page numbers, logo, status and environment, pick a layout stream, and
 * hand everything to the renderer. The layout methods seed the nine default layouts for companies
 * that use customized DANFe and rewrite stored copies whose content differs from the embedded
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;
using InvoiceOne.DI.Helpers;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Ninject;
using TaxOne.DI;
using TaxOne.DI.Archives;
using TaxOne.DI.Entidades;
using TaxOne.DI.Helpers;
using TaxOne.Dominio.Arquivos;
using TaxOne.Dominio.Nfe.Impressoes;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.CartaDeCorrecao;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Nfe.Sefaz;
using TaxOne.Nfe.Sefaz.Conversores;
using TaxOne.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using File = System.IO.File;

namespace InvoiceOne.DI.Impressao
{
    public class ServicoDeDanfeCustomizado
    {
        /// <summary>
        /// Not read by any method of this class.
        /// </summary>
        private readonly ILog _log = LogFactory.GetLog<ProcessService>();
        private readonly MD5CryptoServiceProvider hashService = new MD5CryptoServiceProvider();
        /// <summary>
        /// Container built in the constructor; the converter and renderer fields below are resolved
        /// from it once and reused for every call.
        /// </summary>
        private IKernel _kernelNfe;
        /// <summary>
        /// Lookup table for NFC-e consultation URLs, keyed by a "UF_environment" string built in
        /// ObterUrlDeConsulta.
        /// </summary>
        private readonly TodasUrlsConsultaPorUfNFCe urlsConsulta = new TodasUrlsConsultaPorUfNFCe();
        private readonly IConversoresDeXml _conversorDeXmlDaNfe;
        private readonly ServicoDeLogomarcaDoEmitente _servicoDeLogomarca = new ServicoDeLogomarcaDoEmitente();
        private readonly IImpressaoDeDanfeDaNfe _impressaoDanfe;
        /// <summary>
        /// One XmlDocument shared by both DANFe methods; each reloads it with LoadXml before
        /// reading tpEmis, so it only holds the XML of the most recent call.
        /// </summary>
        private readonly XmlDocument _xmlDoc = new XmlDocument();

        /// <summary>
        /// Compared with the text of the first tpEmis element to detect EPEC contingency emission.
        /// </summary>
        private const string CONTIGENCIA_EPEC = "4";

        public ServicoDeDanfeCustomizado()
        {
            // Sets pt-BR culture on the thread that creates the service, so later number and date
            // formatting on that thread follows Brazilian conventions.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("pt-BR");
            // The converter module registers IConversoresDeXml; the remaining bindings provide the
            // SEFAZ communication, signing, validation and printing services these resolutions may
            // need.
            _kernelNfe = new StandardKernel(new ModuloDeConversorDeXml());
            _kernelNfe.Bind<IUrlDosServicos>().To<UrlDoServicos>();
            _kernelNfe.Bind<IAssinador>().To<Assinador>();
            _kernelNfe.Bind<IValidadorDeSchema>().To<ValidadorDeSchema>();
            _kernelNfe.Bind<IValidadorDeXmlDaNotaFiscal>().To<ValidadorDeXmlDaNotaFiscal>();
            _kernelNfe.Bind<IComunicadorDaSefazDaNotaFiscal>().To<ComunicadorDaSefazDaNotaFiscal>();
            _kernelNfe.Bind<IComunicadorBaseDaSefaz>().To<ComunicadorBaseDaSefaz>();
            _kernelNfe.Bind<IImpressaoDeDanfeDaNfe>().To<TaxOne.Nfe.Sefaz.Danfe.ImpressaoDeDanfeDaNfe>();

            _conversorDeXmlDaNfe = _kernelNfe.Get<IConversoresDeXml>();
            _impressaoDanfe = _kernelNfe.Get<IImpressaoDeDanfeDaNfe>();
        }

        public List<int> ObterLayouts(Entidade entidade)
        {
            // Keeps the first eight digits of the CNPJ after removing punctuation, so all branches
            // of the same company share this base.
            var cnpjBase = entidade.CNPJ.NoSimbols().SubStringInicioAte(8);
            var layouts = new List<int>();
            var settingcompany = DBInvOne.CreateObject<SettingCompany>();

            // The SQL strips dots, slashes and dashes from stored CNPJs the same way before
            // comparing the first eight characters; single quotes in the base are doubled so the
            // value stays inside the string literal.
            var query = ConvertExtension.ConvertSql(@"SELECT DISTINCT
                                         T0.[ID]
                                         FROM " + entidade.FullTableName() + @" T0
                                             INNER JOIN " + settingcompany.FullTableName() + @" T1
                                                ON T1.[CompanyId] = T0.[ID]
                                         WHERE LEFT(REPLACE(REPLACE(REPLACE(T0.[CNPJ], '.', ''), '/', ''), '-', ''), 8) = '" + (cnpjBase ?? string.Empty).Replace("'", "''") + @"'
                                         AND T1.[UsarDanfeCustomizado] = '1'
                                         AND T0.[CompanyDb] = T1.[CompanyDb]");


            // Each row yields one company ID whose setting row has UsarDanfeCustomizado = '1' and
            // the same CompanyDb; DISTINCT keeps each ID once.
            foreach (DataRow row in Connection.Instance.SqlServerQuery(query).Rows)
            {
                layouts.Add(ConvertExtentions.To<int>(row[0]));
            }

            return layouts;
        }

        /// <summary>
        /// Adds each default layout whose name is absent from layoutsDanfe, matching names exactly,
        /// so calling it again with the current layouts adds nothing new.
        /// </summary>
        public void AdicionarLayoutsDanfePadrao(int companyId, IEnumerable<LayoutImpressao> layoutsDanfe)
        {
            if (!layoutsDanfe.Any(c => c.Nome == "Modelo DANFe Retrato"))
            {
                AdicionarRetratoPadrao(companyId);
            }

            if (!layoutsDanfe.Any(c => c.Nome == "Modelo DANFe Retrato - Rastro"))
            {
                AdicionarRetratoRastroPadrao(companyId);
            }

            if (!layoutsDanfe.Any(c => c.Nome == "Modelo DANFe Paisagem"))
            {
                AdicionarPaisagemPadrao(companyId);
            }

            if (!layoutsDanfe.Any(c => c.Nome == "Modelo DANFe Retrato - Arma"))
            {
                AdicionarRetratoArma(companyId);
            }

            if (!layoutsDanfe.Any(c => c.Nome == "Modelo DANFe Paisagem - Veículos Novos"))
            {
                AdicionarPaisagemVeiculosNovos(companyId);
            }

            if (!layoutsDanfe.Any(c => c.Nome == "Modelo DANFe Paisagem Canhoto no Topo"))
            {
                AdicionarPaisagemCanhotoTopo(companyId);
            }

            if (!layoutsDanfe.Any(c => c.Nome == "Modelo DANFe Paisagem Tamanho Fixo"))
            {
                AdicionarPaisagemFixo(companyId);
            }

            if (!layoutsDanfe.Any(c => c.Nome == "Modelo DANFCe"))
            {
                AdicionarNfce(companyId);
            }

            if (!layoutsDanfe.Any(c => c.Nome == "Modelo DANFCe - Rastro"))
            {
                AdicionarNfceRastroPadrao(companyId);
            }
        }

        /// <summary>
        /// Of the layouts seeded here, only this portrait layout is marked Padrao, the flag
        /// ObterLayoutDanfePorProcess filters on.
        /// </summary>
        public void AdicionarRetratoPadrao(int companyId)
        {
            var layoutRetratoPadrao = CriarLayoutPadraoNfe(companyId);
            layoutRetratoPadrao.Arquivo = Resources.danfe_nfe400_retrato_simples_v001;
            layoutRetratoPadrao.Nome = "Modelo DANFe Retrato";
            layoutRetratoPadrao.NomeArquivo = "danfe_nfe400_retrato_simples_v001.frx";
            layoutRetratoPadrao.Padrao = true;

            layoutRetratoPadrao.Add();
        }

        public void AdicionarRetratoRastroPadrao(int companyId)
        {
            var layoutRetratoPadrao = CriarLayoutPadraoNfe(companyId);
            layoutRetratoPadrao.Arquivo = Resources.danfe_nfe400_retrato_simples_rastro_v001;
            layoutRetratoPadrao.Nome = "Modelo DANFe Retrato - Rastro";
            layoutRetratoPadrao.NomeArquivo = "danfe_nfe400_retrato_simples_rastro_v001.frx";
            layoutRetratoPadrao.Padrao = false;

            layoutRetratoPadrao.Add();
        }

        public void AdicionarRetratoArma(int companyId)
        {
            var layoutRetratoArma = CriarLayoutPadraoNfe(companyId);
            layoutRetratoArma.Arquivo = Resources.danfe_nfe400_retrato_simples_Arma_v001;
            layoutRetratoArma.Nome = "Modelo DANFe Retrato - Arma";
            layoutRetratoArma.NomeArquivo = "danfe_nfe400_retrato_simples_Arma_v001.frx";
            layoutRetratoArma.Padrao = false;
            layoutRetratoArma.Modelo = "55";
            layoutRetratoArma.Add();
        }

        public void AdicionarPaisagemPadrao(int companyId)
        {
            var layoutPaisagemPadrao = CriarLayoutPadraoNfe(companyId);
            layoutPaisagemPadrao.Arquivo = Resources.danfe_nfe400_paisagem_simples_v001;
            layoutPaisagemPadrao.Nome = "Modelo DANFe Paisagem";
            layoutPaisagemPadrao.NomeArquivo = "danfe_nfe400_paisagem_simples_v001.frx";
            layoutPaisagemPadrao.Padrao = false;

            layoutPaisagemPadrao.Add();
        }

        public void AdicionarPaisagemVeiculosNovos(int companyId)
        {
            var layoutPaisagemVeiculosNovos = CriarLayoutPadraoNfe(companyId);
            layoutPaisagemVeiculosNovos.Arquivo = Resources.danfe_nfe400_paisagem_simples_Veiculos_Novos_v001;
            layoutPaisagemVeiculosNovos.Nome = "Modelo DANFe Paisagem - Veículos Novos";
            layoutPaisagemVeiculosNovos.NomeArquivo = "danfe_nfe400_paisagem_simples_Veiculos_Novos_v001.frx";
            layoutPaisagemVeiculosNovos.Padrao = false;

            layoutPaisagemVeiculosNovos.Add();
        }

        public void AdicionarPaisagemFixo(int companyId)
        {
            var layoutPaisagemFixo = CriarLayoutPadraoNfe(companyId);
            layoutPaisagemFixo.Arquivo = Resources.danfe_nfe400_paisagem_Tamanho_Fixo;
            layoutPaisagemFixo.Nome = "Modelo DANFe Paisagem Tamanho Fixo";
            layoutPaisagemFixo.NomeArquivo = "danfe_nfe400_paisagem_Tamanho_Fixo.frx";
            layoutPaisagemFixo.Padrao = false;

            layoutPaisagemFixo.Add();
        }

        public void AdicionarPaisagemCanhotoTopo(int companyId)
        {
            var layoutPaisagemCanhotoTopo = CriarLayoutPadraoNfe(companyId);
            layoutPaisagemCanhotoTopo.Arquivo = Resources.danfe_nfe400_paisagem_canhoto_topo;
            layoutPaisagemCanhotoTopo.Nome = "Modelo DANFe Paisagem Canhoto no Topo";
            layoutPaisagemCanhotoTopo.NomeArquivo = "danfe_nfe400_paisagem_canhoto_topo.frx";
            layoutPaisagemCanhotoTopo.Padrao = false;

            layoutPaisagemCanhotoTopo.Add();
        }

        public void AdicionarNfce(int companyId)
        {
            var layoutNfce = CriarLayoutPadraoNfe(companyId);
            layoutNfce.Arquivo = Resources.danfe_nfce400;
            layoutNfce.Nome = "Modelo DANFCe";
            layoutNfce.NomeArquivo = "danfe_nfce400.frx";
            layoutNfce.Padrao = false;
            // Overrides the model 55 set by CriarLayoutPadraoNfe, so this layout is only picked
            // for NFC-e processes.
            layoutNfce.Modelo = "65";

            layoutNfce.Add();
        }

        public void AdicionarNfceRastroPadrao(int companyId)
        {
            var layoutRetratoPadrao = CriarLayoutPadraoNfe(companyId);
            layoutRetratoPadrao.Arquivo = Resources.danfe_nfce400_rastro;
            layoutRetratoPadrao.Nome = "Modelo DANFCe - Rastro";
            layoutRetratoPadrao.NomeArquivo = "danfe_nfe400_rastro.frx";
            layoutRetratoPadrao.Padrao = false;
            layoutRetratoPadrao.Modelo = "65";

            layoutRetratoPadrao.Add();
        }

        /// <summary>
        /// Shared base for every seeded layout: no file path, current timestamp, owning company,
        /// Original flag and model 55; callers fill in content, name and default flag and then call
        /// Add.
        /// </summary>
        public LayoutImpressao CriarLayoutPadraoNfe(int companyId)
        {
            var layoutImpressao = DBInvOne.CreateObject<LayoutImpressao>();
            layoutImpressao.CaminhoArquivo = string.Empty;
            layoutImpressao.DataAdicao = DateTime.Now;
            layoutImpressao.EntidadeId = companyId;
            layoutImpressao.Original = true;
            layoutImpressao.Modelo = "55";

            return layoutImpressao;
        }

        /// <summary>
        /// Runs only for companies whose settings have UsarDanfeCustomizado true; with none it
        /// returns without touching the database.
        /// </summary>
        public void AtualizarLayouts(string companyDb)
        {
            var companys = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.UsarDanfeCustomizado, true));
            if (companys.IsEmpty())
            {
                return;
            }

            AlterarLayoutSemDeletarPadrao(companys);
        }

        /// <summary>
        /// Two passes: first refresh stored default layouts whose content differs from the embedded
        /// resources, then add any default layouts a company lacks.
        /// </summary>
        public void AlterarLayoutSemDeletarPadrao(IEnumerable<SettingCompany> companyId)
        {
            var companyIds = companyId.Select(x => x.CompanyId);
            // Name-to-bytes pairs for the nine default layouts; the names double as the lookup key
            // in both passes.
            var danfes = PegarLayoutsPadrao();

            var layouts = PegarLayoutsPadraoBanco(companyIds, danfes);
            foreach (var layout in layouts)
            {
                // The database query filtered on these names, so each loaded layout finds its pair
                // here.
                var layoutAEditar = danfes.FirstOrDefault(x => x.Key.Equals(layout.Nome));
                // Layouts whose stored bytes already hash equal to the resource are left
                // untouched, so their DataAdicao is not changed.
                if (HashServiceComparer.CompareHashBetweenContent(layout.Arquivo, layoutAEditar.Value))
                {
                    continue;
                }

                layout.Arquivo = layoutAEditar.Value;
                layout.DataAdicao = DateTime.Now;
                layout.Update();
            }

            foreach (var company in companyId)
            {
                // Reuses the list loaded before the update loop, filtered per company; any default
                // name missing from it is inserted by AdicionarLayoutsDanfePadrao.
                AdicionarLayoutsDanfePadrao(company.CompanyId, layouts.Where(x => x.EntidadeId == company.CompanyId));
            }
        }

        #region Privados layout danfes
        /// <summary>
        /// Loads layouts whose company is in companyId and whose name is one of the default names;
        /// layouts the user created under other names are not loaded.
        /// </summary>
        private static List<LayoutImpressao> PegarLayoutsPadraoBanco(IEnumerable<int> companyId, List<KeyValuePair<string, byte[]>> danfes)
        {
            var nome = danfes.Select(x => x.Key).ToList();

            var layoutImpressao = DBInvOne.CreateObject<LayoutImpressao>();
            var query = new TableQuery(layoutImpressao, true, "T0");
            query.Where.Add(new QueryParam(layoutImpressao.Collumns[LayoutImpressao.FieldsName.EntidadeId], eCondition.In, companyId));
            query.Where.Add(new QueryParam(layoutImpressao.Collumns[LayoutImpressao.FieldsName.Nome], eCondition.In, nome));

            var layouts = layoutImpressao.FillCollection<LayoutImpressao>(query);
            return layouts;
        }

        private static List<KeyValuePair<string, byte[]>> PegarLayoutsPadrao()
        {
            var danfes = new List<KeyValuePair<string, byte[]>>
            {
               new KeyValuePair<string, byte[]>("Modelo DANFe Retrato", Resources.danfe_nfe400_retrato_simples_v001),
               new KeyValuePair<string, byte[]>("Modelo DANFe Retrato - Rastro", Resources.danfe_nfe400_retrato_simples_rastro_v001),
               new KeyValuePair<string, byte[]>("Modelo DANFe Paisagem", Resources.danfe_nfe400_paisagem_simples_v001),
               new KeyValuePair<string, byte[]>("Modelo DANFe Retrato - Arma", Resources.danfe_nfe400_retrato_simples_Arma_v001),
               new KeyValuePair<string, byte[]>("Modelo DANFe Paisagem - Veículos Novos", Resources.danfe_nfe400_paisagem_simples_Veiculos_Novos_v001),
               new KeyValuePair<string, byte[]>("Modelo DANFe Paisagem Canhoto no Topo", Resources.danfe_nfe400_paisagem_canhoto_topo),
               new KeyValuePair<string, byte[]>("Modelo DANFe Paisagem Tamanho Fixo", Resources.danfe_nfe400_paisagem_Tamanho_Fixo),
               new KeyValuePair<string, byte[]>("Modelo DANFCe", Resources.danfe_nfce400),
               new KeyValuePair<string, byte[]>("Modelo DANFCe - Rastro", Resources.danfe_nfce400_rastro)
            };
            return danfes;
        }
        #endregion

        /// <summary>
        /// Returns the path of the customized DANFe PDF, rendering it only when the file is absent
        /// or forcarGravacaoDoArquivo is true.
        /// </summary>
        public string ObterFileNameDanfeCustomizada(Process process, string xml, SettingCompany settingCompany, bool forcarGravacaoDoArquivo = false)
        {
            // Without an access key the batch ID is left-padded with zeros to the 44-character key
            // length, e.g. BatchId 123 becomes 41 zeros followed by "123".
            var chaveDeAcesso = string.IsNullOrEmpty(process.KeyNfe) ? process.BatchId.ToString().PadLeft(44, '0') : process.KeyNfe;
            var local = settingCompany.ObterCaminhoDoDanfe(chaveDeAcesso + ".pdf", process.DataDeAutorizacao, true);
            if (File.Exists(local) && !forcarGravacaoDoArquivo)
            {
                return local;
            }
            _xmlDoc.LoadXml(xml);
            // Only the first tpEmis element is read; without one, the empty string never matches
            // the EPEC value.
            var tpEmis = _xmlDoc.GetElementsByTagName("tpEmis")[0]?.InnerText ?? string.Empty;
            var notaFiscal = _conversorDeXmlDaNfe.ObterConversorPara("PL_009k_NT2023_001_v120").ObterNotaFiscalDoXmlAutorizado(xml);
            if (tpEmis == CONTIGENCIA_EPEC)
            {
                // Under EPEC the protocol from the XML is replaced with the latest non-blank one
                // recorded for the AuthorizedEpec status; when none is found the XML value stays.
                var protocolo = ObterUltimoProtocolo(process.BatchId, ProcessStatusEnum.AuthorizedEpec);
                if (!string.IsNullOrEmpty(protocolo))
                {
                    notaFiscal.infProt_nProt = protocolo;
                }
            }

            // Throws when the company has no default layout for the process model, so no PDF is
            // written in that case.
            var layout = ObterLayoutDanfePorProcess(process);
            var stream = ObterLayoutDanfePadrao(layout);
            // Must run before rendering so each duplicate carries its page number.
            InserirPaginacaoDeDuplicatas(notaFiscal);
            var parametrosDeImpressao = new ParametrosDeImpressao()
            {
                NotaFiscalEletronica = notaFiscal
            };

            var entidade = DBTaxOne.GetByKey<Entidade>(process.CompanyId, "Entidades");
            // The company's stored image is applied first; PreencherLogomarcaDefinidaPeloUsuario
            // then replaces it when a user-defined logo exists.
            var logo = ObterLogo(entidade.ImageArchiveId);
            notaFiscal.CodigoStatus = ObterStatusDaNfe(process);
            if (logo != null)
            {
                notaFiscal.emit_logo = logo.File.ToArray();
            }

            PreencherLogomarcaDefinidaPeloUsuario(process, settingCompany, notaFiscal);

            if (process.ModelId == "65")
            {
                // Computed before ide_tpAmb is overwritten below, so the lookup uses the
                // environment read from the XML.
                notaFiscal.infUrlConsultaNfce = ObterUrlDeConsulta(notaFiscal);
            }

            // The printed environment comes from the company settings, not from the XML.
            notaFiscal.ide_tpAmb = settingCompany.EnviromentId.To<short>();

            // DPI adjustment applies only when the setting is on and sending is not done through
            // the service.
            var ajustarDpiNoPdf = settingCompany.AjustarDpiNoPdf && !settingCompany.EnvioViaServico;
            local = _impressaoDanfe.GerarDanfe(local, stream, parametrosDeImpressao, ajustarDpiNoPdf);

            // For NFC-e contingency a second copy, suffixed "_Estab", is rendered with the
            // establishment flag set; parametrosDeImpressao holds the same notaFiscal object, so
            // the flag reaches this render.
            if (process.IsEmissaoContigenciaNfce())
            {
                notaFiscal.infEmissaoParaEstabelecimento = true;
                // A fresh stream is built from the layout instead of reusing the one already
                // passed to the first GerarDanfe call.
                stream = ObterLayoutDanfePadrao(layout);
                var localEstabelecimento = settingCompany.ObterCaminhoDoDanfe(chaveDeAcesso + "_Estab.pdf", process.DataDeAutorizacao, true);
                _impressaoDanfe.GerarDanfe(localEstabelecimento, stream, parametrosDeImpressao, ajustarDpiNoPdf);
            }

            // Always the customer copy's path; the establishment copy's path is not returned.
            return local;
        }

        public void PreencherLogomarcaDefinidaPeloUsuario(Process process, SettingCompany settingCompany, NotaFiscalEletronica notaFiscal)
        {
            // A null result keeps whatever logo is already on the invoice.
            var logomarcaDefinidaPeloUsuario = _servicoDeLogomarca.ObterLogomarcaDefinidaPeloUsuario(process, settingCompany);

            if (logomarcaDefinidaPeloUsuario == null)
            {
                return;
            }

            notaFiscal.emit_logo = logomarcaDefinidaPeloUsuario;
        }

        /// <summary>
        /// Returns the first archive with that ID, or null when none exists.
        /// </summary>
        private Archive ObterLogo(int archiveId)
        {
            var archive = DBTaxOne.CreateObject<Archive>();
            var queryCompany = new TableQuery(archive, false);
            queryCompany.Where.Add(new QueryParam(archive.Collumns[Archive.FieldsName.Id], archiveId));

            return archive.FillCollection<Archive>(queryCompany).FirstOrDefault();
        }

        /// <summary>
        /// A given layout is read from its stored bytes; with no layout the embedded portrait file
        /// is used, or the landscape one when paisagem is true.
        /// </summary>
        public MemoryStream ObterLayoutDanfePadrao(LayoutImpressao layoutImpressao = null, bool paisagem = false)
        {
            return layoutImpressao != null ? ObterLayoutDanfePadraoDoBanco(layoutImpressao) : ObterLayoutDanfePadraoDosResources(paisagem ? "danfe_nfe400_paisagem_simples_v001.frx" : "danfe_nfe400_retrato_simples_v001.frx");
        }

        private static MemoryStream ObterLayoutDanfePadraoDosResources(string arquivo)
        {
            // Matches by substring of the manifest resource name, which includes the namespace
            // prefix; exactly one match is required, otherwise an exception names the file or the
            // match count.
            var listaResources = Assembly.GetExecutingAssembly().GetManifestResourceNames().Where(c => c.Contains(arquivo)).ToList();
            if (!listaResources.Any())
            {
                throw new Exception("Não foi encontrado arquivo com o nome [" + arquivo + "]");
            }

            if (listaResources.Count > 1)
            {
                throw new Exception($"Foram encontrados [{listaResources.Count}] arquivos de recurso com o nome [{arquivo}]");
            }

            var recurso = Assembly.GetExecutingAssembly().GetManifestResourceStream(listaResources[0].ToString(CultureInfo.InvariantCulture));
            // Copies the whole resource into a MemoryStream positioned at the start.
            return new MemoryStream(new BinaryReader(recurso).ReadBytes(recurso.Length.To<int>()));
        }

        private MemoryStream ObterLayoutDanfePadraoDoBanco(LayoutImpressao layoutImpressao)
        {
            // Wraps the stored bytes and copies them into a new MemoryStream, so the renderer gets
            // a stream positioned at zero.
            var arquivoDoLayout = new MemoryStream(layoutImpressao.Arquivo);
            return new MemoryStream(new BinaryReader(arquivoDoLayout).ReadBytes(arquivoDoLayout.Length.To<int>()));
        }

        /// <summary>
        /// Requires a layout with the process's company, Padrao true and the process's model; takes
        /// the first if several match and throws if none does.
        /// </summary>
        public LayoutImpressao ObterLayoutDanfePorProcess(Process process)
        {
            var layoutImpressao = DBInvOne.CreateObject<LayoutImpressao>();
            var queryLayout = new TableQuery(layoutImpressao, false);
            queryLayout.Where.Add(new QueryParam(layoutImpressao.Collumns[LayoutImpressao.FieldsName.EntidadeId], process.CompanyId));
            queryLayout.Where.Add(new QueryParam(layoutImpressao.Collumns[LayoutImpressao.FieldsName.Padrao], true));
            queryLayout.Where.Add(new QueryParam(layoutImpressao.Collumns[LayoutImpressao.FieldsName.Modelo], process.ModelId));

            var layout = layoutImpressao.FillCollection<LayoutImpressao>(queryLayout).FirstOrDefault();
            if (layout == null)
            {
                throw new Exception("Não foi encontrado layout DANFe customizado para a entidade selecionada.");
            }

            return layout;
        }

        public string ObterXmlAutorizadoDaProcess(SettingCompany settingCompany, Process process)
        {
            // Prefers the compressed XML stored on the process; the file on disk is read only when
            // that unzips to null or empty.
            var xml = process.XmlSefaz.UnZipStr();
            if (!string.IsNullOrEmpty(xml))
            {
                return xml;
            }

            var file = ObterNomeDoArquivo(process, settingCompany);
            if (!File.Exists(file))
            {
                // The message uses KeyNfe; the file looked for is procNFe followed by the key and
                // ".xml" under the company's SEFAZ XML folder.
                throw new Exception("Não encontrado XML de autorização para o documento " + process.KeyNfe + ".");
            }

            xml = File.ReadAllText(file);

            return xml;
        }

        private string ObterNomeDoArquivo(Process process, SettingCompany settingCompany)
        {
            return settingCompany.ObterCaminhoDoXmlSefaz("procNFe" + process.KeyNfe + ".xml", process.DataDeAutorizacao, false);
        }


        /// <summary>
        /// Same flow as ObterFileNameDanfeCustomizada but uses the embedded layouts instead of the
        /// company's stored layout, and names the file from KeyNfe without the batch-ID fallback.
        /// </summary>
        public string ObterFileNameDanfePadraoInvent(Process process, string xml, SettingCompany settingCompany, bool paisagem, bool forcarGravacaoDoArquivo = false)
        {
            var local = settingCompany.ObterCaminhoDoDanfe(process.KeyNfe + ".pdf", process.DataDeAutorizacao, true);
            if (File.Exists(local) && !forcarGravacaoDoArquivo)
            {
                return local;
            }

            _xmlDoc.LoadXml(xml);
            var tpEmis = _xmlDoc.GetElementsByTagName("tpEmis")[0]?.InnerText ?? string.Empty;
            var notaFiscal = _conversorDeXmlDaNfe.ObterConversorPara("PL_009k_NT2023_001_v120").ObterNotaFiscalDoXmlAutorizado(xml);
            if (tpEmis == CONTIGENCIA_EPEC)
            {
                var protocolo = ObterUltimoProtocolo(process.BatchId, ProcessStatusEnum.AuthorizedEpec);
                if (!string.IsNullOrEmpty(protocolo))
                {
                    notaFiscal.infProt_nProt = protocolo;
                }
            }

            // For NFC-e the QR code side-layout setting is copied to the invoice and the
            // consultation URL is resolved before ide_tpAmb is replaced below.
            if (process.ModelId == "65")
            {
                notaFiscal.infLateralQrCode = settingCompany.LayoutLateralQrCode;
                notaFiscal.infUrlConsultaNfce = ObterUrlDeConsulta(notaFiscal);
            }

            // NFC-e always prints with the embedded danfe_nfce400.frx; other models use the
            // portrait or landscape resource according to paisagem.
            var stream = process.ModelId == "65" ? ObterLayoutDanfePadraoDosResources("danfe_nfce400.frx") : ObterLayoutDanfePadrao(null, paisagem);
            InserirPaginacaoDeDuplicatas(notaFiscal);
            var parametrosDeImpressao = new ParametrosDeImpressao()
            {
                NotaFiscalEletronica = notaFiscal,
                LayoutLateralQrCode = settingCompany.LayoutLateralQrCode
            };

            var entidade = DBTaxOne.GetByKey<Entidade>(process.CompanyId, "Entidades");
            var logo = ObterLogo(entidade.ImageArchiveId);
            notaFiscal.CodigoStatus = ObterStatusDaNfe(process);
            if (logo != null)
            {
                notaFiscal.emit_logo = logo.File.ToArray();
            }

            PreencherLogomarcaDefinidaPeloUsuario(process, settingCompany, notaFiscal);

            notaFiscal.ide_tpAmb = settingCompany.EnviromentId.To<short>();

            var ajustarDpiNoPdf = settingCompany.AjustarDpiNoPdf && !settingCompany.EnvioViaServico;
            local = _impressaoDanfe.GerarDanfe(local, stream, parametrosDeImpressao, ajustarDpiNoPdf);

            if (process.IsEmissaoContigenciaNfce())
            {
                notaFiscal.infEmissaoParaEstabelecimento = true;
                // Rebuilds the stream with the same rule as the first render for the "_Estab"
                // copy.
                stream = process.ModelId == "65" ? ObterLayoutDanfePadraoDosResources("danfe_nfce400.frx") : ObterLayoutDanfePadrao(null, paisagem);
                var localEstabelecimento = settingCompany.ObterCaminhoDoDanfe(process.KeyNfe + "_Estab.pdf", process.DataDeAutorizacao, true);
                _impressaoDanfe.GerarDanfe(localEstabelecimento, stream, parametrosDeImpressao, ajustarDpiNoPdf);
            }

            return local;
        }

        private string ObterUrlDeConsulta(NotaFiscalEletronica notaFiscal)
        {
            // Builds the key from the invoice's UF code and environment, e.g. a UF code rendered
            // as "35" with environment 2 gives "35_2".
            return urlsConsulta.ObterUrl(string.Format("{0}_{1}", notaFiscal.ide_cUF.ParseToString(), notaFiscal.ide_tpAmb));
        }

        #region Paginação

        /// <summary>
        /// Numbers pages from 1 in blocks of six duplicates: indices 0–5 get page 1, 6–11 page 2,
        /// so with 13 duplicates the last one gets page 3; an empty list changes nothing.
        /// </summary>
        private void InserirPaginacaoDeDuplicatas(NotaFiscalEletronica notaFiscal)
        {
            int maximoDeDuplicataPorPagina = 6;
            int numeroDaPagina = 0;
            for (int i = 0; i < notaFiscal.Duplicatas.Count; i++)
            {
                if (i % maximoDeDuplicataPorPagina == 0)
                {
                    numeroDaPagina++;
                }
                notaFiscal.Duplicatas[i].PaginaDanfe = numeroDaPagina;
            }
        }

        #endregion

        #region Status DANFE
        /// <summary>
        /// Maps the process status to the code printed on the DANFe; EPEC authorization counts as
        /// authorized, and any status without its own case falls back to "NDFN".
        /// </summary>
        private string ObterStatusDaNfe(Process process)
        {
            switch (process.StatusIdEnum)
            {
                case ProcessStatusEnum.None:
                    return "NDFN";
                case ProcessStatusEnum.AuthorizedEpec:
                case ProcessStatusEnum.Authorized:
                    return "AUTR";
                case ProcessStatusEnum.Rejected:
                    return "REJT";
                case ProcessStatusEnum.Canceled:
                    return "CANC";
                default:
                    return "NDFN";
            }
        }
        #endregion

        #region Protocolo
        /// <summary>
        /// Searches the history of the batch for entries with the given status and returns the most
        /// recent non-blank protocol number by DateAdd, or an empty string when there is none.
        /// </summary>
        private string ObterUltimoProtocolo(long batchId, ProcessStatusEnum status)
        {
            var processHist = DBInvOne.CreateObject<ProcessHist>();
            var query = new TableQuery(processHist, true, "T0");
            query.Where.Add(new QueryParam(processHist.Collumns[ProcessHist.FieldsName.BatchId], batchId));
            query.Where.Add(new QueryParam(processHist.Collumns[ProcessHist.FieldsName.StatusId], status));
            var processHists = processHist.FillCollection<ProcessHist>(query);

            if (!processHists.Any())
            {
                return string.Empty;
            }

            // Sorting ascending by date and taking the last match yields the newest entry that has
            // a protocol number.
            var protocolo = processHists
                    .OrderBy(c => c.DateAdd)
                    .LastOrDefault(c => !string.IsNullOrWhiteSpace(c.ProtocolNumber));

            return (protocolo ?? new ProcessHist()).ProtocolNumber ?? string.Empty;
        }
        #endregion
    }
}
