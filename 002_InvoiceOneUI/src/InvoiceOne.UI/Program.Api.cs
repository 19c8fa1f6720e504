/*
 * Static helpers on Program: showing errors, reading the current company database and user name,
 * locating the executable's folder and log path, reading its product version, and checking that
 * company settings exist.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.UI.Helpers;
using TaxOne.DI;
using TaxOne.Tipos;

namespace InvoiceOne.UI
{
    public static partial class Program
    {

        public static void ShowMessageError(Exception ex)
        {

            MessageExceptionForm.Show(ex);
        }

        public static string GetCompanyDb()
        {
            return Nampula.UI.Application.GetInstance().Company.DatabaseName;
        }

        public static string GetUserName()
        {
            return Nampula.UI.Application.GetInstance().Company.UserName;
        }

        public static string ObterCaminhoDosLogs()
        {
            // Appends "logs" to the executable's folder and adds a trailing separator, so C:\App
            // gives C:\App\logs\ and a file name can be concatenated directly.
            return Path.Combine(ObterNomeDoDiretorio(), "logs") + Path.DirectorySeparatorChar;
        }

        public static string ObterVersao()
        {
            // GetEntryAssembly can return null when the process has no managed entry point, so the
            // executing assembly is used instead. ObterNomeDoDiretorio uses the same fallback.
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var location = assembly.Location;
            var info = FileVersionInfo.GetVersionInfo(location);
            return info.ProductVersion;
        }

        /// <summary>
        /// Pega o caminho da pasta na qual o executável esta sendo rodado
        /// </summary>
        /// <returns>Caminho para a pasta do executavel ou null se houver problemas</returns>
        public static string ObterNomeDoDiretorio()
        {
            FileInfo info = new FileInfo(
                (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location);
            return info.Directory?.FullName;
        }

        public static void CheckIfExistAnyCompany()
        {
            // Loads every SettingCompany row and throws when the collection is empty. The
            // exception is left for the caller to handle.
            var table = (TableAdapter)DBInvOne.CreateObject<SettingCompany>();
            var query = new TableQuery(table, false);
            var filledSettingCompany = table.FillCollection<SettingCompany>(query);
            if (filledSettingCompany.IsEmpty())
            {
                throw new Exception("Não há nenhuma empresa configurada.");
            }
        }
    }

}
