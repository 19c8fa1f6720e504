// Plain stand-in for the FastReport .NET renderer: a report keeps its layout's name, the data registered and
// the parameter values; Prepare takes note of them and Export writes a one-page PDF that names them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using FastReport.Data;
using FastReport.Export.Pdf;

namespace FastReport
{
    public class Report : IDisposable
    {
        private readonly List<DataSourceBase> _dataSources = new List<DataSourceBase>();
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private List<string> _prepared;
        private List<XElement> _bandas = new List<XElement>();

        public string Name { get; private set; } = "Report";

        public void Load(string fileName)
        {
            Name = Path.GetFileNameWithoutExtension(fileName);
            using (var stream = File.OpenRead(fileName))
            {
                Load(stream);
            }
        }

        // The layout (.frx) is XML; its ReportInfo.Name names the report.
        public void Load(Stream stream)
        {
            try
            {
                var root = XDocument.Load(stream).Root;
                Name = (string)root?.Attribute("ReportInfo.Name") ?? (string)root?.Attribute("Name") ?? Name;
                _bandas = root?.Descendants("DataBand").ToList() ?? new List<XElement>();
            }
            catch (System.Xml.XmlException)
            {
            }
        }

        public void RegisterData(IEnumerable data, string name)
        {
            _dataSources.RemoveAll(d => d.Name == name);
            _dataSources.Add(new DataSourceBase(name, data));
        }

        public void RegisterData(IEnumerable data, string name, BOConverterFlags flags, int maxNestingLevel)
        {
            // The flags and maxNestingLevel arguments are ignored. FastReport uses them to convert
            // nested business objects into data sources.
            RegisterData(data, name);
        }

        public DataSourceBase GetDataSource(string alias)
        {
            return _dataSources.FirstOrDefault(d => d.Name == alias);
        }

        public void SetParameterValue(string complexName, object value)
        {
            _parameters[complexName] = value;
        }

        public bool Prepare()
        {
            return Prepare(false);
        }

        public bool Prepare(bool append)
        {
            var lines = append && _prepared != null ? _prepared : new List<string>();
            lines.Add("Relatório: " + Name);
            foreach (var dataSource in _dataSources.Where(d => d.Enabled))
            {
                var rows = dataSource.Data?.Cast<object>().ToList() ?? new List<object>();
                lines.Add("Dados " + dataSource.Name + ": " + rows.Count + " registro(s)" +
                          (rows.Count > 0 && rows[0] != null ? " de " + rows[0].GetType().Name : string.Empty));
            }

            // cada banda de dados (DataBand) sai uma vez por registro da sua fonte: os textos dela com os campos do registro
            // ([Fonte.Campo]; Format="Number" com as casas decimais da cultura)
            foreach (var banda in _bandas)
            {
                var fonte = GetDataSource((string)banda.Attribute("DataSource"));
                foreach (var registro in fonte != null && fonte.Enabled && fonte.Data != null ? fonte.Data.Cast<object>() : Enumerable.Empty<object>())
                {
                    lines.Add(string.Join(" ", banda.Elements("TextObject").Select(t => Regex.Replace((string)t.Attribute("Text") ?? "", @"\[" + Regex.Escape(fonte.Name) + @"\.(\w+)\]",
                        m => string.Format((string)t.Attribute("Format") == "Number" ? "{0:N}" : "{0}", registro?.GetType().GetProperty(m.Groups[1].Value)?.GetValue(registro))))));
                }
            }

            foreach (var parameter in _parameters)
            {
                lines.Add("Parâmetro " + parameter.Key + " = " + parameter.Value);
            }

            _prepared = lines;
            return true;
        }

        public void Export(PDFExport export, Stream stream)
        {
            if (_prepared == null)
            {
                Prepare();
            }

            export.Write(_prepared, stream);
        }

        public void Export(PDFExport export, string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                Export(export, stream);
            }
        }

        /// <summary>
        /// This is an empty body. FastReport's Report releases its pages and objects here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
