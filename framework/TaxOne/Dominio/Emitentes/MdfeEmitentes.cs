/*
 * Mdfe issuer license state: the configuration record, a repository that loads one entry by
 * CodigoEmitente and writes many, and a license check.
 */
using System;
using System.Collections.Generic;

namespace TaxOne.Dominio.Mdfe.Emitentes
{
    // Parâmetros do emitente do módulo Mdfe, com o resultado da sua última verificação de licença.
    public class ConfiguracaoEmitente
    {
        public int CodigoEmitente { get; set; }
        public bool LicenciamentoAtivo { get; set; }
        public DateTime UltimaConsultaLicenciamento { get; set; }
        public string DtLc { get; set; }
        public string MensagemLicenciamento { get; set; }
    }

    public interface ITodasAsConfiguracaoesDeEmitente
    {
        ConfiguracaoEmitente ObterPor(int codigoEmitente);
        void Atualizar(IEnumerable<ConfiguracaoEmitente> emitentes);
    }

    public interface IServicoDeLicenciamento
    {
        /// <summary>
        /// The check takes only the code, and its text result comes out through mensagem alongside
        /// the boolean.
        /// </summary>
        bool EmitenteEstaLicenciado(int codigoEmitente, out string mensagem);
    }
}
