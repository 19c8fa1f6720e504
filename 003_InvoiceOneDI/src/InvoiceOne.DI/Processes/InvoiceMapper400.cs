/*
 * Turns a stored Process into an NF-e 4.00 document and produces the XML forms that the rest of
 * the program consumes: the send envelope (TEnviNFe), a printable nfeProc wrapper and a preview
 * wrapper. GetNfe is the core. It loads the NotaFiscal through NotaFiscalMapper, stores it and its
 * options in instance fields, then fills each infNFe group in a fixed order so that totals,
 * payments and billing can read the items already built. The print path wraps that result in a
 * protNFe whose status, protocol and date come from the process and its ProcessHist rows. For
 * NFC-e contingency it also computes the access key, signs a copy of the document and appends a
 * QR-code link. The serialized text is then patched by exact string replacement to set namespaces,
 * versao and Id attributes.
 */
using Nampula.DI;
using NfeOobj400;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Importers.NfseWeb.ApiInvent;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using LCItens = NfeOobj400.TNFeInfNFePagDetPagTPag;
using TaxOne.DI.Entidades;
using TaxOne.Comum;
using TaxOne.Dominio;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Nfe.Sefaz;
using TaxOne.Sefaz;
using TaxOne.Sefaz.Enums;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.Processes.ValorLiquido;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400 : IInvoiceMapper
    
    {

        private SettingCompany _setting;
        /// <summary>
        /// Called in GetNfe before any other mapping step, so that net item values are stored on
        /// the NotaFiscal for both the DANFE and the UI.
        /// </summary>
        private readonly ServicoDoValorLiquidoDoProduto _servicoDoValorLiquido = new ServicoDoValorLiquidoDoProduto();
        private const int DESTINO_OPERACAO_INTERNA = 1;
        /// <summary>
        /// Defaults that GetNfe overwrites from the note's options on every call.
        /// </summary>
        private int _decimalForQuantity = 4;
        private int _decimalForPrice = 6;
        private int _decimalForTotal = 2;
        /// <summary>
        /// Per-call state written by GetNfe. A single instance keeps only the last mapped note, so
        /// concurrent GetNfe calls on the same instance would overwrite each other.
        /// </summary>
        private NotaFiscalOpcoes _opcoes;
        private NotaFiscal _notaFiscal;
        private TipoDocumentoFiscalEnum _tipoNf;
        private readonly ILog _log;

        public InvoiceMapper400(bool comLog = false)
        {
            _log = TaxOne.Tipos.Log.LogFactory.GetLog<InvoiceMapper400>();
        }

        public string ObterXmlMockParaPreVisualizacao(Process process)
        {
            SettingCompany setting = _settService.GetSettingByCompanyId(process.CompanyId);
            TEnviNFe nfe = GetNfe(process);
            // EnviromentId 1 maps to the first TAmb member (ordinal 0), and any other value maps
            // to the second (ordinal 1). For example, 2 gives (TAmb)1.
            TAmb tpAmb = (TAmb)(setting.EnviromentId == 1 ? 0 : 1);
            // The same constant feeds both protNFe.chNFe and the infNFe Id attribute written
            // below, so the two always agree in the preview.
            string chaveFixation = "0000000000000000000000000000000000000000000";

            TNfeProc nfeProc = ObterNfeProcMockParaPreVisualizacao(process, nfe, tpAmb, chaveFixation);

            // The replacements match the serializer's exact output text. They drop the xsd/xsi
            // declarations, swap the serializer's namespace on infNFe and infProt for versao and
            // Id attributes, and leave the XML unchanged wherever the text differs.
            string xml = procSerializer.Serialize(nfeProc);
            xml = xml
                .Replace("<nfeProc xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">", "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">")
                .Replace("<infNFe xmlns=\"http://www.oobj.com.br/nfe\">", $"<infNFe Id=\"{chaveFixation}\" versao=\"4.00\">")
                .Replace("<infProt xmlns=\"http://www.oobj.com.br/nfe\">", "<infProt Id=\"ID000000000000000\">");
            return xml;
        }

        /// <summary>
        /// Always reports cStat 100 with no protocol number, using the process creation date as the
        /// receipt time, whatever the real state of the process.
        /// </summary>
        private TNfeProc ObterNfeProcMockParaPreVisualizacao(
            Process process, 
            TEnviNFe nfe, 
            TAmb tpAmb, 
            string chave)
        {
            string dataRecebimento = process.CreateDate.ToString("yyyy-MM-dd HH:mm:ss");
            return new TNfeProc
            {
                NFe = nfe.NFe,
                protNFe = new TProtNFe
                {
                    infProt = new TProtNFeInfProt
                    {
                        tpAmb = tpAmb,
                        verAplic = "GO4.0",
                        chNFe = chave,
                        dhRecbto = dataRecebimento,
                        nProt = "000000000000000",
                        cStat = "100",
                        digVal = new byte[0],
                        xMotivo = "NF-e em processamento",
                    }
                }
            };
        }

		/// <summary>
		/// An EPEC-authorized process returns the stored return XML instead of building anything.
		/// Every other status rebuilds the NF-e and wraps it in an nfeProc.
		/// </summary>
		public string ObterXmlParaImpressao(Process process)
		 {
            //Obter XML de Retorno da Epec.
            if (process.StatusIdEnum == ProcessStatusEnum.AuthorizedEpec)
                return ObterXmlDeEventoDaEpec(process);

            SettingCompany setting = _settService.GetSettingByCompanyId(process.CompanyId);
            TEnviNFe nfe = GetNfe(process);
			TAmb tpAmb = (TAmb)(setting.EnviromentId == 1 ? 0 : 1);
            // Must run before the key chosen below. In NFC-e contingency it computes the key and
            // writes it to process.KeyNfe, so the padded BatchId fallback is reached only when
            // that key comes back empty.
            string chaveNfe = ObterChaveAutorizacao(nfe, process);
            // For NFC-e contingency the Id attribute is KeyNfe when set, otherwise BatchId
            // left-padded with '0' to 44 characters (BatchId 123 becomes 41 zeros followed by
            // "123"). In every other case it is the authorization key.
            string chaveApuradaParaEpec = process.IsEmissaoContigenciaNfce()
                ? !string.IsNullOrEmpty(process.KeyNfe) ? process.KeyNfe : process.BatchId.To<string>().PadLeft(44, '0')
                : chaveNfe;
            TNfeProc nfeProc = ObterNfeProc(process, nfe, tpAmb, chaveNfe);

			string xml = procSerializer.Serialize(nfeProc);
			xml = xml
                .Replace("<nfeProc xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">", $"<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">")
                .Replace("<infNFe xmlns=\"http://www.oobj.com.br/nfe\">", $"<infNFe versao=\"4.00\" Id=\"{chaveApuradaParaEpec}\">")
                .Replace("<infProt xmlns=\"http://www.oobj.com.br/nfe\">", $"<infProt Id=\"ID000000000000000\">");

            // Only the contingency path attaches infNFeSupl (in ObterNfeProc), so only then does
            // that element need its namespace rewritten to the portal namespace.
            if (process.IsEmissaoContigenciaNfce())
            {
                xml = xml.Replace("<infNFeSupl xmlns=\"http://www.oobj.com.br/nfe\">", "<infNFeSupl xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
            }

            return xml;
        }

        /// <summary>
        /// A stored KeyNfe wins. Outside NFC-e contingency the stored value is returned as is, even
        /// if empty. Only NFC-e contingency derives a key from the serialized XML through the SEFAZ
        /// service and persists it on the process.
        /// </summary>
        private string ObterChaveAutorizacao(TEnviNFe nfe, Process process)
        {
            if (!string.IsNullOrEmpty(process.KeyNfe))
                return process.KeyNfe;

            if (!process.IsEmissaoContigenciaNfce())
                return process.KeyNfe;

            SettingCompany setting = _settService.GetSettingByCompanyId(process.CompanyId);
            string xml = nfe.ClasseParaXmlString();

            ChaveDeAutorizacaoDaNotaFiscal chaveAutorizacao = ObterChaveAutorizacaoNfce(process, setting, xml);
            AtualizarProcessPelaChave(process, chaveAutorizacao);

            return chaveAutorizacao.ChaveDeAcesso;
        } 

        /// <summary>
        /// Copies the check digit, the access key and the numeric code into the process and saves
        /// it immediately, so later calls see KeyNfe as set and skip recomputation.
        /// </summary>
        private static void AtualizarProcessPelaChave(Process process, ChaveDeAutorizacaoDaNotaFiscal chaveAutorizacao)
        {
            process.cDV = chaveAutorizacao.ide_cDV.To<string>();
            process.KeyNfe = chaveAutorizacao.ChaveDeAcesso;
            process.cMDFe = chaveAutorizacao.ide_cNF.To<string>();
            process.Update();
        }

        private static ChaveDeAutorizacaoDaNotaFiscal ObterChaveAutorizacaoNfce(Process process, SettingCompany setting, string xml)
        {
            ServicoDeComunicacaoDaSefazWebService servicoDeNfe = new ServicoDeComunicacaoDaSefazWebService();
            return servicoDeNfe.ObterChaveDeAutorizacaoNoXml(process, process.tpEmis, xml, setting, false);
        }

        /// <summary>
        /// Loads every ProcessHist row and takes the last one for this batch with EPEC-authorized
        /// status and a non-empty unzipped return XML. It throws when none exists.
        /// </summary>
        private string ObterXmlDeEventoDaEpec(Process process)
        {
            ProcessHist histProcess = DBInvOne.GetAll<ProcessHist>().LastOrDefault(c =>
                        c.BatchId == process.BatchId &&
                        c.StatusIdEnum == ProcessStatusEnum.AuthorizedEpec &&
                        !string.IsNullOrEmpty(c.XmlDeRetorno.UnZipStr()));

            if (histProcess == null) 
                throw new Exception("Não encontrado XML de retorno da autorização da EPEC.");

            return histProcess.XmlDeRetorno.UnZipStr();
        }

        /// <summary>
        /// Mutates the passed envelope in the contingency case, adding infNFeSupl and changing ide
        /// before it is returned inside the nfeProc.
        /// </summary>
        private static TNfeProc ObterNfeProc(Process process, TEnviNFe nfe, TAmb tpAmb, string chaveNfe)
        {
            string qrcode = string.Empty;

            // Takes the protocol from the last Authorized history row of the batch that has a
            // protocol number. If there is none, nProt becomes an empty string.
            ProcessHist histProcess = DBInvOne.GetAll<ProcessHist>().LastOrDefault(c =>
                    c.BatchId == process.BatchId &&
                    c.StatusIdEnum == ProcessStatusEnum.Authorized &&
                    !string.IsNullOrEmpty(c.ProtocolNumber));

            string protocolAutorizacao = histProcess?.ProtocolNumber ?? string.Empty;

            bool isProcessStatusAutorizedOrCanceled = process.StatusIdEnum == ProcessStatusEnum.Authorized ||
                                                        process.StatusIdEnum == ProcessStatusEnum.Canceled;

            // cStat is "100" for Authorized, "135" for Canceled (set below) and "000" for any
            // other status. dhRecbto uses DataDeAutorizacao for the first two and CreateDate
            // otherwise.
            string statusAutorizacao = process.StatusIdEnum == ProcessStatusEnum.Authorized ? "100" : "000";
            var dataRecebimento = process.CreateDate;
            var ehNfce = process.ModelId == "65";

            if (process.IsEmissaoContigenciaNfce())
            {
                // The QR code is built, and its signed digest computed, before tpEmis and nNF are
                // changed below, so the digest reflects the values as mapped.
                qrcode = MontarQrCodeContigencia(nfe, process.CompanyId, chaveNfe, tpAmb);

                nfe.NFe.infNFeSupl = new TNFeInfNFeSupl
                {
                    qrCode = qrcode.SafeTrim()
                };

                // Copies the envelope's emission type into ide, and nNF becomes the mapped number
                // plus one (for example "41" becomes "42").
                nfe.NFe.infNFe.ide.tpEmis = nfe.tpEmis;
                nfe.NFe.infNFe.ide.nNF = (nfe.NFe.infNFe.ide.nNF.To<int>() + 1).ToString();
            }

            if (isProcessStatusAutorizedOrCanceled)
            {
                dataRecebimento = process.DataDeAutorizacao;
            }

            if (process.StatusIdEnum == ProcessStatusEnum.Canceled)
            {
                statusAutorizacao = "135";
            }

            return new TNfeProc
            {
                NFe = nfe.NFe,
                protNFe = new TProtNFe
                {
                    infProt = new TProtNFeInfProt
                    {
                        tpAmb = tpAmb,
                        verAplic = "GO4.0",
                        chNFe = chaveNfe,
                        dhRecbto = dataRecebimento.ToString("yyyy-MM-dd HH:mm:ss"),
                        nProt = protocolAutorizacao,
                        cStat = statusAutorizacao,
                        digVal = new byte[0],
                        xMotivo = ehNfce ? "NFC-e em processamento" : "NF-e em processamento",
                    }
                }
            };
        }

        /// <summary>
        /// Loads the company settings and delegates to ObterLinkQrCodeContigencia.
        /// </summary>
        private static string MontarQrCodeContigencia(TEnviNFe nfe, int companyId, string chaveNfe, TAmb tpAmb)
        {
            SettingCompany setting = _settService.GetSettingByCompanyId(companyId);
            return ObterLinkQrCodeContigencia(nfe, setting, chaveNfe, tpAmb);
        }

        /// <summary>
        /// Builds the NFC-e QR-code URL in one of two formats chosen by
        /// ConsiderarNotaTecnica2025001. Both start with the key, a format number (2 or 3), the
        /// tpAmb number, the two-digit day of dhEmi (the 5th gives "05") and the trimmed vNF.
        /// </summary>
        private static string ObterLinkQrCodeContigencia(TEnviNFe enviNfe, SettingCompany setting, string chaveNfe, TAmb tpAmb)
        {
            //CHAVE DE ACESSO "|" Versão do QR Code "|" ID do Ambiente "|" dia da emissão "|" Valor total da NFC-e "|" Digest Value da NFC-e "|" CSC(codigo de segurança)
            bool idDestinoExiste = !string.IsNullOrEmpty(enviNfe.NFe.infNFe?.dest?.Item);
            
            // Signing requires the certificate's private key, and ObterAssinaturaRSA throws when
            // it has no RSA key.
            var certificado = _servicoDoCertificado.CarregarCertificadoMais(setting.CompanyId);
            // Signs a serialized copy, leaving enviNfe itself untouched. The copy is used only to
            // read the digest value.
            var signedEnvi = ObterAssinaturaDoXml(enviNfe, certificado);

            string urlQrCode = _urlDoServicos.UrlQrCode(
                enviNfe.NFe.infNFe.ide.cUF.ParseEnumTo<short>()
                                        , 65
                                        , tpAmb.ParseEnumTo<short>()
                                        , "4.00"
                                        );

            // Format 2 appends the hex of the digest value and CscId. Format 3 appends idDest and
            // dest.Item, each followed by '|', or a bare '|' for each when dest.Item is empty. For
            // example, without a recipient the text ends "vNF|||".
            string concatenacaoValoresDto =
                !setting.ConsiderarNotaTecnica2025001 ?
                $"{chaveNfe}" + "|" + // identificação da chave de acesso da NFC-e, conforme prevista no MOC.
                "2" + "|" +
                $"{tpAmb.ParseEnumTo<int>()}" + "|" +
                $"{(enviNfe.NFe.infNFe.ide.dhEmi).To<DateTime>().ToString("dd")}" + "|" +
                $"{enviNfe.NFe.infNFe.total.ICMSTot.vNF.Trim()}" + "|" +
                $"{ToHexadecimal(signedEnvi.NFe.Signature.SignedInfo.Reference.DigestValue.ToString())}" + "|" + // campo digVal do xml autorizado (digest value da NFC-e).
                $"{setting.CscId.ToString()}" : // CSC autorizado, conforme definido na evento ‘CONSULTA AO(S) CSC(S)’ ou CSC provisório para versões em teste:
                $"{chaveNfe}" + "|" + // identificação da chave de acesso da NFC-e, conforme prevista no MOC.
                "3" + "|" +
                $"{tpAmb.ParseEnumTo<int>()}" + "|" +
                $"{(enviNfe.NFe.infNFe.ide.dhEmi).To<DateTime>().ToString("dd")}" + "|" +
                $"{enviNfe.NFe.infNFe.total.ICMSTot.vNF.Trim()}" + "|" +
                $"{(idDestinoExiste? enviNfe.NFe.infNFe.ide.idDest.ParseEnumToString() + "|" : "|")}" +
                $"{(idDestinoExiste? enviNfe.NFe.infNFe?.dest?.Item + "|" : "|")}";
            // Assinatura do QR-Code
            string concatenacaoAssinada = concatenacaoValoresDto + ObterAssinaturaRSA(concatenacaoValoresDto, certificado);
            // SHA-1 over the trimmed concatenation followed by CodigoCsc, as 40 uppercase hex
            // characters. Only format 2 puts this into the returned link.
            string codigoResposta = ToSHA1HashData(concatenacaoValoresDto.Trim() + setting.CodigoCsc, true);

            // Format 3 appends the Base64 RSA signature directly after the trailing '|' of the
            // concatenation, with no separator added.
            if (setting.ConsiderarNotaTecnica2025001)
                return urlQrCode + $"?p={concatenacaoAssinada.Trim()}";

            return urlQrCode + $"?p={concatenacaoValoresDto.Trim()}" + '|' +  // CSC inserido na concatenação para propiciar segurança, confiança e integridade aos dados informados através do QR Code
                   $"{codigoResposta.Trim()}";  // hash do item {1} 
        }

        /// <summary>
        /// Serializes the envelope, signs the infNFe element under NFe with the certificate and
        /// parses the signed XML back into a new TEnviNFe.
        /// </summary>
        private static TEnviNFe ObterAssinaturaDoXml(TEnviNFe enviNfe, X509Certificate2 certificado)
        {
            string xml = enviNfe.ClasseParaXmlString();
            xml = _assinador.Assinar(certificado, xml
                , TaxOne.Sefaz.Enums.NFSignatureElementEnum.NFe.ToString()
                , TaxOne.Sefaz.Enums.NFSignatureElementEnum.infNFe.ToString());

            return xml.XmlStringParaClasse<TEnviNFe>();
        }

        //Função para fazer um conversor de entrada para uma hexadecimal.
        public static string ToHexadecimal(string input)
        {
            // Each character becomes its code in lowercase hex with no padding, so 'A' (65) gives
            // "41" but a character below 16, such as '\n', gives a single digit ("a").
            string hex = ""; // Hold the hex value

            // Convert to ascii numbers     
            foreach (char chr in input.ToCharArray())
            {
                // Convert the number into base16 and store it in a string.
                int tmp = Convert.ToInt32(chr);
                hex = hex + String.Format("{0:x}", tmp);
            }

            // Return the output.
            return hex;
        }

        /// <summary>
        /// Retorna o hash SHA1 da entrada em hexadecimal.
        /// toUpper transforma em Hexadecimal maiúsculo.
        /// </summary>
        public static string ToSHA1HashData(string data, bool toUpper)
        {
            // Hashes the ASCII bytes of data, so any non-ASCII character is hashed as ASCII's
            // replacement byte. The 20-byte SHA-1 result always yields 40 hex characters.
            using (HashAlgorithm algorithm = new SHA1CryptoServiceProvider())
            {
                byte[] hash = algorithm.ComputeHash(Encoding.ASCII.GetBytes(data));
                StringBuilder sb = new StringBuilder(hash.Length);
                foreach (byte itemHash in hash)
                {
                    if (toUpper)
                    {
                        sb.Append(itemHash.ToString("X2"));
                    }
                    else
                    {
                        sb.Append(itemHash.ToString("x2"));
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Método para obter a assinatura base 64 do texto inserido.
        /// </summary>
        private static string ObterAssinaturaRSA(string texto, X509Certificate2 cert)
        {
            if (cert == null)
                throw new ArgumentNullException(nameof(cert));

            // Signs the UTF-8 bytes of texto with SHA-1 and PKCS#1 v1.5 padding, and returns the
            // signature in Base64.
            using (RSA rsa = cert.GetRSAPrivateKey())
            {
                if (rsa == null)
                    throw new Exception("Certificado não possui chave privada RSA.");

                byte[] data = Encoding.UTF8.GetBytes(texto);

                byte[] signatureBytes = rsa.SignData(
                    data,
                    HashAlgorithmName.SHA1,
                    RSASignaturePadding.Pkcs1);

                return Convert.ToBase64String(signatureBytes);
            }
        }

        /// <summary>
        /// Serializes the envelope as mapped, without the namespace and attribute rewriting that
        /// the print and preview paths apply.
        /// </summary>
        public string GetCreatedXml(Process process, bool autorizacao = false)
        {
            var nfe = GetNfe(process, autorizacao);

            var xml = enviXmlSerializer.Serialize(nfe);

            return xml;
        }

        /// <summary>
        /// Builds only series, number and emission date, without mapping the whole NF-e. The series
        /// is cut to 3 characters and the number to 9 before conversion.
        /// </summary>
        public ChaveNfe GetChaveNfe(
            Process process,
            bool autorizacao = false)
        {
            var nfMapper = new NotaFiscalMapper(process);
            var nf = nfMapper.ObterChaveDaNotaFiscal(autorizacao);

            var serie = nf.Serie.MaxLength(3);
            var numeroNfe = nf.NumeroNf.ToString(CultureInfo.InvariantCulture).MaxLength(9);
            var dataEmissao = nf.Opcoes.IsNfce ? nf.DataEmissaoNfce : nf.DataEmissaoNfe;
            var dataHoraUsuarilLogado = nf.DataHoraUsuarilLogado;

            var dataEmissaoComFormatacaoW3C = _formatarDeFusoHorario
                .ObterFormatoW3C(dataEmissao, nf.FusoHorarioPersonalizado, nf.FusoHorarioId, nf.FusoHorarioDeVerao, dataHoraUsuarilLogado);

            // For NFC-e with NaoEnviarDataNfce, the Sefaz and CloudFiori providers replace the
            // emission date with the database server date. Other providers pass null to
            // ParseToDateTimeW3c together with process.CreateDate.
            if (nf.Opcoes.IsNfce && nf.Opcoes.NaoEnviarDataNfce)
            {
                if (nf.ProvedorSefazIdEnum == ProvedorSefazEnum.Sefaz || nf.ProvedorSefazIdEnum == ProvedorSefazEnum.CloudFiori)
                {
                    dataEmissao = DataBaseAdapter.GetServerDate();
                    dataEmissaoComFormatacaoW3C = _formatarDeFusoHorario.ObterFormatoW3C(dataEmissao, nf.FusoHorarioPersonalizado, nf.FusoHorarioId, nf.FusoHorarioDeVerao, dataHoraUsuarilLogado);
                }
                else
                    dataEmissaoComFormatacaoW3C = null;

            }

            return new ChaveNfe
            {
                SerieNfe = serie.To<int>(),
                NumeroNfe = numeroNfe.To<long>(),
                DataEmissao = StringExtentions.ParseToDateTimeW3c(dataEmissaoComFormatacaoW3C,process.CreateDate)
            };
            
        }

        /// <summary>
        /// Order matters: the note, its net values and the instance fields are set first. Items are
        /// built before totals, which depend on det. Payments, troco and validation follow, and vNF
        /// is zeroed last, after totals and billing were computed from the item values.
        /// </summary>
        public TEnviNFe GetNfe(Process process, bool autorizacao = false)
        {
            var nfMapper = new NotaFiscalMapper(process);
            _notaFiscal = nfMapper.GetNotaFiscal(autorizacao);

            // calcula e grava valor liquido em todos os itens da nf (para DANFE e UI).
            _servicoDoValorLiquido.CalcularEGravar(_notaFiscal, process, autorizacao);

            // Instance fields are assigned here, so GetNfe must run before anything in this class
            // reads _notaFiscal, _opcoes or the decimal settings.
            _setting = _settService.GetSettingByCompanyId(process.CompanyId);
            _opcoes = _notaFiscal.Opcoes;
            _tipoNf = _notaFiscal.TipoNf;
            _decimalForQuantity = _notaFiscal.Opcoes.decimalForQuantity;
            _decimalForPrice = _notaFiscal.Opcoes.decimalForPrice;
            _decimalForTotal = _notaFiscal.Opcoes.decimalForTotal;

            var tEnviNfe = new TEnviNFe
            {
                versao = TVerNFe.Item400,
                versaoSpecified = true
            };

            // The environment value from the note is parsed into TAmb. The extra arguments name
            // the settings table and field for the parse.
            tEnviNfe.tpAmb = _notaFiscal.Enviroment.To<int>().ParseEnumItem<TAmb>("tpAmb", SettingCompany.Definition.TableName, SettingCompany.FieldsName.EnviromentId);
            tEnviNfe.tpAmbSpecified = true;

            // The lot id is BatchId formatted with the invariant culture.
            tEnviNfe.idLote = _notaFiscal.BatchId.ToString(CultureInfo.InvariantCulture);
            tEnviNfe.indSinc = (TEnviNFeIndSinc)(_notaFiscal.IndSinc ? 0 : 1); // true == Item0 && false == Item1
            tEnviNfe.indSincSpecified = true;

            //Tratamento realizado para pegar a forma de emissão da Epec em Status 31 alterando somente em Xml
            tEnviNfe.tpEmis = GetTipoEmissao(_notaFiscal);

            tEnviNfe.tpEmisSpecified = true;
            var tNFeInfNFe = new TNFeInfNFe();
            // - tag NFe
            tNFeInfNFe.ide = GetIde(_notaFiscal, process);
            tNFeInfNFe.emit = GetEmit(_notaFiscal);
            tNFeInfNFe.dest = GetDest(_notaFiscal);
            tNFeInfNFe.retirada = GetRetirada(_notaFiscal);
            tNFeInfNFe.autXML = GetAutXml(_notaFiscal);

            if (_notaFiscal.LocalEntrega != null)
            {
                tNFeInfNFe.entrega = GetEntrega(_notaFiscal);
            }

            // ide is passed on so that item mapping and, below, transport and intermediary mapping
            // use the same identification data.
            tNFeInfNFe.det = GetDet(_notaFiscal, tNFeInfNFe.ide);
            tNFeInfNFe.total = GetTotal(_notaFiscal, tNFeInfNFe.det);
            tNFeInfNFe.transp = GetTransp(_notaFiscal, tNFeInfNFe.ide.idDest);
            tNFeInfNFe.exporta = GetExporta(_notaFiscal);
            tNFeInfNFe.compra = GetCompra(_notaFiscal);

            // A sale is treated as free of charge when any item has IBSCBS CST "800". Null items
            // or tax groups are skipped by the null-conditional chain.
            bool foiVendaSemOnus = tNFeInfNFe.det
                    .Where(d => d?.imposto?.IBSCBS?.CST == "800")
                    .Any();

            tNFeInfNFe.pag = GetPag(_notaFiscal, foiVendaSemOnus);
            // Payment types Item03, Item04 and Item17. A detPag of one of these types that has no
            // card group receives one with tpIntegra Item2.
            var foiPagoComCartao = new List<LCItens>()
            {
                LCItens.Item03,
                LCItens.Item04,
                LCItens.Item17
            };

            foreach (var pagIten in tNFeInfNFe.pag)
                foreach (var detPagItem in pagIten.detPag)
                {
                    // When the note requires indPag, the same value is written to every detPag of
                    // every pag group.
                    if (_notaFiscal.DeveInformarIndPag)
                    {
                        detPagItem.indPag = _notaFiscal.IndPag.ParseEnumItem<TNFeInfNFePagDetPagIndPag>("indPag", _notaFiscal.TableName, "TX_indPag");
                        detPagItem.indPagSpecified = true;
                    }
                    if (foiPagoComCartao.Contains(detPagItem.tPag) && detPagItem.card == null)
                    {
                        detPagItem.card = new TNFeInfNFePagDetPagCard()
                        {
                            tpIntegra = TNFeInfNFePagDetPagCardTpIntegra.Item2
                        };
                    }
                }

            // Runs after the payment details are completed, so troco and validation see the indPag
            // and card groups just added.
            CalcularTroco(tNFeInfNFe);
            ValidarPagamento(_notaFiscal, tNFeInfNFe);

            tNFeInfNFe.infIntermed = GetIntermed(_notaFiscal, tNFeInfNFe.ide);

            // Billing (cobr) is mapped only for NF-e, never for NFC-e.
            if (!_notaFiscal.Opcoes.IsNfce)
                tNFeInfNFe.cobr = GetCobr(_notaFiscal, tNFeInfNFe);

            // infAdic is created only if one of these four sources has content. When it is
            // created, infCpl is never left blank.
            if (!string.IsNullOrEmpty(_notaFiscal.InformacoesComplementares)
                || !string.IsNullOrEmpty(_notaFiscal.InfoAdcionaisFisco)
                || !_notaFiscal.ObsContribuinte.IsEmpty()
                || !_notaFiscal.ProcRefContribuinte.IsEmpty())
            {
                var tInfAdic = new TNFeInfNFeInfAdic();

                if (!string.IsNullOrEmpty(_notaFiscal.InformacoesComplementares))
                {
                    var infCpl = _notaFiscal.InformacoesComplementares;
                    // Each text is normalized only when settings exist and
                    // RemoveCaracteresEspeciais is on. infCpl uses NormalizarTextoNfeAux(true),
                    // while the obs and fisco texts use NormalizarTextoNFe.
                    tInfAdic.infCpl = _setting != null && _setting.RemoveCaracteresEspeciais
                        ? infCpl.NormalizarTextoNfeAux(true)
                        : infCpl;
                }

                var obsContribuinte = _notaFiscal.ObsContribuinte;
                if (!obsContribuinte.IsEmpty())
                {
                    var obsList = new List<TNFeInfNFeInfAdicObsCont>();

                    foreach (var obsItem in obsContribuinte)
                    {
                        var xCampoObsCont = obsItem.Item1;
                        // Only xTexto is normalized; xCampo is copied as is.
                        var xTextoObsCont = _setting != null && _setting.RemoveCaracteresEspeciais
                            ? obsItem.Item2.NormalizarTextoNFe()
                            : obsItem.Item2;

                        obsList.Add(new TNFeInfNFeInfAdicObsCont
                        {
                            xCampo = xCampoObsCont,
                            xTexto = xTextoObsCont
                        });
                    }

                    tInfAdic.obsCont = obsList.ToArray();
                }

                var InfoAdicionaisObsFisco = _notaFiscal.InfoAdicionaisObsFisco;
                if (!InfoAdicionaisObsFisco.IsEmpty())
                {
                    var obsLista = new List<TNFeInfNFeInfAdicObsFisco>();
                    foreach (var xInfoAdicObs in InfoAdicionaisObsFisco)
                    {
                        var xCampoObs = xInfoAdicObs.Item1;
                        var xTextoObs = _setting != null && _setting.RemoveCaracteresEspeciais
                        ? xInfoAdicObs.Item2?.NormalizarTextoNFe()
                        : xInfoAdicObs.Item2;
                        obsLista.Add(new TNFeInfNFeInfAdicObsFisco
                        {
                            xCampo = xCampoObs,
                            xTexto = xTextoObs
                        });
                    }
                    tInfAdic.obsFisco = obsLista.ToArray();
                }
                var procRefContribuinte = _notaFiscal.ProcRefContribuinte;
                if (!procRefContribuinte.IsEmpty())
                {
                    var procRefContribuinteLista = new List<TNFeInfNFeInfAdicProcRef>();
                    foreach (var processoContribuinte in procRefContribuinte)
                    {
                        // nProc is cut to 60 characters. An empty value or "-1" in IndProc or
                        // TpAto becomes null, so the element is omitted from the XML.
                        procRefContribuinteLista.Add(new TNFeInfNFeInfAdicProcRef
                        {
                            nProc = string.IsNullOrEmpty(processoContribuinte.NProc) ? null : processoContribuinte.NProc.MaxLength(60),
                            indProc = string.IsNullOrEmpty(processoContribuinte.IndProc) || processoContribuinte.IndProc == "-1" ? null : processoContribuinte.IndProc,
                            tpAto = string.IsNullOrEmpty(processoContribuinte.TpAto) || processoContribuinte.TpAto == "-1" ? null : processoContribuinte.TpAto,
                        });
                    }

                    // Drops entries that have neither nProc nor indProc, even if tpAto is set.
                    tInfAdic.procRef = procRefContribuinteLista.Where(C => !string.IsNullOrEmpty(C.nProc) || !string.IsNullOrEmpty(C.indProc)).ToArray();
                }

                if (!string.IsNullOrEmpty(_notaFiscal.InfoAdcionaisFisco))
                {
                    var infFisco = _notaFiscal.InfoAdcionaisFisco;
                    tInfAdic.infAdFisco = _setting != null && _setting.RemoveCaracteresEspeciais
                        ? infFisco.NormalizarTextoNFe()
                        : infFisco;
                }

                // The verbatim literal @"\n" is two characters (backslash and 'n'), not a line
                // break.
                if (string.IsNullOrWhiteSpace(tInfAdic.infCpl))
                    tInfAdic.infCpl = @"\n";

                tNFeInfNFe.infAdic = tInfAdic;
            }

            tNFeInfNFe.infRespTec = GetRespTec(_notaFiscal);

            tNFeInfNFe.agropecuario = GetInfoAgro(_notaFiscal);

            // Zeroing happens after GetTotal and GetCobr, so only vNF changes; the other totals
            // and the billing still reflect the item values.
            if (foiVendaSemOnus)
            {
                tNFeInfNFe.total.ICMSTot.vNF = decimal.Zero.ParseToString(2);
            }

            tEnviNfe.NFe = new TNFe
            {
                infNFe = tNFeInfNFe
            };

            return tEnviNfe;
        }

        /// <summary>
        /// Returns pesticide data when EnviarInfoDefencivo is true; otherwise returns a transit
        /// guide when EnviarInfoGuiaTransito is true, and null when neither applies. A note never
        /// gets both.
        /// </summary>
        private TNFeInfNFeAgropecuario GetInfoAgro(NotaFiscal notaFiscal)
        {
            bool infoDefensivoAgro = notaFiscal.NotaFiscalAgropecuario.EnviarInfoDefencivo();

            if (infoDefensivoAgro)
            {

                // Both values are comma-separated lists paired by position. Zip stops at the
                // shorter list, so "1,2,3" with "111,222" yields two entries.
                var receituario = notaFiscal.NotaFiscalAgropecuario.NumeroReceituario.Split(',').ToList();
                var cpfTec = notaFiscal.NotaFiscalAgropecuario.CpfRespTec.Split(',').ToList();


                // The receipt number is cut to 30 characters, and the CPF is cut to 11 characters
                // before non-digits are stripped.
                var itens = receituario.Zip(cpfTec, (numero, cpf) =>
                new TNFeInfNFeAgropecuarioDefensivo
                {
                    nReceituario = numero.MaxLength(30),
                    CPFRespTec = cpf.MaxLength(11).SomenteNumeros(),
                }).ToArray();


                var agro = new TNFeInfNFeAgropecuario
                {
                    Item = itens
                };

                return agro;
            }
            else 
            {
                bool infoGuiaTransito = notaFiscal.NotaFiscalAgropecuario.EnviarInfoGuiaTransito();

                if (infoGuiaTransito)
                {
                    // UFGuia is flagged as specified only when non-empty. An empty SerieGuia
                    // becomes null so the element is omitted.
                    var guia = new TNFeInfNFeAgropecuarioGuiaTransito
                    {
                        tpGuia = notaFiscal.NotaFiscalAgropecuario.TipoGuia,
                        UFGuia = notaFiscal.NotaFiscalAgropecuario.UfGuia,
                        UFGuiaSpecified = !string.IsNullOrEmpty(notaFiscal.NotaFiscalAgropecuario.UfGuia),
                        serieGuia = string.IsNullOrEmpty(notaFiscal.NotaFiscalAgropecuario.SerieGuia) ? null : notaFiscal.NotaFiscalAgropecuario.SerieGuia,
                        nGuia = notaFiscal.NotaFiscalAgropecuario.NumeroGuia,
                    };


                    var agro = new TNFeInfNFeAgropecuario
                    {
                        Item = new object[] { guia }
                    };
                    return agro;

                }
            }

            return null;
        }
    }  
}
