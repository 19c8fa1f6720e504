/*
 * Maps one row of the Entidade table onto typed properties. Each column has a name in FieldsName
 * and a TableAdapterField built from that name with a label and a type or text length. Each
 * property reads the field through GetInt32, GetString, GetBoolean, GetDecimal or GetDateTime and
 * writes to its Value. Beyond these pass-through columns the class adds little. FillLines fills
 * Responsaveis with EntidadeResponsavel rows whose Entidade column equals this ID. TipoEndereco
 * turns a stored 0 into null. PartnerTelEnum views PartnerTelephoneId as an enum.
 */
using System;
using System.Data;
using Nampula.DI;
using System.Collections.Generic;

namespace TaxOne.DI.Entidades
{
    /// <summary>
    /// Derives from TableAdapter in Nampula.DI, passing the table name and a false flag to its
    /// constructor. Each column is declared below as a private TableAdapterField. Responsaveis is
    /// not one of those fields: it is an ordinary list property, null until FillLines runs or a
    /// caller assigns it.
    /// </summary>
    public class Entidade : TableAdapter
    {
        /// <summary>
        /// A struct used only to hold the static table name; its instances carry no data.
        /// </summary>
        public struct Definition
        {
            /// <summary>
            /// This is the name passed to the base constructor, so changing it points the whole
            /// class at a different table.
            /// </summary>
            public static readonly String TableName = "Entidade";
        }

        /// <summary>
        /// Column names, one per TableAdapterField, each spelled the same as the property that
        /// reads it. They are static readonly rather than const, so they cannot appear in switch
        /// case labels or attribute arguments. Other classes can still read them, the way FillLines
        /// reads EntidadeResponsavel.FieldsName.Entidade to build a filter pair. The string, not
        /// the property name, is what reaches the field, so spellings such as
        /// ConsiderarreferenciadosDocBase must stay exactly as they are unless the column is
        /// renamed as well.
        /// </summary>
        public struct FieldsName
        {
            /// <summary>
            /// The key column. EntidadeResponsavel rows point back to an entity through their own
            /// Entidade column, and FillLines compares that column with the value read under this
            /// name.
            /// </summary>
            public static readonly String ID = "ID";
            public static readonly String RazaoSocial = "RazaoSocial";
            public static readonly String NomeFantasia = "NomeFantasia";
            public static readonly String CNPJ = "CNPJ";
            public static readonly String CNO = "CNO";
            public static readonly String CPF = "CPF";
            public static readonly String DataCadastro = "DataCadastro";
            public static readonly String Pais = "Pais";
            public static readonly String UF = "UF";
            public static readonly String IE = "IE";
            public static readonly String IM = "IM";
            public static readonly String Municipio = "Municipio";
            public static readonly String MunicipioCodigoIBGE = "MunicipioCodigoIBGE";
            public static readonly String MunicipioDescricao = "MunicipioDescricao";
            public static readonly String MunicipioCodigoReceita = "MunicipioCodigoReceita";
            public static readonly String Suframa = "Suframa";
            public static readonly String NIRE = "NIRE";
            public static readonly String IndicadorAtividade = "IndicadorAtividade";
            /// <summary>
            /// IndicadorAtividade and IndicadorAtividadeId are two separate Int32 columns whose
            /// fields share one label, so only these names tell them apart.
            /// </summary>
            public static readonly String IndicadorAtividadeId = "IndicadorAtividadeId";
            public static readonly String IndicadorNatureza = "IndicadorNatureza";
            public static readonly String ContribuinteIPI = "ContribuinteIPI";
            public static readonly String CEP = "CEP";
            public static readonly String Endereco = "Endereco";
            public static readonly String Numero = "Numero";
            public static readonly String Complemento = "Complemento";
            public static readonly String Bairro = "Bairro";
            public static readonly String TipoEndereco = "TipoEndereco";
            public static readonly String FoneDDD = "FoneDDD";
            public static readonly String Fone = "Fone";
            public static readonly String FaxDDD = "FaxDDD";
            public static readonly String Fax = "Fax";
            public static readonly String FoneSACModel22 = "FoneSACModel22";
            public static readonly String Email = "Email";
            public static readonly String CompanyDb = "CompanyDb";
            public static readonly String UserName = "UserName";
            public static readonly String PrjCode = "PrjCode";
            public static readonly String BusinessPlaceId = "BusinessPlaceId";
            /// <summary>
            /// An Int32 column, like BusinessPlaceId. Nothing in this class checks that the number
            /// matches another Entidade row or loads the row it may refer to.
            /// </summary>
            public static readonly String MatrizConsolidadora = "MatrizConsolidadora";
            public static readonly String CaixaPostal = "CaixaPostal";
            public static readonly String SubstitutoTributario = "SubstitutoTributario";
            public static readonly String Password = "Password";
            public static readonly String CnaeId = "CnaeId";
            public static readonly String ImageArchiveId = "ImageArchiveId";
            public static readonly String HideCommentsP2 = "HideCommentsP2";
            public static readonly String Iniciais = "Iniciais";
            public static readonly String Finais = "Finais";
            public static readonly String GerarMagneticosPeriodoParcial = "GerarMagneticosPeriodoParcial";
            public static readonly String IsCloud = "IsCloud";
            public static readonly String PrintBaseCalcWhenTaxComp = "PrintBaseCalcWhenTaxComp";
            public static readonly String EnderecoSMTPEmail = "EnderecoSMTPEmail";
            public static readonly String PortaSMTPEmail = "PortaSMTPEmail";
            public static readonly String EmailSMTPEmail = "EmailSMTPEmail";
            public static readonly String EnviarCopiaEmail = "EnviarCopiaEmail";
            public static readonly String UsuarioEmail = "UsuarioEmail";
            public static readonly String SenhaEmail = "SenhaEmail";
            public static readonly String UsarTLSSSL = "UsarTLSSSL";
            public static readonly String EhProdutorRural = "EhProdutorRural";
            public static readonly String NaturezaJuridicaREINF = "NaturezaJuridicaREINF";
            public static readonly String CreditoEstimuloCoeficiente = "CreditoEstimuloCoeficiente";
            public static readonly String OptanteConvenio11503 = "OptanteConvenio11503";
            public static readonly String TotalItemByQuantityAndUnitPrice = "TotalItemByQuantityAndUnitPrice";
            public static readonly String ConsiderarNaturezaPorCst = "ConsiderarNaturezaPorCst";
            public static readonly String DestacarDescontoLinhaEmissaoPropria = "DestacarDescontoLinhaEmissaoPropria";
            public static readonly String DataHoraUsuarioLogado = "DataHoraUsuarioLogado";
            public static readonly String FusoHorarioPersonalizado = "FusoHorarioPersonalizado";
            public static readonly String FusoHorarioId = "FusoHorarioId";
            public static readonly String FusoHorarioVerao = "FusoHorarioVerao";
            public static readonly String TipoBaseCalculoCIAP = "TipoBaseCalculoCIAP";
            public static readonly String NaoTributarContribuicoesOperacaoNaoRealizada = "NaoTributarContribuicoesOperacaoNaoRealizada";
            public static readonly String RessarcimentoCat42SomenteItemComCest = "RessarcimentoCat42SomenteItemComCest";
            public static readonly String RessarcimentoADRCSTSomenteItemComCest = "RessarcimentoADRCSTSomenteItemComCest";
            public static readonly String RessarcimentoADRCSTCDSomenteItemComCest = "RessarcimentoADRCSTCDSomenteItemComCest";
            /// <summary>
            /// Keep this spelling: this string is the column name, while the label text "Código
            /// Bacen do SAP" is a separate constructor argument and does not change it.
            /// </summary>
            public static readonly String ConsiderarCodigoBacemDoSap = "ConsiderarCodigoBacemDoSap";
            public static readonly String ControleDeEstoqueTerceirosPorNotaFiscal = "ControleDeEstoqueTerceirosPorNotaFiscal";
            public static readonly String CreditoEstimuloFatorReducao = "CreditoEstimuloFatorReducao";
            public static readonly String CreditoEstimuloAliqFatorReducao = "CreditoEstimuloAliqFatorReducao";
            public static readonly String ConsiderarNomeEstrangeiroParaDescricaoDoItem = "ConsiderarNomeEstrangeiroParaDescricaoDoItem";
            public static readonly String ClassificacaoEquiparadoIndustrial = "ClassificacaoEquiparadoIndustrial";
            public static readonly String ServicoPrestPorCompetenciaContrib = "ServicoPrestPorCompetenciaContrib";
            /// <summary>
            /// The lowercase r in Considerarreferenciados, here and in the next name, is part of
            /// the column name and must be matched exactly wherever these strings are used.
            /// </summary>
            public static readonly String ConsiderarreferenciadosDocBase = "ConsiderarreferenciadosDocBase";
            public static readonly String ConsiderarreferenciadosDocRef = "ConsiderarreferenciadosDocRef";
            public static readonly String ApurarGIAFApuracaoICMS = "ApurarGIAFApuracaoICMS";
            public static readonly String PriceListTransfPmc = "PriceListTransfPmc";
            public static readonly String Incoterms = "Incoterms";
            public static readonly String PrecoCustomizadoDCRE = "PrecoCustomizadoDCRE";
            public static readonly String ConsiderarIcmsEfetivoDaLinha = "ConsiderarIcmsEfetivoDaLinha";
            public static readonly String RessarcimentoCat42SomenteMovEstoque = "RessarcimentoCat42SomenteMovEstoque";
            public static readonly String RegimeCumulativoId = "RegimeCumulativoId";
            public static readonly String IndicadorComposicaoReceitaId = "IndicadorComposicaoReceitaId";
            public static readonly String CodigoReceitaM205 = "CodigoReceitaM205";
            public static readonly String CodigoReceitaM605 = "CodigoReceitaM605";
            public static readonly String CodigoReceitaM205Cumulativa = "CodigoReceitaM205Cumulativa";
            public static readonly String CodigoReceitaM605Cumulativa = "CodigoReceitaM605Cumulativa";
            public static readonly String ConsiderarAliqPisCofinsEmValor = "ConsiderarAliqPisCofinsEmValor";
            public static readonly String UsarDownloadAutomaticoEcf = "UsarDownloadAutomaticoEcf";
            public static readonly String CodigoEmpresaEcf = "CodigoEmpresaEcf";
            public static readonly String SenhaEcf = "SenhaEcf";
            public static readonly String UsuarioEcf = "UsuarioEcf";
            public static readonly String SituacaoEcf = "SituacaoEcf";
            public static readonly String CaminhoDownloadEcf = "CaminhoDownloadEcf";
            public static readonly String DataInicioServicoEcf = "DataInicioServicoEcf";
            public static readonly String HoraServicoEcf = "HoraServicoEcf";
            public static readonly String UltimaConsultaEcf = "UltimaConsultaEcf";
            public static readonly String PeriodoPesquisaEcf = "PeriodoPesquisaEcf";
            public static readonly String IncidenciaTributariaId = "IncidenciaTributariaId";
            public static readonly String ApropriacaoCreditoId = "ApropriacaoCreditoId";
            public static readonly String TipoContribuicaoId = "TipoContribuicaoId";
            public static readonly String PrioridadeUsoCreditoId = "PrioridadeUsoCreditoId";
            public static readonly String GerarObservacaoDocEmissaoPropria = "GerarObservacaoDocEmissaoPropria";
            public static readonly String NaoConsiderarComoTributavelCSTComIcmsSt = "NaoConsiderarComoTributavelCSTComIcmsSt";
            public static readonly String EditarValoresEncerramentoCIAP = "EditarValoresEncerramentoCIAP";
            public static readonly String EmpresaNaoContribuinteICMS = "EmpresaNaoContribuinteICMS";
            public static readonly String CodigoBarrasItemCustomizado = "CodigoBarrasItemCustomizado";
            public static readonly String CampoCodigoBarrasItemCustomizado = "CampoCodigoBarrasItemCustomizado";
            public static readonly String ProcessamentoSimultaneoEntidades = "ProcessamentoSimultaneoEntidades";
            public static readonly String EscrituracaoMatrizContribuicoes = "EscrituracaoMatrizContribuicoes";
            public static readonly String AgruparRegistroD600 = "AgruparRegistroD600";
            public static readonly String FiltrarDocMvPorDataDeSaida = "FiltrarDocMvPorDataDeSaida";
            public static readonly String ConsiderarBaseCalculoPisCofinsEmValor = "ConsiderarBaseCalculoPisCofinsEmValor";
            public static readonly String CampoBaseCalculoValorPISCOFINS = "CampoBaseCalculoValorPISCOFINS";
            public static readonly String CampoBcIcmsMonofasico = "CampoBcIcmsMonofasico";
            public static readonly String CampoAliquotaIcmsMonofasico = "CampoAliquotaIcmsMonofasico";
            public static readonly String ConsiderarIcmsMonofasico = "ConsiderarIcmsMonofasico";
            public static readonly String ApuracaoDIFALRegistroC101 = "ApuracaoDIFALRegistroC101";
            public static readonly String Sigla = "Sigla";
            public static readonly String NaoExecutarGeracaoDosBlocosEmParalelo = "NaoExecutarGeracaoDosBlocosEmParalelo";
            public static readonly String GerarCamposDECRED = "GerarCamposDECRED";
            public static readonly String NaoGerarCreditoICMSZFM = "NaoGerarCreditoICMSZFM";
            public static readonly String UsarBRONeNaFCI = "UsarBRONeNaFCI";
            public static readonly String NaoConsiderarContasReceberRegimeCaixa = "NaoConsiderarContasReceberRegimeCaixa";
            public static readonly String ConsiderarChaveAcessoTripleOne = "ConsiderarChaveAcessoTripleOne";
            public static readonly String DespesaAdicionalIPI = "DespesaAdicionalIPI";
            public static readonly String IsDespesaAdicionalICMS = "IsDespesaAdicionalICMS";
            public static readonly String DespesaAdicionalICMS = "DespesaAdicionalICMS";
            public static readonly String DelSpecialCharFromItemCode = "DelSpecialCharFromItemCode";
            public static readonly String GerarTagsCombustivel = "GerarTagsCombustivel";
            public static readonly String BloquearDocPorPeriodo = "BloquearDocPorPeriodo";
            /// <summary>
            /// Starts with a lowercase letter, as does its property. The string passes to the field
            /// unchanged.
            /// </summary>
            public static readonly String naoListarEntidadeBaseNaoLogada = "naoListarEntidadeBaseNaoLogada";
            public static readonly String CampoQtUnPadraoTribIpi = "CampoQtUnPadraoTribIpi";
            public static readonly String CampoValorUnTribIpi = "CampoValorUnTribIpi";
            public static readonly String CampoAliqValorPISCOFINS = "CampoAliqValorPISCOFINS";
            public static readonly String CampoValorIcmsDiferimento = "CampoValorIcmsDiferimento";
            public static readonly String ConsiderarCstClassTribDoSap = "ConsiderarCstClassTribDoSap";
            public static readonly String UsarUnidadeMedidaPadraoSap8 = "UsarUnidadeMedidaPadraoSap8";
            public static readonly String PriceListPmc = "PriceListPmc";
            /// <summary>
            /// Stored as a plain Int32. PartnerTelEnum reads and writes this same column through a
            /// cast and has no column of its own.
            /// </summary>
            public static readonly String PartnerTelephoneId = "PartnerTelephoneId";
            public static readonly String RegularizacaoDeParceiroDeNegocio = "RegularizacaoDeParceiroDeNegocio";
        }

