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
    // Referências da NF-e (NFref) e os indicadores do destinatário que vêm do documento do SAP, dos seus documentos
    // referenciados (INV21...), dos seus documentos base e dos campos de usuário U_TX_chaveacesso, U_TX_NaoRefXml,
    // U_TX_IndIEDest, U_TX_IndFinal e U_TX_TpEnteGov.
    public partial class NotaFiscalMapper
    {
        private const string CampoChaveAcessoDoDocumento = "U_ChaveAcesso";

        // Chave de acesso de um documento do SAP: a chave do seu processo de NF-e, senão a chave digitada no documento
        // (U_ChaveAcesso, a chave de uma NF-e recebida).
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

        // Chaves digitadas nas linhas (U_TX_chaveacesso) e as chaves dos documentos base das linhas.
        private void ReferenciarChavesDasLinhasEDocumentosBase()
        {
            foreach (var linha in _notaFiscal.Linhas.Where(c => !string.IsNullOrWhiteSpace(c.ChaveAcessoReferencia)))
                AdicionarReferencia(linha.ChaveAcessoReferencia, linha.BaseType, linha.BaseEntry);

            var bases = _doc.Lines.Where(c => c.BaseEntry > 0 && c.BaseType > 0)
                .Select(c => new { c.BaseType, c.BaseEntry }).Distinct().ToList();

            foreach (var documentoBase in bases)
                AdicionarReferencia(GetChaveAcessoRef(documentoBase.BaseEntry, documentoBase.BaseType), documentoBase.BaseType, documentoBase.BaseEntry);
        }

        // Documentos referenciados do documento do SAP (sua tabela INV21): a chave informada lá ou a chave do
        // documento do SAP referenciado; sem chave, um documento em papel/outro referenciado pelo seu número.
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

        // Toda referência já tem sua chave: uma chave de CT-e (modelo 57/67) vai para refCTe, o modelo é mantido.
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

        // Uma devolução referencia a NF-e do que é devolvido.
        private void PreencheChaveNfeReferenciaDevolucao()
        {
            ReferenciarChavesDasLinhasEDocumentosBase();
        }

        // Uma NF-e complementar (valor, quantidade ou imposto) e uma transferência de imposto referenciam a NF-e que complementam.
        private void PreencheChaveNfeReferenciaComplementoOuTransferenciaImposto()
        {
            ReferenciarChavesDasLinhasEDocumentosBase();

            if (!_notaFiscal.NotaReferenciaLista.Any())
                throw new Exception("NF-e complementar: informe a chave de acesso da NF-e complementada (documento base ou referência do documento).");
        }

        // Um estorno avulso referencia a NF-e que estorna.
        private void PreencheChaveNfeReferenciaEstornoAvulso()
        {
            ReferenciarChavesDasLinhasEDocumentosBase();
        }

        // Outros documentos: as chaves digitadas nas suas linhas.
        private void SetDocummentReference()
        {
            foreach (var linha in _notaFiscal.Linhas.Where(c => !string.IsNullOrWhiteSpace(c.ChaveAcessoReferencia)))
                AdicionarReferencia(linha.ChaveAcessoReferencia, linha.BaseType, linha.BaseEntry);
        }

        // Uma devolução de compra cuja compra entrou como NF-e recebida (DocReceived) referencia essa NF-e.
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

        // Referências marcadas "não referenciar no XML" (U_TX_NaoRefXml = 'Y' na tabela de documentos referenciados).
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

        // indIEDest do destinatário (U_TX_IndIEDest do parceiro: 1, 2 ou 9; 0 quando não informado).
        private string GetQueryIeDestinatario(Document doc)
        {
            var dialect = SqlDialectFactory.Generator;
            var fnc = Connection.Instance.IsHana ? "IfNull" : "IsNull";
            return $"Select Cast({fnc}(Nullif({dialect.SetQuote("U_TX_IndIEDest")}, ''), '0') As Int) " +
                   $"From {dialect.MakeFullTableName(_companySource.CompanyDb, "OCRD")} " +
                   $"Where {dialect.SetQuote("CardCode")} = '{doc.CardCode.Replace("'", "''")}'";
        }

        // indFinal informado no documento, senão no parceiro (U_TX_IndFinal); Padrao quando nenhum.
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

        // Comprador governamental (gCompraGov): U_TX_TpEnteGov do parceiro (1 União, 2 Estado, 3 DF, 4 Município).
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

        // Documentos de venda (o dinheiro entra); as compras são o contrário.
        private bool TypeDocumentIsOut()
        {
            return DocumentObjectType.GetDocTransactionType(_doc.ObjType) == eTransactionType.Sales;
        }
    }
}
