/*
 * Refreshes the regularity data of the business partners of open, uncancelled sales orders in a
 * SAP company. ObterParceirosPorPedidos reads their distinct CardCodes from ORDR with raw SQL and
 * has ITodosOsParceirosDoSapComCamposDeUsuario load those partners.
 * ConsulteOsProvedoresCasoNecessario takes such a list and keeps the partners of the requested
 * modification types. For each one it queries ProvedorDeRegularidade by CNPJ and writes situation,
 * description and query date through the DI API company from ISboCompanyFromTelas, which it
 * connects first if needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nampula.DI;
using Nampula.DI.SqlDialects;
using SAPbobsCOM;
using TaxOne.Dominio.Regularidade;
using TaxOne.Dominio.Regularidade.Enums;
using TaxOne.Dominio.Sbo.Empresas;
using TaxOne.Dominio.Sbo.Parceiros;
using TaxOne.Dominio.Services.Parceiros;
using TaxOne.Infra.BancoDeDados;
using TaxOne.Tipos.Log;

namespace TaxOne.Infra.Regularidade.Execucoes
{
    // A verificação de regularidade dos parceiros dos pedidos de venda do SAP: a resposta do provedor vai para os campos de usuário do parceiro
    // pela DI API da empresa SAP que o serviço abriu (ISboCompanyFromTelas).
    public class ServicoDeRegularidadeDoParceiroDoSap
    {
        private static readonly ILog Log = LogFactory.GetLog<ServicoDeRegularidadeDoParceiroDoSap>();
        private readonly ITodosOsParceirosDoSapComCamposDeUsuario _parceiros;
        private readonly ISboCompanyFromTelas _sbo;
        private readonly ProvedorDeRegularidade _provedor;

        public ServicoDeRegularidadeDoParceiroDoSap(ITodosOsParceirosDoSapComCamposDeUsuario parceiros, ISboCompanyFromTelas sbo, ProvedorDeRegularidade provedor)
        {
            _parceiros = parceiros;
            _sbo = sbo;
            _provedor = provedor;
        }

        // Os parceiros dos pedidos de venda abertos (ORDR) da empresa.
        public List<ParceiroDoSapComCamposDeUsuario> ObterParceirosPorPedidos(IEmpresaDoSap empresa)
        {
            var g = SqlDialectFactory.Generator;
            // The company's database name qualifies ORDR, and Distinct lists a partner with
            // several open orders only once.
            var sql = $"Select Distinct {g.SetQuote("CardCode")} From {g.MakeFullTableName(empresa.CompanyDb, "ORDR")} Where {g.SetQuote("CANCELED")} <> 'Y' And {g.SetQuote("DocStatus")} = 'O'";
            var codigos = Connection.Instance.Query(sql, r => Convert.ToString(r[0])).ToArray();
            return _parceiros.ObterPorFiltro(empresa, new FiltroDeParceiroParaRegularidade { CardCodes = codigos });
        }

        public void ConsulteOsProvedoresCasoNecessario(IEmpresaDoSap empresa, List<ParceiroDoSapComCamposDeUsuario> parceiros, TipoDeModificacaoDoProvedorEnum[] tipos, Func<bool> atingiuConsumo)
        {
            var company = _sbo.Company;
            // Connect is tried only when the company is not already connected; a non-zero result
            // aborts the whole run before any partner is touched.
            if (!company.Connected && company.Connect() != 0)
                throw new Exception($"Empresa [{empresa.CompanyDb}] do SAP não conectada: {company.GetLastErrorDescription()}");

            foreach (var parceiro in parceiros.Where(p => tipos.Contains(p.TipoDeModificacao)))
            {
                // The consumption check runs before each query and ends the run, so partners after
                // that point are not consulted.
                if (atingiuConsumo())
                    return;
                try
                {
                    if (string.IsNullOrWhiteSpace(parceiro.Cnpj))
                        throw new Exception("parceiro sem CNPJ");
                    // Only digits are sent: "12.345.678/0001-00" becomes "12345678000100".
                    var situacao = _provedor.Consultar(new string(parceiro.Cnpj.Where(char.IsDigit).ToArray()));
                    var bp = (BusinessPartners)company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
                    if (!bp.GetByKey(parceiro.CardCode))
                        throw new Exception(company.GetLastErrorDescription());
                    bp.UserFields.Fields.Item("U_" + CamposDeUsuarioDeRegularidade.Situacao).Value = situacao.Situacao;
                    bp.UserFields.Fields.Item("U_" + CamposDeUsuarioDeRegularidade.Descricao).Value = situacao.Descricao;
                    bp.UserFields.Fields.Item("U_" + CamposDeUsuarioDeRegularidade.DataDaConsulta).Value = DateTime.Today;
                    if (bp.Update() != 0)
                        throw new Exception(company.GetLastErrorDescription());
                    Log.Info($"Parceiro {parceiro.CardCode} ({parceiro.TipoDeModificacao}): {situacao.Situacao}");
                }
                catch (Exception ex)
                {
                    // A failure for one partner is logged and the loop moves on to the next
                    // partner. This covers a missing CNPJ, a provider refusal, and a GetByKey or
                    // Update error.
                    Log.Error($"Regularidade do parceiro {parceiro.CardCode} não consultada: {ex.Message}", ex);
                }
            }
        }
    }
}
