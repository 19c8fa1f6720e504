/*
 * Holds a note's lot id, raw XML, access key, and its ide, emit, dest and ICMS-total fields. It
 * also declares the tpEmis codes and the request used to query a note's protocol.
 * NotaFiscalEletronica is partial, so these members join the group fields declared in
 * NotaFiscalEletronicaCampos.cs to form one type. RequisicaoDaConsultaDoProtocolo passes the
 * certificate to its RequisicaoDaNfe base and keeps only the key itself; the caller fills the lot
 * note, signed XML and mod afterwards.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;

namespace TaxOne.Dominio.Nfe.NotasFiscaisEletronicas
{
    // Os dados de identificação de uma NF-e/NFC-e lidos do seu XML (ide, emit, dest, totais) e o seu lote.
    public partial class NotaFiscalEletronica
    {
        public ulong IdLote { get; set; }
        public short indSinc { get; set; }
        /// <summary>
        /// A new instance starts with "4.00" here and "PL_009" in versaoSchema. Both are ordinary
        /// settable strings, so any caller can replace them.
        /// </summary>
        public string versao { get; set; } = "4.00";
        public string versaoSchema { get; set; } = "PL_009";
        public string ChaveDeAcesso { get; set; }
        public string Xml { get; set; }

        public short ide_cUF { get; set; }
        public long ide_cNF { get; set; }
        public string ide_natOp { get; set; }
        public short ide_mod { get; set; }
        public short ide_serie { get; set; }
        public long ide_nNF { get; set; }
        /// <summary>
        /// DateTime rather than DateTimeOffset, so this property does not hold a UTC offset that
        /// appears alongside the time in the source.
        /// </summary>
        public DateTime ide_dhEmi { get; set; }
        public short ide_tpNF { get; set; }
        public short ide_tpEmis { get; set; }
        public short ide_cDV { get; set; }
        public short ide_tpAmb { get; set; }
        /// <summary>
        /// Non-nullable: when never set it holds DateTime.MinValue, so an unset value cannot be
        /// told apart from an explicit one.
        /// </summary>
        public DateTime ide_dhCont { get; set; }
        public string ide_xJust { get; set; }

        public string emit_CNPJ { get; set; }
        public string emit_CPF { get; set; }
        public string emit_IE { get; set; }

        public string dest_CNPJ { get; set; }
        public string dest_CPF { get; set; }
        public string dest_idEstrangeiro { get; set; }
        public string dest_IE { get; set; }
        public string dest_enderDest_UF { get; set; }

        public decimal total_ICMSTot_vICMS { get; set; }
        public decimal total_ICMSTot_vST { get; set; }
        public decimal total_ICMSTot_vNF { get; set; }
    }

    /// <summary>
    /// Adds no members. It is a NotaFiscalEletronica under another type name and can be passed
    /// wherever the base type is expected.
    /// </summary>
    public class ChaveDeAutorizacaoDaNotaFiscal : NotaFiscalEletronica
    {
    }

    // tpEmis da NF-e: 1 normal, 2 FS-IA, 4 EPEC, 5 FS-DA, 6 SVC-AN, 7 SVC-RS, 9 NFC-e off-line.
    public static class TipoDeEmissaoDaNfe
    {
        public const int Normal = 1;
        public const int ContingenciaFsIa = 2;
        public const int ContingenciaEpec = 4;
        public const int ContingenciaFsDa = 5;
        public const int ContingenciaSvcAn = 6;
        public const int ContingenciaSvcRs = 7;
        public const int ContingenciaOffLineNfce = 9;

        /// <summary>
        /// Holds every code declared above except Normal. A membership test on tpEmis separates
        /// contingency from normal emission: for example, 4 is found and 1 is not.
        /// </summary>
        public static readonly int[] StatusDeContingencia =
        {
            ContingenciaFsIa, ContingenciaEpec, ContingenciaFsDa, ContingenciaSvcAn, ContingenciaSvcRs, ContingenciaOffLineNfce
        };
    }

    // Consulta da situação de uma NF-e pela sua chave (consSitNFe).
    public class RequisicaoDaConsultaDoProtocolo : RequisicaoDaNfe
    {
        /// <summary>
        /// The certificate goes only to the base constructor; this class itself stores just the
        /// access key.
        /// </summary>
        public RequisicaoDaConsultaDoProtocolo(string chaveDeAcesso, X509Certificate2 certificado) : base(certificado)
        {
            ChaveDeAcesso = chaveDeAcesso;
        }

        public string ChaveDeAcesso { get; set; }
        public NotaFiscalEletronica LoteDaNotaFiscalEletronica { get; set; }
        public string XmlDoEnvioAssinado { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays 0 until the caller assigns it.
        /// </summary>
        public short mod { get; set; }
    }
}
