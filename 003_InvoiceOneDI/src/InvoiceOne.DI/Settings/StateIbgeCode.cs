/*
 * Maps a table of Brazilian states onto the TableAdapter base from Nampula.DI, with one row per
 * state holding a numeric IBGE code, a two-letter abbreviation and a full name. Each property
 * reads and writes one TableAdapterField, and those fields are built from the names in the nested
 * structs. The parameterless constructor passes the table name to the base, turns on InicialValue,
 * sets IbgeCode as InicialFieldName and subscribes a handler. When the base raises
 * OnBeforeLoadValues, that handler fills InicialValues with the seed rows.
 */
using System.Collections.Generic;
using System.Data;
using Nampula.DI;

namespace InvoiceOne.DI.Settings
{
    /// <summary>
    /// Enumera os campos de identificação da tabela no banco de dados.
    /// </summary>
    public class StateIbgeCode : TableAdapter
    {
        #region Table Definition
        /// <summary>
        /// Define as informações da tabela no banco de dados.
        /// </summary>
        public struct Definition
        {
            /// <summary>
            /// The base constructor receives this name, so renaming it changes which table every
            /// instance addresses.
            /// </summary>
            public static readonly string TableName = "StateIbgeCode";
        }

        #endregion

        #region Field Definitions
        /// <summary>
        /// Define as informações do campos da tabela no banco de dados.
        /// </summary>
        public struct FieldsName
        {
            /// <summary>
            /// Each entry here matches its counterpart in FieldsDescription, so both structs must
            /// be edited together to keep names and descriptions aligned.
            /// </summary>
            public static readonly string IbgeCode = "IbgeCode";
            public static readonly string State = "State";
            public static readonly string Name = "Name";
        }

        /// <summary>
        /// Define a descrição do campo no banco de dados.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string IbgeCode = "IbgeCode";
            public static readonly string State = "State";
            public static readonly string Name = "Name";

        }
        #endregion

        #region Definicao dos Campos da Tabela
        /// <summary>
        /// Only this field is declared with DbType.Int32 and extra arguments. The other two pass
        /// just a number, 2 for State and 100 for Name, which fit the two-letter abbreviations and
        /// the names seeded below.
        /// </summary>
        TableAdapterField m_IbgeCode = new TableAdapterField(FieldsName.IbgeCode, FieldsDescription.IbgeCode, DbType.Int32, 2, 0, true, false);
        TableAdapterField m_State = new TableAdapterField(FieldsName.State, FieldsDescription.State, 2);
        TableAdapterField m_Name = new TableAdapterField(FieldsName.Name, FieldsDescription.Name, 100);
        #endregion

        #region Construtores

        public StateIbgeCode()
            : base(Definition.TableName, false)
        {
            // These two assignments and the handler subscription run for every instance, including
            // each seed row built inside the handler.
            base.InicialValue = true;
            base.InicialFieldName = FieldsName.IbgeCode;
            base.OnBeforeLoadValues += new TableAdapterEventHandler(IbgeCode_OnBeforeLoadValues);
        }

        private void IbgeCode_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            // Replaces InicialValues with a new list on each call, so the seed set is never
            // appended twice. There are 27 rows, and each pairs an abbreviation with its code, for
            // example SP with 35.
            InicialValues = new List<TableAdapter>()
            {
                new StateIbgeCode(){State="AC", Name="Acre", IbgeCode=12},
                new StateIbgeCode(){State="AL", Name="Alagoas", IbgeCode=27},
                new StateIbgeCode(){State="AM", Name="Amazonas", IbgeCode=13},
                new StateIbgeCode(){State="AP", Name="Amapá", IbgeCode=16},
                new StateIbgeCode(){State="BA", Name="Bahia", IbgeCode=29},
                new StateIbgeCode(){State="CE", Name="Ceará", IbgeCode=23},
                new StateIbgeCode(){State="DF", Name="Distrito Federal", IbgeCode=53},
                new StateIbgeCode(){State="ES", Name="Espirito Santo", IbgeCode=32},
                new StateIbgeCode(){State="GO", Name="Goiás", IbgeCode=52},
                new StateIbgeCode(){State="MA", Name="Maranhão",IbgeCode=21},
                new StateIbgeCode(){State="MG", Name="Minas Gerais", IbgeCode=31},
                new StateIbgeCode(){State="MS", Name="Mato Grosso do Sul", IbgeCode=50},
                new StateIbgeCode(){State="MT", Name="Mato Grosso", IbgeCode=51},
                new StateIbgeCode(){State="PA", Name="Pará", IbgeCode=15},
                new StateIbgeCode(){State="PB", Name="Paraíba", IbgeCode=25},
                new StateIbgeCode(){State="PE", Name="Pernambuco", IbgeCode=26},
                new StateIbgeCode(){State="PI", Name="Piauí", IbgeCode=22},
                new StateIbgeCode(){State="PR", Name="Paraná", IbgeCode=41},
                new StateIbgeCode(){State="RJ", Name="Rio de Janeiro", IbgeCode=33},
                new StateIbgeCode(){State="RN", Name="Rio Grande do Norte", IbgeCode=24},
                new StateIbgeCode(){State="RO", Name="Rondônia", IbgeCode=11},
                new StateIbgeCode(){State="RR", Name="Roraima", IbgeCode=14},
                new StateIbgeCode(){State="RS", Name="Rio Grande do Sul", IbgeCode=43},
                new StateIbgeCode(){State="SC", Name="Santa Catarina", IbgeCode=42},
                new StateIbgeCode(){State="SE", Name="Sergipe",IbgeCode=28},
                new StateIbgeCode(){State="SP", Name="São Paulo", IbgeCode=35},
                new StateIbgeCode(){State="TO", Name="Tocantins", IbgeCode=17},
            };
        }

        /// <summary>
        /// Construtor deste pojeto.
        /// </summary>
        /// <param name="pIbgeCode">Dados da tabela para criar este projeto.</param>
        public StateIbgeCode(StateIbgeCode pIbgeCode) : this()
        {
            // Runs after this(), so the copy gets the same table name, seed flags and handler as a
            // new instance before CopyBy takes field values from pIbgeCode.
            CopyBy(pIbgeCode);
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Nome do Estado.
        /// </summary>
        public string Name
        {
            // GetString converts the stored field value. The setter stores the string unchanged in
            // Value.
            get { return m_Name.GetString(); }
            set { m_Name.Value = value; }
        }

        /// <summary>
        /// Sigla do Estado.
        /// </summary>
        public string State
        {
            get { return m_State.GetString(); }
            set { m_State.Value = value; }
        }

        /// <summary>
        /// Código do ibge do estado.
        /// </summary>
        public int IbgeCode
        {
            // GetInt32 converts the stored value, which setters such as the seed rows assign as an
            // int.
            get { return m_IbgeCode.GetInt32(); }
            set { m_IbgeCode.Value = value; }
        }
        #endregion
    }
}
