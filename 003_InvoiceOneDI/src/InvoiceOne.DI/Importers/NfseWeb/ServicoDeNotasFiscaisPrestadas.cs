/*
 * Queries a municipal NFS-e service, picked by IBGE code, for services rendered and writes each
 * returned XML to the configured output folder. The paged overload also imports each note into the
 * received-documents store, one transaction per note. The private field _ultimoNumero carries the
 * number of the last note handled across the loop. After the loop, AtualizarUltimoNumero copies it
 * into ReceiptSetting. Helpers load a valid certificate for an entity, strip an NFS-e number out
 * of a note number and check whether a municipality is supported.
 */
namespace InvoiceOne.DI.Importers.NfseWeb
{
    using InvoiceOne.DI;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using InvoiceOne.DI.Companies;
    using InvoiceOne.DI.Importers.DFe;
    using InvoiceOne.DI.Importers.Infra;
    using InvoiceOne.DI.Importers.NfseWeb.Infra;
    using InvoiceOne.DI.Importers.Xmls.NFSe;
    using Nampula.DI;
    using TaxOne.DI;
    using TaxOne.DI.Entidades;
    using TaxOne.Tipos;
    using TaxOne.Tipos.Log;

    public class ServicoDeNotasFiscaisPrestadas
    {
        private readonly ILog Log = LogFactory.GetLog<ServicoDeNotasFiscaisPrestadas>();
        private readonly FabricaDeApi _fabricaDeApi = new FabricaDeApi();
        private readonly NfseImporterService _nfseImporterService = new NfseImporterService();
        private readonly CompanySourceService _companyService = new CompanySourceService();
        private readonly XmlProcService _xmlService = new XmlProcService();
        /// <summary>
        /// Kept across calls on the same instance; while empty, AtualizarUltimoNumero skips the
        /// write.
        /// </summary>
        private string _ultimoNumero = string.Empty;
                
        /// <summary>
        /// Asks only for page 1 and writes files without importing them. An error result containing
        /// "Código: L40" counts as no documents found rather than a failure.
        /// </summary>
        public RetornoDaConsultaDfe ConsultarDocumentos(ParametosDeConsultaNfsp parametros)
        {
            var retorno = new RetornoDaConsultaDfe();
            try
            {
                var resultado = _fabricaDeApi.ObterApiNfsp(parametros.CodigoIbge)
                                             .ConsultarServicosPrestados(parametros, 1);

                var nenhumDocumentoEncontrado = false;
                if (resultado.Erro)
                {
                    // Erro stays false for that code, so callers see success with a message, and
                    // it is logged as Info rather than Error.
                    nenhumDocumentoEncontrado = resultado.Erros.Contains("Código: L40");

                    retorno.Erro = !nenhumDocumentoEncontrado;
                    retorno.Menssagem = $"[{parametros.Entidade.ID}] - [{parametros.Entidade.NomeFantasia}]\n{resultado.Erros}";

                    if (nenhumDocumentoEncontrado)
                    {
                        Log.Info($"Retorno do processo de consulta na prefeitura: {retorno.Menssagem}");
                    }
                    else
                    {
                        Log.Error($"Falha no processo de consulta na prefeitura: {retorno.Menssagem}");
                    }

                    // The method only stamps DataDoUltimoDocNfse when the flag is true; real
                    // failures leave the stored time unchanged.
                    AtualizarTempoDeConsulta(parametros.Configuracoes, nenhumDocumentoEncontrado);

                    return retorno;
                }
                
                foreach (var notaFiscal in resultado.NotasFiscais)
                {
                    // The number advances only for notes whose file was written, so after the loop
                    // it holds the last successfully saved note in result order.
                    if (this.SalvarNoDiretorio(parametros, notaFiscal))
                    {
                        _ultimoNumero = notaFiscal.Numero;
                    }
                }

                this.AtualizarUltimoNumero(parametros.Configuracoes);
            }
            catch (Exception ex)
            {
                Log.Error("Falha no processo de consulta na prefeitura.\n " + ex.Message, ex);
                retorno.Erro = true;
                retorno.Menssagem = $"[{parametros.Entidade.ID}] - [{parametros.Entidade.NomeFantasia}]\n{ex.Message}";
            }

            return retorno;
        }

