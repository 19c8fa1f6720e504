namespace InvoiceOne.DI.Models
{
    using System;
    using TaxOne.Tipos;

    public class NotaFiscalImposto
    {
        public string TableName { get; set; }
        public bool TemImposto { get; set; }
        public decimal ValorImposto { get; set; }
        public decimal BaseCalculo { get; set; }
        public decimal Aliquota { get; set; }
        public bool IsImpostoRetido { get; set; }
        public bool RetidoPagamento { get; set; }
        public decimal U_Lucro { get; set; }
        public decimal U_PrecoMin { get; set; }
        public decimal U_Reducao1 { get; set; }
        public decimal U_Reducao2 { get; set; }
        public decimal U_ReduICMS { get; set; }
        public string StaCode { get; set; }
        public decimal ValorIof { get; set; }
        public decimal ValorServicos { get; set; }
        public decimal ValorDiferimento { get; set; }
        public decimal ValorOperacaoDif { get; set; }
        public decimal ValorDesoneracao { get; set; }
        /// <summary>
        /// Este campo deve ser preenchido quando o campo Motivo Desoneração ICMS (ValorDesoneracao) informado
        /// </summary>
        public string IndicadorIcmsDesonerado { get; set; }
        public string DescricaoDaDesoneracao { get; set; }
        /// <summary>
        /// Legenda que é exibida quando no item não tem o campo de "ValorDesoneracao" preenchido.
        /// A exibição e preenchimento do valor se dá através de tabela parametrizavel que contém opções de escolha para a legenda
        /// </summary>
        public bool TemDesoneracao { get; set; }
        public bool TemDesoneracaoSt { get; set; }
        public bool TemDesoneracaoCodigoDeImposto { get; set; }
        public bool TemDesoneracaoPorImpostoRetido { get; set; }
        public string EnquadramentoLegalIpi { get; set; }
        public decimal PercNaoDedutivel { get; set; }
        public bool InclusoNoPreco { get; set; }
        public bool Isento { get; set; }
        public decimal ValorPorUnTribPauta { get; set; }
        public decimal QuantidadeTribPauta { get; set; }
        public bool UnTribPorPauta { get; set; }
        public bool TemDiferimento { get; set; }
        public string TotalImposto { get; set; }
        public DateTime DataPrestacaoServico { get; set; }
        public decimal ValorDeducao { get; set; }
        public decimal ValorOutrasRetencoes { get; set; }
        public decimal ValorDescontoIncondicionado { get; set; }
        public decimal ValorDescontoCondicionado { get; set; }
        public IndicadorExigibilidadeIssEnum IndicadorExigibilidadeIss { get; set; }
        public IndicadorIncentivoFiscalEnum IndicadorIncentivoFiscal { get; set; }
        /// <summary>
        /// ModalidadeBc pode ser 0 ou 3.
        /// 0 => Margem Valor Agregado
        /// 3 => Valor da Operação
        /// Para informar o valor do MVA no item da NF as informações abaixo devem ser preenchidas:
        /// 1 - Nos itens deve existir o imposto de stcode, o mesmo não pode estar com isento
        /// 2 - Informar na codeSt ValorRateioDespAcessorias no XML e na Linha (U_Precomin)
        /// 3 - Caso a pessoa já exista no SAP o campo de "ModalidadeBc" será buscado diretamente no cadastro do parceiro. Caso contrário o "ModalidadeBc" será buscado no campo de "Outras Informações" no cadastro do parceiro.
        /// </summary>
        public string ModalidadeBc { get; set; }
        public string IndSomaSt { get; set; }
        public bool TemFcpDif { get; set; }
        public decimal ValorAliquotaFcpDif { get; set; }
        public decimal ValorFcpDif { get; set; }
        public decimal ValorFcpEfetivo { get; set; }
        public decimal ValorDesoneracaoSt { get; set; }
        //---------------------MOÇÃO MINEIRA ICMS EFETIVO 
        public void AjustarValoresIcmsParaRegimeEspecialMg()
        {
            BaseCalculo = 0;
            TotalImposto = ValorImposto.ParseToString(2);
            ValorImposto = 0;
            ValorOperacaoDif = 0;
            ValorDiferimento = 0;
        }
        //---------------------MOÇÃO MINEIRA ICMS EFETIVO 
        #region PIS || COFINS 
        //---------------------MOÇÃO MINEIRA PIS || COFINS  
        public void AjustarValoresPisCofinsParaRegimeEspecialMG()
        {
            TotalImposto = ValorImposto.ParseToString(2);
            ValorImposto = 0;
            Aliquota = 0;
        }
        #endregion
        //---------------------MOÇÃO MINEIRA PIS || COFINS  
        public bool GerarCreditoPresumido { get; set; }
        public string CodigoCreditoPresumido { get; set; }
        public string CodigoBeneficioRbc { get; set; }
        public string CodigoCreditoPresumidoDoImposto { get; set; }
        public string CodigoBeneficioRbcDoImposto { get; set; }
        public bool NaoDestacarTagPcVcPresumido { get; set; }
        public string CodigoCredPresOper { get; set; }
        public decimal PercentualCredPresOper { get; set; }
        public decimal ValorCredPresOper { get; set; }
        public decimal ValorAliquotaCide { get; set; }
        public decimal ValorBaseCalculoCide { get; set; }
        public string CclassTrib { get; set; }
        public string CclassTribRegular { get; set; }
        public bool CclassTribRegularInformadoNaLinha { get; set; }
        public decimal ValorBaseOutras { get; set; }
        public decimal TribRegular { get; set; }
        public decimal PercentualOpPropria { get; set; }
        public decimal ReducaoAliquotaGoverno { get; set; }
        public decimal PercentualAliquotaEfetiva { get; set; }
    }
}
