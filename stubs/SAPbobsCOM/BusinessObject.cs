// Stand-in for the SAP Business One DI API (SAPbobsCOM): what the business objects share. A business object
// is a header row and its child tables, kept by SAP column name; Add/Update/GetByKey write and read them in
// the SAP company tables of the database stand-in (calling its SBO_SP_TransactionNotification as SAP does),
// GetAsXML/Browser.ReadXml use the DI API's XML layout
// (BOM/BO/AdmInfo, one element per table, one row element per row).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Npgsql;

namespace SAPbobsCOM
{
    public abstract class BusinessObjectBase
    {
        internal readonly Company Company;
        internal readonly int ObjectType;
        internal readonly string HeaderTable;
        internal readonly string KeyColumn;
        internal SboRow Header = new SboRow();
        internal readonly List<SboLines> Children = new List<SboLines>();

        internal BusinessObjectBase(Company company, int objectType, string headerTable, string keyColumn)
        {
            Company = company;
            ObjectType = objectType;
            HeaderTable = headerTable;
            KeyColumn = keyColumn;
        }

        // Line number column and first number of each child table (SAP numbers document lines from 0).
        internal virtual string LineColumn(SboLines lines)
        {
            return "LineNum";
        }

        internal virtual int FirstLine(SboLines lines)
        {
            return 0;
        }

        internal virtual object NewKey(NpgsqlConnection connection)
        {
            return Company.Database.NextNumber(connection, HeaderTable, KeyColumn);
        }

        internal virtual void Adding(NpgsqlConnection connection)
        {
        }

        internal virtual void Added(NpgsqlConnection connection)
        {
        }

        public UserFields UserFields => new UserFields(Header);

        public DataBrowser Browser => new DataBrowser(this);

        public int Add()
        {
            return Run("A", connection =>
            {
                var key = Header[KeyColumn];
                if (key == null || Convert.ToString(key, CultureInfo.InvariantCulture).Length == 0 || IsZero(key))
                {
                    Header[KeyColumn] = NewKey(connection);
                }

                // DocNum is the next number of the header table, and any Series set on the object
                // is ignored; SAP takes DocNum from the document's numbering series.
                if (KeyColumn == "DocEntry" && Header.I("DocNum") == 0)
                {
                    Header["DocNum"] = Company.Database.NextNumber(connection, HeaderTable, "DocNum");
                }

                if (!Header.Has("ObjType") && ObjectType != 0)
                {
                    Header["ObjType"] = ObjectType.ToString(CultureInfo.InvariantCulture);
                }

                Adding(connection);
                Company.Database.Insert(connection, HeaderTable, Header);
                WriteChildren(connection);
                Added(connection);
                Company.NewObjectKey = Header.S(KeyColumn);
            });
        }

        public int Update()
        {
            return Update("U");
        }

        internal int Update(string transactionType)
        {
            return Run(transactionType, connection =>
            {
                if (Header[KeyColumn] == null)
                {
                    throw new SboException(-5002, "Objeto sem chave: use GetByKey antes de Update");
                }

                Company.Database.Update(connection, HeaderTable, Header, new[] { KeyColumn });
                // Update deletes every child row and writes the current rows again, numbered
                // afresh from FirstLine; SAP updates existing document lines in place and keeps
                // their line numbers.
                foreach (var child in Children)
                {
                    Company.Database.Delete(connection, child.Table, KeyColumn, Header[KeyColumn]);
                }

                WriteChildren(connection);
            });
        }

        internal int Delete()
        {
            return Run("D", connection =>
            {
                foreach (var child in Children)
                {
                    Company.Database.Delete(connection, child.Table, KeyColumn, Header[KeyColumn]);
                }

                Company.Database.Delete(connection, HeaderTable, KeyColumn, Header[KeyColumn]);
            });
        }

        internal bool Load(object key)
        {
            try
            {
                using (var connection = Company.Database.Open())
                {
                    var rows = Company.Database.Select(connection, HeaderTable, SboDatabase.Quote(KeyColumn) + " = @p0", KeyValue(connection, key));
                    if (rows.Count == 0)
                    {
                        Company.SetError(-2028, "No matching records found (ODBC -2028)");
                        return false;
                    }

                    Header = rows[0];
                    foreach (var child in Children)
                    {
                        var lines = Company.Database.Select(connection, child.Table, SboDatabase.Quote(KeyColumn) + " = @p0", KeyValue(connection, key));
                        var lineColumn = LineColumn(child);
                        child.Load(lines.OrderBy(r => r.Has(lineColumn) ? r.I(lineColumn) : 0).ToList());
                    }

                    Company.SetError(0, string.Empty);
                    return true;
                }
            }
            catch (Exception e)
            {
                Company.SetError(e);
                return false;
            }
        }

        private object KeyValue(NpgsqlConnection connection, object key)
        {
            string type;
            Company.Database.Columns(connection, HeaderTable).TryGetValue(KeyColumn, out type);
            return type == "integer" || type == "bigint" || type == "smallint"
                ? (object)Convert.ToInt32(key, CultureInfo.InvariantCulture)
                : Convert.ToString(key, CultureInfo.InvariantCulture);
        }

