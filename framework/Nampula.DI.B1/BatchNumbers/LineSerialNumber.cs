/*
 * Maps SRI1, the serial numbers tied to document lines, onto a TableAdapter. Five fields use the
 * extended form: ItemCode plus the Int32 SysSerial, BaseType, BaseEntry and BaseLinNum. GetBy
 * loads the rows for one document line by filtering on BaseType, BaseEntry and BaseLinNum.
 * InternalSerialNumber then looks up the matching OSRI text for a loaded row, using its ItemCode
 * and SysSerial.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nampula.DI.B1.Documents;

namespace Nampula.DI.B1.BatchNumbers
{
    // números de série movimentados pelas linhas dos documentos (SRI1)
    public class LineSerialNumber : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "SRI1";
        }

        public struct FieldsName
        {
            public static readonly String ItemCode = "ItemCode";
            public static readonly String SysSerial = "SysSerial";
            public static readonly String BaseType = "BaseType";
            public static readonly String BaseEntry = "BaseEntry";
            public static readonly String BaseLinNum = "BaseLinNum";
        }

        private struct FieldsDescription
        {
            public static readonly String ItemCode = "Código do Item";
            public static readonly String SysSerial = "Nº de Série do Sistema";
            public static readonly String BaseType = "Tipo do Documento";
            public static readonly String BaseEntry = "Nº Interno do Documento";
            public static readonly String BaseLinNum = "Linha do Documento";
        }

        private readonly TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, DbType.String, 50, 0, true);
        private readonly TableAdapterField m_SysSerial = new TableAdapterField(FieldsName.SysSerial, FieldsDescription.SysSerial, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_BaseType = new TableAdapterField(FieldsName.BaseType, FieldsDescription.BaseType, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_BaseEntry = new TableAdapterField(FieldsName.BaseEntry, FieldsDescription.BaseEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_BaseLinNum = new TableAdapterField(FieldsName.BaseLinNum, FieldsDescription.BaseLinNum, DbType.Int32, 11, 0, true);

        public LineSerialNumber() : base(Definition.TableName)
        { }

        public LineSerialNumber(string pDBName) : base(pDBName, Definition.TableName)
        { }

        /// <summary>
        /// Alias of SysSerial; both read and write the same m_SysSerial field.
        /// </summary>
        public Int32 SystemSerialNumber { get => SysSerial; set => SysSerial = value; }

        // o número interno da série (OSRI.IntrSerial do item e da série do sistema)
        public String InternalSerialNumber
        {
            get
            {
                // The dialect generator supplies identifier quoting and the database-qualified
                // OSRI table name, so both follow whichever dialect the factory provides.
                var generator = SqlDialects.SqlDialectFactory.Generator;
                // ItemCode is inlined as a literal with each single quote doubled, so A'B becomes
                // 'A''B', and a null ItemCode gives the empty literal ''. SysSerial is an Int32
                // inlined as digits, for example 42.
                var sql = $"Select {generator.SetQuote("IntrSerial")} From {generator.MakeFullTableName(DBName, "OSRI")} " +
                          $"Where {generator.SetQuote("ItemCode")} = '{ItemCode?.Replace("'", "''")}' And {generator.SetQuote("SysSerial")} = {SysSerial}";
                // Runs a query on every get and caches nothing. A DBNull IntrSerial maps to null,
                // and FirstOrDefault yields null when no OSRI row matches.
                return Connection.Instance.Query(sql, r => r.IsDBNull(0) ? null : r.GetString(0)).FirstOrDefault();
            }
        }

        /// <summary>
        /// Uses a fresh adapter bound to pDBName both as the source of Collumns for the conditions
        /// and as the object that runs FillCollection.
        /// </summary>
        internal static List<LineSerialNumber> GetBy(string pDBName, eDocumentObjectType pObjType, int pDocEntry, int pLineNum)
        {
            var serial = new LineSerialNumber(pDBName);
            var query = new TableQuery(serial);
            // The enum is cast to int because BaseType is stored as Int32. The three conditions
            // together select the serials on line pLineNum of document pDocEntry of type pObjType.
            query.Where.Add(new QueryParam(serial.Collumns[FieldsName.BaseType], (int)pObjType));
            query.Where.Add(new QueryParam(serial.Collumns[FieldsName.BaseEntry], pDocEntry));
            query.Where.Add(new QueryParam(serial.Collumns[FieldsName.BaseLinNum], pLineNum));
            return serial.FillCollection<LineSerialNumber>(query);
        }

        public String ItemCode { get => m_ItemCode.GetString(); set => m_ItemCode.Value = value; }
        public Int32 SysSerial { get => m_SysSerial.GetInt32(); set => m_SysSerial.Value = value; }
        /// <summary>
        /// The cast from the stored Int32 to eDocumentObjectType succeeds for any integer,
        /// including values with no named member.
        /// </summary>
        public eDocumentObjectType BaseType { get => (eDocumentObjectType)m_BaseType.GetInt32(); set => m_BaseType.Value = (Int32)value; }
        public Int32 BaseEntry { get => m_BaseEntry.GetInt32(); set => m_BaseEntry.Value = value; }
        public Int32 BaseLinNum { get => m_BaseLinNum.GetInt32(); set => m_BaseLinNum.Value = value; }
    }
}
