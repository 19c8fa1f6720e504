namespace InvoiceOne.DI.Models
{
    // tpNF of the NF-e: NotaFiscalMapper sets Entrada for incoming invoices, Saida otherwise.
    public enum TipoDocumentoFiscalEnum
    {
        Entrada = 0,
        Saida = 1
    }

    // modFrete of the NF-e; the SAP document keeps the same code in TaxExtension.Incoterms.
    public enum TipoFreteEnum
    {
        PorContaEmitente = 0,
        PorContaDestinatario = 1,
        PorContaTerceiros = 2,
        TransporteProprioPorContaDoRemetente = 3,
        TransporteProprioPorContaDoDestinatario = 4,
        SemFrete = 9
    }

    // idDest of the NF-e.
    public enum NotaFiscalDestinoOperacaoEnum
    {
        Vazio = 0,
        OperacaoInterna = 1,
        OperacaoInterestadual = 2,
        OperacaoComExterior = 3
    }

    // indIEDest of the NF-e; Padrao when the partner's indicator can't be read.
    public enum IndicadorIeEnum
    {
        Padrao = 0,
        ContribuinteIcms = 1,
        ContribuinteIsento = 2,
        NaoContribuiente = 9
    }

    // indTot of an NF-e line.
    public enum IndTotEnum
    {
        NãoCompõeValorTotal = 0,
        CompõeValorTotal = 1
    }

    // indISS of the ISSQN group.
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

    // indIncentivo of the ISSQN group.
    public enum IndicadorIncentivoFiscalEnum
    {
        Sim = 1,
        Nao = 2
    }

    // tpEnteGov of the government purchase group (partner field U_TX_TpEnteGov).
    public enum TipoEnteGovernamentalEnum
    {
        Nenhum = 0,
        Uniao = 1,
        Estado = 2,
        DistritoFederal = 3,
        Municipio = 4
    }

    // tpOperGov of the government purchase group, as kept in the document's user field.
    public enum TipoOperacaoGovernamentalEnum
    {
        Nenhum = 0,
        RecebimentoDoPagamentoComFornecimentoRealizado = 1,
        FornecimentoComPagamentoRealizado = 2,
        RecebimentoDoPagamentoComFornecimentoPosterior = 3
    }

    // SAP payment method's BankTransf flag read as a number: 0 when the method is not a bank transfer.
    public enum MetodoDePagamentoEnum
    {
        OutroMeioDePagamento = 0,
        TransferenciaBancaria = 1
    }

    // New-vehicle codes (veicProd), kept by the same numbers in the serial number's user fields U_TX_*.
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

    // SEFAZ environment of the note (tpAmb).
    public enum Enviroment
    {
        Prodution = 1,
        Homologation = 2
    }

    // Natureza da operação of a service note (NFS-e, ABRASF layout).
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
