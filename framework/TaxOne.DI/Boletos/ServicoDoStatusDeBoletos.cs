using System;
using Nampula.DI;
using Nampula.DI.SqlDialects;

namespace TaxOne.DI.Boletos
{
    // O documento e as opções da empresa de que a verificação de boletos precisa (as opções BankPlus dos parâmetros da empresa).
    public class DadosDoBoleto
    {
        public int DocEntry { get; set; }
        public int DocType { get; set; }
        public string KeyNfe { get; set; }
        public string Modelo { get; set; }
        public string CompanyDb { get; set; }
        public string ModeloId { get; set; }
        public bool ValidarBoletosBankPlus { get; set; }
        public bool BloquearCancelamentoBank { get; set; }
        public bool AlterarStatusBoletoBank { get; set; }
    }

    // Antes de uma nota ser cancelada: seus boletos (OBOE do SAP, alcançados pelos contas a receber que pagaram o
    // documento, RCT2) ainda abertos no banco bloqueiam o cancelamento quando a empresa pede.
    public class ServicoDoStatusDeBoletos
    {
        public void ValidarDocComBoletoEmAberto(DadosDoBoleto dados)
        {
            if (!dados.ValidarBoletosBankPlus || !dados.BloquearCancelamentoBank)
            {
                return;
            }

            var dialect = SqlDialectFactory.Generator;
            var sql = "Select Count(*) From " + dialect.MakeFullTableName(dados.CompanyDb, "OBOE") + " T0 Inner Join " +
                      dialect.MakeFullTableName(dados.CompanyDb, "RCT2") + " T1 On T1." + dialect.SetQuote("DocNum") + " = T0." + dialect.SetQuote("PmntNum") +
                      " Where T1." + dialect.SetQuote("DocEntry") + " = " + dados.DocEntry + " And T1." + dialect.SetQuote("InvType") + " = '" + dados.DocType + "'" +
                      " And T0." + dialect.SetQuote("BoeStatus") + " Not In ('C', 'P')";

            if (Connection.Instance.SqlExecuteScalar<int>(sql) > 0)
            {
                throw new Exception($"O documento [{dados.DocEntry}] possui boletos em aberto no banco. Cancele os boletos antes de cancelar a nota.");
            }
        }
    }
}
