/*
 * Builds the print model of a service invoice (NFS-e) from a received document. It loads the
 * company entity, then the matching document from the company database with its lines and tax
 * extension, then that document's business partner, fiscal IDs and bill-to address. Tax figures
 * come from two query paths: withholding rows summed per withholding type, and tax amount rows
 * filtered by the tax category the entity maps to each tax type. Optional values such as the
 * special tax regime, the incidence municipality and the Simples Nacional status are read from
 * user columns only when those columns exist. Lookups that find nothing fall back to empty strings
 * or unfilled objects.
 */
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.WithholdingTaxes;
using System;
using System.Linq;
using System.Xml;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Models;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Impostos;
using TaxOne.DI.Servicos;
using TaxOne.Dominio.Nfse.Impressao;
using TaxOne.Tipos;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Counties;
using Nampula.DI.B1.Countries;
using Nampula.DI.B1.SalesTaxCode;
using Nampula.DI.SqlDialects;

namespace InvoiceOne.DI.Impressao
{
    /// <summary>
    /// Holds no fields, so each call to ObterNfseImpressao reads everything fresh from the
    /// databases and calls do not share state.
    /// </summary>
    public class ServicoDeImpressaoDaNfse
    {
        /// <summary>
        /// The order of the lookups matters: the entity supplies CompanyDb and ID for every later
        /// query, and the document must be loaded before its partner, address, service code and
        /// taxes can be fetched. Each tax figure is fetched once and then reused across several
        /// sections of the result.
        /// </summary>
        public NfseImpressao ObterNfseImpressao(DocReceived docReceived)
        {
            // The entity keyed by CompanyId gives the company database name and the entity ID that
            // later tax-category and service-code lookups filter on.
            var entidade = DBTaxOne.GetByKey<Entidade>(docReceived.CompanyId, "Entidades");
            var sboDoc = ObterDocumentoDoSap(docReceived, entidade);
            // The partner found here is the document's CardCode. It supplies the fiscal IDs, the
            // address, the phone and the Simples Nacional status printed in the Emitente block.
            var tomador = ObterParceiroDeNegocios(entidade, sboDoc);
            var infosFiscaisTomador = ObterInformacoesFiscaisTomador(tomador, entidade);
            var enderecoTomador = ObterEnderecoTomador(tomador, entidade);
            var codigoServico = ObterCodigoDeServico(entidade, sboDoc);
            // The non-withheld ISSQN drives the taxable label, the base, the rate, both discounts
            // and the deductions. The withheld ISS queried next drives the retention fields and
            // the net value.
            var impostoIssqn = ObterImpostoNaoRetido(sboDoc, entidade, TipoImpostoEnum.ISSQN_PRECO_SERVICO);
            // Withheld and non-withheld amounts for the same tax come from different tables. Both
            // are printed side by side, each in its own section.
            var issRetido = ObterImpostoRetido(sboDoc, entidade, WtTypeEnum.Iss);
            var irRetido = ObterImpostoRetido(sboDoc, entidade, WtTypeEnum.Irrf);
            var csllRetido = ObterImpostoRetido(sboDoc, entidade, WtTypeEnum.Csll);
            var pisRetido = ObterImpostoRetido(sboDoc, entidade, WtTypeEnum.Pis);
            var cofinsRetido = ObterImpostoRetido(sboDoc, entidade, WtTypeEnum.Cofins);
            var irrf = ObterImpostoNaoRetido(sboDoc, entidade, TipoImpostoEnum.IRRF_PRECO_SERVICO);
            var csll = ObterImpostoNaoRetido(sboDoc, entidade, TipoImpostoEnum.CSLL_PRECO_SERVICO);
            var pis = ObterImpostoNaoRetido(sboDoc, entidade, TipoImpostoEnum.PIS_PRECO_SERVICO);
            var cofins = ObterImpostoNaoRetido(sboDoc, entidade, TipoImpostoEnum.COFINS_PREÇO_SERVICO);

            // The service value is the plain sum of the line totals before any withholding. For
            // example, lines of 600 and 400 give 1000. A document with no lines gives 0.
            var valorServico = sboDoc.Lines.Sum(c => c.LineTotal);

            // The Emitente block is filled from the document's business partner and the Tomador
            // block from the company entity. Deductions are the service value minus the ISSQN
            // base: a service of 1000 with a base of 900 prints deductions of 100. ISSQN is
            // labelled taxable only when the calculated ISSQN amount is above zero. Both date-time
            // fields use the day/month/year pattern with 24-hour time.
            var nfseImpressao = new NfseImpressao
            {
                DadosNfse = new DadosNfse
                {
                    ChaveAcesso = docReceived.KeyNfe,
                    DataHoraEmissaoDps = sboDoc.DocDate.ToString("dd/MM/yyyy HH:mm:ss"),
                    SerieDps = sboDoc.SeriesStr,
                    NumeroDps = sboDoc.DocEntry.To<string>(),
                    DataHoraEmissaoNfse = sboDoc.TaxDate.ToString("dd/MM/yyyy HH:mm:ss"),
                    CompetenciaNfse = sboDoc.DocDate.ToShortDateString(),
                    NumeroNfse = docReceived.Serial,
                    QrCode = GetQrCode(docReceived),
                    TipoAmbiente = ObterTipoAmbiente(docReceived)
                },
                Emitente = new Emitente
                {
                    CnpjCpfNif = GetCpfCnpjNifTomador(infosFiscaisTomador),
                    InscricaoMunicipal = infosFiscaisTomador.TaxId3,
                    EmitenteNfse = "Prestador do Serviço",
                    SimplesNacional = GetSimplesNacional(tomador, entidade),
                    NomeRazaoSocial = tomador.CardName,
                    Email = tomador.E_Mail.SafeToLower(),
                    Telefone = GetTelefone(tomador),
                    Endereco = GetEndereco(enderecoTomador),
                    Municipio = enderecoTomador.City,
                    Uf = enderecoTomador.State,
                    Cep = enderecoTomador.ZipCode.FormatarCep()
                },
                Tomador = new Tomador
                {
                    CnpjCpfNif = entidade.CNPJ.FormataCpfCnpj(),
                    InscricaoMunicipal = entidade.IM,
                    NomeRazaoSocial = entidade.RazaoSocial,
                    Email = entidade.Email.SafeToLower(),
                    Telefone = GetTelefoneEntidade(entidade),
                    Endereco = GetEnderecoEntidade(entidade),
                    Municipio = entidade.MunicipioDescricao,
                    Uf = entidade.UF,
                    Cep = entidade.CEP.FormatarCep()
                },
                Intermediario = new Intermediario
                {
                    CnpjCpfNif = string.Empty,
                    InscricaoMunicipal = string.Empty,
                    NomeRazaoSocial = string.Empty,
                    Email = string.Empty
                },
                DadosServico = new DadosServico
                {
                    LocalPrestacao = GetLocalPrestacao(docReceived.LocalPrestacaoNfse, entidade.CompanyDb),
                    PaisPrestacao = GetPaisPrestacao(docReceived.LocalPrestacaoNfse, entidade.CompanyDb),
                    DescricaoCodigoTributacaoNacional = string.Empty,
                    DescricaoCodigoTributacaoMunicipal = codigoServico.DescricaoServico,
                    DescricaoDoServico = GetDescricaoServico(sboDoc, entidade.CompanyDb),
                },
                TributacaoMunicipal = new TributacaoMunicipal
                {
                    TributacaoDoIssqn = impostoIssqn.ValorImposto > 0 ? "Tributável" : "Não Tributável",
                    MunicipioIncidenciaIssqn = GetMunicipioIncidencia(sboDoc, entidade.CompanyDb),
                    RegimeEspecialDeTributacao = GetRegimeTributacao(sboDoc, entidade.CompanyDb),
                    SuspensaoDaExigibilidadeDoIssqn = string.Empty,
                    ValorServico = valorServico.To<string>().FormatValor(),
                    DescontoIncondicionado = impostoIssqn.ValorDescontoIncondicionado.To<string>().FormatValor(),
                    TotalDeducoes = (valorServico - impostoIssqn.BaseCalculo).To<string>().FormatValor(),
                    BaseCalculoIssqn = impostoIssqn.BaseCalculo.To<string>().FormatValor(),
                    AliquotaAplicada = impostoIssqn.Aliquota.To<string>().FormatValor(),
                    IssqnApurado = impostoIssqn.ValorImposto.To<string>().FormatValor(),
                    RetencaoDoIssqn = issRetido.ValorImposto.To<string>().FormatValor()
                },
                TributacaoFederal = new TributacaoFederal
                {
                    Irrf = irrf.ValorImposto.To<string>().FormatValor(),
                    Csll = csll.ValorImposto.To<string>().FormatValor(),
                    Pis = pis.ValorImposto.To<string>().FormatValor(),
                    Cofins = cofins.ValorImposto.To<string>().FormatValor()
                },
                ValoresTotais = new ValoresTotais
                {
                    ValorServico = valorServico.To<string>().FormatValor(),
                    DescontoCondicionado = impostoIssqn.ValorDescontoCondicionado.To<string>().FormatValor(),
                    DescontoIncondicionado = impostoIssqn.ValorDescontoIncondicionado.To<string>().FormatValor(),
                    IssqnRetido = issRetido.ValorImposto.To<string>().FormatValor(),
                    IrrfCsllRetidos = (irRetido.ValorImposto + csllRetido.ValorImposto).To<string>().FormatValor(),
                    PisCofinsRetidos = (pisRetido.ValorImposto + cofinsRetido.ValorImposto).To<string>().FormatValor(),
                    ValorLiquidoNfse = GetValorLiquidoNfse(valorServico, issRetido, irRetido, csllRetido, pisRetido, cofinsRetido)
                }
            };

            return nfseImpressao;
        }

