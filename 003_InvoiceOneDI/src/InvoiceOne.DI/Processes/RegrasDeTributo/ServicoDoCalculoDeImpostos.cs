/*
 * Computes the IS and the CBS/IBS tax groups for one invoice line and writes them onto the line
 * model. CalcularImpostoDaLinha keeps the B1 line and the two classification results in fields and
 * marks a group as untaxed when its classification code is empty. For each non-empty code it loads
 * that calculator's rules and calls it. Both paths use the same base, taken from the line's values
 * net of PIS, COFINS and ICMS, and the CBS result is split into three NotaFiscalImposto objects
 * for CBS, state IBS and municipal IBS.
 */
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes.RegrasDeTributo
{
    public class ServicoDoCalculoDeImpostos
    {
        /// <summary>
        /// Each calculator keeps its own rule list and per-call state, so one service instance
        /// handles one line at a time.
        /// </summary>
        private readonly CalculadoraDoCbs _calculadoraDoCbs = new CalculadoraDoCbs();
        private readonly CalculadoraDoIbs _CalculadoraDoIbs = new CalculadoraDoIbs();
        /// <summary>
        /// CalcularImpostoDaLinha sets _line and the cClass fields and the private Carregar methods
        /// read them, so those methods depend on it having run first.
        /// </summary>
        private Line _line;
        private string _cClassTribIs;
        private string _cClassTribIsRegular;
        private bool _cClassTribIsRegularDaLinha;
        private string _cClassTribCbs;
        private string _cClassTribCbsRegular;
        private bool _cClassTribCbsRegularDaLinha;

        public void CalcularImpostoDaLinha(Line line, InvoiceOne.DI.Models.NotaFiscalLinha linha, DeterminadorCclassTrib.ResultadoCClassTrib cClassIs, DeterminadorCclassTrib.ResultadoCClassTrib cClassCbs)
        {
            _line = line;

            _cClassTribIs = cClassIs.CClassTrib;
            _cClassTribIsRegular = cClassIs.CClassTribReg;
            _cClassTribIsRegularDaLinha = cClassIs.CClassTribRegInformadoNaLinha;

            // An empty IS code leaves an untaxed IS object, and a CBS code may still be processed
            // below.
            if (string.IsNullOrEmpty(_cClassTribIs))
            {
                linha.IS = new InvoiceOne.DI.Models.NotaFiscalImposto { TemImposto = false };
            }

            _cClassTribCbs = cClassCbs.CClassTrib;
            _cClassTribCbsRegular = cClassCbs.CClassTribReg;
            _cClassTribCbsRegularDaLinha = cClassCbs.CClassTribRegInformadoNaLinha;

            if (string.IsNullOrEmpty(_cClassTribCbs))
            {
                linha.CBS = new InvoiceOne.DI.Models.NotaFiscalImposto { TemImposto = false };
            }

            // With neither code there is nothing to compute and no rules are loaded.
            if (string.IsNullOrEmpty(_cClassTribIs) && string.IsNullOrEmpty(_cClassTribCbs)) return;

            if (!string.IsNullOrEmpty(_cClassTribIs))
            {
                // Loads the IS calculator's rules before each IS calculation, on every line.
                _CalculadoraDoIbs.CarregarRegras();

                CarregarImpostoIs(linha);
            }

            if (!string.IsNullOrEmpty(_cClassTribCbs))
            {
                // Reloads the full rule list on every line, so a missing or empty list throws
                // InvalidOperationException out of this method.
                _calculadoraDoCbs.CarregarRegras();

                CarregarImpostoCbs(linha);
            }
        }

        private void CarregarImpostoCbs(InvoiceOne.DI.Models.NotaFiscalLinha linha)
        {
            var baseDeCalculo = ObterBaseDeCalculo(_line, linha);

            // The CST argument is derived from the CBS classification code itself through
            // MaxLength(3), and the code is passed unchanged as the classification.
            var impostoCalculado = _calculadoraDoCbs.CalcularImposto(_cClassTribCbs.MaxLength(3), _cClassTribCbs, baseDeCalculo, linha.Ncm, _line.ItemCode);

            // CBS is the only group given ValorBaseOutras, so a base moved there by regular
            // taxation is reported only for CBS. ValorFcpDif and ValorDiferimento both receive the
            // deferred amount, and ValorAliquotaFcpDif receives the deferral percentage.
            linha.CBS = new InvoiceOne.DI.Models.NotaFiscalImposto
            {
                TemImposto = impostoCalculado.TemImpostoCBS,
                CclassTrib = _cClassTribCbs,
                CclassTribRegular = _cClassTribCbsRegular,
                CclassTribRegularInformadoNaLinha = _cClassTribCbsRegularDaLinha,
                BaseCalculo = impostoCalculado.BaseCalculoCBS,
                ValorBaseOutras = impostoCalculado.BaseOutrasCBS,
                Aliquota = impostoCalculado.AliquotaPadraoCBS,
                ValorImposto = impostoCalculado.ValorCBS,
                ValorAliquotaFcpDif = impostoCalculado.PercentualDoDiferimento,
                ValorFcpDif = impostoCalculado.ValorDiferidoCBS,
                ValorDiferimento = impostoCalculado.ValorDiferidoCBS,
                U_Reducao2 = impostoCalculado.PercentualReducaoCBS,
                PercentualAliquotaEfetiva = impostoCalculado.AliquotaEfetivaCBS,
                TribRegular = impostoCalculado.TribRegularCBS,
                PercentualCredPresOper = impostoCalculado.PercentualDoCreditoPresumido,
                ValorCredPresOper = impostoCalculado.ValorCreditoPresumidoCBS
            };

            // The state and municipal IBS groups reuse the CBS classification codes and the single
            // deferral and credit percentages; their amounts come from the UF and Mun fields of
            // the same result.
            linha.IBSUF = new InvoiceOne.DI.Models.NotaFiscalImposto
            {
                TemImposto = impostoCalculado.TemImpostoCBSUF,
                CclassTrib = _cClassTribCbs,
                CclassTribRegular = _cClassTribCbsRegular,
                CclassTribRegularInformadoNaLinha = _cClassTribCbsRegularDaLinha,
                BaseCalculo = impostoCalculado.BaseDeCalculoIBSUF,
                Aliquota = impostoCalculado.AliquotaIBSUF,
                ValorImposto = impostoCalculado.ValorIBSUF,
                ValorAliquotaFcpDif = impostoCalculado.PercentualDoDiferimento,
                ValorFcpDif = impostoCalculado.ValorDiferidoIBSUF,
                ValorDiferimento = impostoCalculado.ValorDiferidoIBSUF,
                U_Reducao2 = impostoCalculado.PercentualReducaoIBSUF,
                PercentualAliquotaEfetiva = impostoCalculado.AliquotaEfetivaIBSUF,
                TribRegular = impostoCalculado.TribRegularIBSUF,
                PercentualCredPresOper = impostoCalculado.PercentualDoCreditoPresumido,
                ValorCredPresOper = impostoCalculado.ValorCreditoPresumidoIBSUF,
            };

            linha.IBSMUN = new InvoiceOne.DI.Models.NotaFiscalImposto
            {
                TemImposto = impostoCalculado.TemImpostoCBSMun,
                CclassTrib = _cClassTribCbs,
                CclassTribRegular = _cClassTribCbsRegular,
                CclassTribRegularInformadoNaLinha = _cClassTribCbsRegularDaLinha,
                BaseCalculo = impostoCalculado.BaseDeCalculoIBSMun,
                Aliquota = impostoCalculado.AliquotaIBSMun,
                ValorImposto = impostoCalculado.ValorIBSMun,
                ValorAliquotaFcpDif = impostoCalculado.PercentualDoDiferimento,
                ValorFcpDif = impostoCalculado.ValorDiferidoIBSMun,
                ValorDiferimento = impostoCalculado.ValorDiferidoIBSMun,
                U_Reducao2 = impostoCalculado.PercentualReducaoIBSMun,
                PercentualAliquotaEfetiva = impostoCalculado.AliquotaEfetivaIBSMun,
                TribRegular = impostoCalculado.TribRegularIBSMun,
                PercentualCredPresOper = impostoCalculado.PercentualDoCreditoPresumido,
                ValorCredPresOper = impostoCalculado.ValorCreditoPresumidoIBSMun
            };
        }

        private void CarregarImpostoIs(InvoiceOne.DI.Models.NotaFiscalLinha linha)
        {
            var baseDeCalculo = ObterBaseDeCalculo(_line, linha);

            var impostoCalculado = _CalculadoraDoIbs.CalcularImposto(_cClassTribIs.MaxLength(3), _cClassTribIs, baseDeCalculo, linha.Ncm, _line.ItemCode);

            // Only the IS-named fields and the deferral percentage are mapped, so IS gets no
            // TribRegular and no presumed credit values.
            linha.IS = new InvoiceOne.DI.Models.NotaFiscalImposto
            {
                TemImposto = impostoCalculado.TemImpostoIS,
                CclassTrib = _cClassTribIs,
                CclassTribRegular = _cClassTribIsRegular,
                CclassTribRegularInformadoNaLinha = _cClassTribIsRegularDaLinha,
                BaseCalculo = impostoCalculado.BaseCalculoIBS,
                Aliquota = impostoCalculado.AliquotaPadraoIBS,
                ValorImposto = impostoCalculado.ValorIBS,
                ValorAliquotaFcpDif = impostoCalculado.PercentualDoDiferimento,
                ValorFcpDif = impostoCalculado.ValorDiferidoIBS,
                U_Reducao2 = impostoCalculado.PercentualReducaoIBS,
                PercentualAliquotaEfetiva = impostoCalculado.AliquotaEfetivaIBS,
            };
        }

        /// <summary>
        /// Takes the gross line value and subtracts PIS, COFINS and ICMS. For example, 10 × 100 +
        /// 50 freight = 1050; minus PIS 16.50, COFINS 76 and ICMS 180 gives 777.50.
        /// </summary>
        private decimal ObterBaseDeCalculo(Line line, InvoiceOne.DI.Models.NotaFiscalLinha linha)
        {
            var somaTotalParaCalculo = linha.QuantidadeTrib * linha.ValorUnitarioTrib + linha.ValorFrete + linha.ValorSeguro - linha.ValorDesconto + linha.ValorOutros;

            // A missing PIS or COFINS object counts as 0.
            var valorPis = linha.Pis?.ValorImposto ?? (decimal?)0;

            var liquidoPis = somaTotalParaCalculo - valorPis;

            var valorCofins = linha.Cofins?.ValorImposto ?? (decimal?)0;

            var liquidoCofins = liquidoPis - valorCofins;

            // Icms is read without a null check, unlike Pis and Cofins, so every line must carry
            // an ICMS object.
            var vlrIcms = linha.Icms.ValorImposto;

            var baseIcmsPadrao = liquidoCofins - vlrIcms;

            // Because the arithmetic is lifted over nullable values, a null in any nullable part
            // makes the whole base null, and 0 is returned.
            return baseIcmsPadrao.GetValueOrDefault();
        }
    }
}
