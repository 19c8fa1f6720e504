/*
 * Declares the remaining NF-e groups as flat properties of NotaFiscalEletronica, plus row classes
 * for the repeating groups such as references, items, volumes, payments and import data. Nothing
 * here computes or validates anything: values go in through the setters and the DANFE report reads
 * them. Every List property starts as an empty list, so a note with no occurrences of a group
 * iterates zero times instead of failing on null. Child rows repeat the int keys IdLote and
 * Sequencia, and item-level rows also carry nItem. Nothing here fills or cross-checks those keys
 * against the owning note or item.
 */
using System;
using System.Collections.Generic;

namespace TaxOne.Dominio.Nfe.NotasFiscaisEletronicas
{
    // O restante dos grupos da NF-e como os leiautes da DANFE (e a nota de exemplo do designer de leiaute) os nomeiam:
    // grupo_subgrupo_tag, preenchidos a partir do XML autorizado pelo conversor seguindo esses nomes.
    public partial class NotaFiscalEletronica
    {
        /// <summary>
        /// Starts as an empty list, like every other List property in this file. Readers can
        /// enumerate it without a null check unless a caller assigns null explicitly.
        /// </summary>
        public List<AutorizadoDownloadDaNota> AutorizadosDownload { get; set; } = new List<AutorizadoDownloadDaNota>();
        public string avulsa_CNPJ { get; set; }
        /// <summary>
        /// Both dates are non-nullable DateTime, so an absent date reads as DateTime.MinValue.
        /// </summary>
        public DateTime avulsa_dEmi { get; set; }
        public DateTime avulsa_dPag { get; set; }
        public string avulsa_fone { get; set; }
        /// <summary>
        /// Like every *_informar flag in this file, this is a bool defaulting to false. The group's
        /// other fields are independent properties that this flag does not clear, so any decision
        /// to skip the group rests with whoever reads the flag.
        /// </summary>
        public bool avulsa_informar { get; set; }
        public string avulsa_matricula { get; set; }
        public string avulsa_nDAR { get; set; }
        public string avulsa_repEmi { get; set; }
        public string avulsa_UF { get; set; }
        public decimal avulsa_vDAR { get; set; }
        public string avulsa_xAgente { get; set; }
        public string avulsa_xOrgao { get; set; }
        public bool cana_informar { get; set; }
        /// <summary>
        /// The cana quantities and amounts are decimals defaulting to 0. Nothing derives one from
        /// another: for example, vLiqFor is not computed from vFor and vTotDed here.
        /// </summary>
        public decimal cana_qTotAnt { get; set; }
        public decimal cana_qTotGer { get; set; }
        public decimal cana_qTotMes { get; set; }
        public string cana_ref { get; set; }
        public string cana_safra { get; set; }
        public decimal cana_vFor { get; set; }
        public decimal cana_vLiqFor { get; set; }
        public decimal cana_vTotDed { get; set; }
        /// <summary>
        /// cobr_fat_informar is independent of cobr_informar further down. A true subgroup flag
        /// with a false group flag can be stored, and the reader decides what that combination
        /// means.
        /// </summary>
        public bool cobr_fat_informar { get; set; }
        public string cobr_fat_nFat { get; set; }
        public decimal cobr_fat_vDesc { get; set; }
        public decimal cobr_fat_vLiq { get; set; }
        public decimal cobr_fat_vOrig { get; set; }
        public bool cobr_informar { get; set; }
        /// <summary>
        /// CodigoDoEmitente, Computador, DataInclusao, DocEntry, ObjType and UserName have no
        /// group_ prefix, unlike the layout-named fields around them.
        /// </summary>
        public int CodigoDoEmitente { get; set; }
        /// <summary>
        /// Spelled compra_informa, as exporta_informa is, rather than with the trailing r of the
        /// other flags. Code or report bindings that refer to fields by name must use this exact
        /// spelling.
        /// </summary>
        public bool compra_informa { get; set; }
        public string compra_xCont { get; set; }
        public string compra_xNEmp { get; set; }
        public string compra_xPed { get; set; }
        public string Computador { get; set; }
        public DateTime DataInclusao { get; set; }
        public List<DeducaoDaAquisicaoDeCana> DeducoesDeAquisicaoDeCana { get; set; } = new List<DeducaoDaAquisicaoDeCana>();
        /// <summary>
        /// A single combined string kept beside dest_CNPJ, dest_CPF and dest_idEstrangeiro in the
        /// other part of the class. Nothing derives it from them, so whoever fills the note keeps
        /// them in step. The same holds for the other *_CNPJ_or_CPF fields in this file.
        /// </summary>
        public string dest_CNPJ_or_CPF_or_IdEs { get; set; }
        public string dest_email { get; set; }
        public string dest_enderDest_cMun { get; set; }
        public string dest_enderDest_cPais { get; set; }
        /// <summary>
        /// Worded in the negative, unlike the *_informar flags. This flag, dest_nao_informar and
        /// the *_nao_atualizar_auto flags all default to false.
        /// </summary>
        public bool dest_enderDest_nao_informar { get; set; }
        public string dest_enderDest_xCpl { get; set; }
        public string dest_enderDest_xPais { get; set; }
        public string dest_IM { get; set; }
        /// <summary>
        /// An int, while the ide_ codes in this class are short. Copying between them needs a
        /// conversion that C# makes implicit only from short to int.
        /// </summary>
        public int dest_IndIEDest { get; set; }
        public string dest_ISUF { get; set; }
        public bool dest_nao_atualizar_auto { get; set; }
        public bool dest_nao_informar { get; set; }
        public int DocEntry { get; set; }
        public string emit_CNAE { get; set; }
        public string emit_CNPJ_or_CPF { get; set; }
        public int emit_CRT { get; set; }
        public string emit_IM { get; set; }
        public bool emit_nao_atualizar_auto { get; set; }
        /// <summary>
        /// Municipality and country codes are strings, so leading zeros survive and no numeric
        /// parsing happens here. The same holds for the entrega_, retirada_ and transp_ code
        /// fields.
        /// </summary>
        public string emit_enderEmit_cMun { get; set; }
        public string emit_enderEmit_cPais { get; set; }
        public string emit_enderEmit_email { get; set; }
        public string emit_enderEmit_xCpl { get; set; }
        public string emit_enderEmit_xPais { get; set; }
        public string entrega_CEP { get; set; }
        public string entrega_cMun { get; set; }
        public string entrega_CNPJ { get; set; }
        public string entrega_CNPJ_or_CPF { get; set; }
        public string entrega_cPais { get; set; }
        public string entrega_CPF { get; set; }
        public string entrega_email { get; set; }
        public string entrega_fone { get; set; }
        public string entrega_IE { get; set; }
        public bool entrega_informar { get; set; }
        public bool entrega_nao_atualizar_auto { get; set; }
        public string entrega_nro { get; set; }
        public string entrega_UF { get; set; }
        public string entrega_xBairro { get; set; }
        public string entrega_xCpl { get; set; }
        public string entrega_xLgr { get; set; }
        public string entrega_xMun { get; set; }
        public string entrega_xNome { get; set; }
        public string entrega_xPais { get; set; }
        public bool exporta_informa { get; set; }
        public string exporta_UFSaidaPais { get; set; }
        public string exporta_xLocDespacho { get; set; }
        public string exporta_xLocExporta { get; set; }
        public List<FornecimentoDiarioDeCana> FornecimentoDiarioDeCana { get; set; } = new List<FornecimentoDiarioDeCana>();
        public string ide_cMunFG { get; set; }
        public bool ide_dhSaiEnt_informar { get; set; }
        /// <summary>
        /// These ide_ codes are short, matching ide_mod and ide_tpEmis in the other part of the
        /// class. They default to 0 until set.
        /// </summary>
        public short ide_finNFe { get; set; }
        public short ide_idDest { get; set; }
        public short ide_indFinal { get; set; }
        public short ide_IndPag { get; set; }
        public short ide_indPres { get; set; }
        public short ide_procEmi { get; set; }
        public short ide_tpImp { get; set; }
        public string ide_verProc { get; set; }
        public bool infAdic_informar { get; set; }
        /// <summary>
        /// The infProt_ values are stored as read. infProt_cStat and infProt_tpAmb are ints, while
        /// the note's own ide_tpAmb is a short, and nothing here compares the two.
        /// </summary>
        public string infProt_chNFe { get; set; }
        public int infProt_cStat { get; set; }
        public string infProt_digVal { get; set; }
        public string infProt_id { get; set; }
        public int infProt_tpAmb { get; set; }
        public string infProt_verAplic { get; set; }
        public string infProt_xMotivo { get; set; }
        public string infRespTec_CNPJ { get; set; }
        public string infRespTec_email { get; set; }
        public string infRespTec_fone { get; set; }
        public string infRespTec_hashCSRT { get; set; }
        public string infRespTec_idCSRT { get; set; }
        public bool infRespTec_informar { get; set; }
        public string infRespTec_xContato { get; set; }
        public int ObjType { get; set; }
        public List<ObservacaoDoContribuinte> ObservacoesDoContribuinte { get; set; } = new List<ObservacaoDoContribuinte>();
        public List<ObservacaoDoFisco> ObservacoesDoFisco { get; set; } = new List<ObservacaoDoFisco>();
        public List<ProcessoReferenciado> ProcessosReferenciados { get; set; } = new List<ProcessoReferenciado>();
        public List<ReboqueDoVeiculoDeTransporte> ReboqueDoVeiculoDeTransportes { get; set; } = new List<ReboqueDoVeiculoDeTransporte>();
        public List<InformacaoDaReferenciaDaNfe> Referencias { get; set; } = new List<InformacaoDaReferenciaDaNfe>();
        public string retirada_CEP { get; set; }
        public string retirada_cMun { get; set; }
        public string retirada_CNPJ { get; set; }
        public string retirada_CNPJ_or_CPF { get; set; }
        public string retirada_cPais { get; set; }
        public string retirada_CPF { get; set; }
        public string retirada_email { get; set; }
        public string retirada_fone { get; set; }
        public string retirada_IE { get; set; }
        public bool retirada_informar { get; set; }
        public bool retirada_nao_atualizar_auto { get; set; }
        public string retirada_nro { get; set; }
        public string retirada_UF { get; set; }
        public string retirada_xBairro { get; set; }
        public string retirada_xCpl { get; set; }
        public string retirada_xLgr { get; set; }
        public string retirada_xMun { get; set; }
        public string retirada_xNome { get; set; }
        public string retirada_xPais { get; set; }
        /// <summary>
        /// The ICMSTot totals are decimals like those in the other part of the class. Nothing here
        /// sums item values into them, so agreement with the items depends on whoever sets both.
        /// </summary>
        public decimal total_ICMSTot_vCOFINS { get; set; }
        public decimal total_ICMSTot_vFCP { get; set; }
        public decimal total_ICMSTot_vFCPST { get; set; }
        public decimal total_ICMSTot_vFCPSTRet { get; set; }
        public decimal total_ICMSTot_vFCPUFDest { get; set; }
        public decimal total_ICMSTot_vICMSDeson { get; set; }
        public decimal total_ICMSTot_vICMSUFDest { get; set; }
        public decimal total_ICMSTot_vICMSUFRemet { get; set; }
        public decimal total_ICMSTot_vII { get; set; }
        public decimal total_ICMSTot_vIPIDevol { get; set; }
        public decimal total_ICMSTot_vPIS { get; set; }
        /// <summary>
        /// cRegTrib is an int, and dCompet is a non-nullable DateTime that reads as
        /// DateTime.MinValue when unset.
        /// </summary>
        public int total_ISSQNTot_cRegTrib { get; set; }
        public DateTime total_ISSQNTot_dCompet { get; set; }
        public bool total_ISSQNTot_informar { get; set; }
        public decimal total_ISSQNTot_vBC { get; set; }
        public decimal total_ISSQNTot_vCOFINS { get; set; }
        public decimal total_ISSQNTot_vDeducao { get; set; }
        public decimal total_ISSQNTot_vDescCond { get; set; }
        public decimal total_ISSQNTot_vDescIncond { get; set; }
        public decimal total_ISSQNTot_vISS { get; set; }
        public decimal total_ISSQNTot_vISSRet { get; set; }
        public decimal total_ISSQNTot_vOutro { get; set; }
        public decimal total_ISSQNTot_vPIS { get; set; }
        public decimal total_ISSQNTot_vServ { get; set; }
        public bool total_retTrib_informar { get; set; }
        public decimal total_retTrib_vBCIRRF { get; set; }
        public decimal total_retTrib_vBCRetPrev { get; set; }
        public decimal total_retTrib_vIRRF { get; set; }
        public decimal total_retTrib_vRetCOFINS { get; set; }
        public decimal total_retTrib_vRetCSLL { get; set; }
        public decimal total_retTrib_vRetPIS { get; set; }
        public decimal total_retTrib_vRetPrev { get; set; }
        public string transp_balsa { get; set; }
        public string transp_retTransp_CFOP { get; set; }
        public string transp_retTransp_cMunFG { get; set; }
        public bool transp_retTransp_informar { get; set; }
        /// <summary>
        /// The percentage and the amounts are separate decimals. For example, vBCRet 1000 and
        /// pICMSRet 12 would show 120 in vICMSRet only if the filler writes that value, since
        /// nothing computes it here.
        /// </summary>
        public decimal transp_retTransp_pICMSRet { get; set; }
        public decimal transp_retTransp_vBCRet { get; set; }
        public decimal transp_retTransp_vICMSRet { get; set; }
        public decimal transp_retTransp_vServ { get; set; }
        public string transp_transporta_cardCode { get; set; }
        public string transp_transporta_CNPJ_or_CPF { get; set; }
        public string transp_transporta_CPF { get; set; }
        public string transp_transporta_IE { get; set; }
        public bool transp_transporta_informar { get; set; }
        public string transp_transporta_UF { get; set; }
        public string transp_transporta_xEnder { get; set; }
        public string transp_transporta_xMun { get; set; }
        public string transp_vagao { get; set; }
        public string transp_veicTransp_RNTC { get; set; }
        public string transp_veicTransp_UF { get; set; }
        /// <summary>
        /// A free string naming which vehicle option applies. Nothing restricts its values, so its
        /// setter and its readers must agree on them. The same holds for the other *_choice strings
        /// in this file.
        /// </summary>
        public string transp_veic_choice { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// qVol is a long and the weights are decimals. IdLote is an int here, while
    /// NotaFiscalEletronica.IdLote is a ulong, so copying the note's value in needs an explicit
    /// cast.
    /// </summary>
    public class VolumeDoTransporte
    {
        public long qVol { get; set; }
        public string esp { get; set; }
        public string marca { get; set; }
        public string nVol { get; set; }
        public decimal pesoL { get; set; }
        public decimal pesoB { get; set; }
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
        /// <summary>
        /// Seals are nested under their volume here, and each seal also carries its own
        /// SequenciaVol. Nothing checks that the nesting and that number agree.
        /// </summary>
        public List<LacreDoVolumeDoTransporte> Lacres { get; set; } = new List<LacreDoVolumeDoTransporte>();
    }

    public class LacreDoVolumeDoTransporte
    {
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
        /// <summary>
        /// An int kept beside the seal's own Sequencia. It is set independently of the
        /// VolumeDoTransporte that holds the seal in its Lacres list.
        /// </summary>
        public int SequenciaVol { get; set; }
        public string nLacre { get; set; }
    }

    /// <summary>
    /// Holds the fields of every reference kind side by side. NFref_choice is the only member that
    /// says which set applies; the rest keep their defaults of null or 0 unless filled.
    /// </summary>
    public class InformacaoDaReferenciaDaNfe
    {
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
        public string NFref_choice { get; set; }
        public string refCTE_chave { get; set; }
        public string refECF_mod { get; set; }
        public int refECF_nCOO { get; set; }
        public int refECF_nECF { get; set; }
        public string refNFe_chave { get; set; }
        /// <summary>
        /// AAMM values are strings here and in refNF_AAMM, so their format is whatever was read and
        /// no date parsing takes place.
        /// </summary>
        public string refNFP_AAMM { get; set; }
        public string refNFP_CNPJ { get; set; }
        public string refNFP_CNPJ_or_CPF { get; set; }
        public string refNFP_CPF { get; set; }
        /// <summary>
        /// cUF is an int in both reference subgroups, while ide_cUF on the note is a short.
        /// </summary>
        public int refNFP_cUF { get; set; }
        public string refNFP_IE { get; set; }
        public string refNFP_mod { get; set; }
        public int refNFP_nNF { get; set; }
        public int refNFP_serie { get; set; }
        public string refNF_AAMM { get; set; }
        public string refNF_CNPJ { get; set; }
        public int refNF_cUF { get; set; }
        public string refNF_mod { get; set; }
        public int refNF_nNF { get; set; }
        public int refNF_serie { get; set; }
    }

    public class ReboqueDoVeiculoDeTransporte
    {
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
        public string placa { get; set; }
        public string RNTC { get; set; }
        public string UF { get; set; }
    }

    /// <summary>
    /// indProc is an int and nProc a string. Neither is checked against a list of allowed values.
    /// </summary>
    public class ProcessoReferenciado
    {
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
        public string nProc { get; set; }
        public int indProc { get; set; }
    }

    /// <summary>
    /// Has exactly the same members as ObservacaoDoContribuinte but is a separate type. A list of
    /// one cannot hold rows of the other without conversion.
    /// </summary>
    public class ObservacaoDoFisco
    {
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
        public string xCampo { get; set; }
        public string xTexto { get; set; }
    }

    public class ObservacaoDoContribuinte
    {
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
        public string xCampo { get; set; }
        public string xTexto { get; set; }
    }

    /// <summary>
    /// A day number paired with a decimal quantity. Nothing checks that dia is a valid day or that
    /// days are unique within a note.
    /// </summary>
    public class FornecimentoDiarioDeCana
    {
        public int dia { get; set; }
        public int IdLote { get; set; }
        public decimal qtde { get; set; }
        public int Sequencia { get; set; }
    }

    /// <summary>
    /// Besides the duplicate's own values, carries an int PaginaDanfe that defaults to 0 until set.
    /// </summary>
    public class DadosDeDuplicatasDaNota
    {
        public string nDup { get; set; }
        public DateTime dVenc { get; set; }
        public decimal vDup { get; set; }
        public int PaginaDanfe { get; set; }
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
    }

    /// <summary>
    /// One item row. The first members hold a short summary (prod_, imposto_icms_, imposto_ipi_
    /// totals), and the rest hold the full per-group fields. A summary value such as
    /// imposto_icms_vICMS and a group value such as imposto_icms00_vICMS are separate properties,
    /// and nothing here keeps them equal.
    /// </summary>
    public class DetalhesDaNotaFiscalEletronica
    {
        public int nItem { get; set; }
        public string prod_cProd { get; set; }
        public string prod_cEAN { get; set; }
        public string prod_xProd { get; set; }
        public string prod_NCM { get; set; }
        public string prod_CFOP { get; set; }
        public string prod_uCom { get; set; }
        /// <summary>
        /// Quantity, unit price and total are independent decimals. For example, prod_qCom 3 and
        /// prod_vUnCom 2.50 give prod_vProd 7.50 only if the filler writes that value.
        /// </summary>
        public decimal prod_qCom { get; set; }
        public decimal prod_vUnCom { get; set; }
        public decimal prod_vProd { get; set; }
        public decimal prod_vDesc { get; set; }
        public string imposto_icms_orig { get; set; }
        public string imposto_icms_CST { get; set; }
        public decimal imposto_icms_vBC { get; set; }
        public decimal imposto_icms_pICMS { get; set; }
        public decimal imposto_icms_vICMS { get; set; }
        public decimal imposto_ipi_vIPI { get; set; }
        public decimal imposto_ipi_pIPI { get; set; }
        public string InfAdProd { get; set; }
        /// <summary>
        /// The import and export row lists start empty. Each row repeats nItem, which nothing here
        /// checks against this item's nItem.
        /// </summary>
        public List<DadosDeImportadacaoDoProduto> DadosDeImportadacaoDoProdutos { get; set; } = new List<DadosDeImportadacaoDoProduto>();
        public List<DetalhesDeExportacao> DetalhesDeExportacao { get; set; } = new List<DetalhesDeExportacao>();
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
        public bool impostoDevol_informar { get; set; }
        public decimal impostoDevol_IPI_vIPIDevolv { get; set; }
        public decimal impostoDevol_pDevol { get; set; }
        public bool imposto_cofinsst_informar { get; set; }
        public decimal imposto_cofinsst_pCOFINS { get; set; }
        public string imposto_cofinsst_perc_ou_valor { get; set; }
        public decimal imposto_cofinsst_qBCProd { get; set; }
        public decimal imposto_cofinsst_vAliqProd { get; set; }
        public decimal imposto_cofinsst_vBC { get; set; }
        public decimal imposto_cofinsst_vCOFINS { get; set; }
        public string imposto_cofins_choice { get; set; }
        public string imposto_cofins_COFINSAliq_CST { get; set; }
        public decimal imposto_cofins_COFINSAliq_pCOFINS { get; set; }
        public decimal imposto_cofins_COFINSAliq_vBC { get; set; }
        public decimal imposto_cofins_COFINSAliq_vCOFINS { get; set; }
        public string imposto_cofins_COFINSNT_CST { get; set; }
        public string imposto_cofins_COFINSOutr_CST { get; set; }
        public decimal imposto_cofins_COFINSOutr_pCOFINS { get; set; }
        public string imposto_cofins_COFINSOutr_perc_ou_valor { get; set; }
        public decimal imposto_cofins_COFINSOutr_qBCProd { get; set; }
        public decimal imposto_cofins_COFINSOutr_vAliqProd { get; set; }
        public decimal imposto_cofins_COFINSOutr_vBC { get; set; }
        public decimal imposto_cofins_COFINSOutr_vCOFINS { get; set; }
        public string imposto_cofins_COFINSQtde_CST { get; set; }
        public decimal imposto_cofins_COFINSQtde_qBCProd { get; set; }
        public decimal imposto_cofins_COFINSQtde_vAliqProd { get; set; }
        public decimal imposto_cofins_COFINSQtde_vCOFINS { get; set; }
        /// <summary>
        /// Each ICMS variant (00 through 90, part, the sn groups and st) has its own field set.
        /// imposto_icms_choice is the field that names one of them, and the sets not chosen keep
        /// their defaults.
        /// </summary>
        public string imposto_icms00_CST { get; set; }
        public int imposto_icms00_modBC { get; set; }
        public int imposto_icms00_orig { get; set; }
        public decimal imposto_icms00_pFCP { get; set; }
        public decimal imposto_icms00_pICMS { get; set; }
        public decimal imposto_icms00_vBC { get; set; }
        public decimal imposto_icms00_vFCP { get; set; }
        public decimal imposto_icms00_vICMS { get; set; }
        public string imposto_icms10_CST { get; set; }
        public int imposto_icms10_modBC { get; set; }
        public int imposto_icms10_modBCST { get; set; }
        public int imposto_icms10_orig { get; set; }
        public decimal imposto_icms10_pFCP { get; set; }
        public decimal imposto_icms10_pFCPST { get; set; }
        public decimal imposto_icms10_pICMS { get; set; }
        public decimal imposto_icms10_pICMSST { get; set; }
        public decimal imposto_icms10_pMVAST { get; set; }
        public decimal imposto_icms10_pRedBCST { get; set; }
        public decimal imposto_icms10_vBC { get; set; }
        public decimal imposto_icms10_vBCFCP { get; set; }
        public decimal imposto_icms10_vBCFCPST { get; set; }
        public decimal imposto_icms10_vBCST { get; set; }
        public decimal imposto_icms10_vFCP { get; set; }
        public decimal imposto_icms10_vFCPST { get; set; }
        public decimal imposto_icms10_vICMS { get; set; }
        public decimal imposto_icms10_vICMSST { get; set; }
        public string imposto_icms20_CST { get; set; }
        /// <summary>
        /// motDesICMS is a string in the 20, 30, 40 and 70 groups but an int in the 90 group, so
        /// code that handles them together must convert between the two.
        /// </summary>
        public bool imposto_icms20_informar_desoneracao { get; set; }
        public int imposto_icms20_modBC { get; set; }
        public string imposto_icms20_motDesICMS { get; set; }
        public int imposto_icms20_orig { get; set; }
        public decimal imposto_icms20_pFCP { get; set; }
        public decimal imposto_icms20_pICMS { get; set; }
        public decimal imposto_icms20_pRedBC { get; set; }
        public decimal imposto_icms20_vBC { get; set; }
        public decimal imposto_icms20_vBCFCP { get; set; }
        public decimal imposto_icms20_vFCP { get; set; }
        public decimal imposto_icms20_vICMS { get; set; }
        public decimal imposto_icms20_vICMSDeson { get; set; }
        public string imposto_icms30_CST { get; set; }
        public bool imposto_icms30_informar_desoneracao { get; set; }
        public int imposto_icms30_modBCST { get; set; }
        public string imposto_icms30_motDesICMS { get; set; }
        public int imposto_icms30_orig { get; set; }
        public decimal imposto_icms30_pFCPST { get; set; }
        public decimal imposto_icms30_pICMSST { get; set; }
        public decimal imposto_icms30_pMVAST { get; set; }
        public decimal imposto_icms30_pRedBCST { get; set; }
        public decimal imposto_icms30_vBCFCPST { get; set; }
        public decimal imposto_icms30_vBCST { get; set; }
        public decimal imposto_icms30_vFCPST { get; set; }
        public decimal imposto_icms30_vICMSDeson { get; set; }
        public decimal imposto_icms30_vICMSST { get; set; }
        public string imposto_icms40_CST { get; set; }
        public bool imposto_icms40_informar_desoneracao { get; set; }
        public string imposto_icms40_motDesICMS { get; set; }
        public int imposto_icms40_orig { get; set; }
        public decimal imposto_icms40_vICMSDeson { get; set; }
        public string imposto_icms51_CST { get; set; }
        public int imposto_icms51_modBC { get; set; }
        public int imposto_icms51_orig { get; set; }
        public decimal imposto_icms51_pDif { get; set; }
        public decimal imposto_icms51_pFCP { get; set; }
        public decimal imposto_icms51_pICMS { get; set; }
        public decimal imposto_icms51_pRedBC { get; set; }
        public decimal imposto_icms51_vBC { get; set; }
        public decimal imposto_icms51_vBCFCP { get; set; }
        public decimal imposto_icms51_vFCP { get; set; }
        public decimal imposto_icms51_vICMS { get; set; }
        public decimal imposto_icms51_vICMSDif { get; set; }
        public decimal imposto_icms51_vICMSOp { get; set; }
        public string imposto_icms60_CST { get; set; }
        public int imposto_icms60_orig { get; set; }
        public decimal imposto_icms60_pFCPSTRet { get; set; }
        public decimal imposto_icms60_pICMSEfet { get; set; }
        public decimal imposto_icms60_pRedBCEfet { get; set; }
        public decimal imposto_icms60_pST { get; set; }
        public decimal imposto_icms60_vBCEfet { get; set; }
        public decimal imposto_icms60_vBCFCPSTRet { get; set; }
        public decimal imposto_icms60_vBCSTRet { get; set; }
        public decimal imposto_icms60_vFCPSTRet { get; set; }
        public decimal imposto_icms60_vICMSEfet { get; set; }
        public decimal imposto_icms60_vICMSSTRet { get; set; }
        public decimal imposto_icms60_vICMSSubstituto { get; set; }
        public string imposto_icms70_CST { get; set; }
        public bool imposto_icms70_informar_desoneracao { get; set; }
        public int imposto_icms70_modBC { get; set; }
        public int imposto_icms70_modBCST { get; set; }
        public string imposto_icms70_motDesICMS { get; set; }
        public int imposto_icms70_orig { get; set; }
        public decimal imposto_icms70_pFCP { get; set; }
        public decimal imposto_icms70_pFCPST { get; set; }
        public decimal imposto_icms70_pICMS { get; set; }
        public decimal imposto_icms70_pICMSST { get; set; }
        public decimal imposto_icms70_pMVAST { get; set; }
        public decimal imposto_icms70_pRedBC { get; set; }
        public decimal imposto_icms70_pRedBCST { get; set; }
        public decimal imposto_icms70_vBC { get; set; }
        public decimal imposto_icms70_vBCFCP { get; set; }
        public decimal imposto_icms70_vBCFCPST { get; set; }
        public decimal imposto_icms70_vBCST { get; set; }
        public decimal imposto_icms70_vFCP { get; set; }
        public decimal imposto_icms70_vFCPST { get; set; }
        public decimal imposto_icms70_vICMS { get; set; }
        public decimal imposto_icms70_vICMSDeson { get; set; }
        public decimal imposto_icms70_vICMSST { get; set; }
        public string imposto_icms90_CST { get; set; }
        public bool imposto_icms90_informar_desoneracao { get; set; }
        public int imposto_icms90_modBC { get; set; }
        public int imposto_icms90_modBCST { get; set; }
        /// <summary>
        /// An int, unlike the string motDesICMS of the other ICMS groups.
        /// </summary>
        public int imposto_icms90_motDesICMS { get; set; }
        public int imposto_icms90_orig { get; set; }
        public decimal imposto_icms90_pFCP { get; set; }
        public decimal imposto_icms90_pFCPST { get; set; }
        public decimal imposto_icms90_pICMS { get; set; }
        public decimal imposto_icms90_pICMSST { get; set; }
        public decimal imposto_icms90_pMVAST { get; set; }
        public decimal imposto_icms90_pRedBC { get; set; }
        public decimal imposto_icms90_pRedBCST { get; set; }
        public decimal imposto_icms90_vBC { get; set; }
        public decimal imposto_icms90_vBCFCP { get; set; }
        public decimal imposto_icms90_vBCFCPST { get; set; }
        public decimal imposto_icms90_vBCST { get; set; }
        public decimal imposto_icms90_vFCP { get; set; }
        public decimal imposto_icms90_vFCPST { get; set; }
        public decimal imposto_icms90_vICMS { get; set; }
        public decimal imposto_icms90_vICMSDeson { get; set; }
        public decimal imposto_icms90_vICMSST { get; set; }
        public string imposto_icmspart_CST { get; set; }
        public int imposto_icmspart_modBC { get; set; }
        public int imposto_icmspart_modBCST { get; set; }
        public int imposto_icmspart_orig { get; set; }
        public decimal imposto_icmspart_pBCOP { get; set; }
        public decimal imposto_icmspart_pICMS { get; set; }
        public decimal imposto_icmspart_pICMSST { get; set; }
        public decimal imposto_icmspart_pMVAST { get; set; }
        public decimal imposto_icmspart_pRedBC { get; set; }
        public decimal imposto_icmspart_pRedBCST { get; set; }
        public string imposto_icmspart_UFST { get; set; }
        public decimal imposto_icmspart_vBC { get; set; }
        public decimal imposto_icmspart_vBCST { get; set; }
        public decimal imposto_icmspart_vICMS { get; set; }
        public decimal imposto_icmspart_vICMSST { get; set; }
        /// <summary>
        /// CSOSN codes are strings in every sn group, so leading zeros are kept as written.
        /// </summary>
        public string imposto_icmssn101_CSOSN { get; set; }
        public int imposto_icmssn101_orig { get; set; }
        public decimal imposto_icmssn101_pCredSN { get; set; }
        public decimal imposto_icmssn101_vCredICMSSN { get; set; }
        public string imposto_icmssn102_CSOSN { get; set; }
        public int imposto_icmssn102_orig { get; set; }
        public string imposto_icmssn201_CSOSN { get; set; }
        public int imposto_icmssn201_modBCST { get; set; }
        public int imposto_icmssn201_orig { get; set; }
        public decimal imposto_icmssn201_pCredSN { get; set; }
        public decimal imposto_icmssn201_pFCPST { get; set; }
        public decimal imposto_icmssn201_pICMSST { get; set; }
        public decimal imposto_icmssn201_pMVAST { get; set; }
        public decimal imposto_icmssn201_pRedBCST { get; set; }
        public decimal imposto_icmssn201_vBCFCPST { get; set; }
        public decimal imposto_icmssn201_vBCST { get; set; }
        public decimal imposto_icmssn201_vCredICMSSN { get; set; }
        public decimal imposto_icmssn201_vFCPST { get; set; }
        public decimal imposto_icmssn201_vICMSST { get; set; }
        public string imposto_icmssn202_CSOSN { get; set; }
        public int imposto_icmssn202_modBCST { get; set; }
        public int imposto_icmssn202_orig { get; set; }
        public decimal imposto_icmssn202_pFCPST { get; set; }
        public decimal imposto_icmssn202_pICMSST { get; set; }
        public decimal imposto_icmssn202_pMVAST { get; set; }
        public decimal imposto_icmssn202_pRedBCST { get; set; }
        public decimal imposto_icmssn202_vBCFCPST { get; set; }
        public decimal imposto_icmssn202_vBCST { get; set; }
        public decimal imposto_icmssn202_vFCPST { get; set; }
        public decimal imposto_icmssn202_vICMSST { get; set; }
        public string imposto_icmssn500_CSOSN { get; set; }
        public int imposto_icmssn500_orig { get; set; }
        public decimal imposto_icmssn500_pFCPSTRet { get; set; }
        public decimal imposto_icmssn500_pICMSEfet { get; set; }
        public decimal imposto_icmssn500_pRedBCEfet { get; set; }
        public decimal imposto_icmssn500_pST { get; set; }
        public decimal imposto_icmssn500_vBCEfet { get; set; }
        public decimal imposto_icmssn500_vBCFCPSTRet { get; set; }
        public decimal imposto_icmssn500_vBCSTRet { get; set; }
        public decimal imposto_icmssn500_vFCPSTRet { get; set; }
        public decimal imposto_icmssn500_vICMSEfet { get; set; }
        public decimal imposto_icmssn500_vICMSSTRet { get; set; }
        public decimal imposto_icmssn500_vICMSSubstituto { get; set; }
        public string imposto_icmssn900_CSOSN { get; set; }
        public int imposto_icmssn900_modBC { get; set; }
        public int imposto_icmssn900_modBCST { get; set; }
        public int imposto_icmssn900_orig { get; set; }
        public decimal imposto_icmssn900_pCredSN { get; set; }
        public decimal imposto_icmssn900_pFCPST { get; set; }
        public decimal imposto_icmssn900_pICMS { get; set; }
        public decimal imposto_icmssn900_pICMSST { get; set; }
        public decimal imposto_icmssn900_pMVAST { get; set; }
        public decimal imposto_icmssn900_pRedBC { get; set; }
        public decimal imposto_icmssn900_pRedBCST { get; set; }
        public decimal imposto_icmssn900_vBC { get; set; }
        public decimal imposto_icmssn900_vBCFCPST { get; set; }
        public decimal imposto_icmssn900_vBCST { get; set; }
        public decimal imposto_icmssn900_vCredICMSSN { get; set; }
        public decimal imposto_icmssn900_vFCPST { get; set; }
        public decimal imposto_icmssn900_vICMS { get; set; }
        public decimal imposto_icmssn900_vICMSST { get; set; }
        public string imposto_icmsst_CST { get; set; }
        public int imposto_icmsst_orig { get; set; }
        public decimal imposto_icmsst_vBCSTDest { get; set; }
        public decimal imposto_icmsst_vBCSTRet { get; set; }
        public decimal imposto_icmsst_vICMSSTDest { get; set; }
        public decimal imposto_icmsst_vICMSSTRet { get; set; }
        /// <summary>
        /// Spelled infomar, not informar. Bindings by name must use this spelling.
        /// </summary>
        public bool imposto_icmsufdest_infomar { get; set; }
        public decimal imposto_icmsufdest_pFCPUFDest { get; set; }
        /// <summary>
        /// A string, while every other percentage in this group is a decimal.
        /// </summary>
        public string imposto_icmsufdest_pICMSInter { get; set; }
        public decimal imposto_icmsufdest_pICMSInterPart { get; set; }
        public decimal imposto_icmsufdest_pICMSUFDest { get; set; }
        public decimal imposto_icmsufdest_vBCFCPUFDest { get; set; }
        public decimal imposto_icmsufdest_vBCUFDest { get; set; }
        public decimal imposto_icmsufdest_vFCPUFDest { get; set; }
        public decimal imposto_icmsufdest_vICMSUFDest { get; set; }
        public decimal imposto_icmsufdest_vICMSUFRemet { get; set; }
        public int imposto_icms_BCTot { get; set; }
        public string imposto_icms_choice { get; set; }
        /// <summary>
        /// A string, like the other choice fields, naming which of the ICMS or ISSQN field sets
        /// applies to the item.
        /// </summary>
        public string imposto_icms_or_issqn_choice { get; set; }
        public decimal imposto_icms_pTot { get; set; }
        public bool imposto_ii_informar { get; set; }
        public decimal imposto_ii_vBC { get; set; }
        public decimal imposto_ii_vDespAdu { get; set; }
        public decimal imposto_ii_vII { get; set; }
        public decimal imposto_ii_vIOF { get; set; }
        public string imposto_ipi_cEnq { get; set; }
        public string imposto_ipi_choice { get; set; }
        public string imposto_ipi_clEnq { get; set; }
        public string imposto_ipi_CNPJProd { get; set; }
        public string imposto_ipi_cSelo { get; set; }
        public bool imposto_ipi_informar { get; set; }
        public string imposto_ipi_IPINT_CST { get; set; }
        public string imposto_ipi_IPITrib_cst { get; set; }
        /// <summary>
        /// IPITrib holds both a percentage set (vBC, pIPI) and a per-unit set (qUnid, vUnid), with
        /// perc_ou_valor naming which applies. For example, vBC 200 with pIPI 5 shows 10 in vIPI
        /// only if the filler writes it. The cofinsst, COFINSOutr, pisst and PISOutr groups follow
        /// the same pattern.
        /// </summary>
        public string imposto_ipi_IPITrib_perc_ou_valor { get; set; }
        public decimal imposto_ipi_IPITrib_pIPI { get; set; }
        public decimal imposto_ipi_IPITrib_qUnid { get; set; }
        public decimal imposto_ipi_IPITrib_vBC { get; set; }
        public decimal imposto_ipi_IPITrib_vIPI { get; set; }
        public decimal imposto_ipi_IPITrib_vUnid { get; set; }
        public string imposto_ipi_qSelo { get; set; }
        public string imposto_issqn_cListServ { get; set; }
        public string imposto_issqn_cMun { get; set; }
        public string imposto_issqn_cMunFG { get; set; }
        public string imposto_issqn_cPais { get; set; }
        public string imposto_issqn_cServico { get; set; }
        /// <summary>
        /// A bool, while indISS and indIncentivo in the same group are ints.
        /// </summary>
        public bool imposto_issqn_ImpostoRetido { get; set; }
        public int imposto_issqn_indIncentivo { get; set; }
        public int imposto_issqn_indISS { get; set; }
        public string imposto_issqn_nProcesso { get; set; }
        public decimal imposto_issqn_vAliq { get; set; }
        public decimal imposto_issqn_vBC { get; set; }
        public decimal imposto_issqn_vDeducao { get; set; }
        public decimal imposto_issqn_vDescCond { get; set; }
        public decimal imposto_issqn_vDescIncond { get; set; }
        public decimal imposto_issqn_vISSQN { get; set; }
        public decimal imposto_issqn_vISSRet { get; set; }
        public decimal imposto_issqn_vOutro { get; set; }
        public bool imposto_pisst_informar { get; set; }
        public string imposto_pisst_perc_ou_valor { get; set; }
        public decimal imposto_pisst_pPIS { get; set; }
        public decimal imposto_pisst_qBCProd { get; set; }
        public decimal imposto_pisst_vAliqProd { get; set; }
        public decimal imposto_pisst_vBC { get; set; }
        public decimal imposto_pisst_vPIS { get; set; }
        public string imposto_pis_choice { get; set; }
        public string imposto_pis_PISAliq_CST { get; set; }
        public decimal imposto_pis_PISAliq_pPIS { get; set; }
        public decimal imposto_pis_PISAliq_vBC { get; set; }
        public decimal imposto_pis_PISAliq_vPIS { get; set; }
        public string imposto_pis_PISNT_CST { get; set; }
        public string imposto_pis_PISOutr_CST { get; set; }
        public string imposto_pis_PISOutr_perc_ou_valor { get; set; }
        public decimal imposto_pis_PISOutr_pPIS { get; set; }
        public decimal imposto_pis_PISOutr_qBCProd { get; set; }
        public decimal imposto_pis_PISOutr_vAliqProd { get; set; }
        public decimal imposto_pis_PISOutr_vBC { get; set; }
        public decimal imposto_pis_PISOutr_vPIS { get; set; }
        public string imposto_pis_PISQtde_CST { get; set; }
        public decimal imposto_pis_PISQtde_qBCProd { get; set; }
        public decimal imposto_pis_PISQtde_vAliqProd { get; set; }
        public decimal imposto_pis_PISQtde_vPIS { get; set; }
        /// <summary>
        /// A decimal that nothing here computes from the item's other tax fields.
        /// </summary>
        public decimal imposto_vTotTrib { get; set; }
        /// <summary>
        /// ItemGratuito and LinhaDoDocumento carry no group_ prefix, unlike the layout-named fields
        /// around them.
        /// </summary>
        public bool ItemGratuito { get; set; }
        public int LinhaDoDocumento { get; set; }
        public List<MedicamentoOuFarmaceutico> MedicamentosOuFarmaceuticos { get; set; } = new List<MedicamentoOuFarmaceutico>();
        public List<NomeclaturaDoValorAduaneiro> NomesDoValoresAduaneiros { get; set; } = new List<NomeclaturaDoValorAduaneiro>();
        public string prod_cBenef { get; set; }
        public string prod_cEANTrib { get; set; }
        public string prod_CEST { get; set; }
        public string prod_CNPJFab { get; set; }
        public bool prod_comb_CIDE_informar { get; set; }
        public decimal prod_comb_CIDE_qBCProd { get; set; }
        public decimal prod_comb_CIDE_vAliqProd { get; set; }
        public decimal prod_comb_CIDE_vCIDE { get; set; }
        public string prod_comb_CODIF { get; set; }
        public string prod_comb_cProdANP { get; set; }
        public string prod_comb_descANP { get; set; }
        public bool prod_comb_encerrante_informar { get; set; }
        /// <summary>
        /// The encerrante counters are ints. nTanque is declared near the end of the class, away
        /// from the others, but belongs to the same prefix.
        /// </summary>
        public int prod_comb_encerrante_nBico { get; set; }
        public int prod_comb_encerrante_nBomba { get; set; }
        public int prod_comb_encerrante_nEncFin { get; set; }
        public int prod_comb_encerrante_nEncIni { get; set; }
        public bool prod_comb_informar { get; set; }
        /// <summary>
        /// pGLP, pGNi, pGNn, qTemp and vPart are strings, while pMixGN is a decimal. Numeric use of
        /// the strings requires parsing by the reader.
        /// </summary>
        public string prod_comb_pGLP { get; set; }
        public string prod_comb_pGNi { get; set; }
        public string prod_comb_pGNn { get; set; }
        public decimal prod_comb_pMixGN { get; set; }
        public string prod_comb_qTemp { get; set; }
        public string prod_comb_UFCons { get; set; }
        public string prod_comb_vPart { get; set; }
        public string prod_EXTIPI { get; set; }
        public string prod_indEscala { get; set; }
        /// <summary>
        /// A bool kept separately from prod_indEscala. Setting the string to null or empty does not
        /// change it.
        /// </summary>
        public bool prod_indEscalaSpecified { get; set; }
        public int prod_indTot { get; set; }
        public string prod_med_cProdANVISA { get; set; }
        public bool prod_med_informar { get; set; }
        public decimal prod_med_vPMC { get; set; }
        public string prod_med_xMotivoIsencao { get; set; }
        public string prod_nFCI { get; set; }
        public string prod_nItemPed { get; set; }
        public string prod_nRECOBI { get; set; }
        public decimal prod_qTrib { get; set; }
        public string prod_uTrib { get; set; }
        /// <summary>
        /// Most veicProd fields are strings, including the weights and years. The coded ones
        /// (cCorDENATRAN, condVeic, espVeic, tpComb, tpOp, tpRest, tpVeic) are ints.
        /// </summary>
        public string prod_veicProd_anoFab { get; set; }
        public string prod_veicProd_anoMod { get; set; }
        public string prod_veicProd_cCor { get; set; }
        public int prod_veicProd_cCorDENATRAN { get; set; }
        public string prod_veicProd_chassi { get; set; }
        public string prod_veicProd_cilin { get; set; }
        public string prod_veicProd_cMod { get; set; }
        public string prod_veicProd_CMT { get; set; }
        public int prod_veicProd_condVeic { get; set; }
        public string prod_veicProd_dist { get; set; }
        public int prod_veicProd_espVeic { get; set; }
        public bool prod_veicProd_informar { get; set; }
        public string prod_veicProd_lota { get; set; }
        public string prod_veicProd_nMotor { get; set; }
        public string prod_veicProd_nSerie { get; set; }
        public string prod_veicProd_pesoB { get; set; }
        public string prod_veicProd_pesoL { get; set; }
        public string prod_veicProd_pot { get; set; }
        public int prod_veicProd_tpComb { get; set; }
        public int prod_veicProd_tpOp { get; set; }
        public string prod_veicProd_tpPint { get; set; }
        public int prod_veicProd_tpRest { get; set; }
        public int prod_veicProd_tpVeic { get; set; }
        public string prod_veicProd_VIN { get; set; }
        public string prod_veicProd_xCor { get; set; }
        public decimal prod_vFrete { get; set; }
        public decimal prod_vOutro { get; set; }
        public decimal prod_vSeg { get; set; }
        public decimal prod_vUnTrib { get; set; }
        public string prod_xPed { get; set; }
        public int prod_comb_encerrante_nTanque { get; set; }
        public List<RastreabilidadeDoProduto> RastreabilidadesDoProduto { get; set; } = new List<RastreabilidadeDoProduto>();
    }

    /// <summary>
    /// dFab and dVal are non-nullable DateTime values that read as DateTime.MinValue when unset.
    /// qLote is a decimal.
    /// </summary>
    public class RastreabilidadeDoProduto
    {
        public string cAgreg { get; set; }
        public DateTime dFab { get; set; }
        public DateTime dVal { get; set; }
        public int IdLote { get; set; }
        public int nItem { get; set; }
        public string nLote { get; set; }
        public decimal qLote { get; set; }
        public int Sequencia { get; set; }
    }

    public class NomeclaturaDoValorAduaneiro
    {
        public int IdLote { get; set; }
        public int nItem { get; set; }
        public string NVE { get; set; }
        public int Sequencia { get; set; }
    }

    /// <summary>
    /// vPMC here is separate from prod_med_vPMC on the item, and nothing keeps the two equal.
    /// </summary>
    public class MedicamentoOuFarmaceutico
    {
        public DateTime dFab { get; set; }
        public DateTime dVal { get; set; }
        public int IdLote { get; set; }
        public int nItem { get; set; }
        public string nLote { get; set; }
        public decimal qLote { get; set; }
        public int Sequencia { get; set; }
        public decimal vPMC { get; set; }
    }

    /// <summary>
    /// Holds its own exportInd_informar flag inside the row, independent of any flag on the item.
    /// </summary>
    public class DetalhesDeExportacao
    {
        public string exportInd_chNFe { get; set; }
        public bool exportInd_informar { get; set; }
        public string exportInd_nRE { get; set; }
        public decimal exportInd_qExport { get; set; }
        public int IdLote { get; set; }
        public string nDraw { get; set; }
        public int nItem { get; set; }
        public int Sequencia { get; set; }
    }

    public class DadosDeImportadacaoDoProduto
    {
        /// <summary>
        /// Additions nest under their import declaration here and also carry SequenciaDi. Nothing
        /// checks that the two agree.
        /// </summary>
        public List<AdicoesDaImportacaoDoProduto> Adicoes { get; set; } = new List<AdicoesDaImportacaoDoProduto>();
        public string cExportador { get; set; }
        public string CNPJ { get; set; }
        public DateTime dDesemb { get; set; }
        public DateTime dDI { get; set; }
        public int IdLote { get; set; }
        public string nDI { get; set; }
        public int nItem { get; set; }
        public int Sequencia { get; set; }
        /// <summary>
        /// tpIntermedio and tpViaTransp are ints. vAFRMM is a decimal defaulting to 0.
        /// </summary>
        public int tpIntermedio { get; set; }
        public int tpViaTransp { get; set; }
        public decimal vAFRMM { get; set; }
        public string UFDesemb { get; set; }
        public string UFTerceiro { get; set; }
        public string xLocDesemb { get; set; }
    }

    public class AdicoesDaImportacaoDoProduto
    {
        public string cFabricante { get; set; }
        public int IdLote { get; set; }
        public int nAdicao { get; set; }
        public string nDraw { get; set; }
        public int nItem { get; set; }
        public int nSeqAdic { get; set; }
        public int Sequencia { get; set; }
        /// <summary>
        /// An int kept beside the addition's own Sequencia. It is set independently of the
        /// DadosDeImportadacaoDoProduto whose Adicoes list holds the row.
        /// </summary>
        public int SequenciaDi { get; set; }
        public decimal vDescDI { get; set; }
    }

    public class DeducaoDaAquisicaoDeCana
    {
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
        public decimal vDed { get; set; }
        public string xDed { get; set; }
    }

    public class DadoDoPagamento
    {
        /// <summary>
        /// tPag is a short, while card_tBand and card_tpIntegra are ints. card_informar is an
        /// independent bool that does not clear the card fields.
        /// </summary>
        public short tPag { get; set; }
        public decimal vPag { get; set; }
        public string card_cAut { get; set; }
        public string card_CNPJ { get; set; }
        public bool card_informar { get; set; }
        public int card_tBand { get; set; }
        public int card_tpIntegra { get; set; }
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
    }

    public class AutorizadoDownloadDaNota
    {
        /// <summary>
        /// A combined string kept beside separate CNPJ and CPF fields, and nothing here derives one
        /// from the others.
        /// </summary>
        public string CNPJ_OR_CPF { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public int IdLote { get; set; }
        public int Sequencia { get; set; }
    }
}
