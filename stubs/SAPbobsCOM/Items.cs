// Stand-in for the SAP Business One DI API (SAPbobsCOM): items (OITM) and the partners' catalogue numbers (OSCN).
namespace SAPbobsCOM
{
    /// <summary>
    /// Items and AlternateCatNum keep the DI objects as rows of the OITM and OSCN tables in a
    /// PostgreSQL database, where each property reads or writes the header column it names; adding
    /// an item with an empty validFor stores it as active.
    /// </summary>
    public class Items : BusinessObjectBase
    {
        internal Items(Company company) : base(company, (int)BoObjectTypes.oItems, "OITM", "ItemCode")
        {
        }

        public string ItemCode { get => Header.S("ItemCode"); set => Header["ItemCode"] = value; }
        public string ItemName { get => Header.S("ItemName"); set => Header["ItemName"] = value; }
        public string BarCode { get => Header.S("CodeBars"); set => Header["CodeBars"] = value; }
        public int NCMCode { get => Header.I("NCMCode"); set => Header["NCMCode"] = value; }
        public string SupplierCatalogNo { get => Header.S("SuppCatNum"); set => Header["SuppCatNum"] = value; }

        // O SAP inclui o item ativo
        internal override void Adding(Npgsql.NpgsqlConnection connection)
        {
            if (Header.S("validFor").Length == 0)
            {
                Header["validFor"] = "Y";
            }
        }

        public bool GetByKey(string ItemCode)
        {
            return Load(ItemCode);
        }
    }

    public class AlternateCatNum : BusinessObjectBase
    {
        internal AlternateCatNum(Company company) : base(company, (int)BoObjectTypes.oAlternateCatNum, "OSCN", "ItemCode")
        {
        }

        public string ItemCode { get => Header.S("ItemCode"); set => Header["ItemCode"] = value; }
        public string CardCode { get => Header.S("CardCode"); set => Header["CardCode"] = value; }
        public string Substitute { get => Header.S("Substitute"); set => Header["Substitute"] = value; }

        public bool GetByKey(string ItemCode, string CardCode, string Substitute)
        {
            try
            {
                using (var connection = Company.Database.Open())
                {
                    var rows = Company.Database.Select(connection, "OSCN", "\"ItemCode\" = @p0 AND \"CardCode\" = @p1 AND \"Substitute\" = @p2", ItemCode, CardCode, Substitute);
                    if (rows.Count == 0)
                    {
                        Company.SetError(-2028, "No matching records found (ODBC -2028)");
                        return false;
                    }

                    Header = rows[0];
                    return true;
                }
            }
            catch (System.Exception e)
            {
                Company.SetError(e);
                return false;
            }
        }
    }
}
