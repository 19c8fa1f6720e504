/*
 * Sets document-level fiscal data on the invoice: the freight mode from the incoterms, the
 * nature-of-operation text, the future-delivery and conjugated (service item) flags, and the
 * decimal precision. It also fetches and checks the processing history of the base document. The
 * methods read _doc, _settingCompany and the loaded usage and CFOP lists, and write to
 * _notaFiscal.TipoFrete and _notaFiscal.Opcoes. GetNatOp reads Opcoes flags such as
 * IsNfeEstornoAvulso and IsDescUtilizacaoNatOp, so those must be set before it runs.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Usages;
using Nampula.DI.SqlDialects;
using System;
using System.Collections.Generic;
using System.Linq;
using InvoiceOne.DI;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Uses the first line's base entry and type, and takes the first process record that
        /// matches company, type and entry. For returns (IsNfDevolucao) it may return null or an
        /// unauthorized record without error; otherwise both cases throw.
        /// </summary>
        private Process GetProcessFromBaseDocument(Document doc)
        {
            int entry = doc.Lines.First().BaseEntry;
            eDocumentObjectType type = doc.Lines.First().BaseType;

            Process lastProcessDoc = DBInvOne.GetAll<Process>(
                        new System.Collections.Generic.KeyValuePair<string, object>(Process.FieldsName.CompanyId, _settingCompany.CompanyId),
                        new System.Collections.Generic.KeyValuePair<string, object>(Process.FieldsName.DocType, type),
                        new System.Collections.Generic.KeyValuePair<string, object>(Process.FieldsName.DocEntry, entry))
                 .FirstOrDefault();

            if (!_notaFiscal.Opcoes.IsNfDevolucao)
            {
                if (lastProcessDoc == null)
                    throw new Exception(
                        "Não encontrado histórico de processos do documento base.");

                if (lastProcessDoc.StatusIdEnum != ProcessStatusEnum.Authorized)
                    throw new Exception("O documento base não está autorizado.");
            }
            return lastProcessDoc;
        }





        /// <summary>
        /// Debit or credit notes, and empty incoterms when PreencherIncotermSeVazio is on, get no
        /// freight and skip validation. Otherwise empty incoterms throw, and NFC-e is forced to no
        /// freight only after that check.
        /// </summary>
        private void GetTipoFrete()
        {
            if (_notaFiscal.EhDebitoOuCredito
                || (_settingCompany.PreencherIncotermSeVazio && String.IsNullOrEmpty(_doc.TaxExtension.Incoterms)))
            {
                _notaFiscal.TipoFrete = TipoFreteEnum.SemFrete;
                return;
            }

            CheckIncotermsIsValid(_doc.TaxExtension.Incoterms);

            if (_notaFiscal.Opcoes.IsNfce)
            {
                _notaFiscal.TipoFrete = TipoFreteEnum.SemFrete;
                return;
            }
            // The code is trimmed before matching, so " 1 " maps to PorContaDestinatario; "9" and
            // any unlisted code give SemFrete.
            switch (_doc.TaxExtension.Incoterms.Trim())
            {
                case "0":
                    _notaFiscal.TipoFrete = TipoFreteEnum.PorContaEmitente;
                    break;
                case "1":
                    _notaFiscal.TipoFrete = TipoFreteEnum.PorContaDestinatario;
                    break;
                case "2":
                    _notaFiscal.TipoFrete = TipoFreteEnum.PorContaTerceiros;
                    break;
                case "3":
                    _notaFiscal.TipoFrete = TipoFreteEnum.TransporteProprioPorContaDoRemetente;
                    break;
                case "4":
                    _notaFiscal.TipoFrete = TipoFreteEnum.TransporteProprioPorContaDoDestinatario;
                    break;
                case "9":
                    _notaFiscal.TipoFrete = TipoFreteEnum.SemFrete;
                    break;
                default:
                    _notaFiscal.TipoFrete = TipoFreteEnum.SemFrete;
                    break;
            }
        }

        private void CheckIncotermsIsValid(String incoterms)
        {
            if (String.IsNullOrEmpty(incoterms))
                throw new Exception("Incoterms inválido [{0}]".Fmt(incoterms));
        }

        #region Natureza de Operação

        /// <summary>
        /// Chama direto no sQL da SAP o campo U_TX_NatOp
        /// </summary>
        private string ObterNaturezaOperacao()
        {
            // Reads the header table by DocEntry and by ObjType, converted to its integer value.
            ISqlQueryGenerator sqlGenerator = SqlDialectFactory.Generator;
            var fullTableName = sqlGenerator.MakeFullTableName(_companySource.CompanyDb, _doc.TableName);
            var query =
                "Select " + sqlGenerator.SetQuote("U_TX_NatOp") + " From " + fullTableName + " " +
                String.Format("Where {0} = {1} ", sqlGenerator.SetQuote("DocEntry"),
                    _doc.DocEntry) +
                String.Format("And {0} = {1} ", sqlGenerator.SetQuote("ObjType"), _doc.ObjType.To<int>());

            return Connection.Instance.SqlExecuteScalar<string>(query);
        }

        /// <summary>
        /// Chama direto no sQL da SAP o campo de IE do endereço de entrega
        /// </summary>
        private string GetIeFieldUserSap()
        {
            // The column name comes from the _fieldIeEndEntrega field definition; the filter
            // matches ObterNaturezaOperacao.
            ISqlQueryGenerator sqlGenerator = SqlDialectFactory.Generator;
            var fullTableName = sqlGenerator.MakeFullTableName(_companySource.CompanyDb, _doc.TableName);
            var query =
                "Select " + sqlGenerator.SetQuote(_fieldIeEndEntrega.Name) + " From " + fullTableName + " " +
                String.Format("Where {0} = {1} ", sqlGenerator.SetQuote("DocEntry"),
                    _doc.DocEntry) +
                String.Format("And {0} = {1} ", sqlGenerator.SetQuote("ObjType"), _doc.ObjType.To<int>());

            return Connection.Instance.SqlExecuteScalar<string>(query);
        }

        /// <summary>
        /// Checks in this order: a non-empty manual value from the header field, which also sets
        /// ConsiderarNatOperacaoManual; fixed texts for reversal, chargeback and ICMS ST
        /// reimbursement; the first line's usage description, falling back to its name; and finally
        /// the CFOP description of the first line that has a CFOP.
        /// </summary>
        private string GetNatOp()
        {
            if (_existeFieldNatOperacao) //verificar se há algo lançado na tabela de usuário da SAP referente esse documento 
            {
                var naturezaManual = ObterNaturezaOperacao();

                if (!string.IsNullOrEmpty(naturezaManual))
                {
                    _notaFiscal.Opcoes.ConsiderarNatOperacaoManual = true;
                    return naturezaManual;
                }
            }

            if (_notaFiscal.Opcoes.IsNfeEstornoAvulso)
                return "999 - Estorno de NF-e não cancelada no prazo legal";

            if (_notaFiscal.Opcoes.IsChargeBack)
                return "999 - Estorno de NF-e não cancelada no prazo legal";

            // Caso possua ICMS ST, traz somente "Ressarcimento de ICMS ST"
            if (_notaFiscal.Opcoes.IsRessarcimentoIcmsSt && !_notaFiscal.Opcoes.IsDescUtilizacaoNatOp)
                return "RESSARCIMENTO ICMS ST";

            if (_notaFiscal.Opcoes.IsDescUtilizacaoNatOp || _notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal
                                                         || _notaFiscal.Opcoes.IsNfeComplemento || _notaFiscal.Opcoes.IsTaxComplOrTransf)
            {
                var usage = _doc.Lines.First().Usage;
                var utilizacao = _usages.FirstOrDefault(c => c.ID == usage);
                if (utilizacao == null)
                    throw new Exception($"Algo de errado aconteceu com o carregamento de utilizações para natureza, {usage} ");

                if (!string.IsNullOrEmpty(utilizacao.Descr))
                    return utilizacao.Descr;

                return utilizacao.UsageName;
            }

            // First throws InvalidOperationException when no line has a CFOP code.
            var cfopDoDocumento = _doc.Lines.First(v => !string.IsNullOrEmpty(v.CFOPCode));
            var cfop = _cfops.FirstOrDefault(c => c.Code == cfopDoDocumento.CFOPCode);

            if (cfop == null)
                throw new Exception($"Algo de errado aconteceu com o carregamento de utilizações para natureza, {cfopDoDocumento.CFOPCode} ");

            return cfop.Descrip;
        }
        #endregion


        /// <summary>
        /// Define se a nota é uma NF de entrega futura.
        /// </summary>
        private void SetReverseInvoice(Document doc)
        {
            // Flag set only when isIns is eYES; any other value clears it.
            _notaFiscal.Opcoes.IsReservedInvoice = doc.isIns == eYesNo.eYES;
        }

        /// <summary>
        /// Se a entrega base eh uma NF futura, recupera a nota futura.
        /// </summary>
        private void SetDeliveryByReverseInvoice(Document doc)
        {
            // Purchase deliveries are handled by SetFutureReceipt. Sales deliveries check the
            // first line based on an invoice and load that invoice only when
            // _equalOrMoreThenSap92Pl4 is true; in any other case the flag is left as it was.
            if (doc.ObjType == eDocumentObjectType.oPurchaseDeliveryNotes)
            {
                SetFutureReceipt(doc);
                return;
            }

            if (doc.ObjType != eDocumentObjectType.oDeliveryNotes)
                return;

            var lineWithNf = doc.Lines.FirstOrDefault(c => c.BaseType == eDocumentObjectType.oInvoices);
            if (lineWithNf == null)
                return;
            
            if(_equalOrMoreThenSap92Pl4)
            {
                var deliveryBase = B1Helper.GetDocument(lineWithNf.BaseEntry, eDocumentObjectType.oInvoices, doc.DBName);
                _notaFiscal.Opcoes.IsEntregaVinculadaNfFutura = deliveryBase.isIns == eYesNo.eYES;
                return;
            }
        }

        /// <summary>
        /// Se a entrega base eh uma NF entrada futura.
        /// </summary>
        private void SetFutureReceipt(Document doc)
        {
            // Loads the base document of the first line based on a purchase delivery, and flags
            // the invoice when that document's isIns is eYES.
            var lineWithReceipt = doc.Lines.FirstOrDefault(c => c.BaseType == eDocumentObjectType.oPurchaseDeliveryNotes);
            if (lineWithReceipt == null)
                return;

            var futureReceipt = B1Helper.GetDocument(lineWithReceipt.BaseEntry, eDocumentObjectType.oPurchaseDeliveryNotes, doc.DBName);
            _notaFiscal.Opcoes.IsEntregaVinculadaNfFutura = futureReceipt.isIns == eYesNo.eYES;
        }


        private void SetNfeConjugada(Document doc)
        {
            // Any stops at the first service item, so items are loaded one line at a time until a
            // match is found.
            _notaFiscal.Opcoes.IsNfeConjugada = doc.Lines.Any(IsServiceItem);
        }

        private static bool IsServiceItem(Line pLine)
        {
            return B1Helper.GetItem(pLine.ItemCode, pLine.DBName).ItemClass == Nampula.DI.B1.Itens.ItemClassType.Services;
        }

        /// <summary>
        /// The SEFAZ constants are the defaults. Fixed company settings override them, and SBO
        /// decimals override both when enabled, capped at 4 for quantity, SEFAZ_DECIMAL_FOR_PRICE
        /// for price and 2 for totals. For example, a QtyDec of 6 gives 4, while a SumDec of 1
        /// stays 1.
        /// </summary>
        private void SetDecimaisForCompany()
        {
            int decimaisParaQtd = SEFAZ_DECIMAL_FOR_QUANTITY;
            int decimaisParaVlUnit = SEFAZ_DECIMAL_FOR_PRICE;
            int decimaisParaTotal = SEFAZ_DECIMAIAS_FOR_TOTAL;
            if (_settingCompany.UsarCasasDecimaisFixas)
            {
                decimaisParaQtd = _settingCompany.CasasDecimaisParaQuantidade;
                decimaisParaVlUnit = _settingCompany.CasasDecimaisParaPreco;
                decimaisParaTotal = _settingCompany.CasasDecimaisParaTotal;
            }
            if (_settingCompany.UseDecimalFromSbo)
            {
                decimaisParaQtd = 4 <= _adm.QtyDec ? 4 : _adm.QtyDec;
                decimaisParaVlUnit = SEFAZ_DECIMAL_FOR_PRICE <= _adm.PriceDec ? SEFAZ_DECIMAL_FOR_PRICE : _adm.PriceDec;
                decimaisParaTotal = 2 <= _adm.SumDec ? 2 : _adm.SumDec;
            }
            _notaFiscal.Opcoes.decimalForQuantity = decimaisParaQtd;
            _notaFiscal.Opcoes.decimalForPrice = decimaisParaVlUnit;
            _notaFiscal.Opcoes.decimalForTotal = decimaisParaTotal;
        }
    }
}