        /// <summary>
        /// Built with the seven-argument form (Int32, 11, 0, true, true) also used for the keys of
        /// ItensChave, Parametros and Utilizacoes; BacenCountry alone differs. FillLines reads this
        /// value through ID to filter EntidadeResponsavel rows.
        /// </summary>
        private TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, "Código", DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// Names, address, e-mail and the ECF download path use 254 characters, the widest text
        /// size in this class.
        /// </summary>
        private TableAdapterField m_RazaoSocial = new TableAdapterField(FieldsName.RazaoSocial, "Razão Social", 254);
        private TableAdapterField m_NomeFantasia = new TableAdapterField(FieldsName.NomeFantasia, "Nome Fantasia", 254);
        /// <summary>
        /// Twenty characters leave room for a masked CNPJ. "12.345.678/0001-90" is 18 characters,
        /// and only 14 once RemoverCaracteresDoCpfCnpj from the Dimob extensions strips it to
        /// digits.
        /// </summary>
        private TableAdapterField m_CNPJ = new TableAdapterField(FieldsName.CNPJ, "CNPJ", 20);
        private TableAdapterField m_CNO = new TableAdapterField(FieldsName.CNO, "CNO", 20);
        /// <summary>
        /// Same 20-character room as CNPJ. A masked CPF such as "123.456.789-01" takes 14
        /// characters, and its digits alone take 11. The class keeps CNPJ and CPF side by side and
        /// neither requires one of them nor rejects having both.
        /// </summary>
        private TableAdapterField m_CPF = new TableAdapterField(FieldsName.CPF, "CPF", 20);
        /// <summary>
        /// A DateTime column. What the property returns when nothing is stored depends on
        /// TableAdapterField.GetDateTime, not on this class.
        /// </summary>
        private TableAdapterField m_DataCadastro = new TableAdapterField(FieldsName.DataCadastro, "Data de Cadastro", DbType.DateTime);
        /// <summary>
        /// The country as text of up to 10 characters. BacenCountry keys its countries by a
        /// 3-character String Id, but nothing in Entidade links Pais to that table.
        /// </summary>
        private TableAdapterField m_Pais = new TableAdapterField(FieldsName.Pais, "País", 10);
        /// <summary>
        /// Two characters, the length of a Brazilian state abbreviation such as SP.
        /// </summary>
        private TableAdapterField m_UF = new TableAdapterField(FieldsName.UF, "UF", 2);
        /// <summary>
        /// State and municipal registrations are 30-character text. Their formats vary by state and
        /// city, and this class checks neither.
        /// </summary>
        private TableAdapterField m_IE = new TableAdapterField(FieldsName.IE, "Inscrição Estadual", 30);
        private TableAdapterField m_IM = new TableAdapterField(FieldsName.IM, "Inscrição Municipal", 30);
        /// <summary>
        /// The municipality is kept four ways: this Int32, the IBGE code, the Receita code and a
        /// description. The class keeps no link between them, so a caller that changes one has to
        /// set the others to match.
        /// </summary>
        private TableAdapterField m_Municipio = new TableAdapterField(FieldsName.Municipio, "Município", DbType.Int32);
        /// <summary>
        /// Text of up to 20 characters, while an IBGE municipality code has 7 digits, e.g. 3550308.
        /// Because it is a string, whatever formatting the caller gives is stored as given.
        /// </summary>
        private TableAdapterField m_MunicipioCodigoIBGE = new TableAdapterField(FieldsName.MunicipioCodigoIBGE, "Código IBGE do Município", 20);
        /// <summary>
        /// Shares the label "Município" with the Int32 Municipio field; only the column names
        /// differ.
        /// </summary>
        private TableAdapterField m_MunicipioDescricao = new TableAdapterField(FieldsName.MunicipioDescricao, "Município", 100);
        private TableAdapterField m_MunicipioCodigoReceita = new TableAdapterField(FieldsName.MunicipioCodigoReceita, "Código do Município na Receita", 20);
        private TableAdapterField m_Suframa = new TableAdapterField(FieldsName.Suframa, "Suframa", 30);
        private TableAdapterField m_NIRE = new TableAdapterField(FieldsName.NIRE, "NIRE", 30);
        private TableAdapterField m_IndicadorAtividade = new TableAdapterField(FieldsName.IndicadorAtividade, "Indicador de Atividade", DbType.Int32);
        /// <summary>
        /// Same label as IndicadorAtividade above, and both are Int32. These are two columns a
        /// label alone cannot tell apart, so code has to pick one by name.
        /// </summary>
        private TableAdapterField m_IndicadorAtividadeId = new TableAdapterField(FieldsName.IndicadorAtividadeId, "Indicador de Atividade", DbType.Int32);
        private TableAdapterField m_IndicadorNatureza = new TableAdapterField(FieldsName.IndicadorNatureza, "Indicador da Natureza", DbType.Int32);
        private TableAdapterField m_ContribuinteIPI = new TableAdapterField(FieldsName.ContribuinteIPI, "Contribuinte do IPI", DbType.Boolean);
        /// <summary>
        /// Twenty characters for a postal code of 8 digits. "01310-100" with its hyphen is 9, so
        /// both masked and unmasked forms fit.
        /// </summary>
        private TableAdapterField m_CEP = new TableAdapterField(FieldsName.CEP, "CEP", 20);
        private TableAdapterField m_Endereco = new TableAdapterField(FieldsName.Endereco, "Endereço", 254);
        private TableAdapterField m_Numero = new TableAdapterField(FieldsName.Numero, "Número", 20);
        private TableAdapterField m_Complemento = new TableAdapterField(FieldsName.Complemento, "Complemento", 100);
        private TableAdapterField m_Bairro = new TableAdapterField(FieldsName.Bairro, "Bairro", 100);
        /// <summary>
        /// A plain Int32 here. The TipoEndereco property is the only one in the class that maps a
        /// stored value, turning 0 into null.
        /// </summary>
        private TableAdapterField m_TipoEndereco = new TableAdapterField(FieldsName.TipoEndereco, "Tipo de Endereço", DbType.Int32);
        /// <summary>
        /// The area code is kept apart from the number in up to 5 characters, and FaxDDD and Fax
        /// repeat the same split for the fax.
        /// </summary>
        private TableAdapterField m_FoneDDD = new TableAdapterField(FieldsName.FoneDDD, "DDD", 5);
        private TableAdapterField m_Fone = new TableAdapterField(FieldsName.Fone, "Telefone", 20);
        private TableAdapterField m_FaxDDD = new TableAdapterField(FieldsName.FaxDDD, "DDD do Fax", 5);
        private TableAdapterField m_Fax = new TableAdapterField(FieldsName.Fax, "Fax", 20);
        private TableAdapterField m_FoneSACModel22 = new TableAdapterField(FieldsName.FoneSACModel22, "Telefone SAC", 20);
        private TableAdapterField m_Email = new TableAdapterField(FieldsName.Email, "E-mail", 254);
        private TableAdapterField m_CompanyDb = new TableAdapterField(FieldsName.CompanyDb, "Banco de Dados da Empresa", 100);
        private TableAdapterField m_UserName = new TableAdapterField(FieldsName.UserName, "Usuário do SAP", 100);
        private TableAdapterField m_PrjCode = new TableAdapterField(FieldsName.PrjCode, "Projeto", 20);
        private TableAdapterField m_BusinessPlaceId = new TableAdapterField(FieldsName.BusinessPlaceId, "Filial", DbType.Int32);
        private TableAdapterField m_MatrizConsolidadora = new TableAdapterField(FieldsName.MatrizConsolidadora, "Matriz Consolidadora", DbType.Int32);
        private TableAdapterField m_CaixaPostal = new TableAdapterField(FieldsName.CaixaPostal, "Caixa Postal", 20);
        /// <summary>
        /// From here most columns are Boolean switches read through GetBoolean. Each is stored on
        /// its own, and this class enforces no dependency between any two of them.
        /// </summary>
        private TableAdapterField m_SubstitutoTributario = new TableAdapterField(FieldsName.SubstitutoTributario, "Substituto Tributário", DbType.Boolean);
        /// <summary>
        /// Text of up to 100 characters. SenhaEmail (254 characters) and SenhaEcf (100) are further
        /// text columns of the same kind, each read through GetString.
        /// </summary>
        private TableAdapterField m_Password = new TableAdapterField(FieldsName.Password, "Senha", 100);
        private TableAdapterField m_CnaeId = new TableAdapterField(FieldsName.CnaeId, "CNAE", 20);
        /// <summary>
        /// An Int32 labelled Logotipo; this row stores only the number.
        /// </summary>
        private TableAdapterField m_ImageArchiveId = new TableAdapterField(FieldsName.ImageArchiveId, "Logotipo", DbType.Int32);
        private TableAdapterField m_HideCommentsP2 = new TableAdapterField(FieldsName.HideCommentsP2, "Ocultar Observações", DbType.Boolean);
        private TableAdapterField m_Iniciais = new TableAdapterField(FieldsName.Iniciais, "Iniciais", DbType.Boolean);
        private TableAdapterField m_Finais = new TableAdapterField(FieldsName.Finais, "Finais", DbType.Boolean);
        private TableAdapterField m_GerarMagneticosPeriodoParcial = new TableAdapterField(FieldsName.GerarMagneticosPeriodoParcial, "Gerar Magnéticos em Período Parcial", DbType.Boolean);
        private TableAdapterField m_IsCloud = new TableAdapterField(FieldsName.IsCloud, "Cloud", DbType.Boolean);
        private TableAdapterField m_PrintBaseCalcWhenTaxComp = new TableAdapterField(FieldsName.PrintBaseCalcWhenTaxComp, "Imprimir Base de Cálculo", DbType.Boolean);
        private TableAdapterField m_EnderecoSMTPEmail = new TableAdapterField(FieldsName.EnderecoSMTPEmail, "Servidor SMTP", 254);
        /// <summary>
        /// The port is stored as text of up to 10 characters, not as an Int32. Code that needs a
        /// number has to parse it and handle text that is not one.
        /// </summary>
        private TableAdapterField m_PortaSMTPEmail = new TableAdapterField(FieldsName.PortaSMTPEmail, "Porta SMTP", 10);
        private TableAdapterField m_EmailSMTPEmail = new TableAdapterField(FieldsName.EmailSMTPEmail, "E-mail SMTP", 254);
        private TableAdapterField m_EnviarCopiaEmail = new TableAdapterField(FieldsName.EnviarCopiaEmail, "Enviar Cópia para", 254);
        private TableAdapterField m_UsuarioEmail = new TableAdapterField(FieldsName.UsuarioEmail, "Usuário do E-mail", 254);
        private TableAdapterField m_SenhaEmail = new TableAdapterField(FieldsName.SenhaEmail, "Senha do E-mail", 254);
        private TableAdapterField m_UsarTLSSSL = new TableAdapterField(FieldsName.UsarTLSSSL, "Usar TLS/SSL", DbType.Boolean);
        private TableAdapterField m_EhProdutorRural = new TableAdapterField(FieldsName.EhProdutorRural, "Produtor Rural", DbType.Boolean);
        private TableAdapterField m_NaturezaJuridicaREINF = new TableAdapterField(FieldsName.NaturezaJuridicaREINF, "Natureza Jurídica REINF", DbType.Int32);
        private TableAdapterField m_CreditoEstimuloCoeficiente = new TableAdapterField(FieldsName.CreditoEstimuloCoeficiente, "Crédito Estímulo por Coeficiente", DbType.Boolean);
        private TableAdapterField m_OptanteConvenio11503 = new TableAdapterField(FieldsName.OptanteConvenio11503, "Optante do Convênio 115/03", DbType.Boolean);
        private TableAdapterField m_TotalItemByQuantityAndUnitPrice = new TableAdapterField(FieldsName.TotalItemByQuantityAndUnitPrice, "Total do Item por Quantidade e Preço", DbType.Boolean);
        private TableAdapterField m_ConsiderarNaturezaPorCst = new TableAdapterField(FieldsName.ConsiderarNaturezaPorCst, "Considerar Natureza por CST", DbType.Boolean);
        private TableAdapterField m_DestacarDescontoLinhaEmissaoPropria = new TableAdapterField(FieldsName.DestacarDescontoLinhaEmissaoPropria, "Destacar Desconto da Linha", DbType.Boolean);
        /// <summary>
        /// The label speaks of date and time, but the column is a Boolean, and so is its property.
        /// </summary>
        private TableAdapterField m_DataHoraUsuarioLogado = new TableAdapterField(FieldsName.DataHoraUsuarioLogado, "Data e Hora do Usuário Logado", DbType.Boolean);
        private TableAdapterField m_FusoHorarioPersonalizado = new TableAdapterField(FieldsName.FusoHorarioPersonalizado, "Fuso Horário Personalizado", DbType.Boolean);
        /// <summary>
        /// Text of up to 100 characters, paired with the FusoHorarioPersonalizado and
        /// FusoHorarioVerao flags. The class stores all three independently and checks no
        /// combination of them.
        /// </summary>
        private TableAdapterField m_FusoHorarioId = new TableAdapterField(FieldsName.FusoHorarioId, "Fuso Horário", 100);
        private TableAdapterField m_FusoHorarioVerao = new TableAdapterField(FieldsName.FusoHorarioVerao, "Horário de Verão", DbType.Boolean);
        private TableAdapterField m_TipoBaseCalculoCIAP = new TableAdapterField(FieldsName.TipoBaseCalculoCIAP, "Tipo da Base de Cálculo do CIAP", DbType.Int32);
        private TableAdapterField m_NaoTributarContribuicoesOperacaoNaoRealizada = new TableAdapterField(FieldsName.NaoTributarContribuicoesOperacaoNaoRealizada, "Não Tributar Contribuições de Operação Não Realizada", DbType.Boolean);
        private TableAdapterField m_RessarcimentoCat42SomenteItemComCest = new TableAdapterField(FieldsName.RessarcimentoCat42SomenteItemComCest, "Ressarcimento Cat42 Somente Item com CEST", DbType.Boolean);
        private TableAdapterField m_RessarcimentoADRCSTSomenteItemComCest = new TableAdapterField(FieldsName.RessarcimentoADRCSTSomenteItemComCest, "Ressarcimento ADRCST Somente Item com CEST", DbType.Boolean);
        private TableAdapterField m_RessarcimentoADRCSTCDSomenteItemComCest = new TableAdapterField(FieldsName.RessarcimentoADRCSTCDSomenteItemComCest, "Ressarcimento ADRCSTCD Somente Item com CEST", DbType.Boolean);
        private TableAdapterField m_ConsiderarCodigoBacemDoSap = new TableAdapterField(FieldsName.ConsiderarCodigoBacemDoSap, "Considerar Código Bacen do SAP", DbType.Boolean);
        private TableAdapterField m_ControleDeEstoqueTerceirosPorNotaFiscal = new TableAdapterField(FieldsName.ControleDeEstoqueTerceirosPorNotaFiscal, "Controle de Estoque de Terceiros por Nota Fiscal", DbType.Boolean);
        private TableAdapterField m_CreditoEstimuloFatorReducao = new TableAdapterField(FieldsName.CreditoEstimuloFatorReducao, "Crédito Estímulo por Fator de Redução", DbType.Boolean);
        /// <summary>
        /// The only Decimal column in Entidade, sized 19 and 6 like Quantidade in
        /// DeclaracaoExportacaoItensChave. It sits next to the CreditoEstimuloFatorReducao flag,
        /// and the class does not tie the rate to that flag being set.
        /// </summary>
        private TableAdapterField m_CreditoEstimuloAliqFatorReducao = new TableAdapterField(FieldsName.CreditoEstimuloAliqFatorReducao, "Alíquota do Fator de Redução", DbType.Decimal, 19, 6);
        private TableAdapterField m_ConsiderarNomeEstrangeiroParaDescricaoDoItem = new TableAdapterField(FieldsName.ConsiderarNomeEstrangeiroParaDescricaoDoItem, "Considerar Nome Estrangeiro na Descrição do Item", DbType.Boolean);
        private TableAdapterField m_ClassificacaoEquiparadoIndustrial = new TableAdapterField(FieldsName.ClassificacaoEquiparadoIndustrial, "Classificação de Equiparado a Industrial", DbType.Int32);
        private TableAdapterField m_ServicoPrestPorCompetenciaContrib = new TableAdapterField(FieldsName.ServicoPrestPorCompetenciaContrib, "Serviço Prestado por Competência", DbType.Boolean);
        private TableAdapterField m_ConsiderarreferenciadosDocBase = new TableAdapterField(FieldsName.ConsiderarreferenciadosDocBase, "Considerar Referenciados do Documento Base", DbType.Boolean);
        private TableAdapterField m_ConsiderarreferenciadosDocRef = new TableAdapterField(FieldsName.ConsiderarreferenciadosDocRef, "Considerar Referenciados do Documento de Referência", DbType.Boolean);
        private TableAdapterField m_ApurarGIAFApuracaoICMS = new TableAdapterField(FieldsName.ApurarGIAFApuracaoICMS, "Apurar GIAF na Apuração do ICMS", DbType.Boolean);
        /// <summary>
        /// An Int32 column. PriceListPmc, declared near the end, is a separate column with its own
        /// name and value.
        /// </summary>
        private TableAdapterField m_PriceListTransfPmc = new TableAdapterField(FieldsName.PriceListTransfPmc, "Lista de Preço de Transferência PMC", DbType.Int32);
        private TableAdapterField m_Incoterms = new TableAdapterField(FieldsName.Incoterms, "Incoterms", DbType.Int32);
        private TableAdapterField m_PrecoCustomizadoDCRE = new TableAdapterField(FieldsName.PrecoCustomizadoDCRE, "Preço Customizado DCRE", DbType.Boolean);
        private TableAdapterField m_ConsiderarIcmsEfetivoDaLinha = new TableAdapterField(FieldsName.ConsiderarIcmsEfetivoDaLinha, "Considerar ICMS Efetivo da Linha", DbType.Boolean);
        private TableAdapterField m_RessarcimentoCat42SomenteMovEstoque = new TableAdapterField(FieldsName.RessarcimentoCat42SomenteMovEstoque, "Ressarcimento Cat42 Somente Movimento de Estoque", DbType.Boolean);
        /// <summary>
        /// RegimeCumulativoId, IndicadorComposicaoReceitaId and the Id columns further down are
        /// bare Int32 values. The class loads none of the rows or enum members they may stand for.
        /// </summary>
        private TableAdapterField m_RegimeCumulativoId = new TableAdapterField(FieldsName.RegimeCumulativoId, "Regime Cumulativo", DbType.Int32);
        private TableAdapterField m_IndicadorComposicaoReceitaId = new TableAdapterField(FieldsName.IndicadorComposicaoReceitaId, "Indicador de Composição da Receita", DbType.Int32);
        /// <summary>
        /// The four receita code columns, M205, M605 and their Cumulativa variants, are
        /// 20-character text. Nothing in this class chooses between the plain pair and the
        /// Cumulativa pair.
        /// </summary>
        private TableAdapterField m_CodigoReceitaM205 = new TableAdapterField(FieldsName.CodigoReceitaM205, "Código da Receita M205", 20);
        private TableAdapterField m_CodigoReceitaM605 = new TableAdapterField(FieldsName.CodigoReceitaM605, "Código da Receita M605", 20);
        private TableAdapterField m_CodigoReceitaM205Cumulativa = new TableAdapterField(FieldsName.CodigoReceitaM205Cumulativa, "Código da Receita M205 Cumulativa", 20);
        private TableAdapterField m_CodigoReceitaM605Cumulativa = new TableAdapterField(FieldsName.CodigoReceitaM605Cumulativa, "Código da Receita M605 Cumulativa", 20);
        private TableAdapterField m_ConsiderarAliqPisCofinsEmValor = new TableAdapterField(FieldsName.ConsiderarAliqPisCofinsEmValor, "Considerar Alíquota de PIS/COFINS em Valor", DbType.Boolean);
        /// <summary>
        /// Start of the ECF settings: a download flag, company code, password, user, situation,
        /// download path, start date, time of day, last query and search period. Each is stored
        /// independently of the others.
        /// </summary>
        private TableAdapterField m_UsarDownloadAutomaticoEcf = new TableAdapterField(FieldsName.UsarDownloadAutomaticoEcf, "Usar Download Automático ECF", DbType.Boolean);
        private TableAdapterField m_CodigoEmpresaEcf = new TableAdapterField(FieldsName.CodigoEmpresaEcf, "Código da Empresa ECF", 50);
        private TableAdapterField m_SenhaEcf = new TableAdapterField(FieldsName.SenhaEcf, "Senha ECF", 100);
        private TableAdapterField m_UsuarioEcf = new TableAdapterField(FieldsName.UsuarioEcf, "Usuário ECF", 100);
        private TableAdapterField m_SituacaoEcf = new TableAdapterField(FieldsName.SituacaoEcf, "Situação ECF", 50);
        private TableAdapterField m_CaminhoDownloadEcf = new TableAdapterField(FieldsName.CaminhoDownloadEcf, "Caminho de Download ECF", 254);
        private TableAdapterField m_DataInicioServicoEcf = new TableAdapterField(FieldsName.DataInicioServicoEcf, "Data de Início do Serviço ECF", DbType.DateTime);
        /// <summary>
        /// The time of day is text of up to 10 characters, while the start date and the last query
        /// are DateTime columns. Code that combines them has to parse this text.
        /// </summary>
        private TableAdapterField m_HoraServicoEcf = new TableAdapterField(FieldsName.HoraServicoEcf, "Hora do Serviço ECF", 10);
        private TableAdapterField m_UltimaConsultaEcf = new TableAdapterField(FieldsName.UltimaConsultaEcf, "Última Consulta ECF", DbType.DateTime);
        /// <summary>
        /// A bare Int32; this class states no unit for it.
        /// </summary>
        private TableAdapterField m_PeriodoPesquisaEcf = new TableAdapterField(FieldsName.PeriodoPesquisaEcf, "Período de Pesquisa ECF", DbType.Int32);
        private TableAdapterField m_IncidenciaTributariaId = new TableAdapterField(FieldsName.IncidenciaTributariaId, "Incidência Tributária", DbType.Int32);
        private TableAdapterField m_ApropriacaoCreditoId = new TableAdapterField(FieldsName.ApropriacaoCreditoId, "Apropriação de Crédito", DbType.Int32);
        private TableAdapterField m_TipoContribuicaoId = new TableAdapterField(FieldsName.TipoContribuicaoId, "Tipo de Contribuição", DbType.Int32);
        private TableAdapterField m_PrioridadeUsoCreditoId = new TableAdapterField(FieldsName.PrioridadeUsoCreditoId, "Prioridade de Uso do Crédito", DbType.Int32);
        private TableAdapterField m_GerarObservacaoDocEmissaoPropria = new TableAdapterField(FieldsName.GerarObservacaoDocEmissaoPropria, "Gerar Observação no Documento de Emissão Própria", DbType.Boolean);
        private TableAdapterField m_NaoConsiderarComoTributavelCSTComIcmsSt = new TableAdapterField(FieldsName.NaoConsiderarComoTributavelCSTComIcmsSt, "Não Considerar como Tributável CST com ICMS ST", DbType.Boolean);
        private TableAdapterField m_EditarValoresEncerramentoCIAP = new TableAdapterField(FieldsName.EditarValoresEncerramentoCIAP, "Editar Valores de Encerramento do CIAP", DbType.Boolean);
        private TableAdapterField m_EmpresaNaoContribuinteICMS = new TableAdapterField(FieldsName.EmpresaNaoContribuinteICMS, "Empresa Não Contribuinte do ICMS", DbType.Boolean);
        private TableAdapterField m_CodigoBarrasItemCustomizado = new TableAdapterField(FieldsName.CodigoBarrasItemCustomizado, "Código de Barras do Item Customizado", DbType.Boolean);
        /// <summary>
        /// Holds up to 100 characters next to the CodigoBarrasItemCustomizado flag. The same
        /// pattern, a flag plus a Campo text, repeats for the PIS/COFINS base and the monofásico
        /// ICMS columns below.
        /// </summary>
        private TableAdapterField m_CampoCodigoBarrasItemCustomizado = new TableAdapterField(FieldsName.CampoCodigoBarrasItemCustomizado, "Campo do Código de Barras do Item", 100);
        private TableAdapterField m_ProcessamentoSimultaneoEntidades = new TableAdapterField(FieldsName.ProcessamentoSimultaneoEntidades, "Processamento Simultâneo de Entidades", DbType.Boolean);
        private TableAdapterField m_EscrituracaoMatrizContribuicoes = new TableAdapterField(FieldsName.EscrituracaoMatrizContribuicoes, "Escrituração na Matriz das Contribuições", DbType.Boolean);
        /// <summary>
        /// The label speaks of grouping, yet the column is Int32 rather than Boolean, so more than
        /// two values can be stored.
        /// </summary>
        private TableAdapterField m_AgruparRegistroD600 = new TableAdapterField(FieldsName.AgruparRegistroD600, "Agrupar Registro D600", DbType.Int32);
        private TableAdapterField m_FiltrarDocMvPorDataDeSaida = new TableAdapterField(FieldsName.FiltrarDocMvPorDataDeSaida, "Filtrar Documentos por Data de Saída", DbType.Boolean);
        private TableAdapterField m_ConsiderarBaseCalculoPisCofinsEmValor = new TableAdapterField(FieldsName.ConsiderarBaseCalculoPisCofinsEmValor, "Considerar Base de Cálculo de PIS/COFINS em Valor", DbType.Boolean);
        /// <summary>
        /// Text of up to 100 characters used beside the ConsiderarBaseCalculoPisCofinsEmValor flag.
        /// The class does not check that the flag and this text agree.
        /// </summary>
        private TableAdapterField m_CampoBaseCalculoValorPISCOFINS = new TableAdapterField(FieldsName.CampoBaseCalculoValorPISCOFINS, "Campo da Base de Cálculo de PIS/COFINS", 100);
        /// <summary>
        /// The base and rate texts for monofásico ICMS sit with the ConsiderarIcmsMonofasico flag.
        /// All three are stored separately, and either text can be set while the flag is false.
        /// </summary>
        private TableAdapterField m_CampoBcIcmsMonofasico = new TableAdapterField(FieldsName.CampoBcIcmsMonofasico, "Campo da Base de Cálculo do ICMS Monofásico", 100);
        private TableAdapterField m_CampoAliquotaIcmsMonofasico = new TableAdapterField(FieldsName.CampoAliquotaIcmsMonofasico, "Campo da Alíquota do ICMS Monofásico", 100);
        private TableAdapterField m_ConsiderarIcmsMonofasico = new TableAdapterField(FieldsName.ConsiderarIcmsMonofasico, "Considerar ICMS Monofásico", DbType.Boolean);
        /// <summary>
        /// Also an Int32 rather than a flag, so callers compare it with numbers, not with true or
        /// false.
        /// </summary>
        private TableAdapterField m_ApuracaoDIFALRegistroC101 = new TableAdapterField(FieldsName.ApuracaoDIFALRegistroC101, "Apuração do DIFAL no Registro C101", DbType.Int32);
        private TableAdapterField m_Sigla = new TableAdapterField(FieldsName.Sigla, "Sigla", 20);
        private TableAdapterField m_NaoExecutarGeracaoDosBlocosEmParalelo = new TableAdapterField(FieldsName.NaoExecutarGeracaoDosBlocosEmParalelo, "Não Gerar os Blocos em Paralelo", DbType.Boolean);
        private TableAdapterField m_GerarCamposDECRED = new TableAdapterField(FieldsName.GerarCamposDECRED, "Gerar Campos DECRED", DbType.Boolean);
        private TableAdapterField m_NaoGerarCreditoICMSZFM = new TableAdapterField(FieldsName.NaoGerarCreditoICMSZFM, "Não Gerar Crédito de ICMS ZFM", DbType.Boolean);
        private TableAdapterField m_UsarBRONeNaFCI = new TableAdapterField(FieldsName.UsarBRONeNaFCI, "Usar BRONe na FCI", DbType.Boolean);
        private TableAdapterField m_NaoConsiderarContasReceberRegimeCaixa = new TableAdapterField(FieldsName.NaoConsiderarContasReceberRegimeCaixa, "Não Considerar Contas a Receber no Regime de Caixa", DbType.Boolean);
        private TableAdapterField m_ConsiderarChaveAcessoTripleOne = new TableAdapterField(FieldsName.ConsiderarChaveAcessoTripleOne, "Considerar Chave de Acesso TripleOne", DbType.Boolean);
        /// <summary>
        /// DespesaAdicionalIPI and DespesaAdicionalICMS are both Int32, but only the ICMS one has a
        /// flag beside it, IsDespesaAdicionalICMS. The class reads each column on its own.
        /// </summary>
        private TableAdapterField m_DespesaAdicionalIPI = new TableAdapterField(FieldsName.DespesaAdicionalIPI, "Despesa Adicional do IPI", DbType.Int32);
        private TableAdapterField m_IsDespesaAdicionalICMS = new TableAdapterField(FieldsName.IsDespesaAdicionalICMS, "Usar Despesa Adicional do ICMS", DbType.Boolean);
        private TableAdapterField m_DespesaAdicionalICMS = new TableAdapterField(FieldsName.DespesaAdicionalICMS, "Despesa Adicional do ICMS", DbType.Int32);
        private TableAdapterField m_DelSpecialCharFromItemCode = new TableAdapterField(FieldsName.DelSpecialCharFromItemCode, "Remover Caracteres Especiais do Código do Item", DbType.Boolean);
        private TableAdapterField m_GerarTagsCombustivel = new TableAdapterField(FieldsName.GerarTagsCombustivel, "Gerar Tags de Combustível", DbType.Boolean);
        private TableAdapterField m_BloquearDocPorPeriodo = new TableAdapterField(FieldsName.BloquearDocPorPeriodo, "Bloquear Documento por Período", DbType.Boolean);
        private TableAdapterField m_naoListarEntidadeBaseNaoLogada = new TableAdapterField(FieldsName.naoListarEntidadeBaseNaoLogada, "Não Listar Entidade de Base Não Logada", DbType.Boolean);
        /// <summary>
        /// Campo texts for the IPI quantity and unit value and for the PIS/COFINS rate in value,
        /// each up to 100 characters, with no flag of their own in this class.
        /// </summary>
        private TableAdapterField m_CampoQtUnPadraoTribIpi = new TableAdapterField(FieldsName.CampoQtUnPadraoTribIpi, "Campo da Quantidade na Unidade Tributável do IPI", 100);
        private TableAdapterField m_CampoValorUnTribIpi = new TableAdapterField(FieldsName.CampoValorUnTribIpi, "Campo do Valor por Unidade Tributável do IPI", 100);
        private TableAdapterField m_CampoAliqValorPISCOFINS = new TableAdapterField(FieldsName.CampoAliqValorPISCOFINS, "Campo da Alíquota em Valor de PIS/COFINS", 100);
        private TableAdapterField m_CampoValorIcmsDiferimento = new TableAdapterField(FieldsName.CampoValorIcmsDiferimento, "Campo do Valor do ICMS Diferido", 100);
        private TableAdapterField m_ConsiderarCstClassTribDoSap = new TableAdapterField(FieldsName.ConsiderarCstClassTribDoSap, "Considerar CST e cClassTrib do SAP", DbType.Boolean);
        private TableAdapterField m_UsarUnidadeMedidaPadraoSap8 = new TableAdapterField(FieldsName.UsarUnidadeMedidaPadraoSap8, "Usar Unidade de Medida Padrão do SAP 8", DbType.Boolean);
        private TableAdapterField m_PriceListPmc = new TableAdapterField(FieldsName.PriceListPmc, "Lista de Preço PMC", DbType.Int32);
        /// <summary>
        /// The Int32 behind both the PartnerTelephoneId and the PartnerTelEnum properties.
        /// </summary>
        private TableAdapterField m_PartnerTelephoneId = new TableAdapterField(FieldsName.PartnerTelephoneId, "Telefone do Parceiro", DbType.Int32);
        private TableAdapterField m_RegularizacaoDeParceiroDeNegocio = new TableAdapterField(FieldsName.RegularizacaoDeParceiroDeNegocio, "Regularização de Parceiro de Negócio", DbType.Boolean);

