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
                case eDocumentObjectType.oInvoices:
                case eDocumentObjectType.oCorrectionInvoiceReversal:
                    nomeTabela = "INV"; // Nota de Entrada Fornecedor
                    break;

                case eDocumentObjectType.oCreditNotes:
                    nomeTabela = "RIN"; // Nota de Entrada - Devolução Fornecedor
                    break;

                case eDocumentObjectType.oDeliveryNotes:
                    nomeTabela = "DLN"; // Despacho da Nota de Entrada do Fornecedor
                    break;

                case eDocumentObjectType.oReturns:
                    nomeTabela = "RDN"; // Devolução do Despacho da Nota de Entrada de Fornecedor
                    break;

                case eDocumentObjectType.oOrders:
                    nomeTabela = "RDR"; // Devolução Auxiliar da Nota de Entrada do Fornecedor
                    break;

                case eDocumentObjectType.oQuotations:
                    nomeTabela = "QUT"; // Compra
                    break;

                case eDocumentObjectType.oPurchaseInvoices:
                case eDocumentObjectType.oCorrectionPurchaseInvoice:
                case eDocumentObjectType.oCorrectionPurchaseInvoiceReversal:
                    nomeTabela = "PCH"; // Ordem de Compra
                    break;

                case eDocumentObjectType.oPurchaseCreditNotes:
                    nomeTabela = "RPC"; // Devolução Ordem de Compra
                    break;

                case eDocumentObjectType.oPurchaseDeliveryNotes:
                    nomeTabela = "PDN"; // Despacho Ordem de Compra
                    break;

                case eDocumentObjectType.oPurchaseReturns:
                    nomeTabela = "RPD"; // Devolução do Despacho da Ordem de Compra
                    break;

                case eDocumentObjectType.oPurchaseOrders:
                    nomeTabela = "POR"; // Pedido de Compra
                    break;

                case eDocumentObjectType.oInventoryGenEntry:
                    nomeTabela = "IGN"; // Importação Guia Nota Fiscal
                    break;

                case eDocumentObjectType.oInventoryGenExit:
                    nomeTabela = "IGE"; // Importação Guia Nota Fiscal Entrada
                    break;

                case eDocumentObjectType.oDrafts:
                    nomeTabela = "DRF"; // Automatic Recon Wizard 
                    break;

                case eDocumentObjectType.oLandedCosts:
                    nomeTabela = ""; //Landed Costs
                    break;

                case eDocumentObjectType.oPurchaseDownPayments:
                    nomeTabela = "DPO";
                    break;

                case eDocumentObjectType.oDownPayments:
                    nomeTabela = "DPI";
                    break;

                case eDocumentObjectType.oPurchaseQuotations:
                    nomeTabela = "PQT";
                    break;

                case eDocumentObjectType.oBlanketAgreements:
                    nomeTabela = "OAT";
                    break;

                case eDocumentObjectType.oPurchaseRequest:
                    nomeTabela = "PRQ";
                    break;

                case eDocumentObjectType.oReturnRequest:
                    nomeTabela = "RRR";
                    break;

                case eDocumentObjectType.oGoodsReturnRequest:
                    nomeTabela = "PRR";
                    break;
                    
                default:
                    break;
            }

            return nomeTabela;
        }
    }
}
