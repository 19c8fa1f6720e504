/*
 * Downloads the tax classification table from a remote service and stores it locally, and answers
 * rate lookups against the stored rate tables. ObterArquivo loads the entity's certificate,
 * fetches the JSON over a client-certificate connection and hands it to CadastrarPorArquivo. That
 * method replaces every stored TributacaoCclass header and line inside one transaction.
 * ObterRegraDeTributacao and ObterConfiguracaoDeAliquota read that data together with the
 * TipoDeAliquota and Aliquota tables. ObterConfiguracaoDeAliquota picks rates by NCM first, then
 * by item, then the default, each limited to active rows whose validity window covers the server
 * date.
 */
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Processes.DeterminacaoCclass.JsonTributacao;
using InvoiceOne.DI.Processes.RegrasDeTributo;
using Newtonsoft.Json;
using Nampula.DI;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes.DeterminacaoCclass
{
    public class ServicoTributacaoCclass
    {
        /// <summary>
        /// Loads the certificate that ObterArquivo uses to authenticate the download.
        /// </summary>
        private readonly ServicoDoCertificado _servicoDoCertificado = new ServicoDoCertificado();

        /// <summary>
        /// Stores a rate type under the caller's code, which becomes its Id rather than a generated
        /// key.
        /// </summary>
        public void AddTipoAliquota(int codigo, string descricao)
        {
            var tipoAliquota = DBInvOne.CreateObject<TipoDeAliquota>();
            tipoAliquota.Id = codigo;
            tipoAliquota.Descricao = descricao;

            tipoAliquota.Add();
        }

        /// <summary>
        /// Runs the whole refresh for one entity: certificate, download, then replacement of the
        /// stored classification data.
        /// </summary>
        public void ObterArquivo(int entidadeId)
        {
            var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidadeId);

            string arquivoConfig = ObterArquivoConfig(certificado);

            // An empty result covers both a missing response and an empty body, and it stops the
            // run before any stored data is removed.
            if (string.IsNullOrEmpty(arquivoConfig))
            {
                throw new Exception("Arquivo .json para configuração não encontrado!");
            }

            CadastrarPorArquivo(arquivoConfig);

        }

        private string ObterArquivoConfig(X509Certificate2 certificado)
        {
            // The base address comes from the appSettings key when it is present, otherwise from
            // the built-in default.
            var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["InvoiceOne_DI_Svrs_CffApi"] ?? "https://cff.svrs.rs.gov.br/api/v1");

            // The entity's certificate is sent as the TLS client certificate, so the call depends
            // on CarregarCertificadoMais returning one.
            client.ClientCertificates = new X509CertificateCollection(new X509Certificate[] { certificado });

            var request = new RestRequest("/consultas/classTrib", Method.GET)
            {
                RequestFormat = DataFormat.Json,
                JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer(),
            };
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Accept", "*/*");

            // Returns the body as text without checking the status code, so any body the server
            // sends goes on to deserialization.
            return client.Get(request)?.Content ?? string.Empty;
        }

        /// <summary>
        /// Replaces all stored classification headers and lines with the content of the JSON array,
        /// keeping only lines flagged for NF-e or NFC-e.
        /// </summary>
        public void CadastrarPorArquivo(string json)
        {
            // Pairs each tributacao with each of its lines, drops lines that fail
            // AplicaAoDocumento, then keeps the first pair per CST. The result has one entry per
            // CST that has at least one applicable line. For example, a CST whose lines are all
            // flagged for neither document disappears entirely. If two tributacao objects share a
            // CST, only the first one in JSON order that has an applicable line is kept.
            List<(Tributacao Tributacao, ClassificacaoTributaria Linha)> lista = JsonConvert
                .DeserializeObject<List<Tributacao>>(json)
                .SelectMany(t => t.classificacoesTributarias, (t, l) => (Tributacao: t, Linha: l))
                .Where(x => AplicaAoDocumento(x.Linha))
                .GroupBy(x => x.Tributacao.CST)
                .Select(g => g.First())
                .ToList();

            // Removal and insertion share one transaction, and Complete is reached only after
            // every remove and add has run without throwing.
            using (var trans = TransManager.GetTrans())
            {
                // Clears every existing header and line before inserting, so the table ends up
                // holding only what this JSON contains.
                RemoverAliquotasConfiguradas();
                foreach (var item in lista)
                {
                    // The description is passed through MaxLength(300) before it is stored, as is
                    // the line description below.
                    var tributacao = DBInvOne.CreateObject<TributacaoCclass>();
                    tributacao.CST = item.Tributacao.CST;
                    tributacao.DescricaoCST = item.Tributacao.DescricaoCST.MaxLength(300);
                    tributacao.IndIBSCBS = item.Tributacao.IndIBSCBS;
                    tributacao.IndRedBC = item.Tributacao.IndRedBC;
                    tributacao.IndRedAliq = item.Tributacao.IndRedAliq;
                    tributacao.IndTransfCred = item.Tributacao.IndTransfCred;
                    tributacao.IndDif = item.Tributacao.IndDif;
                    tributacao.IndAjusteCompet = item.Tributacao.IndAjusteCompet;
                    tributacao.IndIBSCBSMono = item.Tributacao.IndIBSCBSMono;
                    tributacao.IndCredPresIBSZFM = item.Tributacao.IndCredPresIBSZFM;
                    tributacao.Add();

                    // Walks the full list of lines again, not the single pair kept by the
                    // grouping, so every applicable line of the chosen tributacao is stored.
                    foreach (var classificacao in item.Tributacao.classificacoesTributarias)
                    {
                        if (!AplicaAoDocumento(classificacao))
                            continue;

                        var tributacaoLinha = DBInvOne.CreateObject<TributacaoCclassLinha>();
                        // Reads tributacao.Id after Add, so each line is linked to the key the
                        // header holds once it has been added.
                        tributacaoLinha.TributacaoId = tributacao.Id;
                        tributacaoLinha.cClassTrib = classificacao.cClassTrib;
                        tributacaoLinha.DescricaoClassTrib = classificacao.DescricaoClassTrib.MaxLength(300);
                        // The reduction percentages are converted to decimal through an object
                        // cast and the To<decimal> extension.
                        tributacaoLinha.pRedIBS = ((object)classificacao.pRedIBS).To<decimal>();
                        tributacaoLinha.pRedCBS = ((object)classificacao.pRedCBS).To<decimal>();
                        tributacaoLinha.IndRedutorBC = classificacao.IndRedutorBC;
                        tributacaoLinha.IndTribRegular = classificacao.IndTribRegular;
                        tributacaoLinha.IndCredPresOper = classificacao.IndCredPresOper;
                        tributacaoLinha.IndEstornoCred = classificacao.IndEstornoCred;
                        tributacaoLinha.TipoAliquota = classificacao.TipoAliquota;
                        tributacaoLinha.Add();
                    }
                }
                trans.Complete();
            }
        }

        /// <summary>
        /// A line applies when either the NF-e or the NFC-e flag is set, and this same test is used
        /// both in the grouping and in the insert loop.
        /// </summary>
        private static bool AplicaAoDocumento(ClassificacaoTributaria classificacaoTributaria) =>
            classificacaoTributaria.IndNFe || classificacaoTributaria.IndNFCe;

        /// <summary>
        /// Loads every header and every line, because both lookups are called with their defaults
        /// and so have no filter, then removes them one by one.
        /// </summary>
        void RemoverAliquotasConfiguradas()
        {
            var tributacoes = ObterTributacaoCclass();
            var tributacoesLinhas = ObterTributacaoCclassLinha();

            foreach (var tributacao in tributacoes)
            {
                tributacao.Remove();
            }

            foreach (var tributacaoLinha in tributacoesLinhas)
            {
                tributacaoLinha.Remove();
            }
        }

        /// <summary>
        /// Rate-by-item rows of one rate type, optionally narrowed to one item code; an empty code
        /// returns all items of that type.
        /// </summary>
        public List<AliquotaItem> ObterAliquotaItem(int aliquotaId, string codigoItem = "")
        {
            var aliquota = DBInvOne.CreateObject<AliquotaItem>();
            var tq = new TableQuery(aliquota);
            tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaItem.FieldsName.TipoAliquotaId], aliquotaId));

            if (!string.IsNullOrEmpty(codigoItem))
            {
                tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaItem.FieldsName.ItemCode], codigoItem));
            }

            return aliquota.FillCollection<AliquotaItem>(tq).ToList();
        }

        /// <summary>
        /// Same as ObterAliquotaItem but keyed by NCM code; an empty NCM returns every row of the
        /// type.
        /// </summary>
        public List<AliquotaNcm> ObterAliquotaNcm(int aliquotaId, string codigoNcm = "")
        {
            var aliquota = DBInvOne.CreateObject<AliquotaNcm>();
            var tq = new TableQuery(aliquota);
            tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaNcm.FieldsName.TipoAliquotaId], aliquotaId));

            if (!string.IsNullOrEmpty(codigoNcm))
            {
                tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaNcm.FieldsName.NcmCode], codigoNcm));
            }

            return aliquota.FillCollection<AliquotaNcm>(tq).ToList();
        }

        /// <summary>
        /// All per-NBS rows of one rate type, unfiltered by date or active flag.
        /// </summary>
        public List<AliquotaNbs> ObterAliquotaNbs(int aliquotaId)
        {
            var aliquota = DBInvOne.CreateObject<AliquotaNbs>();
            var tq = new TableQuery(aliquota);
            tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaNbs.FieldsName.TipoAliquotaId], aliquotaId));

            return aliquota.FillCollection<AliquotaNbs>(tq).ToList();
        }

        /// <summary>
        /// All default rows of one rate type, unfiltered by date or active flag, unlike the
        /// overload that takes a date.
        /// </summary>
        public List<AliquotaPadrao> ObterAliquotaPadrao(int aliquotaId)
        {
            var aliquota = DBInvOne.CreateObject<AliquotaPadrao>();
            var tq = new TableQuery(aliquota);
            tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaPadrao.FieldsName.TipoAliquotaId], aliquotaId));

            return aliquota.FillCollection<AliquotaPadrao>(tq).ToList();
        }

        /// <summary>
        /// Every stored rate type, unfiltered.
        /// </summary>
        public List<TipoDeAliquota> ObterTipoDeAliquota()
        {
            var padrao = DBInvOne.CreateObject<TipoDeAliquota>();
            var tq = new TableQuery(padrao);
            return padrao.FillCollection<TipoDeAliquota>(tq).ToList();
        }

        /// <summary>
        /// Looks a rate type up by its Id and returns null when none matches.
        /// </summary>
        public TipoDeAliquota ObterTipoDeAliquota(int codigo)
        {
            var padrao = DBInvOne.CreateObject<TipoDeAliquota>();
            var tq = new TableQuery(padrao);
            tq.Where.Add(new QueryParam(padrao.Collumns[TipoDeAliquota.FieldsName.Id], codigo));
            return padrao.FillCollection<TipoDeAliquota>(tq).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Headers for one CST, or all headers when codigoCst is null or empty.
        /// </summary>
        public List<TributacaoCclass> ObterTributacaoCclass(string codigoCst = "")
        {
            var tribCcLass = DBInvOne.CreateObject<TributacaoCclass>();
            var tq = new TableQuery(tribCcLass);

            if (!string.IsNullOrEmpty(codigoCst))
            {
                tq.Where.Add(new QueryParam(tribCcLass.Collumns[TributacaoCclass.FieldsName.CST], codigoCst));
            }

            return tribCcLass.FillCollection<TributacaoCclass>(tq).ToList();
        }

        /// <summary>
        /// The header Id filter runs in the query only when it is positive, while the class code is
        /// filtered in memory after loading. With Id 0 every line is loaded and then matched on
        /// cClassTrib alone.
        /// </summary>
        public List<TributacaoCclassLinha> ObterTributacaoCclassLinha(int tirbutacaId = 0, string ccLass = "")
        {
            var tribCcLassLinha = DBInvOne.CreateObject<TributacaoCclassLinha>();
            var tq = new TableQuery(tribCcLassLinha);

            if (tirbutacaId > 0)
            {
                tq.Where.Add(new QueryParam(tribCcLassLinha.Collumns[TributacaoCclassLinha.FieldsName.TributacaoId], tirbutacaId));
            }

            return tribCcLassLinha.FillCollection<TributacaoCclassLinha>(tq)
                .Where(l => string.IsNullOrEmpty(ccLass) || l.cClassTrib == ccLass)
                .ToList();
        }

        /// <summary>
        /// Loads every header and attaches its lines, running one line query per header.
        /// </summary>
        public List<TributacaoCclass> ObterToDasAsClassificacoes()
        {
            var tribCcLass = DBInvOne.CreateObject<TributacaoCclass>();
            var tq = new TableQuery(tribCcLass);

            var regras = tribCcLass.FillCollection<TributacaoCclass>(tq).ToList(); ;

            foreach (var regra in regras)
            {
                // Each header gets a new list before its lines are added, so anything already on
                // ClassificacoesTributarias is discarded.
                regra.ClassificacoesTributarias = new List<TributacaoCclassLinha>();

                var regraLinha = ObterTributacaoCclassLinha(regra.Id);

                regra.ClassificacoesTributarias.AddRange(regraLinha);
            }

            return regras;
        }

        /// <summary>
        /// Finds the header for the CST derived from the class code, then the matching line under
        /// it. It never returns null: missing parts come back as new empty objects.
        /// </summary>
        public TributacaoCclass ObterRegraDeTributacao(string codigoCclass)
        {
            // The CST key is codigoCclass cut by MaxLength(3), so the header is found by that
            // prefix while the line is still matched on the full code.
            string cst = codigoCclass.MaxLength(3);

            var tribCcLass = DBInvOne.CreateObject<TributacaoCclass>();
            var tq = new TableQuery(tribCcLass);
            tq.Where.Add(new QueryParam(tribCcLass.Collumns[TributacaoCclass.FieldsName.CST], cst));

            var regra = tribCcLass.FillCollection<TributacaoCclass>(tq).ToList().FirstOrDefault();
            if (regra == null)
            {
                // With no header the Id stays 0, and ObterTributacaoCclassLinha then searches
                // lines under every header for codigoCclass.
                regra = new TributacaoCclass();
                regra.Id = 0;
            }

            var regraLinha = ObterTributacaoCclassLinha(regra.Id, codigoCclass);

            regra.RegraDeTributacaoLinha = regraLinha.FirstOrDefault() ?? new TributacaoCclassLinha();

            return regra;
        }

        /// <summary>
        /// Resolves a configured value first as a numeric Id taken from its leading digits, then as
        /// an exact description.
        /// </summary>
        public TipoDeAliquota ObterTipoDeAliquota(string tipoAliquota)
        {
            if (string.IsNullOrEmpty(tipoAliquota))
            {
                return null;
            }

            // Keeps only the leading run of digits, so "12 - Reduzida" yields "12", while
            // "Reduzida" yields an empty string that fails TryParse.
            var soNumeros = new string(tipoAliquota.TakeWhile(char.IsDigit).ToArray());

            // A digit run too long for int also fails TryParse, and the lookup then falls through
            // to the description match.
            if (int.TryParse(soNumeros, out var codigoAliquota))
            {
                var tipo = ObterTipoDeAliquota(codigoAliquota);

                if (tipo != null)
                {
                    return tipo;
                }
            }

            // Runs when there are no leading digits or no type has that Id; the whole original
            // string is compared with Descricao.
            var aliquota = DBInvOne.CreateObject<TipoDeAliquota>();
            var tq = new TableQuery(aliquota);
            tq.Where.Add(new QueryParam(aliquota.Collumns[TipoDeAliquota.FieldsName.Descricao], tipoAliquota));

            return aliquota.FillCollection<TipoDeAliquota>(tq).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Returns the rates for a tax type, choosing in this order: an NCM row, then an item row,
        /// then the default row. The first match wins, even if a later source would also match.
        /// </summary>
        public ConfiguracaoDeAliquota ObterConfiguracaoDeAliquota(string tipoImposto, string codigoNcm, string codigoItem)
        {
            var tipoAliquota = ObterTipoDeAliquota(tipoImposto);

            // An unknown tax type is an error here rather than a zero configuration.
            if (tipoAliquota == null)
            {
                throw new Exception($"Tipo de alíquota não encontrado para o valor configurado \"{tipoImposto}\". Verifique na Reforma Tributária a Classificação Tributaria ");
            }

            // Each step reads the server date separately, so the three lookups may not see exactly
            // the same date.
            var aliquotaNcm = ObterAliquotaPorVigenciaNcm(tipoAliquota.Id, codigoNcm, DataBaseAdapter.GetServerDate());
            if (aliquotaNcm != null)
            {
                return new ConfiguracaoDeAliquota
                {
                    AliquotaPadraoIS = aliquotaNcm.AliquotaIS,
                    AliquotaPadraoIbs = aliquotaNcm.AliquotaIBS,
                    AliquotaPadraoCbs = aliquotaNcm.AliquotaCBS,
                    AliquotaIBSUF = aliquotaNcm.AliquotaIBSUF,
                    AliquotaIBSMun = aliquotaNcm.AliquotaIBSMun,
                    PercentualDiferimento = aliquotaNcm.PercentualDiferimento,
                    PercentualCredPresumido = aliquotaNcm.PercentualCredPresumido

                };
            }

            var aliquotaItem = ObterAliquotaPorVigenciaItem(tipoAliquota.Id, codigoItem, DataBaseAdapter.GetServerDate());
            if (aliquotaItem != null)
            {
                return new ConfiguracaoDeAliquota
                {
                    AliquotaPadraoIS = aliquotaItem.AliquotaIS,
                    AliquotaPadraoIbs = aliquotaItem.AliquotaIBS,
                    AliquotaPadraoCbs = aliquotaItem.AliquotaCBS,
                    AliquotaIBSUF = aliquotaItem.AliquotaIBSUF,
                    AliquotaIBSMun = aliquotaItem.AliquotaIBSMun,
                    PercentualDiferimento = aliquotaItem.PercentualDiferimento,
                    PercentualCredPresumido = aliquotaItem.PercentualCredPresumido

                };
            }

            var aliquotaPadrao = ObterAliquotaPadrao(tipoAliquota.Id, DataBaseAdapter.GetServerDate());
            if (aliquotaPadrao != null)
            {
                // The default table carries no IS rate, so AliquotaPadraoIS is set to zero in this
                // case.
                return new ConfiguracaoDeAliquota
                {
                    AliquotaPadraoIS = 0m,
                    AliquotaPadraoIbs = aliquotaPadrao.AliquotaIBS,
                    AliquotaPadraoCbs = aliquotaPadrao.AliquotaCBS,
                    AliquotaIBSUF = aliquotaPadrao.AliquotaIBSUF,
                    AliquotaIBSMun = aliquotaPadrao.AliquotaIBSMun,
                    PercentualDiferimento = aliquotaPadrao.PercentualDiferimento,
                    PercentualCredPresumido = aliquotaPadrao.PercentualCredPresumido

                };
            }

            // When no source matches, a new ConfiguracaoDeAliquota is returned with its property
            // defaults instead of null.
            return new ConfiguracaoDeAliquota();
        }

        /// <summary>
        /// Only active rows of the type are loaded; the NCM and date filters run in memory.
        /// </summary>
        public AliquotaNcm ObterAliquotaPorVigenciaNcm(int aliquotaId, string codigoNcm, DateTime dataAtual)
        {
            var aliquota = DBInvOne.CreateObject<AliquotaNcm>();
            var tq = new TableQuery(aliquota);
            tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaNcm.FieldsName.TipoAliquotaId], aliquotaId));
            tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaNcm.FieldsName.Ativo], true));

            var listaAliquotaSped = aliquota.FillCollection<AliquotaNcm>(tq).ToList();

            // The stored NcmCode goes through SomenteNumeros while codigoNcm is compared exactly
            // as passed, so the caller must supply it in that same form. Both window ends are
            // inclusive and only the date part counts. If rows starting on day 1 and day 10 are
            // both open on day 15, the day-10 row is chosen.
            return listaAliquotaSped
                .Where(a => a.NcmCode.SomenteNumeros() == codigoNcm && a.VigenciaInicio.Date <= dataAtual.Date && a.VigenciaFim.Date >= dataAtual.Date)
                .OrderByDescending(a => a.VigenciaInicio.Date)
                .FirstOrDefault();
        }

        /// <summary>
        /// The item code filter is always added to the query, so an empty codigoItem matches only
        /// rows stored with an empty item code.
        /// </summary>
        public AliquotaItem ObterAliquotaPorVigenciaItem(int aliquotaId, string codigoItem, DateTime dataAtual)
        {
            var aliquota = DBInvOne.CreateObject<AliquotaItem>();
            var tq = new TableQuery(aliquota);
            tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaItem.FieldsName.TipoAliquotaId], aliquotaId));
            tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaItem.FieldsName.ItemCode], codigoItem));
            tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaItem.FieldsName.Ativo], true));

            var listaAliquotaSped = aliquota.FillCollection<AliquotaItem>(tq).ToList();

            // Same inclusive date-window rule as the NCM lookup, with the latest start date
            // winning when windows overlap.
            return listaAliquotaSped
                .Where(a => a.VigenciaInicio.Date <= dataAtual.Date && a.VigenciaFim.Date >= dataAtual.Date)
                .OrderByDescending(a => a.VigenciaInicio.Date)
                .FirstOrDefault();
        }

        /// <summary>
        /// Default rows for the type, limited to active ones whose window covers dataAtual, with
        /// the latest start winning.
        /// </summary>
        public AliquotaPadrao ObterAliquotaPadrao(int aliquotaId, DateTime dataAtual)
        {
            var aliquota = DBInvOne.CreateObject<AliquotaPadrao>();
            var tq = new TableQuery(aliquota);
            tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaPadrao.FieldsName.TipoAliquotaId], aliquotaId));
            tq.Where.Add(new QueryParam(aliquota.Collumns[AliquotaPadrao.FieldsName.Ativo], true));

            var listaAliquotaSped = aliquota.FillCollection<AliquotaPadrao>(tq).ToList();

            return listaAliquotaSped
                .Where(a => a.VigenciaInicio.Date <= dataAtual.Date && a.VigenciaFim.Date >= dataAtual.Date)
                .OrderByDescending(a => a.VigenciaInicio.Date)
                .FirstOrDefault();
        }
    }
}
