/*
 * Maps one row of LogDoCadastroDfe: the class and property name of one change with its old and new
 * values as text, plus an Objeto column, linked to a log entry by LogId.
 * Extensoes.PropriedadePublicaDiferente creates these objects, filling Classe, Campo, ValorAntigo
 * and ValorNovo only, and LogDoLayoutDfe reads them back into LogsDoCadastro by LogId. Values sit
 * in TableAdapterField objects named by FieldsName.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao.Log
{
    public class LogDoCadastro : TableAdapter
    {
        public struct Definition
        {
            /// <summary>
            /// The table name carries a Dfe suffix that the class name does not, so queries target
            /// LogDoCadastroDfe.
            /// </summary>
            public static readonly string TableName = "LogDoCadastroDfe";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string LogId = "LogId";
            public static readonly string Classe = "Classe";
            public static readonly string Objeto = "Objeto";
            public static readonly string Campo = "Campo";
            public static readonly string ValorAntigo = "ValorAntigo";
            public static readonly string ValorNovo = "ValorNovo";
        }

        private struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string LogId = "Cpodigo do Log";
            public static readonly string Classe = "Classe";
            public static readonly string Objeto = "Objeto";
            public static readonly string Campo = "Campo";
            public static readonly string ValorAntigo = "Valor Antigo";
            public static readonly string ValorNovo = "Valor Novo";
        }

        /// <summary>
        /// Id alone uses the longer overload with the extra arguments.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0,
                true, true);

        private readonly TableAdapterField m_LogId = new TableAdapterField(FieldsName.LogId, FieldsDescription.LogId, DbType.Int64);

        private readonly TableAdapterField m_Classe = new TableAdapterField(FieldsName.Classe, FieldsDescription.Classe, 200);

        private readonly TableAdapterField m_Campo = new TableAdapterField(FieldsName.Campo, FieldsDescription.Campo, 200);

        private readonly TableAdapterField m_Objeto = new TableAdapterField(FieldsName.Objeto, FieldsDescription.Objeto, 200);

        /// <summary>
        /// ValorAntigo and ValorNovo receive ToString() output, so a property that was null on one
        /// side is stored as null here, and a number or date arrives in its current-culture text
        /// form.
        /// </summary>
        private readonly TableAdapterField m_ValorAntigo = new TableAdapterField(FieldsName.ValorAntigo, FieldsDescription.ValorAntigo, 200);

        private readonly TableAdapterField m_ValorNovo = new TableAdapterField(FieldsName.ValorNovo, FieldsDescription.ValorNovo, 200);

        /// <summary>
        /// Field initializers run before the base call, so the seven fields exist by the time the
        /// table name reaches the base.
        /// </summary>
        public LogDoCadastro() : base(Definition.TableName, false)
        {
        }

        public LogDoCadastro(LogDoCadastro pIntegracaoXmlLogDfe) : this()
        {
            // this() prepares the fields before CopyBy gets the source.
            this.CopyBy(pIntegracaoXmlLogDfe);
        }

        /// <summary>
		/// Identificador da tabela(Tipo: INT64)
		/// </summary>
		public long Id
        {
            get
            {
                return m_Id.GetInt64();
            }
            set
            {
                m_Id.Value = value;
            }
        }

        /// <summary>
        /// Identificador do log(Tipo: INT64)
        /// </summary>
        public long LogId
        {
            get
            {
                // PropriedadePublicaDiferente leaves LogId unset, so it has to be assigned before
                // the row can match LogDoLayoutDfe's LogId filter.
                return m_LogId.GetInt64();
            }
            set
            {
                m_LogId.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: Varchar)
		/// </summary>
		public string Classe
        {
            get
            {
                // Set from self.GetType().Name, so it holds the runtime class name without
                // namespace, e.g. LayoutDeImportacaoTagLogDfe.
                return m_Classe.GetString();
            }
            set
            {
                m_Classe.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: Varchar)
		/// </summary>
		public string Campo
        {
            get
            {
                return m_Campo.GetString();
            }
            set
            {
                m_Campo.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: Varchar)
		/// </summary>
		public string Objeto
        {
            get
            {
                // PropriedadePublicaDiferente does not fill Objeto.
                return m_Objeto.GetString();
            }
            set
            {
                m_Objeto.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: Varchar)
		/// </summary>
		public string ValorAntigo
        {
            get
            {
                return m_ValorAntigo.GetString();
            }
            set
            {
                m_ValorAntigo.Value = value;
            }
        }

        /// <summary>
        /// (Tipo: Varchar)
        /// </summary>
        public string ValorNovo
        {
            get
            {
                return m_ValorNovo.GetString();
            }
            set
            {
                m_ValorNovo.Value = value;
            }
        }

    }



}
