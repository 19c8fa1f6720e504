// Stand-in for the SAP Business One DI API (SAPbobsCOM): the company connection. Connect checks that the
// company schema is there in the database stand-in; business objects keep their data in its tables.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace SAPbobsCOM
{
    public interface ICompany
    {
        string Server { get; set; }
        string CompanyDB { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        string DbUserName { get; set; }
        string DbPassword { get; set; }
        BoDataServerTypes DbServerType { get; set; }
        BoSuppLangs language { get; set; }
        bool Connected { get; }
        int Connect();
        void Disconnect();
        object GetBusinessObject(BoObjectTypes Object);
        int GetLastErrorCode();
        string GetLastErrorDescription();
        string GetNewObjectKey();
    }

    public class Company : ICompany
    {
        private SboDatabase _database;
        private int _lastErrorCode;
        private string _lastErrorDescription = string.Empty;

        public string Server { get; set; }
        public string LicenseServer { get; set; }
        public string CompanyDB { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DbUserName { get; set; }
        public string DbPassword { get; set; }
        public BoDataServerTypes DbServerType { get; set; }
        public BoSuppLangs language { get; set; } = BoSuppLangs.ln_Portuguese_Br;
        public bool XMLAsString { get; set; }
        public BoXmlExportTypes XmlExportType { get; set; }
        public bool Connected { get; private set; }

        internal string NewObjectKey { get; set; } = string.Empty;

        internal SboDatabase Database
        {
            get
            {
                if (_database == null || _database.Schema != CompanyDB)
                {
                    _database = new SboDatabase(Server, CompanyDB);
                }

                return _database;
            }
        }

        /// <summary>
        /// Only checks that a schema named CompanyDB exists; unlike the DI API it checks no SAP
        /// user name or password and ignores LicenseServer, DbServerType and language.
        /// </summary>
        public int Connect()
        {
            try
            {
                if (string.IsNullOrEmpty(CompanyDB))
                {
                    throw new SboException(-111, "Empresa não informada (CompanyDB)");
                }

                using (var connection = Database.Open())
                {
                    var found = Database.Scalar(connection, "SELECT COUNT(*) FROM information_schema.schemata WHERE schema_name = @p0", CompanyDB);
                    if (Convert.ToInt32(found, CultureInfo.InvariantCulture) == 0)
                    {
                        throw new SboException(-111, "Empresa [" + CompanyDB + "] não encontrada no servidor [" + Server + "]");
                    }
                }

                Connected = true;
                return SetError(0, string.Empty);
            }
            catch (Exception e)
            {
                Connected = false;
                return SetError(e);
            }
        }

        /// <summary>
        /// Only clears the flag, since no connection stays open between calls; the DI API ends a
        /// real session here.
        /// </summary>
        public void Disconnect()
        {
            Connected = false;
        }

        public object GetBusinessObject(BoObjectTypes Object)
        {
            switch (Object)
            {
                case BoObjectTypes.BoRecordset:
                    return new Recordset(this);
                case BoObjectTypes.oBusinessPartners:
                    return new BusinessPartners(this);
                case BoObjectTypes.oItems:
                    return new Items(this);
                case BoObjectTypes.oAttachments2:
                    return new Attachments2(this);
                case BoObjectTypes.oAlternateCatNum:
                    return new AlternateCatNum(this);
                case BoObjectTypes.oUserFields:
                    return new UserFieldsMD(this);
                default:
                    return new Documents(this, (int)Object);
            }
        }

        public CompanyService GetCompanyService()
        {
            return new CompanyService(this);
        }

        public int GetLastErrorCode()
        {
            return _lastErrorCode;
        }

        public string GetLastErrorDescription()
        {
            return _lastErrorDescription;
        }

        public string GetNewObjectKey()
        {
            return NewObjectKey;
        }

        internal int SetError(int code, string description)
        {
            _lastErrorCode = code;
            _lastErrorDescription = description ?? string.Empty;
            return code;
        }

        internal int SetError(Exception e)
        {
            var sbo = e as SboException;
            return SetError(sbo?.Code ?? -1, e.Message);
        }
    }

    public class CompanyClass : Company
    {
    }

    public class Field
    {
        private readonly Func<object> _get;
        private readonly Action<object> _set;

        internal Field(string name, Func<object> get, Action<object> set)
        {
            Name = name;
            _get = get;
            _set = set;
        }

        public string Name { get; }

        public object Value
        {
            get { return _get(); }
            set
            {
                if (_set == null)
                {
                    throw new InvalidOperationException("Campo [" + Name + "] somente leitura");
                }

                _set(value);
            }
        }
    }

    public class Fields
    {
        private readonly Func<int> _count;
        private readonly Func<object, Field> _item;

        internal Fields(Func<int> count, Func<object, Field> item)
        {
            _count = count;
            _item = item;
        }

        public int Count => _count();

        public Field Item(object Index)
        {
            return _item(Index);
        }
    }

    // User fields (U_...) of a business object: columns of its header (or line) row.
    public class UserFields
    {
        private readonly SboRow _row;

        internal UserFields(SboRow row)
        {
            _row = row;
        }

        /// <summary>
        /// Count is always 0 and any name gives a field that reads and writes that header column,
        /// even one that does not exist; the DI API counts the object's user fields and fails on an
        /// unknown name.
        /// </summary>
        public Fields Fields => new Fields(
            () => 0,
            index =>
            {
                var name = Convert.ToString(index, CultureInfo.InvariantCulture);
                return new Field(name, () => _row[name], value => _row[name] = value);
            });
    }

    public class Recordset
    {
        private readonly Company _company;
        private DataTable _result = new DataTable();
        private int _position;

        internal Recordset(Company company)
        {
            _company = company;
        }

        public int RecordCount => _result.Rows.Count;

        public bool EoF => _position >= _result.Rows.Count;

        public void MoveNext()
        {
            _position++;
        }

        // Runs the statement on the company schema of the database stand-in.
        public void DoQuery(string QueryStr)
        {
            _result = _company.Database.Query(QueryStr);
            _position = 0;
        }

        public Fields Fields => new Fields(
            () => _result.Columns.Count,
            index =>
            {
                var column = index is string name ? _result.Columns[name] : _result.Columns[Convert.ToInt32(index, CultureInfo.InvariantCulture)];
                if (column == null)
                {
                    throw new ArgumentException("Campo [" + index + "] não existe no resultado");
                }

                return new Field(column.ColumnName, () => EoF || _result.Rows[_position].IsNull(column) ? null : _result.Rows[_position][column], null);
            });
    }
}
