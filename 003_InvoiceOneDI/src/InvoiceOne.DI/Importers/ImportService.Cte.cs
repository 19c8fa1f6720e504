/*
 * Resolves one item per CT-e product code, keeping the input order, by trying a cascade for each
 * code. The cascade tries the access-key lookup, then the partner catalog (by substitute, then by
 * item code), then a direct item-code lookup, and finally the default item from the receipt
 * setting. A null or empty code list is handled as a single null entry, so the result always has
 * at least one element. Each tuple keeps the raw code (null becomes ""), the item and how it was
 * found; the default item is reported as None.
 */
using InvoiceOne.DI.Settings;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using System.Collections.Generic;
using System.Linq;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        /// <summary>
        /// Obtém os itens para o CT-e na mesma ordem de <paramref name="codigosProdObs"/>, aplicando a cascata
        /// de resolução (chave de acesso → catálogos → código → fallback do parâmetro).
        /// </summary>
        private List<(string CProd, Item Item, FoundByEnum FoundBy)> ObterItensResolvidosCte(
            List<string> codigosProdObs,
            Companies.CompanySource company,
            DocReceived docReceived,
            ReceiptSetting receiptSetting)
        {
            var resultado = new List<(string CProd, Item Item, FoundByEnum FoundBy)>();

            bool naoProcurarInativo = receiptSetting.NaoProcurarProdutoInativo;
            // Service accounts are detected by the connection user name starting with "Serviço",
            // and the flag is passed only to the substitute-catalog query.
            bool usuarioServico = Nampula.DI.Connection.Instance.ConnectionParameter.UserName.StartsWith("Serviço");
            bool deveBuscarCatalogo = DeveBuscarCatalogoParceiroCte(receiptSetting, docReceived);

            // With a null or empty list the loop still runs once with a null code, which ends in
            // the default item.
            List<string> iteracao = codigosProdObs != null && codigosProdObs.Any()
                ? codigosProdObs
                : new List<string> { null };

            foreach (var codigoProdOriginal in iteracao)
            {
                string codigoProdChave = codigoProdOriginal ?? "";
                // A blank code falls back to the setting's ItemCode for steps 2 and 3. Step 1
                // still uses the raw key, so it is skipped for blank input: for the code "  ", the
                // key stays "  " and the effective code becomes receiptSetting.ItemCode.
                string codigoProdEfetivo = string.IsNullOrWhiteSpace(codigoProdChave) ? receiptSetting.ItemCode : codigoProdChave;

                Item item = null;
                FoundByEnum foundBy = FoundByEnum.None;

                // Passo 1 — cProdObs + CTICHAVEACESSO
                if (!string.IsNullOrWhiteSpace(codigoProdChave) &&
                    _itemService.GetByChaveAcesso(
                            company.Id, company.CompanyDb, docReceived.KeyNfe, naoProcurarInativo,
                            new[] { codigoProdChave })
                        .TryGetValue(codigoProdChave, out var itensChave) &&
                    itensChave.Any())
                {
                    // When several items match the access key, the first one returned wins.
                    item = itensChave.First();
                    foundBy = FoundByEnum.ByItensChaveAcesso;
                    LOG.DebugFormat("Item CT-e encontrado por chave de acesso [{0}] -> [{1}]", codigoProdChave, item.ItemCode);
                }

                // Passo 2 — catálogo do parceiro
                if (item is null && deveBuscarCatalogo &&
                    !string.IsNullOrWhiteSpace(docReceived.CardCode) &&
                    !string.IsNullOrWhiteSpace(codigoProdEfetivo))
                {
                    item = ObterPrimeiroItemDoCatalogo(
                        _itemService.GetByCatalogBySubstititute(
                            company.CompanyDb, docReceived.CardCode, naoProcurarInativo, company.Id,
                            docReceived.Id, usuarioServico, codigoProdEfetivo),
                        codigoProdEfetivo);

                    if (item != null)
                    {
                        foundBy = FoundByEnum.ByPartnerCatalog;
                        LOG.DebugFormat("Item CT-e encontrado por catálogo (Substitute) [{0}] -> [{1}]", codigoProdEfetivo, item.ItemCode);
                    }
                    else
                    {
                        // A null result from the substitute catalog triggers this second catalog
                        // query, which looks the code up as an item code. The first row's ItemCode
                        // column is then loaded as a full item.
                        var catalogo = _itemService.ObterCatalogoParceiroPorItemCode(
                            company.CompanyDb, docReceived.CardCode, receiptSetting, codigoProdEfetivo);
                        if (catalogo.Any())
                        {
                            item = B1Helper.GetItem(catalogo.First()["ItemCode"].ToString(), company.CompanyDb);
                            foundBy = FoundByEnum.ByPartnerCatalog;
                            LOG.DebugFormat("Item CT-e encontrado por catálogo (ItemCode) [{0}] -> [{1}]", codigoProdEfetivo, item.ItemCode);
                        }
                    }
                }

                // Passo 3 — ItemCode direto
                if (item is null && !string.IsNullOrWhiteSpace(codigoProdEfetivo))
                {
                    // Any exception from the direct lookup is swallowed, so an unknown code leaves
                    // item null and falls through to the default item.
                    try
                    {
                        item = B1Helper.GetItem(codigoProdEfetivo, company.CompanyDb);
                        foundBy = FoundByEnum.ByItemCode;
                        LOG.DebugFormat("Item válido (CT-e): [{0}] - [{1}]", codigoProdEfetivo, item.ItemName);
                    }
                    catch { }
                }

                // Passo 4 — fallback do parâmetro
                if (item is null)
                {
                    // foundBy is not set here, so a default-item result keeps FoundByEnum.None.
                    CheckfIfItemForCteExists(receiptSetting);
                    item = B1Helper.GetItem(receiptSetting.ItemCode, company.CompanyDb);
                    LOG.DebugFormat("Nenhum item para cProd [{0}]; usando item padrão: [{1}] - [{2}]", codigoProdChave, item.ItemCode, item.ItemName);
                }

                resultado.Add((codigoProdChave, item, foundBy));
            }

            return resultado;
        }
    }
}
