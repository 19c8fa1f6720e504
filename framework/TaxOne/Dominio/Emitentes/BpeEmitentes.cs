using System;
using System.Collections.Generic;

namespace TaxOne.Dominio.Bpe.Emitentes
{
    // Issuer (emitente) settings of the Bpe module, with the result of its last licence check.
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
        void Atualizar(IEnumerable<ConfiguracaoEmitente> emitentes);
    }

    public interface IServicoDeLicenciamento
    {
        bool EmitenteEstaLicenciado(ConfiguracaoEmitente emitente, out string mensagem);
    }
}