        /// <summary>
        /// The net value is the service total minus the five withheld amounts. For example, 1000
        /// with ISS 50, IRRF 15, CSLL 10, PIS 6.50 and COFINS 30 gives 888.50. A type with no
        /// withholding rows contributes the amount held by its unfilled holder object.
        /// </summary>
        private string GetValorLiquidoNfse(decimal valorServico, NotaFiscalImposto issRetido, NotaFiscalImposto irRetido, NotaFiscalImposto csllRetido, NotaFiscalImposto pisRetido, NotaFiscalImposto cofinsRetido)
        {
            var valorLiquido = valorServico - issRetido.ValorImposto - irRetido.ValorImposto - csllRetido.ValorImposto - pisRetido.ValorImposto - cofinsRetido.ValorImposto;
            return valorLiquido.To<string>().FormatValor();
        }

        /// <summary>
        /// Reads the special tax regime code from a user column on the invoice header table, keyed
        /// by the document's DocEntry. A missing column or a blank value both print as an empty
        /// string.
        /// </summary>
        private string GetRegimeTributacao(Document sboDoc, string companyDb)
        {
            var coluna = "U_TX_RegEspTrib";
            // Checking for the column first avoids running a query against a column that this
            // company database may not have.
            if (!Connection.Instance.ExistsColumn(companyDb, "OINV", coluna))
            {
                return string.Empty;
            }

            var sql = "SELECT T0." + coluna.Quote() + " FROM " + "OINV".TblFullName(companyDb) + " T0 " + $"WHERE T0.{"DocEntry".Quote()} = '{sboDoc.DocEntry}'";
            var regimeTributacao = Connection.Instance.SqlExecuteScalar<string>(sql);
            if (string.IsNullOrWhiteSpace(regimeTributacao))
                return string.Empty;

            return GetRegimeTributacaoDescription(regimeTributacao);
        }

