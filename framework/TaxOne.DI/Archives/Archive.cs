/*
 * Row of the Archive table in which File converts between the stored byte array and a
 * MemoryStream; ArchiveService.SaveFileAt loads a row by Id through DBTaxOne.GetByKey and writes
 * those bytes to disk.
 */
using System;
using System.Data;
using System.IO;
using Nampula.DI;

namespace TaxOne.DI.Archives
{
    // Um arquivo guardado no banco do TaxOne (logotipos das empresas, certificados).
    public class Archive : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "Archive";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String FileName = "FileName";
            public static readonly String File = "File";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_FileName = new TableAdapterField(FieldsName.FileName, "Nome do Arquivo", 254);
        private TableAdapterField m_File = new TableAdapterField(FieldsName.File, "Arquivo", DbType.Binary);

        public Archive() : base(Definition.TableName, false)
        {
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public String FileName { get => m_FileName.GetString(); set => m_FileName.Value = value; }

        public MemoryStream File
        {
            // Each read wraps the stored bytes in a new stream, so callers never share a position;
            // a value that is not a byte array gives null.
            get { return m_File.Value is byte[] bytes ? new MemoryStream(bytes) : null; }
            // ToArray copies the whole stream whatever its Position is; a null stream stores null.
            set { m_File.Value = value?.ToArray(); }
        }
    }
}
