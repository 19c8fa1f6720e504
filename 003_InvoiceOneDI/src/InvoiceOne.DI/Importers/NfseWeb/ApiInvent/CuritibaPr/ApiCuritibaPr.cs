/*
 * Imports NFS-e from the Curitiba municipal SOAP service. One call to RegistrarConsulta returns
 * the notes directly instead of issuing a protocol. RegistrarConsulta calls Consultar repeatedly,
 * and each call builds a ConsultarNfseEnvio request and sends it through the shared _serviceWs
 * client. ObterRetornoDaConsulta turns the reply into either an error result or a list of Nota
 * objects, built by ConverterEmNota and its Obter* helpers. Certificate registration and
 * PedirConsulta only return fixed answers. Download and services-provided queries throw
 * NotSupportedException.
 */
using InvoiceOne.DI.Importers.Modelo;
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.DI.Importers.NfseWeb.InfraApi;
using InvoiceOne.DI.ServiceCuritibaPr;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services;
using System.Xml;
using System.Xml.Serialization;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using Endereco = InvoiceOne.DI.Importers.Modelo.Endereco;
using Iss = InvoiceOne.DI.Importers.Modelo.Iss;
using Prestador = InvoiceOne.DI.Importers.Modelo.Prestador;
using Rps = InvoiceOne.DI.Importers.Modelo.Rps;
using Servico = InvoiceOne.DI.Importers.Modelo.Servico;
using Tomador = InvoiceOne.DI.Importers.Modelo.Tomador;
using cpt = InvoiceOne.DI.ServiceCuritibaPr;

namespace InvoiceOne.DI.Importers.NfseWeb.ApiInvent.CuritibaPr
{
    /// <summary>
    /// Implements IApiRestNfse for Curitiba, keeping one SOAP client per instance that every query
    /// reuses and reconfigures.
    /// </summary>
    public class ApiCuritibaPr : IApiRestNfse
    {
        readonly ILog _log = LogFactory.GetLog<ApiCuritibaPr>();

        /// <summary>
        /// Shared client with a fixed endpoint; Consultar sets its certificate, user agent and
        /// timeout before each request.
        /// </summary>
        WSNFSeV1001 _serviceWs = new WSNFSeV1001()
        {
            Url = "https://srv2-isscuritiba.curitiba.pr.gov.br/Iss.NfseWebService/nfsews.asmx?wsdl"
        };

        XmlDocument _xmlDoc = new XmlDocument();

        /// <summary>
        /// A consulta da curitiba é sincrona
        /// </summary>
        public RetornoDaSolicitacao RegistrarConsulta(OpcoesRegistrarConsulta opcoes)
        {
            // Collects the messages of failed calls, each prefixed with " :: ", for the final
            // message when no note is returned.
            var erros = string.Empty;
            bool possuiProximaEtapa = true;
            int pagina = 1;

            RetornoDaSolicitacao retornoConsolidado = new RetornoDaSolicitacao() { envioSincrono = true };
            // Keeps calling Consultar while a call returns 50 or more notes. For example, calls
            // returning 50 and then 12 notes make two calls and yield 62 notes; a failing call
            // returns no notes and ends the loop.
            do
            {
                var retorno = Consultar(opcoes, pagina);
                if (retorno.notas.Any())
                {
                    retornoConsolidado.notas.AddRange(retorno.notas);
                    retornoConsolidado.totalDeNotas += retorno.totalDeNotas;
                }
                // A "no notes found" reply is flagged semMovimento and is not counted as an error
                // here.
                if (retorno.Erro && !retorno.semMovimento) erros += " :: " + retorno.Mensagem;
                if (retorno.notas.Count < 50) possuiProximaEtapa = false;

                pagina = pagina + 1;
            } while (possuiProximaEtapa);

            // Any note makes the whole result Processado, even if some call also failed.
            if (retornoConsolidado.notas.Any())
            {
                retornoConsolidado.Erro = false;
                retornoConsolidado.Mensagem = "Consulta finalizada!";
                retornoConsolidado.Protocolo = string.Empty;
                retornoConsolidado.Status = IntegracaoNfstStatusEnum.Processado;
            }
            else if (!retornoConsolidado.notas.Any())
            {
                // With no notes, the result is Rejeitado when some call reported a real error, and
                // SemMovimento with a fixed message when none did.
                retornoConsolidado.Erro = true;
                retornoConsolidado.Mensagem = string.IsNullOrEmpty(erros) ? "Período sem movimento!" : erros;
                retornoConsolidado.Protocolo = string.Empty;
                retornoConsolidado.Status = string.IsNullOrEmpty(erros) ? IntegracaoNfstStatusEnum.SemMovimento : IntegracaoNfstStatusEnum.Rejeitado;
            }

            return retornoConsolidado;
        }

