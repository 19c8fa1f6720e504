using System;
using System.Collections.Generic;

namespace TaxOne.Dominio.Dce.Emitentes
{
    // Parâmetros do emitente do módulo Dce, com o resultado da sua última verificação de licença.
    public class ConfiguracaoEmitente
    {
        public int CodigoEmitente { get; set; }
        public bool LicenciamentoAtivo { get; set; }
        public DateTime UltimaConsultaLicenciamento { get; set; }
        public string DtLc { get; set; }
        public string MensagemLicenciamento { get; set; }
    }

    public interface ITodasAsConfiguracaoesDeEmitenteDce
    {
        void Atualizar(IEnumerable<ConfiguracaoEmitente> emitentes);
    }

    public interface IServicoDeLicenciamento
    {
        bool EmitenteEstaLicenciado(ConfiguracaoEmitente emitente, out string mensagem);
    }
}
