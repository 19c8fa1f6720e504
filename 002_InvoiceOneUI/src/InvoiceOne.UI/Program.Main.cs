using System;

namespace InvoiceOne.UI
{
    public static partial class Program
    {
        // O SAP Business One inicia o add-on com sua string de conexão como primeiro argumento;
        // Nampula.UI.Application.StartApplication a lê da linha de comando.
        [STAThread]
        public static void Main(string[] args)
        {
            InvoiceOneStartup.Run();
        }
    }
}