        public CadastrarCertificadoRetorno CadastrarCertificado(CadastrarCertificado opcoes)
        {
            // Reports success without contacting the service; the certificate is supplied per
            // query through opcoes.Certificado in Consultar.
            var retornoCertificado = new CadastrarCertificadoRetorno()
            {
                Rejeitado = false,
                erro = string.Empty,
                mensagem = "Certificado cadastrado."
            };

            return retornoCertificado;
        }

        /// <summary>
        /// Runs one ConsultarNfse request for the whole period in opcoes. It returns the parsed
        /// reply when that reply is a real error; otherwise it returns a fresh result holding any
        /// notes. Exceptions from the service are logged and become an error result.
        /// </summary>
        RetornoDaSolicitacao Consultar(OpcoesRegistrarConsulta opcoes, int pagina)
        {
            string erros = string.Empty;

            _serviceWs.UserAgent = string.Empty;
            // The certificate is added to the shared client's collection on every call before the
            // request is sent.
            _serviceWs.ClientCertificates.Add(opcoes.Certificado);
            // Timeout is in milliseconds: 300 * 1000 = 300000, that is five minutes.
            _serviceWs.Timeout = 300 * 1000;

            RetornoDaSolicitacao retornoConsolidado = new RetornoDaSolicitacao() { envioSincrono = true };
            // Built outside the try, so an exception while building the request, such as a null
            // cpfCnpjTomador, reaches the caller instead of becoming an error result.
            cpt.ConsultarNfseEnvio xmlConsultar = ObterXmlDeConsulta(opcoes, opcoes.periodoInicio.To<DateTime>(), opcoes.periodoFim.To<DateTime>());
            try
            {
                cpt.ConsultarNfseResposta retornoSolicitacao = _serviceWs.ConsultarNfse(xmlConsultar);
                var retorno = ObterRetornoDaConsulta(retornoSolicitacao);
                if (retorno.notas.Any())
                {
                    retornoConsolidado.notas.AddRange(retorno.notas);
                    retornoConsolidado.totalDeNotas += retorno.totalDeNotas;
                }

                // Real errors pass the parsed result back as is; a "not found" reply falls through
                // and returns the empty consolidated result without Erro set.
                if (retorno.Erro && !retorno.semMovimento)
                {
                    erros += " :: " + retorno.Mensagem;
                    return retorno;
                }
            }
            catch (Exception e)
            {
                // The exception message is kept in the result so RegistrarConsulta can add it to
                // its collected errors.
                string mensagem = "Erro ao consultar na prefeitura: " + e.Message;
                _log.Error(mensagem, e);

                retornoConsolidado.Erro = true;
                retornoConsolidado.Mensagem = $"Código: {0} Menssagem: {mensagem}";
            }

            return retornoConsolidado;
        }

