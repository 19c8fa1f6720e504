/*
 * Holds shared constants that the NF-e mapping code compares against: SAP user-field and alias
 * names, code lists from the NF-e layout, and small lookup tables for the IBS/CBS groups. Nothing
 * here has behaviour, so each value must keep the exact spelling, zero padding and case shown for
 * a comparison to match. The List and Dictionary fields are static readonly. That stops
 * reassignment but not Add or Remove, so any change to their contents is seen by every caller in
 * the process.
 */
using System;
using System.Collections.Generic;
using Nampula.DI.B1.Documents;

namespace InvoiceOne.DI.Models
{
    // Valores fixos do modelo da NF-e: campos de usuário do SAP que os mapeadores leem (U_TX_*) e listas de códigos do leiaute da NF-e.
    // Nomes com "U_" são colunas das tabelas do SAP; nomes sem ele são aliases de campo (CUFD.AliasID).
    public static class Consts
    {
        public const int EMISSAO_NORMAL = 1;
        public const int DecimalForQuantityCombustivel = 4;

        // finNFe das notas de débito e crédito, tpNFDebito das notas de débito (NT 2025.002).
        public const string FINALIDADE_NOTA_CREDITO = "5";
        public const string FINALIDADE_NOTA_DEBITO = "6";
        /// <summary>
        /// The tpNFDebito codes keep their leading zero, so "06" matches but "6" does not. Both
        /// codes appear again in TiposNotaDebitoComImpostosTradicionais.
        /// </summary>
        public const string TIPO_DEBITO_PAGAMENTO_ANTECIPADO = "06";
        public const string TIPO_DEBITO_PERDA_ESTOQUE = "07";
        /// <summary>
        /// Debit notes of types "01", "06" and "07", and credit notes of type "01", are the ones
        /// these lists mark for the traditional taxes. A type absent from the list, such as a debit
        /// of "02", gets no match.
        /// </summary>
        public static readonly List<string> TiposNotaDebitoComImpostosTradicionais = new List<string> { "01", "06", "07" };
        public static readonly List<string> TiposNotaCreditoComImpostosTradicionais = new List<string> { "01" };
        public const int ANO_PIS_COFINS_PAGAMENTO_ANTECIPADO = 2026;
        /// <summary>
        /// There is one start date per environment, and the homologation one is the earlier.
        /// ANO_PIS_COFINS_PAGAMENTO_ANTECIPADO holds the same year as the production date.
        /// </summary>
        public static readonly DateTime VIGENCIA_PRODUCAO_PAGAMENTO_ANTECIPADO = new DateTime(2026, 1, 1);
        public static readonly DateTime VIGENCIA_HOMOLOGACAO_PAGAMENTO_ANTECIPADO = new DateTime(2025, 7, 1);

