/*
 * Computes CBS and the state and municipal IBS shares for one item from a CST and a tax
 * classification code, using a rule table loaded through ServicoTributacaoCclass. CalcularImposto
 * resolves the CST rule and the classification inside it through the base repository.
 * ExecutarCalculo then fetches the rate configuration, computes the three taxes with the
 * classification's reduction percentages, and applies CST-specific deferral, presumed credit or
 * regular-taxation steps. CarregarRegras must run before any lookup, and ImpostoCalculado carries
 * the results and can rebuild gross, deferred and credit totals.
 */
using System;
using System.Linq;
using InvoiceOne.DI.Processes.DeterminacaoCclass;

namespace InvoiceOne.DI.Processes.RegrasDeTributo
{
    /// <summary>
    /// Inherits the CST and classification lookups, so a caller must run CarregarRegras on this
    /// same instance before CalcularImposto.
    /// </summary>
    public class CalculadoraDoCbs : RegrasDaTributacaoRepositorio
    {
        /// <summary>
        /// These four fields hold the current call's arguments so that ExecutarCalculo and
        /// AplicarReducaoComTributacaoRegular can read them; each CalcularImposto call overwrites
        /// them, so an instance serves one calculation at a time.
        /// </summary>
        private string _cst;
        private string _cClassTrib;
        private string _codigoNcm;
        private string _codigoItem;
        /// <summary>
        /// A separate service instance from the base class's own, used here only to fetch the rate
        /// configuration.
        /// </summary>
        private readonly ServicoTributacaoCclass _servicoTributacaoCclass = new ServicoTributacaoCclass();

        /// <summary>
        /// When the CST is null or blank, the CST is not found, or the classification under it is
        /// not found, the result has TemImpostoCBS and TemImpostoIS false and only CST and
        /// CClassCBS filled.
        /// </summary>
        public ImpostoCalculado CalcularImposto(string cst, string cClassTrib, decimal baseDeCalculo, string codigoNcm, string codigoItem)
        {
            _cst = cst;
            _cClassTrib = cClassTrib;
            _codigoNcm = codigoNcm;
            _codigoItem = codigoItem;

            var resultado = new ImpostoCalculado
            {
                CST = _cst,
                CClassCBS = _cClassTrib
            };

            var regraCst = ObterRegraCst(_cst);
            if (regraCst == null)
            {
                resultado.TemImpostoCBS = false;
                resultado.TemImpostoIS = false;
                return resultado;
            }

            var classificacao = ObterClassificacaoTributaria(_cst, _cClassTrib);
            if (classificacao == null)
            {
                resultado.TemImpostoCBS = false;
                resultado.TemImpostoIS = false;
                return resultado;
            }

            return ExecutarCalculo(baseDeCalculo, classificacao, regraCst);
        }

        /// <summary>
        /// Builds a fresh result instead of reusing the one from CalcularImposto, so CST and
        /// CClassCBS here come from the rule table in trimmed, zero-padded form.
        /// </summary>
        private ImpostoCalculado ExecutarCalculo(decimal baseDeCalculo, TributacaoCclassLinha classificacao, TributacaoCclass regraCst)
        {
            var resultado = new ImpostoCalculado
            {
                CST = regraCst.CST,
                CClassCBS = classificacao.cClassTrib,
                BaseCalculoCBS = baseDeCalculo
            };

            // The rate type comes from the classification, while the NCM and item code come from
            // the fields set by CalcularImposto.
            var configuracaoDeAliquota = _servicoTributacaoCclass.ObterConfiguracaoDeAliquota(classificacao.TipoAliquota, _codigoNcm, _codigoItem);

            // The three base calculations must run before the switch, because the deferral and
            // credit steps work on the rounded ValorCBS, ValorIBSUF and ValorIBSMun they produce.
            CalcularCBS(baseDeCalculo, classificacao, configuracaoDeAliquota, resultado);
            CalcularIBSUF(baseDeCalculo, classificacao, configuracaoDeAliquota, resultado);
            CalcularIBSMun(baseDeCalculo, classificacao, configuracaoDeAliquota, resultado);

            // The switch tests the CST exactly as it was passed in, not the trimmed, padded form
            // used for the lookup; any other CST keeps the plain reduced amounts.
            switch (_cst)
            {
                case "515": // Alíquota Reduzida com Diferimento Parcial
                    // Deferral runs before the presumed credit, so the credit is taken from what
                    // deferral left: 3.60 with 50% deferral leaves 1.80, and a 10% credit then
                    // takes 0.18, leaving 1.62.
                    AplicarDiferimento(configuracaoDeAliquota, resultado);
                    AplicarReducao(configuracaoDeAliquota, resultado);
                    break;

                case "200": // Redução
                    AplicarReducaoComTributacaoRegular(configuracaoDeAliquota, resultado);
                    break;

                case "510": // Diferimento
                    AplicarDiferimento(configuracaoDeAliquota, resultado);
                    break;

                case "550": // Tributação regular com ajustes
                    AplicarTributacaoRegular(configuracaoDeAliquota, resultado);
                    break;
            }

            return resultado;
        }

