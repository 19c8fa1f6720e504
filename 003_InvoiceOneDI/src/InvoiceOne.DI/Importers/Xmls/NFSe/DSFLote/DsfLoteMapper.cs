/*
 * Adapts a NOTA_FISCAL XML document to the IXmlNfse contract of the NFS-e importer. The caller
 * sets XmlString, may check it with IsValidXml, and must then call Deserializer before reading
 * mapped properties, because most getters read the _NOTA_FISCAL field and fail while it is null.
 * Each getter reads a field, parses a decimal from text, or returns a fixed empty string or zero,
 * and most setters discard their value. Items wraps each entry of ITENS together with the shared
 * document, and ObterXml serializes the held object back to text.
 */
namespace InvoiceOne.DI.Importers.Xmls.NFSe.DSFLote
{
    using System;
    using System.Xml;
    using System.Linq;
    using System.Collections.Generic;
    using TaxOne.Tipos.Log;
    using TaxOne.Tipos;

    public class DsfLoteMapper : IXmlNfse
    {
        /// <summary>
        /// Null until Deserializer runs; it is then read by every mapped getter, by Items and by
        /// ObterXml.
        /// </summary>
        private NOTA_FISCAL _NOTA_FISCAL;

        public XmlTypeEnum XmlType => XmlTypeEnum.NfSe;
        public string RootTag => "NOTA_FISCAL";

        /// <summary>
        /// Returns empty and ignores assignments, the same pattern used for every field this layout
        /// does not supply.
        /// </summary>
        public string SubStr {
            get => string.Empty;
            set {}
        }

        public string ChaveNfse {
            // The verification code serves as the NFS-e key.
            get => _NOTA_FISCAL.CODIGO_VERIFICACAO;
            set {}
        }

        public string CpfCnpjPrestador {
            get => _NOTA_FISCAL.PRESTADOR_CPF_CNPJ;
            set {}

        }

        public string IePrestador {
            get => string.Empty;
            set {}
        }

        public string CidadePrestador {
            get => string.Empty;
            set {}

        }


        public string XmlString { get; set;}
        public string NumeroNfse { 
            get => _NOTA_FISCAL.NUM_NOTA; 
            set {}
        }

        public string NumeroOriginal { 
            // Reads the same NUM_NOTA field as NumeroNfse, so the two always report the same
            // value.
            get => _NOTA_FISCAL.NUM_NOTA;
            set {} 
        }

        public string SerieNfse { 
            get => _NOTA_FISCAL.SERIE_PRESTACAO; 
            set {}
        }

        public DateTime DataNfse {
            // The conversion runs on every read rather than once during Deserializer, so a bad
            // date shows up here and not when the XML is loaded.
            get => _NOTA_FISCAL.DATA_HORA_EMISSAO.To<DateTime>();
            set {}
        }

        public string HoraNfse { 
            get => string.Empty;
            set {} 
        }

        public decimal ValorTotal { 
            get => _NOTA_FISCAL.VALOR_NOTA.ParseDecimalXml();
            set {} 
        }

        public decimal ValorDesconto { 
            get => decimal.Zero;
            set {} 
        }

        public decimal ValorIr { 
            get => _NOTA_FISCAL.VALOR_IR.ParseDecimalXml();
            set {} 
        }

        public decimal ValorInss { 
            get => _NOTA_FISCAL.VALOR_INSS.ParseDecimalXml();
            set {} 
        }

        public decimal ValorCsll { 
            get => _NOTA_FISCAL.VALOR_CSLL.ParseDecimalXml();
            set {} 
        }

        public decimal ValorContribuicaoSocial { 
            get => decimal.Zero;
            set {} 
        }

        public decimal ValorRps { 
            // Parses VALOR_NOTA, just as ValorTotal does, so the two totals always match.
            get => _NOTA_FISCAL.VALOR_NOTA.ParseDecimalXml();
            set {} 
        }

        public decimal ValorPis { 
            get => _NOTA_FISCAL.VALOR_PIS.ParseDecimalXml();
            set {} 
        }

        public decimal ValorCofins { 
            get => _NOTA_FISCAL.VALOR_COFINS.ParseDecimalXml();
            set {} 
        }

        public string Observacao { 
            get => string.Empty;
            set {}
        }

        public string LocalPrestacao { 
            get => string.Empty;
            set {}
        }

        public string TipoIdentificacaoTomador { 
            // A 14-character document is taken as a CNPJ and gives "J". Any other length gives
            // "F", such as an 11-character CPF like "12345678901". A null value also gives "F",
            // because null?.Length is not 14.
            get => (_NOTA_FISCAL.TOMADOR_CPF_CNPJ?.Length == 14 ? "J" : "F");
            set {} 
        }

        public string CpfCnpjTomador { 
            get => _NOTA_FISCAL.TOMADOR_CPF_CNPJ;
            set {}
        }

        public string IeTomador { 
            get => string.Empty;
            set {}
        }

        public string RazaoSocialTomador { 
            get => _NOTA_FISCAL.TOMADOR_RAZAO_SOCIAL;
            set {}
        }