        /// <summary>
        /// Reloads the setting with GetByKey before changing one field and calling Update, so the
        /// other columns keep their stored values. Exceptions are logged and swallowed so the
        /// caller's result is unaffected.
        /// </summary>
        private void AtualizarTempoDeConsulta(ReceiptSetting receiptSetting, bool nenhumDocumentoEncontrado = false)
        {
            try
            {
                if(!nenhumDocumentoEncontrado)
                    return;

                var tempoAtual = DateTime.Now;

                receiptSetting.GetByKey();

                if (nenhumDocumentoEncontrado)
                {
                    receiptSetting.DataDoUltimoDocNfse = tempoAtual;
                }

                receiptSetting.Update();
            }
            catch(Exception ex)
            {
                Log.Error("Erro ao realizar atualização do tempo de consulta.\n " + ex.Message, ex); 
            }            
        }

        /// <summary>
        /// Unlike the single-page overload, any error result here, including "no documents", is
        /// reported as a failure.
        /// </summary>
        public RetornoDaConsultaDfe ConsultarDocumentos(ParametosDeConsultaNfsp parametros, int pagina)
        {
            var retorno = new RetornoDaConsultaDfe();
            try
            {
                var resultado = _fabricaDeApi.ObterApiNfsp(parametros.CodigoIbge)
                                             .ConsultarServicosPrestados(parametros, pagina);

                if (resultado.Erro)
                {
                    retorno.Erro = true;
                    retorno.Menssagem = $"[{parametros.Entidade.ID}] - [{parametros.Entidade.NomeFantasia}]\n{resultado.Erros}";

                    Log.Error($"Falha no processo de consulta na prefeitura: {retorno.Menssagem}");

                    return retorno;
                }

                // The entity and its outbound document template (DocType, Draft) are loaded once
                // and reused for every note on the page.
                var entidade = _companyService.GetByKeyTaxOne(parametros.Entidade.ID);
                var documento = _nfseImporterService.GetDocObjTo(entidade, InOrOutEnum.Saida);
                // Declared outside the loop so the catch can log it; if GetXmlNfse throws, the log
                // shows the previous note's key or an empty one.
                var chaveNfse = string.Empty;

                foreach (var notaFiscal in resultado.NotasFiscais)
                {
                    try
                    {
                        // Each note gets its own transaction, so one bad note doesn't undo the
                        // others. The file write happens regardless of whether the import commits,
                        // and its result is ignored here.
                        using (var transation = TransManager.GetTrans("default", true))
                        {
                            this.SalvarNoDiretorio(parametros, notaFiscal);

                            // 1. Converter String(CDATA) do Xml em XmlDoc
                            var xmlNfse = _xmlService.GetXmlNfse(notaFiscal.Xml, parametros.CodigoIbge);

                            chaveNfse = xmlNfse.ChaveNfse;

                            // Duplicates are matched by key and entity; leaving via continue skips
                            // Complete, and _ultimoNumero is not advanced for them.
                            if (_nfseImporterService.Exists(xmlNfse.ChaveNfse, entidade.Id))
                            {
                                Log.Info($"Documento com a chave [{xmlNfse.ChaveNfse}] já existe na lista de documentos recebidos.");
                                continue;
                            }

                            var docReceived = _nfseImporterService.AddBy(string.Empty, documento.DocType, documento.Draft, xmlNfse, entidade, notaFiscal.Xml, InOrOutEnum.Saida, parametros.CodigoIbge);
                            retorno.DocReceiveds.Add(docReceived);

                            transation.Complete();

                            // Set only after Complete, so only committed imports move the stored
                            // number.
                            _ultimoNumero = notaFiscal.Numero;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Erro ao inserir documento com a chave [{chaveNfse}].", ex);
                    }
                }

                // Lets callers that page through results decide when the last number should be
                // saved.
                if (parametros.DeveAtualizarNumero)
                {
                    this.AtualizarUltimoNumero(parametros.Configuracoes);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Falha no processo de consulta na prefeitura.\n " + ex.Message, ex);
                retorno.Erro = true;
                retorno.Menssagem = $"[{parametros.Entidade.ID}] - [{parametros.Entidade.NomeFantasia}]\n{ex.Message}";
            }

            return retorno;
        }

        /// <summary>
        /// Overwrites any existing file with the same name and returns false instead of throwing.
        /// That includes names rejected by ObterCaminhoDoArquivo.
        /// </summary>
        private bool SalvarNoDiretorio(ParametosDeConsultaNfsp parametros, ServicosPrestados notaFiscal)
        {
            try
            {
                System.IO.File.WriteAllText(ObterCaminhoDoArquivo(parametros.Configuracoes.FolderXmlNfsePathOutPut, notaFiscal.Nome), notaFiscal.Xml);
            }
            catch (Exception ex)
            {
                var menssagemDeErro = $"[{parametros.Entidade.ID}] - [{parametros.Entidade.NomeFantasia}]\n{ex.Message}";

                Log.Error($"Falha ao salvar arquivo no diretório [{parametros.Configuracoes.FolderXmlNfsePathOutPut}].\n {menssagemDeErro}", ex);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves the name under the folder and rejects anything that escapes it. An empty folder
        /// means the current directory. For example, folder "C:\xml" with name "..\a.xml" resolves
        /// to "C:\a.xml", which lacks the prefix "C:\xml\" and throws. The trailing separator stops
        /// "C:\xml2\a.xml" from matching "C:\xml". The comparison ignores case.
        /// </summary>
        private static string ObterCaminhoDoArquivo(string pasta, string nome)
        {
            var baseCompleta = System.IO.Path.GetFullPath(string.IsNullOrEmpty(pasta) ? "." : pasta);
            var caminho = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseCompleta, nome));
            var separador = System.IO.Path.DirectorySeparatorChar.ToString();
            var prefixo = baseCompleta.EndsWith(separador) ? baseCompleta : baseCompleta + separador;

            if (!caminho.StartsWith(prefixo, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException($"Nome de arquivo inválido [{nome}].");
            }

            return caminho;
        }

        /// <summary>
        /// Reloads the setting before writing so only UltimoNumeroConsultado changes on Update.
        /// </summary>
        private void AtualizarUltimoNumero(ReceiptSetting configuracoes)
        {
            if (string.IsNullOrEmpty(_ultimoNumero))
            {
                return;
            }

            configuracoes.GetByKey();
            configuracoes.UltimoNumeroConsultado = _ultimoNumero;
            configuracoes.Update();
        }

        /// <summary>
        /// Tries the entity's certificates in the order returned and returns the first that loads
        /// and is not expired. Failures are collected and reported together only if none succeeds.
        /// </summary>
        public DadosDoCertificado ObterDadosDoCertificado(int entidadeId)
        {
            var certificados = DBTaxOne.GetAll<EntidadeCertificado>(new KeyValuePair<string, object>(EntidadeCertificado.FieldsName.EntidadeId, entidadeId));

            // No certificates at all is an immediate error, distinct from "all certificates
            // failed".
            if (!certificados.Any())
            {
                throw new Exception($"Não há nenhum certificado cadastrado para a entidade [{entidadeId}]");
            }

            var errors = new Dictionary<string, Exception>();
            foreach (var certificado in certificados)
            {
                try
                {
                    var dadosDoCertificado = certificado.CarregarDadosDoCertificado();
                    var dataExpiracao = dadosDoCertificado.Certificado.GetExpirationDateString();

                    // The expiration string is parsed with the current culture's date format.
                    var vencimento = Convert.ToDateTime(dataExpiracao);
                    if (vencimento < DateTime.Now)
                    {
                        throw new Exception($"O Certificado encontra-se expirado. Data expiração [{dataExpiracao}]");
                    }

                    return dadosDoCertificado;
                }
                catch (Exception ex)
                {
                    // Errors are keyed by the certificate field, so two certificates with the same
                    // value keep only the later exception.
                    errors[certificado.Certificado ?? string.Empty] = ex;
                }
            }

            var erroFinal = string.Join("\n", errors.Select(c => c.Value.Message));
            throw new Exception("Houveram erros ao tentar buscar o certificado => " + erroFinal);
        }

        /// <summary>
        /// Drops the first four characters and strips leading zeros from the rest, e.g.
        /// "ABCD000123" gives "000123" and then "123". An all-zero tail such as "0000" becomes "0",
        /// because the group needs one digit. An input of exactly four characters yields an empty
        /// string, and a shorter non-empty one makes Remove throw.
        /// </summary>
        public string ObterNumeroNfse(string numeroNota)
        {
            if (string.IsNullOrEmpty(numeroNota))
            {
                return string.Empty;
            }

            var baseString = numeroNota.Remove(4);
            var numeroNfse = numeroNota.Substring(baseString.Length);

            // The pattern matches only an all-digit tail, so a tail containing letters is returned
            // unchanged.
            var rgxZeroAEsquerda = new Regex(@"^0+(\d+)$");
            numeroNfse = rgxZeroAEsquerda.Replace(numeroNfse, "$1");

            return numeroNfse ?? "";
        }

        /// <summary>
        /// Exactly one IBGE code is accepted; every other code returns false.
        /// </summary>
        public bool MunicipioValido(int ibgeCode)
        {
            if (ibgeCode == 3106200) // Belo Horizonte
            {
                return true;
            }
            return false;
        }
    }
}
