// Plain stand-in for the FastReport .NET renderer: a data source registered in a report.
using System.Collections;

namespace FastReport.Data
{
    public class DataSourceBase
    {
        internal DataSourceBase(string name, IEnumerable data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }

        public bool Enabled { get; set; }

        internal IEnumerable Data { get; }
    }

    public enum BOConverterFlags
    {
        None = 0,
        BrowsableOnly = 1,
        AllowFields = 2
    }
}
