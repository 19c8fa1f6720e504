// Small stand-in for DevExpress (DevExpress.Compression.ZipArchive) over System.IO.Compression.
// Password encryption is not available here: the archive is written without it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace DevExpress.Compression
{
    public enum EncryptionType { None, PkZip }

    public class ZipArchive : IDisposable
    {
        private readonly List<KeyValuePair<string, string>> _files = new List<KeyValuePair<string, string>>();

        public string Password { get; set; }
        /// <summary>
        /// Both this and Password are stored but never read, so setting PkZip changes nothing;
        /// DevExpress encrypts entries with the password.
        /// </summary>
        public EncryptionType EncryptionType { get; set; }
        public int Count { get { return _files.Count; } }

        public void AddFile(string fileName, string relativePath)
        {
            var dir = (relativePath ?? "").Trim('/', '\\');
            var entry = string.IsNullOrEmpty(dir) ? Path.GetFileName(fileName) : dir + "/" + Path.GetFileName(fileName);
            _files.Add(new KeyValuePair<string, string>(fileName, entry));
        }

        public void Save(string fileName)
        {
            if (File.Exists(fileName)) File.Delete(fileName);
            using (var zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
            {
                foreach (var f in _files) zip.CreateEntryFromFile(f.Key, f.Value);
            }
        }

        public void Dispose()
        {
            _files.Clear();
        }
    }
}
