namespace InvoiceOne.DI.Impressao.Impressora
{
    // Quanto da máquina a fila de impressão pode usar (ServicoDeImpressora.DefinirPerfilDeRecursos); o serviço de impressão
    // do 001 o lê da sua configuração e desce para SobCarga quando a máquina está ocupada.
    public enum PerfilDeRecursosEnum
    {
        Baixo = 0,
        Medio = 1,
        Alto = 2,
        SobCarga = 3
    }
}
