using System;

namespace InvoiceOne.DI.Importers.CloudDfe
{
    /// <summary>
    /// Falha transitória do contrato CloudDfe, em que é seguro reprocessar o documento.
    /// </summary>
    public sealed class FalhaTransitoriaCloudDfeException : Exception
    {
        public FalhaTransitoriaCloudDfeException(string message, Exception inner) : base(message, inner) { }
        public FalhaTransitoriaCloudDfeException(string message) : base(message) { }
    }
}
