using System;
using System.IO;

namespace TaxOne.DI.Archives
{
    public static class ArchiveService
    {
        // Writes the archive's file into pDirectory (the temp folder when null) and returns its full path;
        // an existing file is kept unless pOverwrite.
        public static string SaveFileAt(int pArchiveId, string pDirectory, bool pOverwrite)
        {
            var archive = DBTaxOne.GetByKey<Archive>(pArchiveId, "Arquivo");
            var file = archive.File;
            if (file == null)
                return string.Empty;

            var directory = string.IsNullOrEmpty(pDirectory) ? Path.GetTempPath() : pDirectory;
            Directory.CreateDirectory(directory);

            var fileName = string.IsNullOrEmpty(archive.FileName) ? $"Archive{pArchiveId}" : Path.GetFileName(archive.FileName);
            var path = Path.Combine(directory, fileName);

            if (pOverwrite || !File.Exists(path))
                File.WriteAllBytes(path, file.ToArray());

            return path;
        }
    }
}
