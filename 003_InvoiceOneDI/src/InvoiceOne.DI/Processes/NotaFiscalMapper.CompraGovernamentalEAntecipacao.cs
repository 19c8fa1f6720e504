/*
 * Builds the parts of a fiscal note that cover transport ICMS retention, government purchases,
 * advance notes, intermediary and ISS data, and the list of referenced documents. Everything is
 * written into the shared _notaFiscal, using _doc and database lookups. The government purchase
 * steps share one list: PreencherChavesDFeAnteriorCompraGov merges manual keys with keys resolved
 * from NotaReferenciaLista and pushes them back into that list, and ValidarCompraGovernamental
 * checks whatever ChavesDFeAnteriorCompraGov holds when it runs. CarregarAntecipacao moves
 * referenced keys that the database marks as advance notes from NotaReferenciaLista to
 * NotaReferenciaAntecipacaoLista. Several readers query user fields on the document's table and
 * fall back to a default when the field is flagged absent, the value is empty, or the query fails.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Helpers;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.SalesPersons;
using Nampula.DI.SqlDialects;
using RestSharp;
using RestSharp.Serialization.Json;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services.Description;
using System.Xml.Serialization;
using TaxOne.Dominio;
using TaxOne.Nfe.Sefaz;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {

        /// <summary>
        /// Fills the retTransp group from the note's five retention fields, or clears it when all
        /// of them are zero. Validation runs as soon as any field is non-zero, so a partly filled
        /// group must still carry a CFOP from Consts.CfopsServicoDeTransporte or it throws.
        /// </summary>
        private void PreencherRetencaoTransporte()
        {
            #region Validar dados

            //Caso entre o if abaixo, os campos estão vazios e nao preenche o grupo retTransp
            if (this._notaFiscal.ValorDoServicoRetencaoTransporte == 0 && this._notaFiscal.BCRetencaoTransporte == 0 && this._notaFiscal.CfopRetencaoTransporte == 0 && this._notaFiscal.CodigoMunicipioRetencaoTransporte == 0 && this._notaFiscal.AliquotaRetencaoRetencaoTransporte == 0)
            {
                // An all-zero group sets RetTransp to null and skips every validation below.
                this._notaFiscal.RetTransp = null;
                return;
            }

            //Validações dos campos preenchidos
            if (this._notaFiscal.ValorDoServicoRetencaoTransporte < 0)
            {
                throw new Exception($"Valor do Serviço (retTransp) não pode ser negativo [{this._notaFiscal.ValorDoServicoRetencaoTransporte}].");
            }

            if (this._notaFiscal.BCRetencaoTransporte < 0)
            {
                throw new Exception($"BC da Retenção do ICMS (retTransp) não pode ser negativo [{this._notaFiscal.BCRetencaoTransporte}].");
            }

            if (this._notaFiscal.AliquotaRetencaoRetencaoTransporte < 0 || this._notaFiscal.AliquotaRetencaoRetencaoTransporte > 1000)
            {
                throw new Exception($"Alíquota da Retenção (retTransp) inválido [{this._notaFiscal.AliquotaRetencaoRetencaoTransporte}].");
            }

            // The CFOP is compared as text against the allowed list, so the numeric value goes
            // through ToString before the lookup.
            if (!Models.Consts.CfopsServicoDeTransporte.Contains(this._notaFiscal.CfopRetencaoTransporte.ToString()))
            {
                throw new Exception($"CFOP [{this._notaFiscal.CfopRetencaoTransporte}] não é permitido no grupo retTransp." + " Valores permitidos: " + string.Join(", ", Models.Consts.CfopsServicoDeTransporte));
            }

            #endregion

            // vICMSRet is not read from the document; it is computed from base and rate, with the
            // rate treated as a percentage. For example, a base of 1000 at rate 12 gives 1000 *
            // 0.12 = 120.
            var retencaoImposto = this._notaFiscal.BCRetencaoTransporte * (this._notaFiscal.AliquotaRetencaoRetencaoTransporte / 100);

            this._notaFiscal.RetTransp = new NotaFiscalRetencaoTransp
            {
                vServ = this._notaFiscal.ValorDoServicoRetencaoTransporte,
                vBCRet = this._notaFiscal.BCRetencaoTransporte,
                pICMSRet = this._notaFiscal.AliquotaRetencaoRetencaoTransporte,
                vICMSRet = retencaoImposto,
                CFOP = this._notaFiscal.CfopRetencaoTransporte.To<int>(),
                cMunFG = this._notaFiscal.CodigoMunicipioRetencaoTransporte,
                xMun = this._notaFiscal.CodigoMunicipioRetencaoTransporte == 9999999 ? "EXTERIOR" : null
            };
        }

        /// <summary>
        /// Builds the final list of earlier DFe keys for a government purchase. With no government
        /// entity the list is left as it came. With an operation type that does not require keys,
        /// it is replaced by an empty list. Otherwise manual keys and keys from referenced
        /// documents are joined, blanks dropped and duplicates removed, keeping first-seen order,
        /// and each key is then made a reference of the note.
        /// </summary>
        private void PreencherChavesDFeAnteriorCompraGov()
        {
            if (_notaFiscal.TipoEnteGovernamental == TipoEnteGovernamentalEnum.Nenhum) return;

            if (!ExigeChaveDoDFeAnteriorCompraGov())
            {
                _notaFiscal.ChavesDFeAnteriorCompraGov = new List<string>();
                return;
            }

            var chavesManuais = _notaFiscal.ChavesDFeAnteriorCompraGov ?? new List<string>();
            var chavesDosDocumentos = ObterChavesDosDocumentosReferenciadosCompraGov();

            // Example: manual ["A","B"] and document keys ["B","","C"] give ["A","B","C"].
            _notaFiscal.ChavesDFeAnteriorCompraGov = chavesManuais
                .Concat(chavesDosDocumentos)
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Distinct()
                .ToList();

            // Runs after the merge, so that keys typed manually or found only through a DocEntry
            // lookup also appear in NotaReferenciaLista.
            ReferenciarChavesDoDFeAnteriorCompraGov();
        }

        /// <summary>
        /// Appends a reference for each key not yet present by ChaveAcessoNfe; already referenced
        /// keys are skipped, so a second call adds nothing.
        /// </summary>
        private void ReferenciarChavesDoDFeAnteriorCompraGov()
        {
            foreach (var chave in _notaFiscal.ChavesDFeAnteriorCompraGov)
            {
                var jaReferenciada = _notaFiscal.NotaReferenciaLista.Any(c => c.ChaveAcessoNfe == chave);
                if (jaReferenciada) continue;

                _notaFiscal.NotaReferenciaLista.Add(new NotaFiscalReferencia
                {
                    ChaveAcessoNfe = chave
                });
            }
        }

        /// <summary>
        /// Only the two operation types below require the earlier DFe keys; every other value,
        /// including Nenhum, does not.
        /// </summary>
        private bool ExigeChaveDoDFeAnteriorCompraGov()
        {
            return _notaFiscal.TipoOperacaoGovernamental == TipoOperacaoGovernamentalEnum.RecebimentoDoPagamentoComFornecimentoRealizado ||
                   _notaFiscal.TipoOperacaoGovernamental == TipoOperacaoGovernamentalEnum.FornecimentoComPagamentoRealizado;
        }

        /// <summary>
        /// Collects the access keys of the note's current references. A reference without a key but
        /// with a positive DocEntry has its key looked up through GetChaveAcessoRef using its
        /// ObjType. Only keys exactly 44 characters long are kept, so shorter results and empty
        /// lookups are dropped without error.
        /// </summary>
        private List<string> ObterChavesDosDocumentosReferenciadosCompraGov()
        {
            var chaves = new List<string>();

            foreach (var referencia in _notaFiscal.NotaReferenciaLista)
            {
                var chaveAcesso = referencia.ChaveAcessoNfe;

                if (string.IsNullOrWhiteSpace(chaveAcesso) && referencia.DocEntry > 0)
                {
                    chaveAcesso = GetChaveAcessoRef(referencia.DocEntry, referencia.ObjType);
                }

                if (!string.IsNullOrWhiteSpace(chaveAcesso) && chaveAcesso.Length == 44)
                {
                    chaves.Add(chaveAcesso);
                }
            }

            return chaves;
        }

        /// <summary>
        /// Rejects invalid government purchase data by throwing with a message for the user. It
        /// checks the list in ChavesDFeAnteriorCompraGov as it stands at call time, so merged keys
        /// are validated only if the merge ran first.
        /// </summary>
        private void ValidarCompraGovernamental()
        {
            // Sem ente governamental informado, a nota segue o fluxo padrão sem nenhuma validação do grupo gCompraGov.
            if (_notaFiscal.TipoEnteGovernamental == TipoEnteGovernamentalEnum.Nenhum) return;

            // Quando há ente governamental, as validações obrigatórias do schema passam a ser feitas aqui.
            if (_notaFiscal.Opcoes.IsNfce)
                throw new Exception("Compra governamental: a NFC-e não aceita este grupo. Remova o Tipo de ente governamental do cadastro do Parceiro de Negócio.");

            if (_notaFiscal.TipoOperacaoGovernamental == TipoOperacaoGovernamentalEnum.Nenhum)
                throw new Exception("Compra governamental: informe o Tipo de operação (1 a 4) no Documento.");

            ValidarPercentualRedutorCompraGovernamental();

            var chaves = _notaFiscal.ChavesDFeAnteriorCompraGov ?? new List<string>();

            // At most 99 keys are accepted; 100 or more throws before any single key is checked.
            if (chaves.Count > 99)
                throw new Exception($"Compra governamental: foram informadas {chaves.Count} Chaves do DFe anterior." +
                    " O limite é de 99.");

            foreach (var chave in chaves)
            {
                if (chave.Length != 44)
                    throw new Exception($"Compra governamental: a Chave do DFe anterior [{chave}] tem" +
                        $" {chave.Length} caracteres. A chave de acesso deve ter 44.");

                // The pattern needs 6 digits, then 12 upper-case letters or digits, then 26
                // digits, 44 characters in all. Lower-case letters fail here even though the
                // length check passed.
                if (!Regex.IsMatch(chave, "^[0-9]{6}[A-Z0-9]{12}[0-9]{26}$"))
                    throw new Exception($"Compra governamental: a Chave do DFe anterior [{chave}] não é uma chave de acesso válida.");

                // The two characters at index 20 and 21 hold the model. A key with "55" there
                // passes; a key with "65" throws and names model 65.
                var modelo = chave.Substring(20, 2).To<int>();

                if (modelo != 55)
                    throw new Exception($"Compra governamental: a Chave do DFe anterior [{chave}] é do modelo {modelo}." +
                        " Referencie uma NF-e (modelo 55).");
            }
        }

        /// <summary>
        /// Only the highest redutor across all lines is compared with the 0 to 100 range. Max over
        /// nullable values ignores nulls, so lines without CBS or without a value are skipped. A
        /// null Linhas, or all-null values, returns without any check.
        /// </summary>
        private void ValidarPercentualRedutorCompraGovernamental()
        {
            const int maximo = 100;

            var percentualRedutor = _notaFiscal.Linhas?.Max(c => c.CBS?.ReducaoAliquotaGoverno);
            if (!percentualRedutor.HasValue) return;

            if (percentualRedutor < 0 || percentualRedutor > maximo)
                throw new Exception($"Compra governamental: o Percentual de redução da alíquota é {percentualRedutor}." +
                    " Informe um valor entre 0 e 100.");
        }

        /// <summary>
        /// Reads the recipient's IE indicator with the query from GetQueryIeDestinatario. Any
        /// exception falls back to IndicadorIeEnum.Padrao, so a failing lookup does not stop the
        /// mapping.
        /// </summary>
        private IndicadorIeEnum GetIndicadorIeDestinatario(Nampula.DI.B1.Documents.Document doc)
        {
            try
            {
                var sqlGetIndicadorIeDest = GetQueryIeDestinatario(doc);

                return (IndicadorIeEnum?)Connection.Instance.SqlExecuteScalar<int>(sqlGetIndicadorIeDest) ?? IndicadorIeEnum.Padrao;
            }
            catch
            {
                return IndicadorIeEnum.Padrao;
            }
        }

        /// <summary>
        /// Sets ReferenciaComSigilo from U_TX_SigiloRef only when that field exists. Only "Y" turns
        /// it on; any other value, including empty, turns it off.
        /// </summary>
        private void PreencherDadosDeSigilo()
        {
            if (!_existeCampoSigilo)
                return;

            string campoSigilo = _settService.GetUserFieldValue("U_TX_SigiloRef", _doc.DBName, _doc.TableName, _doc.DocEntry, -1);
            _notaFiscal.Opcoes.ReferenciaComSigilo = campoSigilo == "Y";
        }

        /// <summary>
        /// Reads U_TX_DtCompApur only when the field exists. An empty value leaves
        /// DataCompetenciaApuracaoRetroativa unchanged; a non-empty one is converted with
        /// To&lt;DateTime&gt;.
        /// </summary>
        private void PreencherDataDeCompetenciaApuracaoRetroativa()
        {

            if (!_existeCampoCompetenciaApuracaoRetroativa)
                return;

            string competencia = _settService.GetUserFieldValue("U_TX_DtCompApur", _doc.DBName, _doc.TableName, _doc.DocEntry, -1);

            if (string.IsNullOrEmpty(competencia))
                return;

            _notaFiscal.DataCompetenciaApuracaoRetroativa = competencia.To<DateTime>();
        }

        /// <summary>
        /// Both ISS indicators are reset to 0 first, so they stay 0 when no row matches or the
        /// query throws.
        /// </summary>
        private void PreencherInormacoesDoIss()
        {
            this._notaFiscal.IndicadorDeExigibilidadeIssNfe = 0;
            this._notaFiscal.IndicadorDeIncentivoFiscalNfe = 0;
            try
            {

                var generator = SqlDialectFactory.Generator;
                var fullTableName = generator.MakeFullTableName(this._companySource.CompanyDb, this._doc.TableName);
                // Reads both user fields from the document's own table, filtered by DocEntry and
                // ObjType, with names quoted by the current SQL dialect generator.
                string query = $"Select {generator.SetQuote($"U_TX_IndExiNfe")}, {generator.SetQuote($"U_TX_IndIncentivo")}" +
                               $" From {fullTableName} " +
                               $"Where {generator.SetQuote("DocEntry")} = {this._doc.DocEntry} " +
                               $"And {generator.SetQuote("ObjType")} = {this._doc.ObjType.To<int>()} ";

                var exeExiIss = Connection.Instance.SqlServerQuery(query);

                if (exeExiIss.Rows.Count <= 0)
                {
                    return;
                }

                var rowSel = exeExiIss.Rows[0];
                this._notaFiscal.IndicadorDeExigibilidadeIssNfe = rowSel["U_TX_IndExiNfe"].To<int>();
                this._notaFiscal.IndicadorDeIncentivoFiscalNfe = rowSel["U_TX_IndIncentivo"].To<int>();
            }

            catch (Exception e)
            {
                // Errors are logged at debug level and swallowed, keeping the zeros set above.
                LOG.Debug("Erro ao obter informações do ISS. Erro: [" + e.Message + "].");
            }
        }

        /// <summary>
        /// Fills intermediary data from the document's BP channel. The CNPJ is the channel's TaxId0
        /// with symbols removed, and the name comes from the channel contact, cut to 60 characters.
        /// A missing contact yields an empty name rather than a null.
        /// </summary>
        private void PrencherIntermediario()
        {
            BusinessPartnerFiscalID chfs = B1Helper.GetBusinessPartnerFiscalId(this._doc.BPChCode, this._doc.DBName);
            BusinessPartnerContact cntc = B1Helper.GetAll<BusinessPartnerContact>(this._doc.DBName, new KeyValuePair<string, object>(BusinessPartnerContact.FieldsName.CntctCode, this._doc.BPChCntc)).FirstOrDefault() ?? new BusinessPartnerContact { Name = string.Empty };

            this._notaFiscal.CnpjIntermediador = chfs.TaxId0.NoSimbols();
            this._notaFiscal.IndCadIntermediador = cntc.Name.MaxLength(60);
        }

        /// <summary>
        /// Returns the U_TX_IndInter value as text, or "-1" when NT 2020.006 handling is off, the
        /// user field is absent, or the stored value is null or empty.
        /// </summary>
        private string ObterIndIntermediador()
        {
            if (!this._notaFiscal.Opcoes.DeveConsiderarNt2020006 || !this._existeFieldIndIntermediador)
            {
                return "-1";
            }

            var generator = SqlDialectFactory.Generator;
            var fullTableName = generator.MakeFullTableName(this._companySource.CompanyDb, this._doc.TableName);
            string getIndIntermeQuery = $"Select {generator.SetQuote("U_TX_IndInter")} " +
                                        $"From {fullTableName} " +
                                        $"Where {generator.SetQuote("DocEntry")} = {this._doc.DocEntry} " +
                                        $"And {generator.SetQuote("ObjType")} = {this._doc.ObjType.To<int>()} ";

            string IndInter = Connection.Instance.SqlExecuteScalar<string>(getIndIntermeQuery);

            return IndInter == null || IndInter == string.Empty ? "-1" : IndInter;
        }

        /// <summary>
        /// Only NFC-e documents that have the U_TX_SetEndNfce field can return true, and only when
        /// the stored value is exactly "Y". Unlike DeveDestacarIdFiscalDest, an exception from the
        /// query here reaches the caller.
        /// </summary>
        private bool DeveDestacarEndDest()
        {
            if (!this._notaFiscal.Opcoes.IsNfce || !this._existeFieldSetEnd) return false;


            var generator = SqlDialectFactory.Generator;
            var fullTableName = generator.MakeFullTableName(this._doc.DBName, this._doc.TableName);
            // Filters by DocEntry alone, written as a quoted literal, on the table named from
            // _doc.DBName.
            var getSetEncDest = "Select " + generator.SetQuote("U_TX_SetEndNfce") + " " +
                                "From " + fullTableName + " " +
                                "Where " + generator.SetQuote("DocEntry") + " = '" + this._doc.DocEntry + "' ";

            string setEnd = Connection.Instance.SqlExecuteScalar<string>(getSetEncDest);

            return setEnd == "Y";
        }

        /// <summary>
        /// Same rule as DeveDestacarEndDest, applied to U_TX_SetIdFisNfce, but any query error is
        /// logged at debug level and treated as false.
        /// </summary>
        private bool DeveDestacarIdFiscalDest()
        {
            if (!this._notaFiscal.Opcoes.IsNfce || !this._existeFieldSetIndFisc) return false;

            try
            {
                var generator = SqlDialectFactory.Generator;
                var fullTableName = generator.MakeFullTableName(this._doc.DBName, this._doc.TableName);
                var getSetIndFisc = "Select " + generator.SetQuote("U_TX_SetIdFisNfce") + " " +
                                    "From " + fullTableName + " " +
                                    "Where " + generator.SetQuote("DocEntry") + " = '" + this._doc.DocEntry + "' ";

                string setEnd = Connection.Instance.SqlExecuteScalar<string>(getSetIndFisc);

                return setEnd == "Y";
            }
            catch (Exception e)
            {
                LOG.Debug("Campo de usuário [U_TX_SetIdFisNfce] Não encontrado. Erro: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// For outgoing notes with the tax reform option, moves referenced keys that the database
        /// marks as advance notes out of NotaReferenciaLista and into
        /// NotaReferenciaAntecipacaoLista. Any exception is logged at info level and swallowed, so
        /// mapping goes on with the lists as they stood.
        /// </summary>
        public void CarregarAntecipacao()
        {
            try
            {
                if (!_notaFiscal.Opcoes.ConsiderarNtRefTributaria)
                    return;

                if (_notaFiscal.TipoNf != TipoDocumentoFiscalEnum.Saida)
                    return;

                //Obter chaves dfe de antecipações
                var chavesAcesso = _notaFiscal?.NotaReferenciaLista?.Select(c => c.ChaveAcessoNfe).Where(c => !string.IsNullOrWhiteSpace(c)).Distinct().ToList();
                // An empty key list returns here, which also keeps ObterQuery from building a
                // query with no key rows.
                if (chavesAcesso == null || !chavesAcesso.Any())
                    return;


                var notasAntecipacoes = this.ObterNotasDeAntecipacao(chavesAcesso);
                if (!notasAntecipacoes.Any())
                    return;

                //Adiciona nota de antecipação
                foreach (var notaAntecipacao in notasAntecipacoes)
                {
                    // One entry is added per row returned by ObterNotasDeAntecipacao.
                    this._notaFiscal.NotaReferenciaAntecipacaoLista.Add(new NotaFiscalReferencia()
                    {
                        ChaveAcessoNfe = notaAntecipacao.ChaveAcesso
                    });
                }

                //Remove da lista de referencias
                var chavesAntecipadas = new HashSet<string>(notasAntecipacoes.Select(n => n.ChaveAcesso));
                // Removal uses the same keys, so a moved key remains only in the advance list.
                // References whose key did not match stay where they were.
                _notaFiscal.NotaReferenciaLista.RemoveAll(n => chavesAntecipadas.Contains(n.ChaveAcessoNfe));

            }
            catch (Exception e)
            {
                LOG.InfoFormat($"Erro: {e.Message}");
            }
        }

        /// <summary>
        /// Runs the query from ObterQuery and maps each row to key, Finalidade and Tipo, reading
        /// nulls as empty strings. A failing query is logged with its text and treated like no
        /// rows, returning an empty list.
        /// </summary>
        private List<NotaFiscalFinalidade> ObterNotasDeAntecipacao(List<string> chavesAcesso)
        {
            var lista = new List<NotaFiscalFinalidade>();

            var query = ObterQuery(chavesAcesso);

            DataTable res = new DataTable();

            try
            {
                res = Connection.Instance.SqlServerQuery(query);
            }
            catch (Exception e)
            {
                var msg = $"Erro: {e.Message} :: Query: {query}";
                LOG.InfoFormat(msg);
            }

            if (res.Rows.Count <= 0)
                return lista;

            lista = res.AsEnumerable()
                     .Select(item => new NotaFiscalFinalidade
                     {
                         ChaveAcesso = item.IsNull("chave_acesso") ? string.Empty : item.Field<string>("chave_acesso"),
                         Finalidade = item.IsNull("Finalidade") ? string.Empty : item.Field<string>("Finalidade"),
                         Tipo = item.IsNull("Tipo") ? string.Empty : item.Field<string>("Tipo"),
                     }).ToList();

            //Filtrando somente nota de antecipação
            return lista.Where(c => !string.IsNullOrEmpty(c.ChaveAcesso) &&
                                    c.Finalidade == "6" &&
                                    c.Tipo == "06")
                                .ToList();
        }

        /// <summary>
        /// Builds one query for all keys. The keys form an inline table through UNION ALL, each one
        /// a string literal with single quotes doubled. Each key is matched to an OINV row either
        /// through the Process table's DocEntry or through OINV.U_ChaveAcesso, and the WHERE clause
        /// drops keys that match neither.
        /// </summary>
        private string ObterQuery(List<string> chavesAcesso)
        {
            var nomeTabela = "OINV";
            string query;

            // The HANA branch needs FROM DUMMY in each inline row, plus IFNULL and double-quoted
            // names; the other branch uses brackets, ISNULL and the db..table form.
            if (Connection.Instance.IsHana)
            {
                var unionParts = string.Join(" UNION ALL ",
                                             chavesAcesso.Select(c => $"SELECT '{c.Replace("'", "''")}' AS \"chave_acesso\" FROM DUMMY"));

                // Finalidade is '6' whenever Process has a non-empty TipoDeNotaDeDebito. Otherwise
                // Finalidade and Tipo come from the invoice reached through Process first, then
                // from the invoice found by key.
                query =
                    $"Select c.\"chave_acesso\", " +
                    $"CASE WHEN IFNULL(p.\"TipoDeNotaDeDebito\", '') <> '' THEN '6' ELSE COALESCE(oinv_proc.\"U_TX_finNFe\", oinv_chave.\"U_TX_finNFe\") END AS \"Finalidade\", " +
                    $"COALESCE(NULLIF(p.\"TipoDeNotaDeDebito\", ''), oinv_proc.\"U_TX_tpNFDebito\", oinv_chave.\"U_TX_tpNFDebito\") AS \"Tipo\", " +
                    $"COALESCE(oinv_proc.\"DocEntry\", oinv_chave.\"DocEntry\") AS \"DocEntry\" " +
                    $"From ( {unionParts} ) AS c " +
                    $"Left Join \"Process\" AS p On p.\"KeyNfe\" = c.\"chave_acesso\" " +
                    $"Left Join \"{_entidade.CompanyDb}\".\"{nomeTabela}\" AS oinv_proc On oinv_proc.\"DocEntry\" = p.\"DocEntry\" " +
                    $"Left Join \"{_entidade.CompanyDb}\".\"{nomeTabela}\" AS oinv_chave On oinv_chave.\"U_ChaveAcesso\" = c.\"chave_acesso\" " +
                    $"Where oinv_proc.\"DocEntry\" Is Not Null Or oinv_chave.\"DocEntry\" Is Not Null";
            }
            else
            {
                var unionParts = string.Join(" UNION ALL ",
                                             chavesAcesso.Select(c => $"SELECT '{c.Replace("'", "''")}' AS [chave_acesso]"));

                query =
                    $"Select c.[chave_acesso], " +
                    $"CASE WHEN ISNULL(p.[TipoDeNotaDeDebito], '') <> '' THEN '6' ELSE COALESCE(oinv_proc.[U_TX_finNFe], oinv_chave.[U_TX_finNFe]) END AS [Finalidade], " +
                    $"COALESCE(NULLIF(p.[TipoDeNotaDeDebito], ''), oinv_proc.[U_TX_tpNFDebito], oinv_chave.[U_TX_tpNFDebito]) AS [Tipo], " +
                    $"COALESCE(oinv_proc.[DocEntry], oinv_chave.[DocEntry]) AS [DocEntry] " +
                    $"From ( {unionParts} ) AS c " +
                    $"Left Join [Process] AS p On p.[KeyNfe] = c.[chave_acesso] " +
                    $"Left Join [{_entidade.CompanyDb}]..[{nomeTabela}] AS oinv_proc On oinv_proc.[DocEntry] = p.[DocEntry] " +
                    $"Left Join [{_entidade.CompanyDb}]..[{nomeTabela}] AS oinv_chave On oinv_chave.[U_ChaveAcesso] = c.[chave_acesso] " +
                    $"Where oinv_proc.[DocEntry] Is Not Null Or oinv_chave.[DocEntry] Is Not Null";
            }

            return query;
        }
        /// <summary>
        /// Builds NotaReferenciaLista for the note, starting with the SAP document references.
        /// Notes referencing an ECF, model 1/1A or model 4 stop after that, and notes whose every
        /// reference already carries a key only have their model checked. The rest get keys
        /// according to the kind of note, and then PreencherReferencia adds the base document's
        /// key.
        /// </summary>
        private void PreencheInformacoesReferencia()
        {
            _doc.FillDocumentReferenceList();

            if (_doc.DocumentRefenceList.Any())
            {
                PreencheInformacoesReferenciaDocSap();
            }

            if (this._notaFiscal.Opcoes.IsReferentEcf || this._notaFiscal.Opcoes.IsReferenteModelo1Ou1A || this._notaFiscal.Opcoes.IsReferenteModelo4)
                return;

            var referenciaComChave = this._notaFiscal.NotaReferenciaLista.Where(c => !string.IsNullOrEmpty(c.ChaveAcessoNfe) || !string.IsNullOrEmpty(c.ChaveAcessoCte)).ToList();
            // Example: three references that all carry an NF-e or CT-e key go to
            // VerificarModeloReferencia and return; if one of them lacks a key, the kind-specific
            // filling below runs instead.
            if (DeveVerificarReferenciPorChave(referenciaComChave, this._notaFiscal.NotaReferenciaLista))
            {
                VerificarModeloReferencia();
                return;
            }

            if (this._notaFiscal.Opcoes.IsNfDevolucao)
            {
                PreencheChaveNfeReferenciaDevolucao();
            }
            else if (this._notaFiscal.Opcoes.IsTaxComplOrTransf || this._notaFiscal.Opcoes.IsNfeComplemento)
            {
                PreencheChaveNfeReferenciaComplementoOuTransferenciaImposto();
            }
            else if (this._notaFiscal.Opcoes.IsChargeBack)
            {
                // Chargeback notes reference the key of the process tied to the base document.
                var processData = GetProcessFromBaseDocument(this._doc);

                _notaFiscal.NotaReferenciaLista.Add(new NotaFiscalReferencia()
                {
                    ChaveAcessoNfe = processData.KeyNfe
                });
            }
            else if (this._notaFiscal.Opcoes.IsNfeEstornoAvulso)
            {
                this.PreencheChaveNfeReferenciaEstornoAvulso();
            }
            else
            {
                // Adjustment notes take the return-note keys first and then the regular document
                // references.
                if (_notaFiscal.Opcoes.IsNfeAjuste)
                {
                    PreencheChaveNfeReferenciaDevolucao();
                }

                SetDocummentReference();
            }

            // Runs after every branch that reaches this point, so the base document's key is added
            // after the kind-specific keys.
            PreencherReferencia();
        }

        /// <summary>
        /// Adds the NF-e key of the process behind the first line's base document. The document
        /// needs at least one line, since First throws otherwise. Nothing is added when the line
        /// has no base entry or type, the process is missing or has no key, or the key is already
        /// listed.
        /// </summary>
        private void PreencherReferencia()
        {
            var linha = _doc.Lines.First();

            if (linha.BaseEntry <= 0 || linha.BaseType <= 0)
            {
                return;
            }

            // The process is looked up by company, base document type and base DocEntry. The
            // fallback with an empty key lets the next check return instead of failing on null.
            var process = DBInvOne.GetAll<Process>(
                                   new KeyValuePair<string, object>(Process.FieldsName.CompanyId, this._settingCompany.CompanyId),
                                   new KeyValuePair<string, object>(Process.FieldsName.DocType, linha.BaseType),
                                   new KeyValuePair<string, object>(Process.FieldsName.DocEntry, linha.BaseEntry))
                             .FirstOrDefault() ?? new Process { KeyNfe = string.Empty };

            if (string.IsNullOrEmpty(process.KeyNfe))
            {
                return;
            }

            if (this._notaFiscal.NotaReferenciaLista.Any(c => c.ChaveAcessoNfe == process.KeyNfe))
            {
                return; // a chave já foi carregada na lista, não precisa adicionar novamente
            }

            this._notaFiscal.NotaReferenciaLista.Add(new NotaFiscalReferencia()
            {
                ChaveAcessoNfe = process.KeyNfe,
                ObjType = (eDocumentObjectType)process.DocType
            });
        }

        /// <summary>
        /// True only when both lists have entries and every reference in the note's list has a key,
        /// measured by comparing the keyed count with the full count.
        /// </summary>
        private bool DeveVerificarReferenciPorChave(List<NotaFiscalReferencia> referenciaComChave, List<NotaFiscalReferencia> notaReferenciaLista)
        {
            if (!referenciaComChave.Any() || !notaReferenciaLista.Any())
                return false;

            return referenciaComChave.Count == this._notaFiscal.NotaReferenciaLista.Count;
        }
    }
}