        /// <summary>
        /// Maps the query options to the service request: provider CNPJ and municipal registration,
        /// taker document, and the emission period.
        /// </summary>
        cpt.ConsultarNfseEnvio ObterXmlDeConsulta(OpcoesRegistrarConsulta opcoes, DateTime dataInicio, DateTime dataFim)
        {
            return new cpt.ConsultarNfseEnvio()
            {
                Prestador = new cpt.tcIdentificacaoPrestador
                {
                    Cnpj = opcoes.cpfCnpjPrestador,
                    InscricaoMunicipal = opcoes.imPrestador,
                },
                Tomador = new tcIdentificacaoTomador()
                {
                    CpfCnpj = new tcCpfCnpj()
                    {
                        Cpf = opcoes.cpfCnpjTomador.Length == 11 ? opcoes.cpfCnpjTomador : string.Empty,
                        Cnpj = opcoes.cpfCnpjTomador.Length > 11 ? opcoes.cpfCnpjTomador : string.Empty
                    }
                },
                PeriodoEmissao = new cpt.tcPeriodoEmissao()
                {
                    DataInicial = dataInicio,
                    DataFinal = dataFim,
                }
            };
        }

        /// <summary>
        /// The message list takes precedence: if it is present, the reply is treated as an error
        /// even if notes also came back.
        /// </summary>
        RetornoDaSolicitacao ObterRetornoDaConsulta(ConsultarNfseResposta retorno)
        {
            RetornoDaSolicitacao retornoSolicitacao = new RetornoDaSolicitacao() { envioSincrono = true };

            if (retorno.ListaMensagemRetorno != null)
            {
                var mensagem = string.Empty;
                var status = IntegracaoNfstStatusEnum.Rejeitado;

                var semMovimento = false;
                foreach (var mensagemRetorno in retorno.ListaMensagemRetorno)
                {
                    // Exact match, including the trailing newline; this is the only text that
                    // marks the reply as having no movement rather than rejected.
                    if (mensagemRetorno.Mensagem == "Notas fiscais não localizadas.\n")
                    {
                        status = IntegracaoNfstStatusEnum.SemMovimento;
                        semMovimento = true;
                    }
                    // Every message is appended with its suggested correction, so several messages
                    // become one concatenated string.
                    mensagem += "Erro: " + mensagemRetorno.Mensagem + " :: Correção: " + mensagemRetorno.Correcao;
                }

                retornoSolicitacao.Erro = true;
                retornoSolicitacao.Mensagem = mensagem;
                retornoSolicitacao.Status = status;
                retornoSolicitacao.semMovimento = semMovimento;
                
                return retornoSolicitacao;
            }

            // Each CompNfse becomes one Nota, and totalDeNotas is the array length.
            if (retorno.ListaNfse != null)
            {
                retornoSolicitacao.notas = new List<Nota>();
                foreach (var compNfse in retorno.ListaNfse.CompNfse)
                {
                    retornoSolicitacao.notas.Add(ConverterEmNota(compNfse));
                }

                retornoSolicitacao.Erro = false;
                retornoSolicitacao.Mensagem = "Consulta finalizada!";
                retornoSolicitacao.Protocolo = string.Empty;
                retornoSolicitacao.Status = IntegracaoNfstStatusEnum.Processado;
                retornoSolicitacao.totalDeNotas = retorno.ListaNfse.CompNfse.Length;

                return retornoSolicitacao;
            }

            // A reply with neither a message list nor notes returns the result with only
            // envioSincrono set.
            return retornoSolicitacao;
        }