        /// <summary>
        /// Passes the table name and false to TableAdapter, as every adapter in these files does.
        /// </summary>
        public Entidade() : base(Definition.TableName, false)
        {
        }

        // os responsáveis da entidade (carregados por quem chama quando precisa)
        public List<EntidadeResponsavel> Responsaveis { get; set; }

        // carrega as linhas da entidade (seus responsáveis) antes de ela ser trabalhada e gravada
        public void FillLines()
        {
            // The filter pair is (EntidadeResponsavel.FieldsName.Entidade, ID), so on an entity
            // whose ID is unset or 0 it asks for rows tied to that value. Each call replaces the
            // list instead of adding to it, so objects put into the previous list are no longer
            // reachable through Responsaveis.
            Responsaveis = DBTaxOne.GetAll<EntidadeResponsavel>(new KeyValuePair<string, object>(EntidadeResponsavel.FieldsName.Entidade, ID));
        }

        /// <summary>
        /// An enum view over PartnerTelephoneId with no state of its own; both reads and writes go
        /// through that Int32 property.
        /// </summary>
        public PartnerTelephoneEnum PartnerTelEnum
        {
            // A plain cast with no range check: a stored 7 reads as (PartnerTelephoneEnum)7
            // whether or not the enum names that value.
            get { return (PartnerTelephoneEnum)PartnerTelephoneId; }
            // Stores the enum's underlying number, so reading PartnerTelephoneId afterwards
            // returns that same number.
            set { PartnerTelephoneId = (int)value; }
        }