        // Campos das linhas de imposto do documento (INV4) e das linhas.
        public const string CampoIndicadorDeDesoneracao = "U_TX_IndDeson";
        public const string CampoDescricaoDaDesoneracao = "U_TX_MotDesICMS";
        public const string CampoValorIcmsDesonerado = "U_TX_vICMSDeson";
        public const string CampoValorIcmsDesoneradoSt = "U_TX_vICMSSTDeson";
        public const string CampoEnquadramentoLegalIpi = "U_TX_cEnq";
        public const string IndicadorDeDeson = "U_TX_indDeduzDeson";
        /// <summary>
        /// These three are the alias forms of the three U_ columns above. For example,
        /// U_TX_MotDesICMS and TX_MotDesICMS name one field, once as a column and once as an alias.
        /// </summary>
        public const string MotivoDesoneracao = "TX_MotDesICMS";
        public const string ValorDesoneracao = "TX_vICMSDeson";
        public const string valorIcmsDesoneradoSt = "TX_vICMSSTDeson";
        /// <summary>
        /// The FCP fields come in the same two forms: ValorFcpEfetivo and ValorFcpEfetivoTx are one
        /// field, and so are ValorAliquotaFcpDif and its Tx twin. ValorFcpDif has no alias
        /// constant.
        /// </summary>
        public const string ValorFcpDif = "U_TX_vFCPDif";
        public const string ValorFcpEfetivo = "U_TX_vFCPEfet";
        public const string ValorFcpEfetivoTx = "TX_vFCPEfet";
        public const string ValorAliquotaFcpDif = "U_TX_pFCPDif";
        public const string ValorAliquotaFcpDifTx = "TX_pFCPDif";
        public const string CodigoBeneficioRbcImposto = "U_TX_cBenefRBC";
        public const string CodigoCreditoPresumidoImposto = "U_TX_cCredPresumido";
        public const string CodigoCredPresOper = "U_TX_cCredPres";
        public const string PercentualCredPresOper = "U_TX_pCredPres";
        /// <summary>
        /// The column with the FC suffix belongs to ValorCredPresOper. The constant named for local
        /// currency is the plain U_TX_vCredPres, so swapping the two constants swaps the amounts.
        /// </summary>
        public const string ValorCredPresOper = "U_TX_vCredPresFC";
        public const string ValorCredPresOperMoedaLocal = "U_TX_vCredPres";
        public const string CampoUsuarioLinhaCstCbsIbsIs = "U_TX_cclasstr";
        public const string CampoUsuarioLinhaCstCbsIbsIsRegular = "U_TX_cclasstrreg";
        public const string AtributoDoLote1 = "MnfSerial";
        public const string CampoCodigoAgregacao = "U_TX_cAgreg";
        public const string ValorDoPmc = "U_TX_vPMC";
        /// <summary>
        /// TabelaImpostoRetidoNaFonte names a table, not a column.
        /// </summary>
        public const string TabelaImpostoRetidoNaFonte = "INV5";
        public const string CodigoIcmsDesonerado = "ICMSDeson";

        /// <summary>
        /// These nested structs only group names. Their members are static readonly rather than
        /// const, so they can't be used where a compile-time constant is required, such as a case
        /// label or an attribute argument.
        /// </summary>
        public struct CampoIpiQuantidade
        {
            public static readonly string BaseCalculoIpiQtd = "U_TX_qUnidIPI";
        }

        public struct CamposContatoAutorizacaoXml
        {
            public static readonly string AutorizadoObterXml = "U_TX_AutXml";
            public static readonly string CnpjCpfAutorizado = "U_TX_CnpjCpfAutXml";
        }

        // Campos do DIFAL (grupo ICMSUFDest) das linhas de imposto do documento.
        public struct CamposIcmsOperacaoInterstadual
        {
            public static readonly string BaseCalculoUfDestinatario = "U_TX_vBCUFDest";
            public static readonly string BaseCalculoFundoCombatePobrezaDestinatario = "U_TX_vBCFCPUFDest";
            public static readonly string PercentualIcmsFundoCombatePobreza = "U_TX_pFCPUFDest";
            public static readonly string AliqInternaUfDestinatario = "U_TX_pICMSUFDest";
            public static readonly string AliqUfEnvolvida = "U_TX_pICMSInter";
            public static readonly string PercentualProvisorioPartilhaUf = "U_TX_pICMSInterPart";
            public static readonly string PercentualBaseIcmsUfDestinatario = "U_TX_pRedBCUFDest";
            public static readonly string ValorIcmsFundoCombatePobreza = "U_TX_vFCPUFDest";
            public static readonly string ValorIcmsPartilhaUfDestinatario = "U_TX_vICMSUFDest";
            public static readonly string ValorIcmsPartilhaUfRemetente = "U_TX_vICMSUFRemet";
        }

