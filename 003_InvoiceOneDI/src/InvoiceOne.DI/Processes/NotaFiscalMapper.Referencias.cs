using System;
using System.Collections.Generic;
using System.Linq;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Models;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.SqlDialects;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    // References of the NF-e (NFref) and the recipient indicators that come from the SAP document, its referenced
    // documents (INV21...), its base documents and the user fields U_TX_chaveacesso, U_TX_NaoRefXml,
    // U_TX_IndIEDest, U_TX_IndFinal and U_TX_TpEnteGov.
    public partial class NotaFiscalMapper
    {
        private const string CampoChaveAcessoDoDocumento = "U_ChaveAcesso";

        // Access key of a SAP document: the key of its NF-e process, else the key typed on the document
        // (U_ChaveAcesso, the key of a received NF-e).
        private string GetChaveAcessoRef(int docEntry, eDocumentObjectType objType)
        {
            var process = DBInvOne.GetAll<Process>(
                    new KeyValuePair<string, object>(Process.FieldsName.CompanyId, _settingCompany.CompanyId),
                    new KeyValuePair<string, object>(Process.FieldsName.DocType, objType.To<int>()),
                    new KeyValuePair<string, object>(Process.FieldsName.DocEntry, docEntry))
                .FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(process?.KeyNfe))
                return process.KeyNfe;

            var tabela = "O" + DocumentObjectType.GetTableNameSufix(objType);
            if (!_camposChaveAcessoPorTabela.TryGetValue(tabela, out var campo))
            {
                campo = ExistColumnInSboTable(tabela, CampoChaveAcessoDoDocumento) ? CampoChaveAcessoDoDocumento : string.Empty;
                _camposChaveAcessoPorTabela[tabela] = campo;
            }

            if (string.IsNullOrEmpty(campo))
                return string.Empty;

            var dialect = SqlDialectFactory.Generator;
            var sql = $"Select {dialect.SetQuote(campo)} From {dialect.MakeFullTableName(_companySource.CompanyDb, tabela)} " +
                      $"Where {dialect.SetQuote("DocEntry")} = {docEntry}";
            return (Connection.Instance.SqlExecuteScalar<string>(sql) ?? string.Empty).Trim();
        }

        private void AdicionarReferencia(string chave, eDocumentObjectType objType, int docEntry)
        {
            if (string.IsNullOrWhiteSpace(chave) || chave.Trim().Length != 44)
                return;

            chave = chave.Trim();
            if (_notaFiscal.NotaReferenciaLista.Any(c => c.ChaveAcessoNfe == chave || c.ChaveAcessoCte == chave))
                return;

            var referencia = new NotaFiscalReferencia { ObjType = objType, DocEntry = docEntry, ModeloId = chave.Substring(20, 2).To<int>() };
            if (referencia.ModeloId == 57 || referencia.ModeloId == 67)
                referencia.ChaveAcessoCte = chave;
            else
                referencia.ChaveAcessoNfe = chave;

            _notaFiscal.NotaReferenciaLista.Add(referencia);
        }

        // Keys typed on the lines (U_TX_chaveacesso) and the keys of the base documents of the lines.
        private void ReferenciarChavesDasLinhasEDocumentosBase()
        {
            foreach (var linha in _notaFiscal.Linhas.Where(c => !string.IsNullOrWhiteSpace(c.ChaveAcessoReferencia)))
                AdicionarReferencia(linha.ChaveAcessoReferencia, linha.BaseType, linha.BaseEntry);

            var bases = _doc.Lines.Where(c => c.BaseEntry > 0 && c.BaseType > 0)
                .Select(c => new { c.BaseType, c.BaseEntry }).Distinct().ToList();

            foreach (var documentoBase in bases)
                AdicionarReferencia(GetChaveAcessoRef(documentoBase.BaseEntry, documentoBase.BaseType), documentoBase.BaseType, documentoBase.BaseEntry);
        }

        // Referenced documents of the SAP document (its INV21 table): the key informed there or the key of the
        // referenced SAP document; without a key, a referenced paper/other document by its number.
        private void PreencheInformacoesReferenciaDocSap()
        {
            foreach (var referencia in _doc.DocumentRefenceList)
            {
                var chave = !string.IsNullOrWhiteSpace(referencia.AccessKey)
                    ? referencia.AccessKey
                    : referencia.RefDocEntr > 0 ? GetChaveAcessoRef(referencia.RefDocEntr, referencia.RefObjType) : string.Empty;

                if (!string.IsNullOrWhiteSpace(chave))
                {
                    AdicionarReferencia(chave, referencia.RefObjType, referencia.RefDocEntr);
                    continue;
                }

                if (referencia.RefDocNum > 0 && !_notaFiscal.NotaReferenciaLista.Any(c => c.NumeroDocumento == referencia.RefDocNum && c.ObjType == referencia.RefObjType))
                {
                    _notaFiscal.NotaReferenciaLista.Add(new NotaFiscalReferencia
                    {
                        ObjType = referencia.RefObjType,
                        DocEntry = referencia.RefDocEntr,
                        NumeroDocumento = referencia.RefDocNum,
                        CnpjEmitente = referencia.IssuerCNPJ,
                        UfEmitente = referencia.IssuerCode
                    });
                }
            }
        }

        // Every reference already has its key: a CT-e key (model 57/67) goes to refCTe, the model is kept.
        private void VerificarModeloReferencia()
        {
            foreach (var referencia in _notaFiscal.NotaReferenciaLista.Where(c => !string.IsNullOrWhiteSpace(c.ChaveAcessoNfe) && c.ChaveAcessoNfe.Trim().Length == 44))
            {
                referencia.ModeloId = referencia.ChaveAcessoNfe.Substring(20, 2).To<int>();
                if (referencia.ModeloId == 57 || referencia.ModeloId == 67)
                {
                    referencia.ChaveAcessoCte = referencia.ChaveAcessoNfe;
                    referencia.ChaveAcessoNfe = null;
                }
            }
        }

        // A return references the NF-e of what is returned.
        private void PreencheChaveNfeReferenciaDevolucao()
        {
            ReferenciarChavesDasLinhasEDocumentosBase();
        }

        // A complementary NF-e (value, quantity or tax) and a tax transfer reference the NF-e they complement.
        private void PreencheChaveNfeReferenciaComplementoOuTransferenciaImposto()
        {
            ReferenciarChavesDasLinhasEDocumentosBase();

            if (!_notaFiscal.NotaReferenciaLista.Any())
                throw new Exception("NF-e complementar: informe a chave de acesso da NF-e complementada (documento base ou referência do documento).");
        }

        // A stand-alone reversal references the NF-e it reverses.
        private void PreencheChaveNfeReferenciaEstornoAvulso()
        {
            ReferenciarChavesDasLinhasEDocumentosBase();
        }

        // Other documents: the keys typed on their lines.
        private void SetDocummentReference()
        {
            foreach (var linha in _notaFiscal.Linhas.Where(c => !string.IsNullOrWhiteSpace(c.ChaveAcessoReferencia)))
                AdicionarReferencia(linha.ChaveAcessoReferencia, linha.BaseType, linha.BaseEntry);
        }

        // A return of purchased goods whose purchase came in as a received NF-e (DocReceived) references that NF-e.
        private void PreencherDFeReferenciadoDevolucao()
        {
            if (!_notaFiscal.Opcoes.IsNfDevolucao)
                return;

            var bases = _doc.Lines.Where(c => c.BaseEntry > 0 && c.BaseType > 0)
                .Select(c => new { c.BaseType, c.BaseEntry }).Distinct().ToList();

            foreach (var documentoBase in bases)
            {
                if (_notaFiscal.NotaReferenciaLista.Any(c => c.DocEntry == documentoBase.BaseEntry && c.ObjType == documentoBase.BaseType))
                    continue;

                var recebido = DBInvOne.GetAll<DocReceived>(
                        new KeyValuePair<string, object>(DocReceived.FieldsName.CompanyId, _settingCompany.CompanyId),
                        new KeyValuePair<string, object>(DocReceived.FieldsName.DocTypeId, documentoBase.BaseType.To<int>()),
                        new KeyValuePair<string, object>(DocReceived.FieldsName.DocEntry, documentoBase.BaseEntry))
                    .FirstOrDefault();

                AdicionarReferencia(recebido?.KeyNfe, documentoBase.BaseType, documentoBase.BaseEntry);
            }
        }

        // References marked "do not reference in the XML" (U_TX_NaoRefXml = 'Y' on the referenced documents table).
        private void PreencherReferenciasNaoReferenciadasNoXml()
        {
            if (!_existeCampoNaoReferenciarDocumentoNoXml)
                return;

            var dialect = SqlDialectFactory.Generator;
            var tabela = dialect.MakeFullTableName(_companySource.CompanyDb, DocumentObjectType.GetTableNameSufix(_doc.ObjType) + "21");
            var sql = $"Select {dialect.SetQuote("AccessKey")}, {dialect.SetQuote("RefDocNum")} From {tabela} " +
                      $"Where {dialect.SetQuote("DocEntry")} = {_doc.DocEntry} And {dialect.SetQuote("U_TX_NaoRefXml")} = 'Y'";

            foreach (System.Data.DataRow row in Connection.Instance.SqlServerQuery(sql).Rows)
            {
                _notaFiscal.ReferenciasNaoReferenciadasNoXml.Add(new NotaFiscalReferencia
                {
                    ChaveAcessoNfe = row.IsNull(0) ? null : row[0].ToString().Trim(),
                    NumeroDocumento = row.IsNull(1) ? 0 : row[1].To<int>()
                });
            }
        }

        // indIEDest of the recipient (U_TX_IndIEDest of the partner: 1, 2 or 9; 0 when not informed).
        private string GetQueryIeDestinatario(Document doc)
        {
            var dialect = SqlDialectFactory.Generator;
            var fnc = Connection.Instance.IsHana ? "IfNull" : "IsNull";
            return $"Select Cast({fnc}(Nullif({dialect.SetQuote("U_TX_IndIEDest")}, ''), '0') As Int) " +
                   $"From {dialect.MakeFullTableName(_companySource.CompanyDb, "OCRD")} " +
                   $"Where {dialect.SetQuote("CardCode")} = '{doc.CardCode.Replace("'", "''")}'";
        }

        // indFinal informed on the document, else on the partner (U_TX_IndFinal); Padrao when none.
        private IndicadorFinalEnum GetIndicadorFinal(Document doc)
        {
            try
            {
                var dialect = SqlDialectFactory.Generator;
                string valor = null;

                if (ExistColumnInSboTable(doc.TableName, "U_TX_IndFinal"))
                {
                    valor = Connection.Instance.SqlExecuteScalar<string>(
                        $"Select {dialect.SetQuote("U_TX_IndFinal")} From {dialect.MakeFullTableName(_companySource.CompanyDb, doc.TableName)} " +
                        $"Where {dialect.SetQuote("DocEntry")} = {doc.DocEntry}");
                }

                if (string.IsNullOrWhiteSpace(valor) && ExistColumnInSboTable("OCRD", "U_TX_IndFinal"))
                {
                    valor = Connection.Instance.SqlExecuteScalar<string>(
                        $"Select {dialect.SetQuote("U_TX_IndFinal")} From {dialect.MakeFullTableName(_companySource.CompanyDb, "OCRD")} " +
                        $"Where {dialect.SetQuote("CardCode")} = '{doc.CardCode.Replace("'", "''")}'");
                }

                switch ((valor ?? string.Empty).Trim())
                {
                    case "0": return IndicadorFinalEnum.Normal;
                    case "1": return IndicadorFinalEnum.ConsumidorFinal;
                    default: return IndicadorFinalEnum.Padrao;
                }
            }
            catch
            {
                return IndicadorFinalEnum.Padrao;
            }
        }

        // Government buyer (gCompraGov): U_TX_TpEnteGov of the partner (1 União, 2 Estado, 3 DF, 4 Município).
        private TipoEnteGovernamentalEnum ObterTipoEnteGovernamental(Document doc)
        {
            if (!_existeCampoTipoEnteGovernamental)
                return TipoEnteGovernamentalEnum.Nenhum;

            var dialect = SqlDialectFactory.Generator;
            var fnc = Connection.Instance.IsHana ? "IfNull" : "IsNull";
            var valor = Connection.Instance.SqlExecuteScalar<double>(
                $"Select {fnc}({dialect.SetQuote(_fieldTipoEnteGovernamental.Name)}, 0) From {dialect.MakeFullTableName(_companySource.CompanyDb, "OCRD")} " +
                $"Where {dialect.SetQuote("CardCode")} = '{doc.CardCode.Replace("'", "''")}'");

            return (TipoEnteGovernamentalEnum)(int)valor;
        }

        // Sales documents (money comes in); purchases are the other way.
        private bool TypeDocumentIsOut()
        {
            return DocumentObjectType.GetDocTransactionType(_doc.ObjType) == eTransactionType.Sales;
        }
    }
}
