/*
 * Converts the XML of a national NFS-e into a DadosDeImpressaoNacional print model. ConverterPara
 * loads the XML and stores the received document and its company entity in fields. It then fills
 * each section of the model by calling private helpers. The helpers read tags by name with
 * ObterTagXml, turn code values into display texts through switch statements, and resolve
 * municipality codes by querying the County table of the company database. The party sections
 * (emit, toma, dest, interm) are reloaded into their own XmlDocument so that their tag lookups
 * stay inside that party. The helpers depend on the two fields, so they are only meaningful while
 * ConverterPara is running.
 */
using Nampula.DI;
using Nampula.DI.B1.Counties;
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Dominio.Nfse.Impressao.Nacional;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.NFSe.Nacional
{
    /// <summary>
    /// Both fields are reassigned at the start of every ConverterPara call and are read by the
    /// helpers it calls. Their values therefore belong to the conversion currently running.
    /// </summary>
    public class ConversorParaDadosDeImpressaoNacional
    {
        /// <summary>
        /// Company entity whose CompanyDb selects the database that ObterMunicipioPeloIbge queries
        /// on every IBGE lookup in this conversion.
        /// </summary>
        private Entidade _entidade;
        /// <summary>
        /// Supplies the cancellation status and the access key, which come from the
        /// received-document record rather than from the XML.
        /// </summary>
        private DocReceived _docReceived;
        /// <summary>
        /// Builds the whole print model in one object initializer. Each property comes from its own
        /// tag read or helper, and the helpers do not depend on one another. Only the fields set at
        /// the top must come first. An absent tag reads as null and then falls to each helper's
        /// default text, or to whatever the parsing extensions produce for null.
        /// </summary>
        public DadosDeImpressaoNacional ConverterPara(string conteudoDoXml, DocReceived docReceived)
        {
            // Must be assigned before the initializer runs, because Cabecalho reads StatusEnum and
            // KeyNfe from this field.
            _docReceived = docReceived;

            // Looked up by the received document's CompanyId in the Entidades table. Every county
            // lookup made during this conversion reuses it.
            _entidade = DBTaxOne.GetByKey<Entidade>(docReceived.CompanyId, "Entidades");

            XmlDocument xmlDoc = new XmlDocument();

            // Malformed XML makes LoadXml throw an XmlException, which reaches the caller before
            // any section is built.
            xmlDoc.LoadXml(conteudoDoXml);
            
            // Only the exact value "1" selects the first text for ambGer and tpAmb. A missing tag
            // (null) or any other value selects the second, so a note without tpAmb prints as
            // Homologação with EhHomologacao true. NfseSubstituida is true only when chSubstda has
            // text. Tags here are resolved across the whole document: BcIssqn takes the first vBC
            // in document order, while the IBS/CBS base is read separately from inside IBSCBS.
            // vDescIncond is read twice, once for the ISSQN section and once for the totals.
            return new DadosDeImpressaoNacional
            {
                MunicipioEmissor = $"{ObterTagXml(xmlDoc, "xLocEmi")} - {ObterTagXml(xmlDoc, "UF")}",
                AmbienteGerador = ObterTagXml(xmlDoc, "ambGer") == "1"
            ? "Sistema Próprio do Município" : "Sefin Nacional NFS-e",
                TipoAmbiente = ObterTagXml(xmlDoc, "tpAmb") == "1"
            ? "Produção" : "Homologação",
                NfseSubstituida = !String.IsNullOrEmpty(ObterTagXml(xmlDoc, "chSubstda")),
                Cabecalho = new Cabecalho
                {
                    EhNfse = true,
                    EhHomologacao = ObterTagXml(xmlDoc, "tpAmb") != "1",
                    NfseCancelada = _docReceived.StatusEnum == DocReceivedStatusEnum.Canceled,
                    ChaveDeAcessoDaNfse = _docReceived.KeyNfe,
                    NumeroDaNfse = ObterTagXml(xmlDoc, "nNFSe"),
                    CompetenciaDaNfse = ObterTagData(xmlDoc, "dCompet", DateTime.MinValue),
                    DataHoraEmissaoNfse = ObterTagData(xmlDoc, "dhProc", DateTime.MinValue),
                    NumeroDps = ObterTagXml(xmlDoc, "nDPS"),
                    SerieDps = ObterTagXml(xmlDoc, "serie"),
                    DataHoraEmissaoDps = ObterTagData(xmlDoc, "dhEmi", DateTime.MinValue),
                    EmitenteDaNfse = ObterEmitenteDoXml(xmlDoc),
                    SituacaoNfse = ObterSituacaoDoXml(xmlDoc).FormatarTextoOuReticencias(37),
                    Finalidade = ObterFinalidadeDoXml(xmlDoc).FormatarTextoOuReticencias(37)
                },
                PrestadorFornecedor = ObterPrestadorFornecedorDoXml(xmlDoc),
                TomadorAdquirente = ObterTomadorDoXml(xmlDoc),
                Destinatario = ObterDestinatarioDoXml(xmlDoc),
                Intermediario = ObterIntermediarioDoXml(xmlDoc),
                ServicoPrestado = new ServicoPrestado
                {
                    CodigoTributacaoNacionalMunicipal = ObterCodigoTributacaoNacionalMunicipalDoXml(xmlDoc),
                    CodigoNbs = ObterTagXml(xmlDoc, "cNBS").FormatarCodigoNbs(),
                    LocalPrestacaoSiglaUfPais = ObterLocalPrestacaoSiglaUfPaisDoXml(xmlDoc),
                    DescricaoTributacaoNacionalMunicipal = ObterDescricaoTributacaoNacionalMunicipalDoXml(xmlDoc),
                    DescricaoDoServico = ObterTagXml(xmlDoc, "xDescServ").FormatarTextoOuReticencias(1297)
                },
                TributacaoMunicipalIssqn = new TributacaoMunicipalIssqn
                {
                    TipoTributacaoIssqn = ObterTipoTributacaoIssqnDoXml(xmlDoc),
                    MunicipioSiglaUfPaisIncidencia = ObterMunicipioSiglaUfPaisIncidenciaDoXml(xmlDoc),
                    RegimeEspecialTributacaoIssqn = ObterRegimeEspecialTributacaoIssqnDoXml(xmlDoc),
                    TipoImunidadeIssqn = ObterTipoImunidadeIssqnDoXml(xmlDoc).FormatarTextoOuReticencias(37),
                    SuspensaoExigibilidadeIssqn = ObterSuspensaoExigibilidadeIssqnDoXml(xmlDoc),
                    NumeroProcessoSuspensao = ObterTagXml(xmlDoc, "nProcesso"),
                    BeneficioMunicipal = ObterBeneficioMunicipalDoXml(xmlDoc),
                    CalculoDoBm = ObterCalculoDoBmDoXml(xmlDoc),
                    TotalDeducoesReducoes = ObterTotalDeducoesReducoesDoXml(xmlDoc),
                    DescontoIncondicionado = ObterTagXml(xmlDoc, "vDescIncond").ParseDecimalXml(),
                    BcIssqn = ObterTagXml(xmlDoc, "vBC").ParseDecimalXml(),
                    AliquotaAplicada = ObterTagXml(xmlDoc, "pAliqAplic").ParseDecimalXml(),
                    RetencaoIssqn = ObterRetencaoIssqnDoXml(xmlDoc),
                    IssqnApurado = ObterTagXml(xmlDoc, "vISSQN").ParseDecimalXml()
                },
                TributacaoFederalExcetoCbs = new TributacaoFederalExcetoCbs
                {
                    IRRF = ObterTagXml(xmlDoc, "vRetIRRF").ParseDecimalXml(),
                    ContribuicaoPrevidenciariaRetida = ObterTagXml(xmlDoc, "vRetCP").ParseDecimalXml(),
                    ContribuicoesSociaisRetidas = ObterTagXml(xmlDoc, "vRetCSLL").ParseDecimalXml(),
                    PisDebitoApuracaoPropria = ObterTagXml(xmlDoc, "vPis").ParseDecimalXml(),
                    CofinsDebitoApuracaoPropria = ObterTagXml(xmlDoc, "vCofins").ParseDecimalXml(),
                    DescricaoContribSociaisRetidas = DescricaoContribSociaisRetidasDoXml(xmlDoc)
                },
                TributacaoIbsCbs = ObterTributacaoIbsCbsDoXml(xmlDoc),
                ValorTotalNfse = new ValorTotalNfse
                {
                    ValorServico = ObterTagXml(xmlDoc, "vServ").ParseDecimalXml(),
                    DescontoIncondicionado = ObterTagXml(xmlDoc, "vDescIncond").ParseDecimalXml(),
                    DescontoCondicionado = ObterTagXml(xmlDoc, "vDescCond").ParseDecimalXml(),
                    TotalRetencoes = ObterTagXml(xmlDoc, "vTotalRet").ParseDecimalXml(),
                    ValorLiquidoNfse = ObterTagXml(xmlDoc, "vLiq").ParseDecimalXml(),
                    TotalIbsCbs = ObterTotalIbsCbsDoXml(xmlDoc),
                    ValorLiquidoNfseComIbsCbs = ObterTagXml(xmlDoc, "vTotNF").ParseDecimalXml()
                },
                InformacoesComplementares = ObterInformacoesComplementaresDoXml(xmlDoc).FormatarTextoOuReticencias(1997)
            };
        }

        #region Campos Do Cabeçalho
        /// <summary>
        /// Maps tpEmis: 1 gives Prestador, 2 Tomador and 3 Intermediario. A missing or unknown code
        /// leaves the switch and also returns Prestador.
        /// </summary>
        private string ObterEmitenteDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "tpEmis"))
            {
                case "1":
                    return "Prestador";
                case "2":
                    return "Tomador";
                case "3":
                    return "Intermediario";
            }

            return "Prestador";
        }
        /// <summary>
        /// Maps cStat to a status text. Any code other than 100 to 103 or 107, including a missing
        /// tag, prints NFS-e Gerada, the same text as code 100.
        /// </summary>
        private string ObterSituacaoDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "cStat"))
            {
                case "100":
                    return "NFS-e Gerada";
                case "101":
                    return "NFS-e Substituída";
                case "102":
                    return "NFS-e Decisão Judicial";
                case "103":
                    return "NFS-e Avulsa";
                case "107":
                    return "NFS-e MEI";
                default:
                    return "NFS-e Gerada";
            }
        }
        /// <summary>
        /// Maps finNFSe 0, 1 and 2 to regular, credit or debit. Any other value, including an
        /// absent tag, reads as regular.
        /// </summary>
        private string ObterFinalidadeDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "finNFSe"))
            {
                case "0":
                    return "NFS-e regular";
                case "1":
                    return "NFS-e de crédito";
                case "2":
                    return "NFS-e de débito";
                default:
                    return "NFS-e regular";
            }
        }
        #endregion Campos Do Cabeçalho

        #region Prestador / Fornecedor

        /// <summary>
        /// Builds the provider block from the emit element. Its OuterXml is reloaded into a
        /// separate XmlDocument because GetElementsByTagName searches the whole tree. Tags such as
        /// CNPJ, xNome or fone also appear under other parties, and scoping keeps the first match
        /// inside emit.
        /// </summary>
        private PrestadorFornecedor ObterPrestadorFornecedorDoXml(XmlDocument xmlDoc)
        {
            // Requires an emit element. The indexer is used without a null-conditional, so a note
            // lacking emit stops the conversion with a NullReferenceException.
            var prestador = xmlDoc.GetElementsByTagName("emit")[0].OuterXml;

            var xmlDocPrestador = new XmlDocument();
            xmlDocPrestador.LoadXml(prestador);

            // ObterTagXml returns null for an absent tag, which is what lets cnpj ?? cpf fall back
            // to CPF. A present but empty CNPJ element yields an empty string and still wins over
            // CPF. A NIF with text is shown unformatted in place of either.
            var cnpj = ObterTagXml(xmlDocPrestador, "CNPJ");
            var cpf = ObterTagXml(xmlDocPrestador, "CPF");
            var nif = ObterTagXml(xmlDocPrestador, "NIF");
            // Whether enderNac exists decides between a block with blank location fields and one
            // with municipality, CEP and street data.
            var enderecoNacional = xmlDocPrestador.GetElementsByTagName("enderNac")[0]?.OuterXml;

            // Without a national address the three location fields are set to empty strings
            // explicitly. Identity, contact and Simples Nacional fields are still filled, and the
            // Simples Nacional texts are read from the full document, not from the emit copy.
            if (String.IsNullOrEmpty(enderecoNacional))
                return new PrestadorFornecedor
                {
                    CnpjCpfNif = String.IsNullOrEmpty(nif) ? (cnpj ?? cpf).FormataCpfCnpj() : nif,
                    IndicadorMunicipal = ObterTagXml(xmlDocPrestador, "IM"),
                    Telefone = FormatarTelefone(ObterTagXml(xmlDocPrestador, "fone")),
                    Nome = ObterTagXml(xmlDocPrestador, "xNome"),
                    MunicipioSiglaUf = string.Empty,
                    CodigoIbgeCep = string.Empty,
                    Endereco = string.Empty,
                    Email = ObterTagXml(xmlDocPrestador, "email"),
                    SimplesNacionalNaDataDeCompetencia = ObterSimplesNacionalDoXml(xmlDoc).FormatarTextoOuReticencias(77),
                    RegimeApuracaoSn = ObterRegimeApuracaoSnDoXml(xmlDoc).FormatarTextoOuReticencias(77)
                };

            // Second scoping step: the street and CEP tags are read from the enderNac copy only,
            // not from the rest of emit.
            var xmlDocEnderecoNacional = new XmlDocument();
            xmlDocEnderecoNacional.LoadXml(enderecoNacional);

            var codigoIbge = ObterTagXml(xmlDocEnderecoNacional, "cMun");

            // One database query per call. It returns (name, state, country) from the County row
            // matching cMun, or the values of a newly created County when no row matches. Country
            // is discarded here.
            var municipioSiglaUf = ObterMunicipioPeloIbge(_entidade, codigoIbge);

            var municipioPrestador = municipioSiglaUf.Item1;
            var siglaUf = municipioSiglaUf.Item2;

            // The four pieces are joined with ", " unconditionally, so an absent piece still
            // leaves its separator. For example, xLgr "Rua A", nro "10", no xCpl and xBairro
            // "Centro" give "Rua A, 10, , Centro".
            var logradouro = ObterTagXml(xmlDocEnderecoNacional, "xLgr");
            var numero = ObterTagXml(xmlDocEnderecoNacional, "nro");
            var complemento = ObterTagXml(xmlDocEnderecoNacional, "xCpl");
            var bairro = ObterTagXml(xmlDocEnderecoNacional, "xBairro");

            return new PrestadorFornecedor
            {
                CnpjCpfNif = String.IsNullOrEmpty(nif) ? (cnpj ?? cpf).FormataCpfCnpj() : nif,
                IndicadorMunicipal = ObterTagXml(xmlDocPrestador, "IM"),
                Telefone = FormatarTelefone(ObterTagXml(xmlDocPrestador, "fone")),
                Nome = ObterTagXml(xmlDocPrestador, "xNome"),
                MunicipioSiglaUf = $"{municipioPrestador} / {siglaUf}",
                CodigoIbgeCep = $"{codigoIbge} / {ObterTagXml(xmlDocEnderecoNacional, "CEP").FormatarCep()}",
                Endereco = $"{logradouro}, {numero}, {complemento}, {bairro}".FormatarTextoOuReticencias(77),
                Email = ObterTagXml(xmlDocPrestador, "email"),
                SimplesNacionalNaDataDeCompetencia = ObterSimplesNacionalDoXml(xmlDoc).FormatarTextoOuReticencias(77),
                RegimeApuracaoSn = ObterRegimeApuracaoSnDoXml(xmlDoc).FormatarTextoOuReticencias(77)
            };
        }
        /// <summary>
        /// Maps opSimpNac 1 to 3 to option texts. Any other value gives an empty string rather than
        /// a default label.
        /// </summary>
        private string ObterSimplesNacionalDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "opSimpNac"))
            {
                case "1":
                    return "Não Optante";
                case "2":
                    return "Optante - Microempreendedor Individual (MEI)";
                case "3":
                    return "Optante - Microempresa ou Empresa de Pequeno Porte (ME/EPP)";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Same pattern for regApTribSN: three known codes are mapped, and anything else gives an
        /// empty string.
        /// </summary>
        private string ObterRegimeApuracaoSnDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "regApTribSN"))
            {
                case "1":
                    return "Regime de apuração dos tributos federais e municipal pelo SN";
                case "2":
                    return "Regime de apuração dos tributos federais pelo SN e o ISSQN pela NFS-e conforme respectiva legislação municipal do tributo";
                case "3":
                    return "Regime de apuração dos tributos federais e municipal pela NFS-e conforme respectivas legilações federal e municipal de cada tributo";
                default:
                    return string.Empty;
            }
        }
        #endregion Prestador / Fornecedor

        #region Tomador / Adquirente

        /// <summary>
        /// Builds the taker block from toma, returning an all-default TomadorAdquirente when the
        /// element is absent. Otherwise there are three outcomes: a foreign address, no address, or
        /// a national address resolved through the county table.
        /// </summary>
        private TomadorAdquirente ObterTomadorDoXml(XmlDocument xmlDoc)
        {
            var xmlDocTomador = new XmlDocument();

            string tomador = xmlDoc.GetElementsByTagName("toma")[0]?.OuterXml;

            if (string.IsNullOrEmpty(tomador)) return new TomadorAdquirente();

            xmlDocTomador.LoadXml(tomador);

            var cnpj = ObterTagXml(xmlDocTomador, "CNPJ");
            var cpf = ObterTagXml(xmlDocTomador, "CPF");
            var nif = ObterTagXml(xmlDocTomador, "NIF");
            // Both end and endExt are searched anywhere below toma, so endExt is found even when
            // it is nested inside end.
            var enderecoInformado = xmlDocTomador.GetElementsByTagName("end")[0]?.OuterXml;
            var enderecoExtrangeiro = xmlDocTomador.GetElementsByTagName("endExt")[0]?.OuterXml;

            XmlDocument xmlDocEndereco = new XmlDocument();
            XmlDocument xmlDocEnderecoExtrangeiro = new XmlDocument();

            // The foreign branch is checked first. City and state/province come from endExt, the
            // country code and postal code fill CodigoIbgeCep, and the street parts still come
            // from end. Because it also loads enderecoInformado, this branch expects an end
            // element alongside endExt.
            if (!String.IsNullOrEmpty(enderecoExtrangeiro))
            {
                xmlDocEndereco.LoadXml(enderecoInformado);
                xmlDocEnderecoExtrangeiro.LoadXml(enderecoExtrangeiro);

                var logradouro = ObterTagXml(xmlDocEndereco, "xLgr");
                var numero = ObterTagXml(xmlDocEndereco, "nro");
                var complemento = ObterTagXml(xmlDocEndereco, "xCpl");
                var bairro = ObterTagXml(xmlDocEndereco, "xBairro");

                return new TomadorAdquirente
                {
                    CnpjCpfNif = String.IsNullOrEmpty(nif) ? (cnpj ?? cpf).FormataCpfCnpj() : nif,
                    IndicadorMunicipal = ObterTagXml(xmlDocTomador, "IM"),
                    Telefone = FormatarTelefone(ObterTagXml(xmlDocTomador, "fone")),
                    Nome = ObterTagXml(xmlDocTomador, "xNome").FormatarTextoOuReticencias(77),
                    MunicipioSiglaUf = $"{ObterTagXml(xmlDocEnderecoExtrangeiro, "xCidade")} / {ObterTagXml(xmlDocEnderecoExtrangeiro, "xEstProvReg")}",
                    CodigoIbgeCep = $"{ObterTagXml(xmlDocEnderecoExtrangeiro, "cPais")} / {ObterTagXml(xmlDocEnderecoExtrangeiro, "cEndPost")}",
                    Endereco = $"{logradouro}, {numero}, {complemento}, {bairro}".FormatarTextoOuReticencias(77),
                    Email = ObterTagXml(xmlDocTomador, "email")
                };
            }

            // With no foreign address and no end element, the location fields are blank and only
            // identity and contact data are printed.
            if (String.IsNullOrEmpty(enderecoInformado))
                return new TomadorAdquirente
                {
                    CnpjCpfNif = String.IsNullOrEmpty(nif) ? (cnpj ?? cpf).FormataCpfCnpj() : nif,
                    IndicadorMunicipal = ObterTagXml(xmlDocTomador, "IM"),
                    Telefone = FormatarTelefone(ObterTagXml(xmlDocTomador, "fone")),
                    Nome = ObterTagXml(xmlDocTomador, "xNome").FormatarTextoOuReticencias(77),
                    MunicipioSiglaUf = string.Empty,
                    CodigoIbgeCep = string.Empty,
                    Endereco = string.Empty,
                    Email = ObterTagXml(xmlDocTomador, "email")
                };

            // National branch: cMun is shown in CodigoIbgeCep and is also used to look up the
            // municipality name and state.
            xmlDocEndereco.LoadXml(enderecoInformado);

            var codigoIbge = ObterTagXml(xmlDocEndereco, "cMun");

            var municipioSiglaUf = ObterMunicipioPeloIbge(_entidade, codigoIbge);

            var municipioTomadorSiglaUf = municipioSiglaUf.Item1;
            var siglaUf = municipioSiglaUf.Item2;

            var logradouroE = ObterTagXml(xmlDocEndereco, "xLgr");
            var numeroE = ObterTagXml(xmlDocEndereco, "nro");
            var complementoE = ObterTagXml(xmlDocEndereco, "xCpl");
            var bairroE = ObterTagXml(xmlDocEndereco, "xBairro");

            return new TomadorAdquirente
            {
                CnpjCpfNif = String.IsNullOrEmpty(nif) ? (cnpj ?? cpf).FormataCpfCnpj() : nif,
                IndicadorMunicipal = ObterTagXml(xmlDocTomador, "IM"),
                Telefone = FormatarTelefone(ObterTagXml(xmlDocTomador, "fone")),
                Nome = ObterTagXml(xmlDocTomador, "xNome").FormatarTextoOuReticencias(77),
                MunicipioSiglaUf = $"{municipioTomadorSiglaUf} / {siglaUf}",
                CodigoIbgeCep = $"{codigoIbge} / {ObterTagXml(xmlDocEndereco, "CEP").FormatarCep()}",
                Endereco = $"{logradouroE}, {numeroE}, {complementoE}, {bairroE}".FormatarTextoOuReticencias(77),
                Email = ObterTagXml(xmlDocTomador, "email")
            };
        }
        #endregion Tomador / Adquirente

        #region Destinatário - Campo opcional - preenhcido apenas para comprovar que o destinatário recebeu o serviço.
        /// <summary>
        /// Same structure as the provider block, but it reads dest and its endNac child (not
        /// enderNac) and carries no IndicadorMunicipal. An absent dest returns a default
        /// Destinatario.
        /// </summary>
        private Destinatario ObterDestinatarioDoXml(XmlDocument xmlDoc)
        {
            var destinatario = xmlDoc.GetElementsByTagName("dest")[0]?.OuterXml;

            var xmlDocDestinatario = new XmlDocument();

            if (string.IsNullOrEmpty(destinatario)) return new Destinatario();

            xmlDocDestinatario.LoadXml(destinatario);

            var cnpj = ObterTagXml(xmlDocDestinatario, "CNPJ");
            var cpf = ObterTagXml(xmlDocDestinatario, "CPF");
            var nif = ObterTagXml(xmlDocDestinatario, "NIF");
            var enderecoNacional = xmlDocDestinatario.GetElementsByTagName("endNac")[0]?.OuterXml;

            var xmlDocEndereco = new XmlDocument();

            // Without endNac, only identity and contact fields are set and the location fields are
            // empty strings.
            if (String.IsNullOrEmpty(enderecoNacional))
                return new Destinatario
                {
                    CnpjCpfNif = String.IsNullOrEmpty(nif) ? (cnpj ?? cpf).FormataCpfCnpj() : nif,
                    Telefone = FormatarTelefone(ObterTagXml(xmlDocDestinatario, "fone")),
                    Nome = ObterTagXml(xmlDocDestinatario, "xNome").FormatarTextoOuReticencias(77),
                    MunicipioSiglaUf = string.Empty,
                    CodigoIbgeCep = string.Empty,
                    Endereco = string.Empty,
                    Email = ObterTagXml(xmlDocDestinatario, "email")
                };

            xmlDocEndereco.LoadXml(enderecoNacional);

            var codigoIbge = ObterTagXml(xmlDocEndereco, "cMun");

            // Only the name and state of the lookup are printed; the country (Item3) is not used
            // in this block.
            var municipioSiglaUf = ObterMunicipioPeloIbge(_entidade, codigoIbge);

            var municipioDestinatario = municipioSiglaUf.Item1;
            var siglaUf = municipioSiglaUf.Item2;

            var logradouro = ObterTagXml(xmlDocEndereco, "xLgr");
            var numero = ObterTagXml(xmlDocEndereco, "nro");
            var complemento = ObterTagXml(xmlDocEndereco, "xCpl");
            var bairro = ObterTagXml(xmlDocEndereco, "xBairro");

            return new Destinatario
            {
                CnpjCpfNif = String.IsNullOrEmpty(nif) ? (cnpj ?? cpf).FormataCpfCnpj() : nif,
                Telefone = FormatarTelefone(ObterTagXml(xmlDocDestinatario, "fone")),
                Nome = ObterTagXml(xmlDocDestinatario, "xNome").FormatarTextoOuReticencias(77),
                MunicipioSiglaUf = $"{municipioDestinatario} / {siglaUf}",
                CodigoIbgeCep = $"{codigoIbge} / {ObterTagXml(xmlDocEndereco, "CEP").FormatarCep()}",
                Endereco = $"{logradouro}, {numero}, {complemento}, {bairro}".FormatarTextoOuReticencias(77),
                Email = ObterTagXml(xmlDocDestinatario, "email")
            };
        }
        #endregion Destinatário - Campo opcional - preenhcido apenas para comprovar que o destinatário recebeu o serviço.

        #region Intermediário - Campo opcional
        /// <summary>
        /// Intermediary block read from interm. It is structured like the destination block but
        /// also fills IndicadorMunicipal from IM.
        /// </summary>
        private Intermediario ObterIntermediarioDoXml(XmlDocument xmlDoc)
        {
            var xmlDocIntermediario = new XmlDocument();

            string intermediario = xmlDoc.GetElementsByTagName("interm")[0]?.OuterXml;

            if (string.IsNullOrEmpty(intermediario)) return new Intermediario();

            xmlDocIntermediario.LoadXml(intermediario);

            var cnpj = ObterTagXml(xmlDocIntermediario, "CNPJ");
            var cpf = ObterTagXml(xmlDocIntermediario, "CPF");
            var nif = ObterTagXml(xmlDocIntermediario, "NIF");
            var enderecoNacional = xmlDocIntermediario.GetElementsByTagName("endNac")[0]?.OuterXml;

            var xmlDocEnderecoNacional = new XmlDocument();

            // Without endNac the intermediary still gets its identity, IM, phone, name and email,
            // with blank location fields.
            if (string.IsNullOrEmpty(enderecoNacional))
                return new Intermediario
                {
                    CnpjCpfNif = String.IsNullOrEmpty(nif) ? (cnpj ?? cpf).FormataCpfCnpj() : nif,
                    IndicadorMunicipal = ObterTagXml(xmlDocIntermediario, "IM"),
                    Telefone = FormatarTelefone(ObterTagXml(xmlDocIntermediario, "fone")),
                    Nome = ObterTagXml(xmlDocIntermediario, "xNome").FormatarTextoOuReticencias(77),
                    MunicipioSiglaUf = string.Empty,
                    CodigoIbgeCep = string.Empty,
                    Endereco = string.Empty,
                    Email = ObterTagXml(xmlDocIntermediario, "email")
                };

            xmlDocEnderecoNacional.LoadXml(enderecoNacional);

            var codigoIbge = ObterTagXml(xmlDocEnderecoNacional, "cMun");

            var municipioSiglaUf = ObterMunicipioPeloIbge(_entidade, codigoIbge);

            var municipioIntermediario = municipioSiglaUf.Item1;
            var siglaUf = municipioSiglaUf.Item2;

            var logradouro = ObterTagXml(xmlDocEnderecoNacional, "xLgr");
            var numero = ObterTagXml(xmlDocEnderecoNacional, "nro");
            var complemento = ObterTagXml(xmlDocEnderecoNacional, "xCpl");
            var bairro = ObterTagXml(xmlDocEnderecoNacional, "xBairro");

            return new Intermediario
            {
                CnpjCpfNif = String.IsNullOrEmpty(nif) ? (cnpj ?? cpf).FormataCpfCnpj() : nif,
                IndicadorMunicipal = ObterTagXml(xmlDocIntermediario, "IM"),
                Telefone = FormatarTelefone(ObterTagXml(xmlDocIntermediario, "fone")),
                Nome = ObterTagXml(xmlDocIntermediario, "xNome").FormatarTextoOuReticencias(77),
                MunicipioSiglaUf = $"{municipioIntermediario} / {siglaUf}",
                CodigoIbgeCep = $"{codigoIbge} / {ObterTagXml(xmlDocEnderecoNacional, "CEP").FormatarCep()}",
                Endereco = $"{logradouro}, {numero}, {complemento}, {bairro}".FormatarTextoOuReticencias(77),
                Email = ObterTagXml(xmlDocIntermediario, "email")
            };
        }
        #endregion Intermediário - Campo opcional

        #region Serviço Prestador
        /// <summary>
        /// The presence of any cTribMun element, even an empty one, switches to the combined form
        /// "national / municipal". The national code goes through FormatarCodigoTributacaoNacional
        /// in both forms.
        /// </summary>
        private string ObterCodigoTributacaoNacionalMunicipalDoXml(XmlDocument xmlDoc)
        {
            bool nfseMunicipal = xmlDoc.GetElementsByTagName("cTribMun").Count > 0;

            return !nfseMunicipal ?
                ObterTagXml(xmlDoc, "cTribNac").FormatarCodigoTributacaoNacional() :
                $"{ObterTagXml(xmlDoc, "cTribNac").FormatarCodigoTributacaoNacional()} / {ObterTagXml(xmlDoc, "cTribMun")}";
        }
        /// <summary>
        /// A non-empty cPaisPrestacao returns "Exterior / EX / " followed by that code, without a
        /// database lookup. Otherwise cLocPrestacao is resolved to municipality, state and country
        /// through the county table.
        /// </summary>
        private string ObterLocalPrestacaoSiglaUfPaisDoXml(XmlDocument xmlDoc)
        {
            var LocalPrestacao = ObterTagXml(xmlDoc, "cLocPrestacao");
            var PaisPrestacao = ObterTagXml(xmlDoc, "cPaisPrestacao");

            var Pais = string.IsNullOrEmpty(PaisPrestacao) ? "BR" : PaisPrestacao;
            
            if(!string.IsNullOrEmpty(PaisPrestacao))
            {
                return $"Exterior / EX / {Pais}";
            }
                       
            var municipioSiglaUf = ObterMunicipioPeloIbge(_entidade, LocalPrestacao);
            
            return $"{municipioSiglaUf.Item1} / {municipioSiglaUf.Item2} / {municipioSiglaUf.Item3}";
        }
        /// <summary>
        /// The municipal description is used when xTribMun has text; otherwise the national one is
        /// used. Both share the limit of 167.
        /// </summary>
        private string ObterDescricaoTributacaoNacionalMunicipalDoXml(XmlDocument xmlDoc)
        {
            var xTribNac = ObterTagXml(xmlDoc, "xTribNac");
            var xTribMun = ObterTagXml(xmlDoc, "xTribMun");        
            return String.IsNullOrEmpty(xTribMun) ? xTribNac.FormatarTextoOuReticencias(167) : xTribMun.FormatarTextoOuReticencias(167);
        }
        #endregion Serviço Prestador

        #region Tributação Municipal ISSQN
        /// <summary>
        /// Maps tribISSQN 1 to 4 to texts. An unknown or missing value returns Operação tributável,
        /// the same text as 1.
        /// </summary>
        private string ObterTipoTributacaoIssqnDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "tribISSQN"))
            {
                case "1":
                    return "Operação tributável";
                case "2":
                    return "Imunidade";
                case "3":
                    return "Exportação de serviço";
                case "4":
                    return "Não Incidência";
                default:
                    return "Operação tributável";
            }
        }
        /// <summary>
        /// No emptiness check precedes the lookup, so the query runs with whatever cLocIncid
        /// yields, including null. The IBS/CBS locality helper, by contrast, returns early in that
        /// case.
        /// </summary>
        private string ObterMunicipioSiglaUfPaisIncidenciaDoXml(XmlDocument xmlDoc)
        {
            var localIncidencia = ObterTagXml(xmlDoc, "cLocIncid");

            var municipioSiglaUf = ObterMunicipioPeloIbge(_entidade, localIncidencia);

            return $"{municipioSiglaUf.Item1} / {municipioSiglaUf.Item2} / {municipioSiglaUf.Item3}";
        }
        /// <summary>
        /// Maps regEspTrib codes 0 to 6 and 9. Codes 7 and 8, or an absent tag, give an empty
        /// string.
        /// </summary>
        private string ObterRegimeEspecialTributacaoIssqnDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "regEspTrib"))
            {
                case "0":
                    return "Nenhum";
                case "1":
                    return "Ato Cooperado (Cooperativa)";
                case "2":
                    return "Estimativa";
                case "3":
                    return "Microempresa Municipal";
                case "4":
                    return "Notário ou Registrador";
                case "5":
                    return "Profissional Autônomo";
                case "6":
                    return "Sociedade de Profissionais";
                case "9":
                    return "Outros";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Maps tpImunidade 0 to 5 to the long texts below. ConverterPara passes the result through
        /// FormatarTextoOuReticencias with 37.
        /// </summary>
        private string ObterTipoImunidadeIssqnDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "tpImunidade"))
            {
                case "0":
                    return "Imunidade (tipo não informado na nota de origem)";
                case "1":
                    return "Patrimônio, renda ou serviços, uns dos outros (CF88, Art 150, VI, a)";
                case "2":
                    return "Templos de qualquer culto (CF88, Art 150, VI, b) - Entidades religiosas e templos de qualquer culto, inclusive suas organizações assistenciais e beneficentes (CF88, Art 150, VI, b)";
                case "3":
                    return "Patrimônio, renda ou serviços dos partidos políticos, inclusive suas fundações, das entidades sindicais dos trabalhadores, das instituições de educação e de assistência social, sem fins lucrativos, atendidos os requisitos da lei (CF88, Art 150, VI, c)";
                case "4":
                    return "Livros, jornais, periódicos e o papel destinado a sua impressão (CF88, Art 150, VI, d)";
                case "5":
                    return "Fonogramas e videofonogramas musicais produzidos no Brasil contendo obras musicais ou literomusicais de autores brasileiros e/ou obras em geral interpretadas por artistas brasileiros bem como os suportes materiais ou arquivos digitais que os contenham, salvo na etapa de replicação industrial de mídias ópticas de leitura a laser. (CF88, Art 150, VI, e)";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Maps tpSusp 1 and 2 to the two suspension texts. Anything else gives an empty string.
        /// </summary>
        private string ObterSuspensaoExigibilidadeIssqnDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "tpSusp"))
            {
                case "1":
                    return "Exigibilidade do ISSQN Suspensa por Decisão Judicial";
                case "2":
                    return "Exigibilidade do ISSQN Suspensa por Proecsso Administrativo";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Maps tpBM 1 to 4. The returned texts contain the tag names in quotes literally, and no
        /// values are substituted into them.
        /// </summary>
        private string ObterBeneficioMunicipalDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "tpBM"))
            {
                case "1":
                    return "Isenção";
                case "2":
                    return "Redução da BC em 'ppBM' %";
                case "3":
                    return "Redução da BC em R$ 'vInfoBM'";
                case "4":
                    return "Alíquota Diferenciada de 'aliqDifBM' %";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Uses vCalcBM when it has text, otherwise vRedBCBM, and returns 0.00 when neither has
        /// text. For example, with vCalcBM absent the parsed vRedBCBM is returned.
        /// </summary>
        private decimal ObterCalculoDoBmDoXml(XmlDocument xmlDoc)
        {
            var resultadoDoCalculo = ObterTagXml(xmlDoc, "vCalcBM");

            var reducaoDaBaseDeCalculo = ObterTagXml(xmlDoc, "vRedBCBM");

            if (!string.IsNullOrEmpty(resultadoDoCalculo))
                return resultadoDoCalculo.ParseDecimalXml();

            if (!string.IsNullOrEmpty(reducaoDaBaseDeCalculo))
                return reducaoDaBaseDeCalculo.ParseDecimalXml();

            return 0.00m;
        }
        /// <summary>
        /// vDR and vCalcDR are alternatives, with vDR taking precedence, and vCalcReeRepRes is
        /// added on top. For example, vDR 10.00, vCalcDR 5.00 and vCalcReeRepRes 2.00 give 12.00,
        /// since vCalcDR is ignored when vDR has text.
        /// </summary>
        private decimal ObterTotalDeducoesReducoesDoXml(XmlDocument xmlDoc)
        {
            var vDR = ObterTagXml(xmlDoc, "vDR");

            var resultadoCalculoDR = ObterTagXml(xmlDoc, "vCalcDR");

            var valorReceitaRepResgusadas = ObterTagXml(xmlDoc, "vCalcReeRepRes");

            decimal totalTributos = 0.00m;

            if (!string.IsNullOrEmpty(vDR))
                totalTributos += vDR.ParseDecimalXml();
            else if (!string.IsNullOrEmpty(resultadoCalculoDR))
                totalTributos += resultadoCalculoDR.ParseDecimalXml();


            if (!string.IsNullOrEmpty(valorReceitaRepResgusadas))
                totalTributos += valorReceitaRepResgusadas.ParseDecimalXml();

            return totalTributos;
        }
        /// <summary>
        /// Maps tpRetISSQN: 2 means retained by the taker and 3 by the intermediary. Code 1, a
        /// missing tag or an unknown value prints Não Retido.
        /// </summary>
        private string ObterRetencaoIssqnDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "tpRetISSQN"))
            {
                case "1":
                    return "Não Retido";
                case "2":
                    return "Retido pelo Tomador";
                case "3":
                    return "Retido pelo Intermediário";
                default:
                    return "Não Retido";
            }
        }
        #endregion Tributação Municipal ISSQN

        #region Tributação Federal Exceto CBS: IRRF / CP / CSLL / PIS / COFINS
        /// <summary>
        /// Maps each tpRetPisCofins code 0 to 9 to one retention combination. Other values give an
        /// empty string.
        /// </summary>
        private string DescricaoContribSociaisRetidasDoXml(XmlDocument xmlDoc)
        {
            switch (ObterTagXml(xmlDoc, "tpRetPisCofins"))
            {
                case "0":
                    return "PIS/COFINS/CSLL Não Retidos";
                case "1":
                    return "PIS/COFINS Retido";
                case "2":
                    return "PIS/COFINS Não Retido";
                case "3":
                    return "PIS/COFINS/CSLL Retidos";
                case "4":
                    return "PIS/COFINS Retidos, CSLL Não Retido";
                case "5":
                    return "PIS Retido, COFINS/CSLL Não Retido";
                case "6":
                    return "COFINS Retido, PIS/CSLL Não Retido";
                case "7":
                    return "PIS Não Retido, COFINS/CSLL Retidos";
                case "8":
                    return "PIS/COFINS Não Retidos, CSLL Retido";
                case "9":
                    return "COFINS Não Retido, PIS/CSLL Retidos";
                default:
                    return string.Empty;
            }
        }
        #endregion Tributação Federal Exceto CBS: IRRF / CP / CSLL / PIS / COFINS

        #region Tributação IBS / CBS
        /// <summary>
        /// With no IBSCBS element the section is a default TributacaoIbsCbs and none of the helpers
        /// below run. ValorTotalNfse.TotalIbsCbs does not pass through this check; it is computed
        /// separately.
        /// </summary>
        private TributacaoIbsCbs ObterTributacaoIbsCbsDoXml(XmlDocument xmlDoc)
        {
            if (xmlDoc.GetElementsByTagName("IBSCBS").Count == 0)
                return new TributacaoIbsCbs();

            // Apart from the calculation base, these tags are looked up across the whole document,
            // and the first match in document order wins.
            return new TributacaoIbsCbs
            {
                CstCclassTrib = ObterCstCclassTribDoXml(xmlDoc),
                cIndOpClocalidadeIncidXmunIncidUf = ObtercIndOpClocalidadeIncidXmunIncidUfDoXml(xmlDoc),
                ExclusoesReducoesBc = ObterExclusoesReducoesBcDoXml(xmlDoc),
                BaseCalculoAposExclusoesDeducoes = ObterBaseCalculoAposExclusoesDeducoesDoXml(xmlDoc),
                RedAliquotaIbsCbs = ObterRedAliquotaIbsCbsDoXml(xmlDoc),
                AliquotaIbsUfMun = ObterAliquotaIbsUfMunDoXml(xmlDoc),
                AliqEfetivaMunIbs = ObterTagXml(xmlDoc, "pAliqEfetMun").ParseDecimalXml(),
                ValorApuradoMunIbs = ObterTagXml(xmlDoc, "vIBSMun").ParseDecimalXml(),
                AliqEfetivaUfIbs = ObterTagXml(xmlDoc, "pAliqEfetUF").ParseDecimalXml(),
                ValorApuradoUfIbs = ObterTagXml(xmlDoc, "vIBSUF").ParseDecimalXml(),
                ValorTotalApuradoIbs = ObterTagXml(xmlDoc, "vIBSTot").ParseDecimalXml(),
                AliquotaCbs = ObterTagXml(xmlDoc, "pCBS").ParseDecimalXml(),
                AliquotaEfetivaCbs = ObterTagXml(xmlDoc, "pAliqEfetCBS").ParseDecimalXml(),
                ValorTotalApuradoCbs = ObterTagXml(xmlDoc, "vCBS").ParseDecimalXml()
            };
        }
        /// <summary>
        /// Joins CST and cClassTrib with " / ". An absent tag leaves its side empty; for example,
        /// only CST "000" gives "000 / ".
        /// </summary>
        private string ObterCstCclassTribDoXml(XmlDocument xmlDoc)
        {
            var cst = ObterTagXml(xmlDoc, "CST");
            var cClassTrib = ObterTagXml(xmlDoc, "cClassTrib");

            return $"{cst} / {cClassTrib}";
        }
        /// <summary>
        /// Returns empty when cLocalidadeIncid is absent or empty. Otherwise the county lookup
        /// contributes only the state (Item2), placed after the operation indicator, the code and
        /// the locality name.
        /// </summary>
        private string ObtercIndOpClocalidadeIncidXmunIncidUfDoXml(XmlDocument xmlDoc)
        {
            var local = ObterTagXml(xmlDoc, "cLocalidadeIncid");

            if (String.IsNullOrEmpty(local)) return string.Empty;

            var indOperacao = ObterTagXml(xmlDoc, "cIndOp");
            var nomeLocal = ObterTagXml(xmlDoc, "xLocalidadeIncid");
            var municipioSiglaUf = ObterMunicipioPeloIbge(_entidade, local);
            return $"{indOperacao} / {local} / {nomeLocal} / {municipioSiglaUf.Item2}";
        }
        /// <summary>
        /// Adds five values read across the document. For example, vDescIncond 10, vCalcReeRepRes
        /// 0, vISSQN 5, vPis 1.65 and vCofins 7.60 give 24.25.
        /// </summary>
        private decimal ObterExclusoesReducoesBcDoXml(XmlDocument xmlDoc)
        {
            var vDescIncond = ObterTagXml(xmlDoc, "vDescIncond").ParseDecimalXml();
            var vCalcReeRepRes = ObterTagXml(xmlDoc, "vCalcReeRepRes").ParseDecimalXml();
            var vISSQN = ObterTagXml(xmlDoc, "vISSQN").ParseDecimalXml();
            var vPis = ObterTagXml(xmlDoc, "vPis").ParseDecimalXml();
            var vCofins = ObterTagXml(xmlDoc, "vCofins").ParseDecimalXml();

            return vDescIncond + vCalcReeRepRes + vISSQN + vPis + vCofins;
        }
        /// <summary>
        /// vBC is read from inside IBSCBS only. The ISSQN section also has a vBC, and an unscoped
        /// lookup would return whichever comes first in the document.
        /// </summary>
        private decimal ObterBaseCalculoAposExclusoesDeducoesDoXml(XmlDocument xmlDoc)
        {
            var ibsCbs = xmlDoc.GetElementsByTagName("IBSCBS")[0]?.OuterXml;

            if (string.IsNullOrEmpty(ibsCbs)) return 0.00m;

            var xmlDocIbsCbs = new XmlDocument();

            xmlDocIbsCbs.LoadXml(ibsCbs);

            return ObterTagXml(xmlDocIbsCbs, "vBC").ParseDecimalXml();
        }
        /// <summary>
        /// Formats three reduction percentages with pt-BR. For example, 60, 0 and 60 become "60,00
        /// % / 0,00 % / 60,00 %".
        /// </summary>
        private string ObterRedAliquotaIbsCbsDoXml(XmlDocument xmlDoc)
        {
            var pRedAliqUF = ObterTagXml(xmlDoc, "pRedAliqUF").ParseDecimalXml();
            var pRedAliqMun = ObterTagXml(xmlDoc, "pRedAliqMun").ParseDecimalXml();
            var pRedAliqCbs = ObterTagXml(xmlDoc, "pRedAliqCBS").ParseDecimalXml();

            return $"{FormatarValorBr(pRedAliqUF)} % / {FormatarValorBr(pRedAliqMun)} % / {FormatarValorBr(pRedAliqCbs)} %";
        }
        /// <summary>
        /// Same formatting for the two rates. For example, 0.1 and 0 become "0,10 % / 0,00 %".
        /// </summary>
        private string ObterAliquotaIbsUfMunDoXml(XmlDocument xmlDoc)
        {
            var pIbsUf = ObterTagXml(xmlDoc, "pIBSUF").ParseDecimalXml();
            var pIbsMun = ObterTagXml(xmlDoc, "pIBSMun").ParseDecimalXml();

            return $"{FormatarValorBr(pIbsUf)} % / {FormatarValorBr(pIbsMun)} %";
        }
        /// <summary>
        /// Summed whether or not IBSCBS exists. For example, vIBSTot 3.50 and vCBS 1.20 give 4.70.
        /// </summary>
        private decimal ObterTotalIbsCbsDoXml(XmlDocument xmlDoc)
        {
            var vIBSTot = ObterTagXml(xmlDoc, "vIBSTot").ParseDecimalXml();
            var vCBS = ObterTagXml(xmlDoc, "vCBS").ParseDecimalXml();

            return vIBSTot + vCBS;
        }
        #endregion Tributação IBS / CBS

        #region Informações Complementares

        /// <summary>
        /// Concatenates labelled pieces in a fixed order, each ending with " |". It then appends at
        /// most one approximate-tax sentence and strips the trailing pipe.
        /// </summary>
        private string ObterInformacoesComplementaresDoXml(XmlDocument xmlDoc)
        {
            string informacoesComplementares = string.Empty;

            var xInfComp = ObterTagXml(xmlDoc, "xInfComp");

            var nfseSubstituida = ObterTagXml(xmlDoc, "chSubstda");

            var docRef = ObterTagXml(xmlDoc, "docRef");

            var codigoDaObra = ObterTagXml(xmlDoc, "cObra");

            XmlDocument xmlDocImovel = new XmlDocument();

            // inscImobFisc is read only from inside imovel, so the same tag anywhere else is
            // ignored.
            var imovel = xmlDoc.GetElementsByTagName("imovel")[0]?.OuterXml;

            string inscricaoImobiliariaFiscal = string.Empty;

            if (!String.IsNullOrEmpty(imovel))
            {
                xmlDocImovel.LoadXml(imovel);
                inscricaoImobiliariaFiscal = ObterTagXml(xmlDocImovel, "inscImobFisc");
            }

            var idEvento = ObterTagXml(xmlDoc, "idAtvEvt");

            var docTecnico = ObterTagXml(xmlDoc, "idDocTec");

            var numeroPedido = ObterTagXml(xmlDoc, "xPed");

            var numeroItemPedido = ObterxItemPedDoXml(xmlDoc);

            var informacoesAtendenciaTributariaMunicipal = ObterTagXml(xmlDoc, "xOutInf");

            // All six tax totals are parsed up front, but only one trio is printed below.
            var vTotTribFed = ObterTagXml(xmlDoc, "vTotTribFed").ParseDecimalXml();

            var vTotTribEst = ObterTagXml(xmlDoc, "vTotTribEst").ParseDecimalXml();

            var vTotTribMun = ObterTagXml(xmlDoc, "vTotTribMun").ParseDecimalXml();

            var pTotTribFed = ObterTagXml(xmlDoc, "pTotTribFed").ParseDecimalXml();

            var pTotTribEst = ObterTagXml(xmlDoc, "pTotTribEst").ParseDecimalXml();

            var pTotTribMun = ObterTagXml(xmlDoc, "pTotTribMun").ParseDecimalXml();

            // The first piece has no leading space and the later ones start with one. For example,
            // xInfComp "A" and docRef "B" give "Inf. Cont.: A | Doc. Ref.: B |".
            if (!string.IsNullOrEmpty(xInfComp))
            {
                informacoesComplementares += "Inf. Cont.: " + xInfComp + " |";
            }

            if (!string.IsNullOrEmpty(nfseSubstituida))
            {
                informacoesComplementares += " NFS-e Subst.: " + nfseSubstituida + " |";
            }

            if (!string.IsNullOrEmpty(docRef))
            {
                informacoesComplementares += " Doc. Ref.: " + docRef + " |";
            }

            if (!string.IsNullOrEmpty(codigoDaObra))
            {
                informacoesComplementares += " Cód. Obra: " + codigoDaObra + " |";
            }

            if (!string.IsNullOrEmpty(inscricaoImobiliariaFiscal))
            {
                informacoesComplementares += " Insc. Imob.: " + inscricaoImobiliariaFiscal + " |";
            }

            if (!string.IsNullOrEmpty(idEvento))
            {
                informacoesComplementares += " Cód. Evt.: " + idEvento + " |";
            }

            if (!string.IsNullOrEmpty(docTecnico))
            {
                informacoesComplementares += " Doc. Tec.: " + docTecnico + " |";
            }

            if (!string.IsNullOrEmpty(numeroPedido))
            {
                informacoesComplementares += " Núm. Ped.: " + numeroPedido + " |";
            }

            if (!string.IsNullOrEmpty(numeroItemPedido))
            {
                informacoesComplementares += " Item Ped.: " + numeroItemPedido + " |";
            }

            if (!string.IsNullOrEmpty(informacoesAtendenciaTributariaMunicipal))
            {
                informacoesComplementares += " Inf. A. T. Mun.: " + informacoesAtendenciaTributariaMunicipal + " |";
            }

            // A vTotTrib element selects the money trio in R$ even when pTotTrib also exists. The
            // percentage trio is used only without vTotTrib. Neither sentence ends with a pipe, so
            // a note with either keeps the last " |" of the preceding piece in the middle.
            if (xmlDoc.GetElementsByTagName("vTotTrib").Count > 0)
            {
                informacoesComplementares +=
                $" Totais Aproximados dos Tributos cfe. Lei nº 12.741/2012: Federais: R$ {FormatarValorBr(vTotTribFed)} ; Estaduais: R$ {FormatarValorBr(vTotTribEst)} ; Municipais: R$ {FormatarValorBr(vTotTribMun)}";
            }
            else if (xmlDoc.GetElementsByTagName("pTotTrib").Count > 0)
            {
                informacoesComplementares +=
                $" Totais Aproximados dos Tributos cfe. Lei nº 12.741/2012: Federais: {FormatarValorBr(pTotTribFed)} % ; Estaduais: {FormatarValorBr(pTotTribEst)} % ; Municipais: {FormatarValorBr(pTotTribMun)} %";
            }

            // SafeTrim runs before RemoverUltimoPipe. For example, "Inf. Cont.: A | Doc. Ref.: B
            // |" becomes "Inf. Cont.: A | Doc. Ref.: B ", keeping the space that stood before the
            // removed pipe.
            return RemoverUltimoPipe(informacoesComplementares.SafeTrim());
        }
        /// <summary>
        /// TrimEnd removes every trailing '|', not only one. Null or empty input returns
        /// string.Empty.
        /// </summary>
        private string RemoverUltimoPipe(string texto)
        {
            if (string.IsNullOrEmpty(texto)) return string.Empty;
            
            if (texto.EndsWith("|"))
            {
                return texto.TrimEnd('|');
            }
            
            return texto;
        }
        /// <summary>
        /// Joins the text of every xItemPed in document order with " | ". For example, "1" and "2"
        /// give "1 | 2". With no elements the loop never runs and the result is an empty string.
        /// </summary>
        private string ObterxItemPedDoXml(XmlDocument xmlDoc)
        {
            const string tag = "xItemPed";

            XmlNodeList nodes = xmlDoc.GetElementsByTagName(tag);

            string retorno = string.Empty;

            for (int i = 0; i < nodes.Count; i++)
            {
                if (i != 0)
                    retorno += " | ";

                retorno += xmlDoc.GetElementsByTagName(tag)[i]?.InnerText;
            }

            return retorno.SafeTrim();
        }
        #endregion Informações Complementares

        #region Metodos Auxiliares
        /// <summary>
        /// Returns the InnerText of the first element with this name anywhere in the given
        /// document. XmlNodeList's indexer returns null past the end, so an absent tag yields null
        /// rather than string.Empty. The catch path is the only place this method produces an empty
        /// string.
        /// </summary>
        private string ObterTagXml(XmlDocument xmlDoc, string nomeCampo)
        {
            try
            {
                return xmlDoc.GetElementsByTagName(nomeCampo)[0]?.InnerText;
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Passes the raw tag text and the fallback date to ConverterDataXmlParaHorarioDeBrasilia.
        /// Every call in ConverterPara passes DateTime.MinValue.
        /// </summary>
        private DateTime ObterTagData(XmlDocument xmlDoc, string nomeCampo, DateTime dateTime)
        {
            return ObterTagXml(xmlDoc, nomeCampo).ConverterDataXmlParaHorarioDeBrasilia(dateTime);
        }
        /// <summary>
        /// Null or empty input returns string.Empty before any work. After SomenteNumeros, the
        /// digit count chooses the layout: 9 splits after the first character; 10 pads a
        /// two-character prefix to three with ComZerosAEsquerda inside parentheses; 11 puts a
        /// three-character prefix in parentheses; 12 converts a four-character prefix to int. Any
        /// other length is returned as it is.
        /// </summary>
        private string FormatarTelefone(string telefone)
        {
            if (string.IsNullOrEmpty(telefone)) return string.Empty;

            try
            {
                telefone = telefone.SomenteNumeros();

                switch (telefone.Length)
                {
                    case 9:
                        return telefone.SubStringInicioAte(1) + " " + telefone.SubStringAteFinal(1);
                    case 10:
                        return "(" + telefone.SubStringInicioAte(2).ComZerosAEsquerda(3) + ") " + telefone.SubStringAteFinal(2);
                    case 11:
                        return "(" + telefone.SubStringInicioAte(3) + ") " + telefone.SubStringAteFinal(3);
                    case 12:
                        // Going through int means the printed prefix carries no leading zeros.
                        var ddd = telefone.SubStringInicioAte(4).To<int>();
                        return $"({ddd}) {telefone.SubStringAteFinal(4)}";
                    default:
                        return telefone;
                }
            }
            catch
            {
                // Returns the digits-only value when the failure happens after SomenteNumeros, or
                // the original text when SomenteNumeros itself threw.
                return telefone;
            }
        }
        /// <summary>
        /// Uses pt-BR with "n2", so 1234.5 becomes "1.234,50" and 0 becomes "0,00".
        /// </summary>
        private string FormatarValorBr(decimal valor)
        {
            return valor.ToString("n2", CultureInfo.CreateSpecificCulture("pt-BR"));
        }
        /// <summary>
        /// Queries the County table of the entity's company database for rows whose IbgeCode equals
        /// the given code and takes the first one. Each call is a separate query, and one
        /// conversion makes several of them.
        /// </summary>
        private (string, string, string) ObterMunicipioPeloIbge(Entidade entidade, string ibge)
        {
            var counties = DBTaxOne.CreateObject<County>(entidade.CompanyDb);

            var tableQuery = new TableQuery(counties);
            tableQuery.Where.Add(new QueryParam(counties.Collumns[County.FieldsName.IbgeCode], ibge));


            var documentsQueryResult = counties.FillCollection(tableQuery);

            // With no match, a new County created without a company database supplies the returned
            // values, so callers print its default Name, State and Country.
            var document = documentsQueryResult.FirstOrDefault() ?? DBTaxOne.CreateObject<County>();

            return (document.Name, document.State, document.Country);
        }
        #endregion Metodos Auxiliares
    }
}
