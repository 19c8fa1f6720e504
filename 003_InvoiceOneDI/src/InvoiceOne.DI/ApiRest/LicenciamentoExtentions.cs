/*
 * Checks product licences for a company's CPF/CNPJ through the LicenseService singleton and stores
 * the result on the settings record that asked. Most checks read the server date, resolve the
 * Entidade and its digits-only CPF/CNPJ, and skip the remote call when the stored encrypted marker
 * decrypts to today's date plus the same document. Otherwise they set the product on the service,
 * call VerificarCnpjValido and record the outcome: active flag, query date, a new marker or an
 * empty one, and a message cut to 254 characters. The singleton is shared, so each Init replaces
 * the product and ambient data left by an earlier check.
 */
using InvoiceOne.DI.Extentions;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Settings;
using LicenseControlLib;
using LicenseControlLib.ApiRequests.Exceptions;
using LicenseControlLib.DataExtraction;
using LicenseControlLib.Repositorio;
using Nampula.DI;
using System;
using System.Reflection;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.ApiRest
{
    public static class LicenciamentoExtentions
    {
        /// <summary>
        /// Product names given to the licence service; each check sets one of them as both product
        /// and sub-product before asking.
        /// </summary>
        private const string PRODUTO_NFE = "InvoiceOne";
        private const string PRODUTO_DFE = "InvoiceOne.Importer";
        private const string PRODUTO_REFORMA_FAST = "InvoiceOneRT";
        private const string USUARIO_DO_SERVICO = "Serviço";
        /// <summary>
        /// Key and vector used for every encrypt and decrypt here; a marker written with one pair
        /// can only be read back with the same pair.
        /// </summary>
        private const string CHAVE_DE_CRIPTOGRAFIA = "<chave-16-bytes>";
        private const string VETOR_DE_CRIPTOGRAFIA = "<vetor-16-bytes>";
        /// <summary>
        /// Public product names for callers of VerificarLicenciamentoDoEmitente; PRODUTO_NFCOM
        /// returns licensed there without any query.
        /// </summary>
        public const string PRODUTO_NFCOM = "TaxPlus.NFCom";
        public const string PRODUTO_DCE = "TaxPlus.DCe";
        public const string PRODUTO_BPE = "TaxPlus.BPe";
        public const string PRODUTO_GNRE = "TaxOne.Gnre";
        public const string PRODUTO_MDFE = "TaxOne.MDFe";

        /// <summary>
        /// The Reforma Fast marker holds only an encrypted date, not the CPF/CNPJ. Any exception,
        /// including a marker that will not decrypt, returns false with the error in
        /// setting.MensagemLicenciamento. With deveAtualizar false, the changes made on the
        /// reloaded record are not saved.
        /// </summary>
        public static bool VerificarLicenciamentoReformaFast(this SettingCompany setting, bool deveAtualizar=true)
        {
            try
            {
                DateTime dataAtual = DataBaseAdapter.GetServerDate();

                string chaveDeCriptografia = CHAVE_DE_CRIPTOGRAFIA;
                string vetorDeCriptografia = VETOR_DE_CRIPTOGRAFIA;
                // Encrypted before any query so the same value can be stored if the company turns
                // out to be licensed.
                string novaDataEncriptada = EncripLicExtentions.EncryptDtLc(dataAtual, chaveDeCriptografia, vetorDeCriptografia);

                if (string.IsNullOrEmpty(setting.DtlcReformaFast))
                {
                    return LicenciadoReformaFast(setting, dataAtual, novaDataEncriptada, deveAtualizar);
                }

                DateTime dataDecriptada = EncripLicExtentions.DecrypDtLc(setting.DtlcReformaFast, chaveDeCriptografia, vetorDeCriptografia);

                // Only the calendar day is compared, so a marker written earlier the same day
                // skips the remote query whatever the time.
                if (dataDecriptada.Date == dataAtual.Date)
                {
                    return true;
                }

                return LicenciadoReformaFast(setting, dataAtual, novaDataEncriptada, deveAtualizar);
            }
            catch (Exception ex)
            {

                string erro = $"Erro ao verificar licenciamento do produto. Erro: [{ex.Message}] [{ex.InnerException}] \n [{ex.StackTrace}]";
                setting.MensagemLicenciamento = erro;

                return false;
            }
        }

        /// <summary>
        /// Writes go to a copy reloaded by setting.Id, not to the caller's object. A missing
        /// Entidade throws before the try, and the caller's catch turns that into false.
        /// </summary>
        private static bool LicenciadoReformaFast(SettingCompany setting, DateTime dataAtual, string dataEncriptada, bool deveAtualizar=true)
        {
            LicenseService licenseServer = LicenseService.Instance;


            InvoiceOne.DI.Settings.SettingCompany company = DBInvOne.GetByKey<InvoiceOne.DI.Settings.SettingCompany>(setting.Id);
            Entidade entidade = DBTaxOne.GetByKey<Entidade>(setting.CompanyId);
            // CNPJ is preferred when not empty and reduced with NoSimbols; otherwise the CPF keeps
            // only its digits.
            string cpfCnpj = !String.IsNullOrEmpty(entidade.CNPJ) ? entidade.CNPJ?.NoSimbols() : entidade.CPF?.SomenteNumeros();
            bool licenciado = false;
            DBInvOne DB = new DBInvOne();
            try
            {
                licenseServer.AmbientDataCurrent.ProductName = PRODUTO_REFORMA_FAST;
                licenseServer.AmbientDataCurrent.SubProductName = PRODUTO_REFORMA_FAST;
                // Uses the service's existing ambient data and connection string and the NF-e
                // add-on database name; only the product names are set here.
                licenseServer.Init(DB.DataBaseName, string.Empty, licenseServer.AmbientDataCurrent, licenseServer.ConnectionString, null);

                licenciado = licenseServer.VerificarCnpjValido(cpfCnpj);

                if (licenciado)
                {
                    company.RefFastAtiva = true;
                    company.DtLicenRefFast = dataAtual;
                    company.DtlcReformaFast = dataEncriptada;
                    if(deveAtualizar)
                        company.Update();

                    return true;
                }
            }
            catch (Exception e)
            {
                // Only an exception whose message contains this text marks the company inactive.
                // Any other exception marks it active and stores today's marker, exactly like a
                // valid answer.
                if (e.Message.Contains(@"Licença Expirada para"))
                {
                    company.RefFastAtiva = false;
                    if (deveAtualizar)
                        company.Update();

                    return false;
                }

                //Hotfix para quando não tiver internet
                company.RefFastAtiva = true;
                company.DtLicenRefFast = dataAtual;
                company.DtlcReformaFast = dataEncriptada;
                if (deveAtualizar)
                    company.Update();

                return true;
            }

            // Reached only when the service answers not valid without throwing; nothing is written
            // to the record in that case.
            return licenciado;
        }

        /// <summary>
        /// Returns a message, not a flag: empty when licensed or already checked today, otherwise
        /// the expiry text or the error. The marker read here is setting.DtLc.
        /// </summary>
        public static string VerificarLicenciamentoParaReplicar(this SettingCompany setting)
        {
            try
            {
                var dataAtual = DataBaseAdapter.GetServerDate();

                var entidade = DBTaxOne.GetByKey<Entidade>(setting.CompanyId);
                var cpfCnpj = ObterCpfCnpj(entidade);
                var mensagem = string.Empty;

                if (JaConsultouOLicenciamentoHoje(setting.DtLc, dataAtual, cpfCnpj))
                {
                    return mensagem;
                }

                // The bool result is ignored; the out message alone carries the outcome to the
                // caller.
                LicenciadoParaReplicar(setting, entidade, cpfCnpj, dataAtual, out mensagem);
                return mensagem;
            }
            catch (Exception ex)
            {
                var erro = $"Erro ao verificar licenciamento do produto. Erro: [{ex.Message}] [{ex.InnerException}] \n [{ex.StackTrace}]";

                return erro;
            }
        }

        /// <summary>
        /// Calls VerificarCnpjValido without Init, so it uses whatever product and connection the
        /// singleton already holds. Returns true in every path except a missing Entidade and an
        /// expiry message.
        /// </summary>
        private static bool LicenciadoParaReplicar(SettingCompany setting, Entidade entidade, string cpfCnpj,
            DateTime dataAtual, out string mensagem)
        {
            mensagem = string.Empty;

            var companySetting = DBInvOne.GetByKey<SettingCompany>(setting.Id);

            if (entidade == null)
            {
                mensagem = $"Não foi possível verificar o licenciamento: empresa {setting.CompanyId} não encontrada.";
                return false;
            }

            try
            {
                var cpfCnpjValido = LicenseService.Instance.VerificarCnpjValido(cpfCnpj);
                if (cpfCnpjValido)
                {
                    // Each update here turns auto-log off on the reloaded record before saving.
                    companySetting.SetAutoLog(false);
                    companySetting.LicenciamentoAtivo = true;
                    companySetting.UltimaConsultaLicenciamento = dataAtual;
                    companySetting.DtLc = CriptografarMarcaDaConsulta(dataAtual, cpfCnpj);
                    companySetting.Update();

                    return true;
                }
            }
            catch (Exception e)
            {
                // On expiry the query date is saved but DtLc is left as it was.
                if (e.Message.Contains("Licença Expirada para"))
                {
                    companySetting.SetAutoLog(false);
                    companySetting.LicenciamentoAtivo = false;
                    companySetting.UltimaConsultaLicenciamento = dataAtual;
                    companySetting.Update();

                    mensagem = e.Message;
                    return false;
                }

                //Hotfix para quando não tiver internet
                companySetting.SetAutoLog(false);
                companySetting.LicenciamentoAtivo = true;
                companySetting.UltimaConsultaLicenciamento = dataAtual;
                companySetting.DtLc = CriptografarMarcaDaConsulta(dataAtual, cpfCnpj);
                companySetting.Update();
            }

            return true;
        }

        /// <summary>
        /// Clears the message and returns true without reading the marker or calling the licence
        /// service.
        /// </summary>
        public static bool VerificarLicenciamento(this SettingCompany setting)
        {
            setting.MensagemLicenciamento = string.Empty;
            return true;
        }

        /// <summary>
        /// The marker text is the server date as yyyy-MM-dd, a pipe, then the CPF/CNPJ digits, so a
        /// new day or a changed document both fail the match.
        /// </summary>
        private static string ObterMarcaDaConsulta(DateTime dataAtual, string cpfCnpj)
            => $"{dataAtual:yyyy-MM-dd}|{cpfCnpj}";

        private static string CriptografarMarcaDaConsulta(DateTime dataAtual, string cpfCnpj)
            => EncripLicExtentions.EncryptTexto(ObterMarcaDaConsulta(dataAtual, cpfCnpj), CHAVE_DE_CRIPTOGRAFIA, VETOR_DE_CRIPTOGRAFIA);

        /// <summary>
        /// An empty marker or one that fails to decrypt returns false, which sends the caller to a
        /// fresh remote query instead of an error.
        /// </summary>
        private static bool JaConsultouOLicenciamentoHoje(string marcaDaUltimaConsulta, DateTime dataAtual, string cpfCnpj)
        {
            if (string.IsNullOrEmpty(marcaDaUltimaConsulta))
            {
                return false;
            }

            try
            {
                var marcaDesencriptada = EncripLicExtentions.DecryptTexto(marcaDaUltimaConsulta, CHAVE_DE_CRIPTOGRAFIA, VETOR_DE_CRIPTOGRAFIA);
                return marcaDesencriptada == ObterMarcaDaConsulta(dataAtual, cpfCnpj);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A null Entidade yields an empty string rather than throwing, so callers can still build
        /// the marker text and check for the missing entity later.
        /// </summary>
        private static string ObterCpfCnpj(Entidade entidade)
        {
            if (entidade == null)
            {
                return string.Empty;
            }

            return !string.IsNullOrEmpty(entidade.CNPJ)
                ? entidade.CNPJ?.NoSimbols() ?? string.Empty
                : entidade.CPF?.SomenteNumeros() ?? string.Empty;
        }

        /// <summary>
        /// The marker is stored in ReceiptSetting.DtLc. An exception at this level still returns
        /// true, with the error in the out message.
        /// </summary>
        public static bool VerificarLicenciamentoDfe(this ReceiptSetting receiptSetting, out string mensagemDoLicenciamento)
        {
            mensagemDoLicenciamento = string.Empty;
            try
            {
                var dataAtual = DataBaseAdapter.GetServerDate();
                var entidade = DBTaxOne.GetByKey<Entidade>(receiptSetting.EntityId);
                var cpfCnpj = ObterCpfCnpj(entidade);
                if (JaConsultouOLicenciamentoHoje(receiptSetting.DtLc, dataAtual, cpfCnpj))
                {
                    return true;
                }

                return LicenciadoDfe(receiptSetting, entidade, cpfCnpj, dataAtual, out mensagemDoLicenciamento);
            }
            catch (Exception ex)
            {
                mensagemDoLicenciamento = $"Não foi possível verificar o licenciamento do produto. Erro: [{ex.Message}] [{ex.InnerException}] \n [{ex.StackTrace}]";

                //Hotfix para quando não tiver internet
                return true;
            }
        }

        /// <summary>
        /// The configuration is reloaded by EntityId, and the result is written to that copy. A
        /// missing Entidade returns true with a message. Licence refusals store an empty marker, so
        /// the next call queries again.
        /// </summary>
        private static bool LicenciadoDfe(ReceiptSetting receiptSetting, Entidade entidade, string cpfCnpj, DateTime dataAtual, out string mensagemDoLicenciamento)
        {
            mensagemDoLicenciamento = string.Empty;
            LicenseService licenseServer = LicenseService.Instance;
            var configuracao = DBInvOne.GetByKey<ReceiptSetting>(receiptSetting.EntityId);

            if (entidade == null)
            {
                mensagemDoLicenciamento = $"Não foi possível verificar o licenciamento: empresa {receiptSetting.EntityId} não encontrada.";
                return true;
            }
            try
            {
                IniciarServidorDeLicenca(licenseServer, PRODUTO_DFE, ObterBancoDoAddonDaNfe());

                // A missing IBGE municipality code is sent as "0".
                if (licenseServer.VerificarCnpjValido(cpfCnpj, entidade.MunicipioCodigoIBGE ?? "0"))
                {
                    GravarConsultaDoLicenciamento(configuracao, dataAtual, CriptografarMarcaDaConsulta(dataAtual, cpfCnpj), true, string.Empty);
                    return true;
                }

                mensagemDoLicenciamento = ObterMensagemDeLicencaExpirada(entidade, cpfCnpj);
                GravarConsultaDoLicenciamento(configuracao, dataAtual, string.Empty, false, string.Empty);
                return false;
            }
            catch (Exception ex) when (EhErroDeLicencaNaoValida(ex))
            {
                mensagemDoLicenciamento = ObterMensagemDeLicencaExpirada(entidade, cpfCnpj) + "\n" + ex.Message;
                GravarConsultaDoLicenciamento(configuracao, dataAtual, string.Empty, false, string.Empty);
                return false;
            }
            catch (Exception e)
            {
                // Unlike the refusal paths, the text of an unexpected error is also saved on the
                // configuration.
                mensagemDoLicenciamento =
                    $"Não foi possível verificar o licenciamento da empresa {entidade.ID} - CPF/CNPJ {cpfCnpj.FormataCpfCnpj()}:\n{e.Message}.";
                GravarConsultaDoLicenciamento(configuracao, dataAtual, string.Empty, false, mensagemDoLicenciamento);
                return false;
            }
        }

        /// <summary>
        /// Empty dataEncriptada clears the marker, so the daily skip in
        /// JaConsultouOLicenciamentoHoje no longer applies.
        /// </summary>
        private static void GravarConsultaDoLicenciamento(ReceiptSetting configuracao, DateTime dataAtual, string dataEncriptada, bool licenciado, string mensagem)
        {
            configuracao.SetAutoLog(false);
            configuracao.LicenciamentoAtivo = licenciado;
            configuracao.UltimaConsultaLicenciamento = dataAtual;
            configuracao.DtLc = dataEncriptada;
            configuracao.MensagemLicenciamento = LimitarMensagemDoLicenciamento(mensagem);
            configuracao.Update();
        }

        /// <summary>
        /// Cuts longer messages to their first 254 characters; for example, 300 characters become
        /// 254, while 254 or fewer, empty or null are returned as they are.
        /// </summary>
        private static string LimitarMensagemDoLicenciamento(string mensagem)
        {
            if (string.IsNullOrEmpty(mensagem) || mensagem.Length <= 254)
            {
                return mensagem;
            }

            return mensagem.Substring(0, 254);
        }

        /// <summary>
        /// emitente is dynamic and must expose CodigoEmitente and DtLc, plus writable licence
        /// properties; a missing member fails at run time and ends in the catch below. Null
        /// emitente and the NFCom product both return licensed.
        /// </summary>
        public static ResultadoDoLicenciamento VerificarLicenciamentoDoEmitente(dynamic emitente, string produto,
            string bancoDoAddon)
        {
            if (produto == PRODUTO_NFCOM)
            {
                return ResultadoDoLicenciamento.Licenciado();
            }

            if (ReferenceEquals(emitente, null))
            {
                return ResultadoDoLicenciamento.Licenciado();
            }

            try
            {
                var dataAtual = DataBaseAdapter.GetServerDate();
                int codigoEmitente = emitente.CodigoEmitente;
                var entidade =
                    DBTaxOne.GetByKey<Entidade>(codigoEmitente);
                var cpfCnpj = ObterCpfCnpj(entidade);
                string dataDaUltimaConsulta = emitente.DtLc;
                if (JaConsultouOLicenciamentoHoje(dataDaUltimaConsulta, dataAtual, cpfCnpj))
                {
                    return ResultadoDoLicenciamento.Licenciado();
                }

                // Only this path may return LicenciadoEConsultado; the skip paths above return
                // Licenciado.
                return LicenciadoDoEmitente(emitente, produto, bancoDoAddon, entidade, cpfCnpj, dataAtual);
            }
            catch (Exception e)
            {
                return ResultadoDoLicenciamento.NaoLicenciado($"Não foi possível verificar o licenciamento do produto. Erro: [{e.Message}] [{e.InnerException}] \n [{e.StackTrace}]");
            }
        }

        /// <summary>
        /// Results are only set on the dynamic emitente and not saved here, so the caller has to
        /// persist them.
        /// </summary>
        private static ResultadoDoLicenciamento LicenciadoDoEmitente(dynamic emitente, string produto,
            string bancoDoAddon, Entidade entidade, string cpfCnpj, DateTime dataAtual)
        {
            var licenseServer = LicenseService.Instance;

            if (entidade == null)
            {
                int codigoEmitente = emitente.CodigoEmitente;
                return ResultadoDoLicenciamento.NaoLicenciado(
                    $"Não foi possível verificar o licenciamento: empresa {codigoEmitente} não encontrada.");
            }

            try
            {
                IniciarServidorDeLicenca(licenseServer, produto, bancoDoAddon);

                if (licenseServer.VerificarCnpjValido(cpfCnpj, entidade.MunicipioCodigoIBGE ?? "0"))
                {
                    GravarConsultaNoEmitente(emitente, dataAtual, CriptografarMarcaDaConsulta(dataAtual, cpfCnpj), true, string.Empty);
                    return ResultadoDoLicenciamento.LicenciadoEConsultado();
                }

                var mensagem = ObterMensagemDeLicencaExpirada(entidade, cpfCnpj);
                GravarConsultaNoEmitente(emitente, dataAtual, string.Empty, false, mensagem);
                return ResultadoDoLicenciamento.NaoLicenciado(mensagem);
            }
            catch (Exception ex) when (EhErroDeLicencaNaoValida(ex))
            {
                var mensagem = ObterMensagemDeLicencaExpirada(entidade, cpfCnpj) + ". " + ex.Message;
                GravarConsultaNoEmitente(emitente, dataAtual, string.Empty, false, mensagem);
                return ResultadoDoLicenciamento.NaoLicenciado(mensagem);
            }
            catch (Exception e)
            {
                // Unexpected errors are not written to emitente, so its earlier marker and flags
                // stay as they were.
                return ResultadoDoLicenciamento.NaoLicenciado(
                    $"Não foi possível verificar o licenciamento da empresa {entidade.ID} - CPF/CNPJ {cpfCnpj.FormataCpfCnpj()}: {e.Message}");
            }
        }

        private static void GravarConsultaNoEmitente(dynamic emitente, DateTime dataAtual, string dataEncriptada, bool licenciado, string mensagem)
        {
            emitente.LicenciamentoAtivo = licenciado;
            emitente.UltimaConsultaLicenciamento = dataAtual;
            emitente.DtLc = dataEncriptada;
            emitente.MensagemLicenciamento = LimitarMensagemDoLicenciamento(mensagem);
        }

        /// <summary>
        /// The message goes on the caller's setting, but the flags and marker are saved on the copy
        /// reloaded by setting.Id; unexpected errors save nothing.
        /// </summary>
        private static bool Licenciado(SettingCompany setting, Entidade entidade, string cpfCnpj, DateTime dataAtual)
        {
            var licenseServer = LicenseService.Instance;
            var empresaSetting = DBInvOne.GetByKey<SettingCompany>(setting.Id);

            if (entidade == null)
            {
                setting.MensagemLicenciamento = $"Não foi possível verificar o licenciamento: empresa {setting.CompanyId} não encontrada.";
                return false;
            }

            try
            {
                IniciarServidorDeLicenca(licenseServer, PRODUTO_NFE, ObterBancoDoAddonDaNfe());

                if (licenseServer.VerificarCnpjValido(cpfCnpj, entidade.MunicipioCodigoIBGE ?? "0"))
                {
                    GravarConsultaDoLicenciamento(empresaSetting, dataAtual, CriptografarMarcaDaConsulta(dataAtual, cpfCnpj), true);

                    return true;
                }

                setting.MensagemLicenciamento = ObterMensagemDeLicencaExpirada(entidade, cpfCnpj);
                GravarConsultaDoLicenciamento(empresaSetting, dataAtual, string.Empty, false);
                return false;
            }
            catch (Exception ex) when (EhErroDeLicencaNaoValida(ex))
            {
                setting.MensagemLicenciamento = ObterMensagemDeLicencaExpirada(entidade, cpfCnpj) + ". " + ex.Message;
                GravarConsultaDoLicenciamento(empresaSetting, dataAtual, string.Empty, false);
                return false;
            }
            catch (Exception e)
            {
                setting.MensagemLicenciamento = $"Não foi possível verificar o licenciamento da empresa {entidade.ID} - CPF/CNPJ {cpfCnpj.FormataCpfCnpj()}: {e.Message}";

                return false;
            }
        }

        /// <summary>
        /// These three exception types count as a definite licence refusal; any other exception is
        /// treated as a failed query.
        /// </summary>
        private static bool EhErroDeLicencaNaoValida(Exception ex)
            => ex is LicencaExpiradaException
                || ex is LicencaServidorNaoEncontradaException
                || ex is CNPJNaoValidoParaProdutoPedidoException;

        private static void GravarConsultaDoLicenciamento(SettingCompany company, DateTime dataAtual, string dataEncriptada, bool licenciado)
        {
            company.SetAutoLog(false);
            company.LicenciamentoAtivo = licenciado;
            company.UltimaConsultaLicenciamento = dataAtual;
            company.DtLc = dataEncriptada;
            company.Update();
        }

        private static string ObterMensagemDeLicencaExpirada(Entidade entidade, string cpfCnpj)
            => $"Licença expirada para a empresa {entidade.ID} - {entidade.RazaoSocial} - CPF/CNPJ {cpfCnpj.FormataCpfCnpj()}";

        /// <summary>
        /// Keeps the singleton's connection string and ambient data when they are already set and
        /// builds them only when null; the product names are always replaced before Init.
        /// </summary>
        private static void IniciarServidorDeLicenca(LicenseService licenseServer, string produto, string bancoDoAddon)
        {
            var conexao = licenseServer.ConnectionString ?? ObterStringDeConexao();
            var ambiente = licenseServer.AmbientDataCurrent ?? ObterDadosDoAmbiente(licenseServer, conexao, produto);
            ambiente.ProductName = produto;
            ambiente.SubProductName = produto;
            licenseServer.Init(bancoDoAddon, string.Empty, ambiente, conexao, null);
        }

        private static string ObterBancoDoAddonDaNfe()
        {
            return new DBInvOne().DataBaseName;
        }

        private static DadosDoAmbiente ObterDadosDoAmbiente(LicenseService licenseServer, DbConnectionString conexao, string produto)
        {
            // When no user name is set on the connection, the service user name is reported
            // instead.
            var usuarioLogado = Connection.Instance.ConnectionParameter.UserName;

            return new DadosDoAmbiente
            {
                ProductName = produto,
                SubProductName = produto,
                AddOnVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                LoggedUser = string.IsNullOrWhiteSpace(usuarioLogado) ? USUARIO_DO_SERVICO : usuarioLogado,
                SLDLink = licenseServer.ObterSLDLinkPeloBanco(conexao)
            };
        }

        /// <summary>
        /// Chooses the HANA provider or SQL Server from the connection type; the database password
        /// is passed through EscaparValorDaConexaoHana for either server.
        /// </summary>
        private static DbConnectionString ObterStringDeConexao()
        {
            var connectionParameter = Connection.Instance.ConnectionParameter;
            return new DbConnectionString
            {
                DBProvider = Connection.Instance.IsHana ? DbServerType.dst_HANADB : DbServerType.dst_MSSQL2016,
                DBName = connectionParameter.CompanyDb,
                ServerName = connectionParameter.Server,
                UserName = connectionParameter.DBUser,
                Password = connectionParameter.DBPassword.EscaparValorDaConexaoHana()
            };
        }
    }
}