        /// <summary>
        /// Maps the stored code string to its printed label by exact text match. For example, "3"
        /// gives the liberal professionals label. Anything outside "0" to "12", including padded
        /// text such as " 3", falls through to an empty string.
        /// </summary>
        private string GetRegimeTributacaoDescription(string regimeTributacao)
        {
            switch (regimeTributacao)
            {
                case "0":
                    return "Cancelada";
                case "1":
                    return "Regra Geral";
                case "2":
                    return "Regime de Estimativa";
                case "3":
                    return "SPL - Sociedade de Profissionais Liberais";
                case "4":
                    return "Cooperativa";
                case "5":
                    return "Não disponível na DES 3.0";
                case "6":
                    return "Construção Civil";
                case "7":
                    return "Propaganda e Publicidade/Intermediação";
                case "8":
                    return "Agenciamento de Turismo/Administração de Fundos";
                case "9":
                    return "ME ou EPP optante pelo Simples Nacional";
                case "10":
                    return "MEI - Microempreendedor Individual";
                case "11":
                    return "Vendas/Transporte Intermunicipal";
                case "12":
                    return "Não Incidência";
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Uses the same user-column pattern as the regime field. The stored value is treated as an
        /// IBGE county code and printed as "code - name - state". An unmatched code yields an empty
        /// string, not the raw code.
        /// </summary>
        private string GetMunicipioIncidencia(Document sboDoc, string companyDb)
        {
            var coluna = "U_TX_MunIncidNfse";
            if (!Connection.Instance.ExistsColumn(companyDb, "OINV", coluna))
            {
                return string.Empty;
            }

            string sql = "SELECT T0." + coluna.Quote() + " FROM " + "OINV".TblFullName(companyDb) + " T0 " + $"WHERE T0.{"DocEntry".Quote()} = '{sboDoc.DocEntry}'";
            string municipioIncidencia = Connection.Instance.SqlExecuteScalar<string>(sql);
            if (string.IsNullOrWhiteSpace(municipioIncidencia))
                return string.Empty;

            var nomeEstadoMunicipioIncidencia = GetNomeEstadoMunicipioIncidencia(municipioIncidencia, companyDb);
            if (string.IsNullOrWhiteSpace(nomeEstadoMunicipioIncidencia))
                return string.Empty;

            return nomeEstadoMunicipioIncidencia;
        }
        
        /// <summary>
        /// Filters counties by IBGE code and takes the first match. For example, a row with code X,
        /// name Y and state Z prints "X - Y - Z".
        /// </summary>
        private string GetNomeEstadoMunicipioIncidencia(string municipioIncidencia, string companyDb)
        {
            County local = new County(companyDb);
            TableQuery query = new TableQuery(local);
            query.Where.Add(new QueryParam(local.Collumns[County.FieldsName.IbgeCode], municipioIncidencia));
            County retorno = local.FillCollection<County>(query).FirstOrDefault();
            if (retorno == null)
                return string.Empty;

            return $"{retorno.IbgeCode} - {retorno.Name} - {retorno.State}";
        }

        /// <summary>
        /// Wraps the merged withholding rows for one type in a NotaFiscalImposto flagged as
        /// withheld. Rate, base and amount come from Rate, TaxbleAmnt and WTAmnt. The discount
        /// fields are left at their defaults because only the non-withheld path sets them.
        /// </summary>
        private NotaFiscalImposto ObterImpostoRetido(Document sboDoc, Entidade entidade, WtTypeEnum tipoImpostoRetido)
        {
            var valorImposto = ObterValoresImpostosRetidos(tipoImpostoRetido, entidade.CompanyDb, sboDoc);
            var imposto = new NotaFiscalImposto
            {
                Aliquota = valorImposto.Rate,
                BaseCalculo = valorImposto.TaxbleAmnt,
                ValorImposto = valorImposto.WTAmnt,
                IsImpostoRetido = true,
            };

            return imposto;
        }

        /// <summary>
        /// Resolves the entity's tax category for the given tax type, then merges the document's
        /// tax rows in that category. The document's header discount is copied as the unconditional
        /// discount, and the conditional discount is fixed at zero. When the entity has no mapping,
        /// the category id is 0 and the query filters on that value.
        /// </summary>
        private NotaFiscalImposto ObterImpostoNaoRetido(Document sboDoc, Entidade entidade, TipoImpostoEnum tipoImposto)
        {
            var taxCategoryId = ObterCategoriaImposto(entidade, tipoImposto);
            var valorImposto = ObterValoresImpostos(entidade.CompanyDb, sboDoc, taxCategoryId);
            var imposto = new NotaFiscalImposto
            {
                Aliquota = valorImposto.TaxRate,
                BaseCalculo = valorImposto.BaseSum,
                ValorImposto = valorImposto.TaxSum,
                IsImpostoRetido = false,
                ValorDescontoIncondicionado = sboDoc.DiscSum,
                ValorDescontoCondicionado = 0
            };

            return imposto;
        }

        /// <summary>
        /// Joins the document's withholding rows to the withholding code table on WTCode. It
        /// filters by document entry and by the code's withholding type, then folds all matches
        /// into one holder. WTCode starts empty, so a holder with no matches carries an empty code.
        /// </summary>
        private DocumentWithholdingTax ObterValoresImpostosRetidos(WtTypeEnum impostoRetido, string companyDb, Document sboDoc)
        {
            var valorImposto = new DocumentWithholdingTax(companyDb, sboDoc.ObjType) { WTCode = string.Empty };
            var documentTaxAmount = new DocumentWithholdingTax(companyDb, sboDoc.ObjType);
            var documentTaxAmountTypeAux = new WithholdingTax(companyDb);
            var query = new TableQuery(documentTaxAmount, true, "T0");
            query.Joins.Add(new Join(new TableQuery(documentTaxAmountTypeAux, false, "T1"), new WhereCollection { new QueryParam(documentTaxAmount.Collumns[DocumentWithholdingTax.FieldsName.WTCode]) { Value1Column = new QueryParam(documentTaxAmountTypeAux.Collumns[WithholdingTax.FieldsName.WTCode]) } }));
            query.Where.Add(new QueryParam(documentTaxAmount.Collumns[DocumentWithholdingTax.FieldsName.AbsEntry], sboDoc.DocEntry));
            // ISS is the only type that also accepts substitute ISS rows. The two type conditions
            // are ORed inside a group that is ANDed onto the other filters, so a document holding
            // both kinds sums them together.
            if (impostoRetido == WtTypeEnum.Iss)
            {
                int issRetido = WtTypeEnum.Iss.To<int>();
                int issSubstituto = WtTypeEnum.IssSubstituto.To<int>();
                
                var where = new WhereCollection
                    {
                        new QueryParam(documentTaxAmountTypeAux.Collumns[WithholdingTax.FieldsName.WTTypeId], eCondition.Equals, issRetido) { Relationship = eRelationship.Or },
                        new QueryParam(documentTaxAmountTypeAux.Collumns[WithholdingTax.FieldsName.WTTypeId], eCondition.Equals, issSubstituto) { Relationship = eRelationship.Or }
                    };
                where.Relation = eRelationship.And;
                query.Wheres.Add(where);
            }
            else
            {
                // Every other withholding type matches its own type id exactly.
                query.Where.Add(new QueryParam(documentTaxAmountTypeAux.Collumns[WithholdingTax.FieldsName.WTTypeId], impostoRetido.To<int>()));
            }

            var valoresImpostos = documentTaxAmount.FillCollection<DocumentWithholdingTax>(query);
            // Matching rows are merged. Amounts and taxable bases are summed, while rate and code
            // take the maximum. For example, 1.5% on 1000 (15) and 1.5% on 500 (7.50) give 22.50
            // on 1500 at 1.5%. The category comes from the first row. With no rows, the holder is
            // returned unfilled.
            if (!valoresImpostos.IsEmpty())
            {
                valorImposto.WTAmnt = valoresImpostos.Sum(c => c.WTAmnt);
                valorImposto.AbsEntry = sboDoc.DocEntry;
                valorImposto.LineNum = 0;
                valorImposto.Rate = valoresImpostos.Max(c => c.Rate);
                valorImposto.TaxbleAmnt = valoresImpostos.Sum(c => c.TaxbleAmnt);
                valorImposto.WTCode = valoresImpostos.Max(c => c.WTCode);
                valorImposto.CategoryEnum = valoresImpostos.First().CategoryEnum;
            }

            return valorImposto;
        }

        /// <summary>
        /// Merges the document's tax amount rows whose tax type belongs to the given category. The
        /// rows are joined to the tax type table by matching staType against AbsId. Rows whose
        /// RelateType equals 11 are left out.
        /// </summary>
        private DocumentTaxAmount ObterValoresImpostos(string companyDb, Document sboDoc, int taxCategoryId)
        {
            var valorImposto = new DocumentTaxAmount(companyDb, sboDoc.ObjType);
            var taxAmountType = new DocumentTaxAmount(companyDb, sboDoc.ObjType);
            var taxAuthoritiesType = new TaxAuthoritiesType(companyDb);
            var query = new TableQuery(taxAmountType, true, "T0");
            query.Joins.Add(new Join(new TableQuery(taxAuthoritiesType, false, "T1"), new WhereCollection { new QueryParam(taxAmountType.Collumns[DocumentTaxAmount.FieldsName.staType]) { Value1Column = new QueryParam(taxAuthoritiesType.Collumns[TaxAuthoritiesType.FieldsName.AbsId]) } }));
            query.Where.Add(new QueryParam(taxAmountType.Collumns[DocumentTaxAmount.FieldsName.DocEntry], sboDoc.DocEntry));
            query.Where.Add(new QueryParam(taxAmountType.Collumns[DocumentTaxAmount.FieldsName.RelateType], eCondition.Differ, 11));
            query.Where.Add(new QueryParam(taxAuthoritiesType.Collumns[TaxAuthoritiesType.FieldsName.NfTaxId], taxCategoryId));

            var valoresImpostos = taxAmountType.FillCollection<DocumentTaxAmount>(query);
            if (!valoresImpostos.IsEmpty())
            {
                // As with withholding, bases and amounts are summed over all matching rows, so
                // several lines taxed in the same category print as one figure.
                valorImposto.BaseSum = valoresImpostos.Sum(c => c.BaseSum);
                valorImposto.DocEntry = sboDoc.DocEntry;
                valorImposto.LineNum = 0;

                // When any row is an ISS relation, the rate comes from the first such row instead
                // of the maximum. For example, an ISS row at 2% next to another row at 5% gives
                // 2%. With no ISS row, the highest rate wins.
                if (valoresImpostos.Any(c => c.RelateType == RelationTypeEnum.Iss))
                {
                    var aux = valoresImpostos.FirstOrDefault(c => c.RelateType == RelationTypeEnum.Iss);
                    if (aux != null)
                        valorImposto.TaxRate = aux.TaxRate;
                }
                else
                {
                    valorImposto.TaxRate = valoresImpostos.Max(c => c.TaxRate);
                }

                valorImposto.TaxSum = valoresImpostos.Sum(c => c.TaxSum);
                valorImposto.U_Lucro = valoresImpostos.Max(c => c.U_Lucro);
                valorImposto.U_Reducao1 = valoresImpostos.Max(c => c.U_Reducao1);
                valorImposto.U_PrecoMin = valoresImpostos.Max(c => c.U_PrecoMin);
            }

            return valorImposto;
        }

        /// <summary>
        /// Looks up the entity's mapping from tax type to tax category. It returns the first
        /// mapping's category id, or 0 when the entity has none.
        /// </summary>
        private int ObterCategoriaImposto(Entidade entidade, TipoImpostoEnum tipoImposto)
        {
            var impostoEntidade = DBTaxOne.CreateObject<EntidadeCategoriaImposto>();
            var queryImposto = new TableQuery(impostoEntidade);
            queryImposto.Where.Add(new QueryParam(impostoEntidade.Collumns[EntidadeCategoriaImposto.FieldsName.TipoImpostoId], tipoImposto.To<int>()));
            queryImposto.Where.Add(new QueryParam(impostoEntidade.Collumns[EntidadeCategoriaImposto.FieldsName.EntidadeId], entidade.ID));

            var impostos = impostoEntidade.FillCollection<EntidadeCategoriaImposto>(queryImposto);

            if (!impostos.IsEmpty())
            {
                return impostos.First().CategoriaImpostoId;
            }
            return 0;
        }

        /// <summary>
        /// Describes the service by the item name of the first line only, then adds the document
        /// header and footer, each on its own line, when they are present. For example, item
        /// "Consultoria" with only a footer "Ref" yields "Consultoria\nRef". Items on later lines
        /// are ignored.
        /// </summary>
        private string GetDescricaoServico(Document sboDoc, string companyDb)
        {
            var servico = sboDoc.Lines[0].ItemCode.GetItem(companyDb);
            var descricaoServico = servico.ItemName;
            if (!string.IsNullOrEmpty(sboDoc.Header))
            {
                descricaoServico += "\n" + sboDoc.Header;
            }
            if (!string.IsNullOrEmpty(sboDoc.Footer))
            {
                descricaoServico += "\n" + sboDoc.Footer;
            }
            return descricaoServico;
        }

        /// <summary>
        /// Finds the service code configured for the first line's item under this entity. When none
        /// exists, a new CodigoServico is returned so the caller can read DescricaoServico without
        /// a null check.
        /// </summary>
        private CodigoServico ObterCodigoDeServico(Entidade entidade, Document sboDoc)
        {
            var codigoServico = DBTaxOne.CreateObject<CodigoServico>();
            var query = new TableQuery(codigoServico);
            var itemCode = sboDoc.Lines[0].ItemCode;
            query.Where.Add(new QueryParam(codigoServico.Collumns[CodigoServico.FieldsName.ItemCode], itemCode));
            query.Where.Add(new QueryParam(codigoServico.Collumns[CodigoServico.FieldsName.EntidadeId], entidade.ID));
            var codigoServicoItem = codigoServico.FillCollection<CodigoServico>(query).FirstOrDefault();

            if (codigoServicoItem == null)
                return new CodigoServico();

            return codigoServicoItem;
        }

        /// <summary>
        /// Resolves the place of service, an IBGE county code carried on the received document, to
        /// its county row, then resolves that county's country code to the country name. If either
        /// lookup finds nothing, the result is an empty string.
        /// </summary>
        private string GetPaisPrestacao(string localPrestacaoNfse, string companyDb)
        {
            County local = new County(companyDb);
            TableQuery query = new TableQuery(local);
            query.Where.Add(new QueryParam(local.Collumns[County.FieldsName.IbgeCode], localPrestacaoNfse));
            County retorno = local.FillCollection<County>(query).FirstOrDefault();

            if (retorno == null)
                return string.Empty;

            Country pais = new Country(companyDb);
            TableQuery queryPais = new TableQuery(pais);
            queryPais.Where.Add(new QueryParam(pais.Collumns[Country.FieldsName.Code], retorno.Country));
            Country paisRetorno = pais.FillCollection<Country>(queryPais).FirstOrDefault();
            if (paisRetorno == null)
                return string.Empty;

            return paisRetorno.Name;
        }

        /// <summary>
        /// Uses the same county lookup as GetPaisPrestacao and prints the result as "name - state".
        /// An unknown code gives an empty string.
        /// </summary>
        private string GetLocalPrestacao(string localPrestacaoNfse, string companyDb)
        {
            County local = new County(companyDb);
            TableQuery query = new TableQuery(local);
            query.Where.Add(new QueryParam(local.Collumns[County.FieldsName.IbgeCode], localPrestacaoNfse));
            County retorno = local.FillCollection<County>(query).FirstOrDefault();

            if (retorno == null)
                return string.Empty;

            return $"{retorno.Name} - {retorno.State}";
        }

        /// <summary>
        /// Joins the entity's address parts, skips the empty ones and uppercases the result. For
        /// example, "Rua A", "10", "Centro" with no complement gives "RUA A, Nº 10, CENTRO". If the
        /// street is empty but the number is not, the text begins with ", Nº".
        /// </summary>
        private string GetEnderecoEntidade(Entidade entidade)
        {
            var endereco = string.Empty;
            if (!string.IsNullOrEmpty(entidade.Endereco))
            {
                endereco = endereco + entidade.Endereco;
            }
            if (!string.IsNullOrEmpty(entidade.Numero))
            {
                endereco = endereco + ", Nº " + entidade.Numero;
            }
            if (!string.IsNullOrEmpty(entidade.Bairro))
            {
                endereco = endereco + ", " + entidade.Bairro;
            }
            if (!string.IsNullOrEmpty(entidade.Complemento))
            {
                endereco = endereco + ", " + entidade.Complemento;
            }
            return endereco.SafeToUpper();
        }

        /// <summary>
        /// Puts the area code in parentheses when it is present. For example, area code 11 and
        /// number 5555-0000 give "(11) 5555-0000". Without an area code, the bare number is
        /// returned.
        /// </summary>
        private string GetTelefoneEntidade(Entidade entidade)
        {
            if (!string.IsNullOrEmpty(entidade.FoneDDD))
            {
                return $"({entidade.FoneDDD}) {entidade.Fone}";
            }
            return entidade.Fone;
        }

        /// <summary>
        /// Builds the partner address in this order: address type, street, number, block, building,
        /// all uppercased. For example, type "Rua", street "B" and number "20" give "RUA B, Nº 20".
        /// </summary>
        private string GetEndereco(BusinessPartnerAddress enderecoTomador)
        {
            var endereco = string.Empty;
            if (!string.IsNullOrEmpty(enderecoTomador.AddrType))
            {
                endereco = endereco + enderecoTomador.AddrType;
            }
            if (!string.IsNullOrEmpty(enderecoTomador.Street))
            {
                endereco = endereco + " " + enderecoTomador.Street;
            }
            if (!string.IsNullOrEmpty(enderecoTomador.StreetNo))
            {
                endereco = endereco + ", Nº " + enderecoTomador.StreetNo;
            }
            if (!string.IsNullOrEmpty(enderecoTomador.Block))
            {
                endereco = endereco + ", " + enderecoTomador.Block;
            }
            if (!string.IsNullOrEmpty(enderecoTomador.Building))
            {
                endereco = endereco + ", " + enderecoTomador.Building;
            }
            return endereco.SafeToUpper();
        }

        /// <summary>
        /// Takes the partner's bill-to addresses and prefers the one named as the partner's default
        /// bill-to. If none matches, the first address is used. With no addresses, an empty address
        /// object lets the caller read City, State and ZipCode without a null check.
        /// </summary>
        private BusinessPartnerAddress ObterEnderecoTomador(BusinessPartner tomador, Entidade entidade)
        {
            var enderecos = tomador.CardCode.GetBusinessPartnerAddress(eAdresType.atBillTo, entidade.CompanyDb);
            if (enderecos.Any())
            {
                return enderecos.FirstOrDefault(c => c.Address == tomador.BillToDef) ?? enderecos.First();
            }
            return new BusinessPartnerAddress();
        }

        /// <summary>
        /// Treats Phone1 as the part in parentheses and Phone2 as the number. For example, "11" and
        /// "4000-1000" give "(11) 4000-1000". When Phone1 is empty, only Phone2 is returned, and it
        /// may itself be empty.
        /// </summary>
        private string GetTelefone(BusinessPartner tomador)
        {
            if (!string.IsNullOrEmpty(tomador.Phone1))
            {
                return $"({tomador.Phone1}) {tomador.Phone2}";
            }
            return tomador.Phone2;
        }

        /// <summary>
        /// Reads the partner's Simples Nacional code from a user column on the business partner
        /// table when that column exists. A missing column prints empty, while a blank stored value
        /// prints "Não Optante". The card code is embedded with its single quotes doubled, so an
        /// apostrophe stays inside the string literal.
        /// </summary>
        private string GetSimplesNacional(BusinessPartner tomador, Entidade entidade)
        {
            var coluna = "U_TX_SN";
            if (!Connection.Instance.ExistsColumn(entidade.CompanyDb, "OCRD", coluna))
            {
                return string.Empty;
            }

            var sql = "SELECT T0." + coluna.Quote() + " FROM " +
                      "OCRD".TblFullName(entidade.CompanyDb) + " T0 WHERE T0." +
                      "CardCode".Quote() + " = '" + (tomador.CardCode ?? string.Empty).Replace("'", "''") + "'";
            var simplesId = Connection.Instance.SqlExecuteScalar<string>(sql);

            var simplesDescription = GetSimplesDescription(simplesId);
            if (string.IsNullOrWhiteSpace(simplesId))
                return "Não Optante";

            return simplesDescription;
        }

        /// <summary>
        /// "1" and "3" map to the two optant labels. "2" and every other value, including null, map
        /// to "Não Optante".
        /// </summary>
        private string GetSimplesDescription(string simplesId)
        {
            switch (simplesId)
            {
                case "1":
                    return "Optante ME/EPP";
                case "2":
                    return "Não Optante";
                case "3":
                    return "Optante MEI";
                default:
                    return "Não Optante";
            }
        }

        /// <summary>
        /// Picks the first non-empty value among TaxId0, TaxId4 and TaxId5. The first two are
        /// formatted as CPF/CNPJ, while TaxId5 is returned as stored. If all three are empty, the
        /// result is an empty string.
        /// </summary>
        private string GetCpfCnpjNifTomador(BusinessPartnerFiscalID infosFiscaisTomador)
        {
            if (!string.IsNullOrEmpty(infosFiscaisTomador.TaxId0))
            {
                return infosFiscaisTomador.TaxId0.FormataCpfCnpj();
            }
            if (!string.IsNullOrEmpty(infosFiscaisTomador.TaxId4))
            {
                return infosFiscaisTomador.TaxId4.FormataCpfCnpj();
            }
            if (!string.IsNullOrEmpty(infosFiscaisTomador.TaxId5))
            {
                return infosFiscaisTomador.TaxId5;
            }
            return string.Empty;
        }

        private BusinessPartnerFiscalID ObterInformacoesFiscaisTomador(BusinessPartner tomador, Entidade entidade)
        {
            return tomador.CardCode.GetBusinessPartnerFiscalId(entidade.CompanyDb);
        }

        private BusinessPartner ObterParceiroDeNegocios(Entidade entidade, Document sboDoc)
        {
            return sboDoc.CardCode.GetBusinessPartner(entidade.CompanyDb);
        }

        /// <summary>
        /// Loads the document by DocEntry and fills its expenses, installments, lines and tax
        /// extension before any reader uses them. A document that is not found throws with its type
        /// name and entry in the message.
        /// </summary>
        private Document ObterDocumentoDoSap(DocReceived docReceived, Entidade entidade)
        {
            // When the received document is flagged as a draft, a fixed object type replaces
            // DocTypeId, so the lookup goes to a different document type than the one recorded.
            var objType = (eDocumentObjectType)(docReceived.EstaComoRascunhoNoSap() ? 112 : docReceived.DocTypeId);
            var sboDoc = new Document(entidade.CompanyDb, objType);
            if (!sboDoc.GetByKey(docReceived.DocEntry))
                throw new Exception(string.Format("Documento {0}, número {1} não encontrado. Verifique se o XML foi importado para o SAP.", DocumentObjectType.GetName(objType), docReceived.DocEntry));
            sboDoc.FillExpenses();
            sboDoc.FillInstallments();
            sboDoc.FillLines(true);
            sboDoc.FillTaxExtension();
            // A blank series becomes "0", so the printed DPS series is never empty.
            if (string.IsNullOrEmpty(sboDoc.SeriesStr))
                sboDoc.SeriesStr = "0";
            return sboDoc;
        }

        /// <summary>
        /// Returns only the query-string part with the access key appended. For example, key K
        /// gives "?tpc=1&amp;chave=K".
        /// </summary>
        private string GetQrCode(DocReceived docReceived)
        {
            var chave = docReceived.KeyNfe;
            return "?tpc=1&chave=" + chave;
        }

        /// <summary>
        /// Unzips the stored XML and, only when it contains an nDFSe element, reads the first tpAmb
        /// value as the environment type. Every other case, including a missing or empty tpAmb,
        /// returns 1.
        /// </summary>
        private int ObterTipoAmbiente(DocReceived docReceived)
        {
            var xmlAsString = docReceived.XmlFile.UnZipStr();
            if (xmlAsString.Contains("<nDFSe>"))
            {
                var xmlDocument = new XmlDocument();
                // With the resolver set to null, LoadXml does not fetch external DTDs or entities
                // referenced by the document.
                xmlDocument.XmlResolver = null;

                xmlDocument.LoadXml(xmlAsString);
                var ambiente = xmlDocument.GetElementsByTagName("tpAmb")[0]?.InnerText;

                if (!string.IsNullOrEmpty(ambiente))
                {
                    return ambiente.To<int>();
                }
            }

            return 1;
        }
    }
}