        /// <summary>
        /// Builds a Nota from one note, using the verification code both as the Nota Id and as the
        /// service _id.
        /// </summary>
        Nota ConverterEmNota(tcCompNfse compNfse)
        {
            tcInfNfse nfse = compNfse.Nfse.InfNfse;
            var nota = new Nota
            {
                Id = nfse.CodigoVerificacao,
                Prestador = ObterPrestador(nfse),
                Tomador = ObterTomador(nfse),
                Retencao = ObterRetencoes(nfse),
                Protocolo = string.Empty,
                Servicos = ObterServicos(nfse, compNfse)
            };

            // Monetary totals use the ParseToString extension with argument 2, and stay null when
            // Servico or Valores is missing.
            nota.ValorServicos = nfse.Servico?.Valores?.ValorServicos.ParseToString(2);
            nota.ValorDeducoes = nfse.Servico?.Valores?.ValorDeducoes.ParseToString(2);

            nota.Xml = string.Empty;
            // XmlAutorizado holds the note object serialized back to XML by
            // Extensoes.GetXmlByObject, while Xml stays empty.
            nota.XmlAutorizado = Extensoes.GetXmlByObject(compNfse);

            return nota;
        }

        Prestador ObterPrestador(cpt.tcInfNfse nfse)
        {
            return new Prestador
            {
                endereco = ObterEndPrestador(nfse),
                razaoSocial = nfse.PrestadorServico?.RazaoSocial,
                nomeFantasia = nfse.PrestadorServico?.NomeFantasia,
                cpfCnpj = nfse.PrestadorServico?.IdentificacaoPrestador?.Cnpj,
                inscricaoMunicipal = nfse.PrestadorServico?.IdentificacaoPrestador?.InscricaoMunicipal
            };
        }

        /// <summary>
        /// Always returns exactly one Servico, because the service reports a single service block
        /// per note.
        /// </summary>
        List<Servico> ObterServicos(cpt.tcInfNfse nfse, tcCompNfse compNfse)
        {
            List<Servico> servicos = new List<Servico>();

            var servico = new Servico()
            {
                rps = ObterRps(nfse),
                nfse = ObterNfse(nfse),
                iss = ObterIss(nfse),
                _id = nfse.CodigoVerificacao,
                situacao = compNfse.NfseCancelamento != null ? "CANCELADA" : "AUTORIZADA",
                discriminacaoServico = nfse.Servico?.Discriminacao,
                codigoTributacaoMunicipio = nfse.Servico?.CodigoTributacaoMunicipio,
                itemListaServico = nfse.Servico?.ItemListaServico
            };

            servicos.Add(servico);

            return servicos;
        }

        /// <summary>
        /// Missing Servico or Valores yields zeros instead of nulls; IssRetido is converted to int
        /// with To&lt;int&gt;.
        /// </summary>
        Iss ObterIss(cpt.tcInfNfse nfse)
        {
            var iss = new Iss();
            iss.valor = nfse.Servico?.Valores?.ValorIss ?? 0;
            iss.aliquota = nfse.Servico?.Valores?.Aliquota ?? 0;
            iss.retido = nfse.Servico?.Valores?.IssRetido.To<int>() ?? 0;

            return iss;
        }

        Nfse ObterNfse(cpt.tcInfNfse nfse)
        {
            return new Nfse()
            {
                numero = nfse?.Numero.To<string>(),
                dataAutorizacao = nfse?.DataEmissao.To<string>(),
                codigoVerificacao = nfse?.CodigoVerificacao
            };

        }

        /// <summary>
        /// The RPS emission date is filled from the note's own DataEmissao.
        /// </summary>
        Rps ObterRps(cpt.tcInfNfse nfse)
        {
            Rps rps = new Rps();

            rps.serie = nfse.IdentificacaoRps?.Serie;
            rps.numero = nfse.IdentificacaoRps?.Numero.To<string>();
            rps.dataEmissao = nfse.DataEmissao.To<string>();

            return rps;
        }

        /// <summary>
        /// Each federal withholding defaults to 0 when the values block is absent.
        /// </summary>
        Retencao ObterRetencoes(cpt.tcInfNfse nfse)
        {
            Retencao reetencao = new Retencao();
            reetencao.pis = nfse.Servico?.Valores?.ValorPis?? 0;
            reetencao.cofins = nfse.Servico?.Valores?.ValorCofins ?? 0;
            reetencao.inss = nfse.Servico?.Valores?.ValorInss ?? 0;
            reetencao.ir = nfse.Servico?.Valores?.ValorIr ?? 0;
            reetencao.csll = nfse.Servico?.Valores?.ValorCsll ?? 0;

            return reetencao;
        }