        /// <summary>
        /// Applies the presumed credit for every call. Only for classification codes 200022 and
        /// 200024 does it also move the base to BaseOutrasCBS and zero the three tax values, and
        /// the credit fields set just before are kept.
        /// </summary>
        private void AplicarReducaoComTributacaoRegular(ConfiguracaoDeAliquota configuracaoDeAliquota, ImpostoCalculado resultado)
        {
            AplicarReducao(configuracaoDeAliquota, resultado);

            // Determina se aplica ajustes padronizados com base na cClassTrib
            switch (_cClassTrib)
            {
                case "200022":
                case "200024":
                    AplicarTributacaoRegular(configuracaoDeAliquota, resultado);
                    break;
            }
        }

        /// <summary>
        /// The effective rate is the standard rate cut by pRedCBS percent: a rate of 0.9 with
        /// pRedCBS 60 gives 0.36, so a base of 1000 yields ValorCBS 3.60, while TribRegularCBS, the
        /// unreduced amount, is 9.00. TemImpostoCBS depends only on the standard rate being above
        /// zero.
        /// </summary>
        private void CalcularCBS(decimal baseDeCalculo, TributacaoCclassLinha classificacao, ConfiguracaoDeAliquota configuracaoDeAliquota, ImpostoCalculado resultado)
        {
            resultado.AliquotaPadraoCBS = configuracaoDeAliquota.AliquotaPadraoCbs;
            resultado.TemImpostoCBS = resultado.AliquotaPadraoCBS > 0;
            resultado.BaseCalculoCBS = baseDeCalculo;

            var pRedIBS = classificacao.pRedCBS;
            resultado.PercentualReducaoCBS = pRedIBS;

            var aliquotaEfetiva = resultado.AliquotaPadraoCBS * (1m - pRedIBS / 100m);
            resultado.AliquotaEfetivaCBS = aliquotaEfetiva;

            var cbsBruto = (baseDeCalculo * (aliquotaEfetiva / 100m));
            // Math.Round without a mode rounds midpoints to even, so 0.125 becomes 0.12.
            resultado.ValorCBS = Math.Round(cbsBruto, 2);

            var tribRegularCBS = (baseDeCalculo * (resultado.AliquotaPadraoCBS / 100m));
            resultado.TribRegularCBS = Math.Round(tribRegularCBS, 2);
        }

        /// <summary>
        /// Follows the same steps as CalcularCBS for the state share, but the reduction comes from
        /// pRedIBS and the flag it sets is TemImpostoCBSUF.
        /// </summary>
        private void CalcularIBSUF(decimal baseDeCalculo, TributacaoCclassLinha classificacao, ConfiguracaoDeAliquota configuracaoDeAliquota, ImpostoCalculado resultado)
        {
            resultado.AliquotaIBSUF = configuracaoDeAliquota.AliquotaIBSUF;
            resultado.TemImpostoCBSUF = resultado.AliquotaIBSUF > 0;
            resultado.BaseDeCalculoIBSUF = baseDeCalculo;

            var pRedIBS = classificacao.pRedIBS;
            resultado.PercentualReducaoIBSUF = pRedIBS;

            var aliquotaEfetiva = resultado.AliquotaIBSUF * (1m - pRedIBS / 100m);
            resultado.AliquotaEfetivaIBSUF = aliquotaEfetiva;

            var ibsBruto = (baseDeCalculo * (aliquotaEfetiva / 100m));
            resultado.ValorIBSUF = Math.Round(ibsBruto, 2);

            var tribRegularIBSUF = (baseDeCalculo * (resultado.AliquotaIBSUF / 100m));
            resultado.TribRegularIBSUF = Math.Round(tribRegularIBSUF, 2);
        }