        /// <summary>
        /// Both directions go straight through m_ID. FillLines reads this value, so set or load it
        /// before calling that method.
        /// </summary>
        public Int32 ID { get => m_ID.GetInt32(); set => m_ID.Value = value; }
        public String RazaoSocial { get => m_RazaoSocial.GetString(); set => m_RazaoSocial.Value = value; }
        public String NomeFantasia { get => m_NomeFantasia.GetString(); set => m_NomeFantasia.Value = value; }
        public String CNPJ { get => m_CNPJ.GetString(); set => m_CNPJ.Value = value; }
        public String CNO { get => m_CNO.GetString(); set => m_CNO.Value = value; }
        public String CPF { get => m_CPF.GetString(); set => m_CPF.Value = value; }
        public DateTime DataCadastro { get => m_DataCadastro.GetDateTime(); set => m_DataCadastro.Value = value; }
        public String Pais { get => m_Pais.GetString(); set => m_Pais.Value = value; }
        public String UF { get => m_UF.GetString(); set => m_UF.Value = value; }
        public String IE { get => m_IE.GetString(); set => m_IE.Value = value; }
        public String IM { get => m_IM.GetString(); set => m_IM.Value = value; }
        public Int32 Municipio { get => m_Municipio.GetInt32(); set => m_Municipio.Value = value; }
        public String MunicipioCodigoIBGE { get => m_MunicipioCodigoIBGE.GetString(); set => m_MunicipioCodigoIBGE.Value = value; }
        public String MunicipioDescricao { get => m_MunicipioDescricao.GetString(); set => m_MunicipioDescricao.Value = value; }
        public String MunicipioCodigoReceita { get => m_MunicipioCodigoReceita.GetString(); set => m_MunicipioCodigoReceita.Value = value; }
        public String Suframa { get => m_Suframa.GetString(); set => m_Suframa.Value = value; }
        public String NIRE { get => m_NIRE.GetString(); set => m_NIRE.Value = value; }
        public Int32 IndicadorAtividade { get => m_IndicadorAtividade.GetInt32(); set => m_IndicadorAtividade.Value = value; }
        public Int32 IndicadorAtividadeId { get => m_IndicadorAtividadeId.GetInt32(); set => m_IndicadorAtividadeId.Value = value; }
        public Int32 IndicadorNatureza { get => m_IndicadorNatureza.GetInt32(); set => m_IndicadorNatureza.Value = value; }
        public Boolean ContribuinteIPI { get => m_ContribuinteIPI.GetBoolean(); set => m_ContribuinteIPI.Value = value; }
        public String CEP { get => m_CEP.GetString(); set => m_CEP.Value = value; }
        public String Endereco { get => m_Endereco.GetString(); set => m_Endereco.Value = value; }
        public String Numero { get => m_Numero.GetString(); set => m_Numero.Value = value; }
        public String Complemento { get => m_Complemento.GetString(); set => m_Complemento.Value = value; }
        public String Bairro { get => m_Bairro.GetString(); set => m_Bairro.Value = value; }
        // sem tipo de endereço o campo fica vazio (o banco grava 0 num inteiro sem valor): null
        public Int32? TipoEndereco { get => m_TipoEndereco.GetInt32() == 0 ? (Int32?)null : m_TipoEndereco.GetInt32(); set => m_TipoEndereco.Value = value; }
        public String FoneDDD { get => m_FoneDDD.GetString(); set => m_FoneDDD.Value = value; }
        public String Fone { get => m_Fone.GetString(); set => m_Fone.Value = value; }
        public String FaxDDD { get => m_FaxDDD.GetString(); set => m_FaxDDD.Value = value; }
        public String Fax { get => m_Fax.GetString(); set => m_Fax.Value = value; }
        public String FoneSACModel22 { get => m_FoneSACModel22.GetString(); set => m_FoneSACModel22.Value = value; }
        public String Email { get => m_Email.GetString(); set => m_Email.Value = value; }
        public String CompanyDb { get => m_CompanyDb.GetString(); set => m_CompanyDb.Value = value; }
        public String UserName { get => m_UserName.GetString(); set => m_UserName.Value = value; }
        public String PrjCode { get => m_PrjCode.GetString(); set => m_PrjCode.Value = value; }
        public Int32 BusinessPlaceId { get => m_BusinessPlaceId.GetInt32(); set => m_BusinessPlaceId.Value = value; }
        public Int32 MatrizConsolidadora { get => m_MatrizConsolidadora.GetInt32(); set => m_MatrizConsolidadora.Value = value; }
        public String CaixaPostal { get => m_CaixaPostal.GetString(); set => m_CaixaPostal.Value = value; }
        public Boolean SubstitutoTributario { get => m_SubstitutoTributario.GetBoolean(); set => m_SubstitutoTributario.Value = value; }
        public String Password { get => m_Password.GetString(); set => m_Password.Value = value; }
        public String CnaeId { get => m_CnaeId.GetString(); set => m_CnaeId.Value = value; }
        public Int32 ImageArchiveId { get => m_ImageArchiveId.GetInt32(); set => m_ImageArchiveId.Value = value; }
        public Boolean HideCommentsP2 { get => m_HideCommentsP2.GetBoolean(); set => m_HideCommentsP2.Value = value; }
        public Boolean Iniciais { get => m_Iniciais.GetBoolean(); set => m_Iniciais.Value = value; }
        public Boolean Finais { get => m_Finais.GetBoolean(); set => m_Finais.Value = value; }
        public Boolean GerarMagneticosPeriodoParcial { get => m_GerarMagneticosPeriodoParcial.GetBoolean(); set => m_GerarMagneticosPeriodoParcial.Value = value; }
        public Boolean IsCloud { get => m_IsCloud.GetBoolean(); set => m_IsCloud.Value = value; }
        public Boolean PrintBaseCalcWhenTaxComp { get => m_PrintBaseCalcWhenTaxComp.GetBoolean(); set => m_PrintBaseCalcWhenTaxComp.Value = value; }
        public String EnderecoSMTPEmail { get => m_EnderecoSMTPEmail.GetString(); set => m_EnderecoSMTPEmail.Value = value; }
        /// <summary>
        /// Returns the port as stored text, e.g. "587". Using it as a number takes int.TryParse or
        /// similar.
        /// </summary>
        public String PortaSMTPEmail { get => m_PortaSMTPEmail.GetString(); set => m_PortaSMTPEmail.Value = value; }
        public String EmailSMTPEmail { get => m_EmailSMTPEmail.GetString(); set => m_EmailSMTPEmail.Value = value; }
        public String EnviarCopiaEmail { get => m_EnviarCopiaEmail.GetString(); set => m_EnviarCopiaEmail.Value = value; }
        public String UsuarioEmail { get => m_UsuarioEmail.GetString(); set => m_UsuarioEmail.Value = value; }
        public String SenhaEmail { get => m_SenhaEmail.GetString(); set => m_SenhaEmail.Value = value; }
        public Boolean UsarTLSSSL { get => m_UsarTLSSSL.GetBoolean(); set => m_UsarTLSSSL.Value = value; }
        public Boolean EhProdutorRural { get => m_EhProdutorRural.GetBoolean(); set => m_EhProdutorRural.Value = value; }
        public Int32 NaturezaJuridicaREINF { get => m_NaturezaJuridicaREINF.GetInt32(); set => m_NaturezaJuridicaREINF.Value = value; }
        public Boolean CreditoEstimuloCoeficiente { get => m_CreditoEstimuloCoeficiente.GetBoolean(); set => m_CreditoEstimuloCoeficiente.Value = value; }
        public Boolean OptanteConvenio11503 { get => m_OptanteConvenio11503.GetBoolean(); set => m_OptanteConvenio11503.Value = value; }
        public Boolean TotalItemByQuantityAndUnitPrice { get => m_TotalItemByQuantityAndUnitPrice.GetBoolean(); set => m_TotalItemByQuantityAndUnitPrice.Value = value; }
        public Boolean ConsiderarNaturezaPorCst { get => m_ConsiderarNaturezaPorCst.GetBoolean(); set => m_ConsiderarNaturezaPorCst.Value = value; }
        public Boolean DestacarDescontoLinhaEmissaoPropria { get => m_DestacarDescontoLinhaEmissaoPropria.GetBoolean(); set => m_DestacarDescontoLinhaEmissaoPropria.Value = value; }
        public Boolean DataHoraUsuarioLogado { get => m_DataHoraUsuarioLogado.GetBoolean(); set => m_DataHoraUsuarioLogado.Value = value; }
        public Boolean FusoHorarioPersonalizado { get => m_FusoHorarioPersonalizado.GetBoolean(); set => m_FusoHorarioPersonalizado.Value = value; }
        public String FusoHorarioId { get => m_FusoHorarioId.GetString(); set => m_FusoHorarioId.Value = value; }
        public Boolean FusoHorarioVerao { get => m_FusoHorarioVerao.GetBoolean(); set => m_FusoHorarioVerao.Value = value; }
        public Int32 TipoBaseCalculoCIAP { get => m_TipoBaseCalculoCIAP.GetInt32(); set => m_TipoBaseCalculoCIAP.Value = value; }
        public Boolean NaoTributarContribuicoesOperacaoNaoRealizada { get => m_NaoTributarContribuicoesOperacaoNaoRealizada.GetBoolean(); set => m_NaoTributarContribuicoesOperacaoNaoRealizada.Value = value; }
        public Boolean RessarcimentoCat42SomenteItemComCest { get => m_RessarcimentoCat42SomenteItemComCest.GetBoolean(); set => m_RessarcimentoCat42SomenteItemComCest.Value = value; }
        public Boolean RessarcimentoADRCSTSomenteItemComCest { get => m_RessarcimentoADRCSTSomenteItemComCest.GetBoolean(); set => m_RessarcimentoADRCSTSomenteItemComCest.Value = value; }
        public Boolean RessarcimentoADRCSTCDSomenteItemComCest { get => m_RessarcimentoADRCSTCDSomenteItemComCest.GetBoolean(); set => m_RessarcimentoADRCSTCDSomenteItemComCest.Value = value; }
        public Boolean ConsiderarCodigoBacemDoSap { get => m_ConsiderarCodigoBacemDoSap.GetBoolean(); set => m_ConsiderarCodigoBacemDoSap.Value = value; }
        public Boolean ControleDeEstoqueTerceirosPorNotaFiscal { get => m_ControleDeEstoqueTerceirosPorNotaFiscal.GetBoolean(); set => m_ControleDeEstoqueTerceirosPorNotaFiscal.Value = value; }
        public Boolean CreditoEstimuloFatorReducao { get => m_CreditoEstimuloFatorReducao.GetBoolean(); set => m_CreditoEstimuloFatorReducao.Value = value; }
        public Decimal CreditoEstimuloAliqFatorReducao { get => m_CreditoEstimuloAliqFatorReducao.GetDecimal(); set => m_CreditoEstimuloAliqFatorReducao.Value = value; }
        public Boolean ConsiderarNomeEstrangeiroParaDescricaoDoItem { get => m_ConsiderarNomeEstrangeiroParaDescricaoDoItem.GetBoolean(); set => m_ConsiderarNomeEstrangeiroParaDescricaoDoItem.Value = value; }
        public Int32 ClassificacaoEquiparadoIndustrial { get => m_ClassificacaoEquiparadoIndustrial.GetInt32(); set => m_ClassificacaoEquiparadoIndustrial.Value = value; }
        public Boolean ServicoPrestPorCompetenciaContrib { get => m_ServicoPrestPorCompetenciaContrib.GetBoolean(); set => m_ServicoPrestPorCompetenciaContrib.Value = value; }
        public Boolean ConsiderarreferenciadosDocBase { get => m_ConsiderarreferenciadosDocBase.GetBoolean(); set => m_ConsiderarreferenciadosDocBase.Value = value; }
        public Boolean ConsiderarreferenciadosDocRef { get => m_ConsiderarreferenciadosDocRef.GetBoolean(); set => m_ConsiderarreferenciadosDocRef.Value = value; }
        public Boolean ApurarGIAFApuracaoICMS { get => m_ApurarGIAFApuracaoICMS.GetBoolean(); set => m_ApurarGIAFApuracaoICMS.Value = value; }
        public Int32 PriceListTransfPmc { get => m_PriceListTransfPmc.GetInt32(); set => m_PriceListTransfPmc.Value = value; }
        public Int32 Incoterms { get => m_Incoterms.GetInt32(); set => m_Incoterms.Value = value; }
        public Boolean PrecoCustomizadoDCRE { get => m_PrecoCustomizadoDCRE.GetBoolean(); set => m_PrecoCustomizadoDCRE.Value = value; }
        public Boolean ConsiderarIcmsEfetivoDaLinha { get => m_ConsiderarIcmsEfetivoDaLinha.GetBoolean(); set => m_ConsiderarIcmsEfetivoDaLinha.Value = value; }
        public Boolean RessarcimentoCat42SomenteMovEstoque { get => m_RessarcimentoCat42SomenteMovEstoque.GetBoolean(); set => m_RessarcimentoCat42SomenteMovEstoque.Value = value; }
        public Int32 RegimeCumulativoId { get => m_RegimeCumulativoId.GetInt32(); set => m_RegimeCumulativoId.Value = value; }
        public Int32 IndicadorComposicaoReceitaId { get => m_IndicadorComposicaoReceitaId.GetInt32(); set => m_IndicadorComposicaoReceitaId.Value = value; }
        public String CodigoReceitaM205 { get => m_CodigoReceitaM205.GetString(); set => m_CodigoReceitaM205.Value = value; }
        public String CodigoReceitaM605 { get => m_CodigoReceitaM605.GetString(); set => m_CodigoReceitaM605.Value = value; }
        public String CodigoReceitaM205Cumulativa { get => m_CodigoReceitaM205Cumulativa.GetString(); set => m_CodigoReceitaM205Cumulativa.Value = value; }
        public String CodigoReceitaM605Cumulativa { get => m_CodigoReceitaM605Cumulativa.GetString(); set => m_CodigoReceitaM605Cumulativa.Value = value; }
        public Boolean ConsiderarAliqPisCofinsEmValor { get => m_ConsiderarAliqPisCofinsEmValor.GetBoolean(); set => m_ConsiderarAliqPisCofinsEmValor.Value = value; }
        public Boolean UsarDownloadAutomaticoEcf { get => m_UsarDownloadAutomaticoEcf.GetBoolean(); set => m_UsarDownloadAutomaticoEcf.Value = value; }
        public String CodigoEmpresaEcf { get => m_CodigoEmpresaEcf.GetString(); set => m_CodigoEmpresaEcf.Value = value; }
        public String SenhaEcf { get => m_SenhaEcf.GetString(); set => m_SenhaEcf.Value = value; }
        public String UsuarioEcf { get => m_UsuarioEcf.GetString(); set => m_UsuarioEcf.Value = value; }
        public String SituacaoEcf { get => m_SituacaoEcf.GetString(); set => m_SituacaoEcf.Value = value; }
        public String CaminhoDownloadEcf { get => m_CaminhoDownloadEcf.GetString(); set => m_CaminhoDownloadEcf.Value = value; }
        /// <summary>
        /// One of three DateTime columns in the class, with DataCadastro and UltimaConsultaEcf.
        /// Each is read through GetDateTime.
        /// </summary>
        public DateTime DataInicioServicoEcf { get => m_DataInicioServicoEcf.GetDateTime(); set => m_DataInicioServicoEcf.Value = value; }
        public String HoraServicoEcf { get => m_HoraServicoEcf.GetString(); set => m_HoraServicoEcf.Value = value; }
        public DateTime UltimaConsultaEcf { get => m_UltimaConsultaEcf.GetDateTime(); set => m_UltimaConsultaEcf.Value = value; }
        public Int32 PeriodoPesquisaEcf { get => m_PeriodoPesquisaEcf.GetInt32(); set => m_PeriodoPesquisaEcf.Value = value; }
        public Int32 IncidenciaTributariaId { get => m_IncidenciaTributariaId.GetInt32(); set => m_IncidenciaTributariaId.Value = value; }
        public Int32 ApropriacaoCreditoId { get => m_ApropriacaoCreditoId.GetInt32(); set => m_ApropriacaoCreditoId.Value = value; }
        public Int32 TipoContribuicaoId { get => m_TipoContribuicaoId.GetInt32(); set => m_TipoContribuicaoId.Value = value; }
        public Int32 PrioridadeUsoCreditoId { get => m_PrioridadeUsoCreditoId.GetInt32(); set => m_PrioridadeUsoCreditoId.Value = value; }
        public Boolean GerarObservacaoDocEmissaoPropria { get => m_GerarObservacaoDocEmissaoPropria.GetBoolean(); set => m_GerarObservacaoDocEmissaoPropria.Value = value; }
        public Boolean NaoConsiderarComoTributavelCSTComIcmsSt { get => m_NaoConsiderarComoTributavelCSTComIcmsSt.GetBoolean(); set => m_NaoConsiderarComoTributavelCSTComIcmsSt.Value = value; }
        public Boolean EditarValoresEncerramentoCIAP { get => m_EditarValoresEncerramentoCIAP.GetBoolean(); set => m_EditarValoresEncerramentoCIAP.Value = value; }
        public Boolean EmpresaNaoContribuinteICMS { get => m_EmpresaNaoContribuinteICMS.GetBoolean(); set => m_EmpresaNaoContribuinteICMS.Value = value; }
        public Boolean CodigoBarrasItemCustomizado { get => m_CodigoBarrasItemCustomizado.GetBoolean(); set => m_CodigoBarrasItemCustomizado.Value = value; }
        public String CampoCodigoBarrasItemCustomizado { get => m_CampoCodigoBarrasItemCustomizado.GetString(); set => m_CampoCodigoBarrasItemCustomizado.Value = value; }
        public Boolean ProcessamentoSimultaneoEntidades { get => m_ProcessamentoSimultaneoEntidades.GetBoolean(); set => m_ProcessamentoSimultaneoEntidades.Value = value; }
        public Boolean EscrituracaoMatrizContribuicoes { get => m_EscrituracaoMatrizContribuicoes.GetBoolean(); set => m_EscrituracaoMatrizContribuicoes.Value = value; }
        /// <summary>
        /// Returns the stored Int32 as is, so values other than 0 and 1 reach callers unchanged.
        /// </summary>
        public Int32 AgruparRegistroD600 { get => m_AgruparRegistroD600.GetInt32(); set => m_AgruparRegistroD600.Value = value; }
        public Boolean FiltrarDocMvPorDataDeSaida { get => m_FiltrarDocMvPorDataDeSaida.GetBoolean(); set => m_FiltrarDocMvPorDataDeSaida.Value = value; }
        public Boolean ConsiderarBaseCalculoPisCofinsEmValor { get => m_ConsiderarBaseCalculoPisCofinsEmValor.GetBoolean(); set => m_ConsiderarBaseCalculoPisCofinsEmValor.Value = value; }
        public String CampoBaseCalculoValorPISCOFINS { get => m_CampoBaseCalculoValorPISCOFINS.GetString(); set => m_CampoBaseCalculoValorPISCOFINS.Value = value; }
        public String CampoBcIcmsMonofasico { get => m_CampoBcIcmsMonofasico.GetString(); set => m_CampoBcIcmsMonofasico.Value = value; }
        public String CampoAliquotaIcmsMonofasico { get => m_CampoAliquotaIcmsMonofasico.GetString(); set => m_CampoAliquotaIcmsMonofasico.Value = value; }
        public Boolean ConsiderarIcmsMonofasico { get => m_ConsiderarIcmsMonofasico.GetBoolean(); set => m_ConsiderarIcmsMonofasico.Value = value; }
        public Int32 ApuracaoDIFALRegistroC101 { get => m_ApuracaoDIFALRegistroC101.GetInt32(); set => m_ApuracaoDIFALRegistroC101.Value = value; }
        public String Sigla { get => m_Sigla.GetString(); set => m_Sigla.Value = value; }
        public Boolean NaoExecutarGeracaoDosBlocosEmParalelo { get => m_NaoExecutarGeracaoDosBlocosEmParalelo.GetBoolean(); set => m_NaoExecutarGeracaoDosBlocosEmParalelo.Value = value; }
        public Boolean GerarCamposDECRED { get => m_GerarCamposDECRED.GetBoolean(); set => m_GerarCamposDECRED.Value = value; }
        public Boolean NaoGerarCreditoICMSZFM { get => m_NaoGerarCreditoICMSZFM.GetBoolean(); set => m_NaoGerarCreditoICMSZFM.Value = value; }
        public Boolean UsarBRONeNaFCI { get => m_UsarBRONeNaFCI.GetBoolean(); set => m_UsarBRONeNaFCI.Value = value; }
        public Boolean NaoConsiderarContasReceberRegimeCaixa { get => m_NaoConsiderarContasReceberRegimeCaixa.GetBoolean(); set => m_NaoConsiderarContasReceberRegimeCaixa.Value = value; }
        public Boolean ConsiderarChaveAcessoTripleOne { get => m_ConsiderarChaveAcessoTripleOne.GetBoolean(); set => m_ConsiderarChaveAcessoTripleOne.Value = value; }
        public Int32 DespesaAdicionalIPI { get => m_DespesaAdicionalIPI.GetInt32(); set => m_DespesaAdicionalIPI.Value = value; }
        public Boolean IsDespesaAdicionalICMS { get => m_IsDespesaAdicionalICMS.GetBoolean(); set => m_IsDespesaAdicionalICMS.Value = value; }
        public Int32 DespesaAdicionalICMS { get => m_DespesaAdicionalICMS.GetInt32(); set => m_DespesaAdicionalICMS.Value = value; }
        public Boolean DelSpecialCharFromItemCode { get => m_DelSpecialCharFromItemCode.GetBoolean(); set => m_DelSpecialCharFromItemCode.Value = value; }
        public Boolean GerarTagsCombustivel { get => m_GerarTagsCombustivel.GetBoolean(); set => m_GerarTagsCombustivel.Value = value; }
        public Boolean BloquearDocPorPeriodo { get => m_BloquearDocPorPeriodo.GetBoolean(); set => m_BloquearDocPorPeriodo.Value = value; }
        public Boolean naoListarEntidadeBaseNaoLogada { get => m_naoListarEntidadeBaseNaoLogada.GetBoolean(); set => m_naoListarEntidadeBaseNaoLogada.Value = value; }
        public String CampoQtUnPadraoTribIpi { get => m_CampoQtUnPadraoTribIpi.GetString(); set => m_CampoQtUnPadraoTribIpi.Value = value; }
        public String CampoValorUnTribIpi { get => m_CampoValorUnTribIpi.GetString(); set => m_CampoValorUnTribIpi.Value = value; }
        public String CampoAliqValorPISCOFINS { get => m_CampoAliqValorPISCOFINS.GetString(); set => m_CampoAliqValorPISCOFINS.Value = value; }
        public String CampoValorIcmsDiferimento { get => m_CampoValorIcmsDiferimento.GetString(); set => m_CampoValorIcmsDiferimento.Value = value; }
        public Boolean ConsiderarCstClassTribDoSap { get => m_ConsiderarCstClassTribDoSap.GetBoolean(); set => m_ConsiderarCstClassTribDoSap.Value = value; }
        public Boolean UsarUnidadeMedidaPadraoSap8 { get => m_UsarUnidadeMedidaPadraoSap8.GetBoolean(); set => m_UsarUnidadeMedidaPadraoSap8.Value = value; }
        public Int32 PriceListPmc { get => m_PriceListPmc.GetInt32(); set => m_PriceListPmc.Value = value; }
        /// <summary>
        /// Setting this number also changes what PartnerTelEnum returns, because the enum property
        /// reads this column.
        /// </summary>
        public Int32 PartnerTelephoneId { get => m_PartnerTelephoneId.GetInt32(); set => m_PartnerTelephoneId.Value = value; }
        public Boolean RegularizacaoDeParceiroDeNegocio { get => m_RegularizacaoDeParceiroDeNegocio.GetBoolean(); set => m_RegularizacaoDeParceiroDeNegocio.Value = value; }
    }
}
