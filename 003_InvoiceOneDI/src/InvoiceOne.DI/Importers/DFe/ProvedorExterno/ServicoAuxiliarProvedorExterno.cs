/*
 * Builds paths under an external-provider root directory for fiscal document XML and PDF files,
 * writes received documents to disk, and finds or regenerates a document's PDF. Each path is
 * composed as root, then a model prefix taken from either a model enum or a model code string,
 * then subfolders. Write paths get a dd-MM-yyyy folder and have their directories created, while
 * the PDF lookup path gets neither. The disk-writing methods log errors instead of throwing,
 * whereas the PDF lookup wraps every failure in a new exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InvoiceOne.DI.Impressao;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno
{
    public class ServicoAuxiliarProvedorExterno
    {
        /// <summary>
        /// Used only by TenteRecriarDanfe to regenerate a missing PDF.
        /// </summary>
        private readonly ServicoDeImpressaoPdf _servicoDeImpressao = new ServicoDeImpressaoPdf();
       
        private static readonly ILog Log = LogFactory.GetLog<ServicoAuxiliarProvedorExterno>();

        /// <summary>
        /// For example, Modelo "55" with InOrOut 0 resolves to
        /// root/NFe/Entrada/DANFE/NFe{KeyNfe}.pdf, with no date folder and no directory creation.
        /// </summary>
        public string ObterCaminhoDoPdf(DocReceived doc, ReceiptSetting receiptSetting, bool isNacional)
        {
            var caminho = string.Empty;
            try
            {     
                var prefixoModelo = ObterPrefixoModelo(doc.Modelo);
                // Any InOrOut value other than 0 is treated as Saida.
                var diretorioEntradaSaida = doc.InOrOut == 0 ? "Entrada" : "Saida";
                var dirModelo = ObterDirModelo(prefixoModelo, Path.Combine(diretorioEntradaSaida, "DANFE"));
                dirModelo = ObterDiretorio(receiptSetting.DiretorioProvedorExterno, dirModelo, false, false);
                // NFSe files are named by IntegracaoId, and all other models are named by KeyNfe.
                var chaveDeAcesso = prefixoModelo == "NFSe" ? doc.IntegracaoId : doc.KeyNfe;

                caminho = Path.Combine(dirModelo, prefixoModelo + chaveDeAcesso + ".pdf");

                // When the file is missing, the print service is asked to produce it at this path,
                // and the path it returns is checked again.
                if (!File.Exists(caminho))
                {
                    caminho = TenteRecriarDanfe(doc, caminho, isNacional);
                    if (!File.Exists(caminho))
                    {
                        throw new Exception("Arquivo não encontrado no caminho: " + caminho);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the caught exception's message is carried into the new exception, including
                // the "not found" case above.
                throw new Exception("Erro ao tentar obter caminho do pdf.\n " + e.Message);
            }

            return caminho;
        }

        /// <summary>
        /// Returns whatever path the print service reports and prefixes any failure message with
        /// the target path.
        /// </summary>
        private string TenteRecriarDanfe(DocReceived doc, string caminhoDoArquivo, bool isNacional)
        {
            try
            {
                return _servicoDeImpressao.ObterArquivoPdf(doc, false, caminhoDoArquivo, isNacional);
            }
            catch (Exception e)
            {
                throw new Exception("Erro ao tentar recriar a Danfe no caminho: " + caminhoDoArquivo + " \n " +e.Message);
            }
        }

        /// <summary>
        /// Writes each document's XML and any base64 PDF under root/prefix/diretorioRaiz, then
        /// records the written paths on the document.
        /// </summary>
        public void GravarDocumentosNoDisco(ModeloDocumentoDfe modeloDfe, List<RetornoDfe> documentos,
            ReceiptSetting receiptSetting,
             string diretorioRaiz)
        {
            try
            {
                // An empty list returns before any directory is created.
                if (!documentos.Any())
                {
                    return;
                }

                var prefixoModelo = ObterPrefixoModelo(modeloDfe.ModeloDocumentoIdEnum);
                var moeloXml = ObterDirModelo(prefixoModelo, Path.Combine(diretorioRaiz, "XML"));
                string modeloXmlNfseAutorizado = ObterDirModelo(prefixoModelo, Path.Combine(diretorioRaiz, Path.Combine("XML","XML_NFSE_AUTORIZADO")));
                var modeloDanfe = ObterDirModelo(prefixoModelo, Path.Combine(diretorioRaiz, "DANFE"));
                // Only the plain XML folder gets a date folder, for example
                // root/NFe/Entrada/XML/dd-MM-yyyy. The NFSe-authorized and DANFE folders are
                // created without one.
                moeloXml = ObterDiretorio(receiptSetting.DiretorioProvedorExterno, moeloXml);
                // The authorized-XML folder is resolved under the root and created only for NFSe.
                if (modeloDfe.ModeloDocumentoIdEnum == ModeloIntegracaoDfeEnum.NFSe)
                    modeloXmlNfseAutorizado = ObterDiretorio(receiptSetting.DiretorioProvedorExterno, modeloXmlNfseAutorizado, false);
                modeloDanfe = ObterDiretorio(receiptSetting.DiretorioProvedorExterno, modeloDanfe, false);

                foreach (var documento in documentos)
                {
                    var caminhoAqruivoXml = string.Empty;

                    // Authorized NFSe XML takes precedence. Otherwise XmlDeAutorizacao is written,
                    // falling back to Xml when it is empty.
                    if (!string.IsNullOrEmpty(documento.XmlNfseAutorizado))
                    {
                        caminhoAqruivoXml = Path.Combine(modeloXmlNfseAutorizado, prefixoModelo + documento.ChaveDeAcesso + ".xml");
                        // WriteAllText replaces any existing file with the same access key.
                        File.WriteAllText(caminhoAqruivoXml, documento.XmlNfseAutorizado);
                        documento.CaminhoDoAnexoXml = caminhoAqruivoXml;
                    }
                    else
                    {
                        caminhoAqruivoXml = Path.Combine(moeloXml, prefixoModelo + documento.ChaveDeAcesso + ".xml");
                        var xml = string.IsNullOrEmpty(documento.XmlDeAutorizacao) ? documento.Xml : documento.XmlDeAutorizacao;
                        File.WriteAllText(caminhoAqruivoXml, xml);
                        documento.CaminhoDoAnexoXml = caminhoAqruivoXml;
                    }


                    if (!string.IsNullOrEmpty(documento.Danfe))
                    {
                        var caminhoAqruivoDanfe = Path.Combine(modeloDanfe, prefixoModelo + documento.ChaveDeAcesso + ".pdf");
                        // A Danfe that is not valid base64 throws here, which ends the loop and
                        // leaves later documents without paths.
                        var attachedContent = Convert.FromBase64String(documento.Danfe);
                        File.WriteAllBytes(caminhoAqruivoDanfe, attachedContent);
                        documento.CaminhoDoAnexoPdf = caminhoAqruivoDanfe;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the caller gets no signal. Documents handled
                // before the failure keep their assigned paths.
                Log.Error("Erro ao tentar gravar documentos no disco.\n " + e.Message);
            }
        }

        /// <summary>
        /// With the defaults, ("R", "NFe/XML") becomes R/NFe/XML/dd-MM-yyyy, which is created if it
        /// is absent. Passing validarSeExiste as false only builds the path.
        /// </summary>
        private string ObterDiretorio(string diretorioExterno, string diretorio, bool inserirData = true, bool validarSeExiste = true)
        {
            var caminho = Path.Combine(diretorioExterno, diretorio);
            if (inserirData)
            {
                caminho = Path.Combine(caminho, DateTime.Now.ToString("dd-MM-yyyy"));
            }
            if (validarSeExiste && !Directory.Exists(caminho))
            {
                Directory.CreateDirectory(caminho);
            }
            return caminho;
        }

        public string ObterDirModelo(string prefixo, string diretorio)
        {
            // The prefix comes first, so ("NFe", "Entrada/DANFE") gives NFe/Entrada/DANFE.
            var diretorioModelo = Path.Combine(prefixo, diretorio);
            return diretorioModelo;
        }

        public string ObterPrefixoModelo(ModeloIntegracaoDfeEnum modeloEnum)
        {
            switch (modeloEnum)
            {
                case ModeloIntegracaoDfeEnum.NFe:
                    return "NFe";
                case ModeloIntegracaoDfeEnum.NFCe:
                    return "NFCe";
                case ModeloIntegracaoDfeEnum.NFSe:
                    return "NFSe";
                case ModeloIntegracaoDfeEnum.CTe:
                    return "CTe";
                case ModeloIntegracaoDfeEnum.CTeOs:
                    return "CTeOs";
                case ModeloIntegracaoDfeEnum.NFCom:
                    return "NFCom";               
                // Any unlisted enum value is filed under NFe.
                default:
                    return "NFe";
            }
        }


        /// <summary>
        /// Maps model code strings to the same prefixes as the enum overload. No code here maps to
        /// NFCom, so such documents fall through to NFe.
        /// </summary>
        public string ObterPrefixoModelo(string modelo)
        {
            switch (modelo)
            {
                case "55":
                    return "NFe";
                case "65":
                    return "NFCe";
                case "99":
                    return "NFSe";
                case "57":
                    return "CTe";
                case "67":
                    return "CTeOs";
                default:
                    return "NFe";
            }
        }

        /// <summary>
        /// Saves a failed document's raw Xml under the dated error folder. The result is empty if
        /// the path could not be composed, and it is the path even when the write itself failed.
        /// </summary>
        public string SalvarArquivoComErroNoDisco(RequisicaoRetorno retornoDaRequisicao, RetornoDfe documento,
            ReceiptSetting receiptSetting)
        {
            string caminhoAqruivoXml = string.Empty;
            try
            {
                var prefixoModelo = ObterPrefixoModelo(retornoDaRequisicao.ModeloDfe);
                var modeloXml = ObterDiretoriroErros(retornoDaRequisicao, prefixoModelo, receiptSetting.DiretorioProvedorExterno);
                caminhoAqruivoXml = Path.Combine(modeloXml, prefixoModelo + documento.ChaveDeAcesso + ".xml");
                File.WriteAllText(caminhoAqruivoXml, documento.Xml);
            }
            catch (Exception e)
            {
                Log.Error("Erro ao tentar gravar documentos no disco.\n " + e.Message);
            }

            return caminhoAqruivoXml;
        }

        /// <summary>
        /// For example, prefix CTe with TipoDocEnum Evento gives root/CTe/Eventos/Erros/dd-MM-yyyy.
        /// </summary>
        public string ObterDiretoriroErros(RequisicaoRetorno retornoDaRequisicao, string prefixoModelo, string diretorioProvedorExterno)
        {
            var modeloXml = Path.Combine(diretorioProvedorExterno, prefixoModelo);
            switch (retornoDaRequisicao.TipoDocEnum)
            {
                case TipoDocumentoEnumEnum.Entrada:
                    modeloXml = Path.Combine(modeloXml, "Entrada");
                    break;
                case TipoDocumentoEnumEnum.Saida:
                    modeloXml = Path.Combine(modeloXml, "Saida");
                    break;
                case TipoDocumentoEnumEnum.Evento:
                    modeloXml = Path.Combine(modeloXml, "Eventos");
                    break;
                // Unknown document types are filed with Entrada documents.
                default:
                    modeloXml = Path.Combine(modeloXml, "Entrada");
                    break;
            }
            var diretorioErros = Path.Combine(modeloXml, "Erros");
            // The date comes from local time, so files written around midnight land in different
            // folders.
            diretorioErros = Path.Combine(diretorioErros, DateTime.Now.ToString("dd-MM-yyyy"));
            if (!Directory.Exists(diretorioErros))
            {
                Directory.CreateDirectory(diretorioErros);
            }
            return diretorioErros;
        }
    }
}
