#region Usings
using InvoiceOne.DI.Settings;
using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Itens;
using Nampula.DI.B1.Usages;
using System.Collections.Generic;
#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    ///   Modelo que armazena os dados das linhas da nota fiscal.
    /// </summary>
    public class NotaFiscalLinha
    {
        #region Constructor
        /// <summary>
        ///   Inicializa o modelo de dto com os valores default.
        /// </summary>
        public NotaFiscalLinha()
        {
            Lotes = new List<NotaFiscalLinhaLote>();
            DeclaracoesImportacao = new List<NotaFiscalLinhaDi>();
            ExportacaoItem = new List<NotaFiscalLinhaExportacaoItem>();
            IcmsMonofasico = new NotaFiscalImposto();
            IcmsMonofasicoDif = new NotaFiscalImposto();
            IcmsMonofasicoReten = new NotaFiscalImposto();
            IcmsMonofasicoRet = new NotaFiscalImposto();
            ICMSCreditoPresumido = new NotaFiscalImposto();
        }
        #endregion

        #region Properties
        public string TableName { get; set; }
        public eDocumentObjectType BaseType { get; set; }
        public int BaseEntry { get; set; }
        public int BaseLine { get; set; }

        /// <summary>
        ///   Pega ou define o Id da linha.
        /// </summary>
        public int LineId { get; set; }

        /// <summary>
        ///   Pega ou define o Numero da linha.
        /// </summary>
        public int LineNum { get; set; }

        /// <summary>
        ///   Pega ou define o Objeto de Item.
        /// </summary>
        public Item Item { get; set; }

        /// <summary>
        ///   Pega ou define o Codigo do item.
        /// </summary>
        public string CodigoItem { get; set; }

        /// <summary>
        ///   Pega ou define o Ean do item.
        /// </summary>
        public string Ean { get; set; }

        /// <summary>
        ///   Pega ou define a Descricao do item.
        /// </summary>
        public string Descricao { get; set; }

        /// <summary>
        ///   Pega ou define o Ncm do item.
        /// </summary>
        public string Ncm { get; set; }

        /// <summary>
        ///   Pega ou define o codigo cest.
        /// </summary>
        public string Cest { get; set; }

        /// <summary>
        ///   Pega ou define a CFOP da linha.
        /// </summary>
        public NotaFiscalCFOP Cfop { get; set; }

        /// <summary>
        ///   Pega ou define o indicador de relevancia do item.
        /// </summary>
        public SettingRelevanceIndicator IndicadorDeRelevanciaItem { get; set; }

        /// <summary>
        ///   Pega ou define a unidade comercial.
        /// </summary>
        public string UnidadeCom { get; set; }

        /// <summary>
        ///   Pega ou define a quantidade comercial do item.
        /// </summary>
        public decimal QuantidadeCom { get; set; }

        /// <summary>
        ///   Pega ou define o valor unitario comercial.
        /// </summary>
        public decimal ValorUnitarioCom { get; set; }

        /// <summary>
        ///   Pega ou define o valor do produto.
        /// </summary>
        public decimal ValorProduto { get; set; }

        /// <summary>
        ///   Pega ou define o valor liquido.
        /// </summary>
        public decimal ValorLiquido { get; set; }

        /// <summary>
        ///   Pega ou define o valor unitario liquido.
        /// </summary>
        public decimal ValorUnitarioLiquido { get; set; }

        /// <summary>
        ///   Pega ou define o Ean tributavel.
        /// </summary>
        public string EanTrib { get; set; }

        /// <summary>
        ///   Pega ou define a unidade de tributacao.
        /// </summary>
        public string UnidadeTrib { get; set; }

        /// <summary>
        ///   Pega ou define a quantidade de tributacao.
        /// </summary>
        public decimal QuantidadeTrib { get; set; }

        /// <summary>
        ///   Pega ou define o valor unitario de tributacao.
        /// </summary>
        public decimal ValorUnitarioTrib { get; set; }

        /// <summary>
        ///   Pega ou define o codigo de enquadramento do IPI.
        /// </summary>
        public string ExIpi { get; set; }

        /// <summary>
        ///   Pega ou define o valor do frete.
        /// </summary>
        public decimal ValorFrete { get; set; }

        /// <summary>
        ///   Pega ou define o valor do seguro.
        /// </summary>
        public decimal ValorSeguro { get; set; }

        /// <summary>
        ///   Pega ou define o valor do desconto.
        /// </summary>
        public decimal ValorDesconto { get; set; }

        /// <summary>
        ///   Pega ou define o valor do desconto no rodape.
        /// </summary>
        public decimal ValorDescontoRodape { get; set; }

        /// <summary>
        ///   Pega ou define o valor de Outros.
        /// </summary>
        public decimal ValorOutros { get; set; }

        /// <summary>
        ///   Pega ou define o percentual de IPI Devolucao.
        /// </summary>
        public decimal PercIpiDevol { get; set; }

        /// <summary>
        ///   Pega ou define o valor do IPI Devol.
        /// </summary>
        public decimal ValIpiDevol { get; set; }

        /// <summary>
        ///   Pega ou define o valor do ICMS substituido.
        /// </summary>
        public decimal ValorIcmsSubstituido { get; set; }

        /// <summary>
        ///   Pega ou define o indicador de totalizacao.
        /// </summary>
        public IndTotEnum IndTot { get; set; }

        /// <summary>
        ///   Pega ou define a utilizacao do item.
        /// </summary>
        public Usage Utilizacao { get; set; }

        /// <summary>
        ///   Pega ou define o Cst do item.
        /// </summary>
        public string CstCode { get; set; }

        /// <summary>
        ///   Pega ou define o Cst do item.
        /// </summary>
        public string CstSuffix { get; set; }

        /// <summary>
        ///   Pega ou define o Cst do IPI
        /// </summary>
        public string CstIpi { get; set; }

        /// <summary>
        ///   Pega ou define o Cst do PIS
        /// </summary>
        public string CstPis { get; set; }

        /// <summary>
        ///   Pega ou define o Cst do COFINS
        /// </summary>
        public string CstCofins { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto ICMS.
        /// </summary>
        public NotaFiscalImposto Icms { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto ICMS-ST.
        /// </summary>
        public NotaFiscalImposto IcmsSt { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto ICMS-ST.
        /// </summary>
        public NotaFiscalImposto IcmsRetidoSt { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto IPI.
        /// </summary>
        public NotaFiscalImposto Ipi { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto II.
        /// </summary>
        public NotaFiscalImposto Ii { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto ISS.
        /// </summary>
        public NotaFiscalImposto Iss { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto CSLL.
        /// </summary>
        public NotaFiscalImposto Csll { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto INSS.
        /// </summary>
        public NotaFiscalImposto Inss { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto IR.
        /// </summary>
        public NotaFiscalImposto Ir { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto PIS.
        /// </summary>
        public NotaFiscalImposto Pis { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto PIS ST.
        /// </summary>
        public NotaFiscalImposto PisSt { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto COFINS.
        /// </summary>
        public NotaFiscalImposto Cofins { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto COFINS ST.
        /// </summary>
        public NotaFiscalImposto CofinsSt { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto Simples.
        /// </summary>
        public NotaFiscalImposto Simples { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto ICMS Fundo Combate Pobreza.
        /// </summary>
        public NotaFiscalImposto ICMSFCombatePobreza { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto ICMS Fundo Combate Pobreza St.
        /// </summary>
        public NotaFiscalImposto ICMSFCombatePobrezaSt { get; set; }

        /// <summary>
        ///   Pega ou define se o imposto ICMS Fundo Combate Pobreza Retido St.
        /// </summary>
        public NotaFiscalImposto ICMSFCombatePobrezaRetidoSt { get; set; }

        /// <summary>
        ///   Pega ou define o imposto Icms Efetivo
        /// </summary>
        public NotaFiscalImposto IcmsEfetivo { get; set; }

        /// <summary>
        ///     Pega ou define o imposto ICMS ST Destino.
        /// </summary>
        public NotaFiscalImposto IcmsStDest { get; set; }

        public NotaFiscalImposto IcmsCide { get; set; }
        public NotaFiscalImposto IS { get; set; }
        public NotaFiscalImposto CBS { get; set; }
        public NotaFiscalImposto IBSUF { get; set; }
        public NotaFiscalImposto IBSMUN { get; set; }
        public NotaFiscalImpostoIcmsOperacoesInterestaduais IcmsOperacoesInterstaduais { get; set; }
        public NotaFiscalImposto IcmsMonofasico { get; set; }
        public NotaFiscalImposto IcmsMonofasicoDif { get; set; }
        public NotaFiscalImposto IcmsMonofasicoReten { get; set; }
        public NotaFiscalImposto IcmsMonofasicoRet { get; set; }

        /// <summary>
        ///   Tags do grupo de tributos de imposto de importacao com incentivo fiscal
        /// </summary>
        public NotaFiscalImposto ICMSCreditoPresumido { get; set; }

        /// <summary>
        ///   Pega ou define o valor total dos impostos não recuperavés.
        /// </summary>
        public decimal ValorTotalImpostosTributados { get; set; }

        /// <summary>
        ///   Pega ou define o valor total dos impostos não recuperavés.
        /// </summary>
        public decimal ValorTotalImpostosNaoInclusoNoPreco { get; set; }

        /// <summary>
        ///   Pega ou define codigo do servico prestado.
        /// </summary>
        public string ServicoPrestado { get; set; }

        /// <summary>
        ///   Pega ou define o Nº da FCI do item (nota fiscal para exportação).
        /// </summary>
        public string NumeroFci { get; set; }
        
        /// <summary>
        ///   Pega ou define o numero do pedido de compra.
        /// </summary>
        public string xPed { get; set; }

        /// <summary>
        ///   Pega ou define o numero do item no pedido de compra.
        /// </summary>
        public string nItemPed { get; set; }

        /// <summary>
        ///   Pega ou define as informações adicionais do produto.
        /// </summary>
        public string InformacoesAdicionaisProduto { get; set; }

        /// <summary>
        ///   Pega ou define os lotes da linha.
        /// </summary>
        public List<NotaFiscalLinhaLote> Lotes { get; set; }

        /// <summary>
        ///   Pega ou define a lista de tipos de arma.
        /// </summary>
        public List<NotaFiscalTipoArma> TiposArma { get; set; }

        /// <summary>
        ///   Pega ou define uma booleano que indica se as tags de tipo de arma deve ser informado. 
        /// </summary>
        public bool DeveInformarTipoArma { get; set; }

        /// <summary>
        ///   Pega ou define as observacoes da linha conforme estrutura da DI.
        /// </summary>
        public NotaFiscalCamposLinha Observacoes { get; set; }

        /// <summary>
        ///   Pega ou define os dados da venda de veiculos novos.
        /// </summary>
        public VeiculoNovo VeiculoNovo { get; set; }

        /// <summary>
        ///   Pega ou define as informacoes da DI de importacao.
        /// </summary>
        public List<NotaFiscalLinhaDi> DeclaracoesImportacao { get; set; }

        /// <summary>
        ///    Pega ou define a origem dos combustiveis conforme NTE 2020.002 v1.20
        /// </summary>
        public List<NotaFiscalOrigemCombustivel> OregemCombustivel { get; set; }

        /// <summary>
        /// Pega ou define as informações de exportação para itens de uma NF de exportação
        /// </summary>
        public List<NotaFiscalLinhaExportacaoItem> ExportacaoItem { get; set; }

        /// <summary>
        /// Pega ou define um booleano que indica se a linha é do tipo de combustivel.
        /// </summary>
        public bool TemCombustivel { get; set; }

        /// <summary>
        /// Pega ou define um booleano que indica se as tags de devolucao de IPI devem ser informadas. 
        /// </summary>
        public bool DeveInformarDevolucaoIPI { get; set; }

        /// <summary>
        /// Pega ou define o codigo do produto ANP.
        /// </summary>
        public string CodigoProdANP { get; set; }

        /// <summary>
        /// Pega ou define a descricao do produto ANP.
        /// </summary>
        public string DescProdANP { get; set; }

        /// <summary>
        /// Pega ou define o percentual de GLP.
        /// </summary>
        public decimal PercentualGlp { get; set; }

        /// <summary>
        /// Pega ou define o percentual de GLP NACIONALIZADO.
        /// </summary>
        public decimal PercentualGnn { get; set; }

        /// <summary>
        /// Pega ou define o percentual de GNI.
        /// </summary>
        public decimal PercentualGni { get; set; }

        /// <summary>
        /// Pega ou define o valor de partida.
        /// </summary>
        public decimal ValorDePartida { get; set; }

        /// <summary>
        /// Pega ou define o codigo de registro da anvisa.
        /// </summary>
        public string CodigoAnvisa { get; set; }

        /// <summary>
        /// Pega ou define o motivo de isencao da anvisa.
        /// </summary>
        public string MotivoIsencaoAnvisa { get; set; }

        /// <summary>
        /// Pega ou define temporariamente a quantidade para merge com lote.
        /// </summary>
        public string QuantidadeTemp { get; set; }

        /// <summary>
        ///   Pega ou define o pMixGN.
        /// </summary>
        public decimal PecMisturaBio { get; set; }

        /// <summary>
        /// Pega ou define a uf de consumo.
        /// </summary>
        public string UFCons { get; set; }

        /// <summary>
        ///   Pega ou define uma booleano que indica se o icms de operacao interestadual deve ser informado. 
        /// </summary>
        public bool InformarIcmsOperacaoInterestadual { get; set; }

        public decimal AliquotaCredSn { get; set; }
        public decimal ValorCredSn { get; set; }

        /// <summary>
        /// Pega ou define um boleano que indica se o item e medicamento para que seja preenchida a tag med. 
        /// </summary>
        public bool DevePreencherTagMed { get; set; }

        /// <summary>
        /// Pega ou define um boleano indicando se deve gerar rastro para o item mesmo sem configuração na utilização. 
        /// </summary>
        public bool NaoGerarRastroPorUtilizacao { get; set;}

        public decimal PrecoMaximoConsumidor { get; set; }

        /// <summary>
        /// Pega ou define um boleano que indica se o item e de presente/gratuito. 
        /// </summary>
        public bool ItemGratuito { get; set; }

        /// <summary>
        /// Pega ou define o código de barras GTIN do produto
        /// </summary>
        public string CodigoDeBarras { get; set; }

        /// <summary>
        /// Pega ou define o código de barras GTIN do produto tributável
        /// </summary>
        public string CodigoDeBarrasTrib { get; set; }

        public string TipoCampo { get; set;}
        public string ConteudoCampo { get; set; }

        /// <summary>
        ///   Pega ou define uma booleano que indica se o total do item é referente a icms st combustivel na nota de complemento de imposto. 
        /// </summary>
        public bool IcmsStComb { get; set; }

        /// <summary>
        /// Pega ou define o código do benefício fiscal do ICMS. 
        /// </summary>
        public string CodigoDoBeneficioFiscal { get; set; }

        /// <summary>
        ///     Pega ou define o valor total das despesas aduaneiras.    
        /// </summary>
        public decimal ValorDespAduaneira { get; set; }

        /// <summary>
        ///    Pega ou define se a nota fiscal e de regime de tributacao monofasica com base de calculo reduzida.
        /// </summary>
        public bool IsNFeRegimeEspecialTributacao { get; set; }

        /// <summary>
        ///    Pega ou define se a modalidade de base de calculo do ICMS ST e definida automaticamente.
        /// </summary>
        public bool DefinicaoModBCSTAutomatico { get; set; }

        public string CampoUsuarioItemCstCbsIbsIs { get; set; }
        public string CampoUsuarioItemCstCbsIbsIsRegular { get; set; }

        /// <summary>
        ///     Pega ou define a chave de acesso da nota fiscal referenciada.
        /// </summary>
        public string ChaveAcessoReferencia { get; set; }

        /// <summary>
        ///     Pega ou define o número do item na nota fiscal referenciada.
        /// </summary>
        public string nItemReferencia { get; set; }

        /// <summary>
        ///     Indica se a chave de acesso referenciada foi gerada automaticamente pelo motor de emissão ou se foi definida pelo usuário.
        /// </summary>
        public bool ChaveAcessoReferenciaAutomatica { get; set; }
        /// <summary>
        ///     Pega ou define um booleano o grupo de ICMS da UF da Partilha deve ser informado;
        /// </summary>
        public bool DeveInformaGrupoIcmsPart { get; set; }
        #endregion

        #region Public Method
        /// <summary>
        /// Verifica se o item eh de servico.
        /// </summary>
        public bool IsServiceItem() { return Item.ItemClass == ItemClassType.Services; }

        public bool NaoCompoeValorTotal()
        {
            return ItemGratuito && IndTot == IndTotEnum.NãoCompõeValorTotal;
        }

        #endregion
    }

    /// <summary>
    /// Esta classe foi criada par agrupar os dados informados nas observacoes
    /// de itens, conforme as informacoes previstas na DI.
    /// Cfe. Manual Operacional Abril 2018.
    /// 
    ///     <DII>
    ///        <XCAMPO>Devolução/Remessa para:</XCAMPO>
    ///        <XTEXTO>CE</XTEXTO>
    ///     </DII>
    ///     
    ///     <DII>
    ///        <XCAMPO>Fabricante Desonerado:</XCAMPO>
    ///        <XTEXTO>TOTAL</XTEXTO>
    ///     </DII>
    /// 
    /// </summary>
    public class NotaFiscalCamposLinha
    {
        public string ItemCode { get; set; }
        public int DocEntry { get; set; }
        public int LineNum { get; set; }
        public string XCampo { get; set; }
        public string XTexto { get; set; }
        public string UnTrib { get; set; }
        public decimal FatorTrib { get; set; }
        public string cCredPresumido { get; set; }
        public string cBenefRBC { get; set; }
        public string cCredPresRTC { get; set; }
        public string IndDoacao { get; set; }
    }
}
