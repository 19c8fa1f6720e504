/*
 * Keeps one configuration row per target document type in the DocTypeConfiguracao table, with a
 * description and a flag for hiding the type from filters. Each instance hooks a handler that runs
 * before values are loaded. That handler reads the document types from DocTypeBaseService and
 * inserts a row for every type that has no row yet, so the table fills itself the first time it is
 * read. The copy constructor runs the normal constructor first, so the copy gets the same handler
 * before its values are copied.
 */
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;
using Nampula.DI;
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;


namespace InvoiceOne.DI.Importers
{
    public class DocTypeConfiguracao : TableAdapter
    {
        /// <summary>
        /// Key column of the table, declared as an identity, so new rows are added without setting
        /// it.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, isKey: true, identity: true);
        private readonly TableAdapterField m_DocType = new TableAdapterField(FieldsName.DocType, FieldsDescription.DocType, DbType.Int32);
        private readonly TableAdapterField m_Description = new TableAdapterField(FieldsName.Description, FieldsDescription.Description, 100);
        private readonly TableAdapterField m_NaoListar = new TableAdapterField(FieldsName.NaoListar, FieldsDescription.NaoListar, DbType.Boolean);
       
        public DocTypeConfiguracao() : base(Definition.TableName)
        {
            InicialValue = true;
            // Because the handler is hooked here, seeding happens on loads through any instance
            // built with this constructor, including the copy constructor.
            OnBeforeLoadValues += DocTypeConfiguracao_OnBeforeLoadValues;
        }

        public DocTypeConfiguracao(DocTypeConfiguracao docTypeConfiguracao) : this()
        {
            CopyBy(docTypeConfiguracao);
        }

        /// <summary>
        /// Makes the set of rows cover the target types. For example, if the target types are 13
        /// and 18 and a row exists only for 13, one row is added for 18, named by
        /// DocumentObjectType.GetName.
        /// </summary>
        private void DocTypeConfiguracao_OnBeforeLoadValues(object sender, TableAdapterEventArgs tableAdapterEventArgs)
        {
            var docTypes = GetDocTypes();
            var docConfig = DBInvOne.GetAll<DocTypeConfiguracao>();
            foreach (var doctype in docTypes)
            {
                // Rows are matched on the numeric DocType only, so rows that already exist keep
                // their Description and NaoListar values.
                if (docConfig.Any(c => c.DocType == doctype.Key.To<int>())) continue;
                var cfg = DBInvOne.CreateObject<DocTypeConfiguracao>();
                cfg.DocType = doctype.Key.To<int>();
                cfg.Description = doctype.Value;
                cfg.Add();
            }
        }

        /// <summary>
        /// Keys are the enum values as boxed ints, and values are their display names. ToDictionary
        /// throws if GetTargetDocs returns the same type twice.
        /// </summary>
        private Dictionary<object, string> GetDocTypes()
        {
            var baseDocs = new DocTypeBaseService().GetTargetDocs();
            return baseDocs.ToDictionary(
                eDocumentObjectType => (object) eDocumentObjectType.To<int>(),
                eDocumentObjectType => DocumentObjectType.GetName(eDocumentObjectType));
        }

        public int Id { get { return m_Id.GetInt32(); } set { m_Id.Value = value; } }

        public int DocType { get { return m_DocType.GetInt32(); } set { m_DocType.Value = value; } }

        public string Description { get { return m_Description.GetString(); } set { m_Description.Value = value; } }

        public bool NaoListar { get { return m_NaoListar.GetBool(); } set { m_NaoListar.Value = value; } }

        /// <summary>
        /// The table name handed to the base constructor.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "DocTypeConfiguracao";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string DocType = "DocType";
            public static readonly string Description = "Description";
            public static readonly string NaoListar = "NaoListar";
        }

        /// <summary>
        /// Display captions, passed next to the column names when each field is built.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string DocType = "DocType";
            public static readonly string Description = "Descrição";
            public static readonly string NaoListar = "Não Listar em Filtros";
        }
    }
}
