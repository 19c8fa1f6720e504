// Stand-in for the SAP Business One DI API (SAPbobsCOM): the user-field definition object (UserFieldsMD).
// Add() gives the SAP table (e.g. OSRN) the column U_<Name> in the company schema of the database stand-in.
using System;

namespace SAPbobsCOM
{
    public enum BoFieldTypes
    {
        db_Alpha = 0,
        db_Memo = 1,
        db_Numeric = 2,
        db_Date = 3,
        db_Float = 4
    }

    public enum BoFldSubTypes
    {
        st_None = 0,
        st_Quantity = 81
    }

    public class UserFieldsMD
    {
        private readonly Company _company;

        internal UserFieldsMD(Company company)
        {
            _company = company;
        }

        public string TableName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public BoFieldTypes Type { get; set; }
        public BoFldSubTypes SubType { get; set; }
        public int EditSize { get; set; }

        // 0 when created; -2035 (as SAP) when the table already has the field.
        public int Add()
        {
            try
            {
                var db = _company.Database;
                var column = "U_" + Name;
                using (var connection = db.Open())
                {
                    if (db.Columns(connection, TableName).ContainsKey(column))
                        return _company.SetError(-2035, "Campo [" + column + "] já existe na tabela [" + TableName + "]");
                }

                string type;
                switch (Type)
                {
                    case BoFieldTypes.db_Memo: type = "text"; break;
                    case BoFieldTypes.db_Numeric: type = "integer"; break;
                    case BoFieldTypes.db_Date: type = "timestamp without time zone"; break;
                    case BoFieldTypes.db_Float: type = "numeric(19,6)"; break;
                    default: type = "varchar(" + (EditSize > 0 ? EditSize : 10) + ")"; break;
                }

                db.Query("ALTER TABLE " + db.Table(TableName) + " ADD COLUMN " + SboDatabase.Quote(column) + " " + type);
                // registered in CUFD, where SAP lists a table's user fields
                db.Query("INSERT INTO " + db.Table("CUFD") + " (\"TableID\", \"FieldID\", \"AliasID\", \"Descr\") SELECT '" + TableName + "', COALESCE(MAX(\"FieldID\") + 1, 0), '" +
                         Name + "', '" + (Description ?? string.Empty).Replace("'", "''") + "' FROM " + db.Table("CUFD") + " WHERE \"TableID\" = '" + TableName + "'");
                db.Forget(TableName);
                return _company.SetError(0, string.Empty);
            }
            catch (Exception e)
            {
                return _company.SetError(e);
            }
        }
    }
}
