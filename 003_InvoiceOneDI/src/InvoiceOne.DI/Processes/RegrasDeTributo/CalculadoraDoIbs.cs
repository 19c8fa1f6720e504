/*
 * Computes the IBS result for one item by looking up a CST rule and a tax classification, fetching
 * a rate configuration, deriving the IBS value after the classification's reduction, and then
 * subtracting deferral and/or presumed credit according to the CST. CalcularImposto is the entry
 * point. It copies its arguments into instance fields that ExecutarCalculo reads later, so the
 * calculation depends on a call to it first. Amounts are rounded with Math.Round to two places,
 * which rounds midpoints to even (0.125 becomes 0.12).
 */
using InvoiceOne.DI.Processes.DeterminacaoCclass;
using System;

namespace InvoiceOne.DI.Processes.RegrasDeTributo
{
    public class CalculadoraDoIbs : RegrasDaTributacaoRepositorio
    {
        private readonly ServicoTributacaoCclass _servicoTributacaoCclass = new ServicoTributacaoCclass();
        /// <summary>
        /// Per-call state: _cst selects the adjustment branch, and the NCM and item code feed the
        /// rate configuration lookup.
        /// </summary>
        private string _cst;
        private string _cClassTrib;
        private string _codigoNcm;
        private string _codigoItem;

