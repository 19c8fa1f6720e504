// Stand-in for the SAP Business One DI API (SAPbobsCOM): the general service of user-defined objects. The
// object's data are rows of its user table ("@NAME") of the company schema, keyed by DocEntry.
using System;
using System.Globalization;

namespace SAPbobsCOM
{
    public class CompanyService
    {
        private readonly Company _company;

        internal CompanyService(Company company)
        {
            _company = company;
        }

        public GeneralService GetGeneralService(string sServiceCode)
        {
            return new GeneralService(_company, sServiceCode);
        }
    }

    public class GeneralService
    {
        private readonly Company _company;
        private readonly string _table;

        internal GeneralService(Company company, string code)
        {
            _company = company;
            _table = "@" + code;
        }

        public object GetDataInterface(GeneralServiceDataInterfaces DataInterfaceID)
        {
            switch (DataInterfaceID)
            {
                case GeneralServiceDataInterfaces.gsGeneralDataParams:
                    return new GeneralDataParams();
                case GeneralServiceDataInterfaces.gsGeneralData:
                    return new GeneralData();
                default:
                    throw new NotSupportedException(DataInterfaceID.ToString());
            }
        }

        public GeneralData GetByParams(GeneralDataParams oGeneralParams)
        {
            using (var connection = _company.Database.Open())
            {
                // Only the DocEntry value of the params is used as the key here, while the real
                // service also finds objects that are keyed by Code.
                var rows = _company.Database.Select(connection, _table, "\"DocEntry\" = @p0", Convert.ToInt32(oGeneralParams.Row["DocEntry"], CultureInfo.InvariantCulture));
                if (rows.Count == 0)
                {
                    // A missing row throws InvalidOperationException here, where the real DI API
                    // raises a COMException.
                    throw new InvalidOperationException("No matching records found (ODBC -2028)");
                }

                return new GeneralData { Row = rows[0] };
            }
        }

        public GeneralDataParams Add(GeneralData oGeneralData)
        {
            using (var connection = _company.Database.Open())
            {
                if (oGeneralData.Row["DocEntry"] == null)
                {
                    // Without a DocEntry, the stub takes the highest DocEntry of the table plus
                    // one, so a highest value of 41 gives 42 and an empty table gives 1.
                    oGeneralData.Row["DocEntry"] = _company.Database.NextNumber(connection, _table, "DocEntry");
                }

                _company.Database.Insert(connection, _table, oGeneralData.Row);
                var result = new GeneralDataParams();
                result.SetProperty("DocEntry", oGeneralData.Row["DocEntry"]);
                return result;
            }
        }

        public void Update(GeneralData oGeneralData)
        {
            using (var connection = _company.Database.Open())
            {
                _company.Database.Update(connection, _table, oGeneralData.Row, new[] { "DocEntry" });
            }
        }
    }

    public class GeneralData
    {
        internal SboRow Row = new SboRow();

        public void SetProperty(string Name, object Value)
        {
            Row[Name] = Value;
        }
    }

    public class GeneralDataParams
    {
        internal readonly SboRow Row = new SboRow();

        public void SetProperty(string Name, object Value)
        {
            Row[Name] = Value;
        }
    }
}
