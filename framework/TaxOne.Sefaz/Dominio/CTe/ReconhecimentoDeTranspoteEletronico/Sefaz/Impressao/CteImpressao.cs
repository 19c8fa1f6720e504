/*
 * A logic-free printing model for a CT-e's DACTE plus the two contracts around it.
 * IConversorDeXmlDoCte turns an XML string and a model code into a CteImpressao.
 * IImpressaoDeDacteDaCte takes a report layout stream and ParametrosDeImpressao, whose CTe
 * property carries that model, and either writes output to a path or returns the FastReport
 * Report. All six parties share ParticipanteDoCte, while value components and originating
 * documents are lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FastReport;
using TaxOne.Dominio.CTe.Sefaz.Impressao;

namespace TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Sefaz.Impressao
{
    // Um CT-e (57) ou CT-e OS (67) como impresso no seu DACTE.
    public class CteImpressao
    {
        public string Modelo { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string Numero { get; set; }
        public string Serie { get; set; }
        /// <summary>
        /// DataDeEmissao and DataDoProtocolo are DateTime rather than text, so their display format
        /// is left to the report.
        /// </summary>
        public DateTime DataDeEmissao { get; set; }
        public string TipoAmbiente { get; set; }
        public string TipoCte { get; set; }
        public string TipoServico { get; set; }
        public string Modal { get; set; }
        public string Cfop { get; set; }
        public string NaturezaDaOperacao { get; set; }
        public string InicioDaPrestacao { get; set; }
        public string FimDaPrestacao { get; set; }
        public string Protocolo { get; set; }
        public DateTime DataDoProtocolo { get; set; }
        /// <summary>
        /// Emitente, Remetente, Destinatario, Expedidor, Recebedor and Tomador all use the same
        /// shape, and any of them may be left null.
        /// </summary>
        public ParticipanteDoCte Emitente { get; set; }
        public ParticipanteDoCte Remetente { get; set; }
        public ParticipanteDoCte Destinatario { get; set; }
        public ParticipanteDoCte Expedidor { get; set; }
        public ParticipanteDoCte Recebedor { get; set; }
        public ParticipanteDoCte Tomador { get; set; }
        public decimal ValorTotalDaPrestacao { get; set; }
        public decimal ValorAReceber { get; set; }
        public decimal ValorDoIcms { get; set; }
        public decimal ValorDaCarga { get; set; }
        public string ProdutoPredominante { get; set; }
        public string Observacoes { get; set; }
        /// <summary>
        /// Both lists start empty, so a converter can Add to them without creating them first.
        /// </summary>
        public List<ComponenteDoValorDoCte> Componentes { get; set; } = new List<ComponenteDoValorDoCte>();
        public List<string> DocumentosOriginarios { get; set; } = new List<string>();
    }

    public class ParticipanteDoCte
    {
        public string CnpjCpf { get; set; }
        public string InscricaoEstadual { get; set; }
        public string Nome { get; set; }
        public string Endereco { get; set; }
        public string Municipio { get; set; }
        public string UF { get; set; }
        public string Cep { get; set; }
        public string Fone { get; set; }
    }

    public class ComponenteDoValorDoCte
    {
        public string Nome { get; set; }
        public decimal Valor { get; set; }
    }

    public interface IConversorDeXmlDoCte
    {
        /// <summary>
        /// The model code is passed separately from the XML, so one converter can serve both CT-e
        /// and CT-e OS.
        /// </summary>
        CteImpressao ObterCteImpressao(string xml, string modelo);
    }

    public interface IImpressaoDeDacteDaCte
    {
        /// <summary>
        /// The layout comes as a MemoryStream, and the result of the generation is returned as a
        /// string.
        /// </summary>
        string GerarDanfe(string caminho, MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao, bool ajustarDpiNoPdf);
        /// <summary>
        /// Returns the prepared Report rather than a file, so the caller decides how to export or
        /// show it.
        /// </summary>
        Report ObterReport(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao);
    }
}
