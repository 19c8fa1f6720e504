/*
 * Checks whether an issuer is licensed for one document family, and saves the issuer again when
 * the check asks for it. Each service class passes the issuer, a fixed product code string and the
 * add-on database from IDbConnectionString to
 * LicenciamentoExtentions.VerificarLicenciamentoDoEmitente. It then reads the result's
 * DeveAtualizarOEmitente, Mensagem and EstaLicenciado. When the flag is set, the issuer goes back
 * through the repository's Atualizar before the answer is returned. The Bpe, Dce and Nfcom
 * services receive the issuer object, while the Gnre and Mdfe services receive a code and load the
 * issuer first with ObterPor.
 */
using TaxOne.Dominio.Bpe.Emitentes;
using TaxOne.Dominio.Contexto;

namespace InvoiceOne.DI.ApiRest
{
    /// <summary>
    /// Outcome of a license check that can only be built through the three static factories, since
    /// every setter is private. Mensagem is empty on both licensed outcomes.
    /// </summary>
    public class ResultadoDoLicenciamento
    {
        public bool EstaLicenciado { get; private set; }
        public string Mensagem { get; private set; }

        /// <summary>
        /// True for LicenciadoEConsultado and NaoLicenciado. False for Licenciado, because that
        /// initializer leaves it at its default. The services use it to decide whether to write the
        /// issuer back.
        /// </summary>
        public bool DeveAtualizarOEmitente { get; private set; }

        /// <summary>
        /// Licensed with no write-back, so DeveAtualizarOEmitente stays false.
        /// </summary>
        public static ResultadoDoLicenciamento Licenciado()
        {
            return new ResultadoDoLicenciamento
            {
                EstaLicenciado = true,
                Mensagem = string.Empty
            };
        }

        /// <summary>
        /// Licensed, and the issuer must be saved again.
        /// </summary>
        public static ResultadoDoLicenciamento LicenciadoEConsultado()
        {
            return new ResultadoDoLicenciamento
            {
                EstaLicenciado = true,
                Mensagem = string.Empty,
                DeveAtualizarOEmitente = true
            };
        }

        /// <summary>
        /// Not licensed. mensagem is passed through unchanged, so null stays null, and the issuer
        /// is still flagged for saving.
        /// </summary>
        public static ResultadoDoLicenciamento NaoLicenciado(string mensagem)
        {
            return new ResultadoDoLicenciamento
            {
                EstaLicenciado = false,
                Mensagem = mensagem,
                DeveAtualizarOEmitente = true
            };
        }
    }

    /// <summary>
    /// Implements the Bpe IServicoDeLicenciamento. The repository and connection come from the
    /// constructor and are reused on every call.
    /// </summary>
    public class ServicoDeLicenciamentoBpe : IServicoDeLicenciamento
    {
        private readonly ITodasAsConfiguracaoesDeEmitente _todasAsConfiguracaoesDeEmitente;
        private readonly IDbConnectionString _conexao;
        public ServicoDeLicenciamentoBpe(ITodasAsConfiguracaoesDeEmitente todasAsConfiguracaoesDeEmitente, IDbConnectionString conexao)
        {
            _todasAsConfiguracaoesDeEmitente = todasAsConfiguracaoesDeEmitente;
            _conexao = conexao;
        }

        public bool EmitenteEstaLicenciado(ConfiguracaoEmitente emitente, out string mensagem)
        {
            // BancoDoAddon is read from the injected connection object on each call, not captured
            // in the constructor.
            var resultado = LicenciamentoExtentions.VerificarLicenciamentoDoEmitente(emitente, "TaxPlus.BPe",_conexao.BancoDoAddon);

            // Atualizar runs before mensagem and the return value are set, so if it throws, the
            // caller gets the exception and not the license answer. The issuer is wrapped in a
            // one-element array for the call.
            if (resultado.DeveAtualizarOEmitente)
            {
                _todasAsConfiguracaoesDeEmitente.Atualizar(new[] { emitente });
            }

            mensagem = resultado.Mensagem;
            return resultado.EstaLicenciado;
        }
    }

    public class ServicoDeLicenciamentoDce : TaxOne.Dominio.Dce.Emitentes.IServicoDeLicenciamento
    {
        private readonly TaxOne.Dominio.Dce.Emitentes.ITodasAsConfiguracaoesDeEmitenteDce _todasAsConfiguracaoesDeEmitente;
        private readonly IDbConnectionString _conexao;
        public ServicoDeLicenciamentoDce(TaxOne.Dominio.Dce.Emitentes.ITodasAsConfiguracaoesDeEmitenteDce todasAsConfiguracaoesDeEmitente, IDbConnectionString conexao)
        {
            _todasAsConfiguracaoesDeEmitente = todasAsConfiguracaoesDeEmitente;
            _conexao = conexao;
        }

