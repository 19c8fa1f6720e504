using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        // Configuração de recebimento de uma empresa (chave: EntityId); uma em branco quando a empresa ainda não tem.
        public ReceiptSetting GetRecepitSettingOrEmpty(int companyId)
        {
            return DBInvOne.GetByKey<ReceiptSetting>(companyId) ?? DBInvOne.CreateObject<ReceiptSetting>();
        }

        // Uma linha ligada a uma linha de documento base (pedido de compra, recebimento) precisa ser do mesmo item, com a linha
        // base ainda aberta, e quantidade e preço dentro do que a configuração de recebimento permite.
        private void ValidadeBaseDoc(Line baseLine, Line targetLine, ReceiptSetting receiptSetting)
        {
            if (baseLine == null || targetLine == null)
                throw new Exception("A linha do documento base e a linha do documento devem ser informadas para atribuir documento base.");

            if (baseLine.ItemCode != targetLine.ItemCode)
                throw new Exception("O item do documento base não é igual ao documento de destino. É necessário que seja o mesmo item.");

            if (baseLine.LineStatus == eDocStatus.Close)
                throw new Exception("A linha do documento base está fechada.");

            if (!receiptSetting.PartialDelivey && targetLine.Quantity < baseLine.Quantity)
                throw new Exception("Quantidade do xml é menor que a quantidade do documento base");

            if (!receiptSetting.PermitirQuantidadeDoXmlMaiorQueDoPedido && targetLine.Quantity > baseLine.Quantity)
                throw new Exception("Quantidade do xml é maior que a quantidade do documento base");

            if (!receiptSetting.PartialPrice)
            {
                if (Math.Abs(baseLine.Price - targetLine.Price) > 0.0001M)
                    throw new Exception("O preço do documento base não é o mesmo do documento de destino. É necessário que seja o mesmo para ambos.");
                return;
            }

            var precoBase = PrecoUnitario(baseLine, receiptSetting.NaoAtribuirUnidadeMedidaXML);
            var precoXml = PrecoUnitario(targetLine, receiptSetting.NaoAtribuirUnidadeMedidaXML);
            if (precoBase == 0 || precoBase == precoXml)
                return;

            var variacao = ((precoXml / precoBase) - 1) * 100;
            if (variacao < 0 && Math.Abs(variacao) > receiptSetting.PartialPriceMinValue)
                throw new Exception("O preço do documento não atende a configuração de variação mínima de valor.");

            if (variacao > 0 && variacao > receiptSetting.PartialPriceMaxValue)
                throw new Exception("O preço do documento não atende a configuração de variação máxima de valor.");
        }

        private static decimal PrecoUnitario(Line linha, bool desconsiderarUnidadeDeMedida)
        {
            var quantidade = desconsiderarUnidadeDeMedida || linha.NumPerMsr == 0 ? linha.Quantity : linha.Quantity * linha.NumPerMsr;
            return quantidade == 0 ? 0 : linha.LineTotal / quantidade;
        }

        // As despesas adicionais do próprio documento base (frete, seguro... do cabeçalho) vão para o novo documento
        // (PreencherDespesasAdicionaisDoDocumento); lidas uma vez por importação.
        private void SetDespesasAdicionais(Line baseLine)
        {
            if (_despesadDoDocumento != null && _despesadDoDocumento.Any())
                return;

            var despesas = new DocumentAdditionalExpenses(baseLine.DBName, baseLine.ObjType);
            var query = new TableQuery(despesas, false);
            query.Where.Add(new QueryParam(despesas.Collumns[DocumentAdditionalExpenses.FieldsName.DocEntry], baseLine.DocEntry));

            _despesadDoDocumento = despesas.FillCollection<DocumentAdditionalExpenses>(query)
                .Where(c => c.LineTotal != 0)
                .Select(c => new DocumentAdditionalExpenses { ExpnsCode = c.ExpnsCode, LineTotal = c.LineTotal, TaxCode = c.TaxCode })
                .ToList();
        }

        // Linhas de despesas adicionais de um documento (lidas com as colunas de despesa da linha) como despesas da nova linha.
        private List<DocumentLinesAdditionalExpenses> ObterDespesasDoc(DataTable result)
        {
            var despesas = new List<DocumentLinesAdditionalExpenses>();
            foreach (DataRow row in result.Rows)
            {
                var despesa = new DocumentLinesAdditionalExpenses
                {
                    ExpnsCode = row[DocumentLinesAdditionalExpenses.FieldsName.ExpnsCode].To<int>(),
                    LineTotal = row[DocumentLinesAdditionalExpenses.FieldsName.LineTotal].To<decimal>()
                };

                if (result.Columns.Contains(DocumentLinesAdditionalExpenses.FieldsName.TaxCode) && !row.IsNull(DocumentLinesAdditionalExpenses.FieldsName.TaxCode))
                    despesa.TaxCode = row[DocumentLinesAdditionalExpenses.FieldsName.TaxCode].ToString();

                if (despesa.LineTotal != 0)
                    despesas.Add(despesa);
            }
            return despesas;
        }

        // As despesas da linha base são repetidas na nova linha (uma despesa que já está lá fica como está).
        private void ConsiderarDespesaDoc(Line targetLine, List<DocumentLinesAdditionalExpenses> despesasDaBase, string dbName)
        {
            if (targetLine.AdditionalExpenses == null)
                targetLine.AdditionalExpenses = new List<DocumentLinesAdditionalExpenses>();

            foreach (var despesa in despesasDaBase.Where(c => c.LineTotal != 0))
            {
                if (targetLine.AdditionalExpenses.Any(c => c.ExpnsCode == despesa.ExpnsCode))
                    continue;

                targetLine.AdditionalExpenses.Add(new DocumentLinesAdditionalExpenses(dbName, targetLine.ObjType)
                {
                    ExpnsCode = despesa.ExpnsCode,
                    LineTotal = despesa.LineTotal,
                    TaxCode = despesa.TaxCode,
                    BaseGroup = despesa.BaseGroup
                });
            }
        }
    }
}