        /// <summary>
        /// The municipal share uses the same pRedIBS as the state share, so both IBS parts are
        /// reduced by the same percentage.
        /// </summary>
        private void CalcularIBSMun(decimal baseDeCalculo, TributacaoCclassLinha classificacao, ConfiguracaoDeAliquota configuracaoDeAliquota, ImpostoCalculado resultado)
        {
            resultado.AliquotaIBSMun = configuracaoDeAliquota.AliquotaIBSMun;
            resultado.TemImpostoCBSMun = configuracaoDeAliquota.AliquotaIBSMun > 0;
            resultado.BaseDeCalculoIBSMun = baseDeCalculo;

            var pRedIBS = classificacao.pRedIBS;
            resultado.PercentualReducaoIBSMun = pRedIBS;

            var aliquotaEfetiva = resultado.AliquotaIBSMun * (1m - pRedIBS / 100m);
            resultado.AliquotaEfetivaIBSMun = aliquotaEfetiva;

            var ibsBruto = (baseDeCalculo * (aliquotaEfetiva / 100m));
            resultado.ValorIBSMun = Math.Round(ibsBruto, 2);

            var tribRegularIBSMun = (baseDeCalculo * (resultado.AliquotaIBSMun / 100m));
            resultado.TribRegularIBSMun = Math.Round(tribRegularIBSMun, 2);
        }

        /// <summary>
        /// Moves a percentage of each already-reduced tax into its deferred field and subtracts it.
        /// A percentage of zero or less sets all three deferred values to 0 and leaves the taxes
        /// unchanged.
        /// </summary>
        private void AplicarDiferimento(ConfiguracaoDeAliquota configuracaoDeAliquota, ImpostoCalculado resultado)
        {
            var percentualDiferimento = configuracaoDeAliquota.PercentualDiferimento;
            resultado.PercentualDoDiferimento = percentualDiferimento;

            if (percentualDiferimento <= 0)
            {
                resultado.ValorDiferidoCBS = 0;
                resultado.ValorDiferidoIBSUF = 0;
                resultado.ValorDiferidoIBSMun = 0;
                return;
            }

            var diferidoCBS = resultado.ValorCBS * (percentualDiferimento / 100m);
            // Each deferred part is rounded before it is subtracted, so deferred plus remaining
            // equals the prior value exactly.
            resultado.ValorDiferidoCBS = Math.Round(diferidoCBS, 2);

            var diferidoIBS = resultado.ValorIBSUF * (percentualDiferimento / 100m);
            resultado.ValorDiferidoIBSUF = Math.Round(diferidoIBS, 2);

            var diferidoIBSMun = resultado.ValorIBSMun * (percentualDiferimento / 100m);
            resultado.ValorDiferidoIBSMun = Math.Round(diferidoIBSMun, 2);

            resultado.ValorCBS -= resultado.ValorDiferidoCBS;
            resultado.ValorCBS = Math.Round(resultado.ValorCBS, 2);

            resultado.ValorIBSUF -= resultado.ValorDiferidoIBSUF;
            resultado.ValorIBSUF = Math.Round(resultado.ValorIBSUF, 2);

            resultado.ValorIBSMun -= resultado.ValorDiferidoIBSMun;
            resultado.ValorIBSMun = Math.Round(resultado.ValorIBSMun, 2);
        }

