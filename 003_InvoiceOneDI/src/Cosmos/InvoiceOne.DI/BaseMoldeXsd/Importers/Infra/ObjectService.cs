using System.ComponentModel.Design;
using Nampula.DI.B1.Documents;

namespace InvoiceOne.DI.Importers.Infra
{
    /// <summary>
    /// Classe que resgata configurações do objeto do documento
    /// </summary>
    public class ObjectService
    {
        /// <summary>
        /// Retorna o sufixo da tabela com base no tipo de documento.
        /// </summary>
        public static string ObterSufixoDaTabela(eDocumentObjectType tipoDeObjetoDoDocumento)
        {
            string nomeTabela = string.Empty;

            switch (tipoDeObjetoDoDocumento)
            {
                case eDocumentObjectType.NotaFiscalDeEntradaFornecedor:
                case eDocumentObjectType.NotaFiscalDeEntradaFornecedorSalesServiceReturn:
                case eDocumentObjectType.ImportInvoice:
                case eDocumentObjectType.CorrectionInvoiceReversal:
                    nomeTabela = "INV"; // Nota de Entrada Fornecedor
                    break;

                case eDocumentObjectType.NotaFiscalDeEntradaDevolucaoFornecedor:
                    nomeTabela = "RIN"; // Nota de Entrada - Devolução Fornecedor
                    break;

                case eDocumentObjectType.DespachoNotaFiscalEntradaFornecedor:
                    nomeTabela = "DLN"; // Despacho da Nota de Entrada do Fornecedor
                    break;

                case eDocumentObjectType.DevolucaoNotaFiscalEntradaFornecedor:
                    nomeTabela = "RDN"; // Devolução do Despacho da Nota de Entrada de Fornecedor
                    break;

                case eDocumentObjectType.DevolucaoAuxNotaFiscalEntradaFornecedor:
                    nomeTabela = "RDR"; // Devolução Auxiliar da Nota de Entrada do Fornecedor
                    break;

                case eDocumentObjectType.Compra:
                    nomeTabela = "QUT"; // Compra
                    break;

                case eDocumentObjectType.OrdemDeCompra:
                case eDocumentObjectType.OrdemDeCompraSalesServiceReturn:
                case eDocumentObjectType.PurchaseCorrectionInvoice:
                case eDocumentObjectType.PurchaseCorrectionInvoiceReversal:
                    nomeTabela = "PCH"; // Ordem de Compra
                    break;

                case eDocumentObjectType.DevolucaoOrdemDeCompra:
                    nomeTabela = "RPC"; // Devolução Ordem de Compra
                    break;

                case eDocumentObjectType.DespachoOrdemDeCompra:
                    nomeTabela = "PDN"; // Despacho Ordem de Compra
                    break;

                case eDocumentObjectType.DevolucaoDespachoOrdemCompra:
                    nomeTabela = "RPD"; // Devolução do Despacho da Ordem de Compra
                    break;

                case eDocumentObjectType.PedidoDeCompra:
                    nomeTabela = "POR"; // Pedido de Compra
                    break;

                case eDocumentObjectType.ImportacaoGuiaNotaFiscal:
                    nomeTabela = "IGN"; // Importação Guia Nota Fiscal
                    break;

                case eDocumentObjectType.ImportacaoGuiaNotaFiscalEntrada:
                    nomeTabela = "IGE"; // Importação Guia Nota Fiscal Entrada
                    break;

                case eDocumentObjectType.AutomaticWizard:
                    nomeTabela = "DRF"; // Automatic Recon Wizard 
                    break;

                case eDocumentObjectType.LandedCosts:
                    nomeTabela = ""; //Landed Costs
                    break;

                case eDocumentObjectType.DocPagDiferido:
                    nomeTabela = "DPO";
                    break;

                case eDocumentObjectType.DocPagCredDiferido:
                    nomeTabela = "DPI";
                    break;

                case eDocumentObjectType.PreliminaryPurchaseQuotationApproval:
                    nomeTabela = "PQT";
                    break;

                case eDocumentObjectType.PreliminaryPurchaseOrderApproval:
                    nomeTabela = "OAT";
                    break;

                case eDocumentObjectType.PurchaseRequestAccrualEntry:
                    nomeTabela = "PRQ";
                    break;

                case eDocumentObjectType.TaxReclaimCR:
                    nomeTabela = "RRR";
                    break;

                case eDocumentObjectType.OrdemDeCompraTaxReclaimCR:
                    nomeTabela = "PRR";
                    break;
                    
                default:
                    break;
            }

            return nomeTabela;
        }
    }
}
