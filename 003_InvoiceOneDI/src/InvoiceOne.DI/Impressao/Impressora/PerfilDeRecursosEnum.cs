namespace InvoiceOne.DI.Impressao.Impressora
{
    // How much of the machine the print queue may use (ServicoDeImpressora.DefinirPerfilDeRecursos); 001's printing
    // service reads it from its configuration and steps down to SobCarga when the machine is busy.
    public enum PerfilDeRecursosEnum
    {
        Baixo = 0,
        Medio = 1,
        Alto = 2,
        SobCarga = 3
    }
}