        /// <summary>
        /// The list holds nine of the ten fields of CamposIcmsOperacaoInterstadual.
        /// PercentualBaseIcmsUfDestinatario is left out, so code that walks the list never reaches
        /// that field.
        /// </summary>
        public static readonly List<string> ListaCamposIcmsOperacaoInterstadual = new List<string>
        {
            CamposIcmsOperacaoInterstadual.BaseCalculoUfDestinatario,
            CamposIcmsOperacaoInterstadual.BaseCalculoFundoCombatePobrezaDestinatario,
            CamposIcmsOperacaoInterstadual.PercentualIcmsFundoCombatePobreza,
            CamposIcmsOperacaoInterstadual.AliqInternaUfDestinatario,
            CamposIcmsOperacaoInterstadual.AliqUfEnvolvida,
            CamposIcmsOperacaoInterstadual.PercentualProvisorioPartilhaUf,
            CamposIcmsOperacaoInterstadual.ValorIcmsFundoCombatePobreza,
            CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfDestinatario,
            CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfRemetente
        };

        // Campos de combustível das linhas (grupo comb).
        public static readonly List<string> ListaCamposCombustivel = new List<string> { "TX_pGLP", "TX_pGNn", "TX_pGNi", "TX_vPart", "TX_UFCons" };

        // CSOSN do Simples Nacional e CSTs do ICMS.
        public const string IcmsSn101 = "101";
        public const string IcmsSn102 = "102";
        public const string IcmsSn103 = "103";
        public const string IcmsSn201 = "201";
        public const string IcmsSn202 = "202";
        public const string IcmsSn203 = "203";
        public const string IcmsSn500 = "500";
        /// <summary>
        /// The list mixes ICMS CSTs with the Simples Nacional CSOSN "500". Entries are strings, so
        /// a CST written with different padding does not match.
        /// </summary>
        public static readonly List<string> ICMS_RETIDO_CST_60_500_61_15 = new List<string> { "60", "500", "61", "15" };
        /// <summary>
        /// The monofásico CSTs are split across CstMonofasicos and CstMonofasicosSt, so a test for
        /// any monofásico CST has to consult both lists.
        /// </summary>
        public static readonly List<string> CstMonofasicos = new List<string> { "02", "15", "53" };
        public static readonly List<string> CstMonofasicosSt = new List<string> { "61" };

        // Códigos ANP dos combustíveis com ICMS monofásico (LC 192/2022).
        public static readonly List<string> CodigosAnp = new List<string>
        {
            "210203001", "210203002", "210203003", "210203004", "210203005", "220101001", "220101002",
            "220101003", "220101004", "220101005", "220101006", "320101001", "320101002", "320102001",
            "320102002", "320102003", "320102005", "320103001", "420101003", "420102004", "420105001",
            "420201001", "420201003", "420301001", "420301002", "820101001", "820101010", "820101034"
        };

        // Modelos fiscais das notas de produtor/modelo 1 referenciadas.
        public static readonly List<string> Modelo1NfeLista = new List<string> { "1", "01", "1A", "01A" };

        /// <summary>
        /// Six of these CFOPs (7201, 7202, 7210, 7211, 7553 and 7556) are also in CfopsDevolucao,
        /// and 7358 is also in CfopsServicoDeTransporte. One line can therefore match more than one
        /// list.
        /// </summary>
        public static readonly List<string> CfopsDeExportacao = new List<string>
        {
            "7101", "7102", "7105", "7106", "7127", "7201", "7202", "7205", "7206", "7207", "7210", "7211", "7212",
            "7251", "7301", "7358", "7501", "7551", "7553", "7556", "7651", "7654", "7667", "7930", "7949"
        };

        /// <summary>
        /// Checked alone, this list also matches 5918, 5919, 6918 and 6919, the four codes that
        /// CfopsDevolucaoExcecao sets apart.
        /// </summary>
        public static readonly List<string> CfopsDevolucao = new List<string>
        {
            "1201", "1202", "1203", "1204", "1208", "1209", "1410", "1411", "1503", "1504", "1505", "1506", "1553",
            "1660", "1661", "1662", "2201", "2202", "2203", "2204", "2208", "2209", "2410", "2411", "2503", "2504",
            "2505", "2506", "2553", "2660", "2661", "2662", "3201", "3202", "3211", "3503", "3553", "5201", "5202",
            "5208", "5209", "5210", "5410", "5411", "5412", "5413", "5503", "5553", "5555", "5556", "5660", "5661",
            "5662", "5918", "5919", "6201", "6202", "6208", "6209", "6210", "6410", "6411", "6412", "6413", "6503",
            "6553", "6555", "6556", "6660", "6661", "6662", "6918", "6919", "7201", "7202", "7210", "7211", "7553",
            "7556"
        };

