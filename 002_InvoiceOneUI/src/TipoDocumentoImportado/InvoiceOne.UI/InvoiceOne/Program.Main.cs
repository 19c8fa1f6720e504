using System;

namespace InvoiceOne.UI
{
    public static partial class Program
    {
        // SAP Business One starts the add-on with its connection string as first argument;
        // Nampula.UI.Application.StartApplication reads it from the command line.
        [STAThread]
        public static void Main(string[] args)
        {
            InvoiceOneStartup.Run();
        }
    }
}