        public bool EmitenteEstaLicenciado(TaxOne.Dominio.Dce.Emitentes.ConfiguracaoEmitente emitente, out string mensagem)
        {
            // Same check-then-save flow as the Bpe service, using the Dce product code and the Dce
            // repository.
            var resultado = LicenciamentoExtentions.VerificarLicenciamentoDoEmitente(emitente, "TaxPlus.DCe", _conexao.BancoDoAddon);

            if (resultado.DeveAtualizarOEmitente)
            {
                _todasAsConfiguracaoesDeEmitente.Atualizar(new[] { emitente });
            }

            mensagem = resultado.Mensagem;
            return resultado.EstaLicenciado;
        }
    }

    public class ServicoDeLicenciamentoGnre : TaxOne.Dominio.Gnre.Emitentes.IServicoDeLicenciamento
    {
        private readonly TaxOne.Dominio.Gnre.Emitentes.ITodasAsConfiguracaoesDeEmitente _todasAsConfiguracaoesDeEmitente;
        private readonly IDbConnectionString _conexao;

        public ServicoDeLicenciamentoGnre(TaxOne.Dominio.Gnre.Emitentes.ITodasAsConfiguracaoesDeEmitente todasAsConfiguracaoesDeEmitente, IDbConnectionString conexao)
        {
            _todasAsConfiguracaoesDeEmitente = todasAsConfiguracaoesDeEmitente;
            _conexao = conexao;
        }

        public bool EmitenteEstaLicenciado(int codigoEmitente, out string mensagem)
        {
            // The issuer is loaded by code before the check. That loaded object is both checked
            // and, when flagged, saved.
            var emitente = _todasAsConfiguracaoesDeEmitente.ObterPor(codigoEmitente);
            var resultado = LicenciamentoExtentions.VerificarLicenciamentoDoEmitente(emitente, "TaxOne.Gnre", _conexao.BancoDoAddon);

            if (resultado.DeveAtualizarOEmitente)
            {
                _todasAsConfiguracaoesDeEmitente.Atualizar(new[] { emitente });
            }

            mensagem = resultado.Mensagem;
            return resultado.EstaLicenciado;
        }
    }

    public class ServicoDeLicenciamentoMdfe : TaxOne.Dominio.Mdfe.Emitentes.IServicoDeLicenciamento
    {
        private readonly TaxOne.Dominio.Mdfe.Emitentes.ITodasAsConfiguracaoesDeEmitente _todasAsConfiguracaoesDeEmitente;
        private readonly IDbConnectionString _conexao;
        public ServicoDeLicenciamentoMdfe(TaxOne.Dominio.Mdfe.Emitentes.ITodasAsConfiguracaoesDeEmitente todasAsConfiguracaoesDeEmitente, IDbConnectionString conexao)
        {
            _todasAsConfiguracaoesDeEmitente = todasAsConfiguracaoesDeEmitente;
            _conexao = conexao;
        }

        public bool EmitenteEstaLicenciado(int codigoEmitente, out string mensagem)
        {
            // Same load-then-check flow as the Gnre service, using its own product code and
            // repository.
            var emitente = _todasAsConfiguracaoesDeEmitente.ObterPor(codigoEmitente);
            var resultado = LicenciamentoExtentions.VerificarLicenciamentoDoEmitente(emitente, "TaxOne.MDFe", _conexao.BancoDoAddon);

            if (resultado.DeveAtualizarOEmitente)
            {
                _todasAsConfiguracaoesDeEmitente.Atualizar(new[] { emitente });
            }

            mensagem = resultado.Mensagem;
            return resultado.EstaLicenciado;
        }
    }

    public class ServicoDeLicenciamentoNfcom : TaxOne.Dominio.Nfcom.Emitentes.IServicoDeLicenciamento
    {
        private readonly TaxOne.Dominio.Nfcom.Emitentes.ITodasAsConfiguracaoesDeEmitente _todasAsConfiguracaoesDeEmitente;
        private readonly IDbConnectionString _conexao;
        public ServicoDeLicenciamentoNfcom(TaxOne.Dominio.Nfcom.Emitentes.ITodasAsConfiguracaoesDeEmitente todasAsConfiguracaoesDeEmitente, IDbConnectionString conexao)
        {
            _todasAsConfiguracaoesDeEmitente = todasAsConfiguracaoesDeEmitente;
            _conexao = conexao;
        }
        public bool EmitenteEstaLicenciado(TaxOne.Dominio.Nfcom.Emitentes.ConfiguracaoEmitente emitente, out string mensagem)
        {
            // Same flow as the Bpe service, using the Nfcom product code and repository.
            var resultado = LicenciamentoExtentions.VerificarLicenciamentoDoEmitente(emitente, "TaxPlus.NFCom", _conexao.BancoDoAddon);

            if (resultado.DeveAtualizarOEmitente)
            {
                _todasAsConfiguracaoesDeEmitente.Atualizar(new[] { emitente });
            }

            mensagem = resultado.Mensagem;
            return resultado.EstaLicenciado;
        }
    }
}