        // Retornos de consignação: CFOPs de devolução que ainda não são nota de devolução.
        public static readonly List<string> CfopsDevolucaoExcecao = new List<string> { "5918", "5919", "6918", "6919" };

        // CFOPs permitidos no grupo retTransp.
        public static readonly List<string> CfopsServicoDeTransporte = new List<string>
        {
            "5351", "5352", "5353", "5354", "5355", "5356", "5357", "5359", "5360", "5931", "5932",
            "6351", "6352", "6353", "6354", "6355", "6356", "6357", "6359", "6360", "6931", "6932", "7358"
        };

        /// <summary>
        /// This covers delivery notes, returns, purchase delivery notes, purchase returns and
        /// inventory entries and exits.
        /// </summary>
        public static readonly List<eDocumentObjectType> ObjectTypesSemFinanceiro = new List<eDocumentObjectType>
        {
            eDocumentObjectType.oDeliveryNotes, eDocumentObjectType.oReturns, eDocumentObjectType.oPurchaseDeliveryNotes,
            eDocumentObjectType.oPurchaseReturns, eDocumentObjectType.oInventoryGenEntry, eDocumentObjectType.oInventoryGenExit
        };

        /// <summary>
        /// oPurchaseReturns is also in ObjectTypesSemFinanceiro, so a purchase return matches both
        /// lists.
        /// </summary>
        public static readonly List<eDocumentObjectType> ObjectTypesDevolucaoEntrada = new List<eDocumentObjectType>
        {
            eDocumentObjectType.oPurchaseReturns, eDocumentObjectType.oPurchaseCreditNotes
        };

        // IBS/CBS: CST -> grupo do gIBSCBS que o mapeador preenche.
        public static readonly Dictionary<int, string> GrupoCst = new Dictionary<int, string>
        {
            { 0, "000" }, { 10, "000" }, { 11, "000" }, { 200, "200" }, { 210, "200" }, { 220, "200" }, { 221, "200" },
            { 222, "200" }, { 410, "410" }, { 510, "510" }, { 515, "515" }, { 550, "550" }, { 620, "620" },
            { 800, "800" }, { 810, "810" }, { 811, "811" }, { 820, "820" }, { 830, "830" }
        };

        /// <summary>
        /// These groups are values of GrupoCst, which is keyed by the CST as an int. CST "011"
        /// parses to 11 and gives group "000". CST "620" gives "620", which is in this list and in
        /// GrupoCstMono. A CST missing from GrupoCst has no group, and reading it through the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly List<string> GrupoCstTributacaoRegular = new List<string> { "550", "620", "830" };
        public static readonly List<string> GrupoCstImune = new List<string> { "410" };
        public static readonly List<string> GrupoCstMono = new List<string> { "620" };
        /// <summary>
        /// This entry has six digits, like the codes in GrupoCclassTribCredPresOper, unlike the
        /// three-digit groups above.
        /// </summary>
        public static readonly List<string> GrupoCstEstorno = new List<string> { "410999" };
        /// <summary>
        /// The two codes here are also the keys of CredPresPorCclassTrib. A code added to only one
        /// of the two has no entry in the other.
        /// </summary>
        public static readonly List<string> GrupoCclassTribCredPresOper = new List<string> { "410016", "410017" };
        /// <summary>
        /// This gives the two-digit value for each code: 410016 gives "01" and 410017 gives "02".
        /// </summary>
        public static readonly Dictionary<string, string> CredPresPorCclassTrib = new Dictionary<string, string>
        {
            { "410016", "01" }, { "410017", "02" }
        };
    }
}