        public string NomeFantasiaTomador { 
            get => string.Empty;
            set {}
        }

        public string LogradouroTomador { 
            // String concatenation treats null as empty. Two null parts therefore give " ", and a
            // null street type gives a leading space, as in " Rua A".
            get => _NOTA_FISCAL.TOMADOR_TIPO_LOGRADOURO + " " + _NOTA_FISCAL.TOMADOR_LOGRADOURO;
            set {} 
        }

        public string EmailTomador { 
            get => _NOTA_FISCAL.TOMADOR_EMAIL; 
            set {} 
        }

        public string ComplementoTomador { 
            get => string.Empty; 
            set {} 
        }

        public string PontoReferenciaTomador { 
            get => string.Empty; 
            set {} 
        }

        public string BairroTomador {
            get => _NOTA_FISCAL.TOMADOR_BAIRRO;
            set {} 
        }

        public string CidadeTomador { 
            // Unlike BairroTomador, city and CEP coalesce null to an empty string.
            get => _NOTA_FISCAL.TOMADOR_CIDADE ?? ""; 
            set {} 
        }

        public string CepTomador { 
            get => _NOTA_FISCAL.TOMADOR_CEP ?? "";  
            set {} 
        }

        public string DddComercialTomador { 
            get => string.Empty; 
            set {} 
        }

        public string TelefoneComercialTomador { 
            get => string.Empty; 
            set {} 
        }

        public string DddResidencialTomador { 
            get => string.Empty; 
            set {} 
        }

        public string TelefoneResidencialTomador { 
            get => string.Empty; 
            set {} 
        }

        public string DddFaxTomador { 
            get => string.Empty; 
            set {} 
        }

        public string FaxTomador { 
            get => string.Empty; 
            set {} 
        }

        public string InscricaoMunicipalPrestador { 
            get => string.Empty; 
            set {} 
        }

        public string RazaoSocialPrestador { 
            get => _NOTA_FISCAL.PRESTADOR_RAZAO_SOCIAL; 
            set {} 
        }

        public string NomeFantasiaPrestador { 
            get => string.Empty; 
            set {}
        }

        public string TelefonePrestador { 
            get => string.Empty; 
            set {} 
        }

        public string PaisPrestador { 
            get => string.Empty; 
            set {} 
        }

        public string UfPrestador { 
            get => string.Empty; 
            set {} 
        }

        public string CodigoIbgePrestador { 
            get => string.Empty; 
            set {} 
        }

        public string BairroPrestador { 
            get => string.Empty; 
            set {}
        }

        public string CepPrestador { 
            get => string.Empty; 
            set {} 
        }

        public string ComplementoPrestador { 
            get => string.Empty; 
            set {} 
        }

        public string LougradoroNumeroTomador { 
            get => string.Empty; 
            set {} 
        }

        public string UfTomador { 
            get => string.Empty; 
            set {} 
        }

        /// <summary>
        /// These auto-properties keep what is assigned to them, unlike the mapped ones.
        /// Deserializer never fills them.
        /// </summary>
        public decimal ValorReembolsado{ get; set;}


        public IXmlItem[] Items {
            get {
                var itens = new List<DsfItensDaNota>();
                // Each iteration passes the whole document plus index i, so each item reads its
                // own entry. Three entries give indices 0, 1 and 2 and an array of three items.
                // Every read of Items builds a new array.
                for (var i = 0; i < _NOTA_FISCAL.ITENS.Count(); i++)
                {
                    itens.Add(new DsfItensDaNota(_NOTA_FISCAL, i));
                }
                return itens.ToArray();
            }
            set {}
        }

        public string SimplesNacionalPrestador { get; set;}
        public string SimplesNacionalTomador { get; set;}


    /// <summary>
    /// Replaces the held object with the one parsed from the current XmlString. Call it again after
    /// changing XmlString, or the getters keep returning the old data.
    /// </summary>
    public void Deserializer() {
            Log.DebugFormat("[INICIO] DESERIALIZANDO {0}", this);
            _NOTA_FISCAL = XmlString.GetObject<NOTA_FISCAL>();
            Log.DebugFormat("[FIM] DESERIALIZANDO {0}", this);
        }
        public bool IsValidXml()
        {
            try
            {
                Log.DebugFormat("Lendo XML Document : {0}", this);
                var doc = new XmlDocument();
                doc.LoadXml(XmlString);
                // Returns true when any element named NOTA_FISCAL exists anywhere in the document,
                // not only at the root.
                return doc.GetElementsByTagName(RootTag).Count > 0;
            }
            catch (Exception ex)
            {
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: " + ex.Message, ex);
                return false;
            }
        }
        public string ObterXml()
        {
            // Serializes the deserialized object, so the result may differ from the original
            // XmlString text. It needs Deserializer to have run first.
            return _NOTA_FISCAL.GetXmlByObject<NOTA_FISCAL>();
        }
        /// <summary>
        /// A single static logger is shared by every instance of the mapper.
        /// </summary>
        public static readonly ILog Log = LogFactory.GetLog("DsfLoteMapper");
    }
}