        private void WriteChildren(NpgsqlConnection connection)
        {
            foreach (var child in Children)
            {
                if (Company.Database.Columns(connection, child.Table).Count == 0)
                {
                    continue;
                }

                var lineColumn = LineColumn(child);
                var number = FirstLine(child);
                foreach (var row in child.Rows.Where(r => r.Names.Any(n => n != KeyColumn && n != lineColumn)))
                {
                    row[KeyColumn] = Header[KeyColumn];
                    row[lineColumn] = number++;
                    Company.Database.Insert(connection, child.Table, row);
                }
            }
        }

        private int Run(string transactionType, Action<NpgsqlConnection> action)
        {
            try
            {
                using (var connection = Company.Database.Open())
                using (var transaction = connection.BeginTransaction())
                {
                    action(connection);
                    Notify(connection, transactionType, Header[KeyColumn]);
                    transaction.Commit();
                }

                Company.SetError(0, string.Empty);
                return 0;
            }
            catch (Exception e)
            {
                return Company.SetError(e);
            }
        }

        // SAP calls the company's SBO_SP_TransactionNotification in the transaction of each change (A add, U update, D removal,
        // C cancel, L close) with the object type and key; an error other than 0 undoes the change and is the DI API's error.
        internal void Notify(NpgsqlConnection connection, string transactionType, object key)
        {
            var sql = "SELECT * FROM " + Company.Database.Table("SBO_SP_TransactionNotification") + "(@p0, @p1, 1, @p2, @p3)";
            using (var command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("p0", ObjectType.ToString(CultureInfo.InvariantCulture));
                command.Parameters.AddWithValue("p1", transactionType);
                command.Parameters.AddWithValue("p2", KeyColumn);
                command.Parameters.AddWithValue("p3", Convert.ToString(key, CultureInfo.InvariantCulture));
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read() && reader.GetInt32(0) != 0)
                    {
                        throw new SboException(reader.GetInt32(0), Convert.ToString(reader.GetValue(1), CultureInfo.InvariantCulture));
                    }
                }
            }
        }

        private static bool IsZero(object value)
        {
            return (value is int i && i == 0) || (value is long l && l == 0);
        }

        /// <summary>
        /// Every non-null column is written whatever Company.XmlExportType says, while in the DI
        /// API the export type chooses which nodes appear and how.
        /// </summary>
        public string GetAsXML()
        {
            var bo = new XElement("BO", new XElement("AdmInfo", new XElement("Object", ObjectType)));
            bo.Add(XmlTable(HeaderTable, new[] { Header }));
            foreach (var child in Children)
            {
                bo.Add(XmlTable(child.Table, child.Rows.Where(r => r.Count > 0)));
            }

            return "<?xml version=\"1.0\" encoding=\"UTF-16\"?>" + new XElement("BOM", bo).ToString(SaveOptions.DisableFormatting);
        }

        private static XElement XmlTable(string table, IEnumerable<SboRow> rows)
        {
            return new XElement(table, rows.Select(r => new XElement("row", r.Names.Where(n => r[n] != null).Select(n => new XElement(n, r.S(n))))));
        }

        internal void ReadXml(string xml)
        {
            var start = xml.IndexOf('<', xml.StartsWith("<?") ? xml.IndexOf("?>", StringComparison.Ordinal) : 0);
            var document = XDocument.Parse(xml.Substring(start));
            var bo = document.Descendants("BO").First();
            var tables = bo.Elements().Where(e => e.Name.LocalName != "AdmInfo").ToList();
            for (var i = 0; i < tables.Count; i++)
            {
                var rows = tables[i].Elements("row").Select(e =>
                {
                    var row = new SboRow();
                    foreach (var field in e.Elements())
                    {
                        row[field.Name.LocalName] = field.Value;
                    }

                    return row;
                }).ToList();
                if (i == 0 || tables[i].Name.LocalName == HeaderTable)
                {
                    foreach (var row in rows)
                    {
                        foreach (var name in row.Names)
                        {
                            Header[name] = row[name];
                        }
                    }

                    continue;
                }

                var child = Children.FirstOrDefault(c => c.Table == tables[i].Name.LocalName) ?? new XmlLines(tables[i].Name.LocalName, Children);
                child.Load(rows);
            }
        }

        private class XmlLines : SboLines
        {
            public XmlLines(string table, List<SboLines> children) : base(table)
            {
                children.Add(this);
            }
        }
    }

    public class DataBrowser
    {
        private readonly BusinessObjectBase _owner;

        internal DataBrowser(BusinessObjectBase owner)
        {
            _owner = owner;
        }

        public void ReadXml(string FileName, int Index)
        {
            // Index is ignored and the first BO element is read; in the DI API it selects which
            // object is read from XML holding several.
            var xml = _owner.Company.XMLAsString || FileName.TrimStart().StartsWith("<") ? FileName : System.IO.File.ReadAllText(FileName);
            _owner.ReadXml(xml);
        }
    }
}
