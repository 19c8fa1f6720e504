using System;
using System.IO;

namespace TaxOne.DI.Archives
{
    public static class ArchiveService
    {
        // Grava o arquivo do Archive em pDirectory (a pasta temporária quando null) e retorna o seu caminho completo;
        // um arquivo existente é mantido, a não ser com pOverwrite.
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