        /// <summary>
        /// The percentage used is PercentualCredPresumido: that share of each current tax value
        /// becomes a presumed credit and is subtracted, with the same rounding as deferral.
        /// </summary>
        private void AplicarReducao(ConfiguracaoDeAliquota configuracaoDeAliquota, ImpostoCalculado resultado)
        {
            var percentualReducao = configuracaoDeAliquota.PercentualCredPresumido;
            resultado.PercentualDoCreditoPresumido = percentualReducao;

            if (percentualReducao <= 0)
            {
                resultado.ValorCreditoPresumidoCBS = 0;
                resultado.ValorCreditoPresumidoIBSUF = 0;
                resultado.ValorCreditoPresumidoIBSMun = 0;
                return;
            }

            var creditoPresumidoCBS = resultado.ValorCBS * (percentualReducao / 100m);
            resultado.ValorCreditoPresumidoCBS = Math.Round(creditoPresumidoCBS, 2);

            var creditoPresumidoIBSUF = resultado.ValorIBSUF * (percentualReducao / 100m);
            resultado.ValorCreditoPresumidoIBSUF = Math.Round(creditoPresumidoIBSUF, 2);

            var creditoPresumidoIBSMun = resultado.ValorIBSMun * (percentualReducao / 100m);
            resultado.ValorCreditoPresumidoIBSMun = Math.Round(creditoPresumidoIBSMun, 2);

            resultado.ValorCBS -= resultado.ValorCreditoPresumidoCBS;
            resultado.ValorCBS = Math.Round(resultado.ValorCBS, 2);

            resultado.ValorIBSUF -= resultado.ValorCreditoPresumidoIBSUF;
            resultado.ValorIBSUF = Math.Round(resultado.ValorIBSUF, 2);

            resultado.ValorIBSMun -= resultado.ValorCreditoPresumidoIBSMun;
            resultado.ValorIBSMun = Math.Round(resultado.ValorIBSMun, 2);

            // Clamps each tax at zero; without this, a percentage above 100 or a negative tax
            // value would leave a negative amount.
            resultado.ValorCBS = Math.Max(resultado.ValorCBS, 0);
            resultado.ValorIBSUF = Math.Max(resultado.ValorIBSUF, 0);
            resultado.ValorIBSMun = Math.Max(resultado.ValorIBSMun, 0);
        }

        /// <summary>
        /// Reports the whole base as BaseOutrasCBS and zeroes the CBS base and all three tax
        /// values; the deferred, credit and TribRegular fields stay as they were.
        /// </summary>
        private void AplicarTributacaoRegular(ConfiguracaoDeAliquota configuracaoDeAliquota, ImpostoCalculado resultado)
        {
            resultado.BaseOutrasCBS = resultado.BaseCalculoCBS;
            resultado.BaseCalculoCBS = 0;

            resultado.ValorIBSUF = 0;
            resultado.ValorIBSMun = 0;
            resultado.ValorCBS = 0;
        }
    }

    public abstract class RegrasDaTributacaoRepositorio
    {
        private readonly ServicoTributacaoCclass _servicoTributacaoCclass = new ServicoTributacaoCclass();

        /// <summary>
        /// Stays null until CarregarRegras succeeds; a lookup before that fails, because LINQ's
        /// FirstOrDefault rejects a null source.
        /// </summary>
        private System.Collections.Generic.List<TributacaoCclass> _regras;

        public void CarregarRegras()
        {
            try
            {
                _regras = _servicoTributacaoCclass.ObterToDasAsClassificacoes();

                if (_regras == null || _regras.Count == 0)
                {
                    throw new InvalidOperationException("Nenhuma regra tributária foi encontrada.");
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Erro ao carregar regras tributárias: " + ex.Message, ex);
            }
        }

        public TributacaoCclass ObterRegraCst(string cst)
        {
            if (string.IsNullOrWhiteSpace(cst)) return null;

            // Normalises the code so that "1" matches "001"; codes longer than three characters
            // are left as they are and only match an identical rule CST.
            cst = cst.Trim().PadLeft(3, '0');
            var regraValida = _regras.FirstOrDefault(r => r.CST == cst);

            return regraValida;
        }

        /// <summary>
        /// Resolves the CST rule again and then searches its classifications. It returns null when
        /// either code is blank, the CST is unknown, the rule has no classification list or no code
        /// matches.
        /// </summary>
        public TributacaoCclassLinha ObterClassificacaoTributaria(string cst, string cClass)
        {
            if (string.IsNullOrWhiteSpace(cst) || string.IsNullOrWhiteSpace(cClass)) return null;

            var regraCst = ObterRegraCst(cst);
            if (regraCst == null) return null;

            // Pads to six digits, so "22" is looked up as "000022".
            cClass = cClass.Trim().PadLeft(6, '0');
            var classificacao = regraCst.ClassificacoesTributarias?.FirstOrDefault(c => c.cClassTrib == cClass);

            return classificacao;
        }
    }

