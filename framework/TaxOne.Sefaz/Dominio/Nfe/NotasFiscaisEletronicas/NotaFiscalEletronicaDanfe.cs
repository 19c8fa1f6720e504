using System;
using System.Collections.Generic;

namespace TaxOne.Dominio.Nfe.NotasFiscaisEletronicas
{
    // What the DANFE/DANFC-e shows beyond the identifying data: read from the authorised XML (nfeProc) by the
    // converter, completed by the printing code (logo, status, consultation URL, page of the duplicates).
    public partial class NotaFiscalEletronica
    {
        public string XmlProc { get; set; }
        public string CodigoStatus { get; set; }
        public byte[] emit_logo { get; set; }

        public DateTime ide_dhSaiEnt { get; set; }
        public string emit_xNome { get; set; }
        public string emit_xFant { get; set; }
        public string emit_IEST { get; set; }
        public string emit_enderEmit_xLgr { get; set; }
        public string emit_enderEmit_nro { get; set; }
        public string emit_enderEmit_xBairro { get; set; }
        public string emit_enderEmit_xMun { get; set; }
        public string emit_enderEmit_UF { get; set; }
        public string emit_enderEmit_CEP { get; set; }
        public string emit_enderEmit_fone { get; set; }
        public string dest_xNome { get; set; }
        public string dest_enderDest_xLgr { get; set; }
        public string dest_enderDest_nro { get; set; }
        public string dest_enderDest_xBairro { get; set; }
        public string dest_enderDest_xMun { get; set; }
        public string dest_enderDest_CEP { get; set; }
        public string dest_enderDest_fone { get; set; }

        public decimal total_ICMSTot_vBC { get; set; }
        public decimal total_ICMSTot_vBCST { get; set; }
        public decimal total_ICMSTot_vProd { get; set; }
        public decimal total_ICMSTot_vFrete { get; set; }
        public decimal total_ICMSTot_vSeg { get; set; }
        public decimal total_ICMSTot_vDesc { get; set; }
        public decimal total_ICMSTot_vIPI { get; set; }
        public decimal total_ICMSTot_vOutro { get; set; }
        public decimal total_ICMSTot_vTotTrib { get; set; }
        public decimal pag_vTroco { get; set; }

        public short transp_modFrete { get; set; }
        public string transp_transporta_xNome { get; set; }
        public string transp_transporta_CNPJ { get; set; }
        public string transp_veicTransp_placa { get; set; }
        public string infAdic_infAdFisco { get; set; }
        public string infAdic_infCpl { get; set; }

        public string infProt_nProt { get; set; }
        public DateTime infProt_dhRecbto { get; set; }
        public string infNFeSupl_qrCode { get; set; }
        public string infNFeSupl_urlChave { get; set; }
        public string infUrlConsultaNfe { get; set; }
        public string infUrlConsultaNfce { get; set; }
        public bool infLateralQrCode { get; set; }
        public bool infEmissaoParaEstabelecimento { get; set; }

        public List<DetalhesDaNotaFiscalEletronica> Detalhes { get; set; } = new List<DetalhesDaNotaFiscalEletronica>();
        public List<DadosDeDuplicatasDaNota> Duplicatas { get; set; } = new List<DadosDeDuplicatasDaNota>();
        public List<VolumeDoTransporte> VolumeDoTransportes { get; set; } = new List<VolumeDoTransporte>();
        public List<DadoDoPagamento> DadosDosPagamentos { get; set; } = new List<DadoDoPagamento>();
    }

    // An item (det) of the NF-e.
    public class DetalhesDaNotaFiscalEletronica
    {
        public int nItem { get; set; }
        public string prod_cProd { get; set; }
        public string prod_cEAN { get; set; }
        public string prod_xProd { get; set; }
        public string prod_NCM { get; set; }
        public string prod_CFOP { get; set; }
        public string prod_uCom { get; set; }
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
    }

    // A duplicate (cobr/dup) and the DANFE page it is printed on.
    public class DadosDeDuplicatasDaNota
    {
        public string nDup { get; set; }
        public DateTime dVenc { get; set; }
        public decimal vDup { get; set; }
        public int PaginaDanfe { get; set; }
    }

    // A volume carried (transp/vol).
    public class VolumeDoTransporte
    {
        public long qVol { get; set; }
        public string esp { get; set; }
        public string marca { get; set; }
        public string nVol { get; set; }
        public decimal pesoL { get; set; }
        public decimal pesoB { get; set; }
    }

    // A payment (pag/detPag).
    public class DadoDoPagamento
    {
        public short tPag { get; set; }
        public decimal vPag { get; set; }
    }
}
