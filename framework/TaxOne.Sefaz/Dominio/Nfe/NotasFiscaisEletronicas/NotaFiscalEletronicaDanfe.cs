/*
 * Holds the values that the printed DANFE or DANFC-e needs, on the partial NotaFiscalEletronica.
 * These cover issuer and recipient names and addresses, ICMS totals and change, freight and
 * carrier, additional information, the authorization protocol, the NFC-e QR code and query URLs,
 * and the XML text and status code. Every member is a plain auto-property with no logic. The class
 * only carries data from whoever fills it to whoever prints it.
 */
using System;
using System.Collections.Generic;

namespace TaxOne.Dominio.Nfe.NotasFiscaisEletronicas
{
    // O que a DANFE/DANFC-e mostra além dos dados de identificação: lido do XML autorizado (nfeProc) pelo
    // conversor, completado pelo código de impressão (logotipo, status, URL de consulta, página das duplicatas).
    public partial class NotaFiscalEletronica
    {
        /// <summary>
        /// The XML is kept as text. No field below is computed from it here; each one is set on its
        /// own.
        /// </summary>
        public string XmlProc { get; set; }
        public string CodigoStatus { get; set; }
        /// <summary>
        /// Raw image bytes for the logo. The value stays null unless a caller sets it.
        /// </summary>
        public byte[] emit_logo { get; set; }

        /// <summary>
        /// DateTime fields that are never set hold DateTime.MinValue, so a missing date shows up as
        /// MinValue rather than null.
        /// </summary>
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

        /// <summary>
        /// Amounts default to 0, so a zero total and a missing total look the same to the printer.
        /// </summary>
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

        /// <summary>
        /// Freight mode is kept as a bare number; none of its codes is named in this class.
        /// </summary>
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
        /// <summary>
        /// Printing layout flags, both false unless set.
        /// </summary>
        public bool infLateralQrCode { get; set; }
        public bool infEmissaoParaEstabelecimento { get; set; }

        /// <summary>
        /// Each collection starts as an empty list, so it can be iterated at once unless a caller
        /// assigns null.
        /// </summary>
        public List<DetalhesDaNotaFiscalEletronica> Detalhes { get; set; } = new List<DetalhesDaNotaFiscalEletronica>();
        public List<DadosDeDuplicatasDaNota> Duplicatas { get; set; } = new List<DadosDeDuplicatasDaNota>();
        public List<VolumeDoTransporte> VolumeDoTransportes { get; set; } = new List<VolumeDoTransporte>();
        public List<DadoDoPagamento> DadosDosPagamentos { get; set; } = new List<DadoDoPagamento>();
    }
}
