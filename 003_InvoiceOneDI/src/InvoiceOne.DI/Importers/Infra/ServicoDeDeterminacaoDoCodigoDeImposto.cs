/*
 * Picks a tax code for one document line by querying the company database directly, building each
 * query in either HANA or SQL Server syntax depending on the connection. Determinar reads the
 * item's ItemClass to choose the 'SI' or 'MI' type. It then walks the TCD1 rules of that type in
 * Priority order, resolves up to five key values per rule, and looks for a TCD2 row whose stored
 * values all match; a match leads to TCD3 and TCD5 for the code valid on the document date. If no
 * rule yields a code, defaults are read from TCD5 (materials only) and OTCD, and a found code then
 * gets CFOP and ICMS CST from OSTC. The constructor must run first, because it records which
 * optional TCD1 columns exist and the later queries depend on those flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.Tipos.Log;
using eTransactionType = Nampula.DI.B1.Documents.eTransactionType;

namespace InvoiceOne.DI.Importers.Infra
{
    /// <summary>
    /// Determinação do código de imposto de uma linha de documento, reproduzindo o SP_InvoiceOne_SetTaxCode.
    ///
    ///  - Descobre se o item é de Material (ItemClass=2) ou Serviço (ItemClass=1).
    ///  - Primeiro procura a REGRA correspondente na tabela de determinação de impostos (OTCD/TCD1/TCD2/TCD3),
    ///    montando os valores das chaves a partir do item, do produto, do parceiro, etc.
    ///  - Se nenhuma regra servir, usa o padrão: para materiais cai, antes do padrão, no TCD5 por utilização
    ///    sem tax code de material; para serviços usa direto o padrão definido no cadastro da tabela.
    /// </summary>
    internal class ServicoDeDeterminacaoDoCodigoDeImposto
    {
        /// <summary>
        /// Shared logger; here it is used only to warn when a rule's key type has no branch in
        /// ObterValorDoCampoChave.
        /// </summary>
        private static readonly TaxOne.Tipos.Log.ILog Log = LogFactory.GetLog<ServicoDeDeterminacaoDoCodigoDeImposto>();

        /// <summary>
        /// Tables whose user fields are read from the database; for any other table name, the
        /// user-field key value comes from parametros.CamposDeUsuario instead. Entries are upper
        /// case and are compared against the upper-cased table name from the rule.
        /// </summary>
        private static readonly string[] TabelasDeCadastroComCampoDeUsuario = new string[] { "OITM", "OITB", "OCRD", "CRD1", "OWHS" };

        /// <summary>
        /// Key-type codes stored in TCD1.KeyFld_n; each one selects which value
        /// ObterValorDoCampoChave produces for that key slot. The sales and purchase BP group types
        /// both read the same OCRD.GroupCode.
        /// </summary>
        private const int CHAVE_PARCEIRO_DE_NEGOCIO = 1;
        private const int CHAVE_ITEM = 2;
        private const int CHAVE_GRUPO_DE_MATERIAL = 3;
        private const int CHAVE_NCM = 5;
        private const int CHAVE_ESTADO_DO_PN = 6;
        private const int CHAVE_GRUPO_DE_ITENS = 9;
        private const int CHAVE_GRUPO_DO_PN_VENDA = 11;
        private const int CHAVE_GRUPO_DO_PN_COMPRA = 12;
        private const int CHAVE_FILIAL = 16;
        private const int CHAVE_CAMPO_DE_USUARIO = 17;
        private const int CHAVE_GRUPO_DE_ORIGEM_DO_PRODUTO = 28;

        /// <summary>
        /// TcdType values used to filter OTCD rows, both for the rules and for the default lookup.
        /// </summary>
        private const string TIPO_DETERMINACAO_ITEM_MATERIAL = "MI";
        private const string TIPO_DETERMINACAO_ITEM_SERVICO = "SI";
        /// <summary>
        /// ItemClass value treated as service; any other value returned for the item is treated as
        /// material.
        /// </summary>
        private const short ITEM_CLASS_SERVICO = 1;

        private readonly string _companyDb;
        private readonly eTransactionType _transType;
        /// <summary>
        /// Chooses the SQL dialect in every query builder: quoted identifiers and IFNULL versus
        /// bracketed names, ISNULL and WITH (NOLOCK).
        /// </summary>
        private readonly bool _isHana;
        /// <summary>
        /// Set once in the constructor. When false, the key-4 or key-5 columns are replaced by
        /// literals in ObterRegrasDeDeterminacao and left out of the filter in
        /// ObterCombinacaoDeValores.
        /// </summary>
        private readonly bool _existeKeyFld4;
        private readonly bool _existeKeyFld5;

        public ServicoDeDeterminacaoDoCodigoDeImposto(string companyDb, eTransactionType transType)
        {
            _companyDb = companyDb;
            _transType = transType;
            // Must be assigned before ObterColunasDaTcd1 runs, because that catalog query also
            // branches on the dialect.
            _isHana = Nampula.DI.Connection.Instance.IsHana;

            // As colunas KeyFld_4 e KeyFld_5 do TCD1 podem não existir no banco.
            List<string> colunasDaTcd1 = ObterColunasDaTcd1();
            // List.Contains is case-sensitive, so the catalog must report the names with exactly
            // this spelling.
            _existeKeyFld4 = colunasDaTcd1.Contains("KeyFld_4");
            _existeKeyFld5 = colunasDaTcd1.Contains("KeyFld_5");
        }

        /// <summary>
        /// Determina o código de imposto para a linha informada.
        /// Retorna <c>null</c> quando nem a regra nem o padrão são encontrados — nesse caso a linha não recebe código.
        /// </summary>
        public ResultadoDaDeterminacaoDoImposto Determinar(ParametrosDaDeterminacaoDoImposto parametros)
        {
            string tipoDeDeterminacao = ObterTipoDeDeterminacao(parametros.ItemCode);

            // Rules are tried first; the defaults are consulted only when no rule produced a row
            // with a non-blank TaxCode.
            ResultadoDaDeterminacaoDoImposto resultado =
                DeterminarPelasRegras(parametros, tipoDeDeterminacao) ?? DeterminarPeloPadrao(parametros, tipoDeDeterminacao);

            // A default can come back as a row with a blank TaxCode, for example an unset OTCD
            // default column, so a blank code is treated the same as no row.
            if (resultado == null || string.IsNullOrWhiteSpace(resultado.TaxCode))
            {
                return null;
            }

            // CFOP and CST are filled only after a code is known, since OSTC is looked up by that
            // code.
            PreencherCfopECstDeIcms(resultado, parametros.ItemCode);
            return resultado;
        }

        #region Tipo de determinação (Material x Serviço)

        /// <summary>
        /// Reads OITM.ItemClass for the item. A value equal to ITEM_CLASS_SERVICO maps to 'SI' and
        /// every other value maps to 'MI'; for example, ItemClass 2 gives 'MI'.
        /// </summary>
        private string ObterTipoDeDeterminacao(string itemCode)
        {
            /* OITM-LITE-ACCESS */ string sql = _isHana
                ? "SELECT \"ItemClass\" FROM \"" + _companyDb + "\".OITM WHERE \"ItemCode\" = '" + Sql(itemCode) + "'"
                : "SELECT ItemClass FROM [" + _companyDb + "]..OITM WITH (NOLOCK) WHERE ItemCode = '" + Sql(itemCode) + "'";

            short itemClass = Nampula.DI.Connection.Instance.SqlExecuteScalar<short>(sql, null);
            return itemClass == ITEM_CLASS_SERVICO ? TIPO_DETERMINACAO_ITEM_SERVICO : TIPO_DETERMINACAO_ITEM_MATERIAL;
        }

        #endregion

        #region Determinação pela tabela de determinação de impostos

        /// <summary>
        /// Rules arrive ordered by Priority. The first rule that both matches a TCD2 combination
        /// and yields a non-blank TaxCode for the date wins. A rule that matches but has no valid
        /// code falls through to the next rule; if no rule succeeds, the result is null.
        /// </summary>
        private ResultadoDaDeterminacaoDoImposto DeterminarPelasRegras(ParametrosDaDeterminacaoDoImposto parametros, string tipoDeDeterminacao)
        {
            DataTable regras = ObterRegrasDeDeterminacao(tipoDeDeterminacao);

            foreach (DataRow regra in regras.Rows)
            {
                string[] valoresDasChaves = ObterValoresDasChavesDaRegra(regra, parametros);
                // One TCD2 lookup per rule, using the rule's TCD1 AbsId and the resolved key
                // values.
                int combinacaoId = ObterCombinacaoDeValores(regra.Field<int>("AbsId"), valoresDasChaves);

                // A result of 0 is read as no combination of this rule matching the line's values.
                if (combinacaoId == 0)
                {
                    continue;
                }

                // Services read TaxCode from TCD3 alone; materials also need the TCD5 row for the
                // line's usage code, which supplies ExpTaxCode too.
                ResultadoDaDeterminacaoDoImposto resultado = tipoDeDeterminacao == TIPO_DETERMINACAO_ITEM_SERVICO
                    ? ObterCodigoDeImpostoDeServico(combinacaoId, parametros.DataDoDocumento)
                    : ObterCodigoDeImpostoDeMaterial(combinacaoId, parametros.Utilizacao, parametros.DataDoDocumento);

                if (resultado != null && !string.IsNullOrWhiteSpace(resultado.TaxCode))
                {
                    return resultado;
                }
            }

            return null;
        }

        /// <summary>
        /// Services go straight to the OTCD default. Materials first try the TCD5 row that has no
        /// Tcd3Id for their usage and transaction side, and fall back to OTCD only when that row is
        /// missing or its code is blank.
        /// </summary>
        private ResultadoDaDeterminacaoDoImposto DeterminarPeloPadrao(ParametrosDaDeterminacaoDoImposto parametros, string tipoDeDeterminacao)
        {
            if (tipoDeDeterminacao == TIPO_DETERMINACAO_ITEM_SERVICO)
            {
                return ObterCodigoDeImpostoPadrao(tipoDeDeterminacao);
            }

            // Para materiais, antes do padrão global da tabela de determinação tenta-se a configuração da utilização.
            ResultadoDaDeterminacaoDoImposto resultadoDaUtilizacao = ObterCodigoDeImpostoPadraoDeMaterial(parametros.Utilizacao);

            if (resultadoDaUtilizacao != null && !string.IsNullOrWhiteSpace(resultadoDaUtilizacao.TaxCode))
            {
                return resultadoDaUtilizacao;
            }

            return ObterCodigoDeImpostoPadrao(tipoDeDeterminacao);
        }

        /// <summary>
        /// Returns one row per TCD1 rule of the given type, with fixed aliases KeyFld_1..5,
        /// Table1..5 and Field1..5. Nulls are turned into 0 or an empty string so that the later
        /// Field&lt;int&gt; and ToString calls get values.
        /// </summary>
        private DataTable ObterRegrasDeDeterminacao(string tipoDeDeterminacao)
        {
            // When KeyFld_4 or KeyFld_5 is absent, the literals 0 and '' are selected in their
            // place, so every row still has all five slots that ObterValoresDasChavesDaRegra reads
            // unconditionally.
            string keyFld4 = _existeKeyFld4 ? (_isHana ? "IFNULL(T1.\"KeyFld_4\", 0)" : "ISNULL(T1.KeyFld_4, 0)") : "0";
            string keyFld5 = _existeKeyFld5 ? (_isHana ? "IFNULL(T1.\"KeyFld_5\", 0)" : "ISNULL(T1.KeyFld_5, 0)") : "0";
            string tableKey4 = _existeKeyFld4 ? (_isHana ? "IFNULL(T1.\"UDFTable_4\", '')" : "ISNULL(T1.UDFTable_4, '')") : "''";
            string fieldKey4 = _existeKeyFld4 ? (_isHana ? "IFNULL(T1.\"UDFAlias_4\", '')" : "ISNULL(T1.UDFAlias_4, '')") : "''";
            string tableKey5 = _existeKeyFld5 ? (_isHana ? "IFNULL(T1.\"UDFTable_5\", '')" : "ISNULL(T1.UDFTable_5, '')") : "''";
            string fieldKey5 = _existeKeyFld5 ? (_isHana ? "IFNULL(T1.\"UDFAlias_5\", '')" : "ISNULL(T1.UDFAlias_5, '')") : "''";

            /* OTCDTCD1_LITE_ACCESS */ string sql;

            if (_isHana)
            {
                sql = "SELECT T1.\"AbsId\", IFNULL(T1.\"KeyFld_1\", 0) AS \"KeyFld_1\", IFNULL(T1.\"KeyFld_2\", 0) AS \"KeyFld_2\", IFNULL(T1.\"KeyFld_3\", 0) AS \"KeyFld_3\", " + keyFld4 + " AS \"KeyFld_4\", " + keyFld5 + " AS \"KeyFld_5\", " +
                      "IFNULL(T1.\"UDFTable_1\", '') AS \"Table1\", IFNULL(T1.\"UDFAlias_1\", '') AS \"Field1\", IFNULL(T1.\"UDFTable_2\", '') AS \"Table2\", IFNULL(T1.\"UDFAlias_2\", '') AS \"Field2\", IFNULL(T1.\"UDFTable_3\", '') AS \"Table3\", IFNULL(T1.\"UDFAlias_3\", '') AS \"Field3\", " +
                      tableKey4 + " AS \"Table4\", " + fieldKey4 + " AS \"Field4\", " + tableKey5 + " AS \"Table5\", " + fieldKey5 + " AS \"Field5\" " +
                      "FROM \"" + _companyDb + "\".OTCD T0 INNER JOIN \"" + _companyDb + "\".TCD1 T1 ON T1.\"TcdId\" = T0.\"AbsId\" " +
                      "WHERE T0.\"TcdType\" = '" + tipoDeDeterminacao + "' ORDER BY T1.\"Priority\"";
            }
            else
            {
                // Same columns and ordering as the HANA branch, in SQL Server syntax;
                // tipoDeDeterminacao is only ever one of the two constants.
                sql = "SELECT T1.AbsId, ISNULL(T1.KeyFld_1, 0) AS KeyFld_1, ISNULL(T1.KeyFld_2, 0) AS KeyFld_2, ISNULL(T1.KeyFld_3, 0) AS KeyFld_3, " + keyFld4 + " AS KeyFld_4, " + keyFld5 + " AS KeyFld_5, " +
                      "ISNULL(T1.UDFTable_1, '') AS Table1, ISNULL(T1.UDFAlias_1, '') AS Field1, ISNULL(T1.UDFTable_2, '') AS Table2, ISNULL(T1.UDFAlias_2, '') AS Field2, ISNULL(T1.UDFTable_3, '') AS Table3, ISNULL(T1.UDFAlias_3, '') AS Field3, " +
                      tableKey4 + " AS Table4, " + fieldKey4 + " AS Field4, " + tableKey5 + " AS Table5, " + fieldKey5 + " AS Field5 " +
                      "FROM [" + _companyDb + "]..OTCD T0 WITH (NOLOCK) INNER JOIN [" + _companyDb + "]..TCD1 T1 WITH (NOLOCK) ON T1.TcdId = T0.AbsId " +
                      "WHERE T0.TcdType = '" + tipoDeDeterminacao + "' ORDER BY T1.Priority";
            }

            return Nampula.DI.Connection.Instance.SqlServerQuery(sql, null);
        }

        /// <summary>
        /// Resolves the five key slots in order, storing slot i at index i-1. The array is later
        /// matched position by position against TCD2's KeyFld_i_V values.
        /// </summary>
        private string[] ObterValoresDasChavesDaRegra(DataRow regra, ParametrosDaDeterminacaoDoImposto parametros)
        {
            string[] valores = new string[5];

            for (int i = 1; i <= 5; i++)
            {
                valores[i - 1] = ObterValorDoCampoChave(
                    regra.Field<int>(string.Format("KeyFld_{0}", i)),
                    regra[string.Format("Table{0}", i)].ToString(),
                    regra[string.Format("Field{0}", i)].ToString(),
                    parametros);
            }

            return valores;
        }

        /// <summary>
        /// Turns one key type into the string that is compared with TCD2. Types that need no lookup
        /// return at once; the others set sql and fall through to one scalar query at the end.
        /// Blank results become '0', matching how ObterCombinacaoDeValores maps empty TCD2 values.
        /// Example: with CHAVE_ESTADO_DO_PN and a BP whose State2 is empty, the result is '0',
        /// which matches a TCD2 value that is null or empty.
        /// </summary>
        private string ObterValorDoCampoChave(int tipoDaChave, string tabela, string campo, ParametrosDaDeterminacaoDoImposto parametros)
        {
            string sql = null;

            switch (tipoDaChave)
            {
                // Unused slot; '0' only matches a TCD2 value that is null, empty or '0'.
                case 0: // Sem chave
                    return "0";
                case CHAVE_PARCEIRO_DE_NEGOCIO:
                    return ValorOuZero(parametros.CardCode);
                case CHAVE_ITEM:
                    return ValorOuZero(parametros.ItemCode);
                case CHAVE_GRUPO_DE_MATERIAL:
                    /* OITM-LITE-ACCESS */ sql = MontarConsultaDoItem("MatGrp", parametros.ItemCode);
                    break;
                case CHAVE_NCM:
                    /* OITM-LITE-ACCESS */ sql = MontarConsultaDoItem("NCMCode", parametros.ItemCode);
                    break;
                case CHAVE_ESTADO_DO_PN:
                    /* OCRD-LITE-ACCESS */ sql = MontarConsultaDoParceiro("State2", parametros.CardCode);
                    break;
                case CHAVE_GRUPO_DE_ITENS:
                    /* OITM-LITE-ACCESS */ sql = MontarConsultaDoItem("ItmsGrpCod", parametros.ItemCode);
                    break;
                case CHAVE_GRUPO_DO_PN_VENDA:
                case CHAVE_GRUPO_DO_PN_COMPRA:
                    /* OCRD-LITE-ACCESS */ sql = MontarConsultaDoParceiro("GroupCode", parametros.CardCode);
                    break;
                case CHAVE_FILIAL:
                    // BplId is compared through its ToString text, so the stored TCD2 value must
                    // be the same text; for example, 3 becomes '3'.
                    return parametros.BplId.ToString();
                case CHAVE_CAMPO_DE_USUARIO:
                    return ObterValorDoCampoDeUsuario(tabela, campo, parametros);
                // Gets the group code from OPSC by joining it on the item's ProductSrc.
                case CHAVE_GRUPO_DE_ORIGEM_DO_PRODUTO:
                    /* OITM-LITE-ACCESS */ sql = _isHana
                        ? "SELECT T0.\"GroupCode\" FROM \"" + _companyDb + "\".OPSC T0 INNER JOIN \"" + _companyDb + "\".OITM T1 ON T0.\"Code\" = T1.\"ProductSrc\" WHERE T1.\"ItemCode\" = '" + Sql(parametros.ItemCode) + "'"
                        : "SELECT T0.GroupCode FROM [" + _companyDb + "]..OPSC T0 WITH (NOLOCK) INNER JOIN [" + _companyDb + "]..OITM T1 WITH (NOLOCK) ON T0.Code = T1.ProductSrc WHERE T1.ItemCode = '" + Sql(parametros.ItemCode) + "'";
                    break;
                default:
                    // Unknown key types are logged and given '0', so the rule can only match
                    // combinations that leave that slot empty.
                    Log.WarnFormat("[Determinação de imposto] Tipo de campo-chave [{0}] não suportado. O campo será desconsiderado.", tipoDaChave);
                    return "0";
            }

            // Shared by every branch that set sql; a blank scalar result becomes '0'.
            return ValorOuZero(Nampula.DI.Connection.Instance.SqlExecuteScalar<string>(sql, null));
        }

        /// <summary>
        /// Selects one OITM column for the item. The column name is inserted as given, while the
        /// item code has its quotes doubled by Sql.
        /// </summary>
        private string MontarConsultaDoItem(string coluna, string itemCode)
        {
            /* OITM-LITE-ACCESS */ if (!_isHana)
            {
                return "SELECT " + coluna + " FROM [" + _companyDb + "]..OITM WITH (NOLOCK) WHERE ItemCode = '" + Sql(itemCode) + "'";
            }

            return "SELECT \"" + coluna + "\" FROM \"" + _companyDb + "\".OITM WHERE \"ItemCode\" = '" + Sql(itemCode) + "'";
        }

        /// <summary>
        /// Same as MontarConsultaDoItem, but reads an OCRD column for the business partner.
        /// </summary>
        private string MontarConsultaDoParceiro(string coluna, string cardCode)
        {
            /* OCRD-LITE-ACCESS */ if (!_isHana)
            {
                return "SELECT " + coluna + " FROM [" + _companyDb + "]..OCRD WITH (NOLOCK) WHERE CardCode = '" + Sql(cardCode) + "'";
            }

            return "SELECT \"" + coluna + "\" FROM \"" + _companyDb + "\".OCRD WHERE \"CardCode\" = '" + Sql(cardCode) + "'";
        }

        /// <summary>
        /// For a table outside the list, or a null table, the value comes from the caller's user
        /// fields. It first takes an entry with the same field and the same table (or any table
        /// when tabela is empty), then any entry with the same field. Example: tabela 'RDR1' and
        /// campo 'X' pick an entry with Tabela 'RDR1' and Campo 'X' if there is one, else the first
        /// entry with Campo 'X'; with no entry the value is '0'.
        /// </summary>
        private string ObterValorDoCampoDeUsuario(string tabela, string campo, ParametrosDaDeterminacaoDoImposto parametros)
        {
            if (!TabelasDeCadastroComCampoDeUsuario.Contains(tabela?.ToUpperInvariant()))
            {
                return ValorOuZero(
                    (parametros.CamposDeUsuario?.FirstOrDefault(c => c.Campo == campo && (c.Tabela == tabela || string.IsNullOrEmpty(tabela))) ??
                     parametros.CamposDeUsuario?.FirstOrDefault(c => c.Campo == campo))?.Valor);
            }

            // Passes the upper-cased name so the switch matches however TCD1 spelled the table.
            string sql = MontarConsultaDoCampoDeUsuarioDeCadastro(tabela.ToUpperInvariant(), campo, parametros);

            // MontarConsultaDoCampoDeUsuarioDeCadastro returns null only for names outside its
            // switch.
            if (string.IsNullOrEmpty(sql))
            {
                return "0";
            }

            return ValorOuZero(Nampula.DI.Connection.Instance.SqlExecuteScalar<string>(sql, null));
        }

        /// <summary>
        /// Builds a query for column U_ plus campo on the record tied to the line: the item, the
        /// item's group through OITM, the BP, the BP's CRD1 address row filtered by Endereco and
        /// AdresType 'S', or the warehouse. The U_ prefix is added here, so the alias in TCD1 is
        /// used without it.
        /// </summary>
        private string MontarConsultaDoCampoDeUsuarioDeCadastro(string tabela, string campo, ParametrosDaDeterminacaoDoImposto parametros)
        {
            switch (tabela)
            {
                case "OITM":
                    /* OITM-LITE-ACCESS */ return _isHana
                        ? "SELECT \"U_" + campo + "\" FROM \"" + _companyDb + "\".OITM WHERE \"ItemCode\" = '" + Sql(parametros.ItemCode) + "'"
                        : "SELECT U_" + campo + " FROM [" + _companyDb + "]..OITM WITH (NOLOCK) WHERE ItemCode = '" + Sql(parametros.ItemCode) + "'";
                case "OITB":
                    /* OITB-LITE-ACCESS */ return _isHana
                        ? "SELECT T0.\"U_" + campo + "\" FROM \"" + _companyDb + "\".OITB T0 INNER JOIN \"" + _companyDb + "\".OITM T1 ON T0.\"ItmsGrpCod\" = T1.\"ItmsGrpCod\" WHERE T1.\"ItemCode\" = '" + Sql(parametros.ItemCode) + "'"
                        : "SELECT T0.U_" + campo + " FROM [" + _companyDb + "]..OITB T0 WITH (NOLOCK) INNER JOIN [" + _companyDb + "]..OITM T1 WITH (NOLOCK) ON T0.ItmsGrpCod = T1.ItmsGrpCod WHERE T1.ItemCode = '" + Sql(parametros.ItemCode) + "'";
                case "OCRD":
                    /* OCRD-LITE-ACCESS */ return _isHana
                        ? "SELECT \"U_" + campo + "\" FROM \"" + _companyDb + "\".OCRD WHERE \"CardCode\" = '" + Sql(parametros.CardCode) + "'"
                        : "SELECT U_" + campo + " FROM [" + _companyDb + "]..OCRD WITH (NOLOCK) WHERE CardCode = '" + Sql(parametros.CardCode) + "'";
                case "CRD1":
                    /* LITE-ACCESS */ return _isHana
                        ? "SELECT \"U_" + campo + "\" FROM \"" + _companyDb + "\".CRD1 WHERE \"CardCode\" = '" + Sql(parametros.CardCode) + "' AND \"Address\" = '" + Sql(parametros.Endereco) + "' AND \"AdresType\" = 'S'"
                        : "SELECT U_" + campo + " FROM [" + _companyDb + "]..CRD1 WITH (NOLOCK) WHERE CardCode = '" + Sql(parametros.CardCode) + "' AND Address = '" + Sql(parametros.Endereco) + "' AND AdresType = 'S'";
                case "OWHS":
                    /* OWHS-LITE-ACCESS */ return _isHana
                        ? "SELECT \"U_" + campo + "\" FROM \"" + _companyDb + "\".OWHS WHERE \"WhsCode\" = '" + Sql(parametros.WhsCode) + "'"
                        : "SELECT U_" + campo + " FROM [" + _companyDb + "]..OWHS WITH (NOLOCK) WHERE WhsCode = '" + Sql(parametros.WhsCode) + "'";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds a TCD2 query for the rule that requires each present key slot's stored value,
        /// with null or empty treated as '0', to equal the resolved value, and returns the matching
        /// AbsId. Example: values ['C001','0','0','0','0'] match a row with KeyFld_1_V 'C001' and
        /// the other slots null or empty.
        /// </summary>
        private int ObterCombinacaoDeValores(int regraId, string[] valoresDasChaves)
        {
            string adicional = string.Empty;

            for (int i = 1; i <= 5; i++)
            {
                // Slots 4 and 5 are left out of the filter when their TCD1 columns do not exist,
                // so only the first three keys decide the match.
                if ((i == 4 && !_existeKeyFld4) || (i == 5 && !_existeKeyFld5))
                {
                    continue;
                }

                // Quotes are doubled because the value is placed inside a quoted literal in the
                // query.
                string valor = Sql(valoresDasChaves[i - 1]);

                adicional += _isHana
                    ? string.Format(" AND IFNULL(NULLIF(T2.\"KeyFld_{0}_V\", ''), '0') = '{1}'", i, valor)
                    : string.Format(" AND ISNULL(NULLIF(T2.KeyFld_{0}_V, ''), '0') = '{1}'", i, valor);
            }

            string sql = _isHana
                ? string.Format("SELECT T2.\"AbsId\" FROM \"{0}\".TCD2 T2 WHERE T2.\"Tcd1Id\" = {1}{2}", _companyDb, regraId, adicional)
                : string.Format("SELECT T2.AbsId FROM [{0}]..TCD2 T2 WITH (NOLOCK) WHERE T2.Tcd1Id = {1}{2}", _companyDb, regraId, adicional);

            /* OTCDTCD1_LITE_ACCESS */ return Nampula.DI.Connection.Instance.SqlExecuteScalar<int>(sql, null);
        }

        /// <summary>
        /// Returns TaxCode and ExpTaxCode from the TCD5 row for this usage under a TCD3 row of the
        /// combination whose validity covers the document date. A null EfctFrom or EfctTo is
        /// replaced by the date itself, so a missing bound always passes. Dates are written as
        /// yyyy-MM-dd on HANA and yyyyMMdd on SQL Server.
        /// </summary>
        private ResultadoDaDeterminacaoDoImposto ObterCodigoDeImpostoDeMaterial(int combinacaoId, int utilizacao, DateTime dataDoDocumento)
        {
            /* OTCDTCD1_LITE_ACCESS */ string sql = _isHana
                ? "SELECT T5.\"TaxCode\", T5.\"ExpTaxCode\" FROM \"" + _companyDb + "\".TCD3 T3 INNER JOIN \"" + _companyDb + "\".TCD5 T5 ON T5.\"Tcd3Id\" = T3.\"AbsId\" " +
                  string.Format("WHERE T3.\"Tcd2Id\" = {0} AND T5.\"UsageCode\" = {1} ", combinacaoId, utilizacao) +
                  "AND IFNULL(T3.\"EfctFrom\", '" + DataHana(dataDoDocumento) + "') <= '" + DataHana(dataDoDocumento) + "' AND IFNULL(T3.\"EfctTo\", '" + DataHana(dataDoDocumento) + "') >= '" + DataHana(dataDoDocumento) + "'"
                : "SELECT T5.TaxCode, T5.ExpTaxCode FROM [" + _companyDb + "]..TCD3 T3 WITH (NOLOCK) INNER JOIN [" + _companyDb + "]..TCD5 T5 WITH (NOLOCK) ON T5.Tcd3Id = T3.AbsId " +
                  string.Format("WHERE T3.Tcd2Id = {0} AND T5.UsageCode = {1} ", combinacaoId, utilizacao) +
                  "AND ISNULL(T3.EfctFrom, '" + DataSqlServer(dataDoDocumento) + "') <= '" + DataSqlServer(dataDoDocumento) + "' AND ISNULL(T3.EfctTo, '" + DataSqlServer(dataDoDocumento) + "') >= '" + DataSqlServer(dataDoDocumento) + "'";

            return ConverterEmResultado(sql);
        }

        /// <summary>
        /// Uses the same date window as for materials, but TaxCode comes from TCD3 itself.
        /// ExpTaxCode is an empty literal so that ConverterEmResultado finds both columns.
        /// </summary>
        private ResultadoDaDeterminacaoDoImposto ObterCodigoDeImpostoDeServico(int combinacaoId, DateTime dataDoDocumento)
        {
            /* OTCDTCD1_LITE_ACCESS */ string sql = _isHana
                ? "SELECT T3.\"TaxCode\", '' AS \"ExpTaxCode\" FROM \"" + _companyDb + "\".TCD3 T3 " +
                  string.Format("WHERE T3.\"Tcd2Id\" = {0} ", combinacaoId) +
                  "AND IFNULL(T3.\"EfctFrom\", '" + DataHana(dataDoDocumento) + "') <= '" + DataHana(dataDoDocumento) + "' AND IFNULL(T3.\"EfctTo\", '" + DataHana(dataDoDocumento) + "') >= '" + DataHana(dataDoDocumento) + "'"
                : "SELECT T3.TaxCode, '' AS ExpTaxCode FROM [" + _companyDb + "]..TCD3 T3 WITH (NOLOCK) " +
                  string.Format("WHERE T3.Tcd2Id = {0} ", combinacaoId) +
                  "AND ISNULL(T3.EfctFrom, '" + DataSqlServer(dataDoDocumento) + "') <= '" + DataSqlServer(dataDoDocumento) + "' AND ISNULL(T3.EfctTo, '" + DataSqlServer(dataDoDocumento) + "') >= '" + DataSqlServer(dataDoDocumento) + "'";

            return ConverterEmResultado(sql);
        }

        /// <summary>
        /// Reads the TCD5 row with no Tcd3Id for the usage; Type is 'R' for et_Purchase and 'P' for
        /// every other transaction type.
        /// </summary>
        private ResultadoDaDeterminacaoDoImposto ObterCodigoDeImpostoPadraoDeMaterial(int utilizacao)
        {
            string tipoDaVenda = _transType == eTransactionType.et_Purchase ? "R" : "P";
            /* OTCDTCD1_LITE_ACCESS */ string sql = _isHana
                ? "SELECT T5.\"TaxCode\", T5.\"ExpTaxCode\" FROM \"" + _companyDb + "\".TCD5 T5 " + string.Format("WHERE T5.\"Tcd3Id\" IS NULL AND T5.\"UsageCode\" = {0} AND T5.\"Type\" = '{1}'", utilizacao, tipoDaVenda)
                : "SELECT T5.TaxCode, T5.ExpTaxCode FROM [" + _companyDb + "]..TCD5 T5 WITH (NOLOCK) " + string.Format("WHERE T5.Tcd3Id IS NULL AND T5.UsageCode = {0} AND T5.Type = '{1}'", utilizacao, tipoDaVenda);

            return ConverterEmResultado(sql);
        }

        private ResultadoDaDeterminacaoDoImposto ObterCodigoDeImpostoPadrao(string tipoDeDeterminacao)
        {
            // DftApCode for purchases and DftArCode otherwise; ExpTaxCode is selected as empty so
            // the row fits ConverterEmResultado.
            string coluna = _transType == eTransactionType.et_Purchase ? "DftApCode" : "DftArCode";

            /* OTCDTCD1_LITE_ACCESS */ string sql = _isHana
                ? "SELECT T0.\"" + coluna + "\" AS \"TaxCode\", '' AS \"ExpTaxCode\" FROM \"" + _companyDb + "\".OTCD T0 WHERE T0.\"TcdType\" = '" + tipoDeDeterminacao + "'"
                : "SELECT T0." + coluna + " AS TaxCode, '' AS ExpTaxCode FROM [" + _companyDb + "]..OTCD T0 WITH (NOLOCK) WHERE T0.TcdType = '" + tipoDeDeterminacao + "'";

            return ConverterEmResultado(sql);
        }

        #endregion

        #region CFOP e CST de ICMS derivados do tax group

        /// <summary>
        /// O CFOP e o CST de ICMS da linha são derivados do código de imposto determinado acima.
        /// </summary>
        private void PreencherCfopECstDeIcms(ResultadoDaDeterminacaoDoImposto resultado, string itemCode)
        {
            /* LITE-ACCESS */
            string sql = _isHana
                ? "SELECT T0.\"CfopIn\", T0.\"CfopOut\", T0.\"TaxIcms\" FROM \"" + _companyDb + "\".OSTC T0 WHERE T0.\"Code\" = '" + Sql(resultado.TaxCode) + "'"
                : "SELECT T0.CfopIn, T0.CfopOut, T0.TaxIcms FROM [" + _companyDb + "]..OSTC T0 WITH (NOLOCK) WHERE T0.Code = '" + Sql(resultado.TaxCode) + "'";

            // Only the first row is used; with no OSTC row, Cfop and CstDeIcms stay as they were.
            DataRow row = Nampula.DI.Connection.Instance.SqlServerQuery(sql, null).AsEnumerable().FirstOrDefault();

            if (row == null)
            {
                return;
            }

            // CfopIn is used for any transaction that is not et_Sales, purchases included, and
            // CfopOut for sales; null becomes an empty string.
            resultado.Cfop = _transType != eTransactionType.et_Sales ? row.Field<string>("CfopIn") ?? string.Empty : row.Field<string>("CfopOut") ?? string.Empty;

            string taxIcms = row.Field<string>("TaxIcms") ?? string.Empty;

            // Without TaxIcms the CST is left unset, even though CFOP has already been filled.
            if (string.IsNullOrWhiteSpace(taxIcms))
            {
                return;
            }

            // O CST de ICMS é a origem do produto (OITM.ProductSrc) concatenada com o valor do código de imposto.
            /* OITM-LITE-ACCESS */ string sqlOrigem = _isHana
                ? "SELECT \"ProductSrc\" FROM \"" + _companyDb + "\".OITM WHERE \"ItemCode\" = '" + Sql(itemCode) + "'"
                : "SELECT ProductSrc FROM [" + _companyDb + "]..OITM WITH (NOLOCK) WHERE ItemCode = '" + Sql(itemCode) + "'";

            string grupoDeOrigem = Nampula.DI.Connection.Instance.SqlExecuteScalar<string>(sqlOrigem, null);
            // Example: ProductSrc '0' and TaxIcms '00' give '0.00'; a blank ProductSrc gives just
            // '00'.
            resultado.CstDeIcms = string.IsNullOrWhiteSpace(grupoDeOrigem) ? taxIcms : grupoDeOrigem + "." + taxIcms;
        }

        #endregion

        #region Utilitários

        /// <summary>
        /// Runs the query and maps only its first row, reading the columns named TaxCode and
        /// ExpTaxCode, which every caller's SELECT provides through aliases. No row gives null. A
        /// row with a null TaxCode gives a result that the callers treat as not found.
        /// </summary>
        private ResultadoDaDeterminacaoDoImposto ConverterEmResultado(string query)
        {
            DataRow row = Nampula.DI.Connection.Instance.SqlServerQuery(query, null).AsEnumerable().FirstOrDefault();

            if (row == null)
            {
                return null;
            }

            return new ResultadoDaDeterminacaoDoImposto
            {
                TaxCode = row.Field<string>("TaxCode"),
                ExpTaxCode = row.Field<string>("ExpTaxCode")
            };
        }

        /// <summary>
        /// Lists TCD1's column names from the catalog under the alias name: TABLE_COLUMNS filtered
        /// by schema on HANA, and sys.columns of the company database on SQL Server.
        /// </summary>
        private List<string> ObterColunasDaTcd1()
        {
            string sql = _isHana
                ? "SELECT COLUMN_NAME AS \"name\" FROM TABLE_COLUMNS WHERE SCHEMA_NAME = '" + _companyDb + "' AND TABLE_NAME = 'TCD1'"
                : "SELECT c.name FROM [" + _companyDb + "].sys.columns c INNER JOIN [" + _companyDb + "].sys.objects o ON o.object_id = c.object_id WHERE o.name = 'TCD1'";

            return Nampula.DI.Connection.Instance.SqlServerQuery(sql, null).AsEnumerable().Select(c => c.Field<string>("name")).ToList();
        }

        /// <summary>
        /// Blank values become '0', so they compare equal to TCD2 values that were null or empty.
        /// </summary>
        private static string ValorOuZero(string valor)
        {
            return string.IsNullOrWhiteSpace(valor) ? "0" : valor;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal; null becomes an
        /// empty string.
        /// </summary>
        private static string Sql(string valor)
        {
            return (valor ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Compact date form used in the SQL Server TCD3 validity comparisons.
        /// </summary>
        private static string DataSqlServer(DateTime data)
        {
            return data.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Dashed date form used in the HANA TCD3 validity comparisons.
        /// </summary>
        private static string DataHana(DateTime data)
        {
            return data.ToString("yyyy-MM-dd");
        }

        #endregion
    }
}
