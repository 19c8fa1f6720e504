using System;

namespace TaxOne.Tipos.Log
{
    // Outro nome do LogFactory: entrega o log do tipo informado.
    public static class LogService
    {
        public static ILog GetLogger(Type type) => LogFactory.GetLog(type);
    }
}