        /// <summary>
        /// If either lookup returns null, the result has only CST and CClassCBS set and both flags
        /// false. Otherwise a new result is built by ExecutarCalculo.
        /// </summary>
        public ImpostoCalculado CalcularImposto(string cst, string cClassTrib, decimal baseDeCalculo, string codigoNcm, string codigoItem)
        {
            _cst = cst;
            _cClassTrib = cClassTrib;
            _codigoNcm = codigoNcm;
            _codigoItem = codigoItem;

            var resultado = new ImpostoCalculado { CST = _cst, CClassCBS = _cClassTrib };

            // Both lookups are inherited from the base repository. The classification is found by
            // the pair of CST and classification code.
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

        private ImpostoCalculado ExecutarCalculo(decimal baseDeCalculo, TributacaoCclassLinha classificacao, TributacaoCclass regraCst)
        {
            var resultado = new ImpostoCalculado
            {
                CST = regraCst.CST,
                CClassCBS = classificacao.cClassTrib,
                BaseCalculoCBS = baseDeCalculo
            };

            var configuracaoDeAliquota = _servicoTributacaoCclass.ObterConfiguracaoDeAliquota(classificacao.TipoAliquota, _codigoNcm, _codigoItem);

            // This must run before the switch, because deferral and credit are percentages of the
            // ValorIBS set here.
            CalcularIS(baseDeCalculo, classificacao, configuracaoDeAliquota, resultado);

            // Any other CST keeps CalcularIS's values. For 515 the order matters: ValorIBS 60.00
            // with 30% deferral keeps 42.00, and a 10% credit is then taken from 42.00 (4.20),
            // leaving 37.80.
            switch (_cst)
            {
                case "515"://Tributação diferida
                    AplicarDiferimento(configuracaoDeAliquota, resultado);
                    AplicarCreditoPresumido(configuracaoDeAliquota, resultado);
                    break;
                case "200"://Tributação com crédito presumido
                    AplicarCreditoPresumido(configuracaoDeAliquota, resultado);
                    break;
                case "510":
                    AplicarDiferimento(configuracaoDeAliquota, resultado);
                    break;
            }

            return resultado;
        }

        /// <summary>
        /// This fills the IBS fields. The standard rate is reduced by pRedIBS percent and then
        /// applied to the base. For example, rate 10 with reduction 40 gives 6, and base 1000 gives
        /// ValorIBS 60.00. TemImpostoIS is true only when the rate is above zero.
        /// </summary>
        private void CalcularIS(decimal baseDeCalculo, TributacaoCclassLinha classificacao, ConfiguracaoDeAliquota configuracaoDeAliquota, ImpostoCalculado resultado)
        {
            var aliquotaPadraoIS = configuracaoDeAliquota.AliquotaPadraoIS;
            resultado.AliquotaPadraoIBS = aliquotaPadraoIS;
            resultado.TemImpostoIS = aliquotaPadraoIS > 0;
            resultado.BaseCalculoIBS = baseDeCalculo;

            var percentualReducao = classificacao.pRedIBS;
            resultado.PercentualReducaoIBS = percentualReducao;

            var aliquotaEfetivaIbsAposReducao = aliquotaPadraoIS * (1 - (percentualReducao / 100));
            resultado.AliquotaEfetivaIBS = aliquotaEfetivaIbsAposReducao;

            var valorIbs = baseDeCalculo * (aliquotaEfetivaIbsAposReducao / 100);
            resultado.ValorIBS = Math.Round(valorIbs, 2);
        }

        private void AplicarDiferimento(ConfiguracaoDeAliquota configuracaoDeAliquota, ImpostoCalculado resultado)
        {
            var percentualDiferimento = configuracaoDeAliquota.PercentualDiferimento;
            resultado.PercentualDoDiferimento = percentualDiferimento;

            // A zero or negative percentage zeroes the CBS, IBSUF and IBSMun deferred amounts and
            // leaves the tax values as they were.
            if (percentualDiferimento <= 0)
            {
                resultado.ValorDiferidoCBS = 0;
                resultado.ValorDiferidoIBSUF = 0;
                resultado.ValorDiferidoIBSMun = 0;
                return;
            }

            // Each share is rounded, then subtracted, and the remainder is rounded again. For
            // example, ValorIBS 60.00 at 25% defers 15.00 and keeps 45.00.
            var valorDiferidoCbs = resultado.ValorCBS * (percentualDiferimento / 100);
            resultado.ValorDiferidoCBS = Math.Round(valorDiferidoCbs, 2);

            var valorDiferidoIBSUF = resultado.ValorIBSUF * (percentualDiferimento / 100);
            resultado.ValorDiferidoIBSUF = Math.Round(valorDiferidoIBSUF, 2);

            var valorDiferidoIBSMun = resultado.ValorIBSMun * (percentualDiferimento / 100);
            resultado.ValorDiferidoIBSMun = Math.Round(valorDiferidoIBSMun, 2);

            var valorDiferidoIbs = resultado.ValorIBS * (percentualDiferimento / 100);
            resultado.ValorDiferidoIBS = Math.Round(valorDiferidoIbs, 2);

            resultado.ValorCBS = Math.Round(resultado.ValorCBS - resultado.ValorDiferidoCBS, 2);
            resultado.ValorIBSUF = Math.Round(resultado.ValorIBSUF - resultado.ValorDiferidoIBSUF, 2);
            resultado.ValorIBSMun = Math.Round(resultado.ValorIBSMun - resultado.ValorDiferidoIBSMun, 2);
            resultado.ValorIBS = Math.Round(resultado.ValorIBS - resultado.ValorDiferidoIBS, 2);
        }

        private void AplicarCreditoPresumido(ConfiguracaoDeAliquota configuracaoDeAliquota, ImpostoCalculado resultado)
        {
            var percentualCredPresumido = configuracaoDeAliquota.PercentualCredPresumido;
            resultado.PercentualDoCreditoPresumido = percentualCredPresumido;

            if (percentualCredPresumido <= 0)
            {
                resultado.ValorCreditoPresumidoCBS = 0;
                resultado.ValorCreditoPresumidoIBSUF = 0;
                resultado.ValorCreditoPresumidoIBSMun = 0;
                return;
            }

            var valorCredPresumidoCbs = resultado.ValorCBS * (percentualCredPresumido / 100);
            resultado.ValorCreditoPresumidoCBS = Math.Round(valorCredPresumidoCbs, 2);

            var valorCredPresumidoIBSUF = resultado.ValorIBSUF * (percentualCredPresumido / 100);
            resultado.ValorCreditoPresumidoIBSUF = Math.Round(valorCredPresumidoIBSUF, 2);

            var valorCredPresumidoIBSMun = resultado.ValorIBSMun * (percentualCredPresumido / 100);
            resultado.ValorCreditoPresumidoIBSMun = Math.Round(valorCredPresumidoIBSMun, 2);

            // The IBS credit is not stored on the result; it is only rounded and subtracted below.
            var valorCredPresumidoIbs = resultado.ValorIBS * (percentualCredPresumido / 100);

            resultado.ValorCBS = Math.Round(resultado.ValorCBS - resultado.ValorCreditoPresumidoCBS, 2);
            resultado.ValorIBSUF = Math.Round(resultado.ValorIBSUF - resultado.ValorCreditoPresumidoIBSUF, 2);
            resultado.ValorIBSMun = Math.Round(resultado.ValorIBSMun - resultado.ValorCreditoPresumidoIBSMun, 2);
            resultado.ValorIBS = Math.Round(resultado.ValorIBS - Math.Round(valorCredPresumidoIbs, 2), 2);

            // Clamps each value at zero. A 120% credit on 50.00 would give -10.00, which is stored
            // as 0.
            resultado.ValorCBS = Math.Max(resultado.ValorCBS, 0);
            resultado.ValorIBSUF = Math.Max(resultado.ValorIBSUF, 0);
            resultado.ValorIBSMun = Math.Max(resultado.ValorIBSMun, 0);
            resultado.ValorIBS = Math.Max(resultado.ValorIBS, 0);
        }
    }
}
