/*
 * Sends one company record, with its certificates and their stored certificate files, to a cloud
 * service, then sends emitter settings built from the record the service returns.
 * RealizarUploadDaEntidadeParaCloud resets two per-call fields and loads the company's
 * SettingCompany row from one database. It then hands off to a private method that reads the
 * certificates and their archives from a second database, builds the upload object and calls the
 * two API clients in a fixed order. The emitter settings need the Id and CNPJ from the entity
 * upload's response, so that call cannot come first. A ResultadoDoUpload records which of the two
 * uploads completed.
 */
using InvoiceOne.DI.ApiRest.DadosDaEmpresa;
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InvoiceOne.DI.ApiRest.Cloud
{
    using TaxOne.DI;
    using TaxOne.DI.Entidades;
    using TaxOne.DI.Archives;
    using System.Security.Cryptography;
    using System.Text;

    public class ServicoDeUploadDaEntidade
    {
        /// <summary>
        /// A new instance is created on each public call. Each flag is set only after its API call
        /// returns, so if a call throws, that flag and any later one stay false.
        /// </summary>
        private ResultadoDoUpload _resultadoDoUpload;

        /// <summary>
        /// Loaded once per public call and read by ObterConfiguracoesDoEmitente. It is never null
        /// after loading, because a missing row is replaced by a default instance.
        /// </summary>
        private SettingCompany _settingCompany;

        /// <summary>
        /// Both fields are overwritten on entry, so two overlapping calls on one instance would
        /// share them. Exceptions from the databases or the API clients are not caught here and
        /// reach the caller.
        /// </summary>
        public ResultadoDoUpload RealizarUploadDaEntidadeParaCloud(ApiRestCloudInvent apiNfe, ApiRestCloudEssentials apiEssentials, Entidade entidade)
        {
            _resultadoDoUpload = new ResultadoDoUpload();
            // This must run before the upload starts, because the emitter settings built at the
            // end read this field.
            _settingCompany = ObterSettingEntityEnv(entidade);
            // The argument order differs from this method's parameters: the Essentials client goes
            // first, and the Invent client is passed on as apiNfse.
            RealizarUploadDaEntidadeParaEssentials(apiEssentials, apiNfe, entidade);
            return _resultadoDoUpload;
        }

        private void RealizarUploadDaEntidadeParaEssentials(ApiRestCloudEssentials apiEssentials, ApiRestCloudInvent apiNfse, Entidade entidade)
        {
            // Certificates come back with the latest expiry first. This same list feeds both the
            // archive array and the Certificados list, so the two line up by index.
            var certificados = ObterCertificadosDaEntidadeDoAddon(entidade);
            TaxOne.DI.Archives.Archive[] arquivos = ObterArquivosDosCertificadosDoAddon(certificados);

            var entidadeParaUpload = ObterEntidadeParaUpload(entidade, certificados);
            // The Id and CNPJ used next come from this response object, not from the object that
            // was sent.
            EntidadeEmpresa entidadeImportada = apiEssentials.UploadDaEntidade(entidadeParaUpload, arquivos);
            _resultadoDoUpload.UploadDeEntidadeRealizado = true;

            var configuracoesEmitente = ObterConfiguracoesDoEmitente(entidadeImportada);

            // Runs only after the entity upload has returned, because these settings carry the Id
            // assigned in that response.
            apiNfse.UploadDasConfiguracoesDoEmitente(configuracoesEmitente);
            _resultadoDoUpload.UploadDasConfiguracoesDoEmitenteRealizado = true;
        }

        private ConfiguracoesEmitente ObterConfiguracoesDoEmitente(EntidadeEmpresa entidadeImportada)
        {
            // AmbientePadrao and the SMTP fields come from SettingCompany, and hold that type's
            // defaults when no row existed. Protocolo is 2 when SSL is enabled and 1 otherwise;
            // for example, MailSmtpSslEnabled true with MailSmtpPort 465 gives Porta "465" and
            // Protocolo 2.
            var configuracoesEmitente =
                    new ConfiguracoesEmitente
                    {
                        AmbientePadrao = _settingCompany.EnviromentId,
                        CnpjCpfEntidade = entidadeImportada.CNPJ,
                        IdDaEntidade = entidadeImportada.Id.ToString(),
                        UsarServidorSmtpPersonalizado = _settingCompany.MailEnabled,
                        ServidorSmtp = _settingCompany.MailSmtpAddress,
                        EmailRemetente = _settingCompany.MailSmtpMail,
                        Login = _settingCompany.MailSmtpUser,
                        Senha = _settingCompany.MailSmtpPassword,
                        Porta = _settingCompany.MailSmtpPort.ToString(),
                        Protocolo = (short)(_settingCompany.MailSmtpSslEnabled ? 2 : 1)
                    };
            return configuracoesEmitente;
        }

        /// <summary>
        /// Copies the local company record field by field into the upload shape. ID and
        /// MatrizConsolidadora become strings, Email is sent both as Email and as EnderecoDeEmail,
        /// and each certificate is converted through ObterCertificadoParaUpload.
        /// </summary>
        private EntidadeEmpresa ObterEntidadeParaUpload(Entidade entidade, List<EntidadeCertificado> certificados)
        {
            // A null certificados list gives a null Certificados value rather than an empty list,
            // while an empty list gives an empty list.
            var entidadeParaUpload =
                    new EntidadeEmpresa
                    {
                        EntidadeId = entidade.ID.ToString(),
                        DataCadastro = entidade.DataCadastro,
                        RazaoSocial = entidade.RazaoSocial,
                        NomeFantasia = entidade.NomeFantasia,
                        CNPJ = entidade.CNPJ,
                        CNO = entidade.CNO,
                        CPF = entidade.CPF,
                        Pais = entidade.Pais,
                        UF = entidade.UF,
                        IE = entidade.IE,
                        Certificados = certificados?.Select(ObterCertificadoParaUpload).ToList(),
                        MunicipioDescricao = entidade.MunicipioDescricao,
                        IM = entidade.IM,
                        Suframa = entidade.Suframa,
                        NIRE = entidade.NIRE,
                        IndicadorAtividade = entidade.IndicadorAtividade,
                        IndicadorAtividadeId = entidade.IndicadorAtividadeId,
                        IndicadorNatureza = entidade.IndicadorNatureza,
                        ContribuinteIPI = entidade.ContribuinteIPI,
                        CEP = entidade.CEP,
                        Endereco = entidade.Endereco,
                        Numero = entidade.Numero,
                        Complemento = entidade.Complemento,
                        Bairro = entidade.Bairro,
                        TipoEndereco = entidade.TipoEndereco,
                        FoneDDD = entidade.FoneDDD,
                        Fone = entidade.Fone,
                        FaxDDD = entidade.FaxDDD,
                        Fax = entidade.Fax,
                        FoneSACModel22 = entidade.FoneSACModel22,
                        Email = entidade.Email,
                        CompanyDb = entidade.CompanyDb,
                        MatrizConsolidadora = entidade.MatrizConsolidadora.ToString(),
                        CaixaPostal = entidade.CaixaPostal,
                        SubstitutoTributario = entidade.SubstitutoTributario,
                        Password = entidade.Password,
                        CnaeId = entidade.CnaeId,
                        ImageArchiveId = entidade.ImageArchiveId,
                        HideCommentsP2 = entidade.HideCommentsP2,
                        Iniciais = entidade.Iniciais,
                        Finais = entidade.Finais,
                        GerarMagneticosPeriodoParcial = entidade.GerarMagneticosPeriodoParcial,
                        IsCloud = entidade.IsCloud,
                        PrintBaseCalcWhenTaxComp = entidade.PrintBaseCalcWhenTaxComp,
                        MunicipioCodigoReceita = entidade.MunicipioCodigoReceita,
                        EnderecoSMTPEmail = entidade.EnderecoSMTPEmail,
                        PortaSMTPEmail = entidade.PortaSMTPEmail,
                        EmailSMTPEmail = entidade.EmailSMTPEmail,
                        EnviarCopiaEmail = entidade.EnviarCopiaEmail,
                        UsuarioEmail = entidade.UsuarioEmail,
                        SenhaEmail = entidade.SenhaEmail,
                        UsarTLSSSL = entidade.UsarTLSSSL,
                        EhProdutorRural = entidade.EhProdutorRural,
                        NaturezaJuridicaREINF = entidade.NaturezaJuridicaREINF,
                        MunicipioCodigoIBGE = entidade.MunicipioCodigoIBGE,
                        CreditoEstimuloCoeficiente = entidade.CreditoEstimuloCoeficiente,
                        OptanteConvenio11503 = entidade.OptanteConvenio11503,
                        TotalItemByQuantityAndUnitPrice = entidade.TotalItemByQuantityAndUnitPrice,
                        ConsiderarNaturezaPorCst = entidade.ConsiderarNaturezaPorCst,
                        DestacarDescontoLinhaEmissaoPropria = entidade.DestacarDescontoLinhaEmissaoPropria,
                        DataHoraUsuarioLogado = entidade.DataHoraUsuarioLogado,
                        TipoBaseCalculoCIAP = entidade.TipoBaseCalculoCIAP,
                        NaoTributarContribuicoesOperacaoNaoRealizada = entidade.NaoTributarContribuicoesOperacaoNaoRealizada,
                        RessarcimentoCat42SomenteItemComCest = entidade.RessarcimentoCat42SomenteItemComCest,
                        RessarcimentoADRCSTSomenteItemComCest = entidade.RessarcimentoADRCSTSomenteItemComCest,
                        RessarcimentoADRCSTCDSomenteItemComCest = entidade.RessarcimentoADRCSTCDSomenteItemComCest,
                        ConsiderarCodigoBacemDoSap = entidade.ConsiderarCodigoBacemDoSap,
                        ControleDeEstoqueTerceirosPorNotaFiscal = entidade.ControleDeEstoqueTerceirosPorNotaFiscal,
                        CreditoEstimuloFatorReducao = entidade.CreditoEstimuloFatorReducao,
                        CreditoEstimuloAliqFatorReducao = entidade.CreditoEstimuloAliqFatorReducao,
                        ConsiderarNomeEstrangeiroParaDescricaoDoItem = entidade.ConsiderarNomeEstrangeiroParaDescricaoDoItem,
                        ClassificacaoEquiparadoIndustrial = entidade.ClassificacaoEquiparadoIndustrial,
                        ServicoPrestPorCompetenciaContrib = entidade.ServicoPrestPorCompetenciaContrib,
                        ConsiderarreferenciadosDocBase = entidade.ConsiderarreferenciadosDocBase,
                        ConsiderarreferenciadosDocRef = entidade.ConsiderarreferenciadosDocRef,
                        ApurarGIAFApuracaoICMS = entidade.ApurarGIAFApuracaoICMS,
                        PriceListTransfPmc = entidade.PriceListTransfPmc,
                        Incoterms = entidade.Incoterms,
                        PrecoCustomizadoDCRE = entidade.PrecoCustomizadoDCRE,
                        ConsiderarIcmsEfetivoDaLinha = entidade.ConsiderarIcmsEfetivoDaLinha,
                        RessarcimentoCat42SomenteMovEstoque = entidade.RessarcimentoCat42SomenteMovEstoque,
                        RegimeCumulativoId = entidade.RegimeCumulativoId,
                        IndicadorComposicaoReceitaId = entidade.IndicadorComposicaoReceitaId,
                        CodigoReceitaM205 = entidade.CodigoReceitaM205,
                        CodigoReceitaM605 = entidade.CodigoReceitaM605,
                        CodigoReceitaM205Cumulativa = entidade.CodigoReceitaM205Cumulativa,
                        CodigoReceitaM605Cumulativa = entidade.CodigoReceitaM605Cumulativa,
                        ConsiderarAliqPisCofinsEmValor = entidade.ConsiderarAliqPisCofinsEmValor,
                        UsarDownloadAutomaticoEcf = entidade.UsarDownloadAutomaticoEcf,
                        CodigoEmpresaEcf = entidade.CodigoEmpresaEcf,
                        SenhaEcf = entidade.SenhaEcf,
                        UsuarioEcf = entidade.UsuarioEcf,
                        SituacaoEcf = entidade.SituacaoEcf,
                        CaminhoDownloadEcf = entidade.CaminhoDownloadEcf,
                        DataInicioServicoEcf = entidade.DataInicioServicoEcf,
                        HoraServicoEcf = entidade.HoraServicoEcf,
                        UltimaConsultaEcf = entidade.UltimaConsultaEcf,
                        PeriodoPesquisaEcf = entidade.PeriodoPesquisaEcf,
                        IncidenciaTributariaId = entidade.IncidenciaTributariaId,
                        ApropriacaoCreditoId = entidade.ApropriacaoCreditoId,
                        TipoContribuicaoId = entidade.TipoContribuicaoId,
                        PrioridadeUsoCreditoId = entidade.PrioridadeUsoCreditoId,
                        GerarObservacaoDocEmissaoPropria = entidade.GerarObservacaoDocEmissaoPropria,
                        NaoConsiderarComoTributavelCSTComIcmsSt = entidade.NaoConsiderarComoTributavelCSTComIcmsSt,
                        EditarValoresEncerramentoCIAP = entidade.EditarValoresEncerramentoCIAP,
                        EmpresaNaoContribuinteICMS = entidade.EmpresaNaoContribuinteICMS,
                        CodigoBarrasItemCustomizado = entidade.CodigoBarrasItemCustomizado,
                        CampoCodigoBarrasItemCustomizado = entidade.CampoCodigoBarrasItemCustomizado,
                        ProcessamentoSimultaneoEntidades = entidade.ProcessamentoSimultaneoEntidades,
                        EscrituracaoMatrizContribuicoes = entidade.EscrituracaoMatrizContribuicoes,
                        AgruparRegistroD600 = entidade.AgruparRegistroD600,
                        FiltrarDocMvPorDataDeSaida = entidade.FiltrarDocMvPorDataDeSaida,
                        ConsiderarBaseCalculoPisCofinsEmValor = entidade.ConsiderarBaseCalculoPisCofinsEmValor,
                        CampoBaseCalculoValorPISCOFINS = entidade.CampoBaseCalculoValorPISCOFINS,
                        CampoBcIcmsMonofasico = entidade.CampoBcIcmsMonofasico,
                        CampoAliquotaIcmsMonofasico = entidade.CampoAliquotaIcmsMonofasico,
                        ConsiderarIcmsMonofasico = entidade.ConsiderarIcmsMonofasico,
                        ApuracaoDIFALRegistroC101 = entidade.ApuracaoDIFALRegistroC101,
                        Sigla = entidade.Sigla,
                        NaoExecutarGeracaoDosBlocosEmParalelo = entidade.NaoExecutarGeracaoDosBlocosEmParalelo,
                        GerarCamposDECRED = entidade.GerarCamposDECRED,
                        NaoGerarCreditoICMSZFM = entidade.NaoGerarCreditoICMSZFM,
                        UsarBRONeNaFCI = entidade.UsarBRONeNaFCI,
                        NaoConsiderarContasReceberRegimeCaixa = entidade.NaoConsiderarContasReceberRegimeCaixa,
                        EnderecoDeEmail = entidade.Email,
                    };
            return entidadeParaUpload;
        }

        /// <summary>
        /// Sends only the password and the two certificate ids. The password is RSA-encrypted here,
        /// and a blank or whitespace password becomes an empty string instead of ciphertext.
        /// </summary>
        private Certificados ObterCertificadoParaUpload(EntidadeCertificado certificado)
        {
            var certificadoParaUpload =
                    new Certificados
                    {
                        Password = CriptografarSenhaNosPadroesDaCloud(certificado.SenhaDescriptografada),
                        ModeloDoCertificadoId = certificado.ModeloDoCertificadoId,
                        ModoDeUsoDoCertificadoId = certificado.ModoDeUsoDoCertificadoId
                    };
            return certificadoParaUpload;
        }

        /// <summary>
        /// Queries by EntidadeId equal to entidade.ID and sorts by DataExpiracao descending, so the
        /// certificate that expires last comes first.
        /// </summary>
        private List<TaxOne.DI.Entidades.EntidadeCertificado> ObterCertificadosDaEntidadeDoAddon(Entidade entidade)
        {
            var certificados =
                    DBTaxOne.GetAll<TaxOne.DI.Entidades.EntidadeCertificado>(
                        new KeyValuePair<string, object>(EntidadeCertificado.FieldsName.EntidadeId, entidade.ID))
                        .OrderByDescending(c => c.DataExpiracao).ToList();
            return certificados;
        }

        /// <summary>
        /// Fetches one Archive per certificate by its ArchiveId and keeps the certificate order.
        /// When the loop completes, the array has one entry per certificate.
        /// </summary>
        private TaxOne.DI.Archives.Archive[] ObterArquivosDosCertificadosDoAddon(List<EntidadeCertificado> certificados)
        {
            var list = new List<Archive>();

            foreach (var certificado in certificados)
            {
                // A null entry ends the whole method with null rather than a partial array, and
                // that null is passed on to UploadDaEntidade as is.
                if (certificado == null)
                {
                    return null;
                }
                var archive = DBTaxOne.GetByKey<Archive>(certificado.ArchiveId);
                list.Add(archive);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Uses the first SettingCompany whose CompanyId equals entidade.ID. With no such row, a
        /// new default SettingCompany is returned so that later reads never hit null.
        /// </summary>
        private SettingCompany ObterSettingEntityEnv(Entidade entidade)
        {
            var settingCompany =
                DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(
                    SettingCompany.FieldsName.CompanyId, entidade.ID)
                ).FirstOrDefault()
                ?? new SettingCompany();
            return settingCompany;
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of the password with an RSA public key and returns the
        /// ciphertext as Base64. Empty or whitespace input short-circuits to an empty string.
        /// </summary>
        public string CriptografarSenhaNosPadroesDaCloud(string senha)
        {
            if (string.IsNullOrWhiteSpace(senha))
                return string.Empty;

            byte[] final = null;
            var publicKeyCsp = "RSA_KEY_XML_PLACEHOLDER";
            // The 2048 passed here sizes a key pair that FromXmlString then replaces, so the
            // ciphertext length follows the modulus of the loaded key. Setting PersistKeyInCsp to
            // false keeps the imported key out of the machine's key container.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048))
            {
                rsa.PersistKeyInCsp = false;
                rsa.FromXmlString(publicKeyCsp);

                // The true argument selects OAEP padding, so encrypting the same password twice
                // gives different ciphertexts. The UTF-8 bytes must fit the key's OAEP size limit,
                // or Encrypt throws.
                final = rsa.Encrypt(Encoding.UTF8.GetBytes(senha), true);
            }
            var senhaRetorno = Convert.ToBase64String(final);
            return senhaRetorno;
        }
    }
}
