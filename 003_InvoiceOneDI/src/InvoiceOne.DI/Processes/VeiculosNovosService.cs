/*
 * Reads new-vehicle data kept in user fields of the OSRN serial-number table of one company
 * database and turns a record into a VeiculoNovo. Before reading, the public lookups check, with
 * one CUFD query per field, that all 23 vehicle user fields are registered for OSRN: GetBy throws
 * when one is missing, while GetByItemSemSerie returns null. GetBy filters by serial system number
 * and item code and needs exactly one match, TryGetBy turns any failure into null, and
 * GetByItemSemSerie takes the first row for an item. GetSysNumber finds that system number in SRI1
 * from a base document line, and all queries run through the shared Connection.Instance.
 */
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Processes.Veiculos;
using Nampula.DI;
using Nampula.DI.SqlDialects;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public class VeiculosNovosService
    {
        private const string _serialNumberTableName = "OSRN";
        /// <summary>
        /// Database name used to qualify every table the service queries, so each instance is bound
        /// to one company database.
        /// </summary>
        private string _companyDb;

        public VeiculosNovosService(string companyDb)
        {
            _companyDb = companyDb;
        }

        /// <summary>
        /// Counts the INFORMATION_SCHEMA.COLUMNS rows for the named column of OSRN in the company
        /// database, and any count above zero means the column exists.
        /// </summary>
        private bool ExistColumnInSboTable(string columnName)
        {
            string query = string.Format(
                "Select COUNT(1) From [{0}].INFORMATION_SCHEMA.COLUMNS c1 " +
                    "Where c1.TABLE_NAME = '{1}' and c1.COLUMN_NAME = '{2}' ",
                _companyDb, _serialNumberTableName, columnName);

            return Connection.Instance.SqlExecuteScalar<int>(query, null) > 0;
        }

        /// <summary>
        /// Looks the field up in CUFD, the user-field registry, by alias under table OSRN.
        /// </summary>
        private bool ExisteCampo(string campo)
        {
            // Replace removes every "U_" in the name, not only a leading one, so "U_TX_tpOp" is
            // looked up as alias "TX_tpOp".
            campo = campo.Replace("U_", "");

            ISqlQueryGenerator sqlGen = SqlDialectFactory.Generator;

            string fullTableName = sqlGen.MakeFullTableName(_companyDb, "CUFD");

            // Selecting FieldID + 1 makes a field stored with FieldID 0 come back as 1, so only a
            // result of 0 counts as a missing field.
            var query =
                   "Select " + sqlGen.SetQuote("FieldID") + " + 1 From " + fullTableName + " " + 
                        "Where " + sqlGen.SetQuote("TableID") + " = 'OSRN' " + 
                            "And " + sqlGen.SetQuote("AliasID") + " = '" + campo + "'";

            int fieldCount =
                Connection.Instance.SqlExecuteScalar<int>(query, null);

            return fieldCount != 0;
        }

        /// <summary>
        /// Builds a dialect-quoted query on SRI1 that matches the base document type, entry and
        /// line, and returns the SysSerial found there.
        /// </summary>
        public int GetSysNumber(string dBName, int baseType, int baseEntry, int baseLinNum)
        {
            ISqlQueryGenerator sqlGen = SqlDialectFactory.Generator;

            var fullTableName = sqlGen.MakeFullTableName(dBName, "SRI1");

            var query =
                $"Select {sqlGen.SetQuote("SysSerial")} From {fullTableName} " +
                $"Where {sqlGen.SetQuote("BaseType")} = {baseType} " +
                    $"And {sqlGen.SetQuote("BaseEntry")} = {baseEntry} " +
                    $"And {sqlGen.SetQuote("BaseLinNum")} = {baseLinNum}";

            return Connection.Instance.SqlExecuteScalar<int>(query, null);
        }

        /// <summary>
        /// Stops at the first missing field, so a fully set-up database costs one query per listed
        /// field and a missing one ends the scan early.
        /// </summary>
        private bool ExistemTodosCamposDeUsuario()
        {
            var camposVeiculos = new List<string>
            {
                VeiculosNovos.FieldsName.U_TX_tpOp,
                VeiculosNovos.FieldsName.U_TX_cCor,
                VeiculosNovos.FieldsName.U_TX_xCor,
                VeiculosNovos.FieldsName.U_TX_Pot,
                VeiculosNovos.FieldsName.U_TX_Cilin,
                VeiculosNovos.FieldsName.U_TX_tpComb,
                VeiculosNovos.FieldsName.U_TX_nMotor,
                VeiculosNovos.FieldsName.U_TX_dist,
                VeiculosNovos.FieldsName.U_TX_anoMod,
                VeiculosNovos.FieldsName.U_TX_anoFab,
                VeiculosNovos.FieldsName.U_TX_tpPint,
                VeiculosNovos.FieldsName.U_TX_tpVeic,
                VeiculosNovos.FieldsName.U_TX_espVeic,
                VeiculosNovos.FieldsName.U_TX_VIN,
                VeiculosNovos.FieldsName.U_TX_condVeic,
                VeiculosNovos.FieldsName.U_TX_cMod,
                VeiculosNovos.FieldsName.U_TX_cCorDENATRAN,
                VeiculosNovos.FieldsName.U_TX_lota,
                VeiculosNovos.FieldsName.U_TX_tpRest,
                VeiculosNovos.FieldsName.U_TX_Placa,
                VeiculosNovos.FieldsName.U_TX_pesoL,
                VeiculosNovos.FieldsName.U_TX_pesoB,
                VeiculosNovos.FieldsName.U_TX_CMT,
            };

            foreach (var campoVeiculo in camposVeiculos)
            {
                if (!ExisteCampo(campoVeiculo))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Lookup errors from GetVeiculosNovos, such as no match or more than one match, pass
        /// through to the caller unchanged.
        /// </summary>
        public VeiculoNovo GetBy(int sysNumber, string itemCode)
        {
            if (!ExistemTodosCamposDeUsuario())
                throw new Exception("Acesse a opção [Criar Campos] na tela [Parâmetros Gerais] para buscar os dados referentes aos veículos novos.");

            return MapToVeiculoNovo(GetVeiculosNovos(sysNumber, itemCode));
        }

        /// <summary>
        /// Any exception, including missing user fields, no match, duplicates or a failed number
        /// conversion during mapping, becomes null.
        /// </summary>
        public VeiculoNovo TryGetBy(int sysNumber, string itemCode)
        {
            try
            {
                return GetBy(sysNumber, itemCode);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike GetBy, missing user fields give null here instead of an exception.
        /// </summary>
        public VeiculoNovo GetByItemSemSerie(string itemCode)
        {
            if (!ExistemTodosCamposDeUsuario())
                return null;

            VeiculosNovos veiculosNovos = new VeiculosNovos(_companyDb);
            var query = new TableQuery(veiculosNovos, false);
            query.Where.Add(new QueryParam(veiculosNovos.Collumns[VeiculosNovos.FieldsName.ItemCode], itemCode));
            // Only the item code filters the rows, so when several serials exist for the item the
            // first row returned is the one mapped.
            var ret = veiculosNovos.FillCollection<VeiculosNovos>(query, null);

            if (ret == null || ret.Count == 0)
                return null;

            return MapToVeiculoNovo(ret.First());
        }

        private VeiculosNovos GetVeiculosNovos(int sysNumber, string itemCode)
        {
            VeiculosNovos veiculosNovos = new VeiculosNovos(_companyDb);
            var query = new TableQuery(veiculosNovos, false);
            query.Where.Add(new QueryParam(veiculosNovos.Collumns[VeiculosNovos.FieldsName.SysNumber], sysNumber));
            query.Where.Add(new QueryParam(veiculosNovos.Collumns[VeiculosNovos.FieldsName.ItemCode], itemCode));
            var ret = veiculosNovos.FillCollection<VeiculosNovos>(query, null);

            // The pair of system number and item code must match exactly one row, and zero or
            // several matches each raise their own message.
            if (ret.IsEmpty())
                throw new Exception(
                    $"Não foi encontrado a Série [{sysNumber}] para o Código do Item [{itemCode}].");

            if (ret.Count > 1)
                throw new Exception(
                    $"Foi encontrado mais de um registro para a Série [{sysNumber}] e Código do Item [{itemCode}]. Verifique.");

            return ret.First();
        }

        /// <summary>
        /// Text and numeric user fields are copied as they are, with MnfSerial becoming Chassi and
        /// DistNumber becoming Serial.
        /// </summary>
        private static VeiculoNovo MapToVeiculoNovo(VeiculosNovos veiculosNovos)
        {
            VeiculoNovo veiculoNovo = new VeiculoNovo
            {
                Chassi = veiculosNovos.MnfSerial,
                Cor = veiculosNovos.U_TX_cCor,
                DescricaoCor = veiculosNovos.U_TX_xCor,
                PotenciaMotor = veiculosNovos.U_TX_Pot,
                Cilindradas = veiculosNovos.U_TX_Cilin,
                PesoLiquido = veiculosNovos.U_TX_pesoL,
                PesoBruto = veiculosNovos.U_TX_pesoB,
                Serial = veiculosNovos.DistNumber,
                TipoCombustivel = veiculosNovos.U_TX_tpComb,
                NumeroDeMotor = veiculosNovos.U_TX_nMotor,
                CapacidadeMaximaTracao = veiculosNovos.U_TX_CMT,
                DistanciaEntreEixos = veiculosNovos.U_TX_dist,
                AnoModeloFabricacao = veiculosNovos.U_TX_anoMod,
                AnoFabricacao = veiculosNovos.U_TX_anoFab,
                TipoPintura = veiculosNovos.U_TX_tpPint,
                TipoDeVeiculo = veiculosNovos.U_TX_tpVeic,
                CondicaoDoVin = veiculosNovos.U_TX_VIN,
                CodigoMarcaModelo = veiculosNovos.U_TX_cMod,
                CodigoDaCorDenatran = veiculosNovos.U_TX_cCorDENATRAN,
                Placa = veiculosNovos.U_TX_Placa,
            };

            // Coded fields are converted only when they hold text, so a blank value leaves the
            // property at its default. For example, a tpOp of "1" becomes (TipoOperacaoEnum)1, and
            // casting an int to an enum does not check that the value is a defined member.
            if (!string.IsNullOrWhiteSpace(veiculosNovos.U_TX_tpOp))
                veiculoNovo.TipoOperacao = (TipoOperacaoEnum)veiculosNovos.U_TX_tpOp.To<int>();

            if (!string.IsNullOrWhiteSpace(veiculosNovos.U_TX_espVeic))
                veiculoNovo.EspecieVeiculo = (EspecieVeiculoEnum)veiculosNovos.U_TX_espVeic.To<int>();

            if (!string.IsNullOrWhiteSpace(veiculosNovos.U_TX_condVeic))
                veiculoNovo.CondicaoVeiculo = (CondicaoVeiculoEnum)veiculosNovos.U_TX_condVeic.To<int>();

            // Seating capacity is converted to a plain int, not to an enum.
            if (!string.IsNullOrWhiteSpace(veiculosNovos.U_TX_lota))
                veiculoNovo.CapacidadeMaximaLotacao = veiculosNovos.U_TX_lota.To<int>();

            if (!string.IsNullOrWhiteSpace(veiculosNovos.U_TX_tpRest))
                veiculoNovo.Restricao = (RestricaoEnum)veiculosNovos.U_TX_tpRest.To<int>();

            return veiculoNovo;
        }
    }
}
