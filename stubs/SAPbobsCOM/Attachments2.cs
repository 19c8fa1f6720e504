// Stand-in for the SAP Business One DI API (SAPbobsCOM): attachments (OATC, lines ATC1). Add copies each file
// from SourcePath into the attachments folder (environment variable SAPBOBSCOM_ATTACHMENTS, default a folder
// "Attachments" in the temp directory) and records the entry.
using System;
using System.IO;
using NpgsqlConnection = Npgsql.NpgsqlConnection;

namespace SAPbobsCOM
{
    public class Attachments2 : BusinessObjectBase
    {
        internal Attachments2(Company company) : base(company, (int)BoObjectTypes.oAttachments2, "OATC", "AbsEntry")
        {
            Lines = new Attachments2_Lines();
            Children.Add(Lines);
        }

        public int AbsoluteEntry => Header.I("AbsEntry");

        public Attachments2_Lines Lines { get; }

        public bool GetByKey(int AbsEntry)
        {
            return Load(AbsEntry);
        }

        internal override string LineColumn(SboLines lines)
        {
            return "Line";
        }

        internal override int FirstLine(SboLines lines)
        {
            return 1;
        }

        internal override void Adding(NpgsqlConnection connection)
        {
            // The folder comes from the environment variable or the temp directory, unlike SAP
            // Business One, which copies attachments into the attachments folder set in the
            // company's general settings.
            var folder = Environment.GetEnvironmentVariable("SAPBOBSCOM_ATTACHMENTS") ?? Path.Combine(Path.GetTempPath(), "Attachments");
            Directory.CreateDirectory(folder);
            foreach (var row in Lines.Rows)
            {
                if (row.Count == 0)
                {
                    continue;
                }

                var name = row.S("FileName") + (row.S("FileExt").Length > 0 ? "." + row.S("FileExt") : string.Empty);
                var source = Path.Combine(row.S("srcPath"), name);
                var target = Path.Combine(folder, name);
                if (File.Exists(target) && row.S("Override") != "Y")
                {
                    throw new SboException(-5002, "O arquivo [" + name + "] já existe na pasta de anexos");
                }

                File.Copy(source, target, true);
                row["trgtPath"] = folder;
                row["Date"] = DateTime.Today;
            }
        }
    }

    public class Attachments2_Lines : SboLines
    {
        internal Attachments2_Lines() : base("ATC1")
        {
        }

        public string SourcePath { get => Row.S("srcPath"); set => Row["srcPath"] = value; }
        public string FileName { get => Row.S("FileName"); set => Row["FileName"] = value; }
        public string FileExtension { get => Row.S("FileExt"); set => Row["FileExt"] = value; }
        public string FreeText { get => Row.S("FreeText"); set => Row["FreeText"] = value; }
        public BoYesNoEnum Override { get => Row.YN("Override"); set => Row["Override"] = SboRow.YN(value); }
    }
}
