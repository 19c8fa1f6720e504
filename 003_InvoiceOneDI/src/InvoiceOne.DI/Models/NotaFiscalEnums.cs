namespace InvoiceOne.DI.Models
{
    // tpNF da NF-e: o NotaFiscalMapper usa Entrada para as notas de entrada, Saida nas demais.
    public enum TipoDocumentoFiscalEnum
    {
        Entrada = 0,
        Saida = 1
    }

    // modFrete da NF-e; o documento do SAP guarda o mesmo código em TaxExtension.Incoterms.
    public enum TipoFreteEnum
    {
        PorContaEmitente = 0,
        PorContaDestinatario = 1,
        PorContaTerceiros = 2,
        TransporteProprioPorContaDoRemetente = 3,
        TransporteProprioPorContaDoDestinatario = 4,
        SemFrete = 9
    }

    // idDest da NF-e.
    public enum NotaFiscalDestinoOperacaoEnum
    {
        Vazio = 0,
        OperacaoInterna = 1,
        OperacaoInterestadual = 2,
        OperacaoComExterior = 3
    }

    // indIEDest da NF-e; Padrao quando o indicador do parceiro não pode ser lido.
    public enum IndicadorIeEnum
    {
        Padrao = 0,
        ContribuinteIcms = 1,
        ContribuinteIsento = 2,
        NaoContribuiente = 9
    }

    // indTot de uma linha da NF-e.
    public enum IndTotEnum
    {
        NãoCompõeValorTotal = 0,
        CompõeValorTotal = 1
    }

    // indISS do grupo ISSQN.
    public enum IndicadorExigibilidadeIssEnum
    {
        Exigivel = 1,
        NaoIncidencia = 2,
        Isencao = 3,
        Exportacao = 4,
        Imunidade = 5,
        ExigibilidadeSuspensaDecisaoJudicial = 6,
        ExigibilidadeSuspensaDecisaoProcessoAdministrativo = 7
    }

    // indIncentivo do grupo ISSQN.
    public enum IndicadorIncentivoFiscalEnum
    {
        Sim = 1,
        Nao = 2
    }

    // tpEnteGov do grupo de compra governamental (campo do parceiro U_TX_TpEnteGov).
    public enum TipoEnteGovernamentalEnum
    {
        Nenhum = 0,
        Uniao = 1,
        Estado = 2,
        DistritoFederal = 3,
        Municipio = 4
    }

    // tpOperGov do grupo de compra governamental, como guardado no campo de usuário do documento.
    public enum TipoOperacaoGovernamentalEnum
    {
        Nenhum = 0,
        RecebimentoDoPagamentoComFornecimentoRealizado = 1,
        FornecimentoComPagamentoRealizado = 2,
        RecebimentoDoPagamentoComFornecimentoPosterior = 3
    }

    // Indicador BankTransf da forma de pagamento do SAP lido como número: 0 quando a forma não é transferência bancária.
    public enum MetodoDePagamentoEnum
    {
        OutroMeioDePagamento = 0,
        TransferenciaBancaria = 1
    }

    // Códigos de veículo novo (veicProd), guardados com os mesmos números nos campos de usuário U_TX_* do número de série.
    public enum TipoOperacaoEnum
    {
        Outros = 0,
        VendaConcessionaria = 1,
        FaturamentoDiretoConsumidorFinal = 2,
        VendaDiretaParaGrandesConsumidores = 3
    }

    public enum CondicaoVeiculoEnum
    {
        Acabado = 1,
        Inacabado = 2,
        Semiacabado = 3
    }

    public enum RestricaoEnum
    {
        NaoHa = 0,
        AlienacaoFiduciaria = 1,
        ArrendamentoMercantil = 2,
        ReservaDeDominio = 3,
        PenhorDeVeiculos = 4,
        Outras = 9
    }

    public enum EspecieVeiculoEnum
    {
        Passageiro = 1,
        Carga = 2,
        Misto = 3,
        Corrida = 4,
        Tracao = 5,
        Especial = 6
    }

    // Ambiente da SEFAZ da nota (tpAmb).
    public enum Enviroment
    {
        Prodution = 1,
        Homologation = 2
    }

    // Natureza da operação de uma nota de serviço (NFS-e, leiaute ABRASF).
    public enum NaturezasOperacao
    {
        TributacaoNoMunicipio = 1,
        TributacaoForaDoMunicipio = 2,
        Isencao = 3,
        Imune = 4,
        ExigibilidadeSuspensaDecisaoJudicial = 5,
        ExigibilidadeSuspensaProcedimentoAdministrativo = 6
    }
}
