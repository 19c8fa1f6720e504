using System.Linq;
using System.Text;

namespace InvoiceOne.Tests.UI
{
    // The SAP client stand-in's session, opened with the connection string as SAP hands it to an add-on (hex-encoded
    // UTF-16). Nampula.UI.Application.StartApplication reads that string from the command line, which under the test
    // runner holds the test assembly instead; the session opened here first is the one its own Connect then finds.
    public static class ClienteSapDeTeste
    {
        public const string ConnectionString = "Server=127.0.0.1:5432;CompanyDB=" + Infra.BancoDeTeste.CompanyDb + ";UserName=manager";

        // On the thread that runs the windows' message loop.
        public static void Conectar()
        {
            var sap = new SAPbouiCOM.SboGuiApi();
            sap.Connect(string.Concat(Encoding.BigEndianUnicode.GetBytes(ConnectionString).Select(b => b.ToString("X2"))));
            sap.GetApplication(-1);
        }
    }
}
