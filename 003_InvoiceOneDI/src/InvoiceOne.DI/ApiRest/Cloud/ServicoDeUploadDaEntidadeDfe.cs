/*
 * Builds a cloud copy of a company entity and sends it through the essentials API client, along
 * with the stored archives of the entity's certificates. The public entry point resets a per-call
 * result. It then loads the entity's certificate rows from the local database, latest expiry
 * first, fetches each certificate's archive by key, and copies the entity's fields into an
 * EntidadeEmpresa payload. Certificate passwords are encrypted with a fixed RSA public key under
 * OAEP padding and Base64-encoded before they enter the payload. The result and the setting live
 * in instance fields, so one instance should not serve overlapping calls.
 */
using InvoiceOne.DI.ApiRest.DadosDaEmpresa;
using InvoiceOne.DI.Importers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using TaxOne.DI;
using TaxOne.DI.Archives;
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.ApiRest.Cloud
{
    public class ServicoDeUploadDaEntidadeDfe
    {
        /// <summary>
        /// XML form of the RSA parameters read by FromXmlString; it carries only modulus and
        /// exponent, so the provider can encrypt with it but cannot decrypt.
        /// </summary>
        private const string ChaveRsaDaCloudXml = "<RSAParameters><Modulus>RSA_MODULUS_PLACEHOLDER</Modulus><Exponent>AQAB</Exponent></RSAParameters>";

        private ReceiptSetting _receiptSetting;
        /// <summary>
        /// Replaced at the start of every upload call and filled in by the upload step, which is
        /// why the entry method can simply return it afterwards.
        /// </summary>
        private ResultadoDoUpload _resultadoDoUpload;
        /// <summary>
        /// Returns a new ResultadoDoUpload on each call; exceptions from the database reads or the
        /// upload are not caught here and reach the caller instead of being recorded in the result.
        /// </summary>
        public ResultadoDoUpload UploadDaEntidadeParaCloudDfe(ApiRestCloudInvent apiDfe, ApiRestCloudEssentials apiEssentials, Entidade entidade, ReceiptSetting receiptSetting)
        {
            _resultadoDoUpload = new ResultadoDoUpload();
            _receiptSetting = receiptSetting;
            // The result is returned only if this step completes without throwing.
            RealizarUploadDaEntidadeParaEssentials(apiEssentials, apiDfe, entidade);

            return _resultadoDoUpload;
        }

        private void RealizarUploadDaEntidadeParaEssentials(ApiRestCloudEssentials apiEssentials, ApiRestCloudInvent apiDfe, Entidade entidade)
        {
            // The same ordered list feeds both the archive lookup and the payload mapping, so the
            // archive at each index belongs to the certificate at the same index.
            var certificados = ObterCertificadosDaEntidadeDoAddon(entidade);
            Archive[] arquivoBreCertificados = ObterArquivosDosCertificadosDoAddon(certificados);
            EntidadeEmpresa entidadeParaUpload = ObterEntidadeParaUpload(entidade, certificados);

            // Payload and archive array go out in one call; the array can be null when a
            // certificate entry was null.
            apiEssentials.UploadDaEntidade(entidadeParaUpload, arquivoBreCertificados);

            // Reached only after the upload call returns, so a true flag means the call finished
            // without an exception.
            _resultadoDoUpload.UploadDeEntidadeRealizado = true;
        }

        /// <summary>
        /// Selects certificate rows whose entity ID matches and sorts them by DataExpiracao
        /// descending, so the certificate that expires last comes first.
        /// </summary>
        private List<EntidadeCertificado> ObterCertificadosDaEntidadeDoAddon(Entidade entidade) =>
            DBTaxOne
            .GetAll<EntidadeCertificado>(new KeyValuePair<string, object>(EntidadeCertificado.FieldsName.EntidadeId, entidade.ID))
            .OrderByDescending(c => c.DataExpiracao)
            .ToList();

        /// <summary>
        /// Resolves each certificate's ArchiveId into the stored Archive, keeping the order of the
        /// input list.
        /// </summary>
        private Archive[] ObterArquivosDosCertificadosDoAddon(List<EntidadeCertificado> certificados)
        {
            List<Archive> archives = new List<Archive>();

            foreach (EntidadeCertificado certificado in certificados)
            {
                // A null entry stops the loop and the method returns null rather than a partial
                // array, so in that case no certificate files are sent.
                if (certificado == null)
                    return null;

                // One database lookup per certificate; the returned archive is added as is.
                var archive = DBTaxOne.GetByKey<Archive>(certificado.ArchiveId);
                archives.Add(archive);
            }

            return archives.ToArray();
        }

        /// <summary>
        /// Copies the entity field by field into the upload model; ID and MatrizConsolidadora
        /// become strings, and both Email and EnderecoDeEmail take the entity's Email. Certificados
        /// is null only when the certificate list itself is null.
        /// </summary>
        private EntidadeEmpresa ObterEntidadeParaUpload(Entidade entidade, List<EntidadeCertificado> certificados) => new EntidadeEmpresa()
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
            Certificados = certificados != null ? certificados.Select(ObterCertificadoParaUpload).ToList() : null,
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
            EnderecoDeEmail = entidade.Email
        };

        /// <summary>
        /// Only the password, model and usage mode of a certificate go into the payload; the
        /// password is taken in decrypted form and re-encrypted with the cloud key.
        /// </summary>
        private Certificados ObterCertificadoParaUpload(EntidadeCertificado certificado) => new Certificados
        {
            Password = CriptografarSenhaNosPadroesDaCloud(certificado.SenhaDescriptografada),
            ModeloDoCertificadoId = certificado.ModeloDoCertificadoId,
            ModoDeUsoDoCertificadoId = certificado.ModoDeUsoDoCertificadoId
        };

        /// <summary>
        /// Null, empty or whitespace-only input gives an empty string rather than ciphertext. The
        /// ciphertext length equals the modulus size of the imported key: a 2048-bit modulus gives
        /// 256 bytes, which Base64 turns into 344 characters.
        /// </summary>
        public string CriptografarSenhaNosPadroesDaCloud(string senha)
        {
            if (string.IsNullOrWhiteSpace(senha))
                return string.Empty;

            byte[] encryptedData;
            // FromXmlString below replaces the key generated for this constructor, so the imported
            // modulus, not the 2048 passed here, sets the key size.
            using (RSACryptoServiceProvider rsaCSP = new RSACryptoServiceProvider(2048))
            {
                // Keeps the provider from saving its key in the machine or user key container once
                // it is disposed.
                rsaCSP.PersistKeyInCsp = false;
                rsaCSP.FromXmlString(ChaveRsaDaCloudXml);
                // Passing true selects OAEP padding with SHA-1, so the receiver must decrypt with
                // the same padding. OAEP is randomized, so the same password yields different
                // ciphertext each time, and with a 2048-bit key at most 214 UTF-8 bytes can be
                // encrypted before a CryptographicException is thrown.
                encryptedData = rsaCSP.Encrypt(Encoding.UTF8.GetBytes(senha), true);
            }
            // Base64 lets the binary ciphertext travel in the string Password field.
            return Convert.ToBase64String(encryptedData);
        }
    }
}