    /// <summary>
    /// Result holder for the calculator; this calculator does not write the IBS-named fields
    /// without UF or Mun, nor ValorTotalImpostos or CargaTributariaEfetiva.
    /// </summary>
    public class ImpostoCalculado
    {
        public bool TemImpostoIS { get; set; }

        public bool TemImpostoCBS { get; set; }
        public bool TemImpostoCBSUF { get; set; }
        public bool TemImpostoCBSMun { get; set; }
        public string CST { get; set; }

        public string CClassCBS { get; set; }

        public decimal BaseCalculoIBS { get; set; } = 0m;
        public decimal BaseCalculoCBS { get; set; } = 0m;
        public decimal BaseOutrasCBS { get; set; } = 0m;

        public decimal AliquotaPadraoIBS { get; set; } = 0m;
        public decimal AliquotaPadraoCBS { get; set; } = 0m;

        public decimal PercentualReducaoIBS { get; set; } = 0m;
        public decimal PercentualReducaoCBS { get; set; } = 0m;

        public decimal AliquotaEfetivaIBS { get; set; } = 0m;
        public decimal AliquotaEfetivaCBS { get; set; } = 0m;

        public decimal ValorIBS { get; set; } = 0m;
        public decimal ValorCBS { get; set; } = 0m;

        public decimal ValorDiferidoIBS { get; set; } = 0m;
        public decimal ValorDiferidoCBS { get; set; } = 0m;

        public decimal TribRegularCBS { get; set; } = 0m;
        public decimal TribRegularIBSUF { get; set; } = 0m;
        public decimal TribRegularIBSMun { get; set; } = 0m;

        public decimal ValorCreditoPresumidoCBS { get; set; } = 0m;

        //IBS UF
        public decimal BaseDeCalculoIBSUF { get; set; } = 0m;

        public decimal AliquotaIBSUF { get; set; } = 0m;

        public decimal PercentualReducaoIBSUF { get; set; } = 0m;

        public decimal AliquotaEfetivaIBSUF { get; set; } = 0m;

        public decimal ValorIBSUF { get; set; } = 0m;

        public decimal ValorDiferidoIBSUF { get; set; } = 0m;

        public decimal ValorCreditoPresumidoIBSUF { get; set; } = 0m;

        //IBS MUN
        public decimal BaseDeCalculoIBSMun { get; set; } = 0m;

        public decimal AliquotaIBSMun { get; set; } = 0m;

        public decimal PercentualReducaoIBSMun { get; set; } = 0m;

        public decimal AliquotaEfetivaIBSMun { get; set; } = 0m;

        public decimal ValorIBSMun { get; set; } = 0m;

        public decimal ValorDiferidoIBSMun { get; set; } = 0m;

        public decimal ValorCreditoPresumidoIBSMun { get; set; } = 0m;

        public decimal ValorTotalImpostos { get; set; } = 0m;

        public decimal CargaTributariaEfetiva { get; set; } = 0m;

        public decimal PercentualDoDiferimento { get; set; }

        public decimal PercentualDoCreditoPresumido { get; set; }

        /// <summary>
        /// Adds the deferred and presumed-credit amounts back onto each net tax to recover the
        /// amount before those steps: ValorCBS 1.62 plus 1.80 deferred plus 0.18 credit gives 3.60.
        /// </summary>
        public decimal ObterValorTotalBruto()
        {
            decimal totalCbs = ValorCBS + ValorDiferidoCBS + ValorCreditoPresumidoCBS;
            decimal totalIbsUf = ValorIBSUF + ValorDiferidoIBSUF + ValorCreditoPresumidoIBSUF;
            decimal totalIbsMun = ValorIBSMun + ValorDiferidoIBSMun + ValorCreditoPresumidoIBSMun;

            return Math.Round(totalCbs + totalIbsUf + totalIbsMun, 2);
        }

        public decimal ObterValorTotalDiferido()
        {
            decimal totalDiferido = ValorDiferidoCBS + ValorDiferidoIBSUF + ValorDiferidoIBSMun;

            return Math.Round(totalDiferido, 2);
        }

        public decimal ObterValorTotalCreditoPresumido()
        {
            decimal totalCredito = ValorCreditoPresumidoCBS + ValorCreditoPresumidoIBSUF + ValorCreditoPresumidoIBSMun;

            return Math.Round(totalCredito, 2);
        }
    }
}
