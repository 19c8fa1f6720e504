// Part of the LicenseControlLib stand-in: the data and exception types its callers name.
using System;
using Nampula.DI;

namespace LicenseControlLib.DataExtraction
{
    public class DadosDoAmbiente
    {
        public string ProductName { get; set; }
        public string SubProductName { get; set; }
        public string AddOnVersion { get; set; }
        public string LoggedUser { get; set; }
        public string SLDLink { get; set; }
    }
}

namespace LicenseControlLib.Repositorio
{
    // The database the client reads its data from; the server type is Nampula's (the SAP company's).
    public class DbConnectionString
    {
        public DbServerType DBProvider { get; set; }
        public string DBName { get; set; }
        public string ServerName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}

namespace LicenseControlLib.ApiRequests.Exceptions
{
    public class LicencaExpiradaException : Exception
    {
        public LicencaExpiradaException(string message) : base(message)
        {
        }
    }

    public class LicencaServidorNaoEncontradaException : Exception
    {
        public LicencaServidorNaoEncontradaException(string message) : base(message)
        {
        }
    }

    public class CNPJNaoValidoParaProdutoPedidoException : Exception
    {
        public CNPJNaoValidoParaProdutoPedidoException(string message) : base(message)
        {
        }
    }
}
