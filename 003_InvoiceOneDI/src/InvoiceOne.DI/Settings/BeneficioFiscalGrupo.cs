/*
 * Stores tax-benefit settings per item group: a benefit code, a CST, a UF and a validity date.
 * Each value is kept in a TableAdapterField that backs its property. Before a row is added or
 * updated, one handler checks that all five values are filled in. It then asks the database,
 * through DBInvOne.GetAll, whether another row already holds the same group, CST, UF and validity.
 * Either failure throws an Exception with a Portuguese message. The validation methods are
 * private, so they run only through the base class add and update events.
 */
using Nampula.DI;
using Nampula.DI.B1.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace InvoiceOne.DI.Settings
{
    public class BeneficioFiscalGrupo : TableAdapter
    {
        #region Struct
        public struct Definition
        {
            public readonly static string TableName = "BeneficioFiscalGrupo";
        }
        public struct FieldsName
        {
            public readonly static string Id = "Id";
            public readonly static string GrupoItem = "GrupoItem";
            public readonly static string CodBeneficio = "CodBeneficio";
            public readonly static string Cst = "Cst";
            public readonly static string Uf = "Uf";
            public readonly static string Vigencia = "Vigencia";
        }
        public struct FieldsDescription
        {
            public readonly static string Id = "Id";
            public readonly static string GrupoItem = "Grupo de Itens";
            public readonly static string CodBeneficio = "Código do Benefício Fiscal";
            public readonly static string Cst = "CST";
            public readonly static string Uf = "UF";
            public readonly static string Vigencia = "Vigência";
        }
        #endregion

        #region Fields
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_GrupoItem = new TableAdapterField(FieldsName.GrupoItem, FieldsDescription.GrupoItem, System.Data.DbType.Int32);
        private TableAdapterField m_CodBeneficio = new TableAdapterField(FieldsName.CodBeneficio, FieldsDescription.CodBeneficio, 60);
        private TableAdapterField m_Cst = new TableAdapterField(FieldsName.Cst, FieldsDescription.Cst, 10);
        private TableAdapterField m_Uf = new TableAdapterField(FieldsName.Uf, FieldsDescription.Uf, 5);
        private TableAdapterField m_Vigencia = new TableAdapterField(FieldsName.Vigencia, FieldsDescription.Vigencia, System.Data.DbType.DateTime);
        #endregion

        #region Constutors

        /// <summary>
        /// Add and update both run the same handler, so the required-field and duplicate checks
        /// apply to new rows and to edits alike.
        /// </summary>
        public BeneficioFiscalGrupo() : base(Definition.TableName, false)
        {
            OnBeforeAdd += BeneficioFiscalGrupo_OnBeforeSave; ;
            OnBeforeUpdate += BeneficioFiscalGrupo_OnBeforeSave;
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so the save handlers are attached before
        /// CopyBy copies the field values from the source row.
        /// </summary>
        public BeneficioFiscalGrupo(BeneficioFiscalGrupo beneficioFiscalGrupo) : this()
        {
            CopyBy(beneficioFiscalGrupo);
        }
        #endregion
        /// <summary>
        /// Throws on the first missing value, checked in the order group, benefit code, CST, UF,
        /// validity. Only when all five are present does it query for duplicates, so incomplete
        /// rows never reach the database lookup.
        /// </summary>
        private void BeneficioFiscalGrupo_OnBeforeSave(object sender, TableAdapterEventArgs e)
        {
            // Zero and negative group ids both count as not informed.
            if (GrupoItem <= 0)
            {
                throw new Exception("O Grupo de Itens deve ser informado!");
            }

            if (string.IsNullOrEmpty(CodBeneficio))
            {
                throw new Exception("O Código do Benefício deve ser informado!");
            }
            if (string.IsNullOrEmpty(Cst))
            {
                throw new Exception("O CST deve ser informado!");
            }
            if (string.IsNullOrEmpty(Uf))
            {
                throw new Exception("A UF deve ser informada!");
            }
            // A DateTime left at its default value counts as missing.
            if (Vigencia == DateTime.MinValue)
            {
                throw new Exception("A Vigência deve ser informada!");
            }

            ValidarDuplicidade();
        }

        /// <summary>
        /// Loads every row with the same item group, CST and UF, then rejects the save if any of
        /// them has another Id and exactly the same Vigencia. DateTime equality includes the time
        /// of day. CodBeneficio is not part of the match, so two rows that differ only in benefit
        /// code still clash, while the same key with another Vigencia is allowed. Skipping the
        /// row's own Id lets an update save without matching itself. Example: row 7 holds group 3,
        /// CST 40, UF SP; saving row 9 with those values and an equal Vigencia throws.
        /// </summary>
        private void ValidarDuplicidade()
        {
            if (DBInvOne.GetAll<BeneficioFiscalGrupo>(
                new KeyValuePair<string, object>(FieldsName.GrupoItem, GrupoItem),
                new KeyValuePair<string, object>(FieldsName.Cst, Cst),
                new KeyValuePair<string, object>(FieldsName.Uf, Uf))
                .Any(c => c.Id != Id && c.Vigencia == Vigencia))
            {
                throw new Exception("Configuração já existe!");
            }
        }
        #region Properties
        public int Id
        {
            get
            {
                return m_Id.GetInt32();
            }
            set
            {
               m_Id.Value = value;

            }
        }
        public int GrupoItem
        {
            get
            {
                return m_GrupoItem.GetInt32();
            }
            set
            {
               m_GrupoItem.Value = value;

            }
        }
        public string CodBeneficio
        {
            get
            {
                return m_CodBeneficio.GetString();
            }
            set
            {
               m_CodBeneficio.Value = value;

            }
        }
        public string Cst
        {
            get
            {
                return m_Cst.GetString();
            }
            set
            {
               m_Cst.Value = value;

            }
        }
        public string Uf
        {
            get
            {
                return m_Uf.GetString();
            }
            set
            {
               m_Uf.Value = value;

            }
        }
        public DateTime Vigencia
        {
            get
            {
                return m_Vigencia.GetDateTime();
            }
            set
            {
               m_Vigencia.Value = value;

            }
        }

        #endregion
    }
}