        Tomador ObterTomador(cpt.tcInfNfse nfse)
        {
            Tomador tomador = new Tomador
            {
                endereco = ObterEndTomador(nfse),
                razaoSocial = nfse.TomadorServico?.RazaoSocial,
                nomeFantasia = string.Empty,
                cpfCnpj = ObterCpfCpnj(nfse),
                inscricaoMunicipal = nfse.TomadorServico?.IdentificacaoTomador?.InscricaoMunicipal,
                email = nfse.TomadorServico?.Contato?.Email,
                telefone = nfse.TomadorServico?.Contato?.Telefone
            };

            return tomador;
        }

        /// <summary>
        /// Returns the CPF when one is present and otherwise the CNPJ, which may also be null.
        /// </summary>
        string ObterCpfCpnj(tcInfNfse nfse)
        {
            if (nfse.TomadorServico?.IdentificacaoTomador?.CpfCnpj?.Cpf != null)
            {
                return nfse.TomadorServico?.IdentificacaoTomador?.CpfCnpj?.Cpf;
            }

            return nfse.TomadorServico?.IdentificacaoTomador?.CpfCnpj?.Cnpj;
        }

        /// <summary>
        /// Copies the provider address and converts the municipality code and postal code to
        /// strings with To&lt;string&gt;.
        /// </summary>
        Endereco ObterEndPrestador(cpt.tcInfNfse nfse)
        {
            Endereco endereco = new Endereco()
            {
                endereco = nfse.PrestadorServico?.Endereco?.Endereco,
                numero = nfse.PrestadorServico?.Endereco?.Numero,
                complemento = nfse.PrestadorServico?.Endereco?.Complemento,
                bairro = nfse.PrestadorServico?.Endereco?.Bairro,
                codigoCidade = nfse.PrestadorServico?.Endereco?.CodigoMunicipio.To<string>(),
                cep = nfse.PrestadorServico?.Endereco?.Cep.To<string>(),
            };

            return endereco;

        }

        /// <summary>
        /// Same mapping as ObterEndPrestador, applied to the taker's address.
        /// </summary>
        Endereco ObterEndTomador(cpt.tcInfNfse nfse)
        {
            Endereco endereco = new Endereco()
            {
                endereco = nfse.TomadorServico?.Endereco?.Endereco,
                numero = nfse.TomadorServico?.Endereco?.Numero,
                complemento = nfse.TomadorServico?.Endereco?.Complemento,
                bairro = nfse.TomadorServico?.Endereco?.Bairro,
                codigoCidade = nfse.TomadorServico?.Endereco?.CodigoMunicipio.To<string>(),
                cep = nfse.TomadorServico?.Endereco?.Cep.To<string>(),
            };

            return endereco;

        }

        public RetornoDaRequisicaoDeConsultaNfsp ConsultarServicosPrestados(ParametosDeConsultaNfsp parametros, int pagina)
        {
            throw new NotSupportedException();
        }

        public RetornoDownloadXml DownloadXml(OpcoesDownloadXml opcoes)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No separate request step exists here: the call returns a non-error result pointing to
        /// Registrar Consulta, echoes the requested status and has no notes.
        /// </summary>
        public RetornoDaSolicitacao PedirConsulta(OpcoesRealizarConsulta opcoes)
        {

            return new RetornoDaSolicitacao()
            {
                Erro = false,
                Mensagem = "Padrão de consulta síncrona, utilize a opção [Registrar Consulta].",
                Status = opcoes.Status,
                Protocolo = string.Empty,
                totalDeNotas = 0,
                notas = new List<Nota>()
            };
        }
    }
}
